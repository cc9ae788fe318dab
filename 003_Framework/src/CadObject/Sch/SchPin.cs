namespace Framework.CadObject.Sch {

  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
  using System.Xml.Linq;

public class SchPin : SchTie, CadCore.IXmlSerialize, INotifyPropertyChanged {

    #region Data Members

    private string _pinName = "";
    private string _pinNum = "";
    private PinOri _pinOri;
    private Geom.Pnt _nameOffset = new Geom.Pnt();
    private Geom.Pnt _numOffset = new Geom.Pnt();
    private PinType _pinType;
    private PinShape _pinShape;
    private Props _props = new Props();

    #endregion

    #region Properties

    //
    // Implement INotifyPropertyChanged
    //
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Gets the DbClassId of this class.</summary>
    public override DbClassId ClassId { get { return DbClassId.SchPin; } }

    /// <summary>Gets this object's class bits.</summary>
    public override DbClassBits ClassBit { get { return base.ClassBit | DbClassBits.SchPinBit; } }

    /// <summary>Gets the name of this object.</summary>
    /// <value>The object's name.</value>
    public override string Name {
      get {
        string temp = "";
        // Inside a section the name is prefixed with the section's full reference designator. For
        // example, "U1", "CLK" and "3" give "U1.CLK(3)".
        if (Parent is SchSection) {
          SchSection sec = Parent as SchSection;
          temp = sec.GetFullRefDes() + ".";
        }

        temp += (PinName + "(" + PinNum + ")");
        return temp;
      }
    }

    /// <summary>Gets the frame property collection.</summary>
    public override Props Props { get { return _props; } }

    /// <summary>Gets and sets the name of the pin.</summary>
    public string PinName {
      get { return _pinName; }
      set {
        ChangeValue(UndoId.Obj_PinName, _pinName,
          () => { _pinName = value; }, 
          (string oldVal) => { PinName = oldVal; });
        // Raised after every assignment, even when the new value equals the old one.
        NotifyPropertyChanged("PinName");
      }
    }

    /// <summary>Gets and sets the number of the pin.</summary>
    public string PinNum {
      get { return _pinNum; }
      set {ChangeValue(UndoId.Obj_PinNum, _pinNum,
        () => { _pinNum = value; },
        (string oldVal) => { PinNum = oldVal; });
        NotifyPropertyChanged("PinNum");
      }
    }

    /// <summary>Gets and sets the offset for the pin name.</summary>
    public Geom.Pnt NameOffset {
      get { return _nameOffset; }
      set {
        ChangeValue(UndoId.Obj_PinNameOffset, _nameOffset,
          () => { _nameOffset = value; },
          (Geom.Pnt oldVal) => { NameOffset = oldVal; });
      }
    }

    /// <summary>Gets and sets the offset for the pin number.</summary>
    public Geom.Pnt NumOffset {
      get { return _numOffset; }
      set { 
        ChangeValue(UndoId.Obj_PinNumOffset, _numOffset,
          () => { _numOffset = value; },
          (Geom.Pnt oldVal) => { NumOffset = oldVal; });
      }
    }

    /// <summary>Gets and sets the orientation of the pin on a schematic symbol. </summary>
    public PinOri PinOri {
      get { return _pinOri; }
      set {
        ChangeValue(UndoId.Obj_PinOri, _pinOri, 
          () => { _pinOri = value; },
          (PinOri oldVal) => { PinOri = oldVal; });
      }
    }

    /// <summary>Gets the orientation of the pin on a schematic symbol. </summary>
    public PinOri CookedPinOri {
      get {
        // Outside a section the stored PinOri is returned as is. Inside one, the section's
        // rotation is added to the pin's own.
        if (Parent is SchSection) {
          SchSection sec = Parent as SchSection;

          // Calculate rotation of section with pin
          int r = (int)sec.Rotation + (int)Rotation;
          // Only sums of 360 or more are reduced, so a negative sum or one that is not a multiple
          // of 90 reaches the default case and throws. For example, section 270 plus pin 180 gives
          // 450, which becomes 90 and so Top.
          if (r >= 360) r = r % 360;

          switch(r) {
            case 0:    return PinOri.Right;
            case 90:   return PinOri.Top;
            case 180:  return PinOri.Left;
            case 270:  return PinOri.Bottom;
            default:   throw new Exception("Bad cooked pin orientation.");
          }
        }
        else {
          return PinOri;
        }
      }
    }

    /// <summary>Gets and sets the type of the pin on a schematic symbol. </summary>
    public PinType PinType {
      get { return _pinType; }
      set {
        ChangeValue(UndoId.Obj_PinType, _pinType,
            () => { _pinType = value; },
            (PinType oldVal) => { PinType = oldVal; });
        NotifyPropertyChanged("PinType");
      }
    }

    /// <summary>Gets and sets the shape of the pin on a schematic symbol. </summary>
    public PinShape PinShape {
      get { return _pinShape; }
      set {
        ChangeValue(UndoId.Obj_PinShape, _pinShape,
          () => { _pinShape = value; },
          (PinShape oldVal) => { PinShape = oldVal; });
        NotifyPropertyChanged("PinShape");
      }
    }

    public void Rotate() {
      // Cycles Right, Top, Left, Bottom and back to Right by stepping the enum value by one, so it
      // relies on those four values being consecutive in that order.
      if (PinOri == PinOri.Bottom) {
        PinOri = PinOri.Right;
      }
      else {
        PinOri = (PinOri)((int)PinOri+1);
      }
    }

    /// <summary>Gets and sets the orientation of the pin on a schematic symbol. </summary>
    public override double Rotation {
      get {
        switch (PinOri) {
          case PinOri.Right: return 0.0;
          case PinOri.Top:   return 90.0;
          case PinOri.Left:  return 180.0;
          case PinOri.Bottom:return 270.0;
          default: throw new DbGeneralException("Bad pin orientation.");
        }
      }
      set {
        // Rotation is derived from PinOri, so setting it always throws; change PinOri instead.
        throw new DbGeneralException("Set pin orientation with PinOri.");
      }
    }

    /// <summary>Gets the segment representing the pin with its transform applied.</summary>
    public Geom.Seg PinSeg {
      get {
        // The pin runs from the local origin, which is its hotspot, to 2 schematic units along
        // negative X. TransformToWorld then places it.
        Geom.Shape s = new Geom.Seg(0, 0, DbBase.SchToUnit(-2.0), 0);
        TransformToWorld(ref s);
        return s as Geom.Seg;
      }
    }

    /// <summary>Gets the local bounding box (not transformed) of the object.</summary>
    public override Geom.Rct LocalBounds {
      get {
        Geom.Rct s = new Geom.Rct(DbBase.SchToUnit(-2.0), DbBase.SchToUnit(0.0), DbBase.SchToUnit(0.0), DbBase.SchToUnit(0.0));
        // Rotating by 90 times the enum value matches the Rotation getter only while Right, Top,
        // Left and Bottom are numbered 0 to 3.
        s.Rotate(90.0 * (int)PinOri);
        s.Translate(Location);
        return s;
      }
    }

    /// <summary>Gets the segment representing the pin with its transform applied.</summary>
    /// For some reason, we have to swap directions for non-cooked pins
    public Geom.Seg OriginalPinSeg {
      get {

        // May throw for a section rotation that does not map to one of the four orientations.
        PinOri cp = CookedPinOri;           // Does transform
        switch (cp) {
          case PinOri.Bottom: 
            // A vertical pin is rebuilt as a horizontal segment starting at P1, with the same
            // signed length. For example, P1 (0,0) and P2 (0,-200) give (0,0) to (-200,0).
            return new Geom.Seg(
              PinSeg.P1.X, PinSeg.P1.Y,
              PinSeg.P2.Y-PinSeg.P1.Y+PinSeg.P1.X, PinSeg.P1.Y);
          case PinOri.Left: 
            return new Geom.Seg(PinSeg);
          case PinOri.Right: 
            return new Geom.Seg(PinSeg);
          case PinOri.Top: 
            return new Geom.Seg(
              PinSeg.P1.X, PinSeg.P1.Y, 
              PinSeg.P1.X+(PinSeg.P2.Y-PinSeg.P1.Y), PinSeg.P1.Y);
          default: return null;
        }
      }
    }

    /// <summary>Gets the bounding box of this object with its transform applied.</summary>
    public override Geom.Rct WorldBounds {
      get {

        // The same zero-height rectangle as LocalBounds, but transformed by the full world
        // transform instead of only PinOri and Location.
        Geom.Shape s = new Geom.Rct(DbBase.SchToUnit(-2.0), DbBase.SchToUnit(0.0), DbBase.SchToUnit(0.0), DbBase.SchToUnit(0.0));
        TransformToWorld(ref s);

        return s as Geom.Rct;
      }
    }

    /// <summary>Gets and sets named properties.</summary>
    public override object this[SysPropId propId] {
      get {
        switch(propId) {
          case SysPropId.SchPinName:   return PinName;
          case SysPropId.SchPinNum:    return PinNum;
          case SysPropId.SchPinOri:    return PinOri;
          case SysPropId.SchPinType:   return PinType;
          case SysPropId.SchPinShape:  return PinShape;
          case SysPropId.SchPinNameOffset:    return NameOffset;
          case SysPropId.SchPinNumOffset:    return NumOffset;
          default:                     return base[propId]; 
        }
      }
      set {
        switch(propId) {
          // A null value is stored as a null name.
          case SysPropId.SchPinName:   PinName = (string)value; break;
          case SysPropId.SchPinNum:    PinNum = (string)value; break;
          // A null value casts to a null nullable and so sets the enum's default value. A boxed
          // value of another type throws.
          case SysPropId.SchPinOri:    PinOri = ((PinOri?)value).GetValueOrDefault(); break;
          case SysPropId.SchPinType:   PinType = ((PinType?)value).GetValueOrDefault(); break;
          case SysPropId.SchPinShape:  PinShape = ((PinShape?)value).GetValueOrDefault(); break;
          case SysPropId.SchPinNameOffset:    NameOffset = (Geom.Pnt)value; break;
          case SysPropId.SchPinNumOffset:    NumOffset = (Geom.Pnt)value; break;
          default: base[propId] = value; break; 
        }
      }
    }

    /// <summary>
    /// Gets schematic-specific list of mapped props.
    /// </summary>
    /// <remarks>
    /// Overrides DbBase::GetMappedPropNames.
    /// </remarks>
    public override List<SysPropId> GetMappedPropNames() {
      List<SysPropId> ml = base.GetMappedPropNames();
      ml.Add(SysPropId.SchPinName);
      ml.Add(SysPropId.SchPinNum);
      ml.Add(SysPropId.SchPinOri);
      ml.Add(SysPropId.SchPinType);
      ml.Add(SysPropId.SchPinShape);
      // SwapId, NameColor and NumColor are not handled in this class's indexer; they fall through
      // to base[].
      ml.Add(SysPropId.SchPinSwapId);
      ml.Add(SysPropId.SchPinNameColor);
      ml.Add(SysPropId.SchPinNumColor);
      ml.Add(SysPropId.SchPinNameOffset);
      ml.Add(SysPropId.SchPinNumOffset);
      return ml;
    }

    #endregion

    #region Method Definitions
    /// <summary>
    /// Notify observers that a property changed
    /// </summary>
    /// <param name="propertyName">Property Name</param>
    public void NotifyPropertyChanged(string propertyName) {
      // Notify observers that property has changed.
      if (PropertyChanged != null) {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    /// <summary>Pick this object if the <i>ticket</i> indicates that it should be.</summary>
    /// <remarks>
    /// <para>
    /// This routine will pick this object should it determine that this object overrides
    /// any previously picked object.  Picking is determined by the location and aperture
    /// in the pick ticket.  If the object should be picked, it will pass in its own pointer
    /// by calling ticket.SetPick().
    /// </para>
    /// </remarks>
    /// <param name="ticket">The pick ticket that contains the location and aperture of the cursor.</param>
    public override void Pick(PickTicket ticket) {
      int dist;

      // First crude pick is for name
      Geom.Seg pinSeg  = PinSeg;
      dist = ticket.PickLoc.Distance(pinSeg);
      // Grows the pick zone by 0.25 schematic units, clamped at 0. A cursor 0.1 units from the pin
      // therefore scores 0.
      dist -= DbBase.SchToUnit(0.25);
      if (dist < 0) dist = 0;

      if (dist <= ticket.BestDistance && dist < ticket.MaxDistance) {
        ticket.BestDistance     = dist;
        ticket.BestObject       = this;
        ticket.BestArea         = DbBase.SchToUnit(2.0);
        ticket.PickCode         = PickCode.PickObject;
      }
      // Next pick closer if hotspot first
      dist = ticket.PickLoc.Distance(WorldLocation);
      dist -= DbBase.SchToUnit(0.25);
      if (dist < 0) dist = 0;

      if (dist <= ticket.BestDistance && dist < ticket.MaxDistance) {
        ticket.BestDistance     = dist;
        ticket.BestObject       = this;
        // A hotspot pick reports zero area, while a body pick reports 2 schematic units.
        ticket.BestArea         = 0;
        ticket.PickCode         = PickCode.PickHotSpot;
      }
    } // Pick

    /// <summary>Gets information about this object.</summary>
    /// <returns>A DbInfo object containing information about this instance of SchPin.</returns>
    public override DbInfo GetInfo() {
      DbInfo info = new DbInfo();
      info.ObjHeader = "Pin: " + PinName + " (" + PinNum + ")";

      string netname = "<unassigned>";
      // A pin with no SubNet is reported as "<unassigned>".
      if (SubNet != null) netname = SubNet.Name;

      info.ValueList.Add( new DbInfoValue {ValueName = "Net", Value = netname} );
      info.ValueList.Add( new DbInfoValue {ValueName = "Shape", Value = PinShape.ToString()} );
      info.ValueList.Add( new DbInfoValue {ValueName = "Type", Value = PinType.ToString()} );
      // Reports the orientation as seen after the section's rotation, so this can throw just as
      // CookedPinOri does.
      info.ValueList.Add( new DbInfoValue {ValueName = "Orientation", Value = CookedPinOri.ToString()} );
      info.ValueList.Add( new DbInfoValue {ValueName = "Location", Value = WorldLocation.ToString(CadFramework.CurrentController.CurrentUnits)} );

      return info;
    } // GetInfo

    /// <summary>
    /// Copies structures from elem to allow recovery from disk
    /// </summary>
    /// <param name="elem">
    /// The element containing the serialized description of this object.
    /// </param>
    /// <returns>True if everything succeeds.</returns>
    public override bool Serialize(XElement elem) {
      // Cleared before base.Serialize runs, so the base class never writes it.
      this["ORDINAL"] = null;   // Don't serialize this.

      base.Serialize(elem);      // Calls serialize before we add on our structs.

      elem.Add(new XAttribute("Name", PinName));
      elem.Add(new XAttribute("Num", PinNum));
      elem.Add(new XAttribute("Ori", PinOri.ToString()));
      elem.Add(new XAttribute("Type", PinType.ToString()));
      elem.Add(new XAttribute("Shape", PinShape.ToString()));
      elem.Add(new XAttribute("NmOffX",  Geom.UnitFuncs.ToString(NameOffset.X, Geom.Units.Sch)));
      elem.Add(new XAttribute("NmOffY",  Geom.UnitFuncs.ToString(NameOffset.Y, Geom.Units.Sch)));
      elem.Add(new XAttribute("NumOffX", Geom.UnitFuncs.ToString(NumOffset.X, Geom.Units.Sch)));
      elem.Add(new XAttribute("NumOffY", Geom.UnitFuncs.ToString(NumOffset.Y, Geom.Units.Sch)));

      return true;

    } //Serialize

    /// <summary>
    /// Get from disk
    /// </summary>
    /// <param name="elem">
    /// The element containing the serialized description of this object.
    /// </param>
    /// <param name="uidMap">
    /// <para>
    /// The dictionary used to map UIDS to pointers.  Since UIDS are unique
    /// per session, there must be a remapping during Deserialization.  Use
    /// this dictionary to do the mapping before dereferencing any pointer.
    /// </para>
    /// </param>
    /// <returns>
    /// True if the Deserialization succeeds.
    /// </returns>
    public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap) {

      base.DeSerialize(elem, uidMap);

      // A missing attribute casts to null, so the name or number becomes null rather than keeping
      // its old value.
      PinName = (string)elem.Attribute("Name");
      PinNum  = (string)elem.Attribute("Num");

      PinOri _ori;
      // If an enum value is missing or cannot be parsed, the value already set is kept.
      if (Enum.TryParse<PinOri>((string)elem.Attribute("Ori"), out _ori)) PinOri = _ori;
      PinType _type;
      if (Enum.TryParse<PinType>((string)elem.Attribute("Type"), out _type)) PinType = _type;
      PinShape _shape;
      if (Enum.TryParse<PinShape>((string)elem.Attribute("Shape"), out _shape)) PinShape = _shape;

      string xStr = (string)elem.Attribute("NmOffX");
      string yStr = (string)elem.Attribute("NmOffY");
      // An offset is changed only when both of its coordinates are present.
      if (xStr != null && yStr != null) {
        int x = Geom.UnitFuncs.Parse(xStr, Geom.Units.Mil);
        int y = Geom.UnitFuncs.Parse(yStr, Geom.Units.Mil);
        NameOffset = new Geom.Pnt(x,y);
      }
      xStr = (string)elem.Attribute("NumOffX");
      yStr = (string)elem.Attribute("NumOffY");
      if (xStr != null && yStr != null) {
        int x = Geom.UnitFuncs.Parse(xStr, Geom.Units.Mil);
        int y = Geom.UnitFuncs.Parse(yStr, Geom.Units.Mil);
        NumOffset = new Geom.Pnt(x,y);
      }

      return true;

    } // DeSerialize

    /// <summary>Creates a new instance of SchPin with the same data as an existing one.</summary>
    /// <returns>A new, deep copy of an SchPin with identical coordinates.</returns>
    public override object DeepCopy() {
      SchPin p = new SchPin();

      p.Props.CopyFrom(Props);
      // These backing fields are written directly, so no ChangeValue runs for them. Location and
      // the offsets go through their setters using new Pnt copies, so the copy shares no point
      // with the source.
      p._pinName = _pinName;
      p._pinNum = _pinNum;
      p._pinOri = _pinOri;
      p._pinType = _pinType;
      p._pinShape = _pinShape;
      p.Location = new Geom.Pnt(Location);
      p.NameOffset = new Geom.Pnt(NameOffset);
      p.NumOffset = new Geom.Pnt(NumOffset);

      return p;
    } // DeepCopy

    #endregion
  } // SchPin
} // namespace
