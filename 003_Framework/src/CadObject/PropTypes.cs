namespace Framework.CadObject
{
    /// <summary>
    /// Marker for SysProp.PropType: a length held as an int and written in Native units.
    /// </summary>
    public class PhysUnit
    {
    }

    /// <summary>
    /// Marker for SysProp.PropType: an area held as a double.
    /// </summary>
    public class PhysAreaUnit
    {
    }

    /// <summary>
    /// Marker for SysProp.PropType: a string kept in upper case.
    /// </summary>
    public class UpperString
    {
    }
}
