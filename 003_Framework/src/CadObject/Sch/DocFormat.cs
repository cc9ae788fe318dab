/*
 * Holds a fixed table of named paper sizes in inches, with an empty Custom entry first, and
 * converts between those entries, their display text and page sizes in the program's internal
 * units. The static constructor builds DocFormatList once. GetDocFormat then indexes that list by
 * the numeric value of a DocFormatCode, so list position and code value must stay in step.
 * FindDocFormat looks an entry up by its exact name. FindDocFormatCode goes the other way, from a
 * page size in internal units back to a code, and falls back to Custom when no listed size
 * matches.
 */
using System.Collections.Generic;
using Geom;

namespace Framework.CadObject.Sch
{
  public class DocFormat
  {
    /// <summary>
    /// A shared, publicly writable table. The lookup methods return its entries by reference, so
    /// changing a property on one changes it for every caller. Its 41 entries sit at indices 0 to
    /// 40, which is the range FindDocFormatCode walks.
    /// </summary>
    public static List<DocFormat> DocFormatList;

    static DocFormat()
    {
      // Order matters here: each entry's index must equal the numeric value of its FormatCode,
      // because GetDocFormat and FindDocFormatCode cast between the two. Every size is given in
      // landscape, with width not less than height. A and Letter share 11 x 8.5, and B and Tabloid
      // share 17 x 11.
      DocFormatList = new List<DocFormat>
      {
        new DocFormat
        {
          // Zero width marks the Custom entry; GetDisplayString tests for it and shows the name
          // alone.
          WidthInches = 0.0,
          HeightInches = 0.0,
          FormatCode = DocFormatCode.Custom,
          FormatName = "<Custom>"
        },
        new DocFormat
        {
          WidthInches = 11.0,
          HeightInches = 8.5,
          FormatCode = DocFormatCode.A,
          FormatName = "A"
        },
        new DocFormat
        {
          WidthInches = 17.0,
          HeightInches = 11.0,
          FormatCode = DocFormatCode.B,
          FormatName = "B"
        },
        new DocFormat
        {
          WidthInches = 22.0,
          HeightInches = 17.0,
          FormatCode = DocFormatCode.C,
          FormatName = "C"
        },
        new DocFormat
        {
          WidthInches = 34.0,
          HeightInches = 22.0,
          FormatCode = DocFormatCode.D,
          FormatName = "D"
        },
        new DocFormat
        {
          WidthInches = 44.0,
          HeightInches = 34.0,
          FormatCode = DocFormatCode.E,
          FormatName = "E"
        },
        new DocFormat
        {
          WidthInches = 12.0,
          HeightInches = 9.0,
          FormatCode = DocFormatCode.ARCH_A,
          FormatName = "ARCH A"
        },
        new DocFormat
        {
          WidthInches = 18.0,
          HeightInches = 12.0,
          FormatCode = DocFormatCode.ARCH_B,
          FormatName = "ARCH B"
        },
        new DocFormat
        {
          WidthInches = 24.0,
          HeightInches = 18.0,
          FormatCode = DocFormatCode.ARCH_C,
          FormatName = "ARCH C"
        },
        new DocFormat
        {
          WidthInches = 36.0,
          HeightInches = 24.0,
          FormatCode = DocFormatCode.ARCH_D,
          FormatName = "ARCH D"
        },
        new DocFormat
        {
          WidthInches = 48.0,
          HeightInches = 36.0,
          FormatCode = DocFormatCode.ARCH_E,
          FormatName = "ARCH E"
        },
        new DocFormat
        {
          WidthInches = 42.0,
          HeightInches = 30.0,
          FormatCode = DocFormatCode.ARCH_E1,
          FormatName = "ARCH E1"
        },
        new DocFormat
        {
          WidthInches = 38.0,
          HeightInches = 26.0,
          FormatCode = DocFormatCode.ARCH_E2,
          FormatName = "ARCH E2"
        },
        new DocFormat
        {
          WidthInches = 39.0,
          HeightInches = 27.0,
          FormatCode = DocFormatCode.ARCH_E3,
          FormatName = "ARCH E3"
        },
        new DocFormat
        {
          WidthInches = 46.81,
          HeightInches = 33.11,
          FormatCode = DocFormatCode.A0,
          FormatName = "A0"
        },
        new DocFormat
        {
          WidthInches = 33.11,
          HeightInches = 23.39,
          FormatCode = DocFormatCode.A1,
          FormatName = "A1"
        },
        new DocFormat
        {
          WidthInches = 23.39,
          HeightInches = 16.54,
          FormatCode = DocFormatCode.A2,
          FormatName = "A2"
        },
        new DocFormat
        {
          WidthInches = 16.54,
          HeightInches = 11.69,
          FormatCode = DocFormatCode.A3,
          FormatName = "A3"
        },
        new DocFormat
        {
          WidthInches = 11.69,
          HeightInches = 8.27,
          FormatCode = DocFormatCode.A4,
          FormatName = "A4"
        },
        new DocFormat
        {
          WidthInches = 8.27,
          HeightInches = 5.83,
          FormatCode = DocFormatCode.A5,
          FormatName = "A5"
        },
        new DocFormat
        {
          WidthInches = 55.67,
          HeightInches = 39.37,
          FormatCode = DocFormatCode.B0,
          FormatName = "B0"
        },
        new DocFormat
        {
          WidthInches = 39.37,
          HeightInches = 27.83,
          FormatCode = DocFormatCode.B1,
          FormatName = "B1"
        },
        new DocFormat
        {
          WidthInches = 27.83,
          HeightInches = 19.69,
          FormatCode = DocFormatCode.B2,
          FormatName = "B2"
        },
        new DocFormat
        {
          WidthInches = 19.69,
          HeightInches = 13.9,
          FormatCode = DocFormatCode.B3,
          FormatName = "B3"
        },
        new DocFormat
        {
          WidthInches = 13.9,
          HeightInches = 9.84,
          FormatCode = DocFormatCode.B4,
          FormatName = "B4"
        },
        new DocFormat
        {
          WidthInches = 9.84,
          HeightInches = 6.93,
          FormatCode = DocFormatCode.B5,
          FormatName = "B5"
        },
        new DocFormat
        {
          WidthInches = 51.06,
          HeightInches = 36.1,
          FormatCode = DocFormatCode.C0,
          FormatName = "C0"
        },
        new DocFormat
        {
          WidthInches = 36.1,
          HeightInches = 25.51,
          FormatCode = DocFormatCode.C1,
          FormatName = "C1"
        },
        new DocFormat
        {
          WidthInches = 25.51,
          HeightInches = 18.03,
          FormatCode = DocFormatCode.C2,
          FormatName = "C2"
        },
        new DocFormat
        {
          WidthInches = 18.03,
          HeightInches = 12.76,
          FormatCode = DocFormatCode.C3,
          FormatName = "C3"
        },
        new DocFormat
        {
          WidthInches = 12.76,
          HeightInches = 9.02,
          FormatCode = DocFormatCode.C4,
          FormatName = "C4"
        },
        new DocFormat
        {
          WidthInches = 9.02,
          HeightInches = 6.38,
          FormatCode = DocFormatCode.C5,
          FormatName = "C5"
        },
        new DocFormat
        {
          WidthInches = 57.32,
          HeightInches = 40.55,
          FormatCode = DocFormatCode.JIS_B0,
          FormatName = "JIS B0"
        },
        new DocFormat
        {
          WidthInches = 40.55,
          HeightInches = 28.66,
          FormatCode = DocFormatCode.JIS_B1,
          FormatName = "JIS B1"
        },
        new DocFormat
        {
          WidthInches = 28.66,
          HeightInches = 20.28,
          FormatCode = DocFormatCode.JIS_B2,
          FormatName = "JIS B2"
        },
        new DocFormat
        {
          WidthInches = 20.28,
          HeightInches = 14.33,
          FormatCode = DocFormatCode.JIS_B3,
          FormatName = "JIS B3"
        },
        new DocFormat
        {
          WidthInches = 14.33,
          HeightInches = 10.12,
          FormatCode = DocFormatCode.JIS_B4,
          FormatName = "JIS B4"
        },
        new DocFormat
        {
          WidthInches = 10.12,
          HeightInches = 7.17,
          FormatCode = DocFormatCode.JIS_B5,
          FormatName = "JIS B5"
        },
        new DocFormat
        {
          WidthInches = 11.0,
          HeightInches = 8.5,
          FormatCode = DocFormatCode.Letter,
          FormatName = "Letter"
        },
        new DocFormat
        {
          WidthInches = 14.0,
          HeightInches = 8.5,
          FormatCode = DocFormatCode.Legal,
          FormatName = "Legal"
        },
        new DocFormat
        {
          WidthInches = 17.0,
          HeightInches = 11.0,
          FormatCode = DocFormatCode.Tabloid,
          FormatName = "Tabloid"
        }
      };
    }

    /// <summary>
    /// Wherever a size leaves this class, it is converted from inches to internal units with
    /// Geom.InchToUnit.
    /// </summary>
    public double WidthInches { get; set; }

    public double HeightInches { get; set; }

    public string FormatName { get; set; }

    public DocFormatCode FormatCode { get; set; }

    /// <summary>
    /// For Custom the text is the bare name. Otherwise it is the name followed by width and height
    /// in parentheses, each converted to internal units and then printed with the fractional-inch
    /// formatter.
    /// </summary>
    public string GetDisplayString()
    {
      string displayString;
      if (WidthInches == 0.0)
      {
        displayString = FormatName;
      }
      else
      {
        displayString = FormatName + " (" + Geom.Geom.InchToUnit(WidthInches).ToString(Units.InchFrac) +
                        "," + Geom.Geom.InchToUnit(HeightInches).ToString(Units.InchFrac) + ")";
      }
      return (displayString);
    }

    /// <summary>
    /// Width becomes X and height becomes Y, both in internal units; the Custom entry gives a zero
    /// size.
    /// </summary>
    public Pnt GetPageSize()
    {
      return new Pnt(Geom.Geom.InchToUnit(WidthInches), Geom.Geom.InchToUnit(HeightInches));
    }

    /// <summary>
    /// A plain index lookup with no range check: a code whose value lies outside 0 to 40 throws
    /// ArgumentOutOfRangeException from the list indexer. The result is the shared table entry, not
    /// a copy.
    /// </summary>
    public static DocFormat GetDocFormat(DocFormatCode code)
    {
      return DocFormatList[(int) code];
    }

    /// <summary>
    /// A linear search that compares FormatName with case-sensitive ordinal equality and returns
    /// the first match or null. Names must match exactly, so the custom entry is found only as
    /// "&lt;Custom&gt;", and the ARCH sizes need their space, as in "ARCH A".
    /// </summary>
    public static DocFormat FindDocFormat(string name)
    {
      foreach (DocFormat format in DocFormatList)
      {
         if (name == format.FormatName)
            return format;
      }
      return null;
    }

    public static DocFormatCode FindDocFormatCode(Pnt docSize)
    {
      // The loop skips index 0 (Custom) and stops at the last entry, 40. Because the first match
      // wins, 11 x 8.5 inches yields A rather than Letter, and 17 x 11 yields B rather than
      // Tabloid.
      for (int i = 1; i <= 40; i++)
      {
        DocFormat format = DocFormatList[i];
        // Each table size is converted the same way as in GetPageSize, so the page size of any
        // listed entry finds itself. The comparison uses Pnt's == operator, with width against X
        // and height against Y.
        Pnt size = new Pnt(Geom.Geom.InchToUnit(format.WidthInches), Geom.Geom.InchToUnit(format.HeightInches));
        if (size == docSize)
          return (DocFormatCode) i;
      }
      // Returned when no listed size compares equal.
      return DocFormatCode.Custom;
    }
  }
}
