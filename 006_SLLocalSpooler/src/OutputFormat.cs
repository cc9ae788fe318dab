/*
 * Names the spooler's output kinds; BadFormat takes the zero value.
 */
using System;

namespace SLLocalSpooler
{
    [Flags]
    public enum OutputFormat
    {
        BadFormat,
        Gerber,
        SchematicSVG,
        PCBSVG,
        SchematicPDF = 4,
    }
}
