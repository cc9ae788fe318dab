/*
 * Builds an SVG page as text from CAD features: BeginJob opens the root element and a viewport
 * group, BeginDocument opens a flipped content group, the pass methods append one element per
 * feature, and EndDocument then EndJob close the groups in reverse order. All output accumulates
 * in one shared buffer that ToString returns. BeginJob must run first, because it creates that
 * buffer. Layer shapes use the colour set by SetCurrentColor, while cutouts use a fixed white. A
 * small extension class converts units and mirrors coordinates about an origin.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using Framework;
using Geom;
using CadCore;

namespace SLLocalSpooler
{
	internal class SVGOut : Emitter
	{
		/// <summary>
		/// Holds the markup for the whole job; it is created in BeginJob and only appended to
		/// afterwards.
		/// </summary>
		private StringBuilder _sb;
		/// <summary>
		/// Layer colour for fill, image and spoke elements; when null, those elements get no fill
		/// or stroke attributes.
		/// </summary>
		private Nullable<CadColor> _layerColor;

		// make a separate white for booleans
		private CadColor whiteColor = new CadColor(255, 255, 255, 255);

		public override string ToString()
		{
			return _sb.ToString();
		}

		/**********************************
		 *	document start and end functions
		 *********************************/
	
		private int ToMils(int val)
		{
			// Math.Round defaults to banker's rounding, so 2.5 mils becomes 2 and 3.5 becomes 4.
			return (int)Math.Round(Geom.Geom.UnitToMil(val));
		}
		private string ToMilsStr(int val)
		{
			return ((int)Math.Round(Geom.Geom.UnitToMil(val))).ToString();
		}
		/// <summary>
		/// The viewBox is the job bounds converted to mils, so a bounds 8500 mils wide maps onto
		/// the 8.5 inch page width.
		/// </summary>
		public override void BeginJob(XElement el, string jobName, Rct bounds)
		{
			// setup the header
			string fName = Path.GetTempFileName();
			// The header text is written to this temporary file and also kept in the buffer, where
			// the later methods keep appending.
			FileStream fs = new FileStream(fName, FileMode.Create, FileAccess.Write, FileShare.None);
			
			_sb = new StringBuilder();
			_sb.WriteLine("<svg class=\"thesvg\" width=\"8.5in\" height=\"11in\" viewBox=\""
				+ ToMilsStr(bounds.Left) + " " + ToMilsStr(bounds.Bottom) + " "
				+ ToMilsStr(bounds.Width) + " " + ToMilsStr(bounds.Height) + "\"" +
				" xmlns=\"http://www.w3.org/2000/svg\" version=\"1.1\">");

			_sb.WriteLine("  <title>" + jobName + "</title>");
			// Every document group is nested inside this viewport group, which EndJob closes.
			_sb.WriteLine("  <g class=\"svgscale\" id=\"viewport\">");
			using (StreamWriter sw = new StreamWriter(fs))
			{
				sw.Write(_sb.ToString());
			}
		}
		/// <summary>
		/// Opens a group that EndDocument must close; the transform maps a y of 0 to the top of the
		/// box, flipping CAD's upward y axis to SVG's downward one.
		/// </summary>
		public override void BeginDocument(XElement el, string fileName, string docTitle, Rct bounds, Spooler spooler)
		{
			// replace spaces and tabs with underscore
			docTitle = docTitle.Replace(' ', '_');
			// The title becomes the id attribute, and an id value can't contain whitespace.
			docTitle = docTitle.Replace('\t', '_');
			// With scale(1,-1) applied after translate(0,-H), a y becomes H - y; for a height of
			// 1000 mils, y = 200 lands at 800.
			_sb.WriteLine("    <g class=\"content\" id=\"" + docTitle + "\" data-label=\"" +
				docTitle + "\" transform=\"scale(1,-1) translate(0," + ToMilsStr(-bounds.Height) + ")\">");
		}

		/**********************************
		 *	geometry functions
		 *********************************/
		public override void FillPass(List<Feature> featureList)
		{
			foreach (Feature feature in featureList)
			{
				// Fill features must all be polygons; any other shape stops the pass with an
				// exception.
				if (!(feature.Shape is Poly)) throw new Exception("Feature is not a Poly");
				Poly poly = feature.Shape as Poly;
				StringBuilder pointStr = new StringBuilder();
				for (int i = 0; i < poly.Count; ++i)
				{
					pointStr.Append(ToMilsStr(poly[i].Pnt.X));
					pointStr.Append(",");
					pointStr.Append(ToMilsStr(poly[i].Pnt.Y));
					pointStr.Append(" ");
				}
				// The points attribute takes space-separated "x,y" pairs in mils; a trailing space
				// is harmless.
				Write(_sb, "polygon", _layerColor,
					    "points", pointStr);
			}
		}
		/// <summary>
		/// Cutouts are painted in white over the earlier layer shapes, removing them visually
		/// instead of by geometry.
		/// </summary>
		public override void CutoutPass(List<Feature> featureList)
		{
			foreach (Feature feature in featureList)
			{
				if (feature.Shape is Circle)
				{
					Circle circle = feature.Shape as Circle;
					Write(_sb, "circle", whiteColor,
						"cx", ToMilsStr(circle.Center.X),
						"cy", ToMilsStr(circle.Center.Y),
						"r", ToMilsStr(circle.Radius));
				}
				else if (feature.Shape is Rct)
				{
					Rct rct = feature.Shape as Rct;
					Write(_sb, "rect", whiteColor,
						"x", ToMilsStr(rct.Left),
						"y", ToMilsStr(rct.Bottom),
						"width", ToMilsStr(rct.Width),
						"height", ToMilsStr(rct.Height));
				}
				else if (feature.Shape is ThickSeg)
				{
					ThickSeg seg = feature.Shape as ThickSeg;
					Write(_sb, "line", whiteColor,
						"x1", ToMilsStr(seg.Seg.P1.X),
						"y1", ToMilsStr(seg.Seg.P1.Y),
						"x2", ToMilsStr(seg.Seg.P2.X),
						"y2", ToMilsStr(seg.Seg.P2.Y),
						"stroke-width", ToMilsStr(seg.Radius * 2));
				}
				else if (feature.Shape is Poly)
				{
					StringBuilder pointStr = new StringBuilder();
					Poly poly = feature.Shape as Poly;
					for (int i = 0; i < poly.Count; ++i)
					{
						pointStr.Append(ToMilsStr(poly[i].Pnt.X));
						pointStr.Append(",");
						pointStr.Append(ToMilsStr(poly[i].Pnt.Y));
						pointStr.Append(" ");
					}
					Write(_sb, "polygon", whiteColor,
						"points", pointStr);
				}
				else
				{
					// Only circles, rectangles, thick segments and polygons are handled; anything
					// else aborts the pass.
					throw new Exception("Unknown feature shape.");
				}
			}
		}
		/// <summary>
		/// Same shape dispatch as the cutout pass, but drawn in the layer colour.
		/// </summary>
		public override void ImagePass(List<Feature> featureList)
		{
			foreach (Feature feature in featureList)
			{
				if (feature.Shape is Circle)
				{
					Circle circle = feature.Shape as Circle;
					Write(_sb, "circle", _layerColor,
						"cx", ToMilsStr(circle.Center.X),
						"cy", ToMilsStr(circle.Center.Y),
						"r", ToMilsStr(circle.Radius));
				}
				else if (feature.Shape is Rct)
				{
					Rct rct = feature.Shape as Rct;
					Write(_sb, "rect", _layerColor,
						"x", ToMilsStr(rct.Left),
						"y", ToMilsStr(rct.Bottom),
						"width", ToMilsStr(rct.Width),
						"height", ToMilsStr(rct.Height));
				}
				else if (feature.Shape is ThickSeg)
				{
					ThickSeg seg = feature.Shape as ThickSeg;
					Write(_sb, "line", _layerColor,
						"x1", ToMilsStr(seg.Seg.P1.X),
						"y1", ToMilsStr(seg.Seg.P1.Y),
						"x2", ToMilsStr(seg.Seg.P2.X),
						"y2", ToMilsStr(seg.Seg.P2.Y),
						"stroke-width", ToMilsStr(seg.Radius * 2));
				}
				else if (feature.Shape is Poly)
				{
					Poly poly = feature.Shape as Poly;
					StringBuilder pointStr = new StringBuilder();
					for (int i = 0; i < poly.Count; ++i)
					{
						pointStr.Append(ToMilsStr(poly[i].Pnt.X));
						pointStr.Append(",");
						pointStr.Append(ToMilsStr(poly[i].Pnt.Y));
						pointStr.Append(" ");
					}
					Write(_sb, "polygon", _layerColor,
						"points", pointStr);
				}
				else
				{
					throw new Exception("Unknown feature shape.");
				}
			}
		}
		/// <summary>
		/// Spokes must be thick segments; any other shape throws.
		/// </summary>
		public override void SpokePass(List<Feature> featureList)
		{
			foreach (Feature feature in featureList)
			{
				if (feature.Shape is ThickSeg)
				{
					ThickSeg seg = feature.Shape as ThickSeg;
					// Spokes are drawn in the current layer colour, like other lines.
					Write(_sb, "line", _layerColor,
						"x1", ToMilsStr(seg.Seg.P1.X),
						"y1", ToMilsStr(seg.Seg.P1.Y),
						"x2", ToMilsStr(seg.Seg.P2.X),
						"y2", ToMilsStr(seg.Seg.P2.Y),
						"stroke-width", ToMilsStr(seg.Radius * 2));
				}
				else
				{
					throw new Exception("Unknown spoke shape.");
				}
			}
		}
		public override void EndDocument()
		{
			_sb.WriteLine("    </g>");
		}
		public override void EndJob()
		{
			_sb.WriteLine("  </g>");
			_sb.WriteLine("</svg>");
		}
		/// <summary>
		/// A pure white layer colour is swapped for one built from its alpha and three zeros, so
		/// layer geometry doesn't share the white used for cutouts; null stays null.
		/// </summary>
		public void SetCurrentColor(Nullable<CadColor> color)
		{
			_layerColor = color;
			if (_layerColor.HasValue)
			{
				if (_layerColor.Value.R == 255 && _layerColor.Value.G == 255 && _layerColor.Value.B == 255)
					_layerColor = new Nullable<CadColor>(new CadColor(_layerColor.Value.A, 0, 0, 0));
			}
		}

		/// <summary>
		/// Arguments alternate name and value; with an odd count the final name is dropped, since
		/// the loop stops before Length - 1.
		/// </summary>
		private void Write(StringBuilder sw, string tag, params object[] args)
		{
			_sb.Append("      <").Append(tag);
			for (int i = 0; i < args.Length - 1; i += 2)
				_sb.Append(" ").Append(args[i]).Append("=\"").Append(args[i + 1]).Append("\"");
			_sb.Append(" />").AppendLine();
		}
		/// <summary>
		/// When a colour is given it sets both fill and stroke, so polygons are filled and lines
		/// take the same colour; values print in R, G, B, A order.
		/// </summary>
		private void Write(StringBuilder sw, string tag, Nullable<CadColor> color, params object[] args)
		{
			_sb.Append("      <").Append(tag);
			if (color.HasValue)
			{
				string col = String.Format("rgba({0},{1},{2},{3})", color.Value.R, color.Value.G, color.Value.B, color.Value.A);
				_sb.Append(" fill=\"").Append(col).Append("\" stroke=\"").Append(col).Append("\"");
			}

			for (int i = 0; i < args.Length - 1; i += 2)
				_sb.Append(" ").Append(args[i]).Append("=\"").Append(args[i + 1]).Append("\"");
			_sb.Append(" />").AppendLine();
		}
	}
	public static class Extensions
	{
		#region Units

		public static double ToMils(this int val)
		{
			return Geom.Geom.UnitToMil(val);
		}

		public static double ToInch(this int val)
		{
			return Geom.Geom.UnitToInch(val);
		}

		#endregion

		public static double ToOriginX(this double x, Pnt origin)
		{
			return origin.X + x;
		}
		public static double ToOriginY(this double y, Pnt origin)
		{
			// Y is subtracted, mirroring about the origin: with origin y = 500, an input of 20
			// gives 480.
			return origin.Y - y;
		}
		public static int ToOriginX(this int x, Pnt origin)
		{
			return origin.X + x;
		}
		public static int ToOriginY(this int y, Pnt origin)
		{
			return origin.Y - y;
		}
	}
}
