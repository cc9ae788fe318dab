/*
 * Lays out a job folder for board data: the constructor creates a fixed set of subfolders under a
 * base directory and writes the matrix file. The matrix lists a single step named pcb and then the
 * layers in stack order, from top paste through top silk, top mask and top copper, any inner
 * copper, bottom copper, and on to bottom paste. The inner layer count is read from the board
 * while the matrix is written and kept in a field. All paths are joined with backslashes, so the
 * layout assumes Windows-style paths.
 */
using System.Collections.Generic;
using Framework.CadObject;
using Geom;
using Framework;

namespace SLLocalSpooler {
    class ODBOut : Emitter {
        /// <summary>
        /// The board whose layer count sizes the matrix; the constructor stores it before the
        /// matrix is written.
        /// </summary>
        PcbBoard _board;
        /// <summary>
        /// Inner copper layers: the board's layer count less top and bottom.
        /// </summary>
        int _innerLayerCount;

        void createMatrixFile(string fileName) {
            // An unset layer count reads as 0.
            _innerLayerCount = ((int?)_board[SysPropId.PcbLayerCount]).GetValueOrDefault();
            // Counts of 2 or more lose the two outer layers, so 6 layers give 4 inner; counts of 0
            // or 1 are kept as read.
            if (_innerLayerCount >= 2) {
                _innerLayerCount -= 2;
            }            
            // CreateText creates or overwrites the file, and the using block closes it once all
            // rows are written, even if a write throws.
            using (System.IO.StreamWriter sw = System.IO.File.CreateText(fileName)) {
                // The matrix opens with its one step, placed in column 1.
                sw.WriteLine("STEP {");
                sw.WriteLine("\tCOL=1");
                sw.WriteLine("\tNAME=pcb");
                sw.WriteLine("}");
                sw.WriteLine("");
                // Rows are numbered from 1 in the order written; for a 4-layer board SpTop is 1,
                // SsTop 2, SmTop 3, Top 4, Inner1 5, Inner2 6, Bot 7, SmBot 8, SsBot 9 and SpBot
                // 10.
                int row = 1;
                // Each layer is one LAYER block with the same set of keys, closed by a brace and a
                // blank line.
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SOLDER_PASTE");
                sw.WriteLine("\tNAME=SpTop");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                // The start, end, old name and add-type keys are written empty, and every layer
                // gets colour 0 and positive polarity.
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SILK_SCREEN");
                sw.WriteLine("\tNAME=SsTop");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SOLDER_MASK");
                sw.WriteLine("\tNAME=SmTop");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                // Top copper is typed SIGNAL, like the inner and bottom copper layers.
                sw.WriteLine("\tTYPE=SIGNAL");
                sw.WriteLine("\tNAME=Top");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                // Inner layers sit between Top and Bot and are named Inner1 upward; with no inner
                // layers the loop writes nothing.
                for (int innerLayerNumber = 1; innerLayerNumber <= _innerLayerCount; innerLayerNumber++ ) {
                    sw.WriteLine("LAYER {");
                    sw.WriteLine("\tROW=" + row.ToString());
                    sw.WriteLine("\tCONTEXT=BOARD");
                    sw.WriteLine("\tTYPE=SIGNAL");
                    sw.WriteLine("\tNAME=Inner" + innerLayerNumber.ToString());
                    sw.WriteLine("\tPOLARITY=POSITIVE");
                    sw.WriteLine("\tSTART_NAME=");
                    sw.WriteLine("\tEND_NAME=");
                    sw.WriteLine("\tOLD_NAME=");
                    sw.WriteLine("\tADD_TYPE=");
                    sw.WriteLine("\tCOLOR=0");
                    sw.WriteLine("}");
                    sw.WriteLine("");
                    row++;
                }
                // From here the bottom side mirrors the top in reverse: copper, mask, silk, then
                // paste.
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SIGNAL");
                sw.WriteLine("\tNAME=Bot");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SOLDER_MASK");
                sw.WriteLine("\tNAME=SmBot");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SILK_SCREEN");
                sw.WriteLine("\tNAME=SsBot");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
                sw.WriteLine("LAYER {");
                sw.WriteLine("\tROW=" + row.ToString());
                sw.WriteLine("\tCONTEXT=BOARD");
                sw.WriteLine("\tTYPE=SOLDER_PASTE");
                sw.WriteLine("\tNAME=SpBot");
                sw.WriteLine("\tPOLARITY=POSITIVE");
                sw.WriteLine("\tSTART_NAME=");
                sw.WriteLine("\tEND_NAME=");
                sw.WriteLine("\tOLD_NAME=");
                sw.WriteLine("\tADD_TYPE=");
                sw.WriteLine("\tCOLOR=0");
                sw.WriteLine("}");
                sw.WriteLine("");
                row++;
            }
        }

        /// <summary>
        /// The base directory need not exist yet; CreateDirectory makes any missing folder on the
        /// path and leaves existing ones in place.
        /// </summary>
        public ODBOut(string baseDirectory, PcbBoard board) {
            _board = board;
            string subDir = baseDirectory + "\\ext";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\fonts";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\input";
            System.IO.Directory.CreateDirectory(subDir);
            // The matrix folder must exist before its file is written, so it is created first and
            // the file is written straight after.
            subDir = baseDirectory + "\\matrix";
            System.IO.Directory.CreateDirectory(subDir);
            // The file inside has the same name as its folder.
            string matrixFile = subDir + "\\matrix";
            createMatrixFile(matrixFile);
            // The remaining folders are created empty.
            subDir = baseDirectory + "\\misc";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\output";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\stackups";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\steps";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\symbols";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\user";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\wheels";
            System.IO.Directory.CreateDirectory(subDir);
            subDir = baseDirectory + "\\whltemps";
            System.IO.Directory.CreateDirectory(subDir);
        }
    }
}
