/*
 * Represents one schematic sheet that owns an ordered list of drawing objects and offers typed,
 * filtered views over that list. The page size comes from the document format property. Setting
 * that property, or loading the page, rebuilds a generated border: frame lines, zone ticks, zone
 * letters and numbers, and a title block. Every generated object is tagged with the SchPageBorder
 * property. Tagged objects are left out of the general XML output and recreated after load, and
 * the info view lists them as their own group. Serialize writes subnets and ties first, then the
 * other untagged objects, then wires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Geom;
using CadCore;
using Framework.Undo;
namespace Framework.CadObject.Sch
{
    public class SchPage : DbBase, IXmlSerialize
    {
        #region Properties

        public override DbClassId ClassId 
		{ get { return DbClassId.SchPage; }
		}
        /// <summary>
        /// The base bits are ORed in with the page bit, so tests against any base class bit still
        /// match a page.
        /// </summary>
        public override DbClassBits ClassBit 
        { get { return base.ClassBit | DbClassBits.SchPageBit; }
        }
        public override Props Props
        { get { return _props; } }

        public override string Name
        {
            get 
            {
                return _name;
            }
            set 
            {
                // ChangeValue gets the property id, the old name, an action that applies the new
                // name, and an action that restores the old one by assigning Name again. Restoring
                // through the setter therefore runs this same path, including the tab reset
                // message below.
                ChangeValue((int)SysPropId.SchPageTitle, _name, () => { _name = value; return; }, oldVal => Name = oldVal );
                // The message is sent on every assignment, including the one made while loading a
                // page in DeSerialize.
                CadFramework.Mapper.SendMessage("ResetClientTabs", null);
            }
        }

        public override object this[SysPropId propId]
        {
            get
            {
                switch (propId)
                {
                    case SysPropId.SchPageTitle:
                        return Name;
                    // Width and height are computed from the format on each read, not stored. An
                    // unknown format name gives a boxed 0. For the Custom format these read the
                    // format's own inch size, whereas CreateBorder uses the schematic's default
                    // page size.
                    case SysPropId.SchPageWidth:
                        {
                            string format = (string)this[SysPropId.SchPageFormat];
                            var docFormat = DocFormat.FindDocFormat(format);
                            if (docFormat != null)
                            {
                                return Geom.Geom.InchToUnit(docFormat.WidthInches);
                            }
                            return 0;
                        }
                    case SysPropId.SchPageHeight:
                        {
                            string format = (string)this[SysPropId.SchPageFormat];
                            var docFormat = DocFormat.FindDocFormat(format);
                            if (docFormat != null)
                            {
                                return Geom.Geom.InchToUnit(docFormat.HeightInches);
                            }
                            return 0;
                        }
                    // The count is the number of pages in the parent Schematic. A page with no
                    // parent reports 0, and a parent of any other type throws.
                    case SysPropId.SchPageCount:
                        {
                            if (Parent == null)
                                return 0;
                            if (!(Parent is Schematic))
                                throw new DbGeneralException("Expecting parent of page to be the Schematic.");
                            var sch = Parent as Schematic;
                            var pageList = new List<SchPage>(sch.Pages);
                            return pageList.Count;
                        }
                    default:
                        return base[propId];
                }
            }

            set
            {
                switch (propId)
                {
                    case SysPropId.SchPageTitle:
                        // A value that is not a string is dropped without error, and the title
                        // stays unchanged.
                        if (value is string)
                        {
                            Name = (string)value;
                        }
                        return;

                    // The format is stored before the border is rebuilt, because CreateBorder
                    // reads it back through this indexer.
                    case SysPropId.SchPageFormat:
                        base[propId] = value;
                        CreateBorder();
                        break;

                    // These three values are derived, so writes to them are ignored rather than
                    // stored.
                    case SysPropId.SchPageWidth:
                    case SysPropId.SchPageHeight:
                    case SysPropId.SchPageCount:
                        break;

                    default:
                        base[propId] = value;
                        break;
                }
            }
        }
        /// <summary>
        /// Callers get a read-only wrapper over the live list. Children must be changed through
        /// AddChild and RemoveChild.
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<DbBase> ChildList { get { return _childList.AsReadOnly(); } }
        public override int ChildCount { get { return _childList.Count; } }
        /// <summary>
        /// Each typed view filters the live list lazily by runtime type. Enumerating it later
        /// reflects any children added or removed in between.
        /// </summary>
        public IEnumerable<SchSection> Sections 
        { get { return _childList.OfType<SchSection>(); } }
        public IEnumerable<SchPort> Ports
        { get { return _childList.OfType<SchPort>(); } }
        public IEnumerable<SchWire> Wires 
        { get { return _childList.OfType<SchWire>(); } }
        public IEnumerable<SchTie> Junctions 
        { get { return _childList.OfType<SchTie>(); } }
        public IEnumerable<SchSymbol> Symbols 
        { get { return _childList.OfType<SchSymbol>(); } }
        public IEnumerable<SchSubNet> SubNets 
        { get { return _childList.OfType<SchSubNet>(); } }
        public IEnumerable<SchShape> Shapes
        { get { return _childList.OfType<SchShape>(); } }
        /// <summary>
        /// The page rectangle starts at the origin and spans the format size in internal units. An
        /// unknown format yields a default Rct.
        /// </summary>
        public override Geom.Rct LocalBounds 
		{ get 
            {
                string format = (string)this[SysPropId.SchPageFormat];
                var docFormat = DocFormat.FindDocFormat(format);
                if (docFormat == null)
                    return new Rct();
                var size = new Pnt(Geom.Geom.InchToUnit(docFormat.WidthInches),Geom.Geom.InchToUnit(docFormat.HeightInches));
                return new Rct(0, 0, size.X, size.Y); 
            } 
        }
        /// <summary>
        /// A page is not transformed, so its world bounds equal its local bounds.
        /// </summary>
        public override Geom.Rct WorldBounds { get { return LocalBounds; } }
		
		#endregion
		
		#region Methods
        /// <summary>
        /// The list keeps insertion order, and Serialize and GetInfo both follow that order.
        /// </summary>
        protected override void DoAddChild(DbBase child)
        {
            _childList.Add(child);
        }
        protected override void DoRemoveChild(DbBase child)
        {
            _childList.Remove(child);
        }

        #region Border

        /// <summary>
        /// Every line made here is tagged as a border object. A lineWidth of 0 leaves the line
        /// width property unset.
        /// </summary>
        void CreateBorderLine(int x1, int y1, int x2, int y2, CadColor color, int lineWidth = 0)
        {
            var seg = new Seg(x1, y1, x2, y2);
            var line = new SchLine();
            line.InitView = true;
            line.LocalSeg = seg;
            line[SysPropId.SchPageBorder] = true;
            line[SysPropId.SchLineColor] = color;
            if (lineWidth != 0)
            {
                line[SysPropId.SchLineWidth] = lineWidth;
            }
            AddChild(line);
        }
        /// <summary>
        /// Removes any existing border-tagged children and then rebuilds the frame, zone marks and
        /// title block for the current format.
        /// </summary>
        void CreateBorder()
        {
            if (CadFramework.CurrentController != null)
            {
                // While the controller is undoing or redoing, the method returns early and the
                // existing border children are left untouched.
                if (CadFramework.CurrentController.IsUndoInProgress || CadFramework.CurrentController.IsRedoInProgress)
                    return;
            }
            string format = (string)this[SysPropId.SchPageFormat];
            var docFormat = DocFormat.FindDocFormat(format);
            if (docFormat == null)
                return;
            Pnt pageSize = new Pnt();
            // The Custom format takes its size from the parent schematic's default page size. If
            // the parent is not a Schematic, pageSize stays (0,0) and every border element
            // collapses onto the origin.
            if (docFormat.FormatCode == DocFormatCode.Custom)
            {
                var sch = Parent as Schematic;
                if (sch != null)
                {
                    pageSize = (Pnt)sch[SysPropId.DesignDefaultPageSize];
                }
            }
            else
            {
                pageSize = new Pnt(Geom.Geom.InchToUnit(docFormat.WidthInches), Geom.Geom.InchToUnit(docFormat.HeightInches));
            }
            // The loop walks backwards so that removing an item does not shift indexes that have
            // not been visited yet.
            for (int i = _childList.Count - 1; i >= 0; --i)
            {
                bool? isBorder = (bool?)_childList[i][SysPropId.SchPageBorder];
                if (isBorder == true)
                {
                    RemoveChild(_childList[i]);
                }
            }
            var color = new CadColor(255, 0, 0, 0);
            CreateBorderLine(0, 0, pageSize.X, 0, color);
            CreateBorderLine(pageSize.X, 0, pageSize.X, pageSize.Y, color);
            CreateBorderLine(pageSize.X, pageSize.Y, 0, pageSize.Y, color);
            CreateBorderLine(0, pageSize.Y, 0, 0, color);
            var pageRect = new Rct(0, 0, pageSize.X, pageSize.Y);
            // The inner frame sits 0.2 inch inside the page edge. That same strip holds the zone
            // ticks and labels.
            int borderWidth = Geom.Geom.InchToUnit(0.2);
            pageRect.Expand(-borderWidth);
            CreateBorderLine(pageRect.Left, pageRect.Bottom, pageRect.Right, pageRect.Bottom, color);
            CreateBorderLine(pageRect.Right, pageRect.Bottom, pageRect.Right, pageRect.Top, color);
            CreateBorderLine(pageRect.Right, pageRect.Top, pageRect.Left, pageRect.Top, color);
            CreateBorderLine(pageRect.Left, pageRect.Top, pageRect.Left, pageRect.Bottom, color);
            // Eight zones are used per side unless one eighth of either dimension is under 2
            // inches. For example, an 11-inch side gives 1.375, so the page drops to 4 zones,
            // while a 22 by 17 inch page gives 2.75 and 2.125 and keeps 8. The division is done on
            // integer units.
            int zoneCount = 8;
            if ((pageSize.X / 8 < Geom.Geom.InchToUnit(2) || pageSize.Y / 8 < Geom.Geom.InchToUnit(2)))
            {
                zoneCount = 4;
            }
            char letter = 'A';
            // Letters run along the Y axis. Tick lines are drawn only at the inner zone boundaries
            // (i < zoneCount), so none is drawn at the far edge.
            int step = pageSize.Y / zoneCount;
            for (int i = 1; i <= zoneCount; ++i)
            {
                if (i < zoneCount)
                {
                    CreateBorderLine(0, step * i, borderWidth, step * i, color);
                    CreateBorderLine(pageSize.X - borderWidth, step * i, pageSize.X, step * i, color);
                }
                var letterText = new SchText();
                letterText.InitView = true;
                letterText.String = "" + letter;
                letterText.PointHeight = 16;
                // Each letter is centred in the border strip at the middle of its zone. For zone
                // i, the y value is step*i - step/2.
                letterText.Location = new Pnt(borderWidth / 2, step * i - step / 2);
                letterText.Justify = TextJust.CenterCenter;
                letterText[SysPropId.SchPageBorder] = true;
                AddChild(letterText);
                letterText = new SchText();
                letterText.InitView = true;
                // The post-increment happens on the second text, so the left and right labels of a
                // zone share one letter before it advances.
                letterText.String = "" + letter++;
                letterText.PointHeight = 16;
                letterText.Location = new Pnt(pageSize.X - borderWidth / 2, step * i - step / 2);
                letterText.Justify = TextJust.CenterCenter;
                letterText[SysPropId.SchPageBorder] = true;
                AddChild(letterText);
            }
            int numText = 1;
            // Numbers are placed along X with the same zone count, but the step is derived from
            // the page width.
            step = pageSize.X / zoneCount;
            for (int i = 1; i <= zoneCount; ++i)
            {
                if (i < zoneCount)
                {
                    CreateBorderLine(step * i, 0, step * i, borderWidth, color);
                    CreateBorderLine(step * i, pageSize.Y - borderWidth, step * i, pageSize.Y, color);
                }
                var numberText = new SchText();
                numberText.InitView = true;
                numberText.String = "" + numText;
                numberText.PointHeight = 16;
                // The label is centred in the strip and then shifted by SchToUnit(0.2) on Y.
                numberText.Location = new Pnt(step * i - step / 2, borderWidth / 2 + SchToUnit(0.2));
                numberText.Justify = TextJust.CenterCenter;
                numberText[SysPropId.SchPageBorder] = true;
                AddChild(numberText);
                numberText = new SchText();
                numberText.InitView = true;
                // As with the letters, the number advances only after the second label of the
                // pair, so top and bottom match.
                numberText.String = "" + numText++;
                numberText.PointHeight = 16;
                numberText.Location = new Pnt(step * i - step / 2, pageSize.Y - borderWidth / 2 + SchToUnit(0.2));
                numberText.Justify = TextJust.CenterCenter;
                numberText[SysPropId.SchPageBorder] = true;
                AddChild(numberText);
            }
            CreateTitleBlock(pageSize);
        }

        #region titleblock
        /// <summary>
        /// The title block is a 5.0 by 1.8 inch box in the Right/Bottom corner of the inner frame.
        /// Its Top is set to Bottom + 1.8, so row offsets are taken downward from Top.
        /// </summary>
        void CreateTitleBlock(Pnt pageSize)
        {
            var color = new CadColor(255, 0, 0, 0);
            int borderWidth = Geom.Geom.InchToUnit(0.2);
            var pageRect = new Rct(0, 0, pageSize.X, pageSize.Y);
            pageRect.Expand(-borderWidth);
            pageRect.Left = pageRect.Right - Geom.Geom.InchToUnit(5.0);
            pageRect.Top = pageRect.Bottom + Geom.Geom.InchToUnit(1.8);
            var rect = new SchRect();
            rect.InitView = true;
            // A white-filled rectangle is added before the divider lines, giving the block an
            // opaque background under its lines and text.
            rect.LocalRect = new Rct(pageRect);
            rect[SysPropId.SchFillColor] = new CadColor(255, 255, 255, 255);
            rect[SysPropId.SchLineColor] = new CadColor(0, 0, 0, 0);
            rect[SysPropId.SchPageBorder] = true;
            AddChild(rect);
            CreateBorderLine(pageRect.Left, pageRect.Bottom, pageRect.Left, pageRect.Top, color);
            CreateBorderLine(pageRect.Left, pageRect.Top, pageRect.Right, pageRect.Top, color);
            // Rows are split at 0.6, 1.0 and 1.4 inches below Top. This gives bands for company,
            // project, sheet title, and a bottom band.
            CreateBorderLine(pageRect.Left, pageRect.Top - Geom.Geom.InchToUnit(0.6), pageRect.Right, pageRect.Top - Geom.Geom.InchToUnit(0.6), color);
            CreateBorderLine(pageRect.Left, pageRect.Top - Geom.Geom.InchToUnit(1.0), pageRect.Right, pageRect.Top - Geom.Geom.InchToUnit(1.0), color);
            CreateBorderLine(pageRect.Left, pageRect.Top - Geom.Geom.InchToUnit(1.4), pageRect.Right, pageRect.Top - Geom.Geom.InchToUnit(1.4), color);
            // A vertical divider 1.5 inches from the right edge splits the project band (0.6 to
            // 1.0) and the bottom band (1.4 to 1.8).
            CreateBorderLine(pageRect.Right - Geom.Geom.InchToUnit(1.5), pageRect.Top - Geom.Geom.InchToUnit(0.6), pageRect.Right - Geom.Geom.InchToUnit(1.5), pageRect.Top - Geom.Geom.InchToUnit(1.0), color);
            CreateBorderLine(pageRect.Right - Geom.Geom.InchToUnit(1.5), pageRect.Top - Geom.Geom.InchToUnit(1.4), pageRect.Right - Geom.Geom.InchToUnit(1.5), pageRect.Top - Geom.Geom.InchToUnit(1.8), color);
            var text = new SchText();
            text.InitView = true;
            text.String = "Company name";
            text.PointHeight = 8;
            text.Location = new Pnt(pageRect.Left + Geom.Geom.InchToUnit(0.1), pageRect.Top);
            text.Justify = TextJust.UpperLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            // Each value field is "$" followed by the property's name. RefreshTitleBlock refreshes
            // only texts that begin with "$%%", so these fields are refreshed only when that name
            // starts with "%%".
            text.String = "$" + SystemProps.Name(SysPropId.DesignCompany);
            text.PointHeight = 24;
            text.Location = new Pnt(pageRect.Left + Geom.Geom.InchToUnit(0.4), pageRect.Top - Geom.Geom.InchToUnit(0.16));
            text.Justify = TextJust.UpperLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            text.String = "Project name";
            text.PointHeight = 8;
            text.Location = new Pnt(pageRect.Left + Geom.Geom.InchToUnit(0.1), pageRect.Top - Geom.Geom.InchToUnit(0.6));
            text.Justify = TextJust.UpperLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            text.String = "$" + SystemProps.Name(SysPropId.DesignName);
            text.PointHeight = 18;
            text.Location = new Pnt(pageRect.Left + Geom.Geom.InchToUnit(0.4), pageRect.Top - Geom.Geom.InchToUnit(0.95));
            text.Justify = TextJust.LowerLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            text.String = "Sheet Title";
            text.PointHeight = 8;
            text.Location = new Pnt(pageRect.Left + Geom.Geom.InchToUnit(0.1), pageRect.Top - Geom.Geom.InchToUnit(1.0));
            text.Justify = TextJust.UpperLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            text.String = "$" + SystemProps.Name(SysPropId.SchPageTitle);
            text.PointHeight = 18;
            text.Location = new Pnt(pageRect.Left + Geom.Geom.InchToUnit(0.4), pageRect.Top - Geom.Geom.InchToUnit(1.1));
            text.Justify = TextJust.UpperLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            text.String = "Revision";
            text.PointHeight = 8;
            // The Revision label and value sit in the right-hand cell of the project band, to the
            // right of the 1.5-inch divider.
            text.Location = new Pnt(pageRect.Right - Geom.Geom.InchToUnit(1.4), pageRect.Top - Geom.Geom.InchToUnit(0.6));
            text.Justify = TextJust.UpperLeft;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);

            text = new SchText();
            text.InitView = true;
            text.String = "$" + SystemProps.Name(SysPropId.DesignRevision);
            text.PointHeight = 18;
            text.Location = new Pnt(pageRect.Right - Geom.Geom.InchToUnit(1.0), pageRect.Top - Geom.Geom.InchToUnit(0.95));
            text.Justify = TextJust.LowerCenter;
            text[SysPropId.SchPageBorder] = true;
            AddChild(text);
        }

        /// <summary>
        /// Asks each text child whose string begins with "$%%" to refresh itself. Other children
        /// and plain texts are skipped.
        /// </summary>
        public void RefreshTitleBlock()
        {
            foreach (DbBase child in _childList)
            {
                if (child is SchText)
                {
                    var schText = child as SchText;
                    if (schText.String.StartsWith("$%%"))
                    {
                        schText.RefreshObject();
                    }
                }
            }
        }

        #endregion

        #endregion

        #region info
        /// <summary>
        /// Builds the info view. Sections are sorted by full reference designator and ports by net
        /// name. Wires and junctions share one group, and border-tagged children form the
        /// Titleblock group.
        /// </summary>
        public override DbInfo GetInfo()
        {
            var info = new DbInfo();
            info.ObjHeader = "Sheet: " + Name;

            var groupSections = new DbInfoGroup();
            groupSections.GroupName = "Sections";
            groupSections.ItemList.AddRange(Sections.OrderBy(sec => sec.GetFullRefDes()));

            var groupPorts = new DbInfoGroup();
            groupPorts.GroupName = "Ports";
            groupPorts.ItemList.AddRange(Ports.OrderBy(port => port.NetName));

            var groupWires = new DbInfoGroup();
            groupWires.GroupName = "Wires";
            groupWires.ItemList.AddRange(Wires);
            groupWires.ItemList.AddRange(Junctions);

            var groupTitleblock = new DbInfoGroup();
            groupTitleblock.GroupName = "Titleblock";
            // A missing SchPageBorder value reads as null, which GetValueOrDefault turns into
            // false.
            groupTitleblock.ItemList.AddRange(ChildList.Where(child => ((bool?)child[SysPropId.SchPageBorder]).GetValueOrDefault()));

            var groupOthers = new DbInfoGroup();
            groupOthers.GroupName = "Other objects";
            // Other objects are whatever remains after removing every earlier group. Except also
            // yields distinct items only, so a child listed twice appears once here.
            groupOthers.ItemList.AddRange(ChildList.Except(groupSections.ItemList)
                .Except(groupPorts.ItemList)
                .Except(groupWires.ItemList)
                .Except(groupTitleblock.ItemList)
                );
            info.GroupList.Add(groupSections);
            info.GroupList.Add(groupPorts);
            info.GroupList.Add(groupWires);
            info.GroupList.Add(groupTitleblock);
            info.GroupList.Add(groupOthers);
            return info;
        }
        #endregion

        #region serialize

        /// <summary>
        /// Writes the base data and the name, then the children in four passes. The passes are
        /// SubNet elements, SchTie elements, all other untagged children by class, and Wire
        /// elements last.
        /// </summary>
        public override bool Serialize(XElement elem)
        {
            base.Serialize(elem);
            elem.Add(new XAttribute("Name", this.Name));
            foreach (var child in ChildList)
            {
                // The subnet and tie passes do not check the border tag, unlike the third pass.
                if (child is SchSubNet)
                {
                    XElement e = new XElement("SubNet");
                    child.Serialize(e);
                    elem.Add(e);
                }
            }
            foreach (var child in ChildList)
            {
                if (child is SchTie)
                {
                    XElement e = new XElement("SchTie");
                    child.Serialize(e);
                    elem.Add(e);
                }
            }
            foreach (var child in ChildList)
            {
                bool isBorder = ((bool?)child[SysPropId.SchPageBorder]).GetValueOrDefault();
                if (!isBorder)
                {
                    XElement childElem = null;
                    // Subnets, ties and wires are skipped here because the other passes write
                    // them. Any class id without a case throws, so a new child type needs a case
                    // both here and in DeSerialize.
                    switch (child.ClassId)
                    {
                        case DbClassId.SchSubNet:
                        case DbClassId.SchTie:
                        case DbClassId.SchWire:
                            continue;
                        case DbClassId.SchSection:
                            childElem = new XElement("Section");
                            break;
                        case DbClassId.SchPort:
                            childElem = new XElement("Port");
                            break;
                        case DbClassId.SchText:
                            childElem = new XElement("SchText");
                            break;
                        case DbClassId.SchLine:
                            childElem = new XElement("Line");
                            break;
                        case DbClassId.SchArc:
                            childElem = new XElement("Arc");
                            break;
                        case DbClassId.SchCircle:
                            childElem = new XElement("Circle");
                            break;
                        case DbClassId.SchPoly:
                            childElem = new XElement("Poly");
                            break;
                        case DbClassId.SchRect:
                            childElem = new XElement("Rect");
                            break;
                        default:
                            throw new DbGeneralException("Unknown child object in page.");
                    }
                    if (childElem != null)
                    {
                        child.Serialize(childElem);
                        elem.Add(childElem);
                    }
                }
            }
            //Wires must be serialized after the others so that target objects already exist
            foreach (var child in ChildList)
            {
                if (child is SchWire)
                {
                    XElement e = new XElement("Wire");
                    child.Serialize(e);
                    elem.Add(e);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the base data and the name, then rebuilds children in element order. The written
        /// order therefore matters: subnets and ties come first and wires last.
        /// </summary>
        public override bool DeSerialize(XElement elem, Dictionary<int, object> uidMap)
        {
            base.DeSerialize(elem, uidMap);
            // The name goes through the Name setter, so loading also runs ChangeValue and sends
            // the tab reset message.
            this.Name = (string)elem.Attribute("Name");
            foreach (var child in elem.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "SchTie":
                        {
                            var tie = new SchTie();
                            tie.DeSerialize(child, uidMap);
                            AddChild(tie);
                            break;
                        }
                    case "Section":
                        {
                            var sec = new SchSection();
                            sec.DeSerialize(child, uidMap);
                            AddChild(sec);
                            break;
                        }
                    case "Port":
                        {
                            var port = new SchPort();
                            port.DeSerialize(child, uidMap);
                            AddChild(port);
                            break;
                        }
                    case "SubNet":
                        {
                            var subNet = new SchSubNet();
                            subNet.DeSerialize(child, uidMap);
                            AddChild(subNet);
                            break;
                        }
                    case "Wire":
                        {
                            var wire = new SchWire();
                            // A wire is attached only when its own DeSerialize returns true.
                            // Otherwise it is dropped silently.
                            if (wire.DeSerialize(child, uidMap))
                            {
                                AddChild(wire);
                            }
                            break;
                        }
                    case "Rect":
                        {
                            var rect = new SchRect();
                            rect.DeSerialize(child, uidMap);
                            AddChild(rect);
                            break;
                        }
                    case "Arc":
                        {
                            var arc = new SchArc();
                            arc.DeSerialize(child, uidMap);
                            AddChild(arc);
                            break;
                        }
                    case "Poly":
                        {
                            var poly = new SchPoly();
                            poly.DeSerialize(child, uidMap);
                            AddChild(poly);
                            break;
                        }
                    // Both element names load as a line, while Serialize writes only "Line".
                    case "Line":
                    case "SchLine":
                        {
                            var sline = new SchLine();
                            sline.DeSerialize(child, uidMap);
                            AddChild(sline);
                            break;
                        }
                    case "Circle":
                        {
                            var circle = new SchCircle();
                            circle.DeSerialize(child, uidMap);
                            AddChild(circle);
                            break;
                        }
                    case "SchText":
                        {
                            var text = new SchText();
                            text.DeSerialize(child, uidMap);
                            AddChild(text);
                            break;
                        }
                    // Prop elements are skipped here, and any other unknown element name throws,
                    // which aborts the load.
                    case "Prop":
                        break;
                    default:
                        throw new DbGeneralException("Unexpected child object in page.");
                }
            }
            // Border objects are not written by Serialize, so they are regenerated here from the
            // loaded format. Any border-tagged children read from the file are removed first by
            // CreateBorder.
            CreateBorder();
            return true;
        }

        #endregion

        #region copy

        /// <summary>
        /// Copies the properties and the name, then deep-copies every child, border objects
        /// included. Each copy is re-parented and added straight to the list, so it does not go
        /// through AddChild or ChangeValue.
        /// </summary>
        public override object DeepCopy()
        {
            var newPage = new SchPage();
            newPage.Props.CopyFrom(this.Props);
            newPage._name = this._name;
            foreach (DbBase child in this._childList)
            {
                DbBase c = (DbBase)child.DeepCopy();
                c.Parent = newPage;
                newPage._childList.Add(c);
            }
            return newPage;
        }

        #endregion

        #region Debug

        public override void DumpObject(StringBuilder sb)
        {
            base.DumpObject(sb);
        }
        #endregion

        #region tooltip info
        /// <summary>
        /// Extends the base tooltip lines with the sheet name.
        /// </summary>
        public override void GetToolTipInfo(List<string> strList)
        {
            base.GetToolTipInfo(strList);
            strList.Add("Name: " + Name);
        }
        #endregion

        #endregion
        #region Fields
        /// <summary>
        /// The backing list for every typed view and for ChildList. Its order is kept on save and
        /// on copy.
        /// </summary>
        private List<DbBase> _childList = new List<DbBase>();
        private string _name;
        /// <summary>
        /// Each page has its own property set, returned by the Props override and copied in
        /// DeepCopy.
        /// </summary>
        private Props _props = new Props();
        #endregion
    }
}
