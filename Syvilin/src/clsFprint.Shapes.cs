/*
 * Draws labelled geometry figures onto the shared graphics object gr, at the shared pen position X
 * and Y, from a comma-separated spec. The figures are a triangle shaped by given angles and
 * fixed-size area and volume figures. fShape picks the figure by field 0 and draws its outline in
 * multiples of Font.Size times ScaleFactor. For each label field it moves X and Y to a spot, calls
 * fControl to print there, then goes back to a saved position. Afterwards it moves X past the
 * figure and raises bottomY, saveBottomY, SaveRootBottomY and MaxX so later output clears the
 * figure. RemoveShapeTags strips markup so MeasureString can center labels, and ShapeRoundAll
 * rounds numeric triangle fields to two decimals.
 */
using Android.Content;
using Android.Content.Res;
using System;
#pragma warning disable 109
namespace Syvilin
{
//Repesent a simple HTML element, and a string of HTML
	//This is used to describe the printing routine
	public partial class clsFprint
	{
		//fShape: prints shapes that are described in the getString
		//These will be things like "shape-triangle"
		private void fShape(string getString, bool printIt)
		{
			// Field 0 names the figure and later fields are labels or, for the triangle, angles. A
			// label holding a comma would be split in two and shift every later field index by
			// one.
			string[] getArray = getString.Split(",".ToCharArray()); //Assume they are comma delimited. . 
			
			// Both operands of & are bool, so this is a logical AND that evaluates both sides.
			// InShape is only set to true here, never cleared, and only when printing.
			if (getString.IndexOf("|<p>") > -1 & printIt)
			{
				InShape = true;
			}
			
			//If this is a printing context, then print each item
			if (printIt & getArray.Length != 0)
			{
				MWPen whichPen = null;
				
				// This one pen of width 1, built from the current whichBrush, draws every outline.
				// The guide lines for heights and radii use separate hatched pens.
				whichPen = new MWPen(this.whichBrush, 1);
				
				// Antialiasing stays on only while the figure is drawn and is set back to None at
				// the end of this block.
				gr.SmoothingMode = MWSmoothingMode.AntiAlias;
				
				//see which one we've got . . 
				if (getArray[0] == "triangle")
				{
					// With an inverted coordinate system Y is reduced by 15 unscaled units. startY
					// is taken after this, so the final Y keeps the shift.
					if (this.Inverter == -1)
					{
						//if we've got an inverted coordinate system, then put the print point at the bottom
						//of the triangle
						this.Y = this.Y - 15;
					}
					
					//We want only 2 digits, roundinig off is ok, since
					//these are only for display purposes.
					ShapeRoundAll(ref getArray);
					
					//draw the triangle
					float startY = this.Y;
					// Measuring the text of field 0 gives one line height. Moving Y down by 0.9 of
					// it times ScaleFactor places the apex below startY, and field 7 is later
					// printed above the apex.
					this.Y += gr.MeasureString(getArray[0], Font).Height * System.Convert.ToSingle(0.9 * ScaleFactor);
					// With no usable angles the apex sits straight above the bottom-left corner X.
					// The bottom edge is 25 units long (one unit is Font.Size*ScaleFactor) and the
					// outline is 20 units high, a right triangle.
					float topX = this.X;
					//default values
					float rightSideX = this.X + Font.Size * 25 * ScaleFactor;
					// Angle fields are cleaned of the two paragraph markers before FIsNumeric and
					// float.Parse, so tagged values still position the vertices.
					string passString = "";
					// theta1 stays -1 unless field 2 is numeric. The field 3 logic below reads -1
					// as meaning that field 2 gave no angle.
					float theta1 = -1;
					
					if (getArray.Length > 2)
					{
						passString = getArray[2].Replace("<P>|<p>", "").Replace("<P>W|<p>", "");
						// Field 2 moves only the apex: topX = X + 25u*(90-θ)/45. θ=90 puts the
						// apex directly above X, giving a vertical left side. θ=60 moves the apex
						// 25*30/45 ≈ 16.7 units right. Values above 90 put the apex left of X,
						// which the startX shift below corrects.
						if (this.FIsNumeric(passString))
						{
							//top angle: change only topX
							topX = this.X + Font.Size * 25 * ScaleFactor * (90 - float.Parse(passString)) / 45;
							theta1 = float.Parse(passString);
						}
						
					}
					if (getArray.Length > 1)
					{
						passString = getArray[1].Replace("<P>|<p>", "").Replace("<P>W|<p>", "");
						// Field 1 moves only the bottom-right corner: rightSideX = X + 25u +
						// 25u*(a-45)/45. a=45 keeps the 25-unit base and a=90 makes it 50 units.
						// Field 2 is read first, so after this block passString holds the cleaned
						// field 1 whenever there are at least two fields.
						if (this.FIsNumeric(passString))
						{
							//right angle: change only rightSideX
							rightSideX = this.X + Font.Size * 25 * ScaleFactor + Font.Size * 25 * ScaleFactor * (float.Parse(passString) - 45) / 45;
						}
						
					}
					
					// With four or more fields, field 3 fills in the one vertex still unset, using
					// the angle sum of 180. The passString test checks field 1. When fields 1 and
					// 2 are both numeric, field 3 changes no vertex.
					if (getArray.Length > 3)
					{
						if (!this.FIsNumeric(passString))
						{
							passString = getArray[3].Replace("<P>|<p>", "").Replace("<P>W|<p>", "");
							// This branch runs when field 1 is not numeric but field 2 is. The
							// missing angle 180-(field 3 + theta1) then goes through the field 1
							// formula. Example: field 2=90 and field 3=30 give 60, so rightSideX =
							// X + 25u + 25u*15/45 ≈ X + 33.3u.
							if (this.FIsNumeric(passString) & theta1 > 0)
							{
								//third angle: change only rightSideX
								float whichAngle = 180 - (float.Parse(passString) + theta1);
								rightSideX = this.X + Font.Size * 25 * ScaleFactor + Font.Size * 25 * ScaleFactor * (whichAngle - 45) / 45;
							}
						}
						else if (theta1 == -1)
						{
							// This branch runs when field 1 is numeric and field 2 is not. The top
							// angle 180-(field 3 + field 1) goes through the field 2 formula.
							// Example: field 1=30 and field 3=60 give 90, so topX stays at X.
							passString = getArray[3].Replace("<P>|<p>", "").Replace("<P>W|<p>", "");
							if (this.FIsNumeric(passString))
							{
								//height angle: change only topX
								float whichAngle = 180 - (float.Parse(passString) + float.Parse(getArray[1].Replace("<P>|<p>", "").Replace("<P>W|<p>", "")));
								topX = this.X + Font.Size * 25 * ScaleFactor * (90 - whichAngle) / 45;
							}
						}
					}
					
					//keep everything positive - need to shift right if the left side is too negative
					if (topX < startX)
					{
						// If the apex falls left of startX, the apex, both bottom corners and X
						// all move right by the gap. Example: startX=10 and topX=4 move everything
						// 6 to the right.
						float moveRight = System.Math.Abs(startX - topX);
						topX += moveRight;
						rightSideX += moveRight;
						this.X += moveRight;
					}
					
					// saveX is the bottom-left corner and saveY the apex height. The label code
					// below positions the cursor from these two values.
					float saveX = this.X;
					float saveY = this.Y;
					
					//Set up X and Y to centroid of triange for fcontrol when printing to be centered
					this.X = (topX + this.X) / 2;
					// The cursor goes to the midpoint of apex X and bottom-left X, and 9.5 units
					// below the apex (the average of Y and Y+19 units). Field 4 is printed there.
					this.Y = (this.Y + (this.Y + Font.Size * 19 * ScaleFactor)) / 2;
					
					// Comparing X after fControl with this value gives how far fControl moved X
					// while printing field 4 and its three trailing spaces. Without field 4 the
					// difference is 0.
					float realCentroidX = this.X;
					
					//Print either a label, a value, or a variable
					if (getArray.Length > 4)
					{
						fControl(getArray[4] + "   ", printIt, false);
					}
					
					// The whole triangle, and every label placed after it, shifts right by that
					// distance, so the outline follows the printed field 4.
					float extraBit = System.Math.Abs(this.X - realCentroidX);
					
					this.X = saveX;
					this.Y = saveY;
					
					//Now that we're done, move!
					topX = topX + extraBit;
					rightSideX = rightSideX + extraBit;
					this.X = this.X + extraBit;
					
					//prints the large triangle
					gr.DrawLine(whichPen, topX, this.Y, this.X, this.Y + Font.Size * 20 * ScaleFactor);
					// The bottom edge lies 20 units below the apex and runs from the bottom-left
					// corner X to rightSideX. The lines just before and after it close the outline
					// through the apex.
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 20 * ScaleFactor, rightSideX, this.Y + Font.Size * 20 * ScaleFactor);
					gr.DrawLine(whichPen, rightSideX, this.Y + Font.Size * 20 * ScaleFactor, topX, this.Y);
					
					// Only the exact text "90" in field 2 draws the 2-unit right-angle square in
					// the bottom-left corner. The same test suppresses field 2's angle label
					// further down.
					if (getArray.Length > 2 && getArray[2] == "90")
					{
						//prints the angle sign in large tiangles
						gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 18 * ScaleFactor, this.X + Font.Size * 2 * ScaleFactor, this.Y + Font.Size * 18 * ScaleFactor);
						gr.DrawLine(whichPen, this.X + Font.Size * 2 * ScaleFactor, this.Y + Font.Size * 18 * ScaleFactor, this.X + Font.Size * 2 * ScaleFactor, this.Y + Font.Size * 20 * ScaleFactor);
					}
					
					// saveX and saveY are taken again after the extraBit shift, so the labels
					// follow the moved figure.
					saveX = this.X;
					saveY = this.Y;
					
					//label inside the triangle
					X = (rightSideX + topX) / 2 + Font.Size * ScaleFactor;
					Y = (Y + (Y + Font.Size * 19 * ScaleFactor)) / 2;
					
					//Don't print the label if it is not there
					if (getArray.Length > 6)
					{
						fControl(getArray[6], printIt, false);
					}
					
					//Restore coordinates
					X = saveX;
					Y = saveY;
					
					//label below the bottom side
					Y = Y + Font.Size * System.Convert.ToSingle(20.5 * ScaleFactor);
					if (getArray.Length > 5)
					{
						// Field 5 is centered under the bottom edge, 20.5 units below the apex. It
						// starts at the edge's midpoint minus half the width of its tag-stripped
						// text.
						X = (X + rightSideX) / 2 - gr.MeasureString(RemoveShapeTags(getArray[5]), Font).Width / 2;
						fControl(getArray[5], printIt, false);
					}
					
					X = saveX;
					Y = saveY;
					// Field 1 is printed as an angle near the apex, at 0.75*topX + 0.25*X plus one
					// unit and 4.5 units down. It needs at least three fields, and gets the same
					// tagged suffix that fields 2 and 3 receive.
					X = ((topX + X) / 2 + topX) / 2 + Font.Size * ScaleFactor;
					Y = Y + Font.Size * System.Convert.ToSingle(4.5 * ScaleFactor);
					
					if (getArray.Length > 2)
					{
						fControl(getArray[1] + " <E><E>O<e><e>", printIt, false);
					}
					X = saveX;
					Y = saveY;
					//labeling the leftside is easy since math editor makes the alpha go at a low angle
					X = (((topX + X) / 2 + X) / 2 + X) / 2 + Font.Size * ScaleFactor;
					Y = Y + Font.Size * System.Convert.ToSingle(17.5 * ScaleFactor);
					
					if (getArray.Length > 2 && getArray[2] != "90")
					{
						fControl(getArray[2] + " <E><E>O<e><e>", printIt, false);
					}
					
					X = saveX;
					Y = saveY;
					//finally, label the last angle
					X = (((rightSideX + topX) / 2 + rightSideX) / 2 + rightSideX) / 2;
					// Field 3's label sits near the bottom-right corner at 0.875*rightSideX +
					// 0.125*topX, 17.5 units down. It is pulled left by 1.5*ScaleFactor times its
					// stripped text width.
					Y = Y + Font.Size * System.Convert.ToSingle(17.5 * ScaleFactor);
					
					if (getArray.Length > 3)
					{
						X = X - gr.MeasureString(RemoveShapeTags(getArray[3]), Font).Width * System.Convert.ToSingle(1.5 * ScaleFactor);
						fControl(getArray[3] + " <E><E>O<e><e>", printIt, false);
					}
					
					// Fields 7, 8 and 9 label the vertices. The apex label goes 1.5 units above
					// and half a unit left of topX. The bottom-left and bottom-right labels go
					// 20.5 units down, half a unit left of each corner.
					X = topX - Font.Size * System.Convert.ToSingle(0.5 * ScaleFactor);
					Y = saveY;
					Y = Y - Font.Size * System.Convert.ToSingle(1.5 * ScaleFactor);
					if (getArray.Length > 7)
					{
						fControl(getArray[7], printIt, false);
					}
					
					X = saveX - Font.Size * System.Convert.ToSingle(0.5 * ScaleFactor);
					Y = saveY;
					Y = Y + Font.Size * System.Convert.ToSingle(20.5 * ScaleFactor);
					if (getArray.Length > 8)
					{
						fControl(getArray[8], printIt, false);
					}
					X = rightSideX - Font.Size * System.Convert.ToSingle(0.5 * ScaleFactor);
					Y = saveY;
					Y = Y + Font.Size * System.Convert.ToSingle(20.5 * ScaleFactor);
					if (getArray.Length > 9)
					{
						fControl(getArray[9], printIt, false);
					}
					
					// X moves 2 units past whichever vertex lies furthest right, so following
					// output starts clear of the figure. Y returns to startY.
					X = System.Math.Max(rightSideX, topX) + Font.Size * 2 * ScaleFactor;
					Y = startY;
					
					// The recorded bottom is the apex plus 21 units, one unit below the bottom
					// edge. Math.Max means none of the three trackers can shrink here.
					bottomY = System.Math.Max((saveY + Font.Size * 21 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "area-rectangle")
				{
					//first label the parts
					float saveY = this.Y;
					// Field 1 is printed at the left, halfway down the 14-unit span (7 units below
					// saveY).
					this.Y = (this.Y + (this.Y + Font.Size * 14 * ScaleFactor)) / 2;
					if (getArray.Length > 1)
					{
						fControl(getArray[1] + "  ", printIt, false);
					}
					
					// bottomX keeps X as fControl left it after field 1, so the square is drawn
					// from there and field 2 is centered on it.
					float bottomX = this.X;
					this.Y = saveY;
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
					// Field 2 is centered below the square's 7.5-unit midpoint, 15.5 units down,
					// using half its stripped width times ScaleFactor.
					this.X = (this.X + (this.X + Font.Size * 15 * ScaleFactor)) / 2;
					if (getArray.Length > 2)
					{
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[2]), Font).Width * System.Convert.ToSingle(0.5 * ScaleFactor);
						fControl(getArray[2], printIt, false);
					}
					
					// The cursor returns to bottomX and the original Y, which become the top-left
					// corner of the 15-unit square drawn next.
					this.X = bottomX;
					this.Y = saveY;
					
					//draw the rectangle
					gr.DrawLine(whichPen, this.X, this.Y, this.X, this.Y + Font.Size * 15 * ScaleFactor);
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 15 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 15 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 15 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 15 * ScaleFactor, this.Y, this.X, this.Y);
					
					
					// X moves half a unit past the square's right edge. The recorded bottom is 16
					// units below the top.
					this.X = this.X + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
					
					bottomY = System.Math.Max((saveY + Font.Size * 16 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "area-circle")
				{
					//write the circle
					gr.DrawEllipse(whichPen, this.X, this.Y, Font.Size * 16 * ScaleFactor, Font.Size * 16 * ScaleFactor);
					
					
					// DrawEllipse takes the top-left corner of the bounding box, so the 16-unit
					// circle has its center at 8 units across and 8 units down. The label point is
					// set 7.5 units in each direction.
					float saveY = this.Y;
					float saveX = this.X;
					
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(7.5 * ScaleFactor);
					this.X = this.X + Font.Size * System.Convert.ToSingle(7.5 * ScaleFactor);
					
					//write the labels
					if (getArray.Length > 1)
					{
						// A white and ForeColor checkerboard hatched pen draws the radius guide.
						// It runs from the circle's left edge to 0.3 units short of the label
						// point, at 8 units down (the center height), and the radius label prints
						// at the center.
						MWHatchBrush tempMWHatchBrush = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
						MWPen tempPen = new MWPen(tempMWHatchBrush, 1);
						gr.DrawLine(tempPen, System.Convert.ToSingle(this.X - Font.Size * 7.5 * ScaleFactor), System.Convert.ToSingle(this.Y + Font.Size * 0.5 * ScaleFactor), System.Convert.ToSingle(this.X - Font.Size * 0.3 * ScaleFactor), this.Y + System.Convert.ToSingle(Font.Size * 0.5 * ScaleFactor));
						fControl(getArray[1], printIt, false);
					}
					
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 17 units, the 16-unit diameter plus one.
					this.X = this.X + Font.Size * 17 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * 16 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "area-triangle")
				{
					//draw graph
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 10 * ScaleFactor, this.Y);
					// The isosceles outline has a 20-unit base 15 units down and its apex at X+10
					// units on Y.
					gr.DrawLine(whichPen, this.X + Font.Size * 10 * ScaleFactor, this.Y, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					
					
					//write labels
					float saveY = this.Y;
					float saveX = this.X;
					
					this.Y = this.Y + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(7.5) * ScaleFactor);
					this.X = this.X + Font.Size * 10 * ScaleFactor;
					
					// Field 1 is the height. A hatched vertical guide runs from the apex down 15
					// units at X+10 units, with the label at its middle.
					if (getArray.Length > 1)
					{
						MWHatchBrush tempMWHatchBrush2 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
						MWPen tempPen2 = new MWPen(tempMWHatchBrush2, 1);
						gr.DrawLine(tempPen2, this.X, System.Convert.ToSingle(this.Y - Font.Size * 7.5 * ScaleFactor), this.X, this.Y + System.Convert.ToSingle(Font.Size * 7.5 * ScaleFactor));
						fControl(getArray[1], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					if (getArray.Length > 2)
					{
						// Field 2 is printed under the base, 15.5 units down near X+10 units, then
						// the cursor returns to the saved position.
						this.Y = this.Y + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
						this.X = this.X + Font.Size * 10 * ScaleFactor;
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[1]), Font).Width * System.Convert.ToSingle(0.5 * ScaleFactor);
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 21 units past the 20-unit base. The recorded bottom is 17 units
					// down.
					this.X = this.X + Font.Size * 21 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * 17 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "area-parallelogram")
				{
					//draw shape
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 12 * ScaleFactor, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 12 * ScaleFactor);
					// The bottom edge runs from X to X+20 units at 12 units down. The top edge
					// runs from X+5 to X+25 units on Y, and the two slanted sides join them.
					gr.DrawLine(whichPen, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 12 * ScaleFactor, this.X + Font.Size * 25 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 25 * ScaleFactor, this.Y, this.X + Font.Size * 5 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 5 * ScaleFactor, this.Y, this.X, this.Y + Font.Size * 12 * ScaleFactor);
					
					
					//write labels
					float saveY = this.Y;
					float saveX = this.X;
					
					this.Y = this.Y + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(5.5) * ScaleFactor);
					this.X = this.X + Font.Size * 12 * ScaleFactor;
					
					// Field 1 gets a hatched height guide at X+12 units, from Y to 12 units down
					// (5.5 above and 6.5 below the label point), with the label at 5.5 units down.
					if (getArray.Length > 1)
					{
						MWHatchBrush tempMWHatchBrush3 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
						MWPen tempPen3 = new MWPen(tempMWHatchBrush3, 1);
						gr.DrawLine(tempPen3, this.X, System.Convert.ToSingle(this.Y - Font.Size * 5.5 * ScaleFactor), this.X, this.Y + System.Convert.ToSingle(Font.Size * 6.5 * ScaleFactor));
						fControl(getArray[1], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					if (getArray.Length > 2)
					{
						// Field 2 goes under the bottom edge, 12.5 units down near X+10 units.
						this.Y = this.Y + Font.Size * System.Convert.ToSingle(12.5) * ScaleFactor;
						this.X = this.X + Font.Size * 10 * ScaleFactor;
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[1]), Font).Width * System.Convert.ToSingle(0.5) * ScaleFactor;
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 26 units, the 25-unit width plus one. The recorded bottom is 13
					// units down.
					this.X = this.X + Font.Size * 26 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * 13 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "area-trapezoid")
				{
					//write the labels
					float saveY = this.Y;
					float saveX = this.X;
					// Field 1 labels the top edge, centered on X+12.5 units. Y then drops by 0.9
					// of the label's measured line height times ScaleFactor, so the outline is
					// drawn below it. Without field 1 the outline starts at saveY.
					if (getArray.Length > 1)
					{
						this.X = this.X + Font.Size * System.Convert.ToSingle(12.5 * ScaleFactor);
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[1]), Font).Width * System.Convert.ToSingle(0.5 * ScaleFactor);
						fControl(getArray[1], printIt, false);
						this.Y = this.Y + gr.MeasureString(getArray[1], Font).Height * System.Convert.ToSingle(0.9 * ScaleFactor);
					}
					this.X = saveX;
					//draw shape
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 12 * ScaleFactor, this.X + Font.Size * 25 * ScaleFactor, this.Y + Font.Size * 12 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 25 * ScaleFactor, this.Y + Font.Size * 12 * ScaleFactor, this.X + Font.Size * 20 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 20 * ScaleFactor, this.Y, this.X + Font.Size * 5 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 5 * ScaleFactor, this.Y, this.X, this.Y + Font.Size * 12 * ScaleFactor);
					
					
					//write labels
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(5.5 * ScaleFactor);
					// The height guide for field 2 runs at X+12.5 units from the shifted top down
					// 12 units, with the label at 5.5 units down.
					this.X = this.X + Font.Size * System.Convert.ToSingle(12.5 * ScaleFactor);
					
					if (getArray.Length > 2)
					{
						MWHatchBrush tempMWHatchBrush4 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
						MWPen tempPen4 = new MWPen(tempMWHatchBrush4, 1);
						gr.DrawLine(tempPen4, this.X, System.Convert.ToSingle(this.Y - Font.Size * 5.5 * ScaleFactor), this.X, this.Y + System.Convert.ToSingle(Font.Size * 6.5 * ScaleFactor));
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					if (getArray.Length > 3)
					{
						// Field 3 is placed 14 units below saveY, the Y before the field 1 shift,
						// and centered on X+12.5 units.
						this.Y = this.Y + Font.Size * 14 * ScaleFactor;
						this.X = this.X + Font.Size * System.Convert.ToSingle(12.5 * ScaleFactor);
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[3]), Font).Width * System.Convert.ToSingle(0.5 * ScaleFactor);
						fControl(getArray[3], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 26 units. The recorded bottom is 14.5 units below saveY.
					this.X = this.X + Font.Size * 26 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * System.Convert.ToSingle(14.5 * ScaleFactor)), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "volume-box")
				{
					//draw shape
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 5 * ScaleFactor, this.X, this.Y + Font.Size * 15 * ScaleFactor);
					// The first four lines draw the 10-unit front face from (X, Y+5) to (X+10,
					// Y+15). The next four draw the back face 5 units right and 5 up, and the last
					// four join matching corners.
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 10 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 10 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 10 * ScaleFactor, this.Y + Font.Size * 5 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 10 * ScaleFactor, this.Y + Font.Size * 5 * ScaleFactor, this.X, this.Y + Font.Size * 5 * ScaleFactor);
					
					gr.DrawLine(whichPen, this.X + Font.Size * 5 * ScaleFactor, this.Y, this.X + Font.Size * 5 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 5 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor, this.X + Font.Size * 15 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 15 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor, this.X + Font.Size * 15 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 15 * ScaleFactor, this.Y, this.X + Font.Size * 5 * ScaleFactor, this.Y);
					
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 5 * ScaleFactor, this.X + Font.Size * 5 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 10 * ScaleFactor, this.Y + Font.Size * 5 * ScaleFactor, this.X + Font.Size * 15 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 5 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 10 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 15 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					
					//label
					float saveY = this.Y;
					float saveX = this.X;
					
					// Field 1 is centered under the front face at X+5 units, 15.5 units down.
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
					this.X = this.X + Font.Size * 5 * ScaleFactor;
					if (getArray.Length > 1)
					{
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[1]), Font).Width * System.Convert.ToSingle(0.5 * ScaleFactor);
						
						fControl(getArray[1], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// Field 2 goes at X+12.5 and Y+12.5 units, to the right of the front face by
					// the lower depth edge.
					this.X = this.X + Font.Size * System.Convert.ToSingle(12.5 * ScaleFactor);
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(12.5 * ScaleFactor);
					if (getArray.Length > 2)
					{
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// Field 3 goes at X+15.25 and Y+4.5 units, right of the back face.
					this.X = this.X + Font.Size * System.Convert.ToSingle(15.25 * ScaleFactor);
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(4.5 * ScaleFactor);
					if (getArray.Length > 3)
					{
						fControl(getArray[3], printIt, false);
					}
					
					// Only Y is restored, so X stays where fControl left it after field 3, or at
					// X+15.25 units without field 3. That is the box's advance.
					this.Y = saveY;
					bottomY = System.Math.Max((saveY + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor)), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "volume-cylinder")
				{
					//draw shape
					gr.DrawEllipse(whichPen, this.X, this.Y, Font.Size * 16 * ScaleFactor, Font.Size * 4 * ScaleFactor);
					// Two 16×4-unit ellipses form the top and bottom rims, with their centers 2
					// and 15 units down. The side lines join the rims at those heights.
					gr.DrawEllipse(whichPen, this.X, this.Y + Font.Size * 13 * ScaleFactor, Font.Size * 16 * ScaleFactor, Font.Size * 4 * ScaleFactor);
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 2 * ScaleFactor, this.X, this.Y + Font.Size * 15 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 16 * ScaleFactor, this.Y + Font.Size * 2 * ScaleFactor, this.X + Font.Size * 16 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					
					
					//write labels
					MWHatchBrush tempMWHatchBrush5 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
					// The hatched pen is created whether or not any label exists, and both guides
					// share it.
					MWPen tempPen5 = new MWPen(tempMWHatchBrush5, 1);
					float saveY = this.Y;
					float saveX = this.X;
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(7.5 * ScaleFactor);
					this.X = this.X + Font.Size * 8 * ScaleFactor;
					if (getArray.Length > 1)
					{
						// Field 1's height guide runs at X+8 units between the two rim centers.
						// Its label starts 0.25 units right of the guide, at 7.5 units down.
						gr.DrawLine(tempPen5, this.X, System.Convert.ToSingle(this.Y - Font.Size * 5.5 * ScaleFactor), this.X, this.Y + System.Convert.ToSingle(Font.Size * 7.5 * ScaleFactor));
						this.X = this.X + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(0.25) * ScaleFactor);
						fControl(getArray[1], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
					this.X = this.X + Font.Size * 8 * ScaleFactor;
					if (getArray.Length > 2)
					{
						// Field 2's radius guide runs along the bottom rim's center line from X+8
						// to X+16 units. Its label goes just below, at 15.5 units down.
						gr.DrawLine(tempPen5, this.X, System.Convert.ToSingle(this.Y - Font.Size * 0.5 * ScaleFactor), this.X + Font.Size * 8 * ScaleFactor, System.Convert.ToSingle(this.Y - Font.Size * 0.5 * ScaleFactor));
						this.X = this.X + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(0.25) * ScaleFactor);
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 17 units. The recorded bottom is 16.5 units down.
					this.X = this.X + Font.Size * 17 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * System.Convert.ToSingle(16.5 * ScaleFactor)), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "volume-cone")
				{
					//draw shape
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 10 * ScaleFactor, this.Y);
					gr.DrawLine(whichPen, this.X + Font.Size * 10 * ScaleFactor, this.Y, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					// The base ellipse is 20×4 units at 13 units down, so its center line, 15
					// units down, meets the ends of the sides drawn from the apex at X+10 units.
					gr.DrawEllipse(whichPen, this.X, this.Y + Font.Size * 13 * ScaleFactor, Font.Size * 20 * ScaleFactor, Font.Size * 4 * ScaleFactor);
					
					
					//write labels
					float saveY = this.Y;
					float saveX = this.X;
					this.Y = this.Y + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(7.5) * ScaleFactor);
					this.X = this.X + Font.Size * 10 * ScaleFactor;
					
					MWHatchBrush tempMWHatchBrush6 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
					MWPen tempPen6 = new MWPen(tempMWHatchBrush6, 1);
					if (getArray.Length > 1)
					{
						// Field 1's height guide drops from the apex to the base center, 15 units,
						// with the label 0.25 units right of it at mid height.
						gr.DrawLine(tempPen6, this.X, System.Convert.ToSingle(this.Y - Font.Size * 7.5 * ScaleFactor), this.X, this.Y + System.Convert.ToSingle(Font.Size * 7.5 * ScaleFactor));
						this.X = this.X + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(0.25) * ScaleFactor);
						fControl(getArray[1], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
					this.X = this.X + Font.Size * 10 * ScaleFactor;
					if (getArray.Length > 2)
					{
						// Field 2's radius guide runs from the base center to its right end, 10
						// units, with the label just below.
						gr.DrawLine(tempPen6, this.X, System.Convert.ToSingle(this.Y - Font.Size * 0.5 * ScaleFactor), this.X + Font.Size * 10 * ScaleFactor, System.Convert.ToSingle(this.Y - Font.Size * 0.5 * ScaleFactor));
						this.X = this.X + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(0.25) * ScaleFactor);
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 21 units, the 20-unit base plus one.
					this.X = this.X + Font.Size * 21 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * System.Convert.ToSingle(16.5 * ScaleFactor)), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "volume-pyramid")
				{
					//draw shape
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 12 * ScaleFactor, this.Y);
					// The front triangle has its base from X to X+20 units, 15 units down, and its
					// apex at X+12 units. The next three lines draw the back base 5 units right
					// and 5 up, and the last two join the apex to the back corners.
					gr.DrawLine(whichPen, this.X + Font.Size * 12 * ScaleFactor, this.Y, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor);
					
					gr.DrawLine(whichPen, this.X, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 5 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 20 * ScaleFactor, this.Y + Font.Size * 15 * ScaleFactor, this.X + Font.Size * 25 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 5 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor, this.X + Font.Size * 25 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					
					gr.DrawLine(whichPen, this.X + Font.Size * 12 * ScaleFactor, this.Y, this.X + Font.Size * 5 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					gr.DrawLine(whichPen, this.X + Font.Size * 12 * ScaleFactor, this.Y, this.X + Font.Size * 25 * ScaleFactor, this.Y + Font.Size * 10 * ScaleFactor);
					
					
					//write labels
					MWHatchBrush tempMWHatchBrush7 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
					MWPen tempPen7 = new MWPen(tempMWHatchBrush7, 1);
					float saveY = this.Y;
					float saveX = this.X;
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(7.5 * ScaleFactor);
					this.X = this.X + Font.Size * 12 * ScaleFactor;
					if (getArray.Length > 1)
					{
						// Field 1's hatched height guide runs at X+12 units from the apex to 12.5
						// units down, with the label 0.25 units right of it at 7.5 units down.
						gr.DrawLine(tempPen7, this.X, System.Convert.ToSingle(this.Y - Font.Size * 7.5 * ScaleFactor), this.X, this.Y + Font.Size * 5 * ScaleFactor);
						this.X = this.X + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(0.25) * ScaleFactor);
						fControl(getArray[1], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					this.Y = this.Y + Font.Size * System.Convert.ToSingle(15.5 * ScaleFactor);
					this.X = this.X + Font.Size * 10 * ScaleFactor;
					if (getArray.Length > 2)
					{
						// Field 2 is centered under the base at X+10 units, 15.5 units down.
						this.X = this.X - gr.MeasureString(RemoveShapeTags(getArray[2]), Font).Width * System.Convert.ToSingle(0.5 * ScaleFactor);
						fControl(getArray[2], printIt, false);
					}
					
					this.X = saveX;
					this.Y = saveY;
					
					// Field 3 goes at X+22.75 and Y+12.25 units, beside the right depth edge.
					this.Y = this.Y + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(12.25) * ScaleFactor);
					this.X = this.X + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(22.75) * ScaleFactor);
					if (getArray.Length > 3)
					{
						fControl(getArray[3], printIt, false);
					}
					
					// bottomX is X as fControl left it after field 3, plus one unscaled Font.Size.
					// X ends at whichever lies further right, this value or the 25-unit right
					// edge. Example: Font.Size 10, ScaleFactor 1 and saveX 0, with field 3 ending
					// at 260, give bottomX 270, beyond 250, so X becomes 270.
					float bottomX = this.X + Font.Size;
					this.X = saveX;
					this.Y = saveY;
					
					this.X = System.Math.Max(bottomX, this.X + Font.Size * 25 * ScaleFactor);
					
					bottomY = System.Math.Max((saveY + Font.Size * 16 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				else if (getArray[0] == "volume-sphere")
				{
					//draw shape
					gr.DrawEllipse(whichPen, this.X, this.Y, Font.Size * 16 * ScaleFactor, Font.Size * 16 * ScaleFactor);
					// The equator is a 16×4-unit ellipse at 6 units down, so its center line at 8
					// units matches the circle's center.
					gr.DrawEllipse(whichPen, this.X, this.Y + Font.Size * 6 * ScaleFactor, Font.Size * 16 * ScaleFactor, Font.Size * 4 * ScaleFactor);
					
					
					//write labels
					float saveY = this.Y;
					float saveX = this.X;
					this.Y = this.Y + System.Convert.ToSingle(Font.Size * System.Convert.ToSingle(7.5) * ScaleFactor);
					this.X = this.X + Font.Size * System.Convert.ToSingle(7.5) * ScaleFactor;
					if (getArray.Length > 1)
					{
						// Like the circle, field 1 gets a hatched radius guide from the left edge
						// to the center height, with the label at the center.
						MWHatchBrush tempMWHatchBrush8 = new MWHatchBrush(MWHatchStyle.LargeCheckerBoard, new MWColor(255, 255, 255), ForeColor);
						MWPen tempPen8 = new MWPen(tempMWHatchBrush8, 1);
						gr.DrawLine(tempPen8, System.Convert.ToSingle(this.X - Font.Size * System.Convert.ToSingle(7.5) * ScaleFactor), System.Convert.ToSingle(this.Y + Font.Size * 0.5 * ScaleFactor), System.Convert.ToSingle(this.X - Font.Size * 0.3 * ScaleFactor), this.Y + System.Convert.ToSingle(Font.Size * 0.5 * ScaleFactor));
						fControl(getArray[1], printIt, false);
					}
					
					
					this.X = saveX;
					this.Y = saveY;
					
					// X moves 17 units. The recorded bottom is 16 units down.
					this.X = this.X + Font.Size * 17 * ScaleFactor;
					
					bottomY = System.Math.Max((saveY + Font.Size * 16 * ScaleFactor), bottomY);
					saveBottomY = System.Math.Max(bottomY, saveBottomY);
					SaveRootBottomY = System.Math.Max(bottomY, SaveRootBottomY);
				}
				// This runs after every branch, including an unrecognised field 0 that draws
				// nothing, so MaxX holds the furthest X reached.
				MaxX = System.Math.Max(MaxX, X);
				
				// Smoothing returns to None before any other drawing happens.
				gr.SmoothingMode = MWSmoothingMode.None;
			}
			
		}
		

		//Remove shape tags from a string: use this for measuring strings
		private string RemoveShapeTags(string getString)
		{
			string result = getString;


			// "<P>W" is removed before "<P>" so the W goes with it; the other order would leave a
			// stray W and widen the measured text. Example: "<P>W12<p>" becomes "12". Text without
			// these tags is returned unchanged.
			return result.Replace("<P>W", "").Replace("<P>", "").Replace("<p>", "").Replace("<C>", "").Replace("<c>", "").Replace("<F>", "").Replace("<f>", "").Replace("<E>", "").Replace("<e>", "").Replace("<R>", "").Replace("<r>", "");
		}

		//Round off all strings in the given string array to 2 decimal places
		private void ShapeRoundAll(ref string[] getArr)
		{
			int i;
			for (i = 0; i <= getArr.Length - 1; i++)
			{
				// Each element that FIsNumeric accepts is replaced in place by its value rounded
				// to two decimals, written back as text, so "33.333" becomes "33.33" and "90"
				// stays "90". Other elements, including the shape name, are left as they are.
				if (this.FIsNumeric(getArr[i]))
				{
					getArr[i] = System.Math.Round(System.Convert.ToSingle(getArr[i]), 2).ToString();
				}
			}
		}
	}
}
