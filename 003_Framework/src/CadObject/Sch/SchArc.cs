/*
 * Represents a schematic arc kept in local coordinates, with world-space values built on demand
 * through TransformToWorld. Edits to the local arc go through ChangeValue so they can be undone.
 * Picking tests the transformed arc and its two end points against a PickTicket. The XML methods
 * write and read the local start, end and center, and info and tooltip text show world positions
 * in the controller's current units.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using CadCore;
using Framework.Undo;
using Geom;
using System.Xml.Linq;

namespace Framework.CadObject.Sch
{
   /// <summary>
   /// The arc geometry is held outside Props, so DeepCopy and the XML methods handle it separately
   /// from the base state.
   /// </summary>
   public class SchArc : SchShape, IXmlSerialize
   {
      public override DbClassId ClassId
      {
         get
         {
            return DbClassId.SchArc;
         }
      }
      public override DbClassBits ClassBit
      {
         get
         {
            return base.ClassBit | DbClassBits.SchArcBit;
         }
      }

      /// <summary>
      /// Geometry in the shape's local frame. Arc and WorldBounds derive world values from it, and
      /// it is what the XML methods write and read.
      /// </summary>
      Geom.Arc _arc = new Geom.Arc();
      public Geom.Arc LocalArc
      {
         get
         {
            return _arc;
         }
         set
         {
            // ChangeValue receives the current arc as the old value. Its undo delegate reassigns
            // that value through this same setter, so undo goes through ChangeValue again rather
            // than writing _arc directly.
            ChangeValue(PropId.SchArcLocalArc, _arc, () =>
            {
               _arc = value;
            }, delegate(Geom.Arc oldVal)
            {
               LocalArc = oldVal;
            },false);
         }
      }

      public Geom.Arc Arc
      {
         get
         {
            // Held as Geom.Shape because TransformToWorld takes a ref Shape. The transform is
            // applied to a new Arc built from _arc, not to _arc itself.
            Geom.Shape s = new Geom.Arc(_arc);
            TransformToWorld(ref s);
            return s as Geom.Arc;
         }
      }

      public override Geom.Rct LocalBounds
      {
         get
         {
            Geom.Rct r = _arc.Bounds();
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
         PickCode code = PickCode.NoPick;

         // can't pick page border objects
         if (((bool?)this[SysPropId.SchPageBorder]).GetValueOrDefault())
         {
            return;
         }

         Geom.Arc a = Arc;
         code = PickCode.PickArcStart;
         d = ticket.PickLoc.Distance(a);
         // Half the stroke width is taken off so that a click on the drawn edge counts as a hit.
         // For example, width 10 and distance 3 give 3-5=-2, which is clamped to 0 below.
         d -= width / 2;
         if (d < 0)
         {
            d = 0;
         }
         // bestDistance is still int.MaxValue here, so this always holds and the segment becomes
         // the first candidate.
         if (d <= bestDistance)
         {
            bestDistance = d;
            code = PickCode.PickArcSeg;
         }

         //
         // Favor pick to the end points
         //
         d = ticket.PickLoc.Distance(a.Start);
         // An end point within MaxDistance replaces the segment result even when it is farther
         // away. The end is checked last, so it wins when both ends are in range. For example,
         // segment 0, start 8 and MaxDistance 10 give PickArcStart at distance 8.
         if (d <= ticket.MaxDistance)
         {
            bestDistance = d;
            code = PickCode.PickArcStart;
         }
         d = ticket.PickLoc.Distance(a.End);
         if (d <= ticket.MaxDistance)
         {
            bestDistance = d;
            code = PickCode.PickArcEnd;
         }

         // A tie with ticket.BestDistance still takes over, so among equally near objects the last
         // one tested wins.
         if ((bestDistance <= ticket.MaxDistance) && (bestDistance <= ticket.BestDistance))
         {
            ticket.BestDistance = bestDistance;
            ticket.BestObject = this;
            ticket.BestArea = width;
            ticket.PickCode = code;
         }
      }

      public override DbInfo GetInfo()
      {
         DbInfo info = new DbInfo();

         info.ObjHeader = "Arc: " + Name;
         // Each Arc access builds and transforms a new world arc, so these are world positions,
         // not the stored local ones.
         info.ValueList.Add(new DbInfoValue() { ValueName = "Center", 
                  Value = Arc.Center.ToString(CadFramework.CurrentController.CurrentUnits)});
         info.ValueList.Add(new DbInfoValue() { ValueName = "Start", 
                  Value = Arc.Start.ToString(CadFramework.CurrentController.CurrentUnits)});
         info.ValueList.Add(new DbInfoValue() { ValueName = "End", 
                  Value = Arc.End.ToString(CadFramework.CurrentController.CurrentUnits)});
         return info;
      }

      public override bool Serialize(XElement elem)
      {
         base.Serialize(elem);

         // Coordinates are written in mils with their unit suffix, which DeSerialize's parse
         // follows over its inch default, so they read back the same.
         Units u = Units.Mil;

         elem.Add(new XAttribute("StartX", UnitFuncs.ToString(_arc.Start.X, u)));
         elem.Add(new XAttribute("StartY", UnitFuncs.ToString(_arc.Start.Y, u)));
         elem.Add(new XAttribute("EndX", UnitFuncs.ToString(_arc.End.X, u)));
         elem.Add(new XAttribute("EndY", UnitFuncs.ToString(_arc.End.Y, u)));
         elem.Add(new XAttribute("CenterX", UnitFuncs.ToString(_arc.Center.X, u)));
         elem.Add(new XAttribute("CenterY", UnitFuncs.ToString(_arc.Center.Y, u)));
         return true;
      }

      public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
      {
         // Base properties are read first, then the six local coordinates. The new Arc is assigned
         // to _arc directly, bypassing LocalArc, so loading is not routed through ChangeValue.
         base.DeSerialize(elem, uidMap);
         int x = UnitFuncs.Parse((string)elem.Attribute("StartX"), Geom.Units.In);
         int y = UnitFuncs.Parse((string)elem.Attribute("StartY"), Geom.Units.In);
         int xe = UnitFuncs.Parse((string)elem.Attribute("EndX"), Geom.Units.In);
         int ye = UnitFuncs.Parse((string)elem.Attribute("EndY"), Geom.Units.In);
         int cx = UnitFuncs.Parse((string)elem.Attribute("CenterX"), Geom.Units.In);
         int cy = UnitFuncs.Parse((string)elem.Attribute("CenterY"), Geom.Units.In);
         _arc = new Geom.Arc(new Geom.Pnt(x, y), new Geom.Pnt(xe, ye), new Geom.Pnt(cx, cy));
         return true;
      }

      public override object DeepCopy()
      {
         SchArc schArc = new SchArc();
         schArc.Props.CopyFrom(this.Props);
         // The copy gets its own Arc built from _arc rather than sharing this object's field
         // reference.
         schArc._arc = new Geom.Arc(_arc);

         return schArc;
      }

      public override void DumpObject(StringBuilder sb)
      {
      }

      public override void GetToolTipInfo(List<string> strList)
      {
         // Labels are padded to eight characters (" Start: ", "   End: ", "Center: ") so the
         // values line up in the tooltip.
         strList.Add("Arc");
         strList.Add(" Start: " + Arc.Start.ToString(CadFramework.CurrentController.CurrentUnits));
         strList.Add("   End: " + Arc.End.ToString(CadFramework.CurrentController.CurrentUnits));
         strList.Add("Center: " + Arc.Center.ToString(CadFramework.CurrentController.CurrentUnits));
      }
   }
}
