/*
 * Parses encoded figure and notation strings and draws them on the shared graphics surface gr,
 * moving the shared pen position X and Y as it goes. fLoadDrawString turns one figure record into
 * a clsGeom and appends it to AllObjects, and fDrawAll later paints everything in that list, so
 * each record must be loaded before the drawing pass. The notation methods (limits, sums, bars,
 * the Bezier sign with a trailing " d" variable, word problems, mixed and fixed-width text) split
 * their argument on commas and pass the pieces to fControl, which prints when printIt is true.
 * While moving below the line they raise bottomY, saveBottomY and SaveRootBottomY, and they
 * restore Y when done.
 */
using System;
using System.Collections;
using Math = System.Math;

namespace Syvilin
{
    public partial class clsFprint
    {

        private void fLoadDrawString(string getString)
        {
            int i = 0;
            // Each call builds one figure and appends it to AllObjects at the end.
            clsGeom set_Geom = new clsGeom();
            // The record has eight fields joined by ";;;": points, point labels, WithinSegment,
            // NoDraw, Type, Shape, Radius and OnCircle, read in that order by index.
            string[] FullArray = getString.Split(new string[] { ";;;" }, StringSplitOptions.None);

            // Points are written as "x,y" pairs joined by ":".
            string[] Xs = FullArray[0].Split(":".ToCharArray(), StringSplitOptions.None);
            for (i = 0; i <= Xs.Length - 1; i++)
            {
                string[] XorY = Xs[i].Split(",".ToCharArray(), StringSplitOptions.None);
                // The array grows by one slot on each pass, so its final length equals the number
                // of pairs.
                System.Array.Resize(ref set_Geom.Point, i + 1);
                // Each y is shifted down by the current writing position Y, so figure coordinates
                // are relative to the line being written; for example "30,40" with Y = 100 becomes
                // (30, 140).
                XorY[1] = Convert.ToString(Convert.ToInt32(Convert.ToInt32(XorY[1]) + Y));
                set_Geom.Point[i] = new MWPoint(Convert.ToInt32(XorY[0]), Convert.ToInt32(XorY[1]));
                // LowestY keeps the largest y seen, which is the lowest point on screen because y
                // grows downward.
                LowestY = Math.Max(LowestY, Convert.ToInt32(XorY[1]));
            }

            // Labels are ":"-separated and are matched to points by index, so label k names point
            // k.
            string[] PointLabelXs = FullArray[1].Split(":".ToCharArray(), StringSplitOptions.None);
            for (i = 0; i <= PointLabelXs.Length - 1; i++)
            {
                System.Array.Resize(ref set_Geom.PointLabel, i + 1);
                set_Geom.PointLabel[i] = PointLabelXs[i];
            }

            set_Geom.WithinSegment = FullArray[2];
            // Must parse as a boolean; when true, fDrawAll skips this figure's lines and circles,
            // but its dots and labels are still drawn.
            set_Geom.NoDraw = Convert.ToBoolean(FullArray[3]);
            // fDrawAll compares Type with "Line" and "Circle"; any other value only gets dots and
            // labels.
            set_Geom.Type = FullArray[4];
            set_Geom.Shape = FullArray[5];
            set_Geom.Radius = Convert.ToInt32(FullArray[6]);
            string[] OnCirclesXs = FullArray[7].Split(":".ToCharArray(), StringSplitOptions.None);
            for (i = 0; i <= OnCirclesXs.Length - 1; i++)
            {
                System.Array.Resize(ref set_Geom.OnCircle, i + 1);
                set_Geom.OnCircle[i] = OnCirclesXs[i];
            }

            // AllObjects holds clsGeom items, which fDrawAll casts back on every access.
            AllObjects.Add(set_Geom);
        }

        private void fLoadGiven(string getString, bool printIt)
        {
            // Null or empty input prints nothing, not even the heading.
            if (String.IsNullOrEmpty(getString))
            {
                return;
            }

            string[] GivenList = getString.Split(":".ToCharArray(), StringSplitOptions.None);
            // The heading and every item start at the fixed left edge X = 70.
            X = 70;
            fControl("<U>Given:<u>", printIt, false);
            for (int i = 0; i <= GivenList.Length - 1; i++)
            {
                // This control string is passed before every item, including the first, so the
                // list starts after the heading rather than on its line.
                fControl("<N> <n>", printIt, false);
                // X is reset after the control call so each item starts at the left edge again.
                X = 70;
                // Commas inside one item become spaces, so "AB,=,CD" prints as "AB = CD".
                fControl(GivenList[i].Replace(",", " "), printIt, false);
            }
        }

        private void fDrawAll()
        {
            // This draws all the original points.

            int i = 0;
            int j = 0;
            int radius = 0;

            MWFont LabelFont;
            LabelFont = new MWFont("Microsoft Sans Serif", 8);

            MWPen penGray;
            penGray = new MWPen(MWColor.Gray);

            // First pass draws the outlines in gray; dots and labels come in later passes so they
            // are painted on top.
            for (i = 0; i <= AllObjects.Count - 1; i++)
            {
                for (j = 0; j <= ((clsGeom) AllObjects[i]).Point.Length - 1; j++)
                {
                    // Outlines join consecutive points, so point j is paired with point j - 1 and
                    // point 0 only serves as a start.
                    if (j > 0)
                    {
                        if (!((clsGeom) AllObjects[i]).NoDraw)
                        {
                            // We will draw the line for a given clsGeom AllObjects[i]
                            // starting from j=1, because j=0 does not have a previous point
                            if (((clsGeom) AllObjects[i]).Type == "Line")
                            {
                                // For a Line figure with n points this draws n - 1 connected
                                // segments.
                                gr.DrawLine(penGray, ((clsGeom) AllObjects[i]).Point[j],
                                    ((clsGeom) AllObjects[i]).Point[j - 1]);
                            }
                            else if (((clsGeom) AllObjects[i]).Type == "Circle")
                            {
                                // Radius is the distance between the two points, rounded to an
                                // integer; for (0,0) and (3,4) it is sqrt(9 + 16) = 5.
                                radius = ((Convert.ToInt32(Math.Sqrt(Math.Pow(
                                    ((clsGeom) AllObjects[i]).Point[j - 1].X - ((clsGeom) AllObjects[i]).Point[j].X, 2) +
                                                                     Math.Pow(
                                                                         ((clsGeom) AllObjects[i]).Point[j - 1].Y -
                                                                         ((clsGeom) AllObjects[i]).Point[j].Y, 2)))));
                                // Point j - 1 is the center and the circle goes through point j,
                                // so the bounding square starts at center minus radius and has
                                // side 2 * radius.
                                gr.DrawEllipse(penGray, ((clsGeom) AllObjects[i]).Point[j - 1].X - radius,
                                    ((clsGeom) AllObjects[i]).Point[j - 1].Y - radius, radius * 2, radius * 2);
                            }
                        }
                    }
                }
            }

            MWSolidBrush PointLabelBrush;
            PointLabelBrush = new MWSolidBrush(MWColor.Black);
            // Second pass paints a filled dot on every point of a figure whose Type is not
            // "Circle".
            for (i = 0; i <= AllObjects.Count - 1; i++)
            {
                for (j = 0; j <= ((clsGeom) AllObjects[i]).Point.Length - 1; j++)
                {
                    if (((clsGeom) AllObjects[i]).Type != "Circle")
                    {
                        // The 10 by 10 square starts 5 pixels up and left of the point, which
                        // centers the dot on it.
                        gr.FillEllipse(PointLabelBrush, ((clsGeom) AllObjects[i]).Point[j].X - 5,
                            ((clsGeom) AllObjects[i]).Point[j].Y - 5, Convert.ToSingle(10), Convert.ToSingle(10));
                    }
                }
            }

            MWSolidBrush LabelBrush;
            LabelBrush = new MWSolidBrush(MWColor.FromArgb(33, 93, 198));

            // Records label text already drawn, so a point shared by several figures is labeled
            // once, at the spot where it first appears in AllObjects.
            ArrayList ExistingPointLabel;
            ExistingPointLabel = new ArrayList();

            for (i = 0; i <= AllObjects.Count - 1; i++)
            {
                for (j = 0; j <= ((clsGeom) AllObjects[i]).Point.Length - 1; j++)
                {
                    if (!(ExistingPointLabel.Contains(((clsGeom) AllObjects[i]).PointLabel[j])))
                    {
                        // Label text goes 5 pixels left of and 5 pixels below its point, so it
                        // sits under the dot.
                        gr.DrawString(((clsGeom) AllObjects[i]).PointLabel[j], LabelFont, LabelBrush,
                            Convert.ToSingle(((clsGeom) AllObjects[i]).Point[j].X - 5),
                            Convert.ToSingle(((clsGeom) AllObjects[i]).Point[j].Y + 5));
                        ExistingPointLabel.Add(((clsGeom) AllObjects[i]).PointLabel[j]);
                    }
                }
            }
        }

        private string CleanProofString(string getStr)
        {
            // Removes these markup sequences and leaves all other text untouched.
            getStr = getStr.Replace("<U>over,", "").Replace("<u>", "");
            getStr = getStr.Replace("<Z>", "").Replace("<z>", "");
            return getStr;
        }

        private void fLimit(string getString, bool printIt)
        {
            // The trailing comma makes the last real argument end at a separator, so the split
            // always leaves an extra empty element at the end.
            getString = getString + ",";
            string[] Arguments = getString.Split(",".ToCharArray(), StringSplitOptions.None);

            // Rejoins everything after the first comma into Arguments[1], skipping the trailing
            // empty element; "x:0,a,b" becomes "x:0,a,b," which splits into "x:0", "a", "b", "",
            // giving Arguments[1] = "a,b".
            for (int i = 2; i <= Arguments.Length - 2; i++)
            {
                Arguments[1] += "," + Arguments[i];
            }

            // The pen position is saved so the subscript can be placed under "lim" and the
            // expression can go back to the baseline.
            float TempY = Y;
            float TempX = X;
            // The non-short-circuit & evaluates both sides; InLimit is only ever set to true here,
            // never cleared.
            if (getString.IndexOf("|<p>") > -1 & printIt)
            {
                InLimit = true; // We're in a limit, so the limit needs to be underlined (if it isn't already)
            }

            fControl("lim", printIt, false);

            // With "<F>" in the input the subscript drops to 0.6 of the text height instead of
            // 0.4.
            if (getString.IndexOf("<F>") > -1)
            {
                Y += gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.6);
            }
            else
            {
                Y += gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.4);
            }

            // The subscript sits below the line, so every bottom tracker is raised to at least its
            // baseline.
            bottomY = Math.Max(Y, bottomY);
            saveBottomY = Math.Max(Y, saveBottomY);
            SaveRootBottomY = Math.Max(Y, SaveRootBottomY);

            // Moves back to where "lim" started so the subscript begins under it.
            X = TempX;
            // The appended ":" ensures the split returns at least two entries, so
            // LimitVariables[1] exists even when no target is given.
            Arguments[0] += ":";

            string[] LimitVariables = Arguments[0].Split(":".ToCharArray(), StringSplitOptions.None);
            if (String.IsNullOrEmpty(LimitVariables[0]))
            {
                LimitVariables[0] = " ";
            }

            if (String.IsNullOrEmpty(LimitVariables[1]))
            {
                LimitVariables[1] = " ";
            }

            if (LimitVariables.Length == 1)
            {
                fControl("<S>" + LimitVariables[0] + "<s>", printIt, false);
            }
            else
            {
                // Draws the variable and a dash, then two more dashes each pulled back by 0.4 of a
                // dash width so they overlap into one longer shaft.
                fControl("<S>" + LimitVariables[0] + "-" + "<s>", printIt, false);
                X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.4);
                fControl("<S>-<s>", printIt, false);
                X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.4);
                fControl("<S>-<s>", printIt, false);

                // The arrowhead is pulled back by 0.5 of a dash width for GalmevexFont and by 0.7
                // otherwise.
                if (Font.Name == "GalmevexFont")
                {
                    X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.5);
                    fControl("<S>" + ">" + LimitVariables[1] + "<s>", printIt, false);
                }
                else
                {
                    X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.7);

                    // For other fonts ">" is drawn 0.04 of a text height lower than the dashes.
                    Y += gr.MeasureString(">", Font).Height * Convert.ToSingle(0.04);
                    fControl("<S>" + ">" + "<s>", printIt, false);
                    // That lowering is undone before the target is drawn unless the target
                    // contains "I", in which case the target is drawn at the same lowered height.
                    if (LimitVariables[1].IndexOf("I") <= -1)
                    {
                        Y -= gr.MeasureString(">", Font).Height * Convert.ToSingle(0.04);
                    }

                    fControl("<S>" + LimitVariables[1] + "<s>", printIt, false);
                }
            }

            // Returns to the baseline so the expression is written at normal height after the
            // subscript.
            Y = TempY;

            X += gr.MeasureString("-", Font).Width * Convert.ToSingle(0.4);
            // The rejoined remainder, which may itself contain commas, is printed as the limit's
            // expression.
            fControl(Arguments[1], printIt, false);
        }

        private void fSummation(string getString, bool printIt)
        {
            // After the trailing comma, index 0 picks the sign ("sum", "bar" or anything else) and
            // indexes 1 and 2 hold the lower and upper values.
            getString = getString + ",";
            string[] SummationVariables = getString.Split(",".ToCharArray(), StringSplitOptions.None);

            // Empty lower or upper values become a single space, so the following fControl calls
            // always get some text.
            if (String.IsNullOrEmpty(SummationVariables[1]))
            {
                SummationVariables[1] = " ";
            }

            if (String.IsNullOrEmpty(SummationVariables[2]))
            {
                SummationVariables[2] = " ";
            }

            // Index 3 is optional; the length check prevents reading past the end of the array.
            if (SummationVariables.Length > 3 && String.IsNullOrEmpty(SummationVariables[3]))
            {
                SummationVariables[3] = " ";
            }

            if (getString.IndexOf("|<p>") > -1 & printIt)
            {
                InSummation = true; // We're in a sum, so the sum needs to be underlined (if it isn't already)
            }

            float TempY = Y;
            // Y moves down to 0.85 of the text height, the sign's baseline; TempY keeps the
            // original so the line's baseline can be restored at the end.
            Y += gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.85);
            if (SummationVariables[0] == "sum")
            {
                fControl(" ", printIt, false);
                // YBeforeTop is one text height above the sign's baseline and marks the top bar of
                // the sign.
                float YBeforeTop = Y - gr.MeasureString(getString, Font).Height;

                if (printIt) // We're printing a sum
                {
                    MWPen Bold;
                    MWPen Stripe = new MWPen(whichBrush, 1);
                    gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                    if (Font.Name == "GalmevexFont")
                    {
                        Bold = new MWPen(whichBrush, 2);
                    }
                    else
                    {
                        Bold = new MWPen(whichBrush, 1);
                    }

                    // The sigma has six strokes: the top bar, a short right tick down to 0.8
                    // height, a thin diagonal to mid-height, a thin diagonal back to the
                    // bottom-left, the bottom bar, and a tick up to 0.2 height; both bars are two
                    // dash widths long.
                    gr.DrawLine(Bold, X, YBeforeTop, X + gr.MeasureString("--", Font).Width, YBeforeTop);

                    gr.DrawLine(Bold, Convert.ToSingle(X + gr.MeasureString("--", Font).Width),
                        Convert.ToSingle(Y - gr.MeasureString(getString, Font).Height),
                        Convert.ToSingle(X + gr.MeasureString("--", Font).Width),
                        Convert.ToSingle(Y - gr.MeasureString(getString, Font).Height * 0.8));

                    gr.DrawLine(Stripe, X, YBeforeTop, Convert.ToSingle(X + gr.MeasureString("-", Font).Width),
                        Convert.ToSingle(Y - gr.MeasureString(getString, Font).Height * 0.5));

                    gr.DrawLine(Stripe, X + gr.MeasureString("-", Font).Width, Y - gr.MeasureString(getString, Font).Height / 2f, X, Y);

                    gr.DrawLine(Bold, X, Y, X + gr.MeasureString("--", Font).Width, Y);

                    gr.DrawLine(Bold, Convert.ToSingle(X + gr.MeasureString("--", Font).Width), Y,
                        Convert.ToSingle(X + gr.MeasureString("--", Font).Width),
                        Convert.ToSingle(Y - gr.MeasureString(getString, Font).Height * 0.2));
                }

                // RightEnd is the right edge of the drawn sign and is used to find where the
                // expression starts.
                float RightEnd = Convert.ToSingle(X + gr.MeasureString("--", Font).Width);
                // A lower limit without "/" is raised by 0.2 of a height, while one containing "/"
                // is lowered by 0.1 so the taller fraction clears the sign.
                if (SummationVariables[1].IndexOf("/") == -1)
                {
                    Y -= gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.2);
                }
                else
                {
                    Y += gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.1);
                }

                float Xdummy = X;
                // Centers the lower limit under the sign: the X of a non-printing fControl call
                // serves as the text width, so a 20-wide limit under a 30-wide sign starts at X +
                // 15 - 10 = X + 5.
                X = Xdummy + Convert.ToSingle((gr.MeasureString("--", Font).Width / 2)) -
                    (Convert.ToSingle(fControl("<S>" + SummationVariables[1] + "<s>", false, false).X) / 2);
                fControl("<S>" + SummationVariables[1] + "<s>", printIt, false);

                // LeftEnd records where the lower limit ended so the widest part can be found
                // later.
                float LeftEnd = X;

                bottomY = Math.Max(Y, bottomY);
                saveBottomY = Math.Max(Y, saveBottomY);
                SaveRootBottomY = Math.Max(Y, SaveRootBottomY);

                X = Xdummy + Convert.ToSingle(gr.MeasureString("--", Font).Width / 2) -
                    (Convert.ToSingle(fControl("<S>" + SummationVariables[2] + "<s>", false, false).X) / 2);

                // The upper limit goes one text height above the top bar and 0.2 height higher
                // again if it contains "/".
                Y = YBeforeTop - gr.MeasureString(getString, Font).Height;
                if (SummationVariables[2].IndexOf("/") > -1)
                {
                    Y -= gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.2);
                }

                fControl("<S>" + SummationVariables[2] + "<s>", printIt, false);

                // SaveRootTopY is set to 0.8 text height below the upper limit's writing position.
                SaveRootTopY = Y + gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.8);

                LeftEnd = Math.Max(X, LeftEnd);
                // X continues after whichever is furthest right: the lower limit, the upper limit
                // or the sign.
                X = Math.Max(LeftEnd, RightEnd);
            }
            else if (SummationVariables[0] == "bar")
            {
                // The vertical bar runs from 1.4 text heights above Y to 0.5 below it, and only
                // the leading space and line are skipped when printIt is false.
                if (printIt)
                {
                    fControl(" ", printIt, false);

                    MWPen Bold;
                    if (Font.Name == "GalmevexFont")
                    {
                        gr.SmoothingMode = MWSmoothingMode.AntiAlias;
                        Bold = new MWPen(whichBrush, 2);
                    }
                    else
                    {
                        Bold = new MWPen(whichBrush, 1);
                    }

                    gr.DrawLine(Bold, X, Convert.ToSingle(Y - gr.MeasureString(getString, Font).Height * 1.4), X,
                        Convert.ToSingle(Y + (gr.MeasureString(getString, Font).Height * 0.5)));
                }

                // Even with short values, the next text starts at least one "." width past the
                // bar.
                float RightEnd = X + gr.MeasureString(".", Font).Width;

                float YBeforeTop = Y;

                // The lower value sits 0.3 text height above the lowered Y, and the bottom
                // trackers are raised to that position.
                Y -= gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.3);

                bottomY = Math.Max(Y, bottomY);
                saveBottomY = Math.Max(Y, saveBottomY);
                SaveRootBottomY = Math.Max(Y, SaveRootBottomY);

                float Xdummy = X;
                fControl("<S>" + SummationVariables[1] + "<s>", printIt, false);

                // The end of the lower value is kept before X is rewound, so the upper value
                // starts at the same left position.
                float SpaceForBottom = X;
                X = Xdummy;

                // The upper value goes 1.9 text heights above the lowered baseline.
                Y = YBeforeTop - gr.MeasureString(getString, Font).Height * Convert.ToSingle(1.9);

                fControl("<S>" + SummationVariables[2] + "<s>", printIt, false);
                // X moves past whichever is widest: the bar spacing or either value.
                X = Math.Max(RightEnd, Math.Max(X, SpaceForBottom));
            }
            else
            {
                // The sign is a straight stroke plus two Bezier curves, curling up and right at
                // the top and down and left at the bottom, all scaled by the "." width and text
                // height.
                if (printIt) // We're printing a root
                {
                    fControl(" ", printIt, false);
                    gr.SmoothingMode = MWSmoothingMode.AntiAlias;

                    MWPen Bold;
                    if (Font.Name == "GalmevexFont")
                    {
                        Bold = new MWPen(whichBrush, 2);
                    }
                    else
                    {
                        Bold = new MWPen(whichBrush, 1);
                    }

                    gr.DrawLine(Bold, Convert.ToSingle(X + (gr.MeasureString(".", Font).Width * 0.3)),
                        Y - gr.MeasureString(getString, Font).Height, X, Y);
                    gr.DrawBezier(Bold, X + (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.3)),
                        Y - gr.MeasureString(getString, Font).Height,
                        X + (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.45)),
                        Y - (gr.MeasureString(getString, Font).Height * Convert.ToSingle(1.46)),
                        X + (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.65)),
                        Y - (gr.MeasureString(getString, Font).Height * Convert.ToSingle(1.46)),
                        X + (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.75)),
                        Y - (gr.MeasureString(getString, Font).Height * Convert.ToSingle(1.14)));
                    gr.DrawBezier(Bold, X, Y, X - (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.15)),
                        Y + (gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.56)),
                        X - (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.3)),
                        Y + (gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.56)),
                        X - (gr.MeasureString(".", Font).Width * Convert.ToSingle(0.4)),
                        Y + (gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.17)));
                }

                // RightEnd and LeftEnd are measured from the sign's left edge and set the minimum
                // spacing and the upper value's start.
                float RightEnd = X + gr.MeasureString(".", Font).Width;
                float LeftEnd = X;
                float YBeforeTop = Y;

                Y -= gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.3);

                bottomY = Math.Max(Y, bottomY);
                saveBottomY = Math.Max(Y, saveBottomY);
                SaveRootBottomY = Math.Max(Y, SaveRootBottomY);

                // Length 4 means the input had exactly two commas (for example "k,f(x),x"), so
                // there are no limits and index 1 is the expression.
                if (SummationVariables.Length > 1 && SummationVariables.Length != 4)
                {
                    fControl("<S>" + SummationVariables[1] + "<s>", printIt, false);
                }

                float SpaceForBottom = X;
                // The upper value starts 0.8 of a "." width right of the sign's left edge.
                X = LeftEnd + gr.MeasureString(".", Font).Width * Convert.ToSingle(0.8);

                Y = YBeforeTop - gr.MeasureString(getString, Font).Height * Convert.ToSingle(1.9);

                if (SummationVariables.Length > 2 && SummationVariables.Length != 4)
                {
                    fControl("<S>" + SummationVariables[2] + "<s>", printIt, false);
                }

                X = Math.Max(RightEnd, Math.Max(X, SpaceForBottom));
                Y = TempY;
                // With limits, the expression and variable sit at indexes 3 and 4; "k,0,1,f(x),x"
                // gives six entries, lower 0, upper 1, expression f(x), and " dx" is printed.
                if (SummationVariables.Length == 4)
                {
                    // With exactly two arguments, index 1 is the expression and index 2 the
                    // variable.
                    fControl(SummationVariables[1], printIt, false);
                    fControl(" d" + SummationVariables[2], printIt, false);
                }
                else
                {
                    if (SummationVariables.Length > 3)
                    {
                        fControl(SummationVariables[3], printIt, false);
                    }

                    if (SummationVariables.Length > 4)
                    {
                        fControl(" d" + SummationVariables[4], printIt, false);
                    }
                }
            }

            // Restores the original baseline for every sign kind before the sum's expression is
            // printed.
            Y = TempY;

            // Only the "sum" branch prints index 3 here, 0.4 dash width after the sign; the third
            // branch already printed its own expression.
            if (SummationVariables[0] == "sum" & SummationVariables.Length > 3) // Now we're going to print the expression
            {
                X += gr.MeasureString("-", Font).Width * Convert.ToSingle(0.4);
                fControl(SummationVariables[3], printIt, false);
            }
        }

        private void fMixed(string getString, bool printIt)
        {
            // Only the first two comma-separated pieces are printed, back to back, and any further
            // pieces are ignored.
            string[] Arguments = getString.Split(",".ToCharArray(), StringSplitOptions.None);
            fControl(Arguments[0], printIt, false);
            fControl(Arguments[1], printIt, false);
        }

        private void fWordProblem(string getString, bool printIt)
        {
            string[] Arguments = getString.Split(",".ToCharArray(), StringSplitOptions.None);

            // Both prefixes are removed, so the remaining text selects the problem kind; any value
            // other than "1" or "sci" prints nothing.
            string WhichProblem = Arguments[0].Replace("<P>|<p>", "").Replace("<P>W|<p>", "");

            if (WhichProblem == "1") // An x% of y is z word problem
            {
                // Arguments 1 to 3 fill in "x% of y = z"; for example "1,20,50,10" prints "20% of
                // 50 = 10".
                fControl(Arguments[1] + "% of " + Arguments[2] + " = " + Arguments[3], printIt, false);
            }
            else if (WhichProblem == "sci") // Scientific Notation
            {
                // The exponent is wrapped in <E> ... <e> so fControl can format it apart from the
                // mantissa.
                fControl(Arguments[1] + "*10<E>" + Arguments[2] + "<e>", printIt, false);
            }
        }

        private void fFixedWidth(string getString, bool printIt)
        {
            // FixedWidth stays true only for this one fControl call and is set back to false after
            // it, so text printed later is not affected.
            FixedWidth = true;
            fControl(getString, printIt, false);
            FixedWidth = false;
        }
    }
}
