using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using CadCore;
using Geom;

namespace Framework.CadObject
{
  /// <summary>
  /// PcbBoard contains all the general and geometric objects to represent a printed circuit board (PCB).
  /// </summary>
  /// <remarks>Generally, the PcbBoard is a object representing a manufactured PCB with one copy of each object in the board</remarks>
  [DataContract]
  public class PcbBoard : DbBase, IXmlSerialize, System.ComponentModel.INotifyPropertyChanged
  {
    readonly Props _props = new Props();
    int _boardQuantity = 10;
    List<DbBase> _childList = new List<DbBase>();
    readonly DRC _drc;

    /// <summary>
    /// Creates a PCB board with default setting.
    /// </summary>
    public PcbBoard()
    {
      // _drc is readonly, so it can only be created here. It receives this board before
      // DefaultSettings runs.
      _drc = new DRC(this);

      DefaultSettings();
    }

    #region Public Properties

    /// <summary>
    /// Class identifier for PCBs.  This is used to identify the type of object: PCBs are PcbBoard objects.
    /// </summary>
    public override DbClassId ClassId
    {
      get { return DbClassId.PcbBoard; }
    }

    /// <summary>
    /// The classbit for this type of object, DbClassBits.PcbBoardBit.
    /// </summary>
    public override DbClassBits ClassBit
    {
      // Base bits are kept so tests for the base class bit still match a board.
      get { return base.ClassBit | DbClassBits.PcbBoardBit; }
    }

    /// <summary>
    /// Internal PcbBoard properties. Only need to be generated once for the board. 
    /// </summary>
    public override Props Props
    {
      get { return _props; }
    }

    /// <summary>
    /// A list of child objects of a PCB.
    /// </summary>
    public override System.Collections.ObjectModel.ReadOnlyCollection<DbBase> ChildList
    {
      // A read-only view of the live list: it reflects later adds and removes but cannot make
      // them.
      get { return _childList.AsReadOnly(); }
    }

    /// <summary>
    /// Used for json serialization.
    /// </summary>
    [DataMember(Name="ChildList")]
    public List<DbBase> JSONChildList
    {
      // Exposes the list itself so the Data Contract serializer sees the children under the name
      // ChildList.
      get { return _childList; }
    }

    /// <summary>
    /// The number of objects in the ChildList of the pcb.
    /// </summary>
    public override int ChildCount
    {
      get { return _childList.Count; }
    }

    /// <summary>
    /// An enumerable list of pads to be used by a footprint.
    /// </summary>
    public IEnumerable<Pad> Pads
    {
      get { return _childList.OfType<Pad>(); }
    }

    /// <summary>
    /// An enumerable list of footprints.
    /// </summary>
    public IEnumerable<Comp> Comps
    {
      get { return _childList.OfType<Comp>(); }
    }

    /// <summary>
    /// LocalBounds is the Rectangular boundaries of the board using local coordinates (Unit).
    /// </summary>
    public override Rct LocalBounds
    {
      get
      {
        // Starting from an invalid rectangle means a board with no children returns
        // Rct.InvalidRect. Unlike Width and Height, this does not create an outline.
        Rct r = new Rct(Rct.InvalidRect);

        for (int i = 0; i < _childList.Count; i++)
        {
          r.Union(_childList[i].LocalBounds);
        }

        return r;
      }
    }

    /// <summary>
    /// The bounds of the PCB.
    /// </summary>
    public override Rct WorldBounds
    {
      get
      {
        // The local rectangle is turned into a shape, transformed, and then bounded again. The
        // result is therefore the bounds of the transformed shape.
        Shape s = LocalBounds;

        TransformToWorld(ref s);
        return s.Bounds();
      }
    }

    /// <summary>
    /// Width of the board
    /// </summary>
    public int Width
    {
      get
      {
        PcbPoly p = BoardOutline;
        Rct r = p.Corners.Bounds();

        // A circular outline is measured by its diameter, so a radius of 1000 gives 2000. The
        // corner bounds computed above are not used in that case.
        if (p.GetGeometry(0, -1) is Circle)
        {
          Circle c = p.GetGeometry(0, -1) as Circle;

          return 2 * c.Radius;
        }

        return r.Width;
      }
    }

    /// <summary>
    /// Height of the board
    /// </summary>
    public int Height
    {
      get
      {
        PcbPoly p = BoardOutline;
        Rct r = p.Corners.Bounds();

        if (p.GetGeometry(0, -1) is Circle)
        {
          Circle c = p.GetGeometry(0, -1) as Circle;

          return 2 * c.Radius;
        }

        return r.Height;
      }
    }

    /// <summary>
    /// DRC: Number of drill holes on board.
    /// </summary>
    public int BoardHoles
    {
      get { return _drc.BoardHoles; }
    }

    /// <summary>
    /// DRC: Smallest drill hole diameter in board.
    /// </summary>
    public int SmallestDrill
    {
      get { return _drc.SmallestDrill; }
    }

    /// <summary>
    /// DRC: Outer Copper Layer smallest trace width.
    /// </summary>
    public int SmallestWidthOuter
    {
      get { return _drc.SmallestWidthOuter; }
    }

    /// <summary>
    /// DRC: Inner Copper Layer smallest trace width.
    /// </summary>
    public int SmallestWidthInner
    {
      get { return _drc.SmallestWidthInner; }
    }

    /// <summary>
    /// DRC: Outer Copper Layer smallest spacing between traces.
    /// </summary>
    public int SmallestSpaceOuter
    {
      get { return _drc.SmallestSpaceOuter; }
    }

    /// <summary>
    /// DRC: Inner Copper layer smallest spacing between traces.
    /// </summary>
    public int SmallestSpaceInner
    {
      get { return _drc.SmallestSpaceInner; }
    }

    /// <summary>
    /// The Quantity of boards to produce for this order.
    /// </summary>
    public int BoardQuantity
    {
      get { return _boardQuantity; }
      set
      {
        if (_boardQuantity != value)
        {
          // Any int is accepted, including zero and negatives. The event fires only when the value
          // actually changes.
          _boardQuantity = value;
          OnPropertyChanged("BoardQuantity");
        }
      }
    }

    /// <summary>
    /// The silkscreen color for the PCB. Options are the values of the SilkColor enumeration.
    /// </summary>
    public string SilkscreenColor
    {
      get { return this[SysPropId.PcbSilkColor].ToString(); }

      set
      {
        SilkColor silk;

        // An unparsable name is ignored with no error and no event. Enum.TryParse here is
        // case-sensitive and also accepts numeric strings.
        if (value != SilkscreenColor && Enum.TryParse(value, out silk))
        {
          this[SysPropId.PcbSilkColor] = silk;
          OnPropertyChanged("SilkscreenColor");
        }
      }
    }

    /// <summary>
    /// the Sides of the board the SilkscreenColor should be applied.
    /// </summary>
    public string SilkscreenSides
    {
      get
      {
        // The nullable cast treats a missing value as false.
        if ((bool?)this[SysPropId.PcbTopSilk] == true)
        {
          if ((bool?)this[SysPropId.PcbBotSilk] == true)
          {
            return "TopAndBottom";
          }
          return "Top";
        }
        if ((bool?)this[SysPropId.PcbBotSilk] == true)
        {
          return "Bottom";
        }
        return "None";
      }

      set
      {
        // The value must match one of the getter's strings exactly. Any other string leaves both
        // flags unchanged.
        if (value != SilkscreenSides)
        {
          switch (value)
          {
            case "TopAndBottom":
              this[SysPropId.PcbTopSilk] = true;
              this[SysPropId.PcbBotSilk] = true;
              break;
            case "Top":
              this[SysPropId.PcbTopSilk] = true;
              this[SysPropId.PcbBotSilk] = false;
              break;
            case "Bottom":
              this[SysPropId.PcbTopSilk] = false;
              this[SysPropId.PcbBotSilk] = true;
              break;
            case "None":
              this[SysPropId.PcbTopSilk] = false;
              this[SysPropId.PcbBotSilk] = false;
              break;
            default:
              break;
          }
          OnPropertyChanged("SilkscreenSides");
        }
      }
    }

    /// <summary>
    /// Get the board outline.  Create it if it does not exist.
    /// </summary>
    public PcbPoly BoardOutline
    {
      get
      {
        PcbPoly p = null;

        foreach (DbBase item in ChildList)
        {
          if (item is PcbPoly)
          {
            PcbPoly tp = item as PcbPoly;

            if (tp.Type == PcbPolyType.BoardOutline)
            {
              // If several polys are marked BoardOutline, the last one in the list is used.
              p = tp;
            }
          }
        }

        // When no outline exists, reading this property changes the board by adding a default
        // outline as a child. Width and Height read it too, so they can add a child as well. Do
        // not read it while enumerating ChildList, since the add would break that enumeration.
        if (p == null)
        {
          p = AddDefaultBoardOutline();
        }

        // Removing the handler before adding it keeps exactly one subscription however often this
        // getter runs. Adding alone would subscribe again on every read, and each outline edit
        // would then raise BoardOutline once per read.
        p.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(pcbPoly_PropertyChanged);
        p.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(pcbPoly_PropertyChanged);

        return p;
      }
    }

    /// <summary>
    /// List of the nets, sorted by name.
    /// </summary>
    public IEnumerable<PcbNet> Nets
    {
      get
      {
        // This is a deferred query, so each enumeration sorts the current nets again. Changing the
        // child list during enumeration throws.
        IEnumerable<PcbNet> sortedNets = _childList.OfType<PcbNet>().OrderBy(net => net.Name);
        return sortedNets;
      }
    }

    /// <summary>
    /// Get violations detected during DRC review.
    /// </summary>
    public IEnumerable<PcbViolation> Violations
    {
      get { return _childList.OfType<PcbViolation>(); }
    }
    #endregion

    #region Public Methods, Events
    /// <summary>
    /// Event for property change callback.
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Generate an XML element representing this PCB object, using the existing XElement.
    /// </summary>
    /// <param name="elem">Element handle to write XML to.</param>
    /// <returns>True if serialize successful.</returns>
    public override bool Serialize(XElement elem)
    {
      base.Serialize(elem);

      for (int i = 0; i < ChildList.Count; ++i)
      {
        DbBase child = ChildList[i];

        XElement childElem = null;

        switch (child.ClassId)
        {
          case DbClassId.PcbTie:
            childElem = new XElement("Tie");
            break;
          case DbClassId.PcbPad:
            childElem = new XElement("Pad");
            break;
          case DbClassId.PcbPoly:
            childElem = new XElement("Poly");
            break;
          case DbClassId.PcbText:
            childElem = new XElement("Text");
            break;
          case DbClassId.PcbComp:
            childElem = new XElement("Comp");
            break;
        }

        // A child whose ClassId has no case above gets no element, is left out of the file, and so
        // does not come back on load.
        if (childElem != null)
        {
          child.Serialize(childElem);
          elem.Add(childElem);
        }
      }

      // Nets are written in a second pass so every Net element follows all Tie, Pad, Poly, Text
      // and Comp elements in the file. DeSerialize reads elements in document order and hands the
      // same uidMap to each, so the objects a net links to are read before the net itself.
      for (int i = 0; i < ChildList.Count; ++i)
      {
        DbBase child = ChildList[i];

        XElement childElem = null;

        switch (child.ClassId)
        {
          case DbClassId.PcbNet:
            childElem = new XElement("Net");
            break;
        }

        if (childElem != null)
        {
          child.Serialize(childElem);
          elem.Add(childElem);
        }
      }

      return true;
    }

    /// <summary>
    /// Fill a PCB from an XML element.
    /// </summary>
    /// <remarks>Creates all the objects needed for a complete PCB.</remarks>
    /// <param name="elem">Element handle to read XML from.</param>
    /// <param name="uidMap">ID tree mapping to recreate Pad to Net links.</param>
    /// <returns>True if deserialize ok, false otherwise.</returns>
    public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
    {
      base.DeSerialize(elem, uidMap);

      IEnumerable<XElement> items = elem.Elements();

      // Children are appended to whatever the board already holds; nothing is cleared first.
      foreach (XElement e in items)
      {
        switch (e.Name.LocalName)
        {
          case "Pad":
            Pad pad = new Pad();
            pad.DeSerialize(e, uidMap);
            AddChild(pad);
            break;
          case "Poly":
            PcbPoly poly = new PcbPoly();
            poly.DeSerialize(e, uidMap);
            AddChild(poly);
            break;
          case "Net":
            PcbNet net = new PcbNet(null);
            net.DeSerialize(e, uidMap);
            AddChild(net);
            break;
          case "Tie":
            Tie via = new Tie();
            via.DeSerialize(e, uidMap);
            AddChild(via);
            break;
          case "Comp":
            Comp comp = new Comp(null);
            comp.DeSerialize(e, uidMap);
            AddChild(comp);
            break;
          case "Text":
            PcbText text = new PcbText();
            text.DeSerialize(e, uidMap);
            AddChild(text);
            break;
          // These names are accepted without creating a child, so they do not reach the throw
          // below.
          case "Prop":
          case "Crn":
          case "Track":
            break;
          default:
            // Any other element name stops the load with an exception, and children read before it
            // stay on the board.
            throw (new DbGeneralException("Unknown element type."));
        }
      }

      return true;
    }

    /// <summary>
    /// Invoke an event for notification of property state changes.
    /// </summary>
    /// <param name="propertyName">Name of property that caused the event.</param>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Fill object with default settings.
    /// </summary>
    public void DefaultSettings()
    {
      this[SysPropId.PcbCurrentUnits] = Units.In;
      this[SysPropId.PcbCurrentLayer] = Layer.Top;
      this[SysPropId.PcbGridSize] = new Pnt(Geom.Geom.InchToUnit(.05), Geom.Geom.InchToUnit(.05));
      this[SysPropId.PcbHiContrast] = false;
      this[SysPropId.PcbHiContrastColor] = new CadColor(0, 0, 255, 32);
      this[SysPropId.PcbDimColor] = new CadColor(255, 20, 20, 20);
      this[SysPropId.PcbPickFlags] = PickableFlags.AllPickable;
      this[SysPropId.PcbViewCenter] = new Pnt(Geom.Geom.InchToUnit(2.5), Geom.Geom.InchToUnit(1.5));
      this[SysPropId.PcbViewRadius] = Geom.Geom.InchToUnit(2.5);
      this[SysPropId.PcbGridColor] = new CadColor(255, 0, 255, 0);
      this[SysPropId.PcbPinNameColor] = new CadColor(200, 255, 255, 255);
      this[SysPropId.PcbNetNameColor] = new CadColor(200, 255, 255, 255);
      this[SysPropId.PcbRatColor] = new CadColor(255, 255, 255, 0);
      this[SysPropId.PcbBoardMaterial] = BoardMaterial.FR4;
      // Thickness is stored as a plain double, not converted with InchToUnit like the lengths
      // around it.
      this[SysPropId.PcbBoardThickness] = 0.062;
      this[SysPropId.PcbCopperWeight] = CopperWeight.OneOunce;
      this[SysPropId.PcbFinish] = FinalFinish.Default;
      this[SysPropId.PcbAddSoldermask] = true;
      this[SysPropId.PcbMaskType] = MaskType.Default;
      this[SysPropId.PcbMaskColor] = MaskColor.Default;
      this[SysPropId.PcbTopSilk] = true;
      this[SysPropId.PcbBotSilk] = true;
      this[SysPropId.PcbSilkColor] = SilkColor.Default;
      this[SysPropId.PcbLayerCount] = 2;
      this[SysPropId.PcbUseWidthPerLayer] = false;
      this[SysPropId.PcbDefaultTraceWidth] = Geom.Geom.InchToUnit(.008);
      this[SysPropId.PcbDefaultSpacing] = Geom.Geom.InchToUnit(.003);
      this[SysPropId.PcbDefaultViaDrill] = Geom.Geom.InchToUnit(.0135);
      this[SysPropId.PcbDefaultViaAnnular] = Geom.Geom.InchToUnit(.007);
      // The cast to double makes the multiply floating point, so the product of two unit lengths
      // cannot overflow int. The value is an area of 0.0005 inch by 1 inch.
      this[SysPropId.PcbDefaultPourMinSize] = (double)Geom.Geom.InchToUnit(.0005) * Geom.Geom.InchToUnit(1);
      this[SysPropId.PcbRulesMinTrace] = Geom.Geom.InchToUnit(.008);
      this[SysPropId.PcbRulesMinSpace] = Geom.Geom.InchToUnit(.008);
      this[SysPropId.PcbRulesMinDrillDiam] = Geom.Geom.InchToUnit(.0135);
      this[SysPropId.PcbRulesMaxDrillDiam] = Geom.Geom.InchToUnit(.25);
      this[SysPropId.PcbRulesMinAnnular] = Geom.Geom.InchToUnit(.007);
      this[SysPropId.PcbRulesMinDistToEdge] = Geom.Geom.InchToUnit(.020);
      this[SysPropId.PcbUseMicroVias] = false;
      this[SysPropId.PcbUseBlindVias] = false;
      this[SysPropId.PcbUseBuriedVias] = false;
      this[SysPropId.PcbPlugVias] = false;
      this[SysPropId.PcbTentVias] = true;
      this[SysPropId.PcbRemoveInnerPads] = true;
      this[SysPropId.PcbUnconnectedTPs] = false;
      this[SysPropId.PcbBevelBoardEdge] = false;
      this[SysPropId.PcbConsolidateDrills] = false;
      this[SysPropId.PcbPlacerPacking] = AutoplacePacking.Moderate;
      this[SysPropId.PcbPlacerEffort] = AutoplaceEffort.Medium;
      this[SysPropId.PcbPlacerDiscreteRot] = AutoplaceDiscreteRot.RotateAny;
      this[SysPropId.PcbPlacerChipRot] = AutoplaceChipRot.DoNotRotate;
      this[SysPropId.PcbViaInPad] = false;
      this[SysPropId.PcbLargeDecouplingVias] = false;
      this[SysPropId.PcbRouterViaUsage1] = RouterViaUsage.EncourageVias;
      this[SysPropId.PcbRouterViaUsage2] = RouterViaUsage.Normal;
      this[SysPropId.PcbRouterAttempts1] = 10;
      this[SysPropId.PcbRouterAttempts2] = 50;
      this[SysPropId.PcbRouterGrid1] = Geom.Geom.InchToUnit(.025);
      this[SysPropId.PcbRouterGrid2] = Geom.Geom.InchToUnit(.025);

      CadColor[] colorList = new CadColor[(int)Layer.LastLayer];
      int[] traceWidth = new int[(int)Layer.LastLayer];
      bool[] isPlane = new bool[(int)Layer.LastLayer];
      bool[] allowRouting = new bool[(int)Layer.LastLayer];
      RouterLayerDirection[] layerDir = new RouterLayerDirection[(int)Layer.LastLayer];
      RouterLayerDirection firstDir = RouterLayerDirection.Horz;

      for (int i = 0; i < (int)Layer.LastLayer; i++)
      {
        // Starting color for every layer; layers not assigned below keep it.
        colorList[i] = new CadColor(0, 0, 0, 0);
        traceWidth[i] = Geom.Geom.InchToUnit(.007);
        isPlane[i] = false;
        allowRouting[i] = true;

        // Directions alternate with the layer index: layer 0 is Horz, 1 is Vert, 2 is Horz, and so
        // on.
        layerDir[i] = firstDir;

        if (firstDir == RouterLayerDirection.Vert)
        {
          firstDir = RouterLayerDirection.Horz;
        }
        else if (firstDir == RouterLayerDirection.Horz)
        {
          firstDir = RouterLayerDirection.Vert;
        }
      }

      colorList[(int)Layer.Top] = new CadColor(200, 255, 255, 0);             //      Yellow
      colorList[(int)Layer.In1] = new CadColor(200, 0, 191, 0);             //      Green
      colorList[(int)Layer.In2] = new CadColor(200, 128, 0, 255);             //      Purple
      colorList[(int)Layer.In3] = new CadColor(200, 0, 168, 250);             //      SkyBlue
      colorList[(int)Layer.In4] = new CadColor(200, 255, 128, 0);             //      Orange
      colorList[(int)Layer.In5] = new CadColor(200, 0, 0, 255);             //      DarkBlue
      colorList[(int)Layer.In6] = new CadColor(200, 153, 98, 0);             //      Brown
      colorList[(int)Layer.In7] = new CadColor(200, 136, 202, 0);             //      YellowGreen
      colorList[(int)Layer.In8] = new CadColor(200, 0, 160, 90);             //      SeaGreen
      colorList[(int)Layer.In9] = new CadColor(200, 160, 0, 140);             //      VioletRed
      colorList[(int)Layer.In10] = new CadColor(200, 100, 80, 170);             //      SlateBlue
      colorList[(int)Layer.In11] = new CadColor(200, 0, 180, 170);             //      Turquoise
      colorList[(int)Layer.In12] = new CadColor(200, 100, 180, 170);             //      PaleTurquoise
      colorList[(int)Layer.In13] = new CadColor(200, 200, 180, 170);             //      PaleVioletRed
      colorList[(int)Layer.In14] = new CadColor(200, 100, 0, 170);             //      Violet
      colorList[(int)Layer.In15] = new CadColor(200, 0, 80, 170);             //      RoyalBlue
      colorList[(int)Layer.In16] = new CadColor(200, 100, 80, 100);             //      DarkKhaki
      colorList[(int)Layer.In17] = new CadColor(200, 100, 80, 100);             //      DarkViolet
      colorList[(int)Layer.In18] = new CadColor(200, 200, 80, 100);             //      DarkSalmon
      colorList[(int)Layer.In19] = new CadColor(200, 0, 180, 0);             //      DarkGreen
      colorList[(int)Layer.In20] = new CadColor(200, 0, 80, 100);             //      DarkSlateGrey
      colorList[(int)Layer.In21] = new CadColor(200, 0, 80, 200);             //      LightBlue
      colorList[(int)Layer.In22] = new CadColor(200, 200, 0, 50);             //      MediumVioletRed
      colorList[(int)Layer.In23] = new CadColor(200, 100, 0, 150);             //      MediumOrchid
      colorList[(int)Layer.In24] = new CadColor(200, 0, 0, 150);             //      MediumPurple
      colorList[(int)Layer.In25] = new CadColor(200, 200, 150, 170);           //      MediumVioletRed
      colorList[(int)Layer.In26] = new CadColor(200, 100, 150, 170);           //      Mediumorch
      colorList[(int)Layer.In27] = new CadColor(200, 0, 150, 170);             //      Mediumpur
      colorList[(int)Layer.In28] = new CadColor(200, 200, 200, 70);             //      Khaki
      colorList[(int)Layer.Bot] = new CadColor(200, 255, 255, 255);         //      White

      for (int i = 0; i < (int)Layer.LastLayer; i++)
      {
        // The stored name is the enum member name, so renaming a Layer member changes the name
        // stored for that layer.
        this[SysPropId.PcbLayerName, i] = ((Layer)i).ToString();
        this[SysPropId.PcbLayerColor, i] = colorList[i];

        // Trace width, plane flag, router enable and direction are stored only for the copper
        // layers up to Layer.Bot. Layers after it get no entry for these.
        if (i <= (int)Layer.Bot)
        {
          this[SysPropId.PcbLayerTraceWidth, i] = traceWidth[i];
          this[SysPropId.PcbLayerIsPlane, i] = isPlane[i];
          this[SysPropId.PcbRouterLayerEnabled, i] = allowRouting[i];
          this[SysPropId.PcbRouterLayerDir, i] = layerDir[i];
        }
      }
    }

    private void pcbPoly_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      OnPropertyChanged("BoardOutline");
    }

    /// <summary>
    /// Create a default 5 x 3 inch board outline and add it to the board.
    /// </summary>
    /// <returns>The new board outline object.</returns>
    public PcbPoly AddDefaultBoardOutline()
    {
      Poly p = new Poly();

      p.Add(new PolyPnt(Geom.Geom.InchToUnit(0), Geom.Geom.InchToUnit(0)));
      p.Add(new PolyPnt(Geom.Geom.InchToUnit(5), Geom.Geom.InchToUnit(0)));
      p.Add(new PolyPnt(Geom.Geom.InchToUnit(5), Geom.Geom.InchToUnit(3)));
      p.Add(new PolyPnt(Geom.Geom.InchToUnit(0), Geom.Geom.InchToUnit(3)));
      // The fifth point repeats the first to close the 5 by 3 inch rectangle.
      p.Add(new PolyPnt(Geom.Geom.InchToUnit(0), Geom.Geom.InchToUnit(0)));

      PcbPoly pb = new PcbPoly();

      pb.InitView = true;  // Don't want to have to zoom when we add
      pb.LocalCorners = p;
      pb.Type = PcbPolyType.BoardOutline;
      pb.LineWidth = Geom.Geom.InchToUnit(.025);

      AddChild(pb);
      return pb;
    }

    /// <summary>
    /// Run DRC for all signal layers in the PCB.
    /// </summary>
    public void RunDrc(bool forceRun = false)
    {
      _drc.Run(forceRun);
    }

    /// <summary>
    /// Get the color for a specific layer.
    /// </summary>
    /// <param name="layer">Which layer to get color for.</param>
    /// <returns>The color of the layer.</returns>
    public CadColor GetLayerColor(Layer layer)
    {
      // Layer value 0 has no color of its own and is drawn in the rat color.
      if (layer == Layer.Rats)		// Pseudo Layer
      {
        return ((CadColor?)this[SysPropId.PcbRatColor]).GetValueOrDefault();
      }

      // GetValueOrDefault returns the default CadColor when no color is stored for the layer.
      return ((CadColor?)this[SysPropId.PcbLayerColor, (int)layer]).GetValueOrDefault();
    }

    /// <summary>
    /// Set the color for a specific layer.
    /// </summary>
    /// <param name="layer">Layer to set color for.</param>
    /// <param name="color">Color to set the layer to.</param>
    public void SetLayerColor(Layer layer, CadColor color)
    {
      this[SysPropId.PcbLayerColor, (int)layer] = color;
    }

    /// <summary>
    /// Add the new child to the child list.
    /// </summary>
    /// <param name="child">Object to make child of the PcbBoard object.</param>
    protected override void DoAddChild(DbBase child)
    {
      _childList.Add(child);
    }

    /// <summary>
    /// Remove the given child from the child list.
    /// </summary>
    /// <param name="child">Instance of child item to remove.</param>
    protected override void DoRemoveChild(DbBase child)
    {
      _childList.Remove(child);
    }

    /// <summary>
    /// Create an independent copy of this PCB object (deep copy).
    /// </summary>
    /// <returns>Separate independent copy of this object.</returns>
    public override object DeepCopy()
    {
      PcbBoard newPcb = (PcbBoard)base.DeepCopy();

      // A new list is assigned before copying, so the copy's children never go into this board's
      // list, whatever base.DeepCopy left in the field.
      newPcb._childList = new List<DbBase>();

      foreach (DbBase obj in ChildList)
      {
        newPcb._childList.Add((DbBase)obj.DeepCopy());
      }

      return newPcb;
    }

    /// <summary>
    /// See if this is a valid routing layer for the current board configuration.
    /// </summary>
    /// <remarks>Checks the layer count of the PCB to ensure the layer is within range.
    /// One extra layer is included for the oposite outer layer of the top outer layer (ie: if 4 layers, then 5 layers are valid)
    /// If a layer is within range then if it is a plane layer, it is not a valid routing layer. A plane layer is a layer flooded with COPPER and cannot have traces routed on that layer.</remarks>
    /// <param name="layer">Layer to check.</param>
    /// <returns>True if ok to route, false if not.</returns>
    public bool IsRoutingLayer(Layer layer)
    {
      int layerCount = (int)this[SysPropId.PcbLayerCount];

      // The valid range is layers 1 through the layer count, plus Bot. With a layer count of 4,
      // layers 1 to 4 and Bot qualify, and value 0 never does.
      if (((byte)layer >= 1 && (byte)layer <= layerCount) || layer == Layer.Bot)
      {
        // The unboxing cast needs a PcbLayerIsPlane value stored for this layer.
        if (!(bool)this[SysPropId.PcbLayerIsPlane, (int)layer])
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// See if this is a valid routing layer for the current board configuration.
    /// </summary>
    /// <remarks>Checks the layer count of the PCB to ensure the layer is within range.
    /// One extra layer is included for the oposite outer layer of the top outer layer (ie: if 4 layers, then 5 layers are valid)
    /// If a layer is within range then ok to route. If it is within range, it is a valid planes layer because it is still copper even if flooded</remarks>
    /// <param name="layer">Instance of routing layer to check.</param>
    /// <returns>True if ok to route, false if not.</returns>
    public bool IsRoutingOrPlaneLayer(Layer layer)
    {
      int layerCount = (int)this[SysPropId.PcbLayerCount];

      // Same range as IsRoutingLayer, but plane layers are accepted as well.
      if (((byte)layer >= 1 && (byte)layer <= layerCount) || layer == Layer.Bot)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Update pours on all signal layers.
    /// </summary>
    public void RefreshCopperPours()
    {
      for (int i = 0; i < ChildCount; i++)
      {
        DbBase childObj = _childList[i];

        if (childObj is PcbPoly)        // PcbPoly only, not track, not pad
        {
          PcbPoly p = childObj as PcbPoly;

          if (p.Type == PcbPolyType.Filled)
          {
            // Erasing before pouring keeps fills from stacking up on each refresh.
            p.EraseFill();
            p.PourFill(this);
          }
        }
        else if (childObj is PcbNet)
        {
          PcbNet net = childObj as PcbNet;

          // Only filled polys held directly by the board or directly by a net are refreshed;
          // deeper nesting is not visited.
          foreach(DbBase obj in net.ChildList)
          {
            if (obj is PcbPoly)
            {
              PcbPoly p = obj as PcbPoly;

              if (p.Type == PcbPolyType.Filled)
              {
                p.EraseFill();
                p.PourFill(this);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Create a string for the data about this object.
    /// </summary>
    /// <param name="sb">String builder object that receives the dump.</param>
    public override void DumpObject(StringBuilder sb)
    {
      sb.Append("<PcbBoard>\n");

      // Children are written before the board's own data, all inside one PcbBoard wrapper.
      foreach (DbBase childObj in ChildList)
      {
        childObj.DumpObject(sb);
      }

      base.DumpObject(sb);

      sb.Append("</PcbBoard>\n");
    }

    /// <summary>
    /// Find the violation object for the RulesDeck and Category.
    /// </summary>
    /// <param name="rd">RulesDeck that applies.</param>
    /// <param name="category">Violation category.</param>
    /// <returns>The violation object if found, otherwise null.</returns>
    public PcbViolation FindViolation(RulesDeck rd, ViolationCategory category)
    {
      for (int i = 0; i < ChildList.Count; i++)
      {
        if (ChildList[i] is PcbViolation)
        {
          PcbViolation v = ChildList[i] as PcbViolation;

          // Returns the first match, or null when the board holds no violation for this deck and
          // category.
          if (v.Category == category && v.RulesDeck == rd)
          {
            return v;
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Remove all PcbViolation objects.
    /// </summary>
    public void ResetViolations()
    {
      // Walks from the end so removing an entry does not shift the entries still to be visited.
      for (int i = ChildList.Count - 1; i >= 0; i--)
      {
        if (ChildList[i] is PcbViolation)
        {
          RemoveChild(ChildList[i]);
        }
      }

      // Raised even when nothing was removed.
      OnPropertyChanged("Violations");
    }

    /// <summary>
    /// Add the given violations to the violation list.
    /// </summary>
    /// <param name="violations">Violation list to add.</param>
    internal void AddViolations(HashSet<PcbViolation> violations)
    {
      // HashSet enumeration order is not defined, so the order in which violations join the child
      // list is not defined either.
      foreach (PcbViolation v in violations)
      {
        AddChild(v);
      }

      OnPropertyChanged("Violations");
    }
    #endregion
  }

  internal class Primitive
  {
    internal Shape _shape;
    internal Layer _layer;
    internal int _connId;
  }

  internal class LenPrimitive
  {
    internal Seg _seg;
    internal Layer _layer;
  }
}
