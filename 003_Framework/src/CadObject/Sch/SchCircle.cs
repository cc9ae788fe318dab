/*
 * Represents a schematic circle held in local coordinates, with Circle and WorldBounds
 * transforming it to world space on each read. LocalCircle edits go through ChangeValue for undo.
 * Pick scores the transformed circle against a PickTicket and prefers the smaller circle on ties.
 * The XML methods store the center and radius.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Framework.Undo;
using Geom;
using System.Xml.Linq;
using CadCore;

namespace Framework.CadObject.Sch
{
   public class SchCircle : SchShape, IXmlSerialize
   {
      /// <summary>
      /// Local-frame geometry. This value is what gets serialized and deep-copied, while world
      /// values are derived from it.
      /// </summary>
      private Geom.Circle _circle = new Geom.Circle();

      public override DbClassId ClassId
      {
         get
         {
            return DbClassId.SchCircle;
         }
      }

      public override DbClassBits ClassBit
      {
         get
         {
            return base.ClassBit | DbClassBits.SchCircleBit;
         }
      }

      public Geom.Circle LocalCircle
      {
         get
         {
            return _circle;
         }
         set
         {
            // The undo delegate reassigns the old circle through this setter, so undo also goes
            // through ChangeValue.
            ChangeValue(PropId.SchCircleLocalCircle, _circle, () =>
            {
               _circle = value;
            }, delegate(Geom.Circle oldVal)
            {
               LocalCircle = oldVal;
            },false);
         }
      }

      public Geom.Circle Circle
      {
         get
         {
            // Typed as Geom.Shape for TransformToWorld's ref parameter. The transform works on a
            // new Circle, not on _circle.
            Geom.Shape s = new Geom.Circle(_circle);
            TransformToWorld(ref s);
            return s as Geom.Circle;
         }
      }

      public override Geom.Rct LocalBounds
      {
         get
         {
            Geom.Rct r = _circle.Bounds();
            return r;
         }
      }

      public override Geom.Rct WorldBounds
      {
         get
         {
            Geom.Shape s = LocalBounds;
            TransformToWorld(ref s);
            return s as Geom.Rct;
         }
      }

      public override void Pick(PickTicket ticket)
      {
         int d;
         int bestDistance = int.MaxValue;
         int width = ((int?)this[SysPropId.SchLineWidth]).GetValueOrDefault();

         if (((bool?)this[SysPropId.SchPageBorder]).GetValueOrDefault())
         {
            return;
         }

         d = ticket.PickLoc.Distance(Circle);
         // Half the line width is subtracted and the result is clamped at 0, as in SchArc, so a
         // click on the stroke counts as distance 0.
         d -= width / 2;
         if (d < 0)
         {
            d = 0;
         }
         if (d <= bestDistance)
         {
            bestDistance = d;
         }

         if (bestDistance <= ticket.MaxDistance)
         {
            if (bestDistance < 0)
            {
               bestDistance = 0;
            }
            // A strictly nearer hit replaces the ticket's best result. BestArea records the local
            // circle area for later tie-breaks.
            if (bestDistance < ticket.BestDistance)
            {
               ticket.BestDistance = bestDistance;
               ticket.BestObject = this;
               ticket.BestCorner = 0;
               ticket.BestArea = _circle.Area();
               ticket.PickCode = PickCode.PickObject;
            }
            else if (bestDistance == ticket.BestDistance)
            {
             // On an equal distance the smaller circle wins, so a small circle inside a large one
             // can still be picked. For example, if two circles are both at distance 0 with areas
             // 400 and 100, the one with area 100 is chosen whichever is tested first.
             if (_circle.Area() < ticket.BestArea)
             {
               ticket.BestDistance = bestDistance;
               ticket.BestObject = this;
               ticket.BestCorner = 0;
               ticket.BestArea = _circle.Area();
               ticket.PickCode = PickCode.PickObject;
             }
            }
         }
      }

      public override DbInfo GetInfo()
      {
         DbInfo info = new DbInfo();

         info.ObjHeader = "Circle: " + Name;
         info.ValueList.Add(new DbInfoValue() { ValueName = "Center", 
                  Value = Circle.Center.ToString(CadFramework.CurrentController.CurrentUnits)});
         // The radius comes from the world circle, so any change TransformToWorld makes to it
         // shows here.
         info.ValueList.Add(new DbInfoValue() { ValueName = "Radius", 
                  Value = Geom.UnitFuncs.ToString(Circle.Radius, CadFramework.CurrentController.CurrentUnits)});
         return info;
      }

      public override bool Serialize(XElement elem)
      {
         base.Serialize(elem);

         // Written in mils with their unit suffix, which DeSerialize follows, as in SchArc.
         Units u = Units.Mil;

         // The local center and radius are written, not the world Circle.
         elem.Add(new XAttribute("XC", UnitFuncs.ToString(_circle.Center.X, u)));
         elem.Add(new XAttribute("YC", UnitFuncs.ToString(_circle.Center.Y, u)));
         elem.Add(new XAttribute("Radius", UnitFuncs.ToString(_circle.Radius, u)));
         return true;
      }

      public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
      {
         // Base state is read first. The circle is then rebuilt from center and radius and
         // assigned to _circle directly, bypassing ChangeValue.
         base.DeSerialize(elem, uidMap);
         int x = UnitFuncs.Parse((string)elem.Attribute("XC"), Geom.Units.In);
         int y = UnitFuncs.Parse((string)elem.Attribute("YC"), Geom.Units.In);
         int r = UnitFuncs.Parse((string)elem.Attribute("Radius"), Geom.Units.In);
         _circle = new Geom.Circle(x, y, r);
         return true;
      }

      public override object DeepCopy()
      {
         SchCircle schCir = new SchCircle();
         schCir.Props.CopyFrom(this.Props);
         // The copy gets its own Circle built from _circle instead of sharing the field reference.
         schCir._circle = new Geom.Circle(_circle);

         return schCir;
      }

      public override void DumpObject(StringBuilder sb)
      {
      }
   }
}
