using Framework.CadObject;

namespace MelriRex.Widgets
{
    /// <summary>
    /// A property shown in the WpfPropertyGrid, gathered over the selected objects. MultiVal is
    /// set once the objects disagree on its value; Inherited marks a property the objects take
    /// from elsewhere rather than hold themselves.
    /// </summary>
    public class OneProp
    {
        public OneProp(Prop prop, bool inherited)
        {
            Prop = prop;
            Inherited = inherited;
        }

        public Prop Prop { get; private set; }
        public bool Inherited { get; private set; }
        public bool MultiVal { get; set; }
    }

    /// <summary>
    /// One grid row: the display name and the property behind it.
    /// </summary>
    public class PropInfo
    {
        public string Name { get; set; }
        public OneProp OneProp { get; set; }
    }
}
