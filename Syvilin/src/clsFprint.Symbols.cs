/*
 * Draws or measures one special token of formatted text at the pen position held in the fields X
 * and Y on the graphics object gr. Tokens include hand-drawn mathematical marks, sets in braces,
 * two-column proof lines, tables, grids, element boxes and figures. fSymbols picks a branch by
 * exact match or prefix on getString, tested in order so the first match wins, and passes plain
 * text pieces back to fControl together with printIt. When printIt is false, none of the draw
 * calls made here run, but X is still moved, so the same call can lay out a token before drawing
 * it. Y and Font are saved on entry and written back at the end, so on the normal exit path a
 * branch changes X and leaves vertical position and font as they were.
 */
using System; 
using System.Collections; 
using System.Net.Sockets;

using System.Timers;
using System.Runtime.InteropServices;
using Android.Graphics; 
using Paint = Android.Graphics.Paint;

using RectangleF = Android.Graphics.RectF;


namespace Syvilin 
{
    public partial class clsFprint
    {

        /// <summary>
        /// Every direct gr.Draw call in this method sits inside a printIt check. Some branches
        /// still change fields when printIt is false, such as X, LowestY or InBracket, and a few
        /// layout fields change only when printing.
        /// </summary>
        private void fSymbols(string getString, bool printIt)
        {
            // saveY and saveFont are written back at the end of the method, so a branch can shift
            // Y or swap Font for its own drawing without moving the next token. The DRAW branch
            // rewrites saveY, so its new Y survives that restore.
            float saveY = Y;
            MWFont saveFont = Font;
            if (printIt)
            {
                // Anti-aliasing is switched on only when drawing. Nothing at the end of the method
                // switches it off, so it stays on for later drawing unless a branch such as DRAW
                // or SET sets MWSmoothingMode.None.
                gr.SmoothingMode = MWSmoothingMode.AntiAlias;
            }
            // promptPen is the single pen shared by the hand-drawn arcs, lines, ellipses and
            // rectangles below. The PROOF rules create their own one-unit pens instead.
            MWPen promptPen;
            // GalmevexFont gets a two-unit pen, every other font a one-unit pen.
            if (Font.Name == "GalmevexFont")
            {
                promptPen = new MWPen(whichBrush, 2);
            }
            else
            {
                promptPen = new MWPen(whichBrush, 1);
            }

            // "I" writes two "o" glyphs in a font three quarters the size. The second starts 0.35
            // of a "-" width back from where the first left X, so the two overlap. The smaller
            // font and the small downward shift are undone by the restore at the end.
            if (getString == "I")
            {
                MWFont newFont = new MWFont(Font.FontFamily, Font.Size * System.Convert.ToSingle(0.75));
                Font = newFont;

                Y += gr.MeasureString("o", Font).Height * System.Convert.ToSingle(0.1);
                fControl("o", printIt, false);
                X -= gr.MeasureString("-", Font).Width * System.Convert.ToSingle(0.35);
                fControl("o", printIt, false);
            }
            else if (getString == "T")
            {
                // "T" writes a "0", then a "-" over it after moving back about one "-" width. X is
                // put back to saveX, the position after the "0", so the bar adds nothing to the
                // advance. GalmevexFont moves back 0.77 of a "-" with no vertical change. Arial
                // moves back 0.9 and up 0.09 of a "0" height. Any other font moves back 0.92, up
                // 0.21, and enlarges the font for the bar.
                fControl("0", printIt, false);
                float saveX = X;
                if (Font.Name == "GalmevexFont")
                {
                    X -= gr.MeasureString("-", Font).Width * System.Convert.ToSingle(0.77);
                }
                else if (Font.Name == "Arial")
                {
                    Y -= gr.MeasureString("0", Font).Height * System.Convert.ToSingle(0.09);
                    X -= gr.MeasureString("-", Font).Width * System.Convert.ToSingle(0.9);
                }
                else
                {
                    Y -= gr.MeasureString("0", Font).Height * System.Convert.ToSingle(0.21);
                    X -= gr.MeasureString("-", Font).Width * System.Convert.ToSingle(0.92);

                    // Fonts other than GalmevexFont and Arial draw the bar 1.2 times larger.
                    MWFont newFont1 = new MWFont(Font.Name, Font.Size * System.Convert.ToSingle(1.2));
                    Font = newFont1;
                }

                fControl("-", printIt, false);
                X = saveX;

            }
            else if (getString == "U" || getString == "X")
            {
                // "U" and "X" share one layout. The pen moves right by a "U" width divided by 1.8,
                // and the arc box is half a "U" wide and half a "U" tall, starting at topY. After
                // drawing, X moves right one full "U" width.
                X += gr.MeasureString("U", Font).Width / System.Convert.ToSingle(1.8);

                float topY = 0;
                if (Font.Name == "GalmevexFont")
                {
                    // topY places the arc box 1/12 of a "U" height below Y for GalmevexFont and
                    // 1/4 for other fonts. With a 24-unit "U" height that gives Y + 2 or Y + 6.
                    topY = Y + gr.MeasureString("U", Font).Height / 12;
                }
                else
                {
                    topY = Y + gr.MeasureString("U", Font).Height / 4;
                }


                if (printIt)
                {
                    if (getString == "U")
                    {
                        // The arc covers 0 to 180 degrees of its box, so both ends sit at
                        // mid-height, topY + h/4. The two side strokes run from those ends up to
                        // topY, the top of the box.
                        gr.DrawArc(promptPen, X, topY, gr.MeasureString("U", Font).Width / 2, gr.MeasureString("U", Font).Height / 2, 0, 180);
                        gr.DrawLine(promptPen, X, Convert.ToSingle(topY + gr.MeasureString("U", Font).Height / 4), X, topY + gr.MeasureString("U", Font).Height / 4 - gr.MeasureString("U", Font).Height / 4);
                        gr.DrawLine(promptPen, X + gr.MeasureString("U", Font).Width / 2, Convert.ToSingle(topY + gr.MeasureString("U", Font).Height / 4), X + gr.MeasureString("U", Font).Width / 2, topY + gr.MeasureString("U", Font).Height / 4 - gr.MeasureString("U", Font).Height / 4);
                    }
                    else
                    {
                        // "X" uses the other half of the same box, 180 to 360 degrees. Its side
                        // strokes run from the arc ends down to topY + h/2, the bottom of the box,
                        // giving the mirror of the "U" shape.
                        gr.DrawArc(promptPen, X, topY, gr.MeasureString("U", Font).Width / 2, gr.MeasureString("U", Font).Height / 2, 180, 180);
                        gr.DrawLine(promptPen, X, Convert.ToSingle(topY + gr.MeasureString("U", Font).Height / 4), X, topY + gr.MeasureString("U", Font).Height / 4 + gr.MeasureString("U", Font).Height / 4);
                        gr.DrawLine(promptPen, X + gr.MeasureString("U", Font).Width / 2, Convert.ToSingle(topY + gr.MeasureString("U", Font).Height / 4), X + gr.MeasureString("U", Font).Width / 2, topY + gr.MeasureString("U", Font).Height / 4 + gr.MeasureString("U", Font).Height / 4);
                    }
                }

                X += gr.MeasureString("U", Font).Width;
            }
            else if (getString == "TRI")
            {
                // Triangle
                X += gr.MeasureString("_", Font).Width / 5;
                if (printIt)
                {
                    // The apex is half a "_" in and the base one "_" wide. GalmevexFont spans 1/20
                    // to 1/1.7 of a "|" height, other fonts 1/5 to 1/1.4.
                    if (Font.Name == "GalmevexFont")
                    {
                        // Worked example for a "|" height of 34: GalmevexFont puts the apex at Y +
                        // 1.7 and the base at Y + 20. Other fonts at the same height put them at Y
                        // + 6.8 and about Y + 24.3.
                        gr.DrawLine(promptPen, X + gr.MeasureString("_", Font).Width / 2, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 20),
                            X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.7));
                        gr.DrawLine(promptPen, X + gr.MeasureString("_", Font).Width / 2, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 20),
                            X + gr.MeasureString("_", Font).Width, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.7));
                        gr.DrawLine(promptPen, X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.7),
                            X + gr.MeasureString("_", Font).Width, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.7));
                    }
                    else
                    {
                        gr.DrawLine(promptPen,
                            X + gr.MeasureString("_", Font).Width / 2,
                            Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 5),
                            X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.4));

                        gr.DrawLine(promptPen,
                            X + gr.MeasureString("_", Font).Width / 2,
                            Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 5),
                            X + gr.MeasureString("_", Font).Width,
                            Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.4));

                        gr.DrawLine(promptPen,
                            X,
                            Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.4),
                            X + gr.MeasureString("_", Font).Width,
                            Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.4));
                    }
                }

                // After the shape the pen moves one "_" width, so the whole token takes 1.2 "_"
                // widths including the fifth added before drawing.
                X += gr.MeasureString("_", Font).Width;
            }
            else if (getString == "PARA")
            {
                // Parallel symbol
                X += gr.MeasureString("_", Font).Width / System.Convert.ToSingle(1.5);

                // The two vertical strokes stand half a "_" width apart. For GalmevexFont they
                // start a tenth of a "|" height above Y and reach Y + H/1.35. For other fonts they
                // run from Y + H/10 to Y + H/1.2. The token advances 1/1.5 plus one "_" width in
                // all.
                if (printIt)
                {
                    if (Font.Name == "GalmevexFont")
                    {
                        gr.DrawLine(promptPen, X, Y - Convert.ToSingle(gr.MeasureString("|", Font).Height / 10), X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.35));
                        gr.DrawLine(promptPen, X + gr.MeasureString("_", Font).Width / 2, Y - Convert.ToSingle(gr.MeasureString("|", Font).Height / 10), X + gr.MeasureString("_", Font).Width / 2, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.35));
                    }
                    else
                    {
                        gr.DrawLine(promptPen, X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 10), X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.2));
                        gr.DrawLine(promptPen, X + gr.MeasureString("_", Font).Width / 2, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 10), X + gr.MeasureString("_", Font).Width / 2, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.2));

                    }
                }

                X += gr.MeasureString("_", Font).Width;
            }
            else if (getString == "PERP")
            {
                //! Perpendicular symbol
                X += gr.MeasureString("_", Font).Width / System.Convert.ToSingle(1.5);

                // The upright stands a quarter "_" right of X and ends on the base line. The base
                // runs from a sixth of a "_" left of X to X + w/1.5, so it sticks out on both
                // sides of the upright. GalmevexFont starts the upright at Y, other fonts at Y +
                // H/5.
                if (printIt)
                {
                    if (Font.Name == "GalmevexFont")
                    {
                        gr.DrawLine(promptPen, X + gr.MeasureString("_", Font).Width / 4, Y, X + gr.MeasureString("_", Font).Width / 4, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.6));
                        gr.DrawLine(promptPen, X - gr.MeasureString("_", Font).Width / 6, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.6), X + Convert.ToSingle(gr.MeasureString("_", Font).Width / 1.5), Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.6));
                    }
                    else
                    {
                        gr.DrawLine(promptPen, X + gr.MeasureString("_", Font).Width / 4, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 5), X + gr.MeasureString("_", Font).Width / 4, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.35));
                        gr.DrawLine(promptPen, X - gr.MeasureString("_", Font).Width / 6, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.35), X + Convert.ToSingle(gr.MeasureString("_", Font).Width / 1.5), Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 1.35));
                    }
                }
                X += gr.MeasureString("_", Font).Width;
            }
            else if (getString == "SIM")
            {
                // Tilde
                if (Font.Name != "GalmevexFont")
                {
                    // The lowering is measured in the entry font before Font becomes bold
                    // Microsoft Sans Serif, and GalmevexFont text is not lowered. Y is reset right
                    // after the tilde, and Font at the end of the method.
                    Y += gr.MeasureString("~", Font).Height / 5;
                }

                Font = new MWFont("Microsoft Sans Serif", Font.Size, MWFontStyle.Bold);

                fControl("~", printIt, false);

                Y = saveY;

            }
            else if (getString == "APPR")
            {
                // Approximately Equal
                if (Font.Name != "GalmevexFont")
                {
                    // Text not in GalmevexFont is lowered by a seventh of a "~" height and uses
                    // regular Microsoft Sans Serif. GalmevexFont keeps Y and uses the bold face.
                    Y += gr.MeasureString("~", Font).Height / 7;
                    Font = new MWFont("Microsoft Sans Serif", Font.Size);
                }
                else
                {
                    Font = new MWFont("Microsoft Sans Serif", Font.Size, MWFontStyle.Bold);
                }


                // Both tildes start at the same X. The second is a fifth of a "~" height lower,
                // measured in the new font, and X ends wherever fControl leaves it after the
                // second tilde.
                float saveX = X;
                fControl("~", printIt, false);
                Y += gr.MeasureString("~", Font).Height / 5;
                X = saveX;
                fControl("~", printIt, false);

                Y = saveY;

            }
            else if (getString == "CIRC")
            {
                // Circle
                X += gr.MeasureString("_", Font).Width / 4;
                if (printIt)
                {
                    if (Font.Name == "GalmevexFont")
                    {
                        // The ellipse is 1/1.1 of a "_" wide and 1/1.7 of a "_" height tall. It
                        // starts H/20 below Y for GalmevexFont and H/6 for other fonts. The
                        // one-unit diagonal line after it puts a small mark inside the ellipse,
                        // near its middle.
                        gr.DrawEllipse(promptPen, X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 20),
                            Convert.ToSingle((gr.MeasureString("_", Font).Width / 1.1)), Convert.ToSingle(gr.MeasureString("_", Font).Height / 1.7));
                        gr.DrawLine(promptPen, X + Convert.ToSingle(gr.MeasureString("_", Font).Width / 1.2) / 2, Y +
                                Convert.ToSingle(gr.MeasureString("|", Font).Height / 20) + Convert.ToSingle(gr.MeasureString("_", Font).Height / 1.8) / 2,
                            X + Convert.ToSingle(gr.MeasureString("_", Font).Width / 1.2) / 2 + 1, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 20) +
                                Convert.ToSingle(gr.MeasureString("_", Font).Height / 1.8) / 2 + 1);
                    }
                    else
                    {

                        gr.DrawEllipse(promptPen, X, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 6),
                            Convert.ToSingle((gr.MeasureString("_", Font).Width / 1.1)), Convert.ToSingle(gr.MeasureString("_", Font).Height / 1.7));
                        gr.DrawLine(promptPen, X + Convert.ToSingle(gr.MeasureString("_", Font).Width / 1.2) / 2, Y +
                                Convert.ToSingle(gr.MeasureString("|", Font).Height / 6) + Convert.ToSingle(gr.MeasureString("_", Font).Height / 1.8) / 2,
                            X + Convert.ToSingle(gr.MeasureString("_", Font).Width / 1.2) / 2 + 1, Y + Convert.ToSingle(gr.MeasureString("|", Font).Height / 6) +
                                Convert.ToSingle(gr.MeasureString("_", Font).Height / 1.8) / 2 + 1);
                    }
                }
                // The advance is a "_" width divided by 1.05, plus the quarter width added before
                // drawing.
                X += gr.MeasureString("_", Font).Width / Convert.ToSingle(1.05);
            }
            else if (getString.StartsWith("PROOF"))
            {
                // Make room to write proof
                string[] proof = getString.Split(new string[] { ";;" }, StringSplitOptions.None);
                // labelWidth fixes the proof layout in absolute units. The column divider sits at
                // x = 350, the statement column ends there, and the reason column runs to 700
                // (labelWidth * 2).
                float labelWidth = 350;


                // proof is split on the ";;" pair, so "PROOF;;a;;b" yields three elements. The
                // statement must be at index 1 and the reason at index 2.
                if (proof.Length > 1)
                {
                    // The literal "Statement" acts as a heading. It draws a rule from X across to
                    // x = 700, one and a half "|" heights below Y, and moves X to 130 (350 - 220)
                    // before the word itself is wrapped and written.
                    if (proof[1] == "Statement")
                    {

                        if (printIt)
                        {
                            float lineY = gr.MeasureString("|", Font).Height * ((float)1.5);
                            gr.DrawLine(new MWPen(whichBrush, 1), X, Y + lineY, labelWidth * 2, Y + lineY);

                        }

                        X = labelWidth - 220; // left

                    }

                    // Put proof inside of marks at label width
                    int i = 0;
                    // Greedy word wrap: words are added to temp while the width measured through
                    // CleanProofString stays within labelWidth - X * 1.5. When the next word would
                    // overflow, temp is stored as a finished line and a new line begins with that
                    // word. With X = 130 the limit is 350 - 195 = 155 units; with X = 0 it is 350.
                    ArrayList saveProof = new ArrayList();
                    string temp = "";
                    string[] splitProof = proof[1].Split(" ".ToCharArray());
                    for (i = 0; i <= splitProof.Length - 1; i++)
                    {

                        if (gr.MeasureString(CleanProofString(temp + splitProof[i]), this.Font).Width > labelWidth - X * 1.5)
                        {

                            saveProof.Add(temp.Trim());
                            temp = "";
                        }
                        temp = temp + splitProof[i] + " ";
                    }

                    if (!string.IsNullOrEmpty(temp))
                    {
                        saveProof.Add(temp.Trim());
                    }
                    // Each stored line starts from the same left X, and Y moves down one "|"
                    // height between lines but not after the last. Y is then put back to where the
                    // statement started, so the reason column begins level with it.
                    float saveX = X;
                    for (i = 0; i <= saveProof.Count - 1; i++)
                    {
                        fControl(saveProof[i].ToString(), printIt, false);
                        if (i != saveProof.Count - 1)
                        {
                            Y += gr.MeasureString("|", Font).Height;
                            X = saveX;
                        }

                    }

                    Y = saveY;
                }
                if (printIt)
                {
                    // The divider at x = labelWidth is three "|" heights tall from Y. It is drawn
                    // even when getString holds no statement or reason.
                    gr.DrawLine(new MWPen(whichBrush, 1), labelWidth, Y, labelWidth, Y + gr.MeasureString("|", Font).Height * 3);
                }
                // The reason column starts at 470 when the text is the heading "Reason" and at 360
                // otherwise. It wraps against labelWidth * 2 - X + 25, which is 255 units for the
                // heading and 365 for ordinary text.
                if (proof.Length > 2)
                {
                    if (proof[2] == "Reason")
                    {
                        X = labelWidth + 120;
                    }
                    else
                    {
                        X = labelWidth + 10;
                    }
                    int i = 0;
                    ArrayList saveProof = new ArrayList();
                    string temp = "";

                    string[] splitProof = proof[2].Split(" ".ToCharArray());
                    for (i = 0; i <= splitProof.Length - 1; i++)
                    {

                        if (gr.MeasureString(CleanProofString(temp + splitProof[i]), this.Font).Width > labelWidth * 2 - X + 25)
                        {

                            saveProof.Add(temp.Trim());
                            temp = "";
                        }
                        temp = temp + splitProof[i] + " ";
                    }
                    if (!string.IsNullOrEmpty(temp))
                    {
                        saveProof.Add(temp.Trim());
                    }

                    float saveX = X;
                    for (i = 0; i <= saveProof.Count - 1; i++)
                    {
                        fControl(saveProof[i].ToString(), printIt, false);
                        if (i != saveProof.Count - 1)
                        {
                            Y += gr.MeasureString("|", Font).Height;
                            X = saveX;
                        }
                    }
                    // This return leaves before the closing restore of Y and Font, so after a
                    // reason Y stays at the top of its last wrapped line.
                    return;
                }

            }
            else if (getString.StartsWith("DRAW"))
            {
                // When printIt is false the whole branch is skipped, so a DRAW token moves neither
                // X nor Y during layout.
                if (printIt)
                {
                    float saveX = X;
                    // The text is split at the whole "<<SEP>>" marker. Substring(5) needs
                    // getString to be at least five characters long.
                    string[] convertPaths = getString.Substring(5).Split(new string[] { "<<SEP>>" }, StringSplitOptions.None);

                    // LowestY starts at the token's Y, rounded to an integer, before the pieces
                    // are loaded and drawn. Afterwards Y is placed 1.5 "|" heights below whatever
                    // LowestY holds when fDrawAll returns.
                    LowestY = Convert.ToInt32(Y);
                    // Every piece except the last two goes to fLoadDrawString, the second-to-last
                    // goes to fLoadGiven, and the last is not used here. For
                    // "DRAW,a<<SEP>>b<<SEP>>g<<SEP>>z", a and b are loaded and g is given. Fewer
                    // than two pieces would make the index given to fLoadGiven negative.
                    for (int i = 0; i <= convertPaths.Length - 3; i++)
                    {
                        fLoadDrawString(convertPaths[i]);
                    }

                    gr.SmoothingMode = MWSmoothingMode.AntiAlias;

                    fDrawAll();

                    gr.SmoothingMode = MWSmoothingMode.None;
                    Y = LowestY + gr.MeasureString("|", Font).Height * ((float)1.5);
                    // currentY, saveY, saveBottomY and bottomY all move to the new Y, so later
                    // tokens continue below the figure. The final restore of Y from saveY also
                    // keeps that position.
                    currentY = Y;
                    saveY = Y;
                    saveBottomY = Y;
                    bottomY = Y;

                    fLoadGiven(convertPaths[convertPaths.Length - 2], printIt);

                    Y += (gr.MeasureString("|", Font).Height * 1);
                    currentY = Y;
                    saveY = Y;
                    saveBottomY = Y;
                    bottomY = Y;
                    X = saveX;

                    // AllObjects is emptied once the figure and its given text have been drawn.
                    AllObjects.Clear();
                }
            }
            else if (getString == "{" || getString == "}")
            {
                // Braces are written in Microsoft Sans Serif. For GalmevexFont they are bold and
                // raised a fifth of their height; otherwise they are regular and raised a
                // twentieth. The GalmevexFont raise is measured after the font change, the other
                // one before it.
                if (Font.Name == "GalmevexFont")
                {
                    Font = new MWFont("Microsoft Sans Serif", Font.Size, MWFontStyle.Bold);
                    Y -= gr.MeasureString(getString, Font).Height * ((float)0.2);
                }
                else
                {
                    Y -= gr.MeasureString(getString, Font).Height * ((float)0.05);
                    Font = new MWFont("Microsoft Sans Serif", Font.Size);
                }

                if (printIt)
                {
                    gr.DrawString(getString, Font, whichBrush, X, Y);
                }

                // Advancing only three quarters of the brace width pulls the next glyph in close
                // to the brace.
                X += gr.MeasureString(getString, Font).Width * (float)0.75;
            }
            else if (getString.StartsWith("BOLD"))
            {
                // Recurse process with remainder of string
                string remainder = getString.Substring(5);

                // Substring(5) skips the four prefix letters and one separator, so "BOLD,x" passes
                // "x" on, and getString needs at least five characters. Font returns to saveFont
                // at the end, so the bold face lasts only for that remainder.
                Font = new MWFont(Font, MWFontStyle.Bold);
                fControl(remainder, printIt, false);
            }
            else if (getString.StartsWith("ITAL"))
            {
                // Recurse process with remainder of string
                string remainder = getString.Substring(5);
                // Same pattern as BOLD: Substring(5) skips the prefix and one separator, and the
                // italic face lasts only until the closing restore.
                Font = new MWFont(Font, MWFontStyle.Italic);
                fControl(remainder, printIt, false);
            }
            else if (getString.StartsWith("SET"))
            {
                // InBracket is set only while printing and only when the text holds "|<p>"; both
                // operands of & are evaluated. Nothing in this method clears it.
                if (getString.IndexOf("|<p>") > -1 & printIt)
                {
                    InBracket = true;
                }
                // Set notation
                string remainder = getString.Substring(4);

                // saveXX marks the left brace position, 1.2 "{" widths right of the start X. topY,
                // a member here unlike the local of the same name in the U/X branch, records the
                // top before fControl writes the contents padded with three spaces on each side.
                float saveXX = X + Convert.ToSingle(gr.MeasureString("{", Font).Width) * Convert.ToSingle(1.2) ;
                topY = Y;
                fControl("   " + remainder + "   ", printIt, false);
                // specSaveX keeps the X reached after the contents, and becomes the right brace
                // position in the second pass of the loop below.
                float specSaveX = X;

                // The brace span runs from 0.3 of a "{" height above topY to 0.2 of a "{" height
                // above saveBottomY.
                float setTopY = topY - Convert.ToSingle(gr.MeasureString("{", Font).Height) * Convert.ToSingle(0.3);
                float setBottomY = saveBottomY - Convert.ToSingle(gr.MeasureString("{", Font).Height) * Convert.ToSingle(0.2);

                // Make curly braces longer if string is larger
                if (gr.MeasureString(getString, Font).Height > setBottomY - setTopY)
                {
                    // When the measured height of the token string exceeds that span, the braces
                    // are written as text. The "{" goes one brace width left of saveXX, the "}"
                    // three quarters of its width back from the end of the contents, and X then
                    // moves on a tenth of a "}" width.
                    float saveXXX = X;
                    X = saveXX - gr.MeasureString("{", Font).Width;
                    fControl("<Z>{<z>", printIt, false);
                    X = saveXXX;
                    X -= gr.MeasureString("}", Font).Width * (float)0.75;
                    fControl("<Z>}<z>", printIt, false);
                    X += gr.MeasureString("}", Font).Width * (float)0.1;
                }
                else
                {
                    // Otherwise each brace is built by hand from two quarter arcs and four lines.
                    // A stem runs from the top arc down to a quarter font size above the middle,
                    // two strokes meet at a point xx2Adjust out from the stem, and a second stem
                    // continues to the bottom arc.
                    if (printIt)
                    {
                        gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                        // Draw top and bottom arcs and vertical line
                        for (int i = 0; i <= 1; i++)
                        {
                            float sAngle = 180;

                            float sweep = 90;

                            float xxAdjust = Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.7);
                            float xx2Adjust = Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.9);

                            float adjust1 = xxAdjust;
                            // The second pass mirrors the first for the right brace. saveXX now
                            // holds specSaveX moved back one "{" width, and the adjustments change
                            // sign so the point faces right. The top arc starts at 270 instead of
                            // 180, and the bottom arc starts at the value in sweep, 0 instead of
                            // 90.
                            if (i == 1)
                            {
                                saveXX = saveXX - Convert.ToSingle(gr.MeasureString("{", Font).Width);
                                sAngle = 270;
                                sweep = 0;

                                xxAdjust = xxAdjust * -1;
                                xx2Adjust = xx2Adjust * -1;
                                if (Font.Name == "GalmevexFont")
                                {
                                    adjust1 = Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.1);
                                }
                                else
                                {
                                    adjust1 = Convert.ToSingle(gr.MeasureString("{", Font).Width * 0.4);
                                }
                            }

                            // Each arc box is Font.Size wide and twice Font.Size tall, raised by
                            // Font.Size so its middle meets the stem end. The top stem end is half
                            // the token's height below setTopY, and the bottom end 0.4 of it below
                            // setBottomY.
                            gr.DrawArc(promptPen, saveXX - adjust1, setTopY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5) -
                                Convert.ToSingle((Font.Size * 2) / 2), Font.Size, Convert.ToSingle(Font.Size * 2), sAngle, 90);

                            // middle is the average of the two stem ends. Ends at 100 and 160 give
                            // a middle of 130; with a 12-unit font the pointed strokes start at
                            // 127 and end at 133.
                            float middle = (setTopY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5) +
                                    setBottomY +
                                    Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.4)) / 2;

                            gr.DrawLine(promptPen, saveXX - xxAdjust, setTopY + Convert.ToSingle(gr.MeasureString(getString,
                                Font).Height * 0.5), saveXX - xxAdjust, middle - Font.Size / 4);
                            gr.DrawLine(promptPen, saveXX - xxAdjust, middle - Font.Size / 4, saveXX - xx2Adjust, middle);
                            gr.DrawLine(promptPen, saveXX - xx2Adjust, middle, saveXX - xxAdjust, middle + Font.Size / 4);
                            gr.DrawLine(promptPen, saveXX - xxAdjust, middle + Font.Size / 4, saveXX - xxAdjust,
                                    setBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.4));

                            gr.DrawArc(promptPen, saveXX - adjust1, setBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.4) -
                                Convert.ToSingle((Font.Size * 2) / 2), Font.Size, Convert.ToSingle(Font.Size * 2), sweep, 90);
                            // After the left brace, saveXX takes specSaveX, so the second pass
                            // works from the end of the contents. The hand-drawn braces do not
                            // change X.
                            saveXX = specSaveX;

                        }
                        gr.SmoothingMode = MWSmoothingMode.None;
                    }
                }
            }
            else if (getString.StartsWith("ISET"))
            {
                if (getString.IndexOf("|<p>") > -1 & printIt)
                {
                    InBracket = true;
                }
                // Intersection of Set notation
                string remainder = getString.Substring(5);
                // Substring(5) drops "ISET" and one separator character, so getString needs at
                // least five characters. The remainder goes back through fControl inside the
                // wrapping text shown.
                fControl("<<Z>SET," + remainder + "<z>>", printIt, false);
            }


            else if (getString == "E")
            {
                // The mark is a half circle, half the "E" height across, opening to the right.
                // Strokes run from its top and bottom ends out to x2, and a middle stroke runs
                // from its left edge to x2.
                X += gr.MeasureString(getString, Font).Width * (float)0.4;
                float saveX = X;
                // xx is the arc's centre line, half of the half-height box, and x2 adds a quarter
                // "E" width. For an "E" 10 wide and 20 tall with saveX = 0, the arc box is 10
                // square, xx = 5 and x2 = 7.5.
                float xx = saveX + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5) / 2;
                float x2 = xx + Convert.ToSingle(gr.MeasureString(getString, Font).Width * 0.5) / 2;

                float y = Y;
                if (Font.Name == "GalmevexFont") { y = Y + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.10); }
                else { y = Y + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.25); }


                float y2 = y + Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5);
                if (printIt)
                {
                    gr.DrawArc(promptPen, saveX, y, Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5), Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.5), 90, 180);
                    gr.DrawLine(promptPen, xx, y, x2, y);
                    gr.DrawLine(promptPen, xx, y2, x2, y2);
                    gr.DrawLine(promptPen, saveX, (y + y2) / 2, x2, (y + y2) / 2);
                }
                // The total advance is 0.4 + 0.85 = 1.25 "E" widths.
                X += gr.MeasureString(getString, Font).Width * (float)0.85;
            }
            else if (getString == "R")
            {
                // "R" is rewritten with a font size 3 larger and bold, raised 0.12 of its new
                // height for GalmevexFont or 0.08 otherwise. Font and Y are restored at the end.
                Font = new MWFont(Font.Name, Font.Size + 3, MWFontStyle.Bold);
                if (Font.Name == "GalmevexFont")
                {
                    Y -= gr.MeasureString(getString, Font).Height * ((float)0.12);
                }
                else
                {
                    Y -= gr.MeasureString(getString, Font).Height * ((float)0.08);
                }
                fControl("R", printIt, false);
            }
            else if (getString == "EPS")
            {
                // Epsilon Symbol
                X += gr.MeasureString("E", Font).Width * (float)0.3;
                // Two stacked left half arcs are drawn, each half an "E" height wide and 0.3 tall.
                // Short strokes sit at y, y2 and y3, which are 0.3 "E" heights apart, and x2 lies
                // only a third of half an "E" width past xx. The advance is 0.3 + 0.55 = 0.85 "E"
                // widths in all.
                float saveX = X;
                float xx = saveX + Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.5) / 2;
                float x2 = xx + Convert.ToSingle(gr.MeasureString("E", Font).Width * 0.5) / 3;

                float y = Y;
                if (Font.Name != "GalmevexFont") { y = Y + Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.15); }
                float y2 = y + Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.3);
                float y3 = y2 + Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.3);
                if (printIt)
                {
                    gr.DrawArc(promptPen, saveX, y, Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.5), Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.3), 90, 180);
                    gr.DrawLine(promptPen, xx, y, x2, y);
                    gr.DrawLine(promptPen, xx, y2, x2, y2);
                    gr.DrawArc(promptPen, saveX, y2, Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.5), Convert.ToSingle(gr.MeasureString("E", Font).Height * 0.3), 90, 180);
                    gr.DrawLine(promptPen, xx, y3, x2, y3);
                }
                X += gr.MeasureString("E", Font).Width * (float)0.55;
            }
            else if (getString == "L")
            {
                //Lambda Symbol

                X += gr.MeasureString("E", Font).Width * (float)0.6;
                // Smoothing is switched on here even when printIt is false, and this branch does
                // not switch it back.
                gr.SmoothingMode = MWSmoothingMode.AntiAlias;

                if (printIt)
                {
                    // Y is pushed down 1.2 line heights, and every point is then measured back up
                    // from it. For GalmevexFont the shape therefore spans from the entry Y to 0.6
                    // of a height below it; other fonts sit another 0.15 of a height lower.
                    Y += gr.MeasureString(getString, Font).Height * (float)1.2;
                    if (Font.Name != "GalmevexFont")
                    {
                        Y += gr.MeasureString(getString, Font).Height * (float)0.15;

                    }

                    // A Bézier curve leaves the stroke junction up and to the left. One stroke
                    // runs down-right to X plus half a "." width, and another comes from the lower
                    // left back to just beside the junction.
                    gr.DrawBezier(promptPen, X, Y - gr.MeasureString(getString, Font).Height,
                        X - gr.MeasureString(".", Font).Width * (float)0.15, Y - gr.MeasureString(getString, Font).Height * (float)1.2,
                        X - gr.MeasureString(".", Font).Width * (float)0.4, Y - gr.MeasureString(getString, Font).Height * (float)1.2,
                        X - gr.MeasureString(".", Font).Width * (float)0.5, Y - gr.MeasureString(getString, Font).Height * (float)1.2);
                    gr.DrawLine(promptPen, X, Y - gr.MeasureString(getString, Font).Height, X + gr.MeasureString(".", Font).Width * (float)0.5,
                        Y - gr.MeasureString(getString, Font).Height * (float)0.6);
                    gr.DrawLine(promptPen, X - gr.MeasureString(".", Font).Width * (float)0.5, Y - gr.MeasureString(getString, Font).Height * (float)0.6, X + gr.MeasureString(".", Font).Width * (float)0.05, Y - gr.MeasureString(getString, Font).Height);

                }

                X += gr.MeasureString("E", Font).Width * (float)0.35;
            }
            else if (getString.StartsWith("ELEMENT"))
            {
                // Substring(8) drops "ELEMENT" and one separator. The comma-separated parts are
                // read in order as atomic number, symbol, name and average atomic mass, matching
                // the labels set in desc.
                string[] allParts = getString.Substring(8).Split(",".ToCharArray());
                float smallSize = gr.MeasureString("E", Font).Width;
                // The box is five "E" widths on a side, twice that on Android and 1.5 times on
                // iOS. Its height is multiplied by Inverter, which also scales every vertical step
                // below. An "E" 8 wide gives 40, or 80 on Android.
                float wWidth = smallSize * 5;
                if (IsAndroid)
                {
                    wWidth *= 2;
                }
                if (IsIOS)
                {
                    wWidth *= 1.5f;
                }
                X += smallSize * (float)0.4;
                if (printIt)
                {
                    gr.DrawRectangle(promptPen,
                        X,
                        Y,
                        wWidth, Inverter * wWidth);
                }

                // saveX2 is where the leader lines end, just right of the box. boxBottomY becomes
                // the bottom for the following content when printing.
                float saveX2 = X + wWidth + smallSize * (float)0.2;
                float boxBottomY = Y + Inverter * (wWidth - smallSize * (float)0.6);
                float saveX = X;

                float saveSize = Font.Size;
                MWFont savedFont = Font;
                float yYY = 0;
                string desc = "";
                float finishWidth = 0;

                if (IsAndroid)
                {
                    Y += 8;
                }
                if (IsIOS)
                {
                    Y -= 2;
                }

                // Each part is centred in the box (box left + half the box width - half the text
                // width), written at its own size, and joined to its label by a leader line. Y
                // grows from part to part, so the order of the parts sets their rows. Only indexes
                // 0 to 3 have their own size, move Y and set desc.
                for (int i = 0; i <= allParts.Length - 1; i++)
                {

                    if (i == 0)
                    {
                        //Atomic Number
                        Font = new MWFont(Font.Name, saveSize * (float)0.75);
                        Y += Inverter * gr.MeasureString(getString, savedFont).Height * (float)0.2;
                        desc = "Atomic Number";
                        if (IsAndroid)
                        {
                            Y += 4;
                        }
                        if (IsIOS)
                        {
                            Y -= 4;
                        }
                    }
                    else if (i == 1)
                    {
                        // Letters
                        Font = new MWFont(Font.Name, saveSize * 2);
                        Y += Inverter * gr.MeasureString(getString, savedFont).Height * (float)0.75;
                        desc = "Element Symbol";
                        if (IsAndroid)
                        {
                            Y += 20;
                        }
                        if (IsIOS)
                        {
                            Y -= 15;
                        }
                    }
                    else if (i == 2)
                    {
                        Font = new MWFont(Font.Name, saveSize * (float)0.75);
                        // The name drops from 0.75 to 0.6 of the entry size when it would be wider
                        // than the box at 0.75.
                        if (gr.MeasureString(allParts[i], Font).Width > wWidth)
                        {
                            Font = new MWFont(Font.Name, saveSize * (float)0.6);
                        }
                        Y += Inverter * gr.MeasureString(getString, savedFont).Height * (float)1.65;
                        desc = "Element Name";
                        if (IsAndroid)
                        {
                            Y -= 10;
                        }
                        if (IsIOS)
                        {
                            Y += 10;
                        }
                    }
                    else if (i == 3)
                    {
                        // Average atomic mass
                        Font = new MWFont(Font.Name, saveSize * (float)0.75);
                        Y += Inverter * gr.MeasureString(getString, savedFont).Height * (float)0.65;
                        desc = "Average Atomic Mass";
                        if (IsAndroid)
                        {
                            Y += 4;
                        }
                        if (IsIOS)
                        {
                            Y -= 4;
                        }
                    }
                    X = saveX + wWidth / 2 - gr.MeasureString(allParts[i], Font).Width / 2;

                    fControl(allParts[i], printIt, false);



                    // yYY, the height of the leader line, sits 0.35 (GalmevexFont) or 0.45 of the
                    // part's height below Y. It then takes fixed platform offsets, larger for the
                    // symbol row.
                    if (Font.Name == "GalmevexFont")
                    {
                        yYY = Y + Inverter * gr.MeasureString(allParts[i], Font).Height * (float)0.35;
                    }
                    else
                    {
                        yYY = Y + Inverter * gr.MeasureString(allParts[i], Font).Height * (float)0.45;
                    }
                    if (IsAndroid)
                    {
                        yYY -= 10;
                        if (i == 1)
                        {
                            yYY -= 15;
                        }
                    }
                    if (IsIOS)
                    {
                        yYY += 8;
                        if (i == 1)
                        {
                            yYY += 12;
                        }
                    }

                    if (printIt)
                    {
                        gr.DrawLine(promptPen, X + smallSize / 3, yYY, saveX2 + smallSize / 3, yYY);
                    }
                    // Labels are always written at 0.75 of the entry size, to the right of saveX2.
                    Font = new MWFont(Font.Name, saveSize * (float)0.75);
                    if (IsAndroid)
                    {
                        yYY += 10;
                    }
                    if (IsIOS)
                    {
                        yYY -= 5;
                    }
                    if (printIt)
                    {
                        if (Font.Name == "GalmevexFont")
                        {
                            gr.DrawString(desc, Font, whichBrush, saveX2 + smallSize / 2, yYY * (float)0.97);
                        }
                        else
                        {
                            gr.DrawString(desc, Font, whichBrush, saveX2 + smallSize / 2, yYY - Inverter * gr.MeasureString(desc, Font).Height * (float)0.5);
                        }
                    }

                    // finishWidth is recomputed on each pass, so X ends after the last part's
                    // label plus 5%.
                    finishWidth = saveX2 + gr.MeasureString(desc, Font).Width * (float)1.05;
                }
                X = finishWidth;
                if (printIt)
                {
                    // MaxX and the layout bottoms change only when drawing, so a layout pass
                    // leaves them as they were.
                    MaxX = X;
                }
                if (printIt)
                {
                    saveBottomY = boxBottomY;
                    bottomY = boxBottomY;
                }
            }
            else if (getString.StartsWith("mu"))
            {
                // mu symbol for standard deviation
                float saveXX = X;
                float saveYY = Y;
                // The mark is made of two glyphs written from the same X and Y. First a "|"
                // (GalmevexFont) or "l" (other fonts) is lowered slightly, then a "u" is written.
                // Any text that begins with "mu" takes this branch, and the rest of the text is
                // not used.
                if (Font.Name == "GalmevexFont")
                {
                    Y += gr.MeasureString("|", Font).Height * ((float)0.15);
                    fControl("|", printIt, false);
                }
                else
                {
                    Y += gr.MeasureString("l", Font).Height * ((float)0.2);
                    fControl("l", printIt, false);
                }

                X = saveXX;
                Y = saveYY;

                fControl("u", printIt, false);
            }
            else if (getString.StartsWith("sigma"))
            {
                // sigma symbol for summation
                float saveXX = X;
                float saveYY = Y;
                // A "-" is written raised and shifted right. X and Y are then reset and an "o" is
                // written from the original position, so the two glyphs overlap.
                if (Font.Name == "GalmevexFont")
                {
                    Y -= gr.MeasureString("o", Font).Height * ((float)0.1);
                    X += gr.MeasureString("o", Font).Width * ((float)0.28);
                }
                else
                {
                    Y -= gr.MeasureString("o", Font).Height * ((float)0.18);
                    X += gr.MeasureString("o", Font).Width * ((float)0.42);
                }

                fControl("-", printIt, false);
                X = saveXX;
                Y = saveYY;

                fControl("o", printIt, false);
            }
            else if (getString.StartsWith("alpha"))
            {
                // Alpha symbol
                fControl("o", printIt, false);

                // After the "o", a small left half arc a quarter of the "o" height across is drawn
                // at the X the "o" left. X then moves on a fifth of an "o" width.
                if (printIt)
                {
                    if (Font.Name == "GalmevexFont")
                    {
                        gr.DrawArc(promptPen, X, Y + Convert.ToSingle(gr.MeasureString("o", Font).Height * 0.32), Convert.ToSingle(gr.MeasureString("o", Font).Height * 0.25),
                            Convert.ToSingle(gr.MeasureString("o", Font).Height * 0.25), 90, 180);
                    }
                    else
                    {
                        gr.DrawArc(promptPen, X, Y + Convert.ToSingle(gr.MeasureString("o", Font).Height * 0.45), Convert.ToSingle(gr.MeasureString("o", Font).Height * 0.25),
                            Convert.ToSingle(gr.MeasureString("o", Font).Height * 0.25), 90, 180);
                    }
                }

                X += (gr.MeasureString("o", Font).Width * (float)0.2);
            }
            else if (getString.StartsWith("table"))
            {

                // The two Replace calls insert placeholder text between a comma and a colon, and
                // between a colon and a comma. An entry beside a colon that would otherwise split
                // to an empty string then holds text for fControl.
                getString = getString.Replace(",:", ",<C>?<c>:").Replace(":,", ":<C>?<c>,"); // Keep empty matrix elements empty!
                if (getString.IndexOf("|<p>") > -1 & printIt)
                {
                    InMatrix = true;
                }
                float smallSize = gr.MeasureString("E", Font).Width;

                // matrix	
                if (printIt)
                {
                    X += smallSize * (float)0.4;
                }

                float topTableY = Y;
                float startX = X;
                float highX = X;
                // Substring(6) drops "table" and one separator. Each ':'-separated group is
                // written as a vertical stack from one left X, two "E" widths per entry, and
                // groups are placed side by side. "table,x,1,2:y,3,4" gives two stacks, x,1,2 and
                // y,3,4.
                string[] rowMatrix = getString.Substring(6).Split(":".ToCharArray());
                for (int m = 0; m <= rowMatrix.Length - 1; m++)
                {
                    float oldMatrixX = X;

                    string[] columnMatrix = rowMatrix[m].Split(",".ToCharArray());
                    for (int mm = 0; mm <= columnMatrix.Length - 1; mm++)
                    {
                        fControl(columnMatrix[mm], printIt, false);
                        // highX tracks the furthest right any entry reached, so each separator and
                        // the next stack clear the widest entry so far.
                        highX = Math.Max(highX, X);
                        if (printIt)
                        {

                            X = oldMatrixX;
                            Y += smallSize * 2;
                        }
                    }


                    // After the last stack, a horizontal rule is drawn 1.2 "E" widths below the
                    // table top, from the first stack to highX, under the first entry of each
                    // stack.
                    if (m == rowMatrix.Length - 1)
                    {
                        if (printIt)
                        {
                            gr.DrawLine(promptPen, startX, topTableY + Convert.ToSingle(smallSize * 1.2),
                            highX, topTableY + Convert.ToSingle(smallSize * 1.2));
                        }
                    }
                    // Between stacks, a vertical rule is drawn one "E" width right of highX, from
                    // just above the table top to half an "E" width above the current Y. Y then
                    // returns to the table top and X steps on another "E" width.
                    if (m < rowMatrix.Length - 1)
                    {
                        if (printIt)
                        {
                            X = highX + smallSize;
                            gr.DrawLine(promptPen, X, topTableY - Convert.ToSingle(smallSize * 0.2), X, Y - Convert.ToSingle(smallSize * 0.5));
                        }
                        if (printIt)
                        {
                            Y = topTableY;
                            X += smallSize;
                        }
                    }

                }
                // When drawing, X ends 0.3 of an "E" width past the widest entry. The bottom is
                // set 1.3 "E" widths above the Y the last stack reached.
                if (printIt)
                {
                    X = highX + smallSize * (float)0.3;
                }
                if (printIt)
                {
                    saveBottomY = Y - smallSize * (float)1.3;
                    bottomY = saveBottomY;
                }
            }
            else if (getString.StartsWith("GRID"))
            {
                // grid for table of values
                string[] allParts = getString.Substring(5).Split(",".ToCharArray());
                // Each cell is four "E" widths wide and 2.5 tall. The first two parts give the
                // column and row counts and must parse as whole numbers for the loops. The rest
                // fill the cells row by row: "GRID,3,2,a,b,c,d,e,f" draws 3 columns and 2 rows,
                // with a, b, c in the first row and d, e, f in the second.
                float smallSize = gr.MeasureString("E", Font).Width;
                float wWidth = smallSize * 4;
                float hHeight = smallSize * (float)2.5;
                X += smallSize * (float)0.4;
                float saveX2 = X;
                float gridY = Y;
                int printNumber = 2;
                // cornerX is the grid's right edge plus 0.2 of an "E" width, and cornerY is its
                // bottom minus 0.6. X always moves to cornerX, while the bottoms move only when
                // drawing.
                float cornerX = X + wWidth * Convert.ToSingle(allParts[0]) + smallSize * (float)0.2;
                float cornerY = Y + hHeight * Convert.ToSingle(allParts[1]) - smallSize * (float)0.6;


                for (int i = 0; i <= Convert.ToInt32(allParts[1]) - 1; i++)
                {
                    for (int j = 0; j <= Convert.ToInt32(allParts[0]) - 1; j++)
                    {
                        if (printIt)
                        {
                            gr.DrawRectangle(promptPen, X + wWidth * j, Y + hHeight * i,
                                wWidth, hHeight);
                            // When fewer texts than cells are given, the remaining cells stay
                            // empty. Each text starts half an "E" in from its cell's corner, and X
                            // and Y return to the grid origin afterwards.
                            if (allParts.Length > printNumber)
                            {
                                X = X + wWidth * j + gr.MeasureString("E", Font).Width / 2;
                                Y = Y + hHeight * i + gr.MeasureString("E", Font).Height / 2;
                                fControl(allParts[printNumber], printIt, false);
                                X = saveX2;
                                Y = gridY;
                                printNumber += 1;
                            }
                        }
                    }

                }
                X = cornerX;
                if (printIt)
                {
                    saveBottomY = cornerY;
                    bottomY = cornerY;
                }
            }

            // This is the closing restore for every branch that reaches it. The DRAW branch has
            // already moved saveY, and the PROOF branch with a reason part returns before this
            // point.
            Y = saveY;
            Font = saveFont;
        }
    }
}
