/*
 * Value sets for schematic pins, text, ports, sheet sizes and line styles; each enum uses default
 * zero-based numbering, so the declaration order fixes every member's value.
 */
namespace Framework.CadObject.Sch
{
	public enum PinType { Passive, Input, Output, IO, Tristate, NC, Ground, Power }
	public enum TextFont
	{ Default, Arial, Arial_Black, Arial_Unicode_MS, Calibri, Cambria, Cambria_Math,
		Comic_Sans_MS, Candara, Consolas, Constantia, Corbel, Courier_New, Georgia,
		Lucida_Sans_Unicode, Segoe_UI, Symbol, Tahoma, Times_New_Roman, Trebuchet_MS,
		Verdana, Wingdings, Wingdings_2, Wingdings_3
	}
	public enum PinOri { Right, Top, Left,  Bottom}
	public enum PinShape { Normal,Inverted,Clock,InvertedClock }

	/// <summary>
	/// Members take 0 to 12 in order, and the numbers combine as parts: Right 1, Upper 2, Left 4,
	/// Lower 8, centre 0. For example, UpperLeft 6 = 2 + 4 and LowerRight 9 = 8 + 1; the NotUsed
	/// slots fill sums such as 5 (left plus right).
	/// </summary>
	public enum TextJust
	{
		CenterCenter,	CenterRight,
		UpperCenter,	UpperRight,
		CenterLeft,		NotUsed,
		UpperLeft,		NotUsed2,
		LowerCenter,	LowerRight,
		NotUsed3,		NotUsed4,
		LowerLeft,
		/// <summary>No justification chosen (13); never stored on a text.</summary>
		Undef
	}

	public enum PortType
	{
		Label, OffPageIn, OffPageOut, OffPageBiDi, Pwr, AGnd, DGnd, EarthGnd
	}

	public enum DocFormatCode
	{
		Custom,
		A, B, C, D, E,
		ARCH_A, ARCH_B, ARCH_C, ARCH_D, ARCH_E, ARCH_E1, ARCH_E2, ARCH_E3,
		A0, A1, A2, A3, A4, A5,
		B0, B1, B2, B3, B4, B5,
		C0, C1, C2, C3, C4, C5,
		JIS_B0, JIS_B1, JIS_B2, JIS_B3, JIS_B4, JIS_B5,
		Letter, Legal, Tabloid,
		/// <summary>
		/// Takes the value 41, the number of codes declared before it.
		/// </summary>
		LastDocFormatCode
	}

	public enum SchLineStyle
	{
		Solid, Dot, Dash, DotDash
	}
}
