/*
 * Helpers for the Layer enum that test whether a layer is copper by its ordinal range, turn stored
 * layer names back into enum values, and swap top and bottom layers. Pad serialization writes
 * layers with Layer.ToString and reads them with ParseLayerName, so the string cases there must
 * keep matching the enum member names.
 */
namespace Framework.CadObject
{
	public static class LayerFuncs
	{

		/// <summary>
		/// Is the current layer a copper-layer type.
		/// </summary>
		/// <param name="layer">Layer to inspect.</param>
		/// <returns>True if it is a copper layer.</returns>
		public static bool IsCopperLayer(Layer layer)
		{
			// AllLayers counts as copper, which is what a drilled pad's Layer getter reports.
			if(layer==Layer.AllLayers) return true;
			// This relies on the copper layers being contiguous in the enum, running from Top
			// through In1..In28 to Bot. A copper layer placed outside that range would not be
			// detected.
			if((byte)layer >=(byte)Layer.Top && (byte)layer <=(byte)Layer.Bot) return true;
			return false;
		}
		
		public static Layer ParseLayerName(string layerName)
		{
			// Matching is exact and case-sensitive, and "Board" is an extra alias for AllLayers.
			// An unknown name, or a null from a missing XML attribute, reaches default and throws
			// DbGeneralException.
			switch(layerName)
			{
				case "AllLayers":
				case "Board":
					return Layer.AllLayers;
				case "Rats":
					return Layer.Rats;
				case "Top":
					return Layer.Top;
				case "In1":
					return Layer.In1;
				case "In2":
					return Layer.In2;
				case "In3":
					return Layer.In3;
				case "In4":
					return Layer.In4;
				case "In5":
					return Layer.In5;
				case "In6":
					return Layer.In6;
				case "In7":
					return Layer.In7;
				case "In8":
					return Layer.In8;
				case "In9":
					return Layer.In9;
				case "In10":
					return Layer.In10;
				case "In11":
					return Layer.In11;
				case "In12":
					return Layer.In12;
				case "In13":
					return Layer.In13;
				case "In14":
					return Layer.In14;
				case "In15":
					return Layer.In15;
				case "In16":
					return Layer.In16;
				case "In17":
					return Layer.In17;
				case "In18":
					return Layer.In18;
				case "In19":
					return Layer.In19;
				case "In20":
					return Layer.In20;
				case "In21":
					return Layer.In21;
				case "In22":
					return Layer.In22;
				case "In23":
					return Layer.In23;
				case "In24":
					return Layer.In24;
				case "In25":
					return Layer.In25;
				case "In26":
					return Layer.In26;
				case "In27":
					return Layer.In27;
				case "In28":
					return Layer.In28;
				case "Bot":
					return Layer.Bot;
				case "SmTop":
					return Layer.SmTop;
				case "SmBot":
					return Layer.SmBot;
				case "SsTop":
					return Layer.SsTop;
				case "SsBot":
					return Layer.SsBot;
				case "SpTop":
					return Layer.SpTop;
				case "SpBot":
					return Layer.SpBot;
				case "AsTop":
					return Layer.AsTop;
				case "AsBot":
					return Layer.AsBot;
				case "Fab1":
					return Layer.Fab1;
				case "Fab2":
					return Layer.Fab2;
				case "FpSurface":
					return Layer.FpSurface;
				case "FpInner":
					return Layer.FpInner;
				case "FpPlane":
					return Layer.FpPlane;
				case "FpMask":
					return Layer.FpMask;
				case "FpSilk":
					return Layer.FpSilk;
				case "FpPaste":
					return Layer.FpPaste;
				case "FpAssy":
					return Layer.FpAssy;
				case "FpFab":
					return Layer.FpFab;
				case "FpCourt":
					return Layer.FpCourt;
				case "FpHeight":
					return Layer.FpHeight;
				default:
					throw new DbGeneralException("Bad layer name.");
			}
		}

		/// <summary>
		/// Mirrored pairs map to each other, so Top becomes Bot and SsBot becomes SsTop. Every
		/// other layer comes back unchanged: In3 stays In3, and AllLayers and the Fp layers stay as
		/// they are.
		/// </summary>
		public static Layer GetOppositeLayer(this Layer layer)
		{
			switch(layer)
			{
				case Layer.Top:
					return Layer.Bot;
				case Layer.Bot:
					return Layer.Top;
				case Layer.SsTop:
					return Layer.SsBot;
				case Layer.SsBot:
					return Layer.SsTop;
				case Layer.AsTop:
					return Layer.AsBot;
				case Layer.AsBot:
					return Layer.AsTop;
				case Layer.SmTop:
					return Layer.SmBot;
				case Layer.SmBot:
					return Layer.SmTop;
				case Layer.SpTop:
					return Layer.SpBot;
				case Layer.SpBot:
					return Layer.SpTop;
				default:
					return layer;
			}
		}

	}
}
