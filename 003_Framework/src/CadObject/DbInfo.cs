/*
 * Describes an object as a header text, a list of named groups of DbBase items, and a list of
 * name/value pairs. Each list is created with its owner and has no setter, so callers fill it in
 * place.
 */
using System.Collections.Generic;

namespace Framework.CadObject {
    public class DbInfoValue {
        public string ValueName { get; set; }
        /// <summary>
        /// Value is untyped, so readers must cast it back to whatever type was stored.
        /// </summary>
        public object Value { get; set; }
    }

    public class DbInfoGroup {
        public string GroupName { get; set; }

        private List<DbBase> _objList = new List<DbBase>();
        public List<DbBase> ItemList {
            get {
                return _objList;
            }
        }

    }

    public class DbInfo {
        public string ObjHeader { get; set; }

        private List<DbInfoGroup> _groupList = new List<DbInfoGroup>();
        public List<DbInfoGroup> GroupList {
            get {
                return _groupList;
            }
        }

        private List<DbInfoValue> _valueList = new List<DbInfoValue>();
        public List<DbInfoValue> ValueList {
            get {
                return _valueList;
            }
        }
        
    }
}
