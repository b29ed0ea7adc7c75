/*
 * Turns a tagged markup string into positioned text and line drawing on the graphics surface held
 * in gr. fControl walks the string one character at a time. It draws or measures plain text and a
 * few composed symbols, and hands each paired tag such as <M>...<m> to a handler. fMatrix and fTab
 * are two of those handlers, and fMatrix calls fControl back for every cell and row, so the
 * methods recurse into one another. They share the pen position X and Y, the extents topY,
 * bottomY, saveBottomY and MaxX, the current Font and MatrixTab, which each step advances or
 * restores. CheckAllowed stands apart: it wraps characters of an answer string that are not in
 * AllowedKeyString in <C>...<c>.
 */
namespace Syvilin {
    using System;
    using System.Collections.Generic;
    using System.Collections;
    
    public partial class clsFprint {
        
        /// <summary>
        /// Lays out rows split by ':' (or by '/' once converted) and cells split by ',' as a grid
        /// or a stacked list, then draws brackets, bars or a brace around it. GetMode comes from
        /// the calling tag: 1 for M (square brackets), 2 for W (rows stacked without column
        /// alignment, left brace), 3 for Y (rules after the first column and under the last row), 4
        /// when the content starts with "D," (plain bars). On exit Y and Font have their entry
        /// values, MatrixTab is 0 and X sits after the closing bracket.
        /// </summary>
        void fMatrix(string getString, bool printIt, int GetMode) {
            // The font is shrunk below once for each leading <n> prefix, and this saved font is
            // put back at the very end so the caller's size is unchanged.
            MWFont savFont = this.Font;
            int WhichName = 0;
            // Tests the prefixes <1> to <9> in ascending order, each against the already shortened
            // string. So "<1><3>" is consumed as two prefixes: WhichName ends at 3 and the font
            // size drops by 2. WhichName later chooses the column after which a hatched divider is
            // drawn.
            for (int i = 1; i <= 9; i++) {
                if (getString.StartsWith("<" + i + ">")) {
                    WhichName = i;
                    getString = getString.Remove(0, 3);
                    this.Font = new MWFont(this.Font.Name, (this.Font.Size - 1));
                }
            }
            // A "D," prefix forces mode 4 whatever the tag asked for, so the content is aligned as
            // in mode 1 but drawn with plain bars. The two characters are removed before splitting
            // so "D" does not become the first cell.
            if (getString.StartsWith("D,")) {
                GetMode = 4;
                getString = getString.Remove(0, 2);
            }
            // A cell left empty at the end or start of a row (",:" or ":,") gets the text "?"
            // wrapped in <C>...<c>, which fControl passes to fColor, so it still has a width and
            // prints a mark. An empty cell between two commas, or at the very start or end of the
            // string, is left as it is.
            getString = getString.Replace(",:", ",<C>?<c>:").Replace(":,", ":<C>?<c>,");
            // InMatrix is raised only on a printing pass, and only when some cell carries the
            // "|<p>" marker. The measuring passes below remove "<P>|<p>" and "<P>W|<p>" so the
            // marker adds no width to its column.
            if ((printIt & (getString.IndexOf("|<p>") > -1))) {
                this.InMatrix = true;
            }
            // Widest measured width of each column, indexed by the cell's position inside its row.
            // A row with more than 26 comma-separated cells would index past the end and throw
            // IndexOutOfRangeException.
            int[] matWidth = new int[26];
            // Column alignment runs only for modes 1, 3 and 4; mode 2 keeps its cells inline.
            if (((GetMode == 1) | (GetMode == 3) | (GetMode == 4))) {
                string[] allString = null;
                // Measuring through fControl advances X for every cell, so the start position is
                // kept here and restored once the aligned string is built.
                int saveX = Convert.ToInt32(this.X);
                // Rows may hold different numbers of cells; each column's width is the maximum
                // over the rows that reach that column.
                allString = getString.Split(":".ToCharArray());
                for (int i = 0; (i <= (allString.Length - 1)); i++) {
                    string[] getPart = allString[i].Split(",".ToCharArray());
                    for (int j = 0; (j <= (getPart.Length - 1)); j++) {
                        // Measures one cell with printIt false. fControl returns the horizontal
                        // advance in v.X (X after minus X before), so the absolute position does
                        // not matter. The pointer markers are removed first so only the visible
                        // content counts.
                        MWPoint v = this.fControl(getPart[j].Replace("<P>|<p>", "").Replace("<P>W|<p>", ""), false, false);
                        int currentdotwidth = v.X;
                        matWidth[j] = Math.Max(matWidth[j], currentdotwidth);
                    }
                }
                string newgetString = "";
                // The second pass rebuilds the content as one '/'-separated string. Each cell is
                // framed by relative tabs of the form <T>Pn<t>, which fTab turns into "add n to
                // X", so every cell is centred in its column.
                for (int i = 0; (i <= (allString.Length - 1)); i++) {
                    string[] getPart = allString[i].Split(",".ToCharArray());
                    for (int j = 0; (j <= (getPart.Length - 1)); j++) {
                        MWPoint v = this.fControl(getPart[j].Replace("<P>|<p>", "").Replace("<P>W|<p>", ""), false, false);
                        int currentdotwidth = v.X;
                        // Left padding is half of the spare width, rounded down by integer
                        // division. With a column width of 40 and a cell width of 25 the cell is
                        // preceded by <T>P7<t>.
                        newgetString = (newgetString + ("<T>P" 
                                        + (Convert.ToString((matWidth[j] - currentdotwidth)/2) + ("<t>" + getPart[j]))));
                        if ((j < (getPart.Length - 1))) {
                            // After every cell except the last one in its row comes the rest of
                            // the spare width plus a gap of 15. Continuing the example: 40 - 25 -
                            // 7 + 15 = 23. The last cell gets no trailing tab.
                            newgetString = (newgetString + ("<T>P" 
                                            + (Convert.ToString((matWidth[j] 
                                                                - currentdotwidth 
                                                                - ((matWidth[j] - currentdotwidth)/2) + 15)) + "<t>")));
                        }
                    }
                    // Rows are joined with '/', the separator the layout code below splits on.
                    if ((i < (allString.Length - 1))) {
                        newgetString = (newgetString + "/");
                    }
                }
                getString = newgetString;
                this.X = saveX;
                // Every capital 'X' in the aligned string, cell text included, becomes a space
                // after the widths were measured. Such a cell keeps the column space measured for
                // an 'X' but prints blank.
                getString = getString.Replace("X", " ");
            }
            // Mode 2 does no alignment. ':' becomes the row separator '/', each comma gets a
            // following space, and every occurrence of "for" is padded with two spaces on each
            // side.
            if ((GetMode == 2)) {
                getString = getString.Replace(":", "/");
                getString = getString.Replace(",", ", ");
                getString = getString.Replace("for", "  for  ");
            }
            string[] pieces = null;
            int k;
            float rootX;
            float rootY;
            string newString = "";
            int currentLevel = 0;
            int numLines = 1;
            int totalLevels = 0;
            // With fractions present, a '/' inside an <F>...<f> pair must not split rows. The
            // string is rebuilt with such slashes hidden behind a <TEMP> marker, and numLines is
            // counted at the same time. Without <F> every '/' is a row break.
            if ((getString.IndexOf("<F>") >= 0)) {
                k = 0;
                for (k = 0; (k 
                            <= (getString.Length - 1)); k++) {
                    // A character counts as a tag letter only when it sits between '<' and '>';
                    // <F> raises the nesting level and <f> lowers it. The first and last
                    // characters are never tested, which keeps k - 1 and k + 1 in range.
                    if ((((k > 0) & (k < (getString.Length - 1))) 
                                && ((getString.Substring((k - 1), 1) == "<") 
                                & (getString.Substring((k + 1), 1) == ">")))) {
                        if ((getString.Substring(k, 1) == "F")) {
                            currentLevel = (currentLevel + 1);
                        }
                        else {
                            if ((getString.Substring(k, 1) == "f")) {
                                currentLevel = (currentLevel - 1);
                            }
                        }
                    }
                    // At level 0 a slash is a row break: numLines grows and totalLevels resets.
                    // Inside a fraction the slash is kept behind <TEMP>. numLines also grows
                    // there, but only for the first slash met at a level different from
                    // totalLevels. Example: "a/<F>b/c<f>/d" ends with numLines 4 while it splits
                    // into 3 rows.
                    if ((getString.Substring(k, 1) == "/")) {
                        if ((currentLevel > 0)) {
                            newString = (newString + "<TEMP>");
                            if ((totalLevels != currentLevel)) {
                                numLines = (numLines + 1);
                                totalLevels = currentLevel;
                            }
                        }
                        else {
                            totalLevels = 0;
                            numLines = (numLines + 1);
                        }
                    }
                    newString = (newString + getString.Substring(k, 1));
                }
                // Each hidden slash was appended right after its marker, so "<TEMP>/" collapses to
                // "<TEMP>" and the split below does not see it. The marker is turned back into '/'
                // for each row before drawing.
                getString = newString.Replace("<TEMP>/", "<TEMP>");
            }
            else {
                // Without fractions numLines is one more than the number of slashes; "a/b/c" gives
                // 3.
                if ((getString.IndexOf("/") >= 0)) {
                    k = 0;
                    for (k = 0; (k 
                                <= (getString.Length - 1)); k++) {
                        if ((getString.Substring(k, 1) == "/")) {
                            numLines = (numLines + 1);
                        }
                    }
                }
            }
            // rootY is restored at the end so the text after the matrix continues at the caller's
            // Y.
            rootY = this.Y;
            rootX = this.X;
            // Rows start one '{' width right of the current X, which leaves room for the left
            // bracket or brace drawn later between the old X and rootX.
            rootX = (rootX + this.gr.MeasureString("{", this.Font).Width);
            pieces = getString.Split("/".ToCharArray());
            k = 0;
            for (k = 0; (k 
                        <= (pieces.Length - 1)); k++) {
                // An empty row, as from "a//b", becomes a single space so it is still measured,
                // laid out and counted as a row.
                if ((pieces[k] == "")) {
                    pieces[k] = " ";
                }
                pieces[k] = pieces[k].Replace("<TEMP>", "/");
            }
            // Moves the block up by half of (numLines - 1) row heights, using the first row's
            // height, so the rows are centred on the entry Y. With 3 lines and a height of 20 the
            // first row starts 20 above rootY.
            this.Y = (this.Y 
                        - ((this.gr.MeasureString(pieces[0], this.Font).Height 
                            * ((numLines - 1) * Convert.ToSingle(0.5)))));
            // topY only moves up here, so an enclosing layout learns the matrix's top edge.
            this.topY = Math.Min(this.topY, this.Y);
            this.X = rootX;
            float printTopY = 0;
            float printBottomY = 0;
            // With a single row printBottomY keeps this pre-loop Y, because the loop below records
            // a bottom only for the last row when k > 0.
            printBottomY = this.Y;
            float maxRootX = this.X;
            k = 0;
            for (k = 0; (k 
                        <= (pieces.Length - 1)); k++) {
                // Rows with nested fractions get extra room: Y is pushed down by half of
                // (fracLevels - 1) row heights before the row is drawn and again after it. A row
                // with 3 levels and a height of 20 gets 20 above and 20 below.
                int fracLevels = this.GetFractionLevels(pieces[k]);
                this.Y = (this.Y 
                            + (this.gr.MeasureString(pieces[k], this.Font).Height 
                                * ((fracLevels - 1) * Convert.ToSingle(0.5))));
                // printTopY and printBottomY are the Y values of the first and last rows after
                // that shift. They are set only when printing, and all bracket lines are placed
                // from them.
                if (((k == 0) & printIt)) {
                    printTopY = this.Y;
                }
                else {
                    if (((k == (pieces.Length - 1)) & printIt)) {
                        printBottomY = this.Y;
                    }
                }
                // MatrixTab is taken from the current X whenever it is 0 at the start of a row.
                // fTab uses it as the origin of its absolute tab stops while the matrix is laid
                // out.
                if ((this.MatrixTab == 0)) {
                    this.MatrixTab = Convert.ToInt32(this.X);
                }
                // Lays out the row through fControl with the caller's printIt. This leaves X at
                // the row's right end, and maxRootX keeps the widest row.
                this.fControl(pieces[k], printIt, false);
                maxRootX = Math.Max(maxRootX, this.X);
                this.Y = (this.Y 
                            + (this.gr.MeasureString(pieces[k], this.Font).Height 
                                * ((fracLevels - 1) * Convert.ToSingle(0.5))));
                // Between rows Y moves down one row height, bottomY follows the row just placed,
                // and X returns to rootX so every row starts at the same left edge.
                if ((k < (pieces.Length - 1))) {
                    this.Y = (this.Y + this.gr.MeasureString(pieces[k], this.Font).Height);
                    this.bottomY = this.Y;
                    this.X = rootX;
                }
            }
            // X ends one '{' width past the widest row. The right bracket is drawn half a width
            // back from there.
            this.X = (maxRootX + this.gr.MeasureString("{", this.Font).Width);
            // bottomY also covers half a font size below the last row. The saved bottoms only ever
            // grow, so an enclosing layout sees the lowest point reached.
            this.bottomY = Math.Max(this.bottomY, (this.Y + (this.Font.Size * Convert.ToSingle(0.5))));
            this.saveBottomY = Math.Max(this.bottomY, this.saveBottomY);
            this.SaveRootBottomY = Math.Max(this.bottomY, this.SaveRootBottomY);
            // Y returns to its entry value, so the matrix stays centred on the line and does not
            // push the following text down.
            this.Y = rootY;
            this.SaveRootTopY = Math.Min(this.SaveRootTopY, this.topY);
            if (printIt) {
                float factorAdjust = 0;
                MWPen v;
                // BagatrixFont gets an anti-aliased pen of width 2 and no extent adjustment. Other
                // fonts use a width-1 pen and a factorAdjust of 0.18, which stretches each bracket
                // line a little further up and down.
                if ((this.Font.Name == "BagatrixFont")) {
                    this.gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                    v = new MWPen(this.whichBrush, 2);
                }
                else {
                    v = new MWPen(this.whichBrush, 1);
                    factorAdjust = Convert.ToSingle(0.18);
                }
                if (((GetMode == 1) | (GetMode == 4))) {
                    // Left bar at half a '{' width left of rootX. It starts H*(0.2 - factorAdjust)
                    // above printTopY and ends H*(0.8 + factorAdjust) below printBottomY, where H
                    // is the measured height of the whole string. With H = 20 that is 0.4 above
                    // and 19.6 below for other fonts, and 4 above and 16 below for BagatrixFont.
                    this.gr.DrawLine(v, (rootX 
                                    - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printTopY 
                                    - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                        * (0.2 - factorAdjust)))), (rootX 
                                    - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printBottomY 
                                    + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                        * (0.8 + factorAdjust)))));
                    // With a <n> prefix a divider is drawn after column n. Its pen comes from a
                    // horizontal hatch brush of white and ForeColor, so the two colours alternate
                    // along the vertical line.
                    if ((WhichName > 0)) {
                        MWPen dotPen = new MWPen(new MWHatchBrush(MWHatchStyle.Horizontal, MWColor.White, this.ForeColor), 1);
                        int allFinalWidth = 0;
                        int i = 0;
                        // The divider's offset is the sum of the first n column widths plus the
                        // gap of 15 between each pair of them. Adding 7 then places it in the
                        // middle of the next gap. Widths 40 and 30 with n = 2 give 40 + 15 + 30 =
                        // 85, so the line is at rootX + 92.
                        for (i = 1; (i <= WhichName); i++) {
                            allFinalWidth = (allFinalWidth + matWidth[(i - 1)]);
                            if ((i < WhichName)) {
                                allFinalWidth = (allFinalWidth + 15);
                            }
                        }
                        float tempX1 = (rootX + (allFinalWidth + 7));
                        this.gr.DrawLine(dotPen, tempX1, (printTopY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.2 - factorAdjust)))), tempX1, (printBottomY + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.8 + factorAdjust)))));
                    }
                    // Mode 1 adds short horizontal ticks at the top and bottom of the left bar.
                    // They run right, from half to a fifth of a '{' width left of rootX, and turn
                    // the bar into a square bracket; mode 4 keeps plain bars.
                    if ((GetMode == 1)) {
                        this.gr.DrawLine(v, (rootX 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printTopY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.2 - factorAdjust)))), (rootX 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.2))), (printTopY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.2 - factorAdjust)))));
                        this.gr.DrawLine(v, (rootX 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printBottomY 
                                        + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.8 + factorAdjust)))), (rootX 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.2))), (printBottomY 
                                        + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.8 + factorAdjust)))));
                    }
                    // Right bar at half a '{' width left of the final X, with the same vertical
                    // extent as the left bar.
                    this.gr.DrawLine(v, (this.X 
                                    - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printTopY 
                                    - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                        * (0.2 - factorAdjust)))), (this.X 
                                    - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printBottomY 
                                    + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                        * (0.8 + factorAdjust)))));
                    // In mode 1 the ticks on the right bar point left, out to 0.8 of a '{' width
                    // before X, mirroring the left side.
                    if ((GetMode == 1)) {
                        this.gr.DrawLine(v, (this.X 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printTopY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.2 - factorAdjust)))), (this.X 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.8))), (printTopY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.2 - factorAdjust)))));
                        this.gr.DrawLine(v, (this.X 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.5))), (printBottomY 
                                        + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.8 + factorAdjust)))), (this.X 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.8))), (printBottomY 
                                        + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.8 + factorAdjust)))));
                    }
                }
                else {
                    // Mode 3 draws no brackets. It draws a vertical rule at rootX + matWidth[0] +
                    // 7, which is the middle of the gap after the first column. The rule ends
                    // H*(0.18 - factorAdjust) above printBottomY. For fonts other than
                    // BagatrixFont the two 0.18 terms cancel, so the rule ends exactly at
                    // printBottomY.
                    if ((GetMode == 3)) {
                        this.gr.DrawLine(v, (rootX + (matWidth[0] + 7)), (printTopY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.2 - factorAdjust)))), (rootX + (matWidth[0] + 7)), (printBottomY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.18 - factorAdjust)))));
                        // A horizontal rule runs at that same height from the foot of the vertical
                        // rule to the final X.
                        this.gr.DrawLine(v, (rootX + (matWidth[0] + 7)), (printBottomY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.18 - factorAdjust)))), this.X, (printBottomY 
                                        - Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                            * (0.18 - factorAdjust)))));
                    }
                    else {
                        //Check to see whether or not there is an actual division
                        if ((getString.IndexOf("/") == -1)) {
                            // With no '/' left after the fraction slashes were hidden, mode 2 has
                            // a single row, and a '{' glyph is drawn through the Z tag handler. X
                            // is parked 0.8 of a '{' width left of rootX for the call and restored
                            // afterwards, because fControl advances it.
                            float tempX = this.X;
                            this.X = (rootX 
                                        - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.8)));
                            this.fControl("<Z>{<z>", printIt, false);
                            this.X = tempX;
                        }
                        else {
                            // For several rows the brace is built from two quarter arcs and four
                            // lines, in the column 0.7 of a '{' width left of rootX. The top arc's
                            // box is Font.Size wide and twice as tall, centred at printTopY +
                            // 0.5H. Sweeping from 180 to 270 degrees, it starts at its leftmost
                            // point, where the first straight line begins, and curves up to the
                            // right.
                            this.gr.DrawArc(v, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (printTopY 
                                            + (Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                                    * 0.5)) - Convert.ToSingle(((this.Font.Size * 2) / 2)))), this.Font.Size, Convert.ToSingle((this.Font.Size * 2)), 
                                    180, 90);
                            // tempRootY is the midpoint between the top join (printTopY + 0.5H)
                            // and the bottom join (printBottomY + 0.4H); the brace's point sits
                            // there.
                            float tempRootY = ((printTopY 
                                        + (Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height * 0.5)) 
                                            + (printBottomY + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height * 0.4))))) 
                                        / 2);
                            // Upper straight part, stopping a quarter font size above the
                            // midpoint.
                            this.gr.DrawLine(v, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (printTopY 
                                            + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height * 0.5))), (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (tempRootY - (this.Font.Size / 4)));
                            // Upper half of the point, out to 0.9 of a '{' width left of rootX at
                            // the midpoint.
                            this.gr.DrawLine(v, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (tempRootY - (this.Font.Size / 4)), (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.9))), tempRootY);
                            // Lower half of the point, back to the 0.7 column a quarter font size
                            // below the midpoint.
                            this.gr.DrawLine(v, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.9))), tempRootY, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (tempRootY + (this.Font.Size / 4)));
                            // Lower straight part, down to the bottom join.
                            this.gr.DrawLine(v, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (tempRootY + (this.Font.Size / 4)), (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (printBottomY 
                                            + Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height * 0.4))));
                            // Bottom arc, sweeping from 90 to 180 degrees: from its lowest point
                            // to its leftmost point, which is where the lower straight part ends.
                            this.gr.DrawArc(v, (rootX 
                                            - Convert.ToSingle((this.gr.MeasureString("{", this.Font).Width * 0.7))), (printBottomY 
                                            + (Convert.ToSingle((this.gr.MeasureString(getString, this.Font).Height 
                                                    * 0.4)) - Convert.ToSingle(((this.Font.Size * 2) / 2)))), this.Font.Size, Convert.ToSingle((this.Font.Size * 2)), 
                                    90, 90);
                        }
                    }
                }
                // Smoothing is set to None for whatever is drawn next, including after the
                // BagatrixFont branch turned anti-aliasing on.
                this.gr.SmoothingMode = MWSmoothingMode.None;
            }
            if (printIt) {
                // MaxX records the rightmost printed position, here the one after the closing
                // bracket.
                this.MaxX = Math.Max(this.MaxX, this.X);
            }
            this.Font = savFont;
            // Clearing MatrixTab makes tab stops outside a matrix fall back to multiples of the
            // tab interval.
            this.MatrixTab = 0;
        }
        
        /// <summary>
        /// Handles the T tag. Content "Pn" moves X by n. Any other content is an integer tab
        /// interval, and X jumps to the next stop. A content of a single space means an interval of
        /// 92. Content that is not an integer makes Convert.ToInt32 throw FormatException.
        /// </summary>
        void fTab(string getString, bool printIt) {
            if ((getString == " ")) {
                getString = "92";
            }
            if (getString.StartsWith("P")) {
                getString = getString.Remove(0, 1);
                this.X = (this.X + Convert.ToInt32(getString));
            }
            else {
                float tempX = Convert.ToInt32(getString);
                // An interval of 0 could never step the loop below forward, so X is left
                // unchanged.
                if ((Convert.ToInt32(getString) == 0)) {
                    return;
                }
                // Stops lie at tempX, tempX + n, tempX + 2n and so on up to 5000. tempX is
                // MatrixTab inside a matrix and the interval n otherwise.
                if ((this.MatrixTab > 0)) {
                    tempX = this.MatrixTab;
                }
                int i = 0;
                // X moves to the first stop that is strictly greater than it. With n = 92, X = 100
                // and no matrix the stops are 92 and 184, so X becomes 184. With MatrixTab = 50
                // they are 50 and 142, so X becomes 142. Beyond the last stop at or below 5000, X
                // stays where it is.
                for (i = Convert.ToInt32(tempX); (i 
                            <= 5000); i = (i + Convert.ToInt32(getString))) {
                    if ((this.X < i)) {
                        this.X = i;
                        break;
                    }
                }
            }
        }
        
        void fHyperlink(string getString, bool printIt) {
        }
        
        /// <summary>
        /// Interprets one markup string from left to right, drawing at X and Y when printIt is
        /// true, and returns how far it moved. v.X is the change in X and v.Y is saveBottomY minus
        /// the starting Y, both rounded to int. Tag handlers call back into this method for their
        /// content, so layouts nest. ReturnV matters only for the N tag.
        /// </summary>
        MWPoint fControl(string getString, bool printIt, bool ReturnV = false) {
            char[] allChars = null;
            int i = default(int);
            string tempTag = null;
            // StopSpecial becomes false when the current character was handled as a special
            // operator. The final else branch then only re-arms it, so the operator is not also
            // drawn as text.
            bool StopSpecial = true;
            MWPoint v = new MWPoint();
            v.X = Convert.ToInt32(this.X);
            v.Y = Convert.ToInt32(this.Y);
            // bottomY restarts at the current Y on every call; handlers and row code push it down
            // from here.
            this.bottomY = this.Y;
            allChars = getString.ToCharArray();
            int j = 0;
            for (j = 0; (j <= (allChars.Length - 1)); j++) {
                bool fixedOrTabTag = false;
                // '*' is drawn by fDotMultiply and not as a glyph.
                if ((allChars[j].ToString() == "*")) {
                    this.fDotMultiply(printIt);
                    if ((j < allChars.Length)) {
                        StopSpecial = false;
                    }
                }
                else {
                    // Two-character operators need a following character, so they are tested only
                    // before the last index. "<=" and ">=" go to fGreatLessThan with just the
                    // first character, and "=>" goes to fChemistryArrow. j skips the second
                    // character so it is not read again.
                    if ((j <= (allChars.Length - 2))) {
                        if ((((allChars[j].ToString() == "<") | (allChars[j].ToString() == ">")) 
                                    & (allChars[(j + 1)].ToString() == "="))) {
                            this.fGreatLessThan(allChars[j].ToString(), printIt);
                            j = (j + 1);
                            if ((j < allChars.Length)) {
                                StopSpecial = false;
                            }
                        }
                        else {
                            if (((allChars[j].ToString() == "=") 
                                        & (allChars[(j + 1)].ToString() == ">"))) {
                                this.fChemistryArrow(printIt);
                                j = (j + 1);
                                if ((j < allChars.Length)) {
                                    StopSpecial = false;
                                }
                            }
                        }
                    }
                }
                if (StopSpecial) {
                    // A tag is '<', one character, '>', and that character must appear in
                    // AllTagStr. Only then is the content up to the matching closing tag
                    // collected.
                    if (((j <= (allChars.Length - 3)) 
                                && ((allChars[j].ToString() == "<") 
                                & (allChars[(j + 2)].ToString() == ">")))) {
                        tempTag = "";
                        if ((this.AllTagStr.IndexOf(allChars[(j + 1)]) >= 0)) {
                            int NumAHead = 0;
                            bool MissingTag = false;
                            // Scans forward from just after the opening tag. A nested opening tag
                            // with the same letter in upper case raises NumAHead and one in lower
                            // case lowers it, so inner pairs of the same kind are passed over. The
                            // closing tag met with NumAHead at 0 ends the scan. The closing tag
                            // must end within the string for the scan to reach it.
                            i = (j + 3);
                            for (i = (j + 3); (i 
                                        <= (getString.Length - 3)); i++) {
                                if (((allChars[i].ToString() == "<") 
                                            & (allChars[(i + 2)].ToString() == ">"))) {
                                    if ((allChars[(i + 1)].ToString() == allChars[(j + 1)].ToString().ToUpper())) {
                                        NumAHead = (NumAHead + 1);
                                    }
                                    else {
                                        if ((allChars[(i + 1)].ToString() 
                                                    == allChars[(j + 1)].ToString().ToLower())) {
                                            if ((NumAHead == 0)) {
                                                MissingTag = true;
                                                break;
                                            }
                                            NumAHead = (NumAHead - 1);
                                        }
                                    }
                                    // Every scanned character, including those of inner tags, goes
                                    // into tempTag. The handler therefore receives its content
                                    // with inner tags intact and without the closing tag.
                                    tempTag = (tempTag + allChars[i].ToString());
                                }
                                else {
                                    tempTag = (tempTag + allChars[i].ToString());
                                }
                            }
                            // MissingTag is set only when the matching close was found. If the
                            // scan ran off the end the content is discarded, and the '<' is then
                            // drawn as plain text. An empty pair such as <F><f> also yields no
                            // content and is drawn literally.
                            if ((MissingTag == false)) {
                                tempTag = "";
                            }
                        }
                        // The tag letter chooses the handler, and each handler gets the content
                        // and the caller's printIt except where noted. A letter that passes the
                        // AllTagStr test but has no branch here has its content skipped with no
                        // output.
                        if ((tempTag.Length > 0)) {
                            if ((allChars[(j + 1)].ToString() == "F")) {
                                this.fFraction(tempTag, printIt);
                            }
                            else {
                                if ((allChars[(j + 1)].ToString() == "E")) {
                                    this.fExponent(tempTag, printIt);
                                }
                                else {
                                    if ((allChars[(j + 1)].ToString() == "R")) {
                                        this.fRoot(tempTag, printIt);
                                    }
                                    else {
                                        if ((allChars[(j + 1)].ToString() == "C")) {
                                            this.fColor(tempTag, printIt);
                                        }
                                        else {
                                            if ((allChars[(j + 1)].ToString() == "P")) {
                                                this.fPointer(tempTag, printIt);
                                            }
                                            else {
                                                // For N (fSkipLine) in a plain measuring call, with
                                                // printIt and ReturnV both false, saveBottomY is
                                                // saved and put back. Measuring a cell this way does
                                                // not leave the lower extent pushed down by the
                                                // skipped line.
                                                if ((allChars[(j + 1)].ToString() == "N")) {
                                                    float SavebottomY = 0;
                                                    float SaveY = 0;
                                                    if (((printIt == false) 
                                                                & (ReturnV == false))) {
                                                        SaveY = v.Y;
                                                        SavebottomY = this.saveBottomY;
                                                    }
                                                    this.fSkipLine(tempTag, printIt);
                                                    if (((printIt == false) 
                                                                & (ReturnV == false))) {
                                                        this.saveBottomY = SavebottomY;
                                                        v.Y = Convert.ToInt32(SaveY);
                                                    }
                                                }
                                                else {
                                                    if ((allChars[(j + 1)].ToString() == "X")) {
                                                        this.fCrossOut(tempTag, printIt);
                                                    }
                                                    else {
                                                        if ((allChars[(j + 1)].ToString() == "U")) {
                                                            this.fUnderline(tempTag, printIt);
                                                        }
                                                        else {
                                                            // B content is laid out with printIt false, so it
                                                            // takes up its width without its plain text being
                                                            // drawn.
                                                            if ((allChars[(j + 1)].ToString() == "B")) {
                                                                this.fControl(tempTag, false, false);
                                                            }
                                                            else {
                                                                if ((allChars[(j + 1)].ToString() == "S")) {
                                                                    this.fSubscript(tempTag, printIt);
                                                                }
                                                                else {
                                                                    if ((allChars[(j + 1)].ToString() == "O")) {
                                                                        this.fOfX(tempTag, printIt);
                                                                    }
                                                                    else {
                                                                        // W, Y and M all go to fMatrix, as modes 2, 3 and 1;
                                                                        // mode 4 is reached only through a "D," prefix
                                                                        // inside one of them.
                                                                        if ((allChars[(j + 1)].ToString() == "W")) {
                                                                            this.fMatrix(tempTag, printIt, 2);
                                                                        }
                                                                        else {
                                                                            if ((allChars[(j + 1)].ToString() == "D")) {
                                                                                this.fLongDivide(tempTag, printIt);
                                                                            }
                                                                            else {
                                                                                // H receives the caller's printIt only when
                                                                                // CheckLinks is set; otherwise it is called with
                                                                                // printIt false.
                                                                                if ((allChars[(j + 1)].ToString() == "H")) {
                                                                                    if (this.CheckLinks) {
                                                                                        this.fHyperlink(tempTag, printIt);
                                                                                    }
                                                                                    else {
                                                                                        this.fHyperlink(tempTag, false);
                                                                                    }
                                                                                }
                                                                                else {
                                                                                    if ((allChars[(j + 1)].ToString() == "T")) {
                                                                                        this.fTab(tempTag, printIt);
                                                                                    }
                                                                                    else {
                                                                                        if ((allChars[(j + 1)].ToString() == "Y")) {
                                                                                            this.fMatrix(tempTag, printIt, 3);
                                                                                        }
                                                                                        else {
                                                                                            if ((allChars[(j + 1)].ToString() == "M")) {
                                                                                                this.fMatrix(tempTag, printIt, 1);
                                                                                            }
                                                                                            else {
                                                                                                if ((allChars[(j + 1)].ToString() == "Z")) {
                                                                                                    this.fSymbols(tempTag, printIt);
                                                                                                }
                                                                                                else {
                                                                                                    if ((allChars[(j + 1)].ToString() == "L")) {
                                                                                                        this.fLimit(tempTag, printIt);
                                                                                                    }
                                                                                                    else {
                                                                                                        if ((allChars[(j + 1)].ToString() == "A")) {
                                                                                                            this.fSummation(tempTag, printIt);
                                                                                                        }
                                                                                                        else {
                                                                                                            if ((allChars[(j + 1)].ToString() == "G")) {
                                                                                                                this.fShape(tempTag, printIt);
                                                                                                            }
                                                                                                            else {
                                                                                                                if ((allChars[(j + 1)].ToString() == "J")) {
                                                                                                                    this.fMixed(tempTag, printIt);
                                                                                                                }
                                                                                                                else {
                                                                                                                    if ((allChars[(j + 1)].ToString() == "V")) {
                                                                                                                        this.fWordProblem(tempTag, printIt);
                                                                                                                    }
                                                                                                                    else {
                                                                                                                        if ((allChars[(j + 1)].ToString() == "Q")) {
                                                                                                                            this.fFixedWidth(tempTag, printIt);
                                                                                                                        }
                                                                                                                    }
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // i stops on the '<' of the closing tag, so j = i + 2 lands on its '>'
                            // and the loop increment moves past the whole tag. fixedOrTabTag then
                            // skips the plain-text path for this position.
                            j = (i + 2);
                            fixedOrTabTag = true;
                        }
                    }
                    // Plain text is either a run of word characters collected into normalText or a
                    // single character. A run is built only when FixedWidth is off, so fixed-width
                    // text is always placed one character at a time.
                    if (((j < allChars.Length) & (fixedOrTabTag == false))) {
                        string normalText = "";
                        int k = j;
                        if ((this.FixedWidth == false)) {
                            // A run continues over letters, over the punctuation ' ! . ; , and
                            // over '-' once it holds at least 3 characters. Digits, spaces and
                            // other symbols end it.
                            while ((char.IsLetter(allChars[k]) | (("\'!.;,".IndexOf(allChars[k]) >= 0) 
                                            | ((allChars[k].ToString() == "-") 
                                            & (normalText.Length >= 3))))) {
                                // Function names are split off as words of their own. When the
                                // three characters before k, counted by absolute position in the
                                // string, spell sin, cos, tan, sec, csc, cot or log, the run may
                                // stop there, taking one more 'h' for the hyperbolic forms. In
                                // "2sinx" the run starting at 's' stops at 'x' with "sin", and in
                                // "2sinhx" with "sinh".
                                if ((k > 2)) {
                                    //Checking for trig function if not all characters are treated as one
                                    string TrigStr = (allChars[(k - 3)].ToString() + (allChars[(k - 2)].ToString() 
                                                + allChars[(k - 1)].ToString()));
                                    if (((TrigStr == "sin") 
                                                | (TrigStr == "cos") 
                                                | (TrigStr == "tan") 
                                                | (TrigStr == "sec") 
                                                | (TrigStr == "csc") 
                                                | (TrigStr == "cot") 
                                                | (TrigStr == "log"))) {
                                        //If there is another letter in the front then it could be a variable
                                        if ((k > 3)) {
                                            // When a character comes before the name, the run is
                                            // cut only if that character is neither a letter nor a
                                            // space. After a letter or a space the run reads on,
                                            // so " sinx" yields "sinx".
                                            if (((char.IsLetter(allChars[(k - 4)]) == false) 
                                                        & (allChars[(k - 4)].ToString() != " "))) {
                                                if ((allChars[k].ToString() == "h")) {
                                                    normalText = (normalText + "h");
                                                    k = (k + 1);
                                                }
                                                break;
                                            }
                                        }
                                        else {
                                            // When the name starts at index 0 (k == 3) there is
                                            // nothing before it, so the run always stops after the
                                            // name.
                                            if ((allChars[k].ToString() == "h")) {
                                                normalText = (normalText + "h");
                                                k = (k + 1);
                                            }
                                            break;
                                        }
                                    }
                                }
                                // The same cut applies to "ln". The run stops when the two
                                // characters before k are "ln" and either they open the string or
                                // the character before them is neither a letter nor a space;
                                // "3lnx" yields "ln".
                                if (((k > 1) 
                                            && ((allChars[(k - 2)].ToString() + allChars[(k - 1)].ToString()) == "ln") 
                                            && ((k <= 2) 
                                            || ((char.IsLetter(allChars[(k - 3)]) == false) & (allChars[(k - 3)].ToString() != " "))))) {
                                    break;
                                }
                                normalText = (normalText + allChars[k].ToString());
                                k = (k + 1);
                                if ((k >= allChars.Length)) {
                                    break;
                                }
                            }
                        }
                        // When measuring, j jumps to the run's last character here. When printing,
                        // the same jump happens after the run is drawn.
                        if (((printIt == false) 
                                    & !string.IsNullOrEmpty(normalText))) {
                            j = (j + (normalText.Length - 1));
                        }
                        // In fixed-width mode the FixedWidthSize advance is split: a quarter
                        // before the glyph and three quarters after it, so each character sits a
                        // quarter of a cell in.
                        if ((this.FixedWidth == true)) {
                            this.X = (this.X + (this.FixedWidthSize * Convert.ToSingle(0.25)));
                        }
                        if (printIt) {
                            // The characters ` \ $ { @ } are drawn as themselves only in
                            // BagatrixFont. In other fonts each one is composed from ordinary
                            // glyphs of a substitute sans-serif font of the same size.
                            if (((allChars[j].ToString() == "`") 
                                        | (allChars[j].ToString() == "\\") 
                                        | (allChars[j].ToString() == "$") 
                                        | (allChars[j].ToString() == "{") 
                                        | (allChars[j].ToString() == "@") 
                                        | (allChars[j].ToString() == "}"))) {
                                if ((this.Font.Name == "BagatrixFont")) {
                                    this.gr.DrawString(allChars[j].ToString(), this.Font, this.whichBrush, this.X, this.Y);
                                }
                                else {
                                    MWFont SymFont = new MWFont("Microsoft Sans Serif", this.Font.Size);
                                    // '\' is a '+' with an '_' drawn 0.12 of the '+' height
                                    // higher, overlapping it.
                                    if ((allChars[j].ToString() == "\\")) {
                                        this.gr.DrawString("+", SymFont, this.whichBrush, this.X, this.Y);
                                        this.gr.DrawString("_", SymFont, this.whichBrush, this.X, (this.Y - (this.gr.MeasureString("+", SymFont).Height * Convert.ToSingle(0.12))));
                                    }
                                    else {
                                        // '`' is a '~' lowered by an eighth of its height, with
                                        // two short vertical strokes through it. At size 8 the
                                        // strokes are width-1 lines at 0.48 and 0.68 of the '~'
                                        // width; at other sizes they are two 'I' glyphs at three
                                        // quarters size.
                                        if ((allChars[j].ToString() == "`")) {
                                            this.gr.DrawString("~", SymFont, this.whichBrush, this.X, (this.Y + (this.gr.MeasureString("~", SymFont).Height * Convert.ToSingle(0.125))));
                                            MWFont SymFont2 = new MWFont(SymFont.FontFamily, (SymFont.Size * Convert.ToSingle(0.75)));
                                            if ((SymFont.Size == 8)) {
                                                this.gr.DrawLine(new MWPen(this.whichBrush, 1), Convert.ToSingle((this.X + (this.gr.MeasureString("~", SymFont).Width * 0.48))), Convert.ToSingle((this.Y + (this.gr.MeasureString("i", SymFont).Height * 0.38))), Convert.ToSingle((this.X + (this.gr.MeasureString("~", SymFont).Width * 0.48))), Convert.ToSingle((this.Y + (this.gr.MeasureString("i", SymFont).Height * 0.75))));
                                                this.gr.DrawLine(new MWPen(this.whichBrush, 1), Convert.ToSingle((this.X + (this.gr.MeasureString("~", SymFont).Width * 0.68))), Convert.ToSingle((this.Y + (this.gr.MeasureString("i", SymFont).Height * 0.42))), Convert.ToSingle((this.X + (this.gr.MeasureString("~", SymFont).Width * 0.68))), Convert.ToSingle((this.Y + (this.gr.MeasureString("i", SymFont).Height * 0.75))));
                                            }
                                            else {
                                                this.gr.DrawString("I", SymFont2, this.whichBrush, (this.X + (this.gr.MeasureString("~", SymFont).Width * Convert.ToSingle(0.18))), (this.Y + (this.gr.MeasureString("i", SymFont).Height * Convert.ToSingle(0.2))));
                                                this.gr.DrawString("I", SymFont2, this.whichBrush, (this.X + (this.gr.MeasureString("~", SymFont).Width * Convert.ToSingle(0.38))), (this.Y + (this.gr.MeasureString("i", SymFont).Height * Convert.ToSingle(0.24))));
                                            }
                                        }
                                        else {
                                            // '$' is an '=' with a '/' laid over it, shifted right
                                            // by 0.15 of the '=' width.
                                            if ((allChars[j].ToString() == "$")) {
                                                this.gr.DrawString("=", SymFont, this.whichBrush, this.X, this.Y);
                                                this.gr.DrawString("/", SymFont, this.whichBrush, (this.X + (this.gr.MeasureString("=", SymFont).Width * Convert.ToSingle(0.15))), this.Y);
                                            }
                                            else {
                                                // '{' is an '_' raised by 0.4 of the '+' height,
                                                // plus two '.' glyphs at 0.15 of the '+' width, one
                                                // raised by 0.1 and one by 0.4.
                                                if ((allChars[j].ToString() == "{")) {
                                                    this.gr.DrawString("_", SymFont, this.whichBrush, this.X, (this.Y - (this.gr.MeasureString("+", SymFont).Height * Convert.ToSingle(0.4))));
                                                    this.gr.DrawString(".", SymFont, this.whichBrush, (this.X + (this.gr.MeasureString("+", SymFont).Width * Convert.ToSingle(0.15))), (this.Y - (this.gr.MeasureString("+", SymFont).Height * Convert.ToSingle(0.1))));
                                                    this.gr.DrawString(".", SymFont, this.whichBrush, (this.X + (this.gr.MeasureString("+", SymFont).Width * Convert.ToSingle(0.15))), (this.Y - (this.gr.MeasureString("+", SymFont).Height * Convert.ToSingle(0.4))));
                                                }
                                                else {
                                                    // '@' is an '=' and a '~' drawn at the same spot.
                                                    if ((allChars[j].ToString() == "@")) {
                                                        this.gr.DrawString("=", SymFont, this.whichBrush, this.X, this.Y);
                                                        this.gr.DrawString("~", SymFont, this.whichBrush, this.X, this.Y);
                                                    }
                                                    else {
                                                        // '}' is two lines from one start point, a
                                                        // horizontal one and a rising anti-aliased one, with
                                                        // offsets taken from the '_' width. Smoothing is set
                                                        // back to None right after.
                                                        if ((allChars[j].ToString() == "}")) {
                                                            this.gr.DrawLine(new MWPen(this.whichBrush, 1), (this.X 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 0.2))), (this.Y 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 1.05))), (this.X 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 0.8))), (this.Y 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 1.05))));
                                                            this.gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                                                            this.gr.DrawLine(new MWPen(this.whichBrush, 1), (this.X 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 0.2))), (this.Y 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 1.05))), (this.X 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 0.8))), (this.Y 
                                                                            + Convert.ToSingle((this.gr.MeasureString("_", SymFont).Width * 0.4))));
                                                            this.gr.SmoothingMode = MWSmoothingMode.None;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // currentX and currentY record where the last glyph was drawn,
                                // before X advances below.
                                this.currentY = this.Y;
                                this.currentX = this.X;
                            }
                            else {
                                // A lone character is drawn as it is. A run is drawn in one call,
                                // and j moves to its last character.
                                if ((normalText == "")) {
                                    this.gr.DrawString(allChars[j].ToString(), this.Font, this.whichBrush, this.X, this.Y);
                                }
                                else {
                                    j = (j + (normalText.Length - 1));
                                    this.gr.DrawString(normalText, this.Font, this.whichBrush, this.X, this.Y);
                                }
                                this.currentY = this.Y;
                                this.currentX = this.X;
                            }
                        }
                        if ((this.FixedWidth == true)) {
                            this.X = (this.X + (this.FixedWidthSize * Convert.ToSingle(0.75)));
                        }
                        else {
                            // Each composed symbol advances X by 0.75 of the current font's width
                            // of its base glyph ('_', '~' or '='), or of the symbol itself in
                            // BagatrixFont. The substitute font is not used for this.
                            if (((allChars[j].ToString() == "`") 
                                        | (allChars[j].ToString() == "\\") 
                                        | (allChars[j].ToString() == "$") 
                                        | (allChars[j].ToString() == "{") 
                                        | (allChars[j].ToString() == "@") 
                                        | (allChars[j].ToString() == "}"))) {
                                if ((this.Font.Name == "BagatrixFont")) {
                                    this.X = (this.X 
                                                + (this.gr.MeasureString(allChars[j].ToString(), this.Font).Width * Convert.ToSingle(0.75)));
                                }
                                else {
                                    if ((allChars[j].ToString() == "\\")) {
                                        this.X = (this.X + (this.gr.MeasureString("_", this.Font).Width * Convert.ToSingle(0.75)));
                                    }
                                    else {
                                        if ((allChars[j].ToString() == "`")) {
                                            this.X = (this.X + (this.gr.MeasureString("~", this.Font).Width * Convert.ToSingle(0.75)));
                                        }
                                        else {
                                            if ((allChars[j].ToString() == "$")) {
                                                this.X = (this.X + (this.gr.MeasureString("=", this.Font).Width * Convert.ToSingle(0.75)));
                                            }
                                            else {
                                                if ((allChars[j].ToString() == "{")) {
                                                    this.X = (this.X + (this.gr.MeasureString("_", this.Font).Width * Convert.ToSingle(0.75)));
                                                }
                                                else {
                                                    if ((allChars[j].ToString() == "@")) {
                                                        this.X = (this.X + (this.gr.MeasureString("=", this.Font).Width * Convert.ToSingle(0.75)));
                                                    }
                                                    else {
                                                        if ((allChars[j].ToString() == "}")) {
                                                            this.X = (this.X + (this.gr.MeasureString("_", this.Font).Width * Convert.ToSingle(0.75)));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else {
                                // A single character advances X by 0.75 of its measured width.
                                if ((normalText == "")) {
                                    this.X = (this.X 
                                                + (this.gr.MeasureString(allChars[j].ToString(), this.Font).Width * Convert.ToSingle(0.75)));
                                }
                                else {
                                    // A run advances X by its typographic width, measured without
                                    // the default format's padding, plus a quarter of a space.
                                    this.X = (this.X + this.gr.MeasureString(normalText, this.Font, 1000, MWStringFormat.GenericTypographic).Width);
                                    this.X = (this.X + (this.gr.MeasureString(" ", this.Font).Width * Convert.ToSingle(0.25)));
                                    bool tempBool = false;
                                    // tempBool is set when a next character exists and is neither
                                    // a letter nor a digit, as with the '(' in "sin(x)". A
                                    // function name gets an extra half space only when tempBool is
                                    // false, that is when the run ends the string or a letter or
                                    // digit follows. So "sinx" gets a gap and "sin(" does not.
                                    if ((((j + 1) < allChars.Length) 
                                                && ((char.IsLetter(allChars[(j + 1)]) == false) 
                                                && (char.IsNumber(allChars[(j + 1)]) == false)))) {
                                        tempBool = true;
                                    }
                                    if ((tempBool == false)) {
                                        if (((normalText == "sin") 
                                                    | (normalText == "cos") 
                                                    | (normalText == "tan") 
                                                    | (normalText == "sec") 
                                                    | (normalText == "csc") 
                                                    | (normalText == "cot") 
                                                    | (normalText == "log") 
                                                    | (normalText == "ln"))) {
                                            this.X = (this.X + (this.gr.MeasureString(" ", this.Font).Width * Convert.ToSingle(0.5)));
                                        }
                                        else {
                                            if (((normalText == "sinh") 
                                                        | (normalText == "cosh") 
                                                        | (normalText == "tanh") 
                                                        | (normalText == "sech") 
                                                        | (normalText == "csch") 
                                                        | (normalText == "coth"))) {
                                                this.X = (this.X + (this.gr.MeasureString(" ", this.Font).Width * Convert.ToSingle(0.5)));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // currentX follows X after every plain character, while MaxX grows only on
                        // printing passes.
                        this.currentX = this.X;
                        if (printIt) {
                            this.MaxX = Math.Max(this.MaxX, this.X);
                        }
                    }
                }
                else {
                    // Re-arms the operator check after a character handled above, so the next
                    // character goes through the normal path.
                    StopSpecial = true;
                }
            }
            // Turns the end position into the advance the caller needs; fMatrix reads v.X as a
            // cell width.
            v.X = Convert.ToInt32((this.X - Convert.ToSingle(v.X)));
            // v.Y is how far saveBottomY lies below the starting Y. saveBottomY is not reset on
            // entry, so it can reflect content laid out before this call.
            v.Y = (Convert.ToInt32(this.saveBottomY) - v.Y);
            return v;
        }
        
        /// <summary>
        /// Checks an entered string against the keys allowed for the problem. Spaces are dropped
        /// unless allowSpaces is set, allowed phrases are exempt, and one allowed opening prefix is
        /// skipped. Each remaining character missing from AllowedKeyString is reported through
        /// AddExplanation and wrapped in &lt;C&gt;...&lt;c&gt; in the returned string.
        /// </summary>
        string CheckAllowed(string getString) {
            string getStringAllowed = "";
            if ((this.allowSpaces == false)) {
                getStringAllowed = getString.Replace(" ", "");
            }
            else {
                getStringAllowed = getString;
            }
            // Each ';'-separated phrase is wrapped in <K>...<k> wherever it occurs, so the scan
            // below ignores the characters inside it. The markers are removed again before
            // returning.
            if ((this.AllowedPhrases.Length > 0)) {
                string[] thePhrases = null;
                thePhrases = this.AllowedPhrases.Split(";".ToCharArray());
                for (int i = 0; (i 
                            <= (thePhrases.Length - 1)); i++) {
                    //See if it has the allowed phrase
                    getStringAllowed = getStringAllowed.Replace(thePhrases[i], ("<K>" 
                                    + (thePhrases[i] + "<k>")));
                }
            }
            // Only the first AllowedBegin entry, in list order, that the string starts with
            // (optionally after a '&') is skipped; the scan starts right after it.
            string[] theBegins = null;
            theBegins = this.AllowedBegin.Split(";".ToCharArray());
            string mergeTags = (this.AllTagStr + "IK");
            ArrayList wrongList = new ArrayList();
            int skipUntil = 0;
            for (int i = 0; (i <= (theBegins.Length - 1)); i++) {
                if (getStringAllowed.StartsWith(theBegins[i])) {
                    skipUntil = (skipUntil + theBegins[i].Length);
                    break;
                }
                else {
                    if (getStringAllowed.StartsWith(("&" + theBegins[i]))) {
                        skipUntil = (skipUntil + (theBegins[i].Length + 1));
                        break;
                    }
                }
            }
            int hasIgnoreTag = 0;
            int j = skipUntil;
            for (j = skipUntil; (j <= (getStringAllowed.Length - 1)); j++) {
                // Only characters missing from AllowedKeyString are examined. One that sits
                // between '<' and '>' and whose upper case is a tag letter counts as part of a tag
                // and is not reported. K opens and k closes an exempt phrase, a count that changes
                // only when those letters are themselves not allowed keys.
                if ((this.AllowedKeyString.IndexOf(getStringAllowed[j]) == -1)) {
                    bool tagOutside = false;
                    if (((j > 0) & (j + 1) < getStringAllowed.Length)) {
                        string checkUpperstr = getStringAllowed.ToUpper();
                        if (((getStringAllowed[(j - 1)].ToString() == "<") 
                                    & ((getStringAllowed[(j + 1)].ToString() == ">") & (mergeTags.IndexOf(checkUpperstr[j]) > -1)))) {
                            tagOutside = true;
                            if ((getStringAllowed[j].ToString() == "K")) {
                                hasIgnoreTag++;
                            }
                            else {
                                if ((getStringAllowed[j].ToString() == "k")) {
                                    hasIgnoreTag--;
                                }
                            }
                        }
                    }
                    // A character is reported only when it lies outside every exempt phrase, and
                    // its index in the tagged string is kept for marking.
                    if (((tagOutside == false) 
                                & (hasIgnoreTag == 0))) {
                        this.AddExplanation(" - The key <C>" + (getStringAllowed[j].ToString() + "<c> is not recognized in this problem"));
                        wrongList.Add(j);
                    }
                }
            }
            int i2 = 0;
            for (i2 = 0; (i2 
                        <= (wrongList.Count - 1)); i2++) {
                // Indices are collected in ascending order and each marking adds 6 characters, so
                // the i2-th index is shifted by i2 * 6. The closing <c> goes in first, one past
                // the character, so inserting <C> before it does not move that position. If the
                // characters at 2 and 5 of "ab?cd!" are not allowed, the result is
                // "ab<C>?<c>cd<C>!<c>".
                getStringAllowed = getStringAllowed.Insert(Convert.ToInt32(wrongList[i2]) + 1 + (i2 * 6), "<c>");
                getStringAllowed = getStringAllowed.Insert(Convert.ToInt32(wrongList[i2]) + (i2 * 6), "<C>");
            }
            // The phrase markers are removed last so that the collected indices stay valid while
            // marking. The returned string carries just the new <C>...<c> marks.
            getStringAllowed = getStringAllowed.Replace("<K>", "").Replace("<k>", "");
            return getStringAllowed;
        }
    }
}
