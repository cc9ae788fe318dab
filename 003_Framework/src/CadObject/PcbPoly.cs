/*
 * Models a PCB polygon (an outline, filled area, keepout or generated pour piece) as a list of
 * local corners plus a name, line width, layer and type, and handles its XML serialization. Every
 * setter and corner edit goes through ChangeValue with an undo lambda and first calls RefreshPour,
 * which discards any generated pour children; board-outline edits also raise PropertyChanged for
 * LocalCorners. GetGeometry and Pick turn the corners, transformed to world space, into shapes and
 * hit-test results. PourFill gathers nearby pads, routes and polys as obstacles, has ClipperPour
 * cut them out of this poly, keeps only fill pieces joined to same-net objects by spokes, and
 * stores the result as children.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using CadCore;
using Geom;
using Framework.Undo;

namespace Framework.CadObject
{
  [DataContract]
  public class PcbPoly : DbBase, IXmlSerialize, INotifyPropertyChanged
  {
    #region Attributes

    #region Private Section

    private String _name = "";
    /// <summary>
    /// Default width of 0.01 inch, converted to internal units; GetGeometry, LocalBounds and Pick
    /// use half of it as the stroke radius.
    /// </summary>
    private Int32 _lineWidth = Geom.Geom.InchToUnit(.01);
    /// <summary>
    /// Holds the generated pour pieces (fill, erase and spoke polys). PourFill, EraseFill and
    /// RefreshPour clear it directly; DoAddChild and DoRemoveChild maintain it otherwise.
    /// </summary>
    private readonly List<DbBase> _childList = new List<DbBase>();
    private Layer _layer;
    private PcbPolyType _type;
    /// <summary>
    /// Corners in local coordinates. Corners and GetGeometry transform copies of it to world space,
    /// so this instance itself is never transformed.
    /// </summary>
    private Poly _poly = new Poly();
    private readonly Props _props = new Props();
    #endregion

    #endregion

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The handler is copied to a local first so that a subscriber removed between the null test
    /// and the call cannot leave a null delegate.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion

    #region Properties

    #region Abstract Overrides

    public override DbClassId ClassId
    {
      get { return DbClassId.PcbPoly; }
    }

    public override DbClassBits ClassBit
    {
      get { return base.ClassBit | DbClassBits.PcbPolyBit; }
    }

    /// <summary>
    /// Returns a read-only wrapper over the live list, so callers see later changes but cannot add
    /// or remove through it.
    /// </summary>
    public override ReadOnlyCollection<DbBase> ChildList
    {
      get { return _childList.AsReadOnly(); }
    }

    public override int ChildCount
    {
      get { return _childList.Count; }
    }

    [DataMember]
    public override Props Props { get { return _props; } }

    [DataMember]
    public override String Name
    {
      get { return _name; }
      set
      {
        ChangeValue((int)SysPropId.PolyName, _name,
          () => _name = value,
          oldValue => Name = oldValue);
      }
    }

    [DataMember]
    public Int32 LineWidth
    {
      get { return _lineWidth; }
      set
      {
        ChangeValue((int)SysPropId.PolyLineWidth, _lineWidth,
          () => _lineWidth = value,
          oldValue => LineWidth = oldValue);
      }
    }

    [DataMember]
    public override Layer Layer
    {
      get { return _layer; }
      set
      {
        ChangeValue((int)SysPropId.PolyLayer, _layer,
          () => _layer = value,
          oldValue => Layer = oldValue);
      }
    }

    /// <summary>
    /// The net comes only from the parent. A poly whose parent is not a PcbNet has no net, and
    /// assigning Net always throws.
    /// </summary>
    public override PcbNet Net
    {
      get { return Parent is PcbNet ? Parent as PcbNet : null; }
      set { throw new DbGeneralException("Net must be set by application."); }
    }

    /// <summary>
    /// Resolution order: the net's own spacing if it has a net and that spacing is nonzero,
    /// otherwise the PcbDefaultSpacing property, otherwise 0. For example, net spacing 0 with a
    /// default of 8 gives 8. Setting it always throws.
    /// </summary>
    public override int Spacing
    {
      get 
      { 
        if(Net != null)
        {
          if (Net.Spacing != 0) return Net.Spacing;
          return (Int32?) this[SysPropId.PcbDefaultSpacing] ?? 0;
        }
        return (Int32?) this[SysPropId.PcbDefaultSpacing] ?? 0;
      }
      set { throw new Exception("Cannot set spacing-per-poly"); }
    }

    [DataMember]
    public PcbPolyType Type
    {
      get { return _type; }
      set
      {
        ChangeValue((int)SysPropId.PolyType, _type,
          () => _type = value,
          oldValue => Type = oldValue);
        // Runs after ChangeValue, so a board outline is forced onto AllLayers through the Layer
        // setter, which records its own undo step.
        if (_type == PcbPolyType.BoardOutline) 
          Layer = Layer.AllLayers;
      }
    }
    #endregion

    #region PcbPoly-Specific Properties

    /// <summary>
    /// Number of local corners, and the upper bound for the corner loops in Pick and Reduce.
    /// </summary>
    public Int32 Count { get { return _poly.Count; } }

    [DataMember]
    public Poly LocalCorners
    {
      get { return _poly; }
      set 
      {
        // Called before the change so that any existing pour fill is cleared and its undo entry is
        // recorded ahead of the corner change.
        RefreshPour();
        ChangeValue(10905, _poly,
          () => _poly = value,
          oldVal => LocalCorners = oldVal); 
        if(_type == PcbPolyType.BoardOutline)
        {
          OnPropertyChanged("LocalCorners");
        }
      }
    }

    /// <summary>
    /// Builds a fresh world-space copy on every call, so repeated use in a loop repeats the copy
    /// and transform.
    /// </summary>
    public Poly Corners
    {
      get
      {
        Shape corners = new Poly(LocalCorners);
        TransformToWorld(ref corners);
        return corners as Poly;
      }
    }

    /// <summary>
    /// Widens the corner bounds by half the stroke on each side. For example, a line width of 200
    /// expands every edge by 100.
    /// </summary>
    public override Rct LocalBounds
    {
      get
      {
        Rct result = _poly.Bounds();
        result.Expand(_lineWidth/2);
        return result;
      }
    }
    /// <summary>
    /// True for every poly whose parent is not a Comp, so RefreshPour clears children of board
    /// polys and leaves component polys alone.
    /// </summary>
    public bool IsPour => !(Parent is Comp);

    #endregion

    #endregion

    #region Methods

    #region Abstract Overrides

    #region GetMappedPropNames

    /// <summary>
    /// Exposes the four poly properties by id and passes every other id to the base indexer. Sets
    /// go through the normal property setters, so they record undo steps; a value of the wrong
    /// boxed type throws on the cast.
    /// </summary>
    public override object this[SysPropId propId]
    {
      get
      {
        switch (propId)
        {
          case SysPropId.PolyName:
            return Name;
          case SysPropId.PolyLineWidth:
            return LineWidth;
          case SysPropId.PolyLayer:
            return Layer;
          case SysPropId.PolyType:
            return Type;
          default:
            return base[propId];

        }
      }
      set
      {
        switch (propId)
        {
          case SysPropId.PolyName:
            Name = (String)value;
            break;
          case SysPropId.PolyLineWidth:
            LineWidth = (Int32)value;
            break;
          case SysPropId.PolyLayer:
            Layer = (Layer)value;
            break;
          case SysPropId.PolyType:
            Type = (PcbPolyType)value;
            break;
          default:
            base[propId] = value;
            break;
        }
      }
    }

    /// <summary>
    /// Appends the four ids handled by the indexer to the base list, so generic property editors
    /// can see them.
    /// </summary>
    public override List<SysPropId> GetMappedPropNames()
    {
      var propNames = base.GetMappedPropNames();

      propNames.Add(SysPropId.PolyName);
      propNames.Add(SysPropId.PolyLineWidth);
      propNames.Add(SysPropId.PolyLayer);
      propNames.Add(SysPropId.PolyType);

      return propNames;
    }

    #endregion

    #region AddChild/RemoveChild
    protected override void DoAddChild(DbBase child)
    {
      _childList.Add(child);
    }

    protected override void DoRemoveChild(DbBase child)
    {
      _childList.Remove(child);
    }

    #endregion AddChild/RemoveChild

    #region GetGeometry

    /// <summary>
    /// Picks a shape from the corner layout. Board outlines of six corners starting with an arc
    /// become a Circle. Three-corner polys that contain arc begin, centre and end flags become an
    /// Arc. Any other poly becomes a flattened poly, or with segIdx set, one thick segment.
    /// </summary>
    public override Shape GetGeometry(Int32 oversizeRad, Int32 segIdx = -1)
    {
      //Check if it is a circle
      if (Type == PcbPolyType.BoardOutline && _poly.Count == 6 && _poly[0].Flags == CrnFlags.Arcbeg)
      {
        // When ClipperPour cannot offset the poly it returns null, and CreateContour is used
        // instead; with a zero oversize a plain copy is used.
        Shape offsetShape;
        if (oversizeRad != 0)
        {
          offsetShape = ClipperPour.OffsetPoly(_poly, oversizeRad);
          if (offsetShape == null)
            offsetShape = _poly.CreateContour(oversizeRad);
        }
        else
          offsetShape = new Poly(_poly);
        TransformToWorld(ref offsetShape);
        Poly polyOffsetShape = offsetShape as Poly;
        // The arc starting at corner 0 gives the centre and radius for the returned circle; the
        // other corners are not read here.
        Arc arc = new Arc(polyOffsetShape, 0);
        Circle result = new Circle(arc.Center, arc.Radius);
        return result;
      }

      // Each of the three nested Any checks needs one of the three arc flags to be present before
      // the corners are sorted into start, centre and end.
      if (_poly.Count == 3)
      {
        if (_poly.Pnts.Any(pnt => pnt.Flags == CrnFlags.Arcbeg))
        {
          if (_poly.Pnts.Any(pnt => pnt.Flags == CrnFlags.Arcctr))
          {
            if (_poly.Pnts.Any(pnt => pnt.Flags == CrnFlags.Arcend))
            {
              Pnt arcStart = null;
              Pnt arcEnd = null;
              Pnt arcCenter = null;
              foreach (var pnt in _poly.Pnts)
              {
                // Flags are tested bitwise here, and any corner with neither the begin nor the
                // centre bit is taken as the arc end.
                if ((pnt.Flags & CrnFlags.Arcbeg) != 0)
                  arcStart = pnt;
                else if ((pnt.Flags & CrnFlags.Arcctr) != 0)
                  arcCenter = pnt;
                else
                  arcEnd = pnt;
              }
              Shape result = new Arc(arcStart, arcEnd, arcCenter);
              TransformToWorld(ref result);
              return result;
            }
          }
        }
      }
      {
        // With segIdx of -1 the whole poly is returned, offset by oversizeRad, marked filled for
        // Filled, Keepout, PourErase and PourFill types, and flattened.
        if (segIdx == -1)//a poly
        {
          Shape offsetShape;
          if (oversizeRad != 0)
          {
            offsetShape = ClipperPour.OffsetPoly(_poly, oversizeRad);
            if (offsetShape == null)
              offsetShape = _poly.CreateContour(oversizeRad);
          }
          else
            offsetShape = new Poly(_poly);
          TransformToWorld(ref offsetShape);
          Poly polyOffsetShape = offsetShape as Poly;
          if ((Type == PcbPolyType.Filled) || (Type == PcbPolyType.Keepout)
              || (Type == PcbPolyType.PourErase) || (Type == PcbPolyType.PourFill))
            polyOffsetShape.Filled = true;
          return polyOffsetShape.CreateFlattenedCopy();
        }// a segment
        // Segment segIdx runs from corner segIdx to segIdx+1, so segIdx must be at most Count-2.
        // The radius adds the oversize to half the width; for example a width of 200 with oversize
        // 50 gives 150. This path uses the local corners without offsetting them.
        Shape result = new ThickSeg(_poly[segIdx].Pnt, _poly[segIdx + 1].Pnt, LineWidth/2 + oversizeRad);
        TransformToWorld(ref result);
        return result;
      }
    }
    #endregion GetGeometry

    #region Pick
    /// <summary>
    /// Measures how close ticket.PickLoc is to this poly and, if the result beats the ticket's
    /// current best, records this poly, the corner index, the pick code, an area and the layer in
    /// the ticket. Filled and keepout interiors count as distance 0.
    /// </summary>
    public override void Pick(PickTicket ticket)
    {
      //if we are ignoring components and this is a component, don't pick it
      if (Parent is Comp)
      {
        if ((ticket.Flags & PickableFlags.CompsPickable) == 0)
          return;
      }
      else if ((ticket.Flags & PickableFlags.PolysPickable) == 0)
        return;

      // if this is a Pcb, only pick it if it is visible
      CadColor color;
      // On a board, a layer whose colour has zero alpha is hidden, and polys on it cannot be
      // picked.
      if (ticket.RootObject is PcbBoard)
      {
        color =
          (CadColor)ticket.RootObject[SysPropId.PcbLayerColor, (Byte)Layer];
        if (color.A == 0)
          return;
      }

      // Starting from Int32.MaxValue lets the first segment or arc always set the best values.
      Int32 bestDistance = Int32.MaxValue;
      Int32 bestCorner = 0;
      var pickCode = PickCode.NoPick;

      Poly corners = Corners;

      // An inside hit only counts for Filled and Keepout. When the ticket already holds a non-poly
      // object, the poly gives way and the method returns.
      if (_type == PcbPolyType.Filled || _type == PcbPolyType.Keepout)
      {
        if (ticket.PickLoc.InPoly(corners))
        {
          bestDistance = 0;
          bestCorner = -1;
          pickCode = PickCode.PickObject;

          // Check if this is a better pick, if not, abandon it
          if ((ticket.BestObject != null) && !(ticket.BestObject is PcbPoly))
            return;
        }
      }

      switch (_type)
      {
        case PcbPolyType.Filled:
        case PcbPolyType.Keepout:
        case PcbPolyType.BoardOutline:
        case PcbPolyType.Outline:
        case PcbPolyType.PourFill:
        case PcbPolyType.PourErase:
        case PcbPolyType.PourSpoke:
        default:
          // step to each corner, processing the regular corners and the beginning of arcs
          for (var idx = 0; idx < Count; )
          {
            switch (corners[idx].Flags)
            {
              // For a plain corner the segment to the next corner is measured, minus 100 for board
              // outlines or half the stroke otherwise, and clamped at 0.
              case CrnFlags.Corner:
                // look at segment from corner idx to corner idx+1
                if (idx + 1 < Count)
                {
                  Int32 distance = ticket.PickLoc.Distance(corners[idx].Pnt, corners[(idx + 1)].Pnt);

                  if (_type == PcbPolyType.BoardOutline)
                    distance -= 100;
                  else
                    distance -= _lineWidth/2;
                  if (distance < 0)
                    distance = 0;
                  // The <= test lets a later segment at equal distance replace an interior hit or
                  // an earlier segment, whereas the arc cases use a strict <.
                  if (distance <= bestDistance)
                  {
                    bestDistance = distance;
                    bestCorner = idx;

                    Int32 dist1 = ticket.PickLoc.Distance(corners[idx]);
                    Int32 dist2 = ticket.PickLoc.Distance(corners[(idx + 1)]);
                    // The nearer endpoint is chosen. If it lies within MaxDistance the pick is
                    // that corner (idx or idx+1); otherwise it is PickReverse on the segment.
                    if (dist1 < dist2)
                    {
                      pickCode = (dist1 <= ticket.MaxDistance) ? PickCode.PickCorner : PickCode.PickReverse;
                    }
                    else
                    {
                      if (dist2 <= ticket.MaxDistance)
                      {
                        pickCode = PickCode.PickCorner;
                        bestCorner = idx + 1;
                      }
                      else
                      {
                        pickCode = PickCode.PickReverse;
                      }
                    }

                  }
                }
                ++idx;
                break;
              // The arc can appear as centre-begin-end or centre-end-begin; the Arc is always
              // built from begin, end and centre. Any other order just advances one corner.
              case CrnFlags.Arcctr:
                if (idx + 2 < Count)
                {

                  Arc arc;
                  if (corners[idx + 1].Flags == CrnFlags.Arcbeg)
                  {
                    if (corners[idx + 2].Flags == CrnFlags.Arcend)
                    {
                      arc = new Arc(corners[idx + 1], corners[idx + 2], corners[idx]);
                    }
                    else
                    {
                      ++idx;
                      break;
                    }
                  }
                  else
                  {
                    if (corners[idx + 2].Flags == CrnFlags.Arcbeg)
                    {
                      if (corners[idx + 1].Flags == CrnFlags.Arcend)
                      {
                        arc = new Arc(corners[idx + 2], corners[idx + 1], corners[idx]);
                      }
                      else
                      {
                        ++idx;
                        break;
                      }
                    }
                    else
                    {
                      ++idx;
                      break;
                    }
                  }
                  Int32 distance = ticket.PickLoc.Distance(arc);
                  if (distance < 0)
                    distance = 0;
                  if (distance < bestDistance)
                  {
                    bestDistance = distance;
                    bestCorner = idx;
                    pickCode = PickCode.PickArcStart;
                  }
                  idx = idx + 3;// skip processing arc
                }
                else
                  ++idx;
                break;
              // Only the begin-centre-end triple is treated as an arc. When it matches, all three
              // corners are consumed and the arc start is reported.
              case CrnFlags.Arcbeg:
                bool isArc = true;
                isArc &= ((idx + 2) < Count);
                isArc &= corners[(idx + 1)].Flags == CrnFlags.Arcctr;
                isArc &= corners[(idx + 2)].Flags == CrnFlags.Arcend;
                if (!isArc) ++idx;
                else
                {
                  Arc arc = new Arc(corners[idx], corners[idx + 2], corners[idx + 1]);
                  Int32 distance = ticket.PickLoc.Distance(arc);
                  if (distance < 0) distance = 0;
                  if (distance < bestDistance)
                  {
                    bestDistance = distance;
                    bestCorner = idx;
                    pickCode = PickCode.PickArcStart;
                  }
                  idx = idx + 3;// skip processing arc
                }
                break;
              // Mirror of the begin case for end-centre-begin order; here the pick is reported as
              // PickArcEnd.
              case CrnFlags.Arcend:
                isArc = true;
                isArc &= ((idx + 2) < Count);
                isArc &= corners[(idx + 1)].Flags == CrnFlags.Arcctr;
                isArc &= corners[(idx + 2)].Flags == CrnFlags.Arcbeg;
                if (!isArc) ++idx;
                else
                {
                  Arc arc = new Arc(corners[idx + 2], corners[idx], corners[idx + 1]);
                  Int32 distance = ticket.PickLoc.Distance(arc);
                  if (distance < 0) distance = 0;
                  if (distance < bestDistance)
                  {
                    bestDistance = distance;
                    bestCorner = idx;
                    pickCode = PickCode.PickArcEnd;
                  }
                  idx = idx + 3;// skip processing arc
                }
                break;
              default:
                ++idx;
                break;
            }
          }
          break;
      } // switch
      // A pick is accepted only within MaxDistance. A strictly closer result always replaces the
      // ticket's best; an equal one must win the tie-break below.
      if (bestDistance < 0)
        bestDistance = 0;
      if (bestDistance <= ticket.MaxDistance)
      {

        if (bestDistance < ticket.BestDistance)
        {
          // pick seems to be better than previous best
          ticket.BestDistance = bestDistance;
          ticket.BestObject = this;
          ticket.BestCorner = bestCorner;

          // BestArea is the world bounds area for interior picks, or a stroke measure (100 for
          // board outlines, else the line width) for edge picks; the tie-break compares it so
          // smaller objects win.
          if (pickCode == PickCode.PickObject)
            ticket.BestArea = corners.Bounds().Area();
          else
          {
            ticket.BestArea = (_type == PcbPolyType.BoardOutline) ? 100 : _lineWidth;
          }

          ticket.PickCode = pickCode;
          ticket.BestLayer = _layer;
        }
        else if (bestDistance == ticket.BestDistance)
        {
          // Ties go to the smaller area and then to the layer nearer the current layer. For
          // example, with current layer 3 and best layer 1, a poly on layer 2 wins because |2-3|=1
          // < |1-3|=2.
          bool isBetter = false;
          if (pickCode == PickCode.PickObject)
          {
            if (corners.Bounds().Area() < ticket.BestArea)
              isBetter = true;
            else if (corners.Bounds().Area() == ticket.BestArea &&
                     (Math.Abs((Byte)_layer - (Byte)ticket.CurrentLayer) <
                      Math.Abs((Byte)ticket.BestLayer - (Byte)ticket.CurrentLayer)))
            {
              // these pickables are identical, except for the layer.  The layer closest to ticket,current layer wins
              isBetter = true;
            }
          }
          else
          {
            if (_lineWidth < ticket.BestArea)
              isBetter = true;
            else if (_lineWidth == ticket.BestArea &&
                     (Math.Abs((Byte)_layer - (Byte)ticket.CurrentLayer) <
                      Math.Abs((Byte)ticket.BestLayer - (Byte)ticket.CurrentLayer)))
            {
              // these pickables are identical, except for the layer.  The layer closest to ticket,current layer wins
              isBetter = true;
            }
          }
          if (isBetter)
          {
            ticket.BestDistance = bestDistance;
            ticket.BestObject = this;
            ticket.BestCorner = bestCorner;
            ticket.BestArea = pickCode == PickCode.PickObject ? corners.Bounds().Area() : _lineWidth;
            ticket.PickCode = pickCode;
            ticket.BestLayer = _layer;
          }
        }
      }
    }
    #endregion Pick

    #region DeepCopy

    /// <summary>
    /// Fields are assigned directly, so the copy makes no undo entries, sends no notifications and
    /// skips the board-outline layer rule. Corners and props are copied, but pour children and the
    /// parent are not.
    /// </summary>
    public override Object DeepCopy()
    {
      var result = new PcbPoly
      {
        _name = _name,
        _lineWidth = _lineWidth,
        _layer = _layer,
        _type = _type,
        _poly = new Poly(_poly)
      };
      if (Props != null) result.Props.CopyFrom(Props);
      return result;
    }
    #endregion DeepCopy

    #region Serialize/DeSerialize
    /// <summary>
    /// Writes the base data, the name, type, layer and width, then one Crn element per corner. X
    /// and Y come from the local corners, and Flags is written only when the flag is not a plain
    /// Corner.
    /// </summary>
    public override Boolean Serialize(XElement elem)
    {
      base.Serialize(elem);
      elem.Add(new XAttribute("Name", Name));
      elem.Add(new XAttribute("Type", Type.ToString()));
      elem.Add(new XAttribute("Layer", Layer.ToString()));
      elem.Add(new XAttribute("LineWidth", LineWidth.ToString(Units.Display)));

      for (Int32 pntIdx = 0; pntIdx < Corners.Count; pntIdx++)
      {
        XElement cElem = new XElement("Crn");
        cElem.Add(new XAttribute("X",
          LocalCorners[pntIdx].X.ToString(Units.Display)));
        cElem.Add(new XAttribute("Y",
          LocalCorners[pntIdx].Y.ToString(Units.Display)));

        if (LocalCorners[pntIdx].Flags != CrnFlags.Corner)
        {
          cElem.Add(new XAttribute("Flags",
            LocalCorners[pntIdx].Flags.ToString()));
        }
        elem.Add(cElem);
      }
      return true;
    }

    /// <summary>
    /// Reads the attributes back through the property setters, so each one records an undo step.
    /// Corners are appended through AddCorner after any corners already present.
    /// </summary>
    public override Boolean DeSerialize(XElement elem,
      Dictionary<Int32, Object> uidMap)
    {
      base.DeSerialize(elem, uidMap);
      Name = (String)elem.Attribute("Name");

      String polyType = (String)elem.Attribute("Type");
      // Only these four type names are recognised; any other value leaves Type as it was.
      if (polyType == "BoardOutline") Type = PcbPolyType.BoardOutline;
      else if (polyType == "Outline") Type = PcbPolyType.Outline;
      else if (polyType == "Filled") Type = PcbPolyType.Filled;
      else if (polyType == "Keepout") Type = PcbPolyType.Keepout;

      // Layer is read after Type, so an explicit Layer attribute replaces the AllLayers that the
      // board-outline Type setter assigns.
      Layer = LayerFuncs.ParseLayerName((String)elem.Attribute("Layer"));
      LineWidth = UnitFuncs.Parse((String)elem.Attribute("LineWidth"), Units.Mil);

      foreach (XElement cElem in elem.Elements("Crn"))
      {
        Int32 X = UnitFuncs.Parse((String)cElem.Attribute("X"), Units.Mil);
        Int32 Y = UnitFuncs.Parse((String)cElem.Attribute("Y"), Units.Mil);
        XAttribute flagElem = cElem.Attribute("Flags");
        CrnFlags flags = CrnFlags.Corner;
        if (flagElem != null)
        {
          String flagStr = (String)flagElem;
          flags = (CrnFlags)Enum.Parse(typeof(CrnFlags), flagStr);
        }
        // A Flags value that is not a CrnFlags name makes Enum.Parse throw before the corner is
        // added.
        AddCorner(new PolyPnt(X, Y, flags));
      }
      if (_type == PcbPolyType.BoardOutline)
      {
        OnPropertyChanged("LocalCorners");
      }
      return true;
    }
    #endregion Serialize/DeSerialize

    #region Dump/toString
    /// <summary>
    /// Writes a one-line summary of the scalar properties; corners and children are not included.
    /// </summary>
    public override void DumpObject(StringBuilder sb)
    {
      sb.Append("<PcbPoly Name=\"" + Name +
        "\" Layer=\"" + Layer.ToString() +
        "\" LineWidth=\"" + LineWidth.ToString() +
        "\" Type=\"" + Type.ToString() + "\"/>\n");
    }

    /// <summary>
    /// Width is shown only for the outline types, in the controller's current units, and the net
    /// name or "No net" is always added.
    /// </summary>
    public override void GetToolTipInfo(List<String> strList)
    {
      strList.Add("Poly: " + Type.ToString());
      strList.Add("Layer: " + Layer);
      if (Type == PcbPolyType.BoardOutline || Type == PcbPolyType.Outline)
      {
        strList.Add("Width: " + LineWidth.ToString(CadFramework.CurrentController.CurrentUnits));
      }
      if (Net != null)
      {
        strList.Add("Net name: " + Net.Name);
      }
      else
        strList.Add("No net");
    }
    #endregion Dump/toString

    #endregion Abstract Overrides

    #region PcbPoly-Specific Methods

    #region Corner Operations

    /// <summary>
    /// An index outside 0..Count is ignored silently. Count itself appends. The undo step removes
    /// the corner at the same index.
    /// </summary>
    public void InsertCorner(Int32 idx, PolyPnt p)
    {
      if (idx >= 0 && idx <= _poly.Count)
      {
        RefreshPour();
        ChangeValue(10906,
          idx, (PolyPnt)null,
          () => _poly.Insert(idx, p),
          (i, oldVal) => RemoveCorner(i), true);

        if (_type == PcbPolyType.BoardOutline)
        {
          OnPropertyChanged("LocalCorners");
        }
      }
    }

    public void AddCorner(PolyPnt p)
    {
      InsertCorner(Count, p);
    }

    /// <summary>
    /// An out-of-range index is ignored. The removed point is stored so that the undo step can
    /// reinsert it with InsertCorner.
    /// </summary>
    public void RemoveCorner(Int32 idx)
    {
      if (idx >= 0 && idx < _poly.Count)
      {
        RefreshPour();
        ChangeValue(10907,
          idx, _poly[idx],
          () => _poly.Remove(idx),
          InsertCorner, true);

        if (_type == PcbPolyType.BoardOutline)
        {
          OnPropertyChanged("LocalCorners");
        }
      }
    }

    public PolyPnt GetCorner(Int32 idx)
    {
      return _poly[idx];
    }

    /// <summary>
    /// The index is not range-checked here. The undo step calls SetCorner again with the old point,
    /// which records a further change.
    /// </summary>
    public void SetCorner(Int32 idx, PolyPnt p)
    {
      RefreshPour();
      ChangeValue(10908, idx, _poly[idx],
        () => _poly[idx] = p,
        (i, oldVal) => SetCorner(i, oldVal));
      if (_type == PcbPolyType.BoardOutline)
      {
        OnPropertyChanged("LocalCorners");
      }
    }

    /// <summary>
    /// Returns the segment from corner crnIdx to crnIdx+1 in local coordinates, so crnIdx must be
    /// at most Count-2.
    /// </summary>
    public Seg GetSegment(Int32 crnIdx)
    {
      return new Seg(_poly[crnIdx].Pnt, _poly[crnIdx + 1].Pnt);
    }
    #endregion Corner Operations

    #region Reduce

    /// <summary>
    /// Repeats backward passes until a pass removes nothing. The first and last corners are never
    /// tested, so the ends stay fixed. Returns trackingCorner, shifted down by one for each removal
    /// at or before it.
    /// </summary>
    public Int32 Reduce(Int32 trackingCorner, Boolean skipTrackingCrn = false)
    {
      Boolean change = true;

      while (change) // if a change is made, repeat
      {
        change = false;

        // iterate backwards
        for (Int32 cIdx = Count - 2; cIdx >= 1; cIdx--)
        {
          // With skipTrackingCrn set, the corner at trackingCorner is kept even if it is a
          // duplicate or collinear.
          if (skipTrackingCrn && (cIdx == trackingCorner))
            continue; // don't reduce the corner where the poly tracking started

          // Corners within 0.0005 inch of the next corner count as duplicates. Each removal goes
          // through RemoveCorner, so it clears the pour and records an undo step.
          if (_poly[cIdx].Pnt.IsCloseTo(_poly[cIdx + 1].Pnt, Geom.Geom.InchToUnit(.0005)))
          {
            // this corner overlaps next corner - remove it
            if (cIdx <= trackingCorner)
              --trackingCorner;
            RemoveCorner(cIdx);
            change = true;
          }
          else
          {
            // look for corners on the same vector
            var apex = _poly[cIdx].Pnt;

            if (cIdx > 0 && _poly[cIdx].Pnt != _poly[cIdx + 1].Pnt &&
                _poly[cIdx].Pnt != _poly[cIdx - 1].Pnt)
            {
              double v1Angle = apex.SlopeTo(_poly[(cIdx - 1)].Pnt);
              double v2Angle = apex.SlopeTo(_poly[(cIdx + 1)].Pnt);
              // The slopes to both neighbours are compared modulo 180, so straight-through and
              // doubled-back corners both count as collinear. For example, slopes 90 and 270 give
              // 180%180=0, and 10 and 10.05 give 0.05; either removes the apex.
              double delta = Math.Abs(v2Angle - v1Angle)%180.0;
              if (delta < .1 || delta > 179.9)
              {
                // all three corners are colinear - remove this one
                if (cIdx <= trackingCorner)
                  --trackingCorner;
                RemoveCorner(cIdx);
                change = true;
              }
            }
          }
        }
      }
      return trackingCorner;
    }

    /// <summary>
    /// Replaces the corners with a reversed copy through LocalCorners, so the reversal is a single
    /// undoable change.
    /// </summary>
    public Int32 Reverse(Int32 trackingCrn)
    {
      Poly reversepoly = new Poly();
      for (int idx = Count - 1; idx >= 0; idx--)
      {
        reversepoly.Add(_poly[idx]);
      }
      LocalCorners = reversepoly;
      // trackingCrn is treated as a segment start. For example, with 5 corners, segment 1 (corners
      // 1 to 2) becomes corners 3 to 2 after the reversal, and it starts at 5-1-2=2.
      return Count - trackingCrn - 2;
    }

    #endregion Reduce

    #region Copper Pour  
    /// <summary>
    /// Adds obj's obstacle shapes for this poly's layer to shapeList. Same-net pads and vias are
    /// registered in qtConnect as spoke targets. The method then recurses into every child of obj,
    /// and it skips null and this poly itself.
    /// </summary>
    private void AddOneObjToCopperPour(QuadTree<PourConnect> qtConnect, DbBase obj, List<Shape> shapeList, Int32 viaRad)
    {
      if (obj == null || obj == this)
        return;
      switch (obj.ClassId)
      {
        // Pads on this layer are always cut out, enlarged by the pad spacing, even on this net;
        // same-net pads also get a 1000 by 1000 entry so AddConnectedFill can spoke to them.
        case DbClassId.PcbPad:
          {
            Pad pad = (Pad)obj;
            if (pad.IsPadOnLayer(Layer))
            {
              shapeList.Add(pad.GetGeometry(pad.Spacing));
              if ((Net != null) && (pad.Net == Net))
              {
                Pnt padLoc = pad.WorldLocation;
                PourConnect connect = new PourConnect(){Loc = padLoc, CrnIdx = -1, Obj = pad};
                qtConnect.AddObject(connect, new Rct(padLoc, 1000, 1000));
              }
            }
          }
          break;
        // Route segments on this layer are cut out only when they belong to another net, or when
        // this poly has no net. Vias on any layer always get a circular cutout of via radius plus
        // route spacing.
        case DbClassId.PcbRoute:
          {
            Route route = (Route)obj;
            for (int i = 0; i < route.Count - 1; ++i)
            {
              if (route.GetCornerLayer(i) == Layer)
              {
                if (Net == null || Net != route.Net)
                  shapeList.Add(route.GetGeometry(route.Spacing, i));
              }
              if (route.IsVia(i))
              {
                Circle viaCircle = new Circle(route.GetCornerLoc(i), viaRad + route.Spacing);
                shapeList.Add(viaCircle);

                if (Net != null && route.Net == Net)
                {
                  PourConnect connect = new PourConnect() {Loc = route.GetCornerLoc(i), CrnIdx = i, Obj = route};
                  qtConnect.AddObject(connect, new Rct(connect.Loc, 1000, 1000));
                }
              }
            }
          }
          break;
        // Other outlines become thick segments of half width plus spacing; keepouts are enlarged
        // by 10; filled polys of another net are cut out only when smaller than this poly, so the
        // smaller area wins the overlap.
        case DbClassId.PcbPoly:
          {
            PcbPoly poly = (PcbPoly)obj;
            if (poly.Type == PcbPolyType.BoardOutline || 
                poly.Type == PcbPolyType.Outline)
            {
              if ((poly.Layer == Layer || poly.Layer == Layer.AllLayers) && (Net == null || Net != poly.Net))
              {
                Poly pp = poly.LocalCorners.CreateFlattenedCopy();
                for (int i = 0; i < pp.Count - 1; ++i)
                {
                  Shape poly2 = new ThickSeg(pp[i].Pnt, pp[i + 1].Pnt, poly.LineWidth / 2 + poly.Spacing);
                  poly.TransformToWorld(ref poly2);
                  shapeList.Add(poly2);
                }
              }
            }
            else if (poly.Type == PcbPolyType.Keepout)
            {
              if (poly.Layer == Layer || poly.Layer == Layer.AllLayers)
                shapeList.Add(poly.GetGeometry(10));
            }
            else if (poly.Type == PcbPolyType.Filled)
            {
                if (poly.Layer == Layer || poly.Layer == Layer.AllLayers)
                {
                    if (Net != poly.Net && Corners.Area() > poly.Corners.Area())
                        shapeList.Add(poly.GetGeometry(poly.Spacing));
                }
            }
          }
          break;
      }
      foreach (DbBase childObj in obj.ChildList)
      {
        AddOneObjToCopperPour(qtConnect, childObj, shapeList, viaRad);
      }
    }
    /// <summary>
    /// Drops the generated pieces directly, without an undo entry or a refresh.
    /// </summary>
    public void EraseFill()
    {
      _childList.Clear();
    }

    /// <summary>
    /// Collects PourErase polys from poly and all its descendants, depth first. Every child is cast
    /// to PcbPoly.
    /// </summary>
    private void GetPourHoles(PcbPoly poly, List<PcbPoly> holeList)
    {
      if (poly.Type == PcbPolyType.PourErase)
      {
        holeList.Add(poly);
      }
      foreach (PcbPoly child in poly.ChildList)
      {
        GetPourHoles(child, holeList);
      }
    }

    /// <summary>
    /// Returns whether filledPoly should be kept. Spokes always stay. Erase polys stay but have
    /// their children checked. Fill pieces with a net stay only if at least one spoke reaches a
    /// same-net pad or via. When this poly has no net, every piece is kept unchecked.
    /// </summary>
    private bool AddConnectedFill(PcbPoly filledPoly, QuadTree<PourConnect> qtConnect, int viaRad)
    {
      if(filledPoly.Type == PcbPolyType.PourSpoke)
      {
        return true;
      }
      if(filledPoly.Type == PcbPolyType.PourErase)
      {
        // Iterating backwards lets failing children be removed without shifting the indices still
        // to be visited.
        for (int idx = filledPoly.ChildCount - 1; idx >= 0; --idx)
        {
          if (!AddConnectedFill(filledPoly.ChildList[idx] as PcbPoly, qtConnect, viaRad))
          {
            filledPoly.RemoveChild(filledPoly.ChildList[idx]);
          }
        }

        return true;
      }

      if (Net != null)
      {
        // Bounds are widened by the via radius so that pads and vias just outside the piece are
        // still gathered.
        Rct bounds = filledPoly.Corners.Bounds(viaRad);
        bool addedASpoke = false;

        List<QtObject<PourConnect>> nearPours = new List<QtObject<PourConnect>>();
        qtConnect.Gather(bounds, nearPours);
        foreach (QtObject<PourConnect> qPour in nearPours)
        {
          PourConnect pour = qPour.Item;
          Poly corners = filledPoly.Corners;
          if(pour.Obj is Pad)
          {
            if (bounds.PntInside(pour.Loc))
            {
              Pad pad = (Pad)pour.Obj;
              var spokes = pad.GetThermalSpokes(Layer);
              foreach (Seg spoke in spokes)
              {
                // A spoke counts only if its outer end P2 is inside this fill piece. The only
                // PcbPoly entries in qtConnect are the erase holes registered by PourFill, so a
                // spoke ending inside a hole is dropped.
                if (spoke.P2.InPoly(corners))
                {
                  bool alreadyInPour = false;
                  List<QtObject<PourConnect>> nearPours2 = new List<QtObject<PourConnect>>();
                  //small rectangle around 
                  qtConnect.Gather(new Rct(spoke.P2, 5, 5), nearPours2);
                  foreach (QtObject<PourConnect> pour2 in nearPours2)
                  {
                    if (pour2.Item.Obj is PcbPoly)
                    {
                      PcbPoly poly2 = (PcbPoly)pour2.Item.Obj;
                      if (spoke.P2.InPoly(poly2.Corners))
                      {
                        //this is inside an already connected pour, skip adding spoke
                        alreadyInPour = true;
                        break;
                      }
                    }
                  }
                  if(!alreadyInPour)
                  {
                    PcbPoly segPoly = new PcbPoly {Type = PcbPolyType.PourSpoke};
                    segPoly.AddCorner(new PolyPnt(spoke.P1));
                    segPoly.AddCorner(new PolyPnt(spoke.P2));
                    segPoly.Layer = Layer;
                    segPoly.LineWidth = pad.Spacing;
                    filledPoly.AddChild(segPoly);
                    addedASpoke = true;
                  }
                }
              }
            }
          }
          else if(pour.Obj is Route)
          {
            Route route = (Route)pour.Obj;
            if (bounds.PntInside(pour.Loc))
            {
              // Vias get four spokes at 45, 135, 225 and 315 degrees, reaching just past the via
              // cutout. For example, a via radius of 30 with route spacing 8 gives spokes 48 long.
              Pnt spokeDir = new Pnt(viaRad + route.Spacing + 10, 0);
              double angle = 45.0;
              for (int i = 0; i < 4; ++i)
              {
                Pnt spokeEnd = new Pnt(spokeDir);
                spokeEnd.Rotate(angle);
                spokeEnd += pour.Loc;
                if (spokeEnd.InPoly(corners))
                {
                  bool alreadyInPour = false;
                  List<QtObject<PourConnect>> nearPours2 = new List<QtObject<PourConnect>>();
                  qtConnect.Gather(new Rct(spokeEnd, 5, 5), nearPours2);
                  foreach (QtObject<PourConnect> pour2 in nearPours2)
                  {
                    if (pour2.Item.Obj is PcbPoly)
                    {
                      PcbPoly poly2 = (PcbPoly)pour2.Item.Obj;
                      if (spokeEnd.InPoly(poly2.Corners))
                      {
                        //this is inside an already connected pour, skip adding spoke
                        alreadyInPour = true;
                        break;
                      }
                    }
                  }
                  if(!alreadyInPour)
                  {
                    PcbPoly segPoly = new PcbPoly { Type = PcbPolyType.PourSpoke };
                    segPoly.AddCorner(new PolyPnt(pour.Loc));
                    segPoly.AddCorner(new PolyPnt(spokeEnd));
                    segPoly.Layer = Layer;
                    segPoly.LineWidth = route.Spacing;
                    filledPoly.AddChild(segPoly);
                    addedASpoke = true;
                  }
                }
                angle += 90.0;
              }
            }
          }
        }
        // A same-net piece with no spoke would be an isolated island, so false tells the caller to
        // remove it.
        if(!addedASpoke)
        {
          //this fill doesn't touch anything - don't add it
          return false;
        }
        // The spokes just added are children too, and they return true; only erase children can be
        // removed here.
        for (int idx = filledPoly.ChildCount - 1; idx >= 0; --idx)
        {
          if (!AddConnectedFill(filledPoly.ChildList[idx] as PcbPoly, qtConnect, viaRad))
          {
            filledPoly.RemoveChild(filledPoly.ChildList[idx]);
          }
        }

      }
      return true;
    }

    /// <summary>
    /// Flattens a fill tree into fillList and eraseList, skipping spokes. Fills smaller than
    /// PcbDefaultPourMinSize (0 when unset) are left out, but their children are still visited.
    /// Every type other than PourFill goes to eraseList.
    /// </summary>
    private void AddFillChild(PcbPoly poly, List<PcbPoly> fillList, List<PcbPoly> eraseList)
    {
      if(poly.Type == PcbPolyType.PourSpoke)
      {
        return;
      }
      poly.Layer = Layer;
      // Each visited piece gets this poly's layer and a fixed width of 10000.
      poly.LineWidth = 10000;

      if (poly.Type == PcbPolyType.PourSpoke)
      {
        return;
      }
      if (poly.Type == PcbPolyType.PourFill)
      {
        double minArea = (Double?)this[SysPropId.PcbDefaultPourMinSize] ?? 0;
        if (poly.Corners.Area() >= minArea)
          fillList.Add(poly);
      }
      else
      {
          eraseList.Add(poly);
      }

      foreach (PcbPoly child in poly.ChildList)
      {
        AddFillChild(child, fillList, eraseList);
      }
    }

    /// <summary>
    /// Rebuilds the pour children of a Filled poly from the obstacles around it. Returns false
    /// without changes for other types, when there is no spatial map, or when ClipperPour fails.
    /// Undo recording is paused during the rebuild and restored on every exit after the pause.
    /// </summary>
    public bool PourFill(PcbBoard board)
    {
      if (Type != PcbPolyType.Filled)
        return false;

      if (CadFramework.CurrentController.SpatialMap == null)
        return false;

      bool undoPaused = CadFramework.CurrentController.UndoPaused;
      CadFramework.CurrentController.UndoPaused = true;

      // Via diameter is the drill plus two annular rings. For example, drill 12 and annular 6 give
      // 24, and half of that (12) is passed on as the via radius.
      int viaSpacing = ((int)board[SysPropId.PcbDefaultViaDrill] +(int)board[SysPropId.PcbDefaultViaAnnular] * 2);

      QuadTree<PourConnect> qtConnect = new QuadTree<PourConnect>();
      Rct connectBounds = WorldBounds;
      connectBounds.Expand(viaSpacing / 2);
      qtConnect.Init(connectBounds);
      List<QtObject<ICadObject>> pourList = new List<QtObject<ICadObject>>();
      Rct bounds = WorldBounds;
      bounds.Expand(viaSpacing / 2);
      CadFramework.CurrentController.SpatialMap.Gather(bounds, pourList);

      List<Shape> shapeList = new List<Shape>();
      foreach (var qObj in pourList)
      {
        DbBase obj = qObj.Item as DbBase;
        AddOneObjToCopperPour(qtConnect, obj, shapeList, viaSpacing/2);
      }

        Poly basePoly = new Poly(Corners);
      List<PcbPoly> fillRoot = new List<PcbPoly>();

      // Process clipper library for filled polys
      List<PcbPoly> holeList = new List<PcbPoly>();
      // GeneratePour subtracts every obstacle shape from the world-space outline and fills
      // fillRoot with fill trees; the old children are cleared only once it succeeds.
      if (ClipperPour.GeneratePour(basePoly, shapeList, fillRoot))
      {
        //generate a list of only those polys that are erase polys

        _childList.Clear();
        foreach (var fill in fillRoot)
        {
          GetPourHoles(fill, holeList);
        }

        // Erase holes are registered in qtConnect by their bounds so that AddConnectedFill can
        // refuse spokes that end inside them.
        foreach (var erasePoly in holeList)
        {
          erasePoly.Layer = Layer;
          erasePoly.LineWidth = 10000;
          //insert it into qtconnect
          Rct eraseBounds = erasePoly.Corners.Bounds();
          PourConnect connect = new PourConnect(){Obj = erasePoly, CrnIdx = 0, Loc = new Pnt()};
          qtConnect.AddObject(connect, eraseBounds);

        }
      }
      else
      {
        CadFramework.CurrentController.UndoPaused = undoPaused;
        return false;
      }

      List<PcbPoly> fillList = new List<PcbPoly>();
      fillList.AddRange(fillRoot);
      List<PcbPoly> eraseList = new List<PcbPoly>();
      // Walks backwards so that RemoveAt on an unconnected root does not skip the next one.
      for (int idx = fillRoot.Count - 1; idx >= 0; --idx)
      {
        if (!AddConnectedFill(fillRoot[idx], qtConnect, viaSpacing / 2))
          fillRoot.RemoveAt(idx);
      }

      // fillList is emptied here, so only the pieces that AddFillChild accepts below end up in it.
      if (fillList.Count > 0)
      {
        fillList.Clear();
      }
      //create our _childList - be sure to only add fill and erase polys to our childlist
      for (int idx = fillRoot.Count - 1; idx >= 0; --idx)
      {
        AddFillChild(fillRoot[idx], fillList, eraseList);
      }
      // Fills are added as children before erase polys.
      foreach (PcbPoly fill in fillList)
      {
        AddChild(fill);
      }
      foreach(PcbPoly erase in eraseList)
      {
        AddChild(erase);
      }
      RefreshObject();
        CadFramework.CurrentController.UndoPaused = undoPaused;
      return true;
    }

    /// <summary>
    /// Discards the generated pour on any non-component poly whenever its shape changes. The undo
    /// entry calls RefreshPour again, so an undo also leaves the pour empty rather than restoring
    /// the old fill.
    /// </summary>
    public void RefreshPour()
    {
      if (IsPour && CadFramework.CurrentController != null)
      {
        _childList.Clear();
        RefreshObject();
        CadFramework.CurrentController.AddUndoOperation((RollbackPropAction)(() =>
        {
          RefreshPour();
        }));
      }
    }
    #endregion Copper Pour

    #endregion PcbPoly-Specific Methods
    #endregion Methods
  }
}
