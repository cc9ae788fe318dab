/*
 * Base class for schematic shapes. It adds the SchShape class id and bit, and gives each instance
 * its own Props, exposed as a DataContract member.
 */
using System.Runtime.Serialization;
using Geom;
using System.Windows;
using Framework.Undo;
using CadCore;

namespace Framework.CadObject.Sch
{
   [DataContract]
   public class SchShape : DbBase
   {
      public override DbClassId ClassId
      {
         get
         {
            return DbClassId.SchShape;
         }
      }
      public override DbClassBits ClassBit
      {
         get
         {
            return base.ClassBit | DbClassBits.SchShapeBit;
         }
      }

      [DataMember]
      public override Props Props
      {
         get
         {
            return _props;
         }
      }
      private Props _props = new Props();

      public override object DeepCopy()
      {
         // The cast throws InvalidCastException if base.DeepCopy returns something that is not a
         // SchShape.
         SchShape schShp = (SchShape)base.DeepCopy();

         return schShp;
      }
   }
}
