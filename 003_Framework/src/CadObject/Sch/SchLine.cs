/*
 * A schematic line segment whose two endpoints are stored in local coordinates and exposed both
 * locally and transformed to world space. Setting LocalSeg, Start or End goes through ChangeValue
 * so the edit can be reverted. Seg and WorldBounds work on a transformed copy and leave the stored
 * segment untouched. Pick scores the line against a pick ticket, and Serialize, DeSerialize and
 * DeepCopy carry the endpoints through XML and copies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using Geom;


namespace Framework.CadObject.Sch
{
   [DataContract]
   public class SchLine:SchShape
   {
      /// <summary>
      /// The endpoints in local coordinates. Every getter below reads this field, and the property
      /// setters replace it or modify its points.
      /// </summary>
      private Seg _line = new Seg();

      public override DbClassId ClassId
      {
         get
         {
            return DbClassId.SchLine;
         }
      }

      public override DbClassBits ClassBit
      {
         get
         {
            return base.ClassBit | DbClassBits.SchLineBit;
         }
      }

      [DataMember]
      public Seg LocalSeg
      {
         get
         {
            return _line;
         }
         set
         {
            // ChangeValue receives the current value, an action that applies the new one, and an
            // action that reassigns an old value through this same property, so reverting also
            // goes through the setter.
            this.ChangeValue(11401, _line, () => _line = value, oldVal => LocalSeg = oldVal, false);
         }
      }

      public Pnt Start
      {
         get
         {
            return _line.P1;
         }
         set
         {
            // This writes P1 on the stored segment itself rather than replacing _line.
            this.ChangeValue(11402, _line.P1, () => _line.P1 = value, oldVal => Start = oldVal, false);
         }
      }

      public Pnt End
      {
         get
         {
            return _line.P2;
         }
         set
         {
            this.ChangeValue(11403, _line.P2, () => _line.P2 = value, oldVal => End = oldVal, false);
         }
      }

      public Seg Seg
      {
         get
         {
            // The transform is applied to a new Seg built from _line, so the local endpoints keep
            // their values.
            Shape shape = new Seg(_line);
            TransformToWorld(ref shape);
            return shape as Seg;
         }
      }

      public override Rct LocalBounds
      {
         get
         {
            // The endpoints go in their stored order, which need not put the smaller coordinates
            // first; Sanitize runs on the rectangle before it is returned.
            Rct rct = new Rct(_line.P1, _line.P2);
            rct.Sanitize();
            return rct;
         }
      }

      public override Rct WorldBounds
      {
         get
         {
            var seg = Seg;
            return seg.Bounds();
         }
      }

      public override void Pick(PickTicket ticket)
      {
         // This starts at int.MaxValue, so the single edge distance computed below always replaces
         // it.
         int minDistance = int.MaxValue;
         int cornerIndex = 0;
         PickCode pickCode = PickCode.NoPick;
         // Lines flagged as page border are never picked, and the ticket is left unchanged.
         if (((bool?)this[SysPropId.SchPageBorder]).GetValueOrDefault())
         {
            return;
         }
         int lineWidth = ((int?)this[SysPropId.SchLineWidth]).GetValueOrDefault();
         // An unset or zero width falls back to SchToUnit(0.2), so a thin line still has some pick
         // area.
         if (lineWidth == 0)
         {
            lineWidth = SchToUnit(0.2);
         }
         int distance = ticket.PickLoc.Distance(_line);
         int edgeDistance = distance - lineWidth / 2;
         if (edgeDistance < 0)
         {
            edgeDistance = 0;
         }
         if (edgeDistance <= minDistance)
         {
            minDistance = edgeDistance;
            int startDistance = ticket.PickLoc.Distance(_line.P1);
            int endDistance = ticket.PickLoc.Distance(_line.P2);
            // The nearer endpoint decides the code. If it is within MaxDistance, the result is a
            // corner pick with BestCorner 0 for P1 or 1 for P2. Otherwise the result is PickSeg
            // when P1 is nearer, and PickReverse when P2 is nearer or both are equally near.
            if (startDistance < endDistance)
            {
               if (startDistance <= ticket.MaxDistance)
               {
                  pickCode = PickCode.PickCorner;
               }
               else
               {
                  pickCode = PickCode.PickSeg;
               }
            }
            else if (endDistance <= ticket.MaxDistance)
            {
               pickCode = PickCode.PickCorner;
               cornerIndex = 1;
            }
            else
            {
               pickCode = PickCode.PickReverse;
            }
         }
         if (minDistance <= ticket.MaxDistance)
         {
            if (minDistance < 0)
            {
               minDistance = 0;
            }
            // Using <= lets a later object at the same distance replace the current best.
            if (minDistance <= ticket.BestDistance)
            {
               ticket.BestDistance = minDistance;
               ticket.BestObject = this;
               ticket.BestCorner = cornerIndex;
               ticket.BestArea = lineWidth;
               ticket.PickCode = pickCode;
            }
         }
      }

      public override DbInfo GetInfo()
      {
         return new DbInfo
         {
             ObjHeader = "Line: " + Name,
             ValueList =
             {
               new DbInfoValue
               {
                 ValueName = "Start",
                 Value = Start.ToString(CadFramework.CurrentController.CurrentUnits)
              },
               new DbInfoValue
               {
                 ValueName = "End",
                 Value = End.ToString(CadFramework.CurrentController.CurrentUnits)
              }
             }
         };
      }

      /// <summary>
      /// Base attributes are written first, and the four endpoint coordinates follow as attributes
      /// formatted in millimetres.
      /// </summary>
      public override bool Serialize(XElement elem)
      {
         base.Serialize(elem);
         elem.Add(new object[]
        {
          new XAttribute("StartX", _line.P1.X.ToString(Units.Mm)),
          new XAttribute("StartY", _line.P1.Y.ToString(Units.Mm)),
          new XAttribute("EndX", _line.P2.X.ToString(Units.Mm)),
          new XAttribute("EndY", _line.P2.Y.ToString(Units.Mm))
        });
         return true;
      }

      public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
      {
         base.DeSerialize(elem, uidMap);
         // Each coordinate is parsed back into internal units. The segment is then rebuilt from
         // the four values and assigned to _line directly, without going through ChangeValue.
         int x1 = UnitFuncs.Parse((string)elem.Attribute("StartX"));
         int y1 = UnitFuncs.Parse((string)elem.Attribute("StartY"));
         int x2 = UnitFuncs.Parse((string)elem.Attribute("EndX"));
         int y2 = UnitFuncs.Parse((string)elem.Attribute("EndY"));
         _line = new Seg(x1, y1, x2, y2);
         return true;
      }

      public override object DeepCopy()
      {
         // Only Props and a new segment with the same endpoints are carried over to the copy.
         SchLine obj = new SchLine();
         obj.Props.CopyFrom(this.Props);
         obj._line = new Seg(_line);
         return obj;
      }

      public override void DumpObject(System.Text.StringBuilder sb)
      {
      }
   }
}
