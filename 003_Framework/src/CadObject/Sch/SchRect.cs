/*
 * Holds an axis-aligned rectangle for schematic drawings as four integer edges in local
 * coordinates, with derived center, size and corner views. Every edit funnels into the four edge
 * setters. Each one hands ChangeValue an id, the old value, a store action and a delegate that
 * re-enters the same setter with an old value, then refreshes the derived property ids that depend
 * on that edge. The SysPropId indexer and GetMappedPropNames expose the same eleven views by id.
 * Pick scores the world-space rectangle against a pick ticket, and Serialize and DeSerialize write
 * and read the edges as X1/Y1/X2/Y2 attributes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Xml.Linq;

using Geom;
using Framework.Undo;

using CadCore;

namespace Framework.CadObject.Sch
{
    //======================================================================
    //======================================================================
    [System.Runtime.Serialization.DataContract]
    public class SchRect : SchShape, CadCore.IXmlSerialize
    {
        //==================================================================
        //==================================================================
        public override DbClassId ClassId
        {
            get { return DbClassId.SchRect; }
        }

        //==================================================================
        //==================================================================
        public override DbClassBits ClassBit
        {
            // ORs this class's flag onto the inherited bits, so a mask test for SchRectBit or for
            // any ancestor flag matches a SchRect.
            get { return base.ClassBit | DbClassBits.SchRectBit; }
        }


        //==================================================================
        //==================================================================
        [System.Runtime.Serialization.DataMember]
        public Rct LocalRect
        {
            get { return _rct; }
            set
            {
                // Replaces the whole rectangle in one undoable step; unlike the edge setters it
                // refreshes none of the derived Center, Width, Height or corner fields.
                ChangeValue<Rct>(11501, _rct, delegate() { _rct = value; }, delegate(Rct oldVal) { LocalRect = oldVal; }, false);
            }
        }
        //==================================================================
        //==================================================================
        private Rct _rct = new Rct();


        //==================================================================
        //==================================================================
        public int Left
        {
            get
            {
                return _rct.Left;
            }
            set
            {
                // The undo delegate reassigns the old value through Left, so undoing also runs the
                // refreshes below. The four refreshed ids are exactly the derived values that read
                // Left.
                ChangeValue<int>((int)SysPropId.SchRectLeft, _rct.Left, delegate() { _rct.Left = value; }, delegate(int oldVal) { Left = oldVal; }, false);
                RefreshField((int)SysPropId.SchRectCenter);
                RefreshField((int)SysPropId.SchRectLLCorner);
                RefreshField((int)SysPropId.SchRectULCorner);
                RefreshField((int)SysPropId.SchRectWidth);
            }
        }

        //==================================================================
        //==================================================================
        public int Bottom
        {
            get
            {
                return _rct.Bottom;
            }
            set
            {
                // Bottom feeds Center, the two lower corners and Height, so those are the ids
                // refreshed after the change.
                ChangeValue<int>((int)SysPropId.SchRectBottom, _rct.Bottom, delegate() { _rct.Bottom = value; }, delegate(int oldVal) { Bottom = oldVal; }, false);
                RefreshField((int)SysPropId.SchRectCenter);
                RefreshField((int)SysPropId.SchRectLLCorner);
                RefreshField((int)SysPropId.SchRectLRCorner);
                RefreshField((int)SysPropId.SchRectHeight);
            }
        }

        //==================================================================
        //==================================================================
        public int Right
        {
            get
            {
                return _rct.Right;
            }
            set
            {
                // Right feeds Center, the two right-hand corners and Width, so only those ids are
                // refreshed.
                ChangeValue<int>((int)SysPropId.SchRectRight, _rct.Right, delegate() { _rct.Right = value; }, delegate(int oldVal) { Right = oldVal; }, false);
                RefreshField((int)SysPropId.SchRectCenter);
                RefreshField((int)SysPropId.SchRectLRCorner);
                RefreshField((int)SysPropId.SchRectURCorner);
                RefreshField((int)SysPropId.SchRectWidth);
            }
        }

        //==================================================================
        //==================================================================
        public int Top
        {
            get
            {
                return _rct.Top;
            }
            set
            {
                // Top feeds Center, the two upper corners and Height, which are the ids refreshed
                // here.
                ChangeValue<int>((int)SysPropId.SchRectTop, _rct.Top, delegate() { _rct.Top = value; }, delegate(int oldVal) { Top = oldVal; }, false);
                RefreshField((int)SysPropId.SchRectCenter);
                RefreshField((int)SysPropId.SchRectURCorner);
                RefreshField((int)SysPropId.SchRectULCorner);
                RefreshField((int)SysPropId.SchRectHeight);
            }
        }

        //==================================================================
        //==================================================================
        public Pnt Center
        {
            get { return _rct.Center; }
            set
            {
                // Width and Height are read before any edge moves, because each assignment below
                // changes the rectangle they are computed from.
                int width = Width;
                int height = Height;
                // Each edge is set through its property, so one move becomes four recorded edge
                // changes, each with its refreshes. Integer halving drops an odd unit: width 11
                // centred at X 50 gives Left 45 and Right 55, a width of 10.
                Left = value.X - width / 2;
                Bottom = value.Y - height / 2;
                Right = value.X + width / 2;
                Top = value.Y + height / 2;
            }
        }

        //==================================================================
        public int Width
        {
            // Right minus Left, so the value is negative until the edges are in order; e.g. Left
            // 40 and Right 10 give -30.
            get { return _rct.Right - _rct.Left; }
            set
            {
                // Keeps the current center fixed and spreads the new width around it with integer
                // halving. Both edges go through their setters, so the change is undoable edge by
                // edge.
                Pnt ctr = _rct.Center;
                Left = ctr.X - value / 2;
                Right = ctr.X + value / 2;
            }
        }

        //==================================================================
        public int Height
        {
            get { return _rct.Top - _rct.Bottom; }
            set
            {
                // Same scheme as Width on the vertical axis: Bottom and Top are placed half the
                // new height below and above the current center Y.
                Pnt ctr = _rct.Center;
                Bottom = ctr.Y - value / 2;
                Top = ctr.Y + value / 2;
            }
        }

        //==================================================================
        public Pnt LLCorner
        {
            // Corners are built fresh from the edge getters, so changing the returned point leaves
            // the rectangle as it is.
            get { return new Pnt(Left, Bottom); }
            set
            {
                // Moves only the two edges that meet at this corner and leaves the opposite corner
                // fixed, so the rectangle is resized rather than shifted.
                Left = value.X;
                Bottom = value.Y;
            }
        }

        //==================================================================
        public Pnt LRCorner
        {
            get { return new Pnt(Right, Bottom); }
            set
            {
                Right = value.X;
                Bottom = value.Y;
            }
        }

        //==================================================================
        public Pnt URCorner
        {
            get { return new Pnt(Right, Top); }
            set
            {
                Right = value.X;
                Top = value.Y;
            }
        }

        //==================================================================
        public Pnt ULCorner
        {
            get { return new Pnt(Left, Top); }
            set
            {
                Left = value.X;
                Top = value.Y;
            }
        }

        //==================================================================
        //==================================================================
        public Rct Rect
        {
            get
            {
                // Works on a copy because TransformToWorld takes the shape by ref and can alter or
                // replace it. Passing _rct itself would put world coordinates into the stored
                // local rectangle.
                Shape shape = new Rct(_rct);
                TransformToWorld(ref shape);
                return (shape as Rct)!;
            }
        }

        //==================================================================
        public override Rct LocalBounds
        {
            get
            {
                // Returns a new copy so callers can change the bounds without touching the stored
                // rectangle.
                Rct rct = new Rct(_rct);
                return rct;
            }
        }

        //==================================================================
        public override Rct WorldBounds
        {
            get
            {
                // LocalBounds already returns a copy, so the transform below cannot alter _rct.
                Shape shape = LocalBounds;
                TransformToWorld(ref shape);
                return (shape as Rct)!;
            }
        }


        //==================================================================
        //==================================================================
        public override object? this[SysPropId propId]
        {
            get
            {
                // Maps each rectangle property id to its typed view; any other id falls through to
                // the SchShape indexer.
                switch (propId)
                {
                    case SysPropId.SchRectLeft: return Left;
                    case SysPropId.SchRectBottom: return Bottom;
                    case SysPropId.SchRectRight: return Right;
                    case SysPropId.SchRectTop: return Top;
                    case SysPropId.SchRectCenter: return Center;
                    case SysPropId.SchRectWidth: return Width;
                    case SysPropId.SchRectHeight: return Height;
                    case SysPropId.SchRectLLCorner: return LLCorner;
                    case SysPropId.SchRectLRCorner: return LRCorner;
                    case SysPropId.SchRectURCorner: return URCorner;
                    case SysPropId.SchRectULCorner: return ULCorner;
                    default: return base[propId];
                }
            }
            set
            {
                switch (propId)
                {
                    // A null value becomes 0 through the nullable cast, so writing null to an edge
                    // moves it to coordinate 0. A boxed value of another numeric type throws
                    // InvalidCastException on unboxing.
                    case SysPropId.SchRectLeft: Left = (int?)value ?? 0; break;
                    case SysPropId.SchRectBottom: Bottom = (int?)value ?? 0; break;
                    case SysPropId.SchRectRight: Right = (int?)value ?? 0; break;
                    case SysPropId.SchRectTop: Top = (int?)value ?? 0; break;
                    // Point-valued ids go through the same setters, so a Center or corner written
                    // by id is recorded edge by edge.
                    case SysPropId.SchRectCenter: Center = (Pnt)value!; break;
                    case SysPropId.SchRectWidth: Width = (int?)value ?? 0; break;
                    case SysPropId.SchRectHeight: Height = (int?)value ?? 0; break;
                    case SysPropId.SchRectLLCorner: LLCorner = (Pnt)value!; break;
                    case SysPropId.SchRectLRCorner: LRCorner = (Pnt)value!; break;
                    case SysPropId.SchRectURCorner: URCorner = (Pnt)value!; break;
                    case SysPropId.SchRectULCorner: ULCorner = (Pnt)value!; break;
                    default: base[propId] = value; break;
                }
            }
        }


        //==================================================================
        //==================================================================
        public override List<SysPropId> GetMappedPropNames()
        {
            // Starts from the inherited list and appends the eleven rectangle ids in the same
            // order the indexer handles them.
            List<SysPropId> propNames = base.GetMappedPropNames();
            propNames.Add(SysPropId.SchRectLeft);
            propNames.Add(SysPropId.SchRectBottom);
            propNames.Add(SysPropId.SchRectRight);
            propNames.Add(SysPropId.SchRectTop);
            propNames.Add(SysPropId.SchRectCenter);
            propNames.Add(SysPropId.SchRectWidth);
            propNames.Add(SysPropId.SchRectHeight);
            propNames.Add(SysPropId.SchRectLLCorner);
            propNames.Add(SysPropId.SchRectLRCorner);
            propNames.Add(SysPropId.SchRectURCorner);
            propNames.Add(SysPropId.SchRectULCorner);
            return propNames;
        }


        //==================================================================
        //==================================================================
        public SchRect() { }


        //==================================================================
        //==================================================================
        public void Sanitize()
        {
            // Swaps out-of-order edges so Width and Height become non-negative; e.g. Left 30 and
            // Right 10 become Left 10 and Right 30. Each swap runs through the edge setters, so it
            // is two recorded changes, with the edges briefly equal between them.
            if (Left > Right)
            {
                int temp = Left;
                Left = Right;
                Right = temp;
            }
            if (Bottom > Top)
            {
                int temp = Bottom;
                Bottom = Top;
                Top = temp;
            }
        }


        //==================================================================
        public bool IsFilled()
        {
            // Reads the fill colour through the indexer. A null colour becomes the default
            // CadColor, whose zero alpha counts as unfilled, so only a non-zero alpha makes the
            // shape filled.
            int alpha = ((CadColor?)this[SysPropId.SchFillColor]).GetValueOrDefault().A;
            if (alpha != 0) return true;
            return false;
        }


        //==================================================================
        //==================================================================
        public override void Pick(PickTicket ticket)
        {
            // Starts at the largest int so the first measured distance always replaces it.
            int dist = Int32.MaxValue;

            // A rectangle flagged as page border never takes part in picking.
            if ((bool?)this[SysPropId.SchPageBorder] ?? false) return;

            int lw = (int?)this[SysPropId.SchLineWidth] ?? 0;
            int rectDist;
            // Measures to the world-space rectangle, passing !IsFilled() so the distance call is
            // told whether the shape is filled.
            rectDist = ticket.PickLoc.Distance(Rect, !IsFilled());
            // Half the line width is taken off so a click on the drawn stroke counts as a hit. For
            // example, distance 7 with line width 10 gives 2, and any result below zero is clamped
            // to 0.
            rectDist -= lw / 2;
            if (rectDist < 0) rectDist = 0;
            if (rectDist <= dist) dist = rectDist;

            // The product is computed in double, so large sizes cannot overflow int. Area breaks
            // ties: at equal distance the smaller rectangle wins, so a small shape inside a large
            // one can still be picked.
            double area = (double)Width * (double)Height;
            if (dist <= ticket.MaxDistance)
            {
                if (dist < 0) dist = 0;
                if ((dist < ticket.BestDistance) ||
                    (dist == ticket.BestDistance && area < ticket.BestArea))
                {
                    ticket.BestDistance = dist;
                    ticket.BestObject = this;
                    ticket.BestCorner = 0;
                    ticket.BestArea = area;
                    ticket.PickCode = PickCode.PickObject;

                    // OutCode marks which edge zone the pick lies in, from its position relative
                    // to Left and Bottom as a percentage of the size. For example, Width 200 and a
                    // pick 15 units right of Left give relX 7.5, which sets OutCode.Left.
                    Pnt rel = new Pnt(ticket.PickLoc.X - Left, ticket.PickLoc.Y - Bottom);
                    ticket.OutCode = 0;
                    double relX = 100.0 / Width * rel.X;
                    double relY = 100.0 / Height * rel.Y;

                    // The outer 10 percent on each side is an edge zone. Left and Right exclude
                    // each other, as do Bottom and Top, but one of each can combine into a corner
                    // code.
                    if (relX <= 10) ticket.OutCode |= OutCode.Left;
                    else if (relX >= 90) ticket.OutCode |= OutCode.Right;
                    if (relY <= 10) ticket.OutCode |= OutCode.Bottom;
                    else if (relY >= 90) ticket.OutCode |= OutCode.Top;
                }
            }
        }


        //==================================================================
        //==================================================================
        public override DbInfo GetInfo()
        {
            // Lists the four edges and the size in the controller's current units. It dereferences
            // CadFramework.CurrentController, so a current controller must exist.
            DbInfo info = new DbInfo();
            info.ObjHeader = "Rect: " + Name;
            info.ValueList.Add(new DbInfoValue() { ValueName = "Left", Value = UnitFuncs.ToString(Left, CadFramework.CurrentController!.CurrentUnits) });
            info.ValueList.Add(new DbInfoValue() { ValueName = "Top", Value = UnitFuncs.ToString(Top, CadFramework.CurrentController!.CurrentUnits) });
            info.ValueList.Add(new DbInfoValue() { ValueName = "Right", Value = UnitFuncs.ToString(Right, CadFramework.CurrentController!.CurrentUnits) });
            info.ValueList.Add(new DbInfoValue() { ValueName = "Bottom", Value = UnitFuncs.ToString(Bottom, CadFramework.CurrentController!.CurrentUnits) });
            info.ValueList.Add(new DbInfoValue() { ValueName = "Width", Value = UnitFuncs.ToString(Width, CadFramework.CurrentController!.CurrentUnits) });
            info.ValueList.Add(new DbInfoValue() { ValueName = "Height", Value = UnitFuncs.ToString(Height, CadFramework.CurrentController!.CurrentUnits) });
            return info;
        }


        //==================================================================
        //==================================================================
        public override bool Serialize(XElement elem)
        {
            // Base attributes come first; the edges are written as X1/Y1 for Left/Bottom and X2/Y2
            // for Right/Top.
            base.Serialize(elem);
            elem.Add(new XAttribute("X1", UnitFuncs.ToString(_rct.Left, Units.Native)),
                     new XAttribute("Y1", UnitFuncs.ToString(_rct.Bottom, Units.Native)),
                     new XAttribute("X2", UnitFuncs.ToString(_rct.Right, Units.Native)),
                     new XAttribute("Y2", UnitFuncs.ToString(_rct.Top, Units.Native)));
            return true;
        }

        //==================================================================
        //==================================================================
        public override bool DeSerialize(XElement elem, Dictionary<int, object?> uidMap)
        {
            // Reads the four edges back in the X1, Y1, X2, Y2 order that Serialize writes them.
            base.DeSerialize(elem, uidMap);
            int x1 = UnitFuncs.Parse((string)elem.Attribute("X1")!, Units.Display);
            int y1 = UnitFuncs.Parse((string)elem.Attribute("Y1")!, Units.Display);
            int x2 = UnitFuncs.Parse((string)elem.Attribute("X2")!, Units.Display);
            int y2 = UnitFuncs.Parse((string)elem.Attribute("Y2")!, Units.Display);
            // The field is replaced directly and normalized with Rct.Sanitize, bypassing the
            // undoable setters, so loading records no change and refreshes no derived fields.
            _rct = new Rct(x1, y1, x2, y2); _rct.Sanitize();
            return true;
        }


        //==================================================================
        //==================================================================
        public override object? DeepCopy()
        {
            // Builds the copy by direct field assignment rather than setters, so nothing is
            // recorded for undo. The rectangle is copied into a new Rct so the two objects don't
            // share one instance.
            SchRect rect = new SchRect();
            rect.Props.CopyFrom(Props);
            rect._rct = new Rct(_rct);
            return rect;
        }


        //==================================================================
        //==================================================================
        public override void DumpObject(StringBuilder sb)
        {
        }
    }
}
