/*
 * Describes one system property, holding its id, name string, description, value type, default
 * value and flags, with no behaviour of its own.
 */
namespace Framework.CadObject
{
    using System;
    using Framework.Undo;

    public class SysProp
    {
        public SysPropId Id { get; set; }
        public string PropString { get; set; }
        public string Description { get; set; }
        public Type PropType { get; set; }
        public object DefaultValue { get; set; }
        public bool ReadOnly { get; set; }
        public bool Indexed { get; set; }
        public int LastIndex { get; set; }
        public DbClassBits BindTo { get; set; }

        public SysProp()
        {
        }

        /// <summary>
        /// Optional arguments default to writable, not indexed and last index 0; BindTo is not set
        /// here.
        /// </summary>
        public SysProp(SysPropId id, string propStr, string desc, Type propType, object defVal, bool readOnly = false, bool indexed = false, int lastIndex = 0)
        {
            Id = id;
            PropString = propStr;
            Description = desc;
            PropType = propType;
            DefaultValue = defVal;
            ReadOnly = readOnly;
            Indexed = indexed;
            LastIndex = lastIndex;
        }
    }
}
