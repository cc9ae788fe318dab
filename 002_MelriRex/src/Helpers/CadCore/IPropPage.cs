namespace CadCore
{
    /// <summary>
    /// A page of the property dialog. PropForm calls ApplyValues on each page it shows when OK is
    /// pressed, after every page has passed its checks.
    /// </summary>
    public interface IPropPage
    {
        void ApplyValues();
    }
}
