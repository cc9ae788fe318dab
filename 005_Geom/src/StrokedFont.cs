/*
 * Turns ASCII text into straight line segments drawn in a simple stroked font, and measures the
 * area that text covers. A static constructor fills a 128-slot table, indexed by character code,
 * with glyphs for the printable codes 32 through 126. Each glyph is a set of point pairs laid out
 * on one shared design grid, and the table is only read afterwards by this class. GetTextSegs lays
 * the glyphs side by side, advancing by each glyph's CharWidth, then rotates, mirrors and moves
 * every segment. GetExtent either merges per-glyph cell rectangles (no rotation) or bounds those
 * transformed segments, and GetStringWidth reads the width of an unrotated extent.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace Geom {
	/// <summary>
	/// Static holder for the glyph table and the text layout methods. All state lives in the one
	/// static array, so every caller shares the same glyph objects.
	/// </summary>
	public static class StrokedFont {
		#region Constructor

		/// <summary>
		/// Runs once, before the first use of any member of the class. It builds every glyph in
		/// place. Coordinates share one grid: most glyphs start at x = 2000000, sit on y = 2000000,
		/// and reach up to y = 10000000 for full height or y = 6500000 for short lowercase.
		/// Descenders dip below the bottom line, reaching y = 0 at their lowest.
		/// </summary>
		static StrokedFont() {
			// 128 slots so a char value below 128 can be used as the index directly. Slots 0 to 31
			// and 127 are never assigned and stay null, which the lookups in GetExtent and
			// GetTextSegs check for.
			_glyphs = new Glyph[128];

			// character(' ')
			Glyph glyph = new Glyph();
			// The space has no strokes, so it contributes only its advance. It is the only glyph
			// whose CharWidth is set here; every other glyph advances by whatever CharWidth its
			// own Glyph object reports.
			glyph.CharWidth = 2000000;
			_glyphs[32] = glyph;

			// character('!')
			glyph = new Glyph();
			// The first four strokes form a small closed diamond centred on (2250000, 2250000) as
			// the dot. The next three strokes form a narrow closed triangle that widens from a
			// point at y = 3000000 to a 500000-wide top at y = 10000000.
			glyph.AddSeg(new Pnt(2250000, 2000000), new Pnt(2500000, 2250000));
			glyph.AddSeg(new Pnt(2500000, 2250000), new Pnt(2250000, 2500000));
			glyph.AddSeg(new Pnt(2250000, 2500000), new Pnt(2000000, 2250000));
			glyph.AddSeg(new Pnt(2000000, 2250000), new Pnt(2250000, 2000000));
			glyph.AddSeg(new Pnt(2250000, 3000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2500000, 10000000));
			glyph.AddSeg(new Pnt(2500000, 10000000), new Pnt(2250000, 3000000));
			glyph.AddSeg(new Pnt(2250000, 3000000), new Pnt(2250000, 3000000));
			_glyphs[33] = glyph;

			// character('"')
			glyph = new Glyph();
			// Two narrow closed triangles, one at x = 2000000 and one at x = 3000000, each hanging
			// from the top line down to y = 8000000.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 8000000));
			glyph.AddSeg(new Pnt(2000000, 8000000), new Pnt(2250000, 10000000));
			glyph.AddSeg(new Pnt(2250000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(3000000, 8000000));
			glyph.AddSeg(new Pnt(3000000, 8000000), new Pnt(3250000, 10000000));
			glyph.AddSeg(new Pnt(3250000, 10000000), new Pnt(3000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(3000000, 10000000));
			_glyphs[34] = glyph;

			// character('#')
			glyph = new Glyph();
			// Four separate strokes: two slanted uprights leaning right, and two horizontals at y
			// = 4500000 and y = 7500000. The upper horizontal is shifted right by 250000 to follow
			// the lean.
			glyph.AddSeg(new Pnt(2750000, 2500000), new Pnt(3750000, 9500000));
			glyph.AddSeg(new Pnt(7000000, 9500000), new Pnt(6000000, 2500000));
			glyph.AddSeg(new Pnt(2000000, 4500000), new Pnt(7750000, 4500000));
			glyph.AddSeg(new Pnt(2250000, 7500000), new Pnt(8000000, 7500000));
			_glyphs[35] = glyph;

			// character('$')
			glyph = new Glyph();
			// A full-height vertical bar at x = 4000000 plus one continuous S-shaped path from
			// (6000000, 8000000) to (2000000, 4000000) that crosses it.
			glyph.AddSeg(new Pnt(4000000, 10000000), new Pnt(4000000, 2000000));
			glyph.AddSeg(new Pnt(6000000, 8000000), new Pnt(5000000, 9000000));
			glyph.AddSeg(new Pnt(5000000, 9000000), new Pnt(3000000, 9000000));
			glyph.AddSeg(new Pnt(3000000, 9000000), new Pnt(2000000, 8000000));
			glyph.AddSeg(new Pnt(2000000, 8000000), new Pnt(2000000, 7000000));
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(3000000, 6000000));
			glyph.AddSeg(new Pnt(3000000, 6000000), new Pnt(5000000, 6000000));
			glyph.AddSeg(new Pnt(5000000, 6000000), new Pnt(6000000, 5000000));
			glyph.AddSeg(new Pnt(6000000, 5000000), new Pnt(6000000, 4000000));
			glyph.AddSeg(new Pnt(6000000, 4000000), new Pnt(5000000, 3000000));
			glyph.AddSeg(new Pnt(5000000, 3000000), new Pnt(3000000, 3000000));
			glyph.AddSeg(new Pnt(3000000, 3000000), new Pnt(2000000, 4000000));
			_glyphs[36] = glyph;

			// character('%')
			glyph = new Glyph();
			// One long diagonal, plus two closed diamonds: one around (3000000, 8500000) above the
			// diagonal, one around (6500000, 3500000) below it.
			glyph.AddSeg(new Pnt(2000000, 2500000), new Pnt(7500000, 9500000));
			glyph.AddSeg(new Pnt(3000000, 9500000), new Pnt(2000000, 8500000));
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(3000000, 7500000));
			glyph.AddSeg(new Pnt(3000000, 7500000), new Pnt(4000000, 8500000));
			glyph.AddSeg(new Pnt(4000000, 8500000), new Pnt(3000000, 9500000));
			glyph.AddSeg(new Pnt(7500000, 3500000), new Pnt(6500000, 2500000));
			glyph.AddSeg(new Pnt(6500000, 2500000), new Pnt(5500000, 3500000));
			glyph.AddSeg(new Pnt(5500000, 3500000), new Pnt(6500000, 4500000));
			glyph.AddSeg(new Pnt(6500000, 4500000), new Pnt(7500000, 3500000));
			glyph.AddSeg(new Pnt(7500000, 3500000), new Pnt(7500000, 3500000));
			_glyphs[37] = glyph;

			// character('&')
			glyph = new Glyph();
			// A single connected path of eleven strokes, each ending where the next begins. It
			// starts at the right tail (7500000, 5000000) and ends at the opposite tail (7500000,
			// 2500000).
			glyph.AddSeg(new Pnt(7500000, 5000000), new Pnt(5000000, 2000000));
			glyph.AddSeg(new Pnt(5000000, 2000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(2000000, 4000000));
			glyph.AddSeg(new Pnt(2000000, 4000000), new Pnt(5500000, 7000000));
			glyph.AddSeg(new Pnt(5500000, 7000000), new Pnt(5500000, 8500000));
			glyph.AddSeg(new Pnt(5500000, 8500000), new Pnt(4500000, 9500000));
			glyph.AddSeg(new Pnt(4500000, 9500000), new Pnt(3500000, 9500000));
			glyph.AddSeg(new Pnt(3500000, 9500000), new Pnt(2500000, 8500000));
			glyph.AddSeg(new Pnt(2500000, 8500000), new Pnt(2500000, 7000000));
			glyph.AddSeg(new Pnt(2500000, 7000000), new Pnt(7500000, 2500000));
			_glyphs[38] = glyph;

			// character('\'')
			glyph = new Glyph();
			// A closed narrow triangle from y = 7000000 up to the top line, 500000 wide at its
			// top.
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(2500000, 10000000));
			glyph.AddSeg(new Pnt(2500000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 7000000));
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(2000000, 7000000));
			_glyphs[39] = glyph;

			// character('(')
			glyph = new Glyph();
			// Four-stroke bracket from the top line down to y = 2000000, bulging left to x =
			// 2000000 at mid-height y = 6000000.
			glyph.AddSeg(new Pnt(4000000, 10000000), new Pnt(2500000, 8000000));
			glyph.AddSeg(new Pnt(2500000, 8000000), new Pnt(2000000, 6000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(2500000, 4000000));
			glyph.AddSeg(new Pnt(2500000, 4000000), new Pnt(4000000, 2000000));
			_glyphs[40] = glyph;

			// character(')')
			glyph = new Glyph();
			// Mirror image of the opening parenthesis: it runs from the bottom to the top and
			// bulges right to x = 4000000 at y = 6000000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(3500000, 4000000));
			glyph.AddSeg(new Pnt(3500000, 4000000), new Pnt(4000000, 6000000));
			glyph.AddSeg(new Pnt(4000000, 6000000), new Pnt(3500000, 8000000));
			glyph.AddSeg(new Pnt(3500000, 8000000), new Pnt(2000000, 10000000));
			_glyphs[41] = glyph;

			// character('*')
			glyph = new Glyph();
			// Four strokes that all pass through (4000000, 7000000): two diagonals, one vertical
			// and one horizontal. Each has that point as its midpoint.
			glyph.AddSeg(new Pnt(2500000, 5500000), new Pnt(5500000, 8500000));
			glyph.AddSeg(new Pnt(2500000, 8500000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(4000000, 9000000), new Pnt(4000000, 5000000));
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(6000000, 7000000));
			_glyphs[42] = glyph;

			// character('+')
			glyph = new Glyph();
			// A vertical and a horizontal stroke, each 4000000 long, crossing at their shared
			// midpoint (4000000, 6000000).
			glyph.AddSeg(new Pnt(4000000, 8000000), new Pnt(4000000, 4000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(6000000, 6000000));
			_glyphs[43] = glyph;

			// character(',')
			glyph = new Glyph();
			// A vertical stub that ends on the bottom line, then a tail down-left to y = 1000000.
			// That tail puts it below the line that most glyphs rest on.
			glyph.AddSeg(new Pnt(3000000, 3500000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 1000000));
			_glyphs[44] = glyph;

			// character('-')
			glyph = new Glyph();
			// A single horizontal at y = 5500000, 3000000 wide.
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(5000000, 5500000));
			_glyphs[45] = glyph;

			// character('.')
			glyph = new Glyph();
			// A closed diamond centred on (2500000, 2500000), 1000000 across.
			glyph.AddSeg(new Pnt(2000000, 2500000), new Pnt(2500000, 2000000));
			glyph.AddSeg(new Pnt(2500000, 2000000), new Pnt(3000000, 2500000));
			glyph.AddSeg(new Pnt(3000000, 2500000), new Pnt(2500000, 3000000));
			glyph.AddSeg(new Pnt(2500000, 3000000), new Pnt(2000000, 2500000));
			_glyphs[46] = glyph;

			// character('/')
			glyph = new Glyph();
			// A single diagonal from the bottom left (2000000, 2000000) to the top at x = 6000000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(6000000, 10000000));
			_glyphs[47] = glyph;

			// character('0')
			glyph = new Glyph();
			// Sixteen strokes trace a closed outline from (2000000, 4000000) back to itself,
			// spanning x 2000000 to 8000000 and the full height. The final stroke is a slash
			// between the opposite corners of that span.
			glyph.AddSeg(new Pnt(2000000, 4000000), new Pnt(2500000, 3000000));
			glyph.AddSeg(new Pnt(2500000, 3000000), new Pnt(3000000, 2500000));
			glyph.AddSeg(new Pnt(3000000, 2500000), new Pnt(4000000, 2000000));
			glyph.AddSeg(new Pnt(4000000, 2000000), new Pnt(6000000, 2000000));
			glyph.AddSeg(new Pnt(6000000, 2000000), new Pnt(7000000, 2500000));
			glyph.AddSeg(new Pnt(7000000, 2500000), new Pnt(7500000, 3000000));
			glyph.AddSeg(new Pnt(7500000, 3000000), new Pnt(8000000, 4000000));
			glyph.AddSeg(new Pnt(8000000, 4000000), new Pnt(8000000, 8000000));
			glyph.AddSeg(new Pnt(8000000, 8000000), new Pnt(7500000, 9000000));
			glyph.AddSeg(new Pnt(7500000, 9000000), new Pnt(7000000, 9500000));
			glyph.AddSeg(new Pnt(7000000, 9500000), new Pnt(6000000, 10000000));
			glyph.AddSeg(new Pnt(6000000, 10000000), new Pnt(4000000, 10000000));
			glyph.AddSeg(new Pnt(4000000, 10000000), new Pnt(3000000, 9500000));
			glyph.AddSeg(new Pnt(3000000, 9500000), new Pnt(2500000, 9000000));
			glyph.AddSeg(new Pnt(2500000, 9000000), new Pnt(2000000, 8000000));
			glyph.AddSeg(new Pnt(2000000, 8000000), new Pnt(2000000, 4000000));
			glyph.AddSeg(new Pnt(2000000, 4000000), new Pnt(2000000, 4000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(8000000, 10000000));
			_glyphs[48] = glyph;

			// character('1')
			glyph = new Glyph();
			// A base bar from x = 2000000 to 5000000, a stem at its midpoint x = 3500000, and a
			// flag from the stem's top down to (2000000, 9000000).
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(5000000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(2000000, 9000000));
			_glyphs[49] = glyph;

			// character('2')
			glyph = new Glyph();
			// One connected path from the upper left, around the top curve, across at y = 5500000,
			// and down the left. It finishes with the base bar to x = 6500000.
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(5000000, 10000000));
			glyph.AddSeg(new Pnt(5000000, 10000000), new Pnt(6500000, 8500000));
			glyph.AddSeg(new Pnt(6500000, 8500000), new Pnt(6500000, 6500000));
			glyph.AddSeg(new Pnt(6500000, 6500000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(3000000, 5500000));
			glyph.AddSeg(new Pnt(3000000, 5500000), new Pnt(2000000, 4500000));
			glyph.AddSeg(new Pnt(2000000, 4500000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(6500000, 2000000));
			_glyphs[50] = glyph;

			// character('3')
			glyph = new Glyph();
			// The upper bowl runs from (2000000, 9000000) to the middle tick ending at (4000000,
			// 6000000). The lower bowl then restarts at (5500000, 6000000), so the two bowls join
			// only at that point.
			glyph.AddSeg(new Pnt(2000000, 9000000), new Pnt(3000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(6500000, 9000000));
			glyph.AddSeg(new Pnt(6500000, 9000000), new Pnt(6500000, 7000000));
			glyph.AddSeg(new Pnt(6500000, 7000000), new Pnt(5500000, 6000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(4000000, 6000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(6500000, 5000000));
			glyph.AddSeg(new Pnt(6500000, 5000000), new Pnt(6500000, 3000000));
			glyph.AddSeg(new Pnt(6500000, 3000000), new Pnt(5500000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 3000000));
			_glyphs[51] = glyph;

			// character('4')
			glyph = new Glyph();
			// Three strokes: a left stroke from the top line down to y = 5500000, a crossbar to x
			// = 6000000, and a separate stem at x = 5000000 from y = 9000000 to the bottom line.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(6000000, 5500000));
			glyph.AddSeg(new Pnt(5000000, 9000000), new Pnt(5000000, 2000000));
			_glyphs[52] = glyph;

			// character('5')
			glyph = new Glyph();
			// One connected path of seven strokes: the top bar, the left drop to y = 6500000, then
			// the rounded lower bowl ending at the bottom left.
			glyph.AddSeg(new Pnt(6000000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 6500000));
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(5000000, 6500000));
			glyph.AddSeg(new Pnt(5000000, 6500000), new Pnt(6000000, 5500000));
			glyph.AddSeg(new Pnt(6000000, 5500000), new Pnt(6000000, 3000000));
			glyph.AddSeg(new Pnt(6000000, 3000000), new Pnt(5000000, 2000000));
			glyph.AddSeg(new Pnt(5000000, 2000000), new Pnt(2000000, 2000000));
			_glyphs[53] = glyph;

			// character('6')
			glyph = new Glyph();
			// One path from the top at x = 3500000 down the left side, around the bottom, and up
			// into a loop. The loop ends back on the left side at y = 5000000.
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(2000000, 8500000));
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(5500000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(6500000, 3000000));
			glyph.AddSeg(new Pnt(6500000, 3000000), new Pnt(6500000, 5000000));
			glyph.AddSeg(new Pnt(6500000, 5000000), new Pnt(5500000, 6000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(3000000, 6000000));
			glyph.AddSeg(new Pnt(3000000, 6000000), new Pnt(2000000, 5000000));
			_glyphs[54] = glyph;

			// character('7')
			glyph = new Glyph();
			// A top bar and one diagonal from its right end down to the bottom left.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(6500000, 10000000));
			glyph.AddSeg(new Pnt(6500000, 10000000), new Pnt(2000000, 2000000));
			_glyphs[55] = glyph;

			// character('8')
			glyph = new Glyph();
			// The first nine strokes close the lower loop. The upper loop then starts and ends on
			// that loop's top edge at y = 6000000, so both loops share the middle bar from x
			// 3000000 to 5500000.
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(5500000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(6500000, 3000000));
			glyph.AddSeg(new Pnt(6500000, 3000000), new Pnt(6500000, 5000000));
			glyph.AddSeg(new Pnt(6500000, 5000000), new Pnt(5500000, 6000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(3000000, 6000000));
			glyph.AddSeg(new Pnt(3000000, 6000000), new Pnt(2000000, 5000000));
			glyph.AddSeg(new Pnt(2000000, 5000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(6500000, 7000000));
			glyph.AddSeg(new Pnt(6500000, 7000000), new Pnt(6500000, 9000000));
			glyph.AddSeg(new Pnt(6500000, 9000000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(3000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(2000000, 9000000));
			glyph.AddSeg(new Pnt(2000000, 9000000), new Pnt(2000000, 7000000));
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(3000000, 6000000));
			_glyphs[56] = glyph;

			// character('9')
			glyph = new Glyph();
			// The first nine strokes close the upper loop around y 6000000 to 10000000. The last
			// stroke drops the tail from that loop's right side at y = 7000000 down to the bottom
			// line.
			glyph.AddSeg(new Pnt(2000000, 9000000), new Pnt(3000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(6500000, 9000000));
			glyph.AddSeg(new Pnt(6500000, 9000000), new Pnt(6500000, 7000000));
			glyph.AddSeg(new Pnt(6500000, 7000000), new Pnt(5500000, 6000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(3000000, 6000000));
			glyph.AddSeg(new Pnt(3000000, 6000000), new Pnt(2000000, 7000000));
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(2000000, 9000000));
			glyph.AddSeg(new Pnt(2000000, 9000000), new Pnt(2000000, 9000000));
			glyph.AddSeg(new Pnt(6500000, 7000000), new Pnt(6500000, 2000000));
			_glyphs[57] = glyph;

			// character(':')
			glyph = new Glyph();
			// Two closed diamonds of the same size, centred on (2500000, 7500000) and (2500000,
			// 3500000).
			glyph.AddSeg(new Pnt(2500000, 8000000), new Pnt(2000000, 7500000));
			glyph.AddSeg(new Pnt(2000000, 7500000), new Pnt(2500000, 7000000));
			glyph.AddSeg(new Pnt(2500000, 7000000), new Pnt(3000000, 7500000));
			glyph.AddSeg(new Pnt(3000000, 7500000), new Pnt(2500000, 8000000));
			glyph.AddSeg(new Pnt(2500000, 4000000), new Pnt(2000000, 3500000));
			glyph.AddSeg(new Pnt(2000000, 3500000), new Pnt(2500000, 3000000));
			glyph.AddSeg(new Pnt(2500000, 3000000), new Pnt(3000000, 3500000));
			glyph.AddSeg(new Pnt(3000000, 3500000), new Pnt(2500000, 4000000));
			_glyphs[58] = glyph;

			// character(';')
			glyph = new Glyph();
			// The same upper diamond as the colon, then a two-stroke tick that replaces the lower
			// dot. The tick ends at (2000000, 3000000) and stays above the bottom line.
			glyph.AddSeg(new Pnt(2500000, 8000000), new Pnt(2000000, 7500000));
			glyph.AddSeg(new Pnt(2000000, 7500000), new Pnt(2500000, 7000000));
			glyph.AddSeg(new Pnt(2500000, 7000000), new Pnt(3000000, 7500000));
			glyph.AddSeg(new Pnt(3000000, 7500000), new Pnt(2500000, 8000000));
			glyph.AddSeg(new Pnt(2500000, 4500000), new Pnt(2500000, 4000000));
			glyph.AddSeg(new Pnt(2500000, 4000000), new Pnt(2000000, 3000000));
			_glyphs[59] = glyph;

			// character('<')
			glyph = new Glyph();
			// Two strokes meeting at the point (2000000, 6000000), opening toward x = 5000000.
			glyph.AddSeg(new Pnt(5000000, 3500000), new Pnt(2000000, 6000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(5000000, 8500000));
			_glyphs[60] = glyph;

			// character('=')
			glyph = new Glyph();
			// Two bars of equal width 2500000, at y = 6500000 and y = 5000000.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(2000000, 5000000), new Pnt(4500000, 5000000));
			_glyphs[61] = glyph;

			// character('>')
			glyph = new Glyph();
			// Mirror image of the less-than sign, with the point at (5000000, 6000000).
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(5000000, 6000000));
			glyph.AddSeg(new Pnt(5000000, 6000000), new Pnt(2000000, 3500000));
			_glyphs[62] = glyph;

			// character('?')
			glyph = new Glyph();
			// A closed diamond centred on (4250000, 2500000) forms the dot. Then a six-stroke hook
			// runs from the upper left to (4250000, 3500000), leaving a gap above the dot.
			glyph.AddSeg(new Pnt(4250000, 2250000), new Pnt(4500000, 2500000));
			glyph.AddSeg(new Pnt(4500000, 2500000), new Pnt(4250000, 2750000));
			glyph.AddSeg(new Pnt(4250000, 2750000), new Pnt(4000000, 2500000));
			glyph.AddSeg(new Pnt(4000000, 2500000), new Pnt(4250000, 2250000));
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(5250000, 10000000));
			glyph.AddSeg(new Pnt(5250000, 10000000), new Pnt(6500000, 8750000));
			glyph.AddSeg(new Pnt(6500000, 8750000), new Pnt(6500000, 7500000));
			glyph.AddSeg(new Pnt(6500000, 7500000), new Pnt(4250000, 5250000));
			glyph.AddSeg(new Pnt(4250000, 5250000), new Pnt(4250000, 3500000));
			_glyphs[63] = glyph;

			// character('@')
			glyph = new Glyph();
			// A single fourteen-stroke spiral. It starts at the lower right (6750000, 3750000),
			// circles the outside, and ends inside at (5250000, 7750000).
			glyph.AddSeg(new Pnt(6750000, 3750000), new Pnt(5500000, 2500000));
			glyph.AddSeg(new Pnt(5500000, 2500000), new Pnt(3250000, 2500000));
			glyph.AddSeg(new Pnt(3250000, 2500000), new Pnt(2000000, 3750000));
			glyph.AddSeg(new Pnt(2000000, 3750000), new Pnt(2000000, 8250000));
			glyph.AddSeg(new Pnt(2000000, 8250000), new Pnt(3000000, 9250000));
			glyph.AddSeg(new Pnt(3000000, 9250000), new Pnt(5500000, 9250000));
			glyph.AddSeg(new Pnt(5500000, 9250000), new Pnt(6750000, 8000000));
			glyph.AddSeg(new Pnt(6750000, 8000000), new Pnt(6750000, 5750000));
			glyph.AddSeg(new Pnt(6750000, 5750000), new Pnt(5500000, 4500000));
			glyph.AddSeg(new Pnt(5500000, 4500000), new Pnt(4000000, 4500000));
			glyph.AddSeg(new Pnt(4000000, 4500000), new Pnt(3250000, 5250000));
			glyph.AddSeg(new Pnt(3250000, 5250000), new Pnt(3250000, 7000000));
			glyph.AddSeg(new Pnt(3250000, 7000000), new Pnt(4000000, 7750000));
			glyph.AddSeg(new Pnt(4000000, 7750000), new Pnt(5250000, 7750000));
			_glyphs[64] = glyph;

			// character('A')
			glyph = new Glyph();
			// The crossbar at y = 5000000 comes first, then the two legs that meet at the apex
			// (5000000, 10000000).
			glyph.AddSeg(new Pnt(3150000, 5000000), new Pnt(6850000, 5000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(5000000, 10000000));
			glyph.AddSeg(new Pnt(5000000, 10000000), new Pnt(8000000, 2000000));
			_glyphs[65] = glyph;

			// character('B')
			glyph = new Glyph();
			// The stem, then one path around both bowls from the top to the bottom of the stem.
			// The last stroke is the middle bar back to the stem at y = 6000000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(6500000, 9000000));
			glyph.AddSeg(new Pnt(6500000, 9000000), new Pnt(6500000, 7000000));
			glyph.AddSeg(new Pnt(6500000, 7000000), new Pnt(5500000, 6000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(6500000, 5000000));
			glyph.AddSeg(new Pnt(6500000, 5000000), new Pnt(6500000, 3000000));
			glyph.AddSeg(new Pnt(6500000, 3000000), new Pnt(5500000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 6000000), new Pnt(2000000, 6000000));
			_glyphs[66] = glyph;

			// character('C')
			glyph = new Glyph();
			// An open seven-stroke outline from (7500000, 8500000) to (7500000, 3500000), with
			// each corner cut at 45 degrees by 1500000.
			glyph.AddSeg(new Pnt(7500000, 8500000), new Pnt(6000000, 10000000));
			glyph.AddSeg(new Pnt(6000000, 10000000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(2000000, 8500000));
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(2000000, 3500000));
			glyph.AddSeg(new Pnt(2000000, 3500000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(6000000, 2000000));
			glyph.AddSeg(new Pnt(6000000, 2000000), new Pnt(7500000, 3500000));
			_glyphs[67] = glyph;

			// character('D')
			glyph = new Glyph();
			// The stem, then a closed outline of straight sides with cut corners on the right,
			// returning to (2000000, 2000000).
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(7000000, 8500000));
			glyph.AddSeg(new Pnt(7000000, 8500000), new Pnt(7000000, 3500000));
			glyph.AddSeg(new Pnt(7000000, 3500000), new Pnt(5500000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 2000000));
			_glyphs[68] = glyph;

			// character('E')
			glyph = new Glyph();
			// Top bar, stem and bottom bar form one path to x = 7000000. The middle bar at y =
			// 6000000 is shorter and stops at x = 5000000.
			glyph.AddSeg(new Pnt(7000000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(7000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(5000000, 6000000));
			_glyphs[69] = glyph;

			// character('F')
			glyph = new Glyph();
			// The same top bar, stem and middle bar as E, without the bottom bar.
			glyph.AddSeg(new Pnt(7000000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(5000000, 6000000));
			_glyphs[70] = glyph;

			// character('G')
			glyph = new Glyph();
			// Open outline from (7000000, 9000000) around the left and bottom, up the right side
			// to y = 6000000. It then turns inward to the spur end at x = 3500000.
			glyph.AddSeg(new Pnt(7000000, 9000000), new Pnt(6000000, 10000000));
			glyph.AddSeg(new Pnt(6000000, 10000000), new Pnt(3000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(2000000, 9000000));
			glyph.AddSeg(new Pnt(2000000, 9000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(6000000, 2000000));
			glyph.AddSeg(new Pnt(6000000, 2000000), new Pnt(7000000, 3000000));
			glyph.AddSeg(new Pnt(7000000, 3000000), new Pnt(7000000, 6000000));
			glyph.AddSeg(new Pnt(7000000, 6000000), new Pnt(3500000, 6000000));
			_glyphs[71] = glyph;

			// character('H')
			glyph = new Glyph();
			// Two stems at x = 2000000 and 6500000, joined by a bar at y = 6000000.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(6500000, 10000000), new Pnt(6500000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(6500000, 6000000));
			_glyphs[72] = glyph;

			// character('I')
			glyph = new Glyph();
			// Top and bottom bars from x 2000000 to 5000000, and a stem at their shared midpoint x
			// = 3500000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(5000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5000000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(3500000, 2000000));
			_glyphs[73] = glyph;

			// character('J')
			glyph = new Glyph();
			// A hook from (2000000, 3000000) round the bottom and up the right at x = 6000000. A
			// separate top bar runs from x = 3500000 to 8000000, past the stem.
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(6000000, 3500000));
			glyph.AddSeg(new Pnt(6000000, 3500000), new Pnt(6000000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(8000000, 10000000));
			_glyphs[74] = glyph;

			// character('K')
			glyph = new Glyph();
			// The stem, then the arm and leg as one path through the joint (2000000, 5500000) on
			// the stem.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(6000000, 2000000));
			_glyphs[75] = glyph;

			// character('L')
			glyph = new Glyph();
			// Stem and base bar as one path meeting at the bottom left corner.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(6500000, 2000000));
			_glyphs[76] = glyph;

			// character('M')
			glyph = new Glyph();
			// One four-stroke path up the left, down to the middle vertex (4500000, 4500000), up
			// again, and down the right stem.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(4500000, 4500000));
			glyph.AddSeg(new Pnt(4500000, 4500000), new Pnt(7000000, 10000000));
			glyph.AddSeg(new Pnt(7000000, 10000000), new Pnt(7000000, 2000000));
			_glyphs[77] = glyph;

			// character('N')
			glyph = new Glyph();
			// One three-stroke path: up the left stem, a diagonal to the bottom right, and up the
			// right stem.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(7000000, 2000000));
			glyph.AddSeg(new Pnt(7000000, 2000000), new Pnt(7000000, 10000000));
			_glyphs[78] = glyph;

			// character('O')
			glyph = new Glyph();
			// A closed eight-sided outline that starts and ends at (2000000, 4000000) on the left
			// side, with corners cut by 1000000.
			glyph.AddSeg(new Pnt(2000000, 4000000), new Pnt(2000000, 9000000));
			glyph.AddSeg(new Pnt(2000000, 9000000), new Pnt(3000000, 10000000));
			glyph.AddSeg(new Pnt(3000000, 10000000), new Pnt(6500000, 10000000));
			glyph.AddSeg(new Pnt(6500000, 10000000), new Pnt(7500000, 9000000));
			glyph.AddSeg(new Pnt(7500000, 9000000), new Pnt(7500000, 3000000));
			glyph.AddSeg(new Pnt(7500000, 3000000), new Pnt(6500000, 2000000));
			glyph.AddSeg(new Pnt(6500000, 2000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(2000000, 4000000));
			_glyphs[79] = glyph;

			// character('P')
			glyph = new Glyph();
			// The stem, then the bowl as one path that comes back to the stem at y = 6000000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5000000, 10000000));
			glyph.AddSeg(new Pnt(5000000, 10000000), new Pnt(6000000, 9000000));
			glyph.AddSeg(new Pnt(6000000, 9000000), new Pnt(6000000, 7000000));
			glyph.AddSeg(new Pnt(6000000, 7000000), new Pnt(5000000, 6000000));
			glyph.AddSeg(new Pnt(5000000, 6000000), new Pnt(2000000, 6000000));
			_glyphs[80] = glyph;

			// character('Q')
			glyph = new Glyph();
			// A closed outline with corners cut by 1500000, spanning x 2000000 to 8000000. A
			// separate tail runs from the bottom right corner (8000000, 2000000) inward to
			// (6000000, 4000000).
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(2000000, 3500000));
			glyph.AddSeg(new Pnt(2000000, 3500000), new Pnt(2000000, 8500000));
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(6500000, 10000000));
			glyph.AddSeg(new Pnt(6500000, 10000000), new Pnt(8000000, 8500000));
			glyph.AddSeg(new Pnt(8000000, 8500000), new Pnt(8000000, 3500000));
			glyph.AddSeg(new Pnt(8000000, 3500000), new Pnt(6500000, 2000000));
			glyph.AddSeg(new Pnt(6500000, 2000000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(8000000, 2000000), new Pnt(6000000, 4000000));
			_glyphs[81] = glyph;

			// character('R')
			glyph = new Glyph();
			// Stem and bowl as in P, but the bowl closes at y = 5500000. The leg then leaves the
			// bowl's right end at (5500000, 5500000) toward the bottom right.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(7000000, 8500000));
			glyph.AddSeg(new Pnt(7000000, 8500000), new Pnt(7000000, 7000000));
			glyph.AddSeg(new Pnt(7000000, 7000000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(7500000, 2000000));
			_glyphs[82] = glyph;

			// character('S')
			glyph = new Glyph();
			// A single eleven-stroke path from the upper right (7000000, 8500000) to the lower
			// left (2000000, 3500000), crossing the middle at y 6000000 to 5000000.
			glyph.AddSeg(new Pnt(7000000, 8500000), new Pnt(5500000, 10000000));
			glyph.AddSeg(new Pnt(5500000, 10000000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(2000000, 8500000));
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(2000000, 7000000));
			glyph.AddSeg(new Pnt(2000000, 7000000), new Pnt(3000000, 6000000));
			glyph.AddSeg(new Pnt(3000000, 6000000), new Pnt(6000000, 6000000));
			glyph.AddSeg(new Pnt(6000000, 6000000), new Pnt(7000000, 5000000));
			glyph.AddSeg(new Pnt(7000000, 5000000), new Pnt(7000000, 3500000));
			glyph.AddSeg(new Pnt(7000000, 3500000), new Pnt(5500000, 2000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(2000000, 3500000));
			_glyphs[83] = glyph;

			// character('T')
			glyph = new Glyph();
			// A top bar from x 2000000 to 8000000 and a stem at its midpoint x = 5000000.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(8000000, 10000000));
			glyph.AddSeg(new Pnt(5000000, 10000000), new Pnt(5000000, 2000000));
			_glyphs[84] = glyph;

			// character('U')
			glyph = new Glyph();
			// One five-stroke path down the left, across the bottom with cut corners, and up the
			// right at x = 7500000.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(6500000, 2000000));
			glyph.AddSeg(new Pnt(6500000, 2000000), new Pnt(7500000, 3000000));
			glyph.AddSeg(new Pnt(7500000, 3000000), new Pnt(7500000, 10000000));
			_glyphs[85] = glyph;

			// character('V')
			glyph = new Glyph();
			// Two strokes meeting at the bottom point (5000000, 2000000).
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5000000, 2000000));
			glyph.AddSeg(new Pnt(5000000, 2000000), new Pnt(8000000, 10000000));
			_glyphs[86] = glyph;

			// character('W')
			glyph = new Glyph();
			// One four-stroke zigzag: two bottom points at x = 3500000 and 6500000, and a middle
			// peak at the top line.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(5000000, 10000000));
			glyph.AddSeg(new Pnt(5000000, 10000000), new Pnt(6500000, 2000000));
			glyph.AddSeg(new Pnt(6500000, 2000000), new Pnt(8000000, 10000000));
			_glyphs[87] = glyph;

			// character('X')
			glyph = new Glyph();
			// Two full diagonals crossing at the middle of the span x 2000000 to 8000000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(8000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(8000000, 2000000));
			_glyphs[88] = glyph;

			// character('Y')
			glyph = new Glyph();
			// The right arm is listed first. Both arms meet at (5000000, 6000000), where the stem
			// starts and runs down to the bottom line.
			glyph.AddSeg(new Pnt(5000000, 6000000), new Pnt(8000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(5000000, 6000000));
			glyph.AddSeg(new Pnt(5000000, 6000000), new Pnt(5000000, 2000000));
			_glyphs[89] = glyph;

			// character('Z')
			glyph = new Glyph();
			// One path: top bar, diagonal from its right end to the bottom left, and bottom bar,
			// all 5500000 wide.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(7500000, 10000000));
			glyph.AddSeg(new Pnt(7500000, 10000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(7500000, 2000000));
			_glyphs[90] = glyph;

			// character('[')
			glyph = new Glyph();
			// One path that opens to the right, with 2000000-long top and bottom stubs on the left
			// stem.
			glyph.AddSeg(new Pnt(4000000, 2000000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(4000000, 10000000));
			_glyphs[91] = glyph;

			// character('\\')
			glyph = new Glyph();
			// A single diagonal from the top left down to (7000000, 2000000). Its slant differs
			// from the forward slash, which ends at x = 6000000.
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(7000000, 2000000));
			_glyphs[92] = glyph;

			// character(']')
			glyph = new Glyph();
			// Mirror of the opening square bracket, with the stem at x = 4000000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(4000000, 2000000));
			glyph.AddSeg(new Pnt(4000000, 2000000), new Pnt(4000000, 10000000));
			glyph.AddSeg(new Pnt(4000000, 10000000), new Pnt(2000000, 10000000));
			_glyphs[93] = glyph;

			// character('^')
			glyph = new Glyph();
			// Two strokes meeting at the peak (3500000, 10000000), starting from y = 8500000.
			glyph.AddSeg(new Pnt(2000000, 8500000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(5000000, 8500000));
			_glyphs[94] = glyph;

			// character('_')
			glyph = new Glyph();
			// A single bar on the bottom line y = 2000000 from x 2000000 to 8000000, the same line
			// most glyphs rest on.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(8000000, 2000000));
			_glyphs[95] = glyph;

			// character('`')
			glyph = new Glyph();
			// A closed narrow triangle hanging from the top line at x 2000000 to 2250000, down to
			// (3000000, 8500000).
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(3000000, 8500000));
			glyph.AddSeg(new Pnt(3000000, 8500000), new Pnt(2250000, 10000000));
			glyph.AddSeg(new Pnt(2250000, 10000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 10000000), new Pnt(2000000, 10000000));
			_glyphs[96] = glyph;

			// character('a')
			glyph = new Glyph();
			// A closed bowl starting and ending at (2000000, 3000000), and a right stem at x =
			// 5500000 from the bottom line up to y = 6500000.
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(5500000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 3000000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(5500000, 6500000));
			_glyphs[97] = glyph;

			// character('b')
			glyph = new Glyph();
			// The full-height stem comes first. The bowl path then starts and ends on that stem,
			// so the stem closes the bowl's left side.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(5500000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 3000000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(2000000, 5500000));
			_glyphs[98] = glyph;

			// character('c')
			glyph = new Glyph();
			// An open bowl from (5500000, 5500000) around the left to (5500000, 3000000), leaving
			// the right side open.
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(5500000, 3000000));
			_glyphs[99] = glyph;

			// character('d')
			glyph = new Glyph();
			// A closed bowl and a separate full-height stem on the right at x = 5500000.
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(5500000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 3000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 2000000), new Pnt(5500000, 10000000));
			_glyphs[100] = glyph;

			// character('e')
			glyph = new Glyph();
			// One path from the lower right around the bowl. It ends with the crossbar from
			// (5500000, 4500000) back to the left side.
			glyph.AddSeg(new Pnt(5500000, 3000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(5500000, 4500000));
			glyph.AddSeg(new Pnt(5500000, 4500000), new Pnt(2000000, 4500000));
			_glyphs[101] = glyph;

			// character('f')
			glyph = new Glyph();
			// The crossbar at y = 6500000 first, then a path from the hook end (5000000, 9000000)
			// over the top and down the stem at x = 3000000 to the bottom line.
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(2000000, 6500000));
			glyph.AddSeg(new Pnt(5000000, 9000000), new Pnt(5000000, 9500000));
			glyph.AddSeg(new Pnt(5000000, 9500000), new Pnt(4500000, 10000000));
			glyph.AddSeg(new Pnt(4500000, 10000000), new Pnt(3500000, 10000000));
			glyph.AddSeg(new Pnt(3500000, 10000000), new Pnt(3000000, 9500000));
			glyph.AddSeg(new Pnt(3000000, 9500000), new Pnt(3000000, 2000000));
			_glyphs[102] = glyph;

			// character('g')
			glyph = new Glyph();
			// A closed bowl from (2000000, 5000000) back to itself, then the descender. It runs
			// from the bowl's top right at y = 6500000 down to y = 1000000 and hooks through y = 0
			// to (2000000, 1000000).
			glyph.AddSeg(new Pnt(2000000, 5000000), new Pnt(2000000, 5500000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(5500000, 3000000));
			glyph.AddSeg(new Pnt(5500000, 3000000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(3000000, 2000000));
			glyph.AddSeg(new Pnt(3000000, 2000000), new Pnt(2000000, 3000000));
			glyph.AddSeg(new Pnt(2000000, 3000000), new Pnt(2000000, 5000000));
			glyph.AddSeg(new Pnt(5500000, 6500000), new Pnt(5500000, 1000000));
			glyph.AddSeg(new Pnt(5500000, 1000000), new Pnt(4500000, 0));
			glyph.AddSeg(new Pnt(4500000, 0), new Pnt(3000000, 0));
			glyph.AddSeg(new Pnt(3000000, 0), new Pnt(2000000, 1000000));
			_glyphs[103] = glyph;

			// character('h')
			glyph = new Glyph();
			// A full-height stem and an arch that leaves it at y = 5500000 and comes down the
			// right at x = 5500000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 5500000), new Pnt(3000000, 6500000));
			glyph.AddSeg(new Pnt(3000000, 6500000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(5500000, 5500000));
			glyph.AddSeg(new Pnt(5500000, 5500000), new Pnt(5500000, 2000000));
			_glyphs[104] = glyph;

			// character('i')
			glyph = new Glyph();
			// A stem at x = 2375000 from y = 2125000 up to 8250000, where it meets the bottom
			// point of the dot. The dot is a closed diamond centred on (2375000, 8500000) with
			// 250000 half-width.
			glyph.AddSeg(new Pnt(2375000, 2125000), new Pnt(2375000, 8250000));
			glyph.AddSeg(new Pnt(2125000, 8500000), new Pnt(2375000, 8750000));
			glyph.AddSeg(new Pnt(2375000, 8750000), new Pnt(2625000, 8500000));
			glyph.AddSeg(new Pnt(2625000, 8500000), new Pnt(2375000, 8250000));
			glyph.AddSeg(new Pnt(2375000, 8250000), new Pnt(2125000, 8500000));
			_glyphs[105] = glyph;

			// character('j')
			glyph = new Glyph();
			// The dot is a closed diamond centred on (5500000, 8500000). The body is one path from
			// the hook at (2000000, 1000000) through y = 0 and up the stem to 8250000, just under
			// the dot.
			glyph.AddSeg(new Pnt(5250000, 8500000), new Pnt(5500000, 8750000));
			glyph.AddSeg(new Pnt(5500000, 8750000), new Pnt(5750000, 8500000));
			glyph.AddSeg(new Pnt(5750000, 8500000), new Pnt(5500000, 8250000));
			glyph.AddSeg(new Pnt(5500000, 8250000), new Pnt(5250000, 8500000));
			glyph.AddSeg(new Pnt(2000000, 1000000), new Pnt(2750000, 0));
			glyph.AddSeg(new Pnt(2750000, 0), new Pnt(4750000, 0));
			glyph.AddSeg(new Pnt(4750000, 0), new Pnt(5500000, 1000000));
			glyph.AddSeg(new Pnt(5500000, 1000000), new Pnt(5500000, 8250000));
			_glyphs[106] = glyph;

			// character('k')
			glyph = new Glyph();
			// A full-height stem, an arm from the stem at y = 4500000 up to (5750000, 6500000),
			// and a leg from (2500000, 4750000) down to the bottom line.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2000000, 10000000));
			glyph.AddSeg(new Pnt(2000000, 4500000), new Pnt(5750000, 6500000));
			glyph.AddSeg(new Pnt(2500000, 4750000), new Pnt(5750000, 2000000));
			_glyphs[107] = glyph;

			// character('l')
			glyph = new Glyph();
			// A single stem at x = 2500000 covering the full height.
			glyph.AddSeg(new Pnt(2500000, 10000000), new Pnt(2500000, 2000000));
			_glyphs[108] = glyph;

			// character('m')
			glyph = new Glyph();
			// Left stem at short height, then one path over two arches and down the right. The
			// last stroke is the middle stem dropping from the valley at (4250000, 5750000).
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2750000, 6500000));
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(3500000, 6500000));
			glyph.AddSeg(new Pnt(3500000, 6500000), new Pnt(4250000, 5750000));
			glyph.AddSeg(new Pnt(4250000, 5750000), new Pnt(5000000, 6500000));
			glyph.AddSeg(new Pnt(5000000, 6500000), new Pnt(5750000, 6500000));
			glyph.AddSeg(new Pnt(5750000, 6500000), new Pnt(6500000, 5750000));
			glyph.AddSeg(new Pnt(6500000, 5750000), new Pnt(6500000, 2000000));
			glyph.AddSeg(new Pnt(4250000, 5750000), new Pnt(4250000, 2000000));
			_glyphs[109] = glyph;

			// character('n')
			glyph = new Glyph();
			// A stem at short height and one arch that leaves it at y = 5750000 and drops on the
			// right at x = 5500000.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2750000, 6500000));
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(4750000, 6500000));
			glyph.AddSeg(new Pnt(4750000, 6500000), new Pnt(5500000, 5750000));
			glyph.AddSeg(new Pnt(5500000, 5750000), new Pnt(5500000, 2000000));
			_glyphs[110] = glyph;

			// character('o')
			glyph = new Glyph();
			// A closed octagon spanning x 2000000 to 5500000 and y 2000000 to 6500000, with
			// corners cut by 750000.
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(2000000, 5750000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2000000, 2750000));
			glyph.AddSeg(new Pnt(2000000, 2750000), new Pnt(2750000, 2000000));
			glyph.AddSeg(new Pnt(2750000, 2000000), new Pnt(4750000, 2000000));
			glyph.AddSeg(new Pnt(4750000, 2000000), new Pnt(5500000, 2750000));
			glyph.AddSeg(new Pnt(5500000, 2750000), new Pnt(5500000, 5750000));
			glyph.AddSeg(new Pnt(5500000, 5750000), new Pnt(4750000, 6500000));
			glyph.AddSeg(new Pnt(4750000, 6500000), new Pnt(2750000, 6500000));
			_glyphs[111] = glyph;

			// character('p')
			glyph = new Glyph();
			// The bowl path ends back on the left side at y = 5750000. The stem then runs from
			// there down to y = 0, and a short stub continues up to 6500000.
			glyph.AddSeg(new Pnt(2000000, 2750000), new Pnt(2750000, 2000000));
			glyph.AddSeg(new Pnt(2750000, 2000000), new Pnt(4750000, 2000000));
			glyph.AddSeg(new Pnt(4750000, 2000000), new Pnt(5500000, 2750000));
			glyph.AddSeg(new Pnt(5500000, 2750000), new Pnt(5500000, 5750000));
			glyph.AddSeg(new Pnt(5500000, 5750000), new Pnt(4750000, 6500000));
			glyph.AddSeg(new Pnt(4750000, 6500000), new Pnt(2750000, 6500000));
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(2000000, 5750000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2000000, 0));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2000000, 6500000));
			_glyphs[112] = glyph;

			// character('q')
			glyph = new Glyph();
			// Mirror of p: the bowl runs from the lower right round to (5500000, 5750000). The
			// stem drops from there to y = 0, with a stub up to 6500000.
			glyph.AddSeg(new Pnt(5500000, 2750000), new Pnt(4750000, 2000000));
			glyph.AddSeg(new Pnt(4750000, 2000000), new Pnt(2750000, 2000000));
			glyph.AddSeg(new Pnt(2750000, 2000000), new Pnt(2000000, 2750000));
			glyph.AddSeg(new Pnt(2000000, 2750000), new Pnt(2000000, 5750000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2750000, 6500000));
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(4750000, 6500000));
			glyph.AddSeg(new Pnt(4750000, 6500000), new Pnt(5500000, 5750000));
			glyph.AddSeg(new Pnt(5500000, 5750000), new Pnt(5500000, 0));
			glyph.AddSeg(new Pnt(5500000, 5750000), new Pnt(5500000, 6500000));
			_glyphs[113] = glyph;

			// character('r')
			glyph = new Glyph();
			// The stem at short height, and a shoulder path from (5000000, 5750000) back onto the
			// stem, ending at y = 5500000.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(5000000, 5750000), new Pnt(4250000, 6500000));
			glyph.AddSeg(new Pnt(4250000, 6500000), new Pnt(2750000, 6500000));
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(2000000, 5750000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2000000, 5500000));
			_glyphs[114] = glyph;

			// character('s')
			glyph = new Glyph();
			// One eleven-stroke path from the upper right (5250000, 5750000) to the lower left
			// (2000000, 2750000), crossing at y 4750000 to 4250000.
			glyph.AddSeg(new Pnt(5250000, 5750000), new Pnt(4500000, 6500000));
			glyph.AddSeg(new Pnt(4500000, 6500000), new Pnt(2750000, 6500000));
			glyph.AddSeg(new Pnt(2750000, 6500000), new Pnt(2000000, 5750000));
			glyph.AddSeg(new Pnt(2000000, 5750000), new Pnt(2000000, 4750000));
			glyph.AddSeg(new Pnt(2000000, 4750000), new Pnt(2500000, 4250000));
			glyph.AddSeg(new Pnt(2500000, 4250000), new Pnt(4750000, 4250000));
			glyph.AddSeg(new Pnt(4750000, 4250000), new Pnt(5250000, 3750000));
			glyph.AddSeg(new Pnt(5250000, 3750000), new Pnt(5250000, 2750000));
			glyph.AddSeg(new Pnt(5250000, 2750000), new Pnt(4500000, 2000000));
			glyph.AddSeg(new Pnt(4500000, 2000000), new Pnt(2750000, 2000000));
			glyph.AddSeg(new Pnt(2750000, 2000000), new Pnt(2000000, 2750000));
			_glyphs[115] = glyph;

			// character('t')
			glyph = new Glyph();
			// A crossbar at y = 6500000, then one path from the foot (4000000, 2000000) curving
			// into a stem at x = 3000000. That stem reaches the full top line.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(4000000, 6500000));
			glyph.AddSeg(new Pnt(4000000, 2000000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(3000000, 2500000));
			glyph.AddSeg(new Pnt(3000000, 2500000), new Pnt(3000000, 10000000));
			_glyphs[116] = glyph;

			// character('u')
			glyph = new Glyph();
			// One path down the left, round the bottom and up the right to y = 6500000. The last
			// stroke extends the right side from y = 3000000 down to the bottom line.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(2000000, 2750000));
			glyph.AddSeg(new Pnt(2000000, 2750000), new Pnt(2750000, 2000000));
			glyph.AddSeg(new Pnt(2750000, 2000000), new Pnt(4750000, 2000000));
			glyph.AddSeg(new Pnt(4750000, 2000000), new Pnt(5500000, 2750000));
			glyph.AddSeg(new Pnt(5500000, 2750000), new Pnt(5500000, 6500000));
			glyph.AddSeg(new Pnt(5500000, 3000000), new Pnt(5500000, 2000000));
			_glyphs[117] = glyph;

			// character('v')
			glyph = new Glyph();
			// Two strokes meeting at the bottom point (3500000, 2000000), at short height.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(3500000, 2000000));
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(5000000, 6500000));
			_glyphs[118] = glyph;

			// character('w')
			glyph = new Glyph();
			// A four-stroke zigzag with bottom points at x = 3250000 and 5250000 and a middle peak
			// at y = 6500000.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(3250000, 2000000));
			glyph.AddSeg(new Pnt(3250000, 2000000), new Pnt(4250000, 6500000));
			glyph.AddSeg(new Pnt(4250000, 6500000), new Pnt(5250000, 2000000));
			glyph.AddSeg(new Pnt(5250000, 2000000), new Pnt(6500000, 6500000));
			_glyphs[119] = glyph;

			// character('x')
			glyph = new Glyph();
			// Two diagonals across the box x 2000000 to 5000000, y 2000000 to 6500000.
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(5000000, 6500000));
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(5000000, 2000000));
			_glyphs[120] = glyph;

			// character('y')
			glyph = new Glyph();
			// The two arms meet at (3750000, 2000000). From that point the tail continues down to
			// y = 0 and turns left to (2500000, 0).
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(3750000, 2000000));
			glyph.AddSeg(new Pnt(3750000, 2000000), new Pnt(5250000, 6500000));
			glyph.AddSeg(new Pnt(3750000, 2000000), new Pnt(3250000, 250000));
			glyph.AddSeg(new Pnt(3250000, 250000), new Pnt(3000000, 0));
			glyph.AddSeg(new Pnt(3000000, 0), new Pnt(2500000, 0));
			_glyphs[121] = glyph;

			// character('z')
			glyph = new Glyph();
			// One path: top bar, diagonal, bottom bar, each 3250000 wide, at short height.
			glyph.AddSeg(new Pnt(2000000, 6500000), new Pnt(5250000, 6500000));
			glyph.AddSeg(new Pnt(5250000, 6500000), new Pnt(2000000, 2000000));
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(5250000, 2000000));
			_glyphs[122] = glyph;

			// character('{')
			glyph = new Glyph();
			// One six-stroke brace from the bottom (3500000, 2000000) to the top, pointing left at
			// (2000000, 6000000).
			glyph.AddSeg(new Pnt(3500000, 2000000), new Pnt(2750000, 2750000));
			glyph.AddSeg(new Pnt(2750000, 2750000), new Pnt(2750000, 5250000));
			glyph.AddSeg(new Pnt(2750000, 5250000), new Pnt(2000000, 6000000));
			glyph.AddSeg(new Pnt(2000000, 6000000), new Pnt(2750000, 6750000));
			glyph.AddSeg(new Pnt(2750000, 6750000), new Pnt(2750000, 9250000));
			glyph.AddSeg(new Pnt(2750000, 9250000), new Pnt(3500000, 10000000));
			_glyphs[123] = glyph;

			// character('|')
			glyph = new Glyph();
			// A single stroke at x = 2500000 from the bottom line up to 9750000, stopping short of
			// the top line.
			glyph.AddSeg(new Pnt(2500000, 2000000), new Pnt(2500000, 9750000));
			_glyphs[124] = glyph;

			// character('}')
			glyph = new Glyph();
			// Mirror of the opening brace, pointing right at (3500000, 6000000).
			glyph.AddSeg(new Pnt(2000000, 2000000), new Pnt(2750000, 2750000));
			glyph.AddSeg(new Pnt(2750000, 2750000), new Pnt(2750000, 5250000));
			glyph.AddSeg(new Pnt(2750000, 5250000), new Pnt(3500000, 6000000));
			glyph.AddSeg(new Pnt(3500000, 6000000), new Pnt(2750000, 6750000));
			glyph.AddSeg(new Pnt(2750000, 6750000), new Pnt(2750000, 9250000));
			glyph.AddSeg(new Pnt(2750000, 9250000), new Pnt(2000000, 10000000));
			_glyphs[125] = glyph;

			// character('~')
			glyph = new Glyph();
			// One five-stroke wave between y = 8250000 and 9250000, starting at x = 2000000 and
			// ending at x = 5500000.
			glyph.AddSeg(new Pnt(2000000, 8750000), new Pnt(2750000, 9250000));
			glyph.AddSeg(new Pnt(2750000, 9250000), new Pnt(3250000, 9250000));
			glyph.AddSeg(new Pnt(3250000, 9250000), new Pnt(4250000, 8250000));
			glyph.AddSeg(new Pnt(4250000, 8250000), new Pnt(4750000, 8250000));
			glyph.AddSeg(new Pnt(4750000, 8250000), new Pnt(5500000, 8750000));
			_glyphs[126] = glyph;
		}

		#endregion

		#region Methods

		/// <summary>
		///		Gets an extent from a string
		/// </summary>
		/// <param name="text">Text string</param>
		/// <param name="textHeight">Height of characters</param>
		/// <param name="loc">Location</param>
		/// <param name="rotation">Rotation angle (radians)</param>
		/// <param name="mirrored">Mirrored flag (visible backwards)</param>
		/// <returns>Extent rectangle</returns>
		public static Rct GetExtent(string text, int textHeight, Pnt loc, double rotation, bool mirrored) {
			// The pen position for the next glyph. Only X changes, so every glyph is placed on the
			// same line at Y = 0.
			Pnt		upperLeft = new Pnt(0, 0);
			// A default Rct is the result for null text, and also for text with no drawable
			// characters, since then nothing is merged into it.
			Rct		rectangle = new Rct();

			// Make sure that there's a text string
			if (text == null) {
				// The null check has to come before either branch. GetTextSegs iterates the string
				// with foreach, which would throw on null.
				return rectangle;
			}

			// Convert height to inches
			double fHeight = Geom.UnitToInch(textHeight);

			// The exact comparison with 0.0 picks the branch. Any nonzero angle, however small,
			// takes the segment-based branch, which bounds only stroke endpoints. The unrotated
			// branch instead merges each glyph's GetCellRect, so the two branches need not give
			// the same box at angles near zero.
			if (rotation == 0.0) {
				// Go through each character in "text" and get all of the extents
				foreach (char c in text) {
					// Characters of code 128 or more are skipped, and so are codes 0 to 31 and
					// 127, whose slots are null. Skipped characters add neither area nor advance.
					// The c >= 0 test always holds for a char.
					if ((c >= 0 && c < 128) && (_glyphs[c] != null)) {
						// Get the cell rectangle for the glyph
						Rct cellRect = _glyphs[c].GetCellRect(fHeight, upperLeft);

						// Merge the rectangle with the others
						rectangle.Union(cellRect);

						// Move on to th next character
						upperLeft.X += _glyphs[c].CharWidth;
					}
				}

				// Mirror the rectangle
				if (mirrored == true) {
					// Mirroring happens about x = 0, before the translation to loc, matching the
					// order GetTextSegs uses. Negating both sides leaves Left greater than Right:
					// Left 2 and Right 10 become -2 and -10. That reversed state is what Sanitize
					// is called on next.
					rectangle.Left = -rectangle.Left;
					rectangle.Right = -rectangle.Right;

					// Sanitize the rectangle
					rectangle.Sanitize();
				}

				// Move the rectangle to the location
				rectangle.Translate(loc);
			} else {
				// Get the angled text segments
				List<Seg> segList = GetTextSegs(text, textHeight, loc, rotation, mirrored);

				// Combine the extents from all of the segments
				foreach (Seg seg in segList) {
					// Both endpoints of every segment are merged. The segments are already
					// rotated, mirrored and translated, so this branch needs no translation of its
					// own.
					rectangle.Union(seg.P1);
					rectangle.Union(seg.P2);
				}
			}
			// In the unrotated branch the rectangle has already been moved to loc; in the rotated
			// branch the segments carried the offset.
			return rectangle;
		}

		/// <summary>
		///		Get the width of a string in stroked font
		/// </summary>
		/// <param name="text">Text string</param>
		/// <param name="textHeight">Height of characters</param>
		/// <returns>Width of the string</returns>
		public static int GetStringWidth(string text, int textHeight) {
			// Measured at the origin with no rotation or mirroring, so the unrotated
			// cell-rectangle branch is always the one used. Null text returns the width of a
			// default Rct, and so does text whose characters are all skipped.
			Rct extent = GetExtent(text, textHeight, new Pnt(0, 0), 0.0, false);
			// The result covers the union of the cell rectangles, not just the ink, so it includes
			// whatever margin GetCellRect builds into each cell.
			return extent.Width;
		}

		/// <summary>
		///		Convert text into a list of line segments
		/// </summary>
		/// <param name="text">Text string</param>
		/// <param name="textHeight">Height of characters</param>
		/// <param name="loc">Location</param>
		/// <param name="rotation">Rotation angle (radians)</param>
		/// <param name="mirrored">Mirrored flag (backwards)</param>
		public static List<Seg> GetTextSegs(string text, int textHeight, Pnt loc,
		      double rotation, bool mirrored) {
			// Convert height to inches
			double fHeight = Geom.UnitToInch(textHeight);

			// Start upper left
			List<Seg> segList = new List<Seg>();
			// The pen starts at the origin. Placement at loc happens only in the last loop, so
			// rotation and mirroring act on text whose first glyph sits at the origin.
			Pnt upperLeft = new Pnt(0, 0);

			// Go through each character
			foreach (char c in text) {
				// The same character filter as GetExtent, so both methods skip the same characters
				// and advance identically. Unlike GetExtent, there is no null guard here, so text
				// must not be null.
				if ((c >= 0 && c < 128) && (_glyphs[c] != null)) {
					// Each glyph's segments are generated already positioned at the current pen
					// position and scaled by fHeight. The pen then advances by the glyph's
					// CharWidth.
					segList.AddRange(_glyphs[c].GetSegs(fHeight, upperLeft));
					upperLeft.X += _glyphs[c].CharWidth;
				}
			}

			// Rotate, mirror and move
			foreach (Seg seg in segList) {
				// Rotation is skipped only for an exact zero angle. The transforms run per segment
				// in a fixed order: rotate, then mirror, then translate.
				if (rotation != 0.0) {
					seg.Rotate(rotation);
				}

				// Mirroring after rotating is not the same as mirroring first: a mirror flips the
				// sense of the turn. So reordering these two calls would change where angled,
				// mirrored text lands.
				if (mirrored == true) {
					seg.Mirror();
				}

				// Translation comes last so that loc is the fixed anchor of the text, whatever
				// rotation and mirroring did around the origin.
				seg.Translate(loc);
			}

			// The caller gets one list of the segments produced for all glyphs, in character
			// order, with every transform already applied.
			return segList;
		}
		#endregion

		#region Fields

		/// <summary>
		/// One slot per character code below 128, filled only by the static constructor. A null
		/// slot means the character has no glyph and is skipped by both layout methods.
		/// </summary>
		private static Glyph[] _glyphs;

		#endregion

	}
}
