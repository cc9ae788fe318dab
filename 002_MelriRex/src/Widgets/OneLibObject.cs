using System.Collections.Generic;
using System.Linq;

namespace MelriRex.Widgets
{
    /// <summary>
    /// One object of the user's or the generic library as the custom-part list names it: its
    /// server id, prefixed name (PT_/SS_/FP_), the list it came from ("GENERIC" or "") and its
    /// label paths.
    /// </summary>
    public class OneLibObject
    {
        public string Id { get; set; }
        public string ItemName { get; set; }
        public string Source { get; set; }
        public LibObjectType ObjectType { get; set; }
        public List<ObjectPath> LabelsList { get; } = new List<ObjectPath>();

        /// <summary>
        /// The labels as the server takes them: paths joined by commas, levels by '/', e.g.
        /// "Power/LDO,Analog".
        /// </summary>
        public string GetCsvLabels()
        {
            return string.Join(",", LabelsList.Select(p => string.Join("/", p.Path)));
        }
    }

    /// <summary>
    /// One label path, outermost folder first.
    /// </summary>
    public class ObjectPath
    {
        public List<string> Path { get; } = new List<string>();
    }
}
