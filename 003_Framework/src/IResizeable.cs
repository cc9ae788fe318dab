/*
 * Lets a type take a new width and height, both given as doubles.
 */
namespace Framework
{
    public interface IResizeable
    {
        void Resize(double width, double height);
    }
}
