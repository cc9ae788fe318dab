/*
 * Turns a design into output documents: a schematic PDF and SVG, a bill of materials as XML, and,
 * for the board, an SVG preview, Gerber and Excellon text in XML, or a zipped manufacturing set.
 * The board outputs share one pipeline: make the given controller current, refresh pours, work out
 * the inner layer count, clear the per-layer lists, then SpoolObject sorts each board object into
 * fills, cutouts, image and spokes per layer, tagging drawn features with D codes. CalcBounds
 * sizes the page and an emitter runs per layer. The aperture map and D code counter persist for
 * the instance's whole life.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Framework;
using Framework.CadObject;
using Framework.CadObject.Sch;
using CadCore;
using System.Web;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;



namespace SLLocalSpooler {
	public class Spooler
	{
		public string DesignFileName {get; set; }
		public OutputFormat OutFormat {get; set; }
		public string OutputDir {get; set; }

		struct BOMLink
		{
			public string Label;
			public string Url;
		}

		/// <summary>
		/// One BOM line per distinct part name. It is a struct, so a row read from the dictionary
		/// is a copy and must be stored back after its count changes.
		/// </summary>
		struct BOMRow
		{
			public string Description;
			public int Quantity;
			public string CatalogPartNumber;
			public List<string> ReferenceDesignator;
			public List<BOMLink> Links;
		}


		/// <summary>
		/// Union of every spooled shape's bounds, refilled by CalcBounds on each board output.
		/// </summary>
		readonly Geom.Rct _bounds = new Geom.Rct();
		/// <summary>
		/// Clearance added to pad and via radii on plane layers, 0.020 inch in internal units.
		/// </summary>
		readonly int _planeOversizeRad = Geom.Geom.InchToUnit(0.020);
		/// <summary>
		/// Added to mask openings around pads and untented vias, 0.005 inch.
		/// </summary>
		readonly int _smOversizeRad = Geom.Geom.InchToUnit(0.005);
		/// <summary>
		/// Added to the half-width of a stroke to make its cutout, so each side grows by 0.008
		/// inch: a 0.010 inch line gets a 0.026 inch cutout.
		/// </summary>
		readonly int _cutoutOversize = Geom.Geom.InchToUnit(0.008);

		/// <summary>
		/// Next D code for a new aperture; counts up from 10 and is never reset, so codes stay
		/// unique across every output made by this instance.
		/// </summary>
		int _nextDCode = 10;
		DbDesign	_design;
		int _innerLayerCount;

		/// <summary>
		/// Apertures by their key from GetApertureHash, each holding its D code. Entries are added
		/// and never removed.
		/// </summary>
		public Dictionary<string, Aperture>	 ApertureMap = new Dictionary<string, Aperture>();

		const int CodePage = 65001; // utf-8

		// DCode 0 reserved for blank fill

		readonly LayerFeatures[] _layerData = new LayerFeatures[(int)Layer.LastLayer];

		string GetApertureHash(int width, int height, ApertureShape shape, double rotation)
		{
			// The values are joined with separators, so width 1 height 23 and width 12 height 3
			// give different keys. The number formats follow the current culture.
			string hashKey = 
				width + "," +
				height.ToString() + "," +
				shape +
				rotation.ToString();
			return hashKey;
		}

		/// <summary>
		/// Returns the aperture for this size, shape and rotation, creating it on first use with
		/// the next D code. For example the first round 0.010 inch stroke gets 10, a new size then
		/// gets 11, and a later 0.010 stroke reuses 10.
		/// </summary>
		Aperture GetAperture(int width, int height, ApertureShape shape, double rotation)
		{
			string hashKey = GetApertureHash(width, height, shape, rotation);
			Aperture a = null;
			if(ApertureMap.ContainsKey(hashKey))
			{
				a = ApertureMap[hashKey];
			}

			if(a == null)
			{
				a = new Aperture();
				a.Width = width;
				a.Height = height;
				a.Rotation = rotation;
				a.Shape = shape;
				a.MacroName = "";
				a.DCode = _nextDCode++;
				ApertureMap[hashKey] = a;
			}

			return a;
		}

		/// <summary>
		/// Maps a shape to its aperture's D code. Flashes size the aperture from the shape or, for
		/// oblong and polygon pads, from the pad itself; strokes use a round aperture as wide as
		/// the line. Any other shape throws.
		/// </summary>
		int GetDCode(Pad pad, Geom.Shape shape, bool flash = false)
		{
			Aperture a = null;

			if(flash)
			{
				int width, height;
				double rotation = 0.0;
				ApertureShape shapeToUse;
				// A circle flashes as a round aperture of its diameter, so radius 0.012 inch gives
				// 0.024.
				if(shape is Geom.Circle)
				{
					Geom.Circle c = shape as Geom.Circle;
					width = height = c.Radius * 2;
					shapeToUse = ApertureShape.Round;
				}
				else if(shape is Geom.Rct)
				{
					// A Rct flashes with its own width and height and rotation 0.
					Geom.Rct r = shape as Geom.Rct;
					width = r.Width;
					height = r.Height;
					shapeToUse = ApertureShape.Rect;
				}
				else if(shape is Geom.ThickSeg)
				{
					// A ThickSeg flash needs a pad whose IsRound is true; size and rotation come
					// from the pad, not from the segment.
					if(pad == null)
					{
						throw new Exception("Expecting a pad with this flash command.");
					}
					if(!pad.IsRound)
					{
						throw new Exception("Expecting a pad with this command to be oblong.");
					}
					width = pad.Width;
					height = pad.Height;
					rotation = pad.GetPadFinalRotation();
					shapeToUse = ApertureShape.Oblong;
				}
				else if(shape is Geom.Poly)
				{
					// A polygon flash needs a pad that is not IsRound, and is sent as a rectangle
					// turned by the pad's final rotation.
					if(pad == null)
					{
						throw new Exception("Expecting a pad with this flash command.");
					}
					if(pad.IsRound)
					{
						throw new Exception("Expecting a pad with this command to be rect.");
					}
					width = pad.Width;
					height = pad.Height;
					rotation = pad.GetPadFinalRotation();
					shapeToUse = ApertureShape.Rect;
				}
				else
				{
					throw new Exception("Unhandled shape in GetDCode.");
				}

				a = GetAperture(width, height, shapeToUse, rotation);
			}
			else if(shape is Geom.Circle)
			{
				// For strokes, a circle and a thick segment both use a round aperture whose
				// diameter is twice the radius.
				Geom.Circle c = shape as Geom.Circle;
				int diameter = c.Radius * 2;
				a = GetAperture(diameter, diameter, ApertureShape.Round, 0.0);
			}
			else if(shape is Geom.ThickSeg)
			{
				Geom.ThickSeg t = shape as Geom.ThickSeg;
				int diameter = t.Radius * 2;
				a = GetAperture(diameter, diameter, ApertureShape.Round, 0.0);
			}
			else
			{
				throw new Exception("Unhandled shape in GetDCode.");
			}

			return a.DCode;
		}

		/// <summary>
		/// Adds a pad's copper flashes to top, bottom and each inner layer it is on, and its mask
		/// openings when the board asks for soldermask. Each flash takes its D code from the very
		/// shape that is added.
		/// </summary>
		void SpoolPad(Pad pad)
		{
			// An unset no-connect property counts as false. A no-connect pad gets no copper on any
			// layer, though it can still get a mask opening below.
			bool noConnect = (bool)(pad[SysPropId.PcbPadNoConnect] ?? false);
			if(pad.IsPadOnLayer(Layer.Top) && !noConnect)
			{
				Geom.Shape shape = pad.GetGeometry(0);
				_layerData[(int)Layer.Top].Image.Add(new Feature(pad, shape, GetDCode(pad, shape, true)));
			}
			if(pad.IsPadOnLayer(Layer.Bot) && !noConnect)
			{
				Geom.Shape shape = pad.GetGeometry(0);
				_layerData[(int)Layer.Bot].Image.Add(new Feature(pad, shape, GetDCode(pad, shape, true)));
			}
			for(int i = 0; i < _innerLayerCount; ++i)
			{
				// Inner layers are indexed 2 through 1 + _innerLayerCount, so the Layer enum must
				// put In1 at 2; Top and Bottom are handled above.
				int layerNum = i + 2;
				if(pad.IsPadOnLayer((Layer)layerNum) && !noConnect)
				{
					Geom.Shape shape;
					// powerplane layers are oversized.
					if((bool)(_design.PcbBoard[SysPropId.PcbLayerIsPlane, layerNum] ?? false))
					{
						shape = pad.GetGeometry(_planeOversizeRad);
					}
					else
					{
						shape = pad.GetGeometry(0);
					}
					_layerData[layerNum].Image.Add(new Feature(pad, shape, GetDCode(pad, shape, true)));
				}
			}

			// Mask openings depend only on the board setting and on the outer layers the pad is
			// on, not on the no-connect flag.
			if((bool)(_design.PcbBoard[SysPropId.PcbAddSoldermask] ?? false))
			{
				if(pad.IsPadOnLayer(Layer.Top))
				{
					if(noConnect)
					{
						// A no-connect pad has no copper geometry on the mask, so the mask opening
						// is a circle around the drill hole. Openings are flashed in the image, as
						// other pads' are.
						var soldermaskShape = new Geom.Circle(pad.WorldLocation, pad.Drill / 2 + _smOversizeRad);
						_layerData[(int)Layer.SmTop].Image.Add(new Feature(pad, soldermaskShape,
							GetDCode(pad, soldermaskShape, true)));
					}
					else
					{
						// The mask opening is the pad geometry requested with the 0.005 inch
						// oversize.
						Geom.Shape shape = pad.GetGeometry(_smOversizeRad);
						_layerData[(int)Layer.SmTop].Image.Add(new Feature(pad, shape, GetDCode(pad, shape, true)));
					}
				}
				if(pad.IsPadOnLayer(Layer.Bot))
				{
					if(noConnect)
					{
						var soldermaskShape = new Geom.Circle(pad.WorldLocation, pad.Drill / 2 + _smOversizeRad);
						_layerData[(int)Layer.SmBot].Image.Add(new Feature(pad, soldermaskShape,
							GetDCode(pad, soldermaskShape, true)));
					}
					else
					{
						Geom.Shape shape = pad.GetGeometry(_smOversizeRad);
						_layerData[(int)Layer.SmBot].Image.Add(new Feature(pad, shape, GetDCode(pad, shape, true)));
					}
				}
			}
		}

		/// <summary>
		/// Sorts a polygon into its layer's lists. A filled pour contributes its fill regions, its
		/// erase regions as cutouts and its spokes as strokes; a plain filled poly is one fill; an
		/// open poly is stroked segment by segment.
		/// </summary>
		void SpoolPoly(PcbPoly pcbPoly)
		{
			if(pcbPoly.Type == PcbPolyType.Filled)
			{
				if(pcbPoly.IsPour)
				{
					// Only PcbPoly children are read; their type decides the list, and children of
					// other types are ignored.
					foreach(DbBase child in pcbPoly.ChildList)
					{
						if(child is PcbPoly)
						{
							PcbPoly grandChild = (PcbPoly)child;
							if(grandChild.Type == PcbPolyType.PourFill)
							{
								_layerData[(int)pcbPoly.Layer].Fills.Add(new Feature(grandChild,
									new Geom.Poly(grandChild.Corners), 0));
								// see if it has spokes in it.
								foreach(PcbPoly greatGrandChild in grandChild.ChildList)
								{
									if(greatGrandChild.Type == PcbPolyType.PourSpoke)
									{
										// The loop above casts each child of a pour fill to
										// PcbPoly, so such a fill may hold only polys. A spoke is
										// drawn from its first segment only, at the spoke's line
										// width, and is recorded against the fill that holds it.
										Geom.Seg seg = greatGrandChild.Corners.GetSegment(0);
										Geom.ThickSeg t = new Geom.ThickSeg(seg, greatGrandChild.LineWidth / 2);
										_layerData[(int)pcbPoly.Layer].Spokes.Add(new Feature(grandChild,
											t, GetDCode(null, t)));
									}
								}
							}
							else if(grandChild.Type == PcbPolyType.PourErase)
							{
								_layerData[(int)pcbPoly.Layer].Cutouts.Add(new Feature(grandChild,
									new Geom.Poly(grandChild.Corners), 0));
							}
						}
					}
				}
				else
				{
					// Closed is forced on, so the fill runs back to its first corner.
					Geom.Poly poly = pcbPoly.Corners.CreateFlattenedCopy();
					poly.Closed = true;
					_layerData[(int)pcbPoly.Layer].Fills.Add(new Feature(pcbPoly, poly, 0));
				}
			}
			else
			{
				// Open polys are stroked segment by segment. Each segment also
				// adds a cutout 0.008 inch wider so it clears any fill beneath it.
				Geom.Poly poly = pcbPoly.Corners.CreateFlattenedCopy();
				// n corners give n-1 strokes and the segment back to the first corner is not
				// drawn; 4 corners give 3 image strokes and 3 cutouts.
				for(int i = 0; i < poly.Count - 1; ++i)
				{
					Geom.ThickSeg t = new Geom.ThickSeg(poly[i].Pnt, poly[i + 1].Pnt, pcbPoly.LineWidth / 2);
					_layerData[(int)pcbPoly.Layer].Image.Add(new Feature(pcbPoly, t, GetDCode(null, t)));
					{
						t = new Geom.ThickSeg(poly[i].Pnt, poly[i + 1].Pnt,pcbPoly.LineWidth / 2 + _cutoutOversize);
						_layerData[(int)pcbPoly.Layer].Cutouts.Add(new Feature(pcbPoly, t, GetDCode(null, t)));
					}
				}
			}
		}

		/// <summary>
		/// Strokes text with Geom.StrokedFont: each segment becomes an image stroke plus a wider
		/// cutout on the text's layer.
		/// </summary>
		void SpoolText(PcbText text)
		{
			// Ignore the hidden Product_Version symbol
			if(text.String == "$" + SystemProps.Name(SysPropId.DesignProductVersion))
			{
				// The product version text is skipped only when its colour is set and fully
				// transparent; without a colour it is drawn.
				CadColor? c = (CadColor?)text[SysPropId.Color];
				if(c.HasValue)
				{
					if(c.Value.A == 0)
					{
						return;
					}
				}
			}

			Geom.Pnt pnt;
			double rotation;
			text.GetWorldTransform(out pnt, out rotation);
			List<Geom.Seg> segs = Geom.StrokedFont.GetTextSegs(text.CookedString, text.TextHeight,
				pnt, rotation, text.Mirrored);
			foreach(Geom.Seg seg in segs)
			{
				Geom.ThickSeg t = new Geom.ThickSeg(seg, text.LineWidth / 2);
				_layerData[(int)text.Layer].Image.Add(new Feature(text, t, GetDCode(null, t)));
				t = new Geom.ThickSeg(seg, text.LineWidth / 2 + _cutoutOversize);
				_layerData[(int)text.Layer].Cutouts.Add(new Feature(text, t, GetDCode(null, t)));
			}
		}

		/// <summary>
		/// Draws each route segment on the layer of its starting corner and flashes a via at each
		/// via corner: copper on top, bottom and every inner layer, plus mask openings unless vias
		/// are tented.
		/// </summary>
		void SpoolRoute(Route route)
		{
			// A route of n corners gives n-1 segments, and corner i is tested for a via along with
			// its segment.
			for(int crnIdx = 0; crnIdx < route.Count - 1; crnIdx++)
			{
				Geom.Shape shape = route.GetGeometry(0, crnIdx);
				Layer layer = route.GetCornerLayer(crnIdx);
				_layerData[(int)layer].Image.Add(new Feature(route, shape, GetDCode(null, shape)));
				if(route.IsVia(crnIdx)) // via
				{
					// The via pad radius is half of drill plus two annular rings: drill 0.012 and
					// annular 0.006 inch give a 0.024 inch pad, radius 0.012. Both board
					// properties must be set, since unboxing null to int throws.
					Geom.Circle c = new Geom.Circle(route.GetCornerLoc(crnIdx),
						(( int)_design.PcbBoard[SysPropId.PcbDefaultViaDrill] + (int)_design.PcbBoard[SysPropId.PcbDefaultViaAnnular]*2)/ 2);
					_layerData[(int)Layer.Top].Image.Add(new Feature(route, c, GetDCode(null, c, true)));
					_layerData[(int)Layer.Bot].Image.Add(new Feature(route, c, GetDCode(null, c, true)));
					for(int i = 0; i < _innerLayerCount; ++i)
					{
						int layerNum = i + 2;
						// On plane layers the radius grows by 0.020 inch, so the 0.012 example
						// becomes 0.032.
						if((bool)(_design.PcbBoard[SysPropId.PcbLayerIsPlane, layerNum] ?? false))
						{
							Geom.Circle cInner = new Geom.Circle(c);
							cInner.Radius += _planeOversizeRad;
							_layerData[layerNum].Image.Add(new Feature(route, cInner, GetDCode(null, cInner, true)));
						}
						else
						{
							_layerData[layerNum].Image.Add(new Feature(route, c, GetDCode(null, c, true)));
						}
					}
					if((bool)(_design.PcbBoard[SysPropId.PcbAddSoldermask] ?? false))
					{
						// Tented vias get no mask opening; otherwise the opening radius is the pad
						// radius plus 0.005 inch.
						if(!(bool)(_design.PcbBoard[SysPropId.PcbTentVias] ?? false))
						{
							Geom.Circle cSoldermask = new Geom.Circle(c);
							cSoldermask.Radius += _smOversizeRad;
							_layerData[(int)Layer.SmTop].Image.Add(new Feature(route, cSoldermask,
								GetDCode(null, cSoldermask, true)));
							_layerData[(int)Layer.SmBot].Image.Add(new Feature(route, cSoldermask,
								GetDCode(null, cSoldermask, true)));
						}
					}
				}
			}
		}

		/// <summary>
		/// Dispatches on ClassId. Components and nets are not drawn themselves: their children are
		/// spooled, which reaches pads inside components and routes inside nets. Any other class is
		/// skipped.
		/// </summary>
		void SpoolObject(DbBase obj)
		{
			switch(obj.ClassId)
			{
				case DbClassId.PcbPad:
				{
					SpoolPad(obj as Pad);
				}
				break;

				case DbClassId.PcbPoly:
				{
					SpoolPoly(obj as PcbPoly);
				}
				break;

				case DbClassId.PcbText:
				{
					SpoolText(obj as PcbText);
				}
				break;

				case DbClassId.PcbRoute:
				{
					SpoolRoute(obj as Route);
				}
				break;

				case DbClassId.PcbComp:
				{
					Comp ci = obj as Comp;
					foreach(DbBase child in ci.ChildList)
					{
						SpoolObject(child);
					}
				}
				break;

				case DbClassId.PcbNet:
				{
					PcbNet pn = obj as PcbNet;
					foreach(DbBase child in pn.ChildList)
					{
						SpoolObject(child);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Invalidate clears the previous run's box first. Fills, cutouts and image shapes are
		/// unioned across all layers; spokes are left out.
		/// </summary>
		void CalcBounds()
		{
			_bounds.Invalidate();

			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				foreach(Feature feature in _layerData[i].Fills)
				{
					_bounds.Union(feature.Shape.Bounds(0));
				}
				foreach(Feature feature in _layerData[i].Cutouts)
				{
					_bounds.Union(feature.Shape.Bounds(0));
				}
				foreach(Feature feature in _layerData[i].Image)
				{
					_bounds.Union(feature.Shape.Bounds(0));
				}
			}
		}

		/// <summary>
		/// Gives each layer's file name and the label used in README. Inner layers are numbered by
		/// their enum position, starting at 2; bottom-side names use lastLayer, the total copper
		/// count. On a 4-layer board Top is l1m, In2 l3m, Bot l4m and SmBot sm4.
		/// </summary>
		string GetImageName(Layer layer, int lastLayer, out string descriptiveName)
		{
			switch (layer)
			{
				case Layer.Top:
				{
					descriptiveName = "Top layer";
					return "l1m";
				}

				case Layer.In1:
				{
					descriptiveName = "Inner layer 1";
					return "l2m";
				}

				case Layer.In2:
				{
					descriptiveName = "Inner layer 2";
					return "l3m";
				}

				case Layer.In3:
				{
					descriptiveName = "Inner layer 3";
					return "l4m";
				}

				case Layer.In4:
				{
					descriptiveName = "Inner layer 4";
					return "l5m";
				}

				case Layer.In5:
				{
					descriptiveName = "Inner layer 5";
					return "l6m";
				}

				case Layer.In6:
				{
					descriptiveName = "Inner layer 6";
					return "l7m";
				}

				case Layer.In7:
				{
					descriptiveName = "Inner layer 7";
					return "l8m";
				}

				case Layer.In8:
				{
					descriptiveName = "Inner layer 8";
					return "l9m";
				}

				case Layer.In9:
				{
					descriptiveName = "Inner layer 9";
					return "l10m";
				}

				case Layer.In10:
				{
					descriptiveName = "Inner layer 10";
					return "l11m";
				}

				case Layer.In11:
				{
					descriptiveName = "Inner layer 11";
					return "l12m";
				}

				case Layer.In12:
				{
					descriptiveName = "Inner layer 12";
					return "l13m";
				}

				case Layer.In13:
				{
					descriptiveName = "Inner layer 13";
					return "l14m";
				}

				case Layer.In14:
				{
					descriptiveName = "Inner layer 14";
					return "l15m";
				}

				case Layer.In15:
				{
					descriptiveName = "Inner layer 15";
					return "l16m";
				}

				case Layer.In16:
				{
					descriptiveName = "Inner layer 16";
					return "l17m";
				}

				case Layer.In17:
				{
					descriptiveName = "Inner layer 17";
					return "l18m";
				}

				case Layer.In18:
				{
					descriptiveName = "Inner layer 18";
					return "l19m";
				}

				case Layer.In19:
				{
					descriptiveName = "Inner layer 19";
					return "l20m";
				}

				case Layer.In20:
				{
					descriptiveName = "Inner layer 20";
					return "l21m";
				}

				case Layer.In21:
				{
					descriptiveName = "Inner layer 21";
					return "l22m";
				}

				case Layer.In22:
				{
					descriptiveName = "Inner layer 22";
					return "l23m";
				}

				case Layer.In23:
				{
					descriptiveName = "Inner layer 23";
					return "l24m";
				}

				case Layer.In24:
				{
					descriptiveName = "Inner layer 24";
					return "l25m";
				}

				case Layer.In25:
				{
					descriptiveName = "Inner layer 25";
					return "l26m";
				}

				case Layer.In26:
				{
					descriptiveName = "Inner layer 26";
					return "l27m";
				}

				case Layer.In27:
				{
					descriptiveName = "Inner layer 27";
					return "l28m";
				}

				case Layer.In28:
				{
					descriptiveName = "Inner layer 28";
					return "l29m";
				}

				case Layer.Bot:
				{
					descriptiveName = "Bottom layer";
					return "l" + lastLayer.ToString(CultureInfo.InvariantCulture) + "m";
				}

				case Layer.SsTop:
				{
					descriptiveName = "Top silkscreen";
					return "ss1";
				}

				case Layer.SsBot:
				{
					descriptiveName = "Bottom silkscreen";
					return "ss" + lastLayer.ToString(CultureInfo.InvariantCulture);
				}

				case Layer.SmTop:
				{
					descriptiveName = "Top soldermask";
					return "sm1";
				}

				case Layer.SmBot:
				{
					descriptiveName = "Bottom soldermask";
					return "sm" + lastLayer.ToString(CultureInfo.InvariantCulture);
				}

				case Layer.SpTop:
				{
					descriptiveName = "Top solderpaste";
					return "sp1";
				}

				case Layer.SpBot:
				{
					descriptiveName = "Bottom solderpaste";
					return "sp" + lastLayer.ToString(CultureInfo.InvariantCulture);
				}

				case Layer.AllLayers:
				{
					descriptiveName = "Board outline";
					return "outline";
				}

				default:
				{
					descriptiveName = "NoImage";
					return "NoImage";
				}
			}
		}

		/// <summary>
		/// Renders every schematic page into one PDF and returns the path it was saved to. The file
		/// goes beside the design file with a .pdf extension, or into the user directory under the
		/// design name when the design file does not exist.
		/// </summary>
		public string CreatePDFDocumentation(DbDesign design)
		{
			string name = design[SysPropId.DesignName] as string;

			// ChangeExtension with null strips the extension, so a design named board.xyz gives
			// board.pdf.
			string defaultFileName = Path.ChangeExtension(name, null) + ".pdf";
			string saveFilename = design[SysPropId.DesignFilename] as string;
			saveFilename = Path.ChangeExtension(saveFilename, null) + ".pdf";

            if(!File.Exists(design[SysPropId.DesignFilename] as string))
            {
				string dir = BrandUtils.GetUserDirectory();

				if(!System.IO.Directory.Exists(dir))
				{
					System.IO.Directory.CreateDirectory(dir);
				}

				dir = System.IO.Path.Combine(dir, defaultFileName);
				saveFilename = dir;
	        }		

			PdfDocument document = new PdfDocument();

			foreach(SchPage page in design.Schematic.Pages)
			{
				new SchemaToPDF().GeneratePage(document, page);
			}

			int suffix = 2;
			// While the target is in use, a numbered suffix is put before .pdf, so board.pdf
			// becomes board(2).pdf. Cutting four characters removes the .pdf that every name here
			// ends with.
			while(BrandUtils.CheckFileUsed(saveFilename))
			{
				saveFilename = saveFilename.Substring(0, saveFilename.Length-4) + "(" + (suffix++) + ").pdf";
			}
			document.Save(saveFilename);

			return saveFilename;
		}

		/// <summary>
		/// Builds one SVG document holding all schematic pages in order, numbered from 1; each page
		/// is appended to the same builder.
		/// </summary>
		public string GenerateSchematicSVG(DbDesign design)
		{
			StringBuilder sb = new StringBuilder();
			
			sb.Append( 
				"<?xml version=\"1.0\" standalone=\"no\"?>\n" +
				"<!DOCTYPE svg PUBLIC \"-//W3C//DTD SVG 1.1//EN\" \"http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd\">\n" +
                "<svg xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\">\n");

			int page_number = 1;
			foreach(SchPage page in design.Schematic.Pages)
			{
				new SchemaToSVG().GeneratePage(page, page_number++, ref sb);
			}

			sb.Append("</svg>");

			return sb.ToString();
		}

        /// <summary>
        /// Adds a link only when the url is non-empty. The row is passed by ref because BOMRow is a
        /// struct.
        /// </summary>
        private void addLink(ref BOMRow row, string url, string label)
        {
            if (!string.IsNullOrEmpty(url))
            {
                BOMLink bd = new BOMLink();
                bd.Url = url;
                bd.Label = label;
                row.Links.Add(bd);
            }
        }

		/// <summary>
		/// Groups schematic parts by part name into rows and returns them as XML: for each part its
		/// numbers, designators, quantity, description, links and an order URL, plus one order URL
		/// for the whole BOM. Two parts named X with designators R1 and R2 give one row of quantity
		/// 2 and designators R1,R2.
		/// </summary>
		public string GenerateBOM(DbDesign design)
		{
			Dictionary<string, BOMRow> bom = new Dictionary<string, BOMRow>();

			foreach(SchPart part in design.Schematic.PartList)
			{
				if(bom.ContainsKey(part.Name))
				{
					BOMRow row = bom[part.Name];
					row.ReferenceDesignator.Add(part.RefDes);
					row.Quantity++;
					// Stores the changed copy back; without this the increased count would be
					// lost.
					bom[part.Name] = row;
				}
				else
				{
					BOMRow row = new BOMRow();
                    
                    // The catalog number starts as the part number property. For one catalog
                    // reported by BrandUtils it is replaced by a separate attribute; a null always
                    // becomes an empty string.
                    string val = (string)part[SysPropId.SchPartNum];
                    
                    if (val == null)
                    {
                        val = "";
                    }

                    if (BrandUtils.usePartCatalog(PartCatalogs.Evvero))
                    {
                        val = (string)part["MOUSERPARTNUMBER"];

                        if (val == null)
                        {
                            val = "";
                        }
                    }
                    else if (BrandUtils.usePartCatalog(PartCatalogs.GardaTra))
                    {
                        val = (string)part[SysPropId.SchPartNum];

                        if (val == null)
                        {
                            val = "";
                        }
                    }

                    row.CatalogPartNumber = val;

					row.ReferenceDesignator = new List<string>();
					row.ReferenceDesignator.Add(part.RefDes);

					row.Quantity = 1;
					// The description falls back from the part's description property to its
					// DESCRIPTION attribute, then to a localized no-description text.
					string desc = (string)part[SysPropId.SchPartDesc];

					if (string.IsNullOrEmpty(desc))
					{
						desc = (string)part["DESCRIPTION"];
					}

					if (string.IsNullOrEmpty(desc))
					{
						desc = CadFramework.Rm.GetString("BOMGraphicView_NoDesc");
					}
					
					row.Description = desc;

					// get links from library data
					row.Links = new List<BOMLink>();
                    
                    addLink(ref row, (string)part["DATASHEETS"], CadFramework.Rm.GetString("BOMGraphicView_Datasheet"));
                    if (BrandUtils.usePartCatalog(PartCatalogs.Evvero))
                    {
                        addLink(ref row, (string)part["OTHER_DOCS"], CadFramework.Rm.GetString("BOMGraphicView_ProductDetails"));
                    }
                    else
                    {
                        addLink(ref row, (string)part["OTHER_DOCS"], CadFramework.Rm.GetString("BOMGraphicView_AppNote"));
                    }
                    addLink(ref row, (string)part["ORDER_SAMPLE"], CadFramework.Rm.GetString("BOMGraphicView_OrderSample"));
                    addLink(ref row, (string)part["PRODUCT_PHOTOS"], CadFramework.Rm.GetString("BOMGraphicView_ProductPhoto"));
                    addLink(ref row, (string)part["CATALOG_DRAWINGS"], CadFramework.Rm.GetString("BOMGraphicView_CatalogDrawing"));
                    addLink(ref row, (string)part["ROHS_INFO"], CadFramework.Rm.GetString("BOMGraphicView_RoHSInfo"));
                    addLink(ref row, (string)part["CHANGE_NOTIFICATION"], CadFramework.Rm.GetString("BOMGraphicView_ChangeNotification"));

					// The first part of a name fixes the row's catalog number, description and
					// links; later parts only add a designator and one to the count.
					bom.Add(part.Name, row);
				}
			}

			XElement root = new XElement("document");

			XElement pageNodeParts = new XElement("parts");

			// Start the OrderBOM URL, we'll add to it later.
            string urlOrderBOM = BrandUtils.APIDomain + "/orderparts?" + BrandUtils.PartCatalogAPIParameter();

			int i = 1;
			// Rows are numbered from 1 in dictionary order, giving part1/qty1, part2/qty2 and so
			// on in the whole-BOM URL.
			foreach(KeyValuePair<string, BOMRow> kvp in bom)
			{
				XElement part = new XElement("part");
				part.Add(new XElement("MfgPartNumber", kvp.Key));
				part.Add(new XElement("CatalogPartNumber", kvp.Value.CatalogPartNumber));
				string refDes = "";
				int subInc = 0;
				foreach(string desig in kvp.Value.ReferenceDesignator)
				{
					if(subInc==0)
						refDes += desig;
					else
						refDes += "," + desig;

					subInc++;
				}
				part.Add(new XElement("ReferenceDesignator", refDes));
				part.Add(new XElement("Quantity", kvp.Value.Quantity.ToString()));
				part.Add(new XElement("Description", kvp.Value.Description));

				string links = "";
				// Links are written as label==url, joined by semicolons.
				foreach(BOMLink link in kvp.Value.Links)
				{
					if(links.Length > 0)
						links += ";";

					links += link.Label + "==" + link.Url;
				}
				part.Add(new XElement("Links", links));
				part.Add(new XElement("OrderPart",
                    "OrderPart==" + BrandUtils.APIDomain + "/orderparts?" + BrandUtils.PartCatalogAPIParameter() + "&part1=" +
                                 System.Web.HttpUtility.UrlEncode(kvp.Value.CatalogPartNumber) + "&qty1=" + kvp.Value.Quantity));

				// Add to the OrderBOM URL
				urlOrderBOM += "&part" + i + "=" + System.Web.HttpUtility.UrlEncode(kvp.Value.CatalogPartNumber) +
					"&qty" + i + "=" + kvp.Value.Quantity;

				pageNodeParts.Add(part);
				i++;
			}

			root.Add(pageNodeParts);

			// Add the order BOM URL
			root.Add(new XElement("OrderBOM",
				"OrderBOM==" + urlOrderBOM));

			return root.ToString();
		}

		/// <summary>
		/// Spools the board and returns one SVG job holding a page per non-empty layer, each drawn
		/// in the layer's colour. Throws when the design has no board, after restoring the
		/// controller.
		/// </summary>
		public string GeneratePCBSVG(DbDesign design, CadController pcbController)
		{
			// Need to make sure the thing we're spooling is the on in the current controller.
			CadController oldController = null;
			// When another controller is current, the schematic is synced to the board first and
			// the given controller is made current; the old one is put back before the return and
			// before the null-board throw.
			if(CadFramework.CurrentController != pcbController)
			{
				SchToPcb syncItems = new SchToPcb();
				syncItems.Sync((DbDesign)CadFramework.CurrentDesign.Design);

				oldController = CadFramework.CurrentController;

				CadFramework.CurrentController = pcbController;
			}

			_design = design;

			// Bail if there's no PCB
			if(_design.PcbBoard == null)
			{
				if(oldController != null)
				{
					CadFramework.CurrentController = oldController;
				}

				throw new Exception("Cannot spool null board.");
			}

			_design.PcbBoard.RefreshCopperPours();

			// Layer count less top and bottom: 6 gives 4 inner layers, and an unset count gives 0.
			_innerLayerCount = (int)(_design.PcbBoard[SysPropId.PcbLayerCount] ?? 0);

			if(_innerLayerCount >= 2)
			{
				_innerLayerCount -= 2;
			}

			// Every layer slot is replaced, so features from an earlier output never carry over.
			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				_layerData[i] = new LayerFeatures();
			}

			foreach(DbBase obj in _design.PcbBoard.ChildList)
			{
				SpoolObject(obj);
			}

			CalcBounds();

			XElement root = new XElement("pcb");

			XElement img = null;

			SVGOut svg = new SVGOut();
			
			img = new XElement("document");
			img.Add(new XAttribute("format", "svg"));
			img.Add(new XAttribute("filename", "ProjectImage.svg"));
			svg.BeginJob(img, "ProjectImage.svg", new Geom.Rct(_bounds));

			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				// Layers holding only cutouts or spokes produce no page.
				if( _layerData[i].Image.Count() != 0 ||
					_layerData[i].Fills.Count() != 0)
				{
					switch(i)
					{
						case 0:// no layer
						case 39: // outline_cu
						case 40: // designator
						{
						}
						break;

						default:
						{
							string descriptiveName = "";
							// Total copper is the inner count plus top and bottom, used for
							// bottom-side names.
							string filename = GetImageName((Layer)(byte)i, 2 + _innerLayerCount, out descriptiveName);

							string layerName = ((Layer)(byte)i).ToString();

							if(i == (int)Layer.AllLayers) // board outline
							{
								layerName = "Board outline";
							}

							svg.BeginDocument(img, filename, "Layer " + layerName, new Geom.Rct(_bounds), this);

							// The layer colour is set before the passes and cleared after, so it
							// never carries into the next layer.
							svg.SetCurrentColor((CadColor?)_design.PcbBoard[SysPropId.PcbLayerColor, i]);

							svg.FillPass(_layerData[i].Fills);
							svg.CutoutPass(_layerData[i].Cutouts);
							svg.ImagePass(_layerData[i].Image);
							svg.SpokePass(_layerData[i].Spokes);

							svg.SetCurrentColor(default(CadColor?));

							svg.EndDocument();
						}
						break;
					}
				}
			}

			svg.EndJob();

		    root.Add(img);

			// The job's text is parsed back into XML so it can sit under the root beside the
			// document element.
			XElement g = XElement.Parse(svg.ToString());

		    root.Add(g);

			// Reset the controller.
			if(oldController != null)
			{
				CadFramework.CurrentController = oldController;
			}

			return "<?xml version=\"1.0\" standalone=\"no\"?>\n" +
				"<!DOCTYPE svg PUBLIC \"-//W3C//DTD SVG 1.1//EN\" \"http://www.w3.org/Graphics/SVG/1.1/DTD/svg11.dtd\">\n" +
				root;
		}

		/// <summary>
		/// Spools the board and returns a gerber element holding the plated and non-plated drill
		/// files and one Gerber document per non-empty layer, each tagged with its file and layer
		/// name. Controller and null-board handling match the SVG output.
		/// </summary>
		public string GenerateGerber(DbDesign design, CadController pcbController)
		{
			// Need to make sure the thing we're spooling is the on in the current controller.
			CadController oldController = null;
			if(CadFramework.CurrentController != pcbController)
			{
				SchToPcb syncItems = new SchToPcb();
				syncItems.Sync((DbDesign)CadFramework.CurrentDesign.Design);

				oldController = CadFramework.CurrentController;

				CadFramework.CurrentController = pcbController;
			}

			_design = design;

			// Bail if there's no PCB
			if(_design.PcbBoard == null)
			{
				if(oldController != null)
				{
					CadFramework.CurrentController = oldController;
				}

				throw new Exception("Cannot spool null board.");
			}

			_design.PcbBoard.RefreshCopperPours();

			_innerLayerCount = (int)(_design.PcbBoard[SysPropId.PcbLayerCount] ?? 0);

			if(_innerLayerCount >= 2)
			{
				_innerLayerCount -= 2;
			}

			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				_layerData[i] = new LayerFeatures();
			}

			foreach(DbBase obj in _design.PcbBoard.ChildList)
			{
				SpoolObject(obj);
			}

			CalcBounds();

			XElement root = new XElement("gerber");
			XElement platedDrillDoc = null, nonPlatedDrillDoc = null;

			Excellon ex = new Excellon();
			platedDrillDoc = new XElement("document");
			platedDrillDoc.Add(new XAttribute("format", "excellon"));
			platedDrillDoc.Add(new XAttribute("filename", "drill"));
			nonPlatedDrillDoc = new XElement("document");
			nonPlatedDrillDoc.Add(new XAttribute("format", "excellon"));
			nonPlatedDrillDoc.Add(new XAttribute("filename", "drillnpt"));

			ex.CreateDrillFile(platedDrillDoc, "drill", _design.PcbBoard, false);
			// A second Excellon instance is needed because each one keeps the holes it has
			// collected.
			new Excellon().CreateDrillFile(nonPlatedDrillDoc, "drillnpt", _design.PcbBoard, true);

			root.Add(platedDrillDoc);
			root.Add(nonPlatedDrillDoc);

			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				if( _layerData[i].Image.Count() != 0 ||
					_layerData[i].Fills.Count() != 0)
				{
					switch(i)
					{
						case 0:// no layer
						case 39: // outline_cu
						case 40: // designator
						case 33: // drillunplated
						case 34: // drillnonplated;
						{
						}
						break;

						default:
						{
							string descriptiveName = "";
							string filename = GetImageName((Layer)(byte)i, 2 + _innerLayerCount, out descriptiveName);

							string layerName = ((Layer)(byte)i).ToString();

							if(i == (int)Layer.AllLayers) // board outline
							{
								layerName = "Board outline";
							}

							// Each layer gets its own GerberOut and its own document element.
							GerberOut go = new GerberOut();
							XElement imgVal = new XElement("document");
							imgVal.Add(new XAttribute("format", "gerber"));
							imgVal.Add(new XAttribute("filename", filename));
							imgVal.Add(new XAttribute("layename", layerName));
							go.BeginDocument(imgVal, filename, "Layer " + layerName, new Geom.Rct(_bounds), this);

							go.FillPass(_layerData[i].Fills);
							go.CutoutPass(_layerData[i].Cutouts);
							go.ImagePass(_layerData[i].Image);
							go.SpokePass(_layerData[i].Spokes);

							go.EndDocument();

							root.Add(imgVal);
						}
						break;
					}
				}
			}

			// Reset the controller.
			if(oldController != null)
			{
				CadFramework.CurrentController = oldController;
			}

			return root.ToString();
		}

		// Write a document to a file in the given directory
		private void WriteDocument(string dir, string filename, string data)
		{
			// FileMode.Create overwrites an existing file; disposing the StreamWriter also closes
			// the FileStream.
			FileStream fs = new FileStream(dir + "\\" + filename, FileMode.Create);

			using(StreamWriter sw = new StreamWriter(fs))
			{
				sw.Write(data);
			}
		}

		// folderOffset is the length of the root folder path we are comressing
		// we don't want to keep that part in the hierarchy of the compressed file.
		private void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
		{
			// Adds each file under path to the zip, then recurses into subfolders. Entry names
			// drop the first folderOffset characters so they are relative to the zipped root, and
			// each keeps the file's size and last write time.
			string[] files = System.IO.Directory.GetFiles(path);

			foreach(string filename in files)
			{
				FileInfo fi = new FileInfo(filename);

				string entryName = filename.Substring(folderOffset);

				entryName = ZipEntry.CleanName(entryName);
				ZipEntry newEntry = new ZipEntry(entryName);

				newEntry.DateTime = fi.LastWriteTime;
				newEntry.Size = fi.Length;

				zipStream.PutNextEntry(newEntry);

				// Zip the file in buffered chunks
				// the "using" will close the stream even if an exception occurs
				byte[] buffer = new byte[4096];
				using(FileStream streamReader = File.OpenRead(filename))
				{
					StreamUtils.Copy(streamReader, zipStream, buffer);
				}

				zipStream.CloseEntry();
			}

			// Recurse into subfolders
			string[] folders = System.IO.Directory.GetDirectories(path);
			foreach(string folder in folders)
			{
				CompressFolder(folder, zipStream, folderOffset);
			}
		}

		/// <summary>
		/// Writes each layer's Gerber, both drill files, a README and a copy of the design file
		/// into a temporary folder, zips it to a file named after the design in the output folder
		/// and returns that path. Returns null after showing a message when the design has no name
		/// or the folder cannot be prepared.
		/// </summary>
		public string GenerateManufacturingZipFile(DbDesign design, CadController pcbController)
		{
			// Need to make sure the thing we're spooling is the on in the current controller.
			CadController oldController = null;
			if(CadFramework.CurrentController != pcbController)
			{
				SchToPcb syncItems = new SchToPcb();
				syncItems.Sync((DbDesign)CadFramework.CurrentDesign.Design);

				oldController = CadFramework.CurrentController;

				CadFramework.CurrentController = pcbController;
			}

			_design = design;

			// Bail if there's no PCB
			if(_design.PcbBoard == null)
			{
				if(oldController != null)
				{
					CadFramework.CurrentController = oldController;
				}

				throw new Exception("Cannot spool null board.");
			}

			_design.PcbBoard.RefreshCopperPours();

			_innerLayerCount = (int)(_design.PcbBoard[SysPropId.PcbLayerCount] ?? 0);

			if(_innerLayerCount >= 2)
			{
				_innerLayerCount -= 2;
			}

			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				_layerData[i] = new LayerFeatures();
			}

			foreach(DbBase obj in _design.PcbBoard.ChildList)
			{
				SpoolObject(obj);
			}

			CalcBounds();

			string name = _design[SysPropId.DesignName] as string;
			// Only the design name without directory or extension is used for the folder and zip
			// names.
			name = Path.GetFileNameWithoutExtension(name);

			if(string.IsNullOrEmpty(name))
			{
				MessageBox.Show("No project name.");

				if(oldController != null)
				{
					CadFramework.CurrentController = oldController;
				}


				return null;
			}

			string tmpDirPath = "";
			string dirPath = "";

			try
			{
				dirPath = BrandUtils.GetUserDirectory();

				dirPath = dirPath + "\\" + name;

				// Any earlier output folder for this name is deleted with its contents first.
				if(Directory.Exists(dirPath))
				{
					Directory.Delete(dirPath, true);
				}

				Directory.CreateDirectory(dirPath);

				// Create a tmp directory
				tmpDirPath = dirPath + "\\tmp";
				Directory.CreateDirectory(tmpDirPath);
			}
			catch
			{
				// If the failure came before tmp was named, the message names the output folder
				// instead.
				if(tmpDirPath.Length == 0)
				{
					tmpDirPath = dirPath;
				}
				MessageBox.Show("Error accessing folder '" + tmpDirPath + "'. Please make sure another process is not using the folder.");

				// Reset the controller.
				if(oldController != null)
				{
					CadFramework.CurrentController = oldController;
				}


				return null;
			}

			string readMe = "";

			for(int i = 0; i < (int)Layer.LastLayer; i++)
			{
				if( _layerData[i].Image.Count() != 0 ||
					_layerData[i].Fills.Count() != 0)
				{
					switch(i)
					{
						case 0:// no layer
						case 39: // outline_cu
						case 40: // designator
						case 33: // drillunplated
						case 34: // drillnonplated;
						{
						}
						break;

						default:
						{
							string descriptiveName = "";
							string filename = GetImageName((Layer)(byte)i, 2 + _innerLayerCount, out descriptiveName);

							string layerName = ((Layer)(byte)i).ToString();

							// Each README line pads the file name to 12 characters, left-aligned:
							// l1m, then spaces, then = Top layer.
							string thisLine = string.Format("{0,-12} = {1}\n",
								filename, descriptiveName);

							readMe += thisLine;

							if(i == (int)Layer.AllLayers) // board outline
							{
								layerName = "Board outline";
							}

							GerberOut go = new GerberOut();
							XElement imgVal = new XElement("data");
							go.BeginDocument(imgVal, filename, "Layer " + layerName, new Geom.Rct(_bounds), this);

							go.FillPass(_layerData[i].Fills);
							go.CutoutPass(_layerData[i].Cutouts);
							go.ImagePass(_layerData[i].Image);
							go.SpokePass(_layerData[i].Spokes);

							go.EndDocument();

							// The element's text value is what goes to the file.
							WriteDocument(tmpDirPath, filename, imgVal.Value);


						}
						break;
					}
				}
			}

			// compute drills
			string fn = "drill";
			XElement data = new XElement("data");
			{
				Excellon ex = new Excellon();
				ex.CreateDrillFile(data, fn, _design.PcbBoard, false);
				readMe += string.Format("{0,-12} = {1}\n", fn, "Plated holes Excellon file");
				WriteDocument(tmpDirPath, fn, data.Value);
			}
			fn = "drillnpt";
			data = new XElement("data");
			{
				Excellon ex = new Excellon();
				ex.CreateDrillFile(data, fn, _design.PcbBoard, true);
				readMe += string.Format("{0,-12} = {1}\n", fn, "Non-Plated holes Excellon file");
				WriteDocument(tmpDirPath, fn, data.Value);
			}

			WriteDocument(tmpDirPath, "README.txt", readMe);

			// The design file on disk is bundled with the outputs; a design never saved has none.
			if(design[SysPropId.DesignFilename] != null)
				File.Copy(design[SysPropId.DesignFilename].ToString(),
					Path.Combine(tmpDirPath, Path.GetFileName(design[SysPropId.DesignFilename].ToString())), true);

			// The zip sits in the output folder, outside tmp, so it is not swept into itself.
			string outputFile = dirPath + "\\" + name + ".zip";

			if(File.Exists(outputFile))
			{
				File.Delete(outputFile);
			}

			FileStream fsOut = File.Create(outputFile);
			ZipOutputStream zipStream = new ZipOutputStream(fsOut);
			zipStream.SetLevel(5); 
			ZipStrings.CodePage = CodePage;

			// The offset skips tmp and its separator: for D:\x\tmp (8 characters) it is 9, so
			// D:\x\tmp\l1m is stored as l1m.
			int folderOffset = tmpDirPath.Length + (tmpDirPath.EndsWith("\\") ? 0 : 1);

			CompressFolder(tmpDirPath, zipStream, folderOffset);

			// Set before Close so that closing the zip also closes the file stream.
			zipStream.IsStreamOwner = true;
			zipStream.Close();

			try
			{
				if(Directory.Exists(tmpDirPath))
				{
					Directory.Delete(tmpDirPath, true);
				}
			}
			catch(Exception )
			{
				// it didn't really matter....
			}



			// Reset the controller.
			if(oldController != null)
			{
				CadFramework.CurrentController = oldController;
			}
			return outputFile;
		}

	}
}
