/*
 * Lays out and draws a marked-up string on an MWGraphics surface, moving a pen position (X, Y) as
 * it goes and returning where the cursor ended. fPrint stores the surface and startFprint either
 * draws the raw text or passes the string to fControl, which the private builders here (fraction,
 * root, exponent, colour, pointer, crossout, underline, long division, arrow, dot, subscript) call
 * back into for their own sub-parts. The builders share X, Y, Font, whichBrush and the vertical
 * bookkeeping in topY, bottomY, saveBottomY and the SaveRoot pair, saving and restoring them
 * around each nested part. Fractions, roots and long division first call fControl with printIt
 * false to find sizes, then call it again with the caller's printIt to draw.
 */
using System;
using System.Collections;

namespace Syvilin
{
	public partial class clsFprint
	{
		/// <summary>
		/// Read only by fExponent: when false, a superscript that is just + or - stays full size
		/// and is raised instead; when true it shrinks like any other exponent.
		/// </summary>
		public bool isChemistry = false;
		public bool allowSpaces = false; // To return the FPRINT value sent with an underscore.
		private ArrayList AllObjects = new ArrayList(); // Track the objects for continuity.
		/// <summary>
		/// Set to 2000 by 2000 in the constructor; checkHorizontalFit compares the projected right
		/// edge against its X.
		/// </summary>
		public MWPoint ObjectDimensions = new MWPoint(); // Size of the object being printed. Also where the typing cutoff line is.
		/// <summary>
		/// fUnderline adds a point here when it prints an underline whose content is empty or
		/// whitespace.
		/// </summary>
		public ArrayList ComboBoxLocation = new ArrayList(); // Location of combo blanks.
		public string Explanation = "";
		public bool CheckLinks = true; // Decide where to check for links.
		public int FixedWidthSize = 20;

		/// <summary>
		/// Pen position; every builder leaves X to the right of what it laid out, and most restore
		/// Y after shifting it.
		/// </summary>
		public float X = 0;
		/// <summary>
		/// Reset to zero at the start of each fPrint call.
		/// </summary>
		public float MaxX = 0; // Track the maximum value of X reached.
		public float Y = 0;
		/// <summary>
		/// Written by fPointer, which records the pen position here for pointer content that has no
		/// Q.
		/// </summary>
		public float PencilX;
		public float PencilY;

		public MWColor ForeColor = MWColor.Black;
		public MWColor CTagColor = MWColor.Red;
		/// <summary>
		/// Builders swap this for smaller copies (65% or 50% size) and put the original back
		/// afterwards; many branches compare Font.Name with "GalmevexFont" to choose pen widths and
		/// offsets.
		/// </summary>
		public MWFont Font = new MWFont("GalmevexFont", 12F);
		/// <summary>
		/// When false, startFprint draws the string as-is and no markup is interpreted.
		/// </summary>
		public bool IsFormatted = true;

		private string AllTagStr = "FERCPNXUBSHOWDTYMZLAGJVQ";
		private string TagStr = "FRCEISMZLAGJW";

		public string AllowedKeyString = "";
		public string AllowedPhrases = "";
		public string AllowedBegin = ""; // First letters that should be handled separately.

		/// <summary>
		/// These form the cursor returned by startFprint; they are set by the unformatted path,
		/// fGreatLessThan and fDotMultiply.
		/// </summary>
		private float currentY = 0F;
		private float currentX = 0F;
		/// <summary>
		/// With SaveRootTopY, holds the vertical extent of the content under a root or
		/// long-division sign; fRoot and fLongDivide reset it to 0 before measuring, and 0
		/// afterwards means no nested call set it, so bottomY is used instead.
		/// </summary>
		private float SaveRootBottomY = 0;
		/// <summary>
		/// Bottom of the output so far; spaceLine starts the next line below it and returnVertical
		/// reads it after a trial print.
		/// </summary>
		public float saveBottomY = 0;
		private float bottomY = 0; // Remember the bottom of a nested structure.
		private float SaveRootTopY = 0;
		private float topY = 0;
		public float FontOffset = 0.9F; // Some results use the bottom while others use the top. Find out key cases and empirically find a medium offset.

		/// <summary>
		/// Set by fPrint or checkHorizontalFit; every builder measures through it, so it must be
		/// set before any layout runs.
		/// </summary>
		private MWGraphics gr;
		/// <summary>
		/// Recreated from ForeColor on every startFprint; fColor replaces it for its content and
		/// restores it afterwards.
		/// </summary>
		private MWSolidBrush whichBrush;
		/// <summary>
		/// Latched to X on the first formatted call where it is still 0; spaceLine returns X here
		/// at each new line.
		/// </summary>
		private float startX;
		private int MatrixTab = 0;

		public bool InMatrix = false;
		public bool InLimit = false;
		public bool InSummation = false;
		public bool InShape = false;
		public bool InBracket = false;

		/// <summary>
		/// Multiplies vertical offsets in spaceLine, fUnderline and fLongDivide; at -1, fLongDivide
		/// also swaps its Min and Max when merging bounds.
		/// </summary>
		public float Inverter = 1F; // Use this to invert the directions for height.

		public bool FixedWidth = false; // Don't allow the result to overhang the linewidth.

		public bool IsAndroid = false;
		public bool IsIOS = false;

		private int LowestY = 0; // Lowest global Y that we have reached.

		public float ScaleFactor = 1F;

		/// <summary>
		/// Sets a 2000 by 2000 area, black text, red colour tags and the default font, with
		/// platform-specific fonts where IsIOS or IsAndroid is true at this point.
		/// </summary>
		public clsFprint()
		{
			X = 0;
			Y = 0;
			ObjectDimensions.X = 2000;
			ObjectDimensions.Y = 2000;
			ForeColor = MWColor.Black;
			CTagColor = MWColor.Red;
			Font = new MWFont("GalmevexFont", 12);
			IsFormatted = true;
			if (IsIOS)
			{
				Font = new MWFont("MONOSPACE", 17);
				Inverter = -1;
			}
			if (IsAndroid)
			{
				Font = new MWFont("Corporate Mono", 17);
				ScaleFactor = 0.5F;
			}
		}

		/// <summary>
		/// Public entry point: keeps the surface for all builders and returns the final cursor;
		/// with autoSpace, a call that finds saveBottomY nonzero from earlier output starts a new
		/// line below it.
		/// </summary>
		public MWPoint fPrint(string getString, MWGraphics getGraphics, bool autoSpace = true)
		{
			// Initializations.
			gr = getGraphics;
			return startFprint(getString, autoSpace);
		}

		private MWPoint startFprint(string getString, bool autoSpace)
		{
			// Clear the nesting flags and MaxX so each call starts outside any structure.
			InMatrix = false;
			InLimit = false;
			InSummation = false;
			InShape = false;
			InBracket = false;
			MaxX = 0F;

			// Initialize stuff.
			whichBrush = new MWSolidBrush(ForeColor);
			// Only the first call with startX still 0 fixes the left margin; later calls keep it.
			if (startX == 0) startX = X;

			if (IsFormatted == false)
			{
				// Unformatted text is drawn in one piece and the cursor stays at the start point
				// rather than moving past the text.
				gr.DrawString(getString, Font, whichBrush, X, Y);
				currentY = Y;
				currentX = X;
				saveBottomY = Y;
			}
			else
			{			
				// An exception during layout ends formatting, and the method still returns the
				// last recorded currentX and currentY.
				try
				{
					// spaceLine runs before saveBottomY is overwritten, because it positions the
					// new line from the previous bottom.
					if (autoSpace == true && (saveBottomY != 0)) spaceLine(getString);
					saveBottomY = Y;
					fControl(getString, true);
				} catch(Exception e)
				{
				}
			}

			// Return where final cursor is.
			return new MWPoint { X = Convert.ToInt32(currentX), Y = Convert.ToInt32(currentY) };
		}

		/// <summary>
		/// Finds the height of a string by printing it with a fresh instance onto a 1 by 1 bitmap
		/// and reading that instance's saveBottomY, then adds three font sizes; with size 12 and a
		/// bottom of 40 it returns 76.
		/// </summary>
		public float returnVertical(string getString, MWFont getFont)
		{
			MWBitmap bap = new MWBitmap(1, 1, MWPixelFormat.Format24bppRgb);
			clsFprint tempF = new clsFprint();
			tempF.Font = getFont;
			tempF.CheckLinks = false;
			MWGraphics temGr = new MWGraphics(bap);
			tempF.fPrint(" <N>" + getString + "<n>", temGr);
			return tempF.saveBottomY + getFont.Size * 3;	
		}

		/// <summary>
		/// Measures the string with printIt false to see whether it fits; the measuring pass moves
		/// the pen and bottoms, so those fields are saved first and restored before returning.
		/// </summary>
		public bool checkHorizontalFit(string getString, MWGraphics getGraphics, int getMargin)
		{
			gr = getGraphics;

			// We need to save sufficient data because we are peeking into this cycle to see if it fits before continuing.
			float saveX = X;
			float saveY = Y;
			float saveBottomY1 = bottomY;
			float saveTopY = topY;
			float saveSaveBottomY = saveBottomY;
			float saveSaveRootTopY = SaveRootTopY;
			float saveSaveRootBottomY = SaveRootBottomY;

			bool allowsHorizontal = true;
			// The X of the fControl result is taken as the width; with X 1500, width 400 and
			// margin 150, 2050 exceeds 2000 and the result is false.
			if (X + fControl(getString, false).X + getMargin > ObjectDimensions.X) allowsHorizontal = false;

			// Set everything back.
			X = saveX;
			Y = saveY;
			bottomY = saveBottomY1;
			topY = saveTopY;
			saveBottomY = saveSaveBottomY;
			SaveRootTopY = saveSaveRootTopY;
			SaveRootBottomY = saveSaveRootBottomY;
			return allowsHorizontal;
		}

		/// <summary>
		/// Returns how many stacked rows a fraction string needs, starting from 1. Without
		/// "&lt;F&gt;" it is 1 plus the number of slashes, so "a/b/c" gives 3. With "&lt;F&gt;" it
		/// scans every character: each F raises and each f lowers the nesting count, E and e do the
		/// same for an exponent count, and a slash outside any exponent adds a row either when
		/// outside all F nesting or when the nesting differs from the last counted slash.
		/// "&lt;F&gt;a/b&lt;f&gt;" gives 2, and so does "&lt;F&gt;a/b/c&lt;f&gt;", because its
		/// second slash is at the same nesting.
		/// </summary>
		private int GetFractionLevels(string getString)
		{
			int totalFThere = 0;
			int fractionLevels = 0;
			int i = 0;
			int fractionLevelsMax = 1;
			int exponentLevel = 0;
			if (getString.IndexOf("<F>") >= 0)
			{
				for (i = 0; i <= getString.Length - 1; i++)
				{
					if (getString.Substring (i, 1) == "F")
						totalFThere++;
					else if (getString.Substring (i, 1) == "E")
						exponentLevel++;
					else if (getString.Substring (i, 1) == "e")
						exponentLevel--;
					else if (getString.Substring (i, 1) == "/" && exponentLevel <= 0)
					{
                        if (totalFThere > 0)
						{ 
							if (fractionLevels != totalFThere)
							{
								fractionLevelsMax++;
								fractionLevels = totalFThere;
							}
						}
						else
						{
							fractionLevels = 0;
							fractionLevelsMax++;
						}
					}
                    else if (getString.Substring (i, 1) == "f")
						totalFThere--;
				}
			}
			else if (getString.IndexOf("/") >= 0)
			{
				for (i = 0; i <= getString.Length - 1; i++)
				{
					if (getString.Substring (i, 1) == "/")
						fractionLevelsMax++;
				}
			}
			return fractionLevelsMax;
		}

		/// <summary>
		/// Stacks the parts of a slash-separated string: each part is measured, centred on the
		/// widest, drawn one row below the last, and separated by a rule. Afterwards the cursor
		/// sits at the right end of the widest part on the starting Y, and the bottoms are extended
		/// to cover the stack.
		/// </summary>
		private void fFraction(string getString, bool printIt)
		{
			string ogFrac = getString;

			// Find what part is fraction.
			string[] arrFractions = null;
			int i = 0;
			float saveY = 0;
			float saveX = 0;
			ArrayList arrWidths = new ArrayList();
			ArrayList arrWidths2 = new ArrayList();
			string newFractionString = "";
			int fractionsThere = 0;
			int fractionLevels = 0;
			// In "<F>" mode, slashes inside a nested <F>...<f> are tagged with <TEMP> so this
			// level does not split on them. For example, "a/<F>b/c<f>" becomes "a/<F>b<TEMP>c<f>",
			// splits into "a" and "<F>b<TEMP>c<f>", and the tag is turned back into "/" below.
			if (getString.IndexOf("<F>") >= 0)
			{
				for (i = 0; i <= getString.Length - 1; i++)
				{
					// Conditions for decreasing and increasing the divider.
					if (i > 0 && i < getString.Length -1)
					{
						// Find out if this is a tag.
						if (getString.Substring (i - 1, 1) == "<") {
							if (getString.Substring (i + 1, 1) == ">") {
								if (getString.Substring (i, 1) == "F")
									fractionsThere++;
								else {
									if (getString.Substring (i, 1) == "f")
										fractionsThere--;
								}
							}
						}
					}

					if (getString.Substring (i, 1) == "/")
					{
						// We are in a fraction.
						if (fractionsThere > 0) {
							newFractionString += "<TEMP>";
							if (fractionLevels != fractionsThere)
							{
								fractionLevels = fractionsThere;
							}
						}
						else
						{
							fractionLevels = 0;
						}
					}
					
					// Finally.
					newFractionString += getString.Substring(i, 1);		
				}
				getString = (newFractionString).Replace("<TEMP>/", "<TEMP>");
			}

			saveY = Y;
			saveX = X;

			// Split into fractions.
			arrFractions = getString.Split ("/".ToCharArray ());

			// For fractions, we need to replace the / symbol.
			for (i = 0; i <= arrFractions.Length - 1; i++) {
				// Check for missing values.
				if (String.IsNullOrEmpty (arrFractions [i])) {
					arrFractions [i] = " ";
				}
				arrFractions [i] = arrFractions [i].Replace ("<TEMP>", "/");
			}

			// Move the numerator up. Use the number of division signs and levels there.
			Y -= (gr.MeasureString (arrFractions [0], Font).Height * (GetFractionLevels (ogFrac) - 1)) * Convert.ToSingle (0.5);

			// Adjust for summation sign.
			if (arrFractions [0].IndexOf ("<A>sum") > -1) {
				Y -= gr.MeasureString ("o", Font).Height * Convert.ToSingle (0.4);
			}

			// topY keeps the highest point reached, for enclosing roots and divisions.
			topY = Math.Min (topY, Y);

			// Find out the widths of each part so we can center the denominator.
			for (i = 0; i <= arrFractions.Length - 1; i++) {
				// Both lists get the same widths; arrWidths keeps part order for centring each
				// row, and arrWidths2 is sorted so its last entry is the widest.
				arrWidths.Add (fControl (arrFractions [i], false).X);
				arrWidths2.Add (fControl (arrFractions [i], false).X);
			}
			// Find the maximum path width using an arraylist sort.
			arrWidths2.Sort ();
			// Find width using the maximum  length, but also recentering the values.
			X = saveX + (Convert.ToSingle (arrWidths2 [arrWidths2.Count - 1]) - Convert.ToSingle (arrWidths [0])) / 2;

			// Start printing.
			for (i = 0; i <= arrFractions.Length - 1; i++) {
				int exponentLevelHere = GetFractionLevels (arrFractions [i]);
				// A part that is itself a fraction gets half a height per extra row before and
				// after drawing, so the next row clears it.
				Y += (gr.MeasureString (arrFractions [i], Font).Height * (exponentLevelHere - 1)) * Convert.ToSingle (0.5);
				// Adjust for summation sign.
				if (arrFractions [0].IndexOf ("<A>sum") > -1) {
					Y += gr.MeasureString ("o", Font).Height * Convert.ToSingle (0.4);
				}
				fControl (arrFractions [i], printIt);
				// Move up for second part.
				Y += (gr.MeasureString (arrFractions [i], Font).Height * (exponentLevelHere - 1)) * Convert.ToSingle (0.5);
				// Adjust for summation sign.
				if (arrFractions [0].IndexOf ("<A>sum") > -1) {
					Y += gr.MeasureString ("o", Font).Height * Convert.ToSingle (0.4);
				}
				if (i < arrFractions.Length - 1) {
					if (printIt) {
						// Draw a line if past first part of fraction.
						float multiple = 0;
						int lineWidth = 0;
						// GalmevexFont gets a 2-pixel anti-aliased rule at 0.8 of the row height;
						// other fonts get a 1-pixel unsmoothed rule at 0.9.
						if (Font.Name == "GalmevexFont") {
							multiple = 0.8F;
							lineWidth = 2;
							gr.SmoothingMode = MWSmoothingMode.AntiAlias;
						} else {
							multiple = 0.9F;
							lineWidth = 1;
							gr.SmoothingMode = MWSmoothingMode.None;
						}	
						bool extend = false;
						// When either neighbouring row holds its own fraction, the rule starts a
						// little left of saveX and runs past the widest row, so it stands out from
						// the inner rules.
						if (GetFractionLevels (arrFractions [i + 1]) > 1)
							extend = true;
						if (GetFractionLevels (arrFractions [i]) > 1)
							extend = true;
						if (extend) {
							gr.DrawLine (new MWPen (whichBrush, lineWidth), Convert.ToSingle (saveX - gr.MeasureString ("_", Font).Width * 0.1), Y + Convert.ToSingle (gr.MeasureString (arrFractions [i], Font).Height * multiple), saveX + Convert.ToSingle (arrWidths2 [arrWidths2.Count - 1]) + gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.35), Y + Convert.ToSingle (gr.MeasureString (arrFractions [i], Font).Height * multiple));
						} else {
							gr.DrawLine (new MWPen (whichBrush, lineWidth), Convert.ToSingle (saveX + gr.MeasureString ("_", Font).Width * 0.2), Y + Convert.ToSingle (gr.MeasureString (arrFractions [i], Font).Height * multiple), saveX + Convert.ToSingle (arrWidths2 [arrWidths2.Count - 1]), Y + Convert.ToSingle (gr.MeasureString (arrFractions [i], Font).Height * multiple));
						}
						gr.SmoothingMode = MWSmoothingMode.None;
					}
					// Move down for second number.
					Y = Y + gr.MeasureString (arrFractions [i], Font).Height;

					// Update the various bottoms.
					bottomY = Y;
					X = saveX + (Convert.ToSingle (arrWidths2 [arrWidths2.Count - 1]) - Convert.ToSingle (arrWidths [i + 1])) / 2;
				}
			}

			// Aftermath.

			// Position cursor at end of divider line.
			X = saveX + Convert.ToSingle (arrWidths2 [arrWidths2.Count - 1]);
			Y = saveY;

            // Update bottom values.
			saveBottomY = Math.Max (saveBottomY, bottomY);

            SaveRootBottomY = Math.Max (SaveRootBottomY, bottomY);
			SaveRootTopY = Math.Min (SaveRootTopY, topY);
		}

		/// <summary>
		/// Draws a root sign around the content, with an optional index given as a leading
		/// "&lt;I&gt;index&lt;i&gt;". The content is measured first to find its height, the index
		/// is drawn small and raised, then the content is drawn and the overbar and V strokes are
		/// fitted to the recorded top and bottom.
		/// </summary>
		private void fRoot(string getString, bool printIt)
		{
			// See if first root should be extracted.
			string rootIndex = "";
			// Index characters are copied starting after the three characters of "<I>" until "<i>"
			// is found; that prefix is then cut from the content.
			int i = 3;	
			if (getString.IndexOf("<") == 0 && getString.IndexOf("I") == 1 && getString.IndexOf(">") == 2)
			{
				while (i < getString.Length - 3)
				{
					rootIndex = rootIndex + getString.Substring(i, 1);
					i++;
					if (getString.Substring(i, 1) == "<" && getString.Substring(i + 1, 1) == "i" && getString.Substring(i + 2, 1) == ">") {
                        getString = getString.Substring (i + 3);
						break;
					}
				}
			}

			// Save some stuff.
			float saveY = 0;
			float saveX = 0;
			saveX = X;
			saveY = Y;

			// Store some values.
			if (printIt)
			{
				// When printing, the root's own top and bottom are reset so the measuring pass
				// below records only this content.
				topY = Y;
				SaveRootBottomY = 0;
				SaveRootTopY = Y;
			}
			// Check how much space root should take up.
			fControl(getString, false);
			// If no nested structure set SaveRootBottomY, the plain bottom from the measurement is
			// used.
			if (printIt && SaveRootBottomY == 0)
				SaveRootBottomY = bottomY;

			// We need to do a formatted print to reach the bottom left corner.
			X = saveX;
			Y = saveY;
			// The index is drawn at 65% size, raised by a tenth of a '-' width; X then steps back
			// half a '-' width so the sign overlaps the index.
			if (printIt && rootIndex.Length > 0)
			{
				
				// Make the font smaller.
				MWFont newFont = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.65));
				MWFont originalFont = Font;
				saveY = Y;
				Y -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.1);
				Font = newFont;
				fControl(rootIndex, printIt);
				Y = saveY;
				Font = originalFont;
				X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.5);
			}

			if (Font.Name == "GalmevexFont")
				X += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.5);
			else
				X+= gr.MeasureString("_", Font).Width * Convert.ToSingle(0.35);
			
			// Draw the v line.
			float vlineX = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.3);
			float saveX1 = X;
			float saveTop = SaveRootTopY;
			X+= gr.MeasureString("_", Font).Width * Convert.ToSingle(0.2);
			fControl(getString, printIt);
			if (printIt)
			{		
				// Draw the line to the vertical.
				MWPen drawingItem;
				float multiplier = 0;
				if (Font.Name == "GalmevexFont") {
					drawingItem = new MWPen(whichBrush, 2);
					saveTop -= gr.MeasureString("~", Font).Height * Convert.ToSingle (0.08);
					multiplier = 0.65F;
					gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				} else {
					drawingItem = new MWPen(whichBrush, 1);
					saveTop += gr.MeasureString("~", Font).Height * Convert.ToSingle (0.02);
					multiplier = 0.8F;
					gr.SmoothingMode = MWSmoothingMode.None;
				}
				// Overbar from the top of the stroke to the end of the content, at the recorded
				// top with a small per-font adjustment.
				gr.DrawLine(drawingItem, vlineX, saveTop, X, saveTop);

				gr.SmoothingMode = MWSmoothingMode.AntiAlias;

				// The long stroke runs from the top down to the bottom point, and a short tick
				// goes from there up and to the left by 0.2 of the text height.
				gr.DrawLine(drawingItem, vlineX, saveTop, saveX1, SaveRootBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * multiplier));
				gr.DrawLine(drawingItem, saveX1, SaveRootBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * multiplier), saveX1 - Convert.ToSingle(gr.MeasureString(getString, Font).Height * 0.2), SaveRootBottomY + Convert.ToSingle(gr.MeasureString(getString, Font).Height * (multiplier - 0.2)));
				gr.SmoothingMode = MWSmoothingMode.None;
			}
		}

		/// <summary>
		/// Lays out a superscript and restores Y and Font afterwards while keeping the X advance.
		/// Content holding "&lt;F&gt;" is drawn at half size and moved down by 0.21 of the font
		/// size. Otherwise "o" is raised, a lone + or - (outside chemistry) stays full size and is
		/// raised, and everything else uses a 65% font.
		/// </summary>
		private void fExponent(string getString, bool printIt)
		{
			MWFont orgFont = Font;
			if (getString.IndexOf("<F>") >= 0)
			{
				// Allow smashing 5x2 into 5 over 2 with the xsup command.
				float saveY = Y;
				Y += Font.Size * Convert.ToSingle(0.21);
				Font = new MWFont(Font.Name, Font.Size * Convert.ToSingle(0.5));
				fControl(getString, printIt);
				Y = saveY;
			}
			else
			{
				// Smash items if they are superscript+ or-.
				float saveY = Y;
				if (getString == "o")
					Y -= Font.Size * Convert.ToSingle(0.2);
				// Remove wedge cursor.
				string removeWedge = getString.Replace("<P>W|<p>", "").Replace("<P>|<p>", "");
				if (isChemistry == false && (removeWedge == "+" || removeWedge == "-"))
					Y -= Font.Size * Convert.ToSingle (0.2);
				else
					Font = new MWFont (Font.Name, Font.Size * Convert.ToSingle (0.65));
				if (IsAndroid)
					Y -= 4;
				fControl(getString, printIt);
				// Make font bigger and reseat values.
				Y = saveY;				
			}
			Font = orgFont;
		}

		/// <summary>
		/// Draws the content in another colour and restores the brush. A leading
		/// "&lt;I&gt;value&lt;i&gt;" is parsed as in fRoot; if FIsNumeric accepts the value, it is
		/// passed to MWColor.FromArgb as a packed ARGB integer, and otherwise CTagColor is used.
		/// </summary>
		private void fColor(string getString, bool printIt)
		{
			MWSolidBrush orgBrush = whichBrush;
			int i = 3;
			string newColor = "";
			if (getString.IndexOf("<") == 0 && getString.IndexOf("I") == 1 && getString.IndexOf(">") == 2)
			{
				while (i < getString.Length - 3)
				{
					newColor = newColor + getString.Substring(i, 1);
					i++;
					if (getString.Substring(i, 1) == "<" && getString.Substring(i + 1, 1) == "i" && getString.Substring(i + 2, 1) == ">") {
						getString = getString.Substring(i + 3);
						break;
					}
				}
			}
			if (newColor.Length > 0 && FIsNumeric(newColor) == true)
				whichBrush = new MWSolidBrush(MWColor.FromArgb(Convert.ToInt32(newColor)));
			else
				whichBrush = new MWSolidBrush(CTagColor);
			fControl(getString, printIt);
			whichBrush = orgBrush;
		}

		/// <summary>
		/// Draws a pointer mark in a fixed blue. Content with Q has every Q shown as '?' and leaves
		/// PencilX and PencilY unchanged; other content records the pen position there. "W|" is not
		/// drawn but still advances half a '|' width; '?' advances 0.75 of its width and the rest
		/// 0.5.
		/// </summary>
		private void fPointer(string getString, bool printIt)
		{
			if (getString.IndexOf("Q") > -1) {
				getString = getString.Replace ("Q", "?");
			} else {
				PencilX = X;
				PencilY = Y;
			}

			string formattedString = getString;
			if (getString == "W|")
			{
				formattedString = "|";
			}

			if (printIt)
			{
				if (getString != "W|")
					gr.DrawString(formattedString, Font, new MWSolidBrush(MWColor.FromArgb(33, 93, 198)), X, Y);
			}
			if (formattedString == "?") 
				X += gr.MeasureString(formattedString, Font).Width * Convert.ToSingle(0.75);
			else
				X += gr.MeasureString(formattedString, Font).Width * Convert.ToSingle(0.5);
		}

		/// <summary>
		/// Starts a new line and then lays out the content on it.
		/// </summary>
		private void fSkipLine(string getString, bool printIt)
		{
			// Get the new line.
			spaceLine(getString);
			// Continue.
			fControl(getString, printIt);
		}

		/// <summary>
		/// Moves the pen to a new line: one text height past saveBottomY (scaled by Inverter),
		/// which becomes the new bottom, then further down by the Y the content reports when
		/// measured, for parts that rise above it. The left-hand Y is read before the measuring
		/// call runs, so any Y change inside that call is discarded. With bottom 100, height 20 and
		/// a measured Y of 5, the bottom becomes 120 and Y 125.
		/// </summary>
		private void spaceLine(string getString)
		{
			Y = saveBottomY + Inverter * gr.MeasureString(getString, Font).Height;
			saveBottomY = Y;
			// Adjust for objects that extend both above and below.
			Y = Y + fControl(getString, false).Y * Inverter;
			X = startX;
		}

		/// <summary>
		/// With an "IGNORE," prefix the rest is drawn as plain text, with no markup, and advanced
		/// by its typographic width plus a quarter space. Otherwise the content is laid out and
		/// struck through by a rising diagonal from its lower left to its upper right, drawn with
		/// ForeColor so colour tags do not change the stroke.
		/// </summary>
		private void fCrossOut(string getString, bool printIt)
		{
			if (getString.StartsWith("IGNORE,"))
			{
				getString = getString.Remove(0, 7);
				if (printIt)
				{
					gr.DrawString(getString, Font, whichBrush, X, Y);
				}
				X += (gr.MeasureString(getString, Font, 1000, MWStringFormat.GenericTypographic).Width);	

				// Add space.
				X += gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.25);
			}
			else
			{
				// This local startX hides the field that spaceLine uses.
				float startX = X;
				fControl(getString, printIt);
				if (printIt)
				{
					// Create a line going from start to end.
					float multiplier = 0F;
					if (Font.Name == "GalmevexFont")
					{
						multiplier = 0.5F;
					}
					else
					{
						multiplier = 0.7F;
					}
					MWPen newPen = new MWPen(ForeColor, 1);
					gr.SmoothingMode = MWSmoothingMode.AntiAlias;
					gr.DrawLine(newPen, Convert.ToSingle(startX + gr.MeasureString(getString, Font).Height * 0.1), Convert.ToSingle(Y + gr.MeasureString(getString, Font).Height * multiplier), Convert.ToSingle(X + gr.MeasureString(getString, Font).Height * 0.05), Convert.ToSingle(Y + gr.MeasureString(getString, Font).Height * 0.2));
					gr.SmoothingMode = MWSmoothingMode.None;
				}
			}
		}

		/// <summary>
		/// Underlines the content; an "over," prefix moves the line above it, and "arc," draws the
		/// upper half of an ellipse above it instead. Content with "&lt;F&gt;" scales the offset
		/// (1.8 or 1.65) because a stacked fraction is taller.
		/// </summary>
		private void fUnderline(string getString, bool printIt)
		{
			// Determine if we are above.
			bool overLineOn = false;
			bool parabola = false;
			if (getString.StartsWith("over,"))
			{
				getString = getString.Remove(0, 5);
				overLineOn = true;
			}
			else if (getString.StartsWith("arc,"))
			{
				getString = getString.Remove(0, 4);
				overLineOn = true;
				parabola = true;
			}

			// Adding this so that polynomial division can specify a mathbox reset using an underline if there is nothing in there.
			if (printIt && String.IsNullOrEmpty(getString.TrimEnd()))
			{
				ComboBoxLocation.Add(new MWPoint(Convert.ToInt32(X), Convert.ToInt32(Y)));
			}

			float startX = X;
			fControl(getString, printIt);
			if (printIt)
			{
				float multiplier = 0F;
				if (Font.Name == "GalmevexFont")
				{
					if (overLineOn)
						multiplier = -0.15F;
					else
						multiplier = 0.7F;
					if (getString.IndexOf ("<F>") > -1)
						multiplier *= Convert.ToSingle (1.8);
				}
				else
				{
					// For non-Galmevex fonts an overline keeps multiplier 0, so the line sits at Y
					// itself; underline offsets differ for Android and for Inverter -1.
					if (overLineOn == false)
					{
						if (Inverter == 1)
						{
							if (IsAndroid == true)
								multiplier = Convert.ToSingle(0.15);
							else
								multiplier = Convert.ToSingle(0.85);
						}
						else
							multiplier = Convert.ToSingle(1.15);
					}
					if (getString.IndexOf ("<F>") > -1)
						multiplier *= Convert.ToSingle (1.65);
				}
				if (Font.Name == "GalmevexFont")
					gr.SmoothingMode =MWSmoothingMode.AntiAlias;
				// DrawArc spans from just after startX to X with a third of the text height, and
				// its 180 to 360 degree sweep gives the upper half.
				if (parabola == false)
					gr.DrawLine(new MWPen(whichBrush,1), Convert.ToSingle(startX + gr.MeasureString(getString, Font).Height * 0.17), Convert.ToSingle(Y + Inverter *gr.MeasureString(getString, Font).Height * multiplier), X, Convert.ToSingle(Y + Inverter *gr.MeasureString(getString, Font).Height * multiplier));
				else
					gr.DrawArc(new MWPen(whichBrush, 1), Convert.ToSingle(startX + gr.MeasureString(getString, Font).Height * 0.17), Convert.ToSingle(Y + Inverter *gr.MeasureString(getString, Font).Height * multiplier * 2), X - Convert.ToSingle(startX + gr.MeasureString(getString, Font).Height * 0.17), gr.MeasureString(getString, Font).Height / 3F, 180, 180);
				gr.SmoothingMode = MWSmoothingMode.None;
			}
		}

		/// <summary>
		/// Lays out comma-separated parts: part 0 before the sign, part 1 under the bar, parts 2 to
		/// n-2 as rows below, and the last part at the height the sizing loop settles on. An "SQR,"
		/// prefix only shifts the bar start. getParts[1] is read, so the string needs at least one
		/// comma.
		/// </summary>
		private void fLongDivide(string getString, bool printIt)
		{
            // Save the top of the integral for later.
			float saveTop = 0;
			float oldX = 0;
			string[] getParts = null;
			bool wideDivide = false;
			if (getString.StartsWith("SQR,"))
			{
				wideDivide = true;
				getString = getString.Remove(0, 4);
			}
			// Split the string.
			getParts = getString.Split (",".ToCharArray ());
			// Deal also with ones that do not have an integrand.
			if (printIt && !String.IsNullOrEmpty (getParts [getParts.Length - 1])) {
				Y = Y + Inverter * gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.9);
				bottomY += Inverter * gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.9);
			}
			topY = Y;
			oldX = X;
			saveTop = Y;
			// Reset the span so the measuring pass below records only part 1.
			SaveRootBottomY = 0;
			SaveRootTopY = topY;
            // Output the expanded underscore part.
            fControl(getParts[1], false);
			if (SaveRootBottomY == 0)
				SaveRootBottomY = bottomY;
			// Restore to top.
			X = oldX;
			Y = saveTop;
			// Output upper limit.
			fControl(getParts[0], printIt);
			// Determine length of the integral.
			float integralLength = (SaveRootBottomY - Inverter*gr.MeasureString("~", Font).Height * Convert.ToSingle(0.9));
			float newX = X + gr.MeasureString("_", Font).Width * Convert.ToSingle(0.47);
			while (integralLength > SaveRootTopY) {
				integralLength -= Inverter*gr.MeasureString("&", Font).Height;
				newX += gr.MeasureString("_", Font).Width * Convert.ToSingle(0.28);
			}

			// Reset X.
			X = newX + gr.MeasureString("_", Font).Width * Convert.ToSingle (0.2);
			float saveX = X;
			float savedBottomY = bottomY;
			// Calculate span of dividand.
			fControl(getParts[1], printIt);
			float secondX = X;
			if (printIt)
			{
				// Each row goes one height lower and 0.75 of a '-' width left, with an extra drop
				// when it or the row above holds "<F>"; even-numbered parts are wrapped in
				// <U>...<u>.
				for (int i = 2; i <= getParts.Length - 2; i++) {
					X = saveX;
					Y += Inverter * gr.MeasureString (getParts [1], Font).Height;
					// Some parts have exponents or subscripts attached. This can be checked using the <F> markup.
					// For cases like 5x^2+5x+1 where the ^2 ends at the top.
					if (getParts[i].IndexOf("<F>") > -1) {
						// In that case we need to print folllowed by underline version to box the number, so use different spacing.
						if (i == 2) {
							Y += Inverter * gr.MeasureString ("F", Font).Height * Convert.ToSingle (0.25);
						} else {
							Y += Inverter * gr.MeasureString ("F", Font).Height * Convert.ToSingle (0.45);
						}
					}
					if (getParts [i - 1].IndexOf ("<F>") > -1) {
						Y += Inverter * gr.MeasureString ("F", Font).Height * Convert.ToSingle (0.45);
					}	
					// Adjust for subtraction sign.
					X -= gr.MeasureString("-", Font).Width * Convert.ToSingle(0.75);

					// Even numbered parts need an underline.
					if (i % 2 != 1)
						fControl ("<U>" + getParts [i] + "<u>", printIt);
					else
						fControl (getParts [i], printIt);
				}

			}
            float saveBottomYtemp = 0;
			saveBottomYtemp = bottomY;
			// Revert everything.
			X = saveX;
			Y = integralLength;
			// Now output lower limit on the width of the integral.
			if (getParts [getParts.Length - 1].IndexOf("<F>") > -1) {
				// Reset height to print over two lines.
				Y -= Inverter *gr.MeasureString ("F", Font).Height * Convert.ToSingle (0.5);
			}
			// Reset the bottom so we print lower.
			if (IsAndroid)
				Y -= 8;
			fControl(getParts[getParts.Length - 1], printIt);
			// If it is blank, we do not extend too hard to the right, but adjust the nominator.
			if (String.IsNullOrEmpty (getParts [getParts.Length - 1])) {
				X = secondX;
			} 
			// Revert to stored values after fControl.
			bottomY = savedBottomY;
			Y = saveTop;
			// Remove previous space.
			newX -= gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.3);

			// Draw the smaller underline below.
			integralLength = integralLength + Inverter * gr.MeasureString ("_", Font).Height * Convert.ToSingle (0.05);
			// Overline decoration thing.
			float firstX = 0;
			float firstY = 0;
			firstX = newX + gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.2);
			firstY = integralLength + Inverter * gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.9);

			// The bar runs from firstX to secondX, the end of part 1, and wideDivide starts it 0.2
			// underscore widths further right.
			if (wideDivide)
				firstX += gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.2);

			if (printIt) {
				if (Font.Name == "GalmevexFont") {
					gr.SmoothingMode = MWSmoothingMode.AntiAlias;
					gr.DrawLine (new MWPen(whichBrush, 2), firstX, integralLength + Inverter * Convert.ToSingle (gr.MeasureString ("_", Font).Height * 0.72), secondX, integralLength + Convert.ToSingle (gr.MeasureString ("_", Font).Height * 0.72));
				} else {
					gr.SmoothingMode = MWSmoothingMode.None;
					if (Inverter == 1) {
						if (IsAndroid == true)
							gr.DrawLine (new MWPen (whichBrush, 1), firstX, integralLength - Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1), secondX, integralLength - Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1));
						else
							gr.DrawLine (new MWPen (whichBrush, 1), firstX, integralLength + Inverter * Convert.ToSingle (gr.MeasureString ("_", Font).Height * 0.85), secondX, integralLength + Inverter * Convert.ToSingle (gr.MeasureString ("_", Font).Height * 0.85));
					}
					else 
						gr.DrawLine (new MWPen (whichBrush, 1), firstX, integralLength + Inverter * Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1), secondX, integralLength + Inverter * Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1));
				}

				gr.SmoothingMode = MWSmoothingMode.AntiAlias;

				// Make the areas in between more curved since we already used pixel smoothing.
				MWPen mathSmPen;
				float decorationMultiplier = 0;
				// Move this line if it is a sqrt symbol.
                if (!wideDivide)
					firstX -= gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.17);
				if (Font.Name == "GalmevexFont")
				{
					mathSmPen = new MWPen(whichBrush, 2);
					firstY -= Inverter * gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.17);
					decorationMultiplier = 0.7F;
				}
				else
				{
                    mathSmPen = new MWPen(whichBrush, 1);
					decorationMultiplier = 0.9F;
				}
				// Left edge: with Inverter 1 off Android, a 6-wide right half-ellipse from firstY
				// down past part 1; on Android, or with Inverter -1, a straight vertical line.
				if (Inverter == 1) {
					if (IsAndroid)
						gr.DrawLine (mathSmPen, firstX + gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.17), integralLength - Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1), firstX + gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.17), integralLength + Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1));
					else
						gr.DrawArc (mathSmPen, firstX, firstY, 6F, bottomY + gr.MeasureString (getParts [1], Font).Height * decorationMultiplier - firstY, 270F, 180F);
				}
				else 
					gr.DrawLine (mathSmPen, firstX + gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.17), integralLength - Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1), firstX + gr.MeasureString ("|", Font).Height * Convert.ToSingle (0.17), integralLength - Convert.ToSingle (gr.MeasureString ("_", Font).Height * 1.1) - Convert.ToSingle (gr.MeasureString("|", Font).Height * 1.1));
			
				gr.SmoothingMode = MWSmoothingMode.None;
			}

			// Restore values.
			// Revert bottom and y values if we actually printed.
			if (printIt) {
				if (!String.IsNullOrEmpty (getParts [getParts.Length - 1])) {
					Y -= Inverter * gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.9);
					bottomY -= Inverter * gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.9);
				}
				bottomY = saveBottomYtemp;
				this.saveBottomY = saveBottomYtemp;
			}
			// Merge this structure's bounds into the shared ones; with Inverter -1 lower positions
			// have smaller values, so Min and Max swap.
			if (Inverter == 1) {
				saveBottomY = Math.Max (saveBottomY, bottomY);
				SaveRootBottomY = Math.Max (SaveRootBottomY, bottomY);
				SaveRootTopY = Math.Min (SaveRootTopY, topY);
			}
			else {
				saveBottomY = Math.Min (saveBottomY, bottomY);
				SaveRootBottomY = Math.Min (SaveRootBottomY, bottomY);
				SaveRootTopY = Math.Max (SaveRootTopY, topY);
			}
		}

		/// <summary>
		/// Draws a rightward arrow one underscore width long, with two head strokes from the tip
		/// back to its midpoint, one above and one below the shaft; dividing the text height by 3
		/// for the shaft and by 5 and 2 for the heads (Galmevex) sets their heights. The pen
		/// advances 1.4 underscore widths in all.
		/// </summary>
		private void fChemistryArrow(bool printIt)
		{
			X += gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.3);
			if (printIt) {
				MWPen mathSmPen;
				float multiplier1 = 0;
				float multiplier2 = 0;
                float multiplier3 = 0;
                gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				if (Font.Name == "GalmevexFont") {
					multiplier2 = 2;
					multiplier1 = 3;
					multiplier3 = 5;
					mathSmPen = new MWPen (whichBrush, 2); 
				}
				else {
					multiplier2 = 1.7F;
					multiplier1 = 2.2F;
					multiplier3 = 3;
					mathSmPen = new MWPen (whichBrush, 1);
				}
				// Draw the arrow.
				gr.DrawLine (mathSmPen, X, Y + Convert.ToSingle (gr.MeasureString ("+", Font).Height / multiplier1), X + Convert.ToSingle (gr.MeasureString ("_", Font).Width), Y + Convert.ToSingle (gr.MeasureString ("+", Font).Height / multiplier1));
				gr.DrawLine (mathSmPen, X + Convert.ToSingle (gr.MeasureString ("_", Font).Width), Y + Convert.ToSingle (gr.MeasureString ("+", Font).Height / multiplier1), X + Convert.ToSingle (gr.MeasureString ("_", Font).Width) / 2, Y + Convert.ToSingle (gr.MeasureString ("+", Font).Height / multiplier2));
				gr.DrawLine (mathSmPen, X + Convert.ToSingle (gr.MeasureString ("_", Font).Width), Y + Convert.ToSingle (gr.MeasureString ("+", Font).Height / multiplier1), X + Convert.ToSingle (gr.MeasureString ("_", Font).Width) / 2, Y + Convert.ToSingle (gr.MeasureString ("+", Font).Height / multiplier3));
			}
			X += gr.MeasureString ("_", Font).Width * Convert.ToSingle (1.1);
		}

		/// <summary>
		/// Draws the given text raised slightly with an underscore drawn from the same start just
		/// under it, then advances a fixed 0.85 underscore width whatever the text's width.
		/// </summary>
		private void fGreatLessThan(string getString, bool printIt)
		{
			if (Font.Name == "GalmevexFont")
				X += gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.15);
			else
				X += gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.05);
			float saveX = X;
			float saveY = Y;
			Y -= gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.05);
			if (printIt) {
				if (Font.Name == "GalmevexFont") {
					gr.DrawString (getString, Font, whichBrush, X, Y - gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.05));
				} else {
					gr.DrawString (getString, Font, whichBrush, X, Y - gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.05));
				}
				currentY = Y;
				currentX = X;
				X = saveX;
				if (Font.Name == "GalmevexFont") {
					gr.DrawString ("_", Font, whichBrush, X, Y - gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.14));
				} else {
					gr.DrawString ("_", Font, whichBrush, X, Y - gr.MeasureString (getString, Font).Height * Convert.ToSingle (0.1));
				}
				currentX = X + gr.MeasureString (getString, Font).Width * Convert.ToSingle (0.75);
			}
			Y = saveY;
			X = saveX;
			X += gr.MeasureString ("_", Font).Width * Convert.ToSingle (0.85);
		}

        /// <summary>
        /// Draws a '.' at 130% size, raised by 0.35 of its height, and advances 0.75 of a '*'
        /// width; when printing, the cursor is placed just past it on the original line.
        /// </summary>
        private void fDotMultiply(bool printIt)
		{
            MWFont dotFont = new MWFont(Font.FontFamily, Font.Size * Convert.ToSingle(1.3));
			float saveX = X;
			float saveY = Y;
            Y = Y - gr.MeasureString("*", dotFont).Height * Convert.ToSingle(0.35);
			X += gr.MeasureString("*", Font).Height * Convert.ToSingle(0.05);
			if (printIt)
			{
				gr.DrawString(".", dotFont, whichBrush, X, Y);
				currentX = X + gr.MeasureString("*", Font).Width * Convert.ToSingle(0.75);
                currentY = Y + gr.MeasureString("*", dotFont).Height * Convert.ToSingle(0.35);
			}
			Y = saveY;
			X = saveX;
			X += gr.MeasureString("*", Font).Width * Convert.ToSingle(0.75);
		}

		/// <summary>
		/// Lays out a subscript at 65% size, lowered by 0.45 of the small text height and nudged
		/// right by 0.3 of a small space; Y and Font are restored but the X advance is kept.
		/// </summary>
		private void fSubscript(string getString, bool printIt)
		{
			// Make smaller.

			MWFont newFont = new MWFont(Font.FontFamily, Font.Size * Convert.ToSingle(0.65));

            MWFont orgFont = Font;
            float orgY = Y;
			Font = newFont;
			Y = Y + gr.MeasureString(getString, Font).Height * Convert.ToSingle(0.45);
			X += gr.MeasureString(" ", Font).Width * Convert.ToSingle(0.3);
			// Fraction tags are removed, so any slashes in a subscript are laid out inline rather
			// than stacked.
			getString = getString.Replace("<F>", "").Replace("<f>", "");
			fControl(getString, printIt);
			Font = orgFont;
			Y = orgY;
		}
	}
}
