namespace CadCore
{
    /// <summary>
    /// Owner of a ColorPicker2; the picker hands the chosen colour back through ChangeColor.
    /// </summary>
    public interface IColorable
    {
        void ChangeColor(CadColor newColor);
    }
}
