/*
 * Checks and rewrites an expression typed in a one-line notation where "_" separates parts, "|"
 * pairs mark absolute values and tags like <N>...<n> mark regions. Some methods insert "?" where a
 * value is missing, or wrap faulty characters in <C>...<c> and send a message to AddExplanation.
 * Others turn bracket forms such as S[...], I[...], M[...], W[...] and x[2] into paired tags. The
 * methods pass strings from one to the next and share TagStr, AllTagStr and isChemistry. Several
 * walk the string by index while inserting into it, so each index step must match the length just
 * inserted.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

namespace Syvilin
{
    public partial class clsFprint
    {
        /// <summary>
        /// Flags unfinished input in each "_"-separated part and returns the parts joined again
        /// with "_", with "?" appended to each flagged part. A trailing "_" first becomes "_?", so
        /// the empty last part shows a placeholder: "x=3_" returns "x=3_?". Within a part, running
        /// counts of "(", "[", "|" and "," drive the bracket checks. The first rule that matches in
        /// the else-if chain wins, so a part gets at most one message.
        /// </summary>
        public string CheckFinalString(string getString)
        {
            string result = "";
            if (getString.EndsWith("_")) getString = (getString + "?");
            
            string[] TempStr = null;
            // Split keeps empty parts, so "a__b" checks an empty middle part. No rule below flags
            // an empty part.
            TempStr = getString.Split("_".ToCharArray());
            for (int j = 0; j <= TempStr.Length - 1; j++)
            {
                //Start with zero parentheses, brackets, and absolute values
                int AbsCount = 0;
                // Paren and bracket counts drop below zero on extra closers. Only positive counts
                // are reported below, so an unmatched closer passes here.
                int ParenCount = 0;
                int BracketCount = 0;
                // CommaCount is never reset within a part, unlike the other three counts.
                int CommaCount = 0;

                //Loop through each term between underscores and count open/close parentheses/brackets/abs
                for (int i = 0; i <= TempStr[j].Length - 1; i++)
                {
                    if (TempStr[j][i].ToString() == "(")
                    {
                        ParenCount += 1;
                    }
                    else if (TempStr[j][i].ToString() == ")")
                    {
                        ParenCount -= 1;
                    }
                    else if (TempStr[j][i].ToString() == "[")
                    {
                        BracketCount += 1;
                    }
                    else if (TempStr[j][i].ToString() == "]")
                    {
                        BracketCount -= 1;
                    }
                    else if (TempStr[j][i].ToString() == "|")
                    {
                        AbsCount += 1;
                    }
                    else if (TempStr[j][i].ToString() == "=")
                    {
                        // An "=" starts a new side, so openers before it are not carried past it.
                        // "$" below does the same, and neither touches CommaCount.
                        AbsCount = 0;
                        ParenCount = 0;
                        BracketCount = 0;
                    }
                    else if (TempStr[j][i].ToString() == "$")
                    {
                        AbsCount = 0;
                        ParenCount = 0;
                        BracketCount = 0;
                    }
                    else if (TempStr[j][i].ToString() == ",")
                    {
                        CommaCount += 1;
                    }
                    else if (TempStr[j][i].ToString() == ">")
                    {
                        // A ">" resets the counts unless it closes a tag. For that, i must be at
                        // least 2, the character before it must be in TagStr (compared in upper
                        // case), and the one before that must be "<". A comparison such as "x>2"
                        // has its ">" at index 1 and always resets.
                        if ((i > 1))
                        {
                            if (TagStr.IndexOf(TempStr[j][i - 1].ToString().ToUpper()) == -1 | TempStr[j][i - 2].ToString() != "<")
                            {
                                AbsCount = 0;
                                ParenCount = 0;
                                BracketCount = 0;
                            }
                        }
                        else
                        {
                            AbsCount = 0;
                            ParenCount = 0;
                            BracketCount = 0;
                        }
                    }
                    else if (TempStr[j][i].ToString() == "<")
                    {
                        // A "<" resets the counts unless a TagStr letter and then ">" follow it. A
                        // "<" in the last two characters always resets, because no full tag fits
                        // there.
                        if ((i < TempStr[j].Length - 2))
                        {
                            if (TagStr.IndexOf(TempStr[j][i + 1].ToString().ToUpper()) == -1 | TempStr[j][i + 2].ToString() != ">")
                            {
                                AbsCount = 0;
                                ParenCount = 0;
                                BracketCount = 0;
                            }
                        }
                        else
                        {
                            AbsCount = 0;
                            ParenCount = 0;
                            BracketCount = 0;
                        }
                    }
                }

                //Check more things
                bool InsertQMark = false;
                // This is checked before any bracket rule, so an unclosed bracket in a part that
                // ends in "." gets no message of its own.
                if (TempStr[j].EndsWith("."))
                {
                    AddExplanation(" - Please enter a number after the decimal point");
                    InsertQMark = true;
                }
                else if (TempStr[j].EndsWith("$") | TempStr[j].EndsWith("<") | TempStr[j].EndsWith(">") | TempStr[j].EndsWith(":") | TempStr[j].EndsWith("+") | TempStr[j].EndsWith("-") | TempStr[j].EndsWith("*") | TempStr[j].EndsWith("{") | TempStr[j].EndsWith(",") | TempStr[j].EndsWith(">=") | TempStr[j].EndsWith("<="))
                {
                    // A part ending in an operator, separator or "{" gets the "?" but no message
                    // here. ">=" and "<=" are listed separately because "=" alone is not in this
                    // set: "x<=" is flagged here, while a bare trailing "=" goes to the next rule.
                    InsertQMark = true;
                }
                else if (TempStr[j].EndsWith("=") && (getString.IndexOf(",") > -1 || getString.IndexOf("_") > -1 || getString.IndexOf(";") > -1))
                {
                    // A trailing "=" counts as unfinished only when the whole input, not just this
                    // part, contains ",", "_" or ";". A lone "y=" is left as it is.
                    InsertQMark = true;
                }
                else if ((TempStr[j].EndsWith("U") | TempStr[j].EndsWith("O")) & (isChemistry == false))
                {
                    // Outside chemistry mode, a part ending in "U" or "O" is treated as
                    // unfinished. InsertQMarks likewise puts a "?" before a leading "U" or "O".
                    InsertQMark = true;
                }
                else if (AbsCount % 2 == 1)
                {
                    // An odd number of "|" means a bar has no partner. "|x|" gives two and passes.
                    AddExplanation(" - The <C>|<c> needs a closing <C>|<c>");
                    InsertQMark = true;
                }
                else if (!((ParenCount + BracketCount) == 0 & CommaCount > 0))
                {
                    // The bracket rules are skipped when the "(" and "[" counts cancel and a comma
                    // is present, so a mixed pair such as "(1,2]" gives 1 + (-1) = 0 and is not
                    // flagged. One open "(" is allowed when the part contains G[, M[ or P[.
                    if (ParenCount > 0)
                    {
                        if (!(ParenCount == 1 & (TempStr[j].IndexOf("G[") > -1 | TempStr[j].IndexOf("M[") > -1 | TempStr[j].IndexOf("P[") > -1)))
                        {
                            AddExplanation(" - The <C>(<c> needs a closing <C>)<c>");
                            InsertQMark = true;
                        }
                    }
                    else if (BracketCount > 0)
                    {
                        // One open "[" is allowed when G[, M[ or P[ is present, and two when M[
                        // appears together with B[ or C[. Any other positive count gets the
                        // message. Brackets are checked only when the parenthesis count is zero or
                        // negative.
                        if (!(BracketCount == 1 & (TempStr[j].IndexOf("G[") > -1 | TempStr[j].IndexOf("M[") > -1 | TempStr[j].IndexOf("P[") > -1)) & !(BracketCount == 2 & (TempStr[j].IndexOf("M[") > -1 & (TempStr[j].IndexOf("B[") > -1 | TempStr[j].IndexOf("C[") > -1))))
                        {
                            AddExplanation(" - The <C>[<c> needs a closing <C>]<c>");
                            InsertQMark = true;
                        }
                    }
                }

                if (InsertQMark)
                {
                    // The "?" goes right after the part, before the "_" that joins it to the next
                    // one.
                    result = (result + TempStr[j] + "?");
                }
                else
                {
                    result = (result + TempStr[j]);
                }

                if (j < (TempStr.Length - 1))
                {
                    result = (result + "_");
                }
            }
            return result;
        }

        /// <summary>
        /// Adds "(" after each opening bar and ")" before each closing bar, so "|x|" becomes
        /// "|(x)|". Bars are paired by the parity of CountAbs. The count resets at "_", "=", "$"
        /// and at any "&lt;" or "&gt;" that is not part of a TagStr tag, so an open bar never pairs
        /// across those boundaries. The string must be non-empty, since index 0 is read before the
        /// length test.
        /// </summary>
        public string InsertAbs(string getString)
        {
            string result = (getString);
            int i = 0;
            int CountAbs = 0;
            do
            {
                if ((result[i].ToString() == "|"))
                {
                    if ((CountAbs % 2 == 0))
                    {
                        result = result.Insert((i + 1), "(");
                        // Stepping onto the inserted "(" lets the loop's own increment move past
                        // it, so it is not rescanned.
                        i = (i + 1);
                    }
                    else
                    {
                        result = result.Insert(i, ")");
                        // Inserting ")" at i shifts the bar to i + 1. Stepping there lets the loop
                        // increment move past the bar, so it is not counted twice.
                        i = (i + 1);
                    }
                    CountAbs = (CountAbs + 1);
                }
                else if ((result[i].ToString() == "<"))
                {
                    if ((i < result.Length - 2))
                    {
                        if (TagStr.IndexOf(result[i + 1].ToString().ToUpper()) == -1 | result[i + 2].ToString() != ">")
                        {
                            CountAbs = 0;
                        }
                    }
                    else
                    {
                        CountAbs = 0;
                    }
                }
                else if ((result[i].ToString() == ">"))
                {
                    if ((i > 1))
                    {
                        if (TagStr.IndexOf(result[i - 1].ToString().ToUpper()) == -1 | result[i - 2].ToString() != "<")
                        {
                            CountAbs = 0;
                        }
                    }
                    else
                    {
                        CountAbs = 0;
                    }
                }
                else if ((result[i].ToString() == "_" | result[i].ToString() == "=" | result[i].ToString() == "$"))
                {
                    CountAbs = 0;
                }
                i = (i + 1);
            } while (!(i >= result.Length));
            return result;
        }

        /// <summary>
        /// Strips parentheses beside bars of the kind InsertAbs adds. At an opening bar (even
        /// count) the next character is removed without checking what it is; at a closing bar, a
        /// ")" just before it is removed. Tracing "|(x)|": index 1 "(" goes, giving "|x)|". At the
        /// second bar the ")" at index 2 goes and i steps back to 2, giving "|x|". The count resets
        /// at "=", "$", a non-tag "&lt;" or "&gt;", and the first "&lt;N&gt;" in the string, but
        /// not at "_". The string must be non-empty.
        /// </summary>
        public string AbsCleanup(string getString)
        {
            string ModStr = (getString);
            int i = 0;
            int CharCount = 0;
            do
            {
                if ((ModStr[i].ToString() == "|"))
                {
                    if (CharCount % 2 == 0)
                    {
                        ModStr = ModStr.Remove((i + 1), 1);
                    }
                    else if (ModStr[i - 1].ToString() == ")")
                    {
                        ModStr = ModStr.Remove(i - 1, 1);
                        // Removing the ")" moves the bar from i to i - 1. Stepping back keeps i on
                        // the bar, so the following character is not skipped.
                        i = (i - 1);
                    }
                    CharCount = (CharCount + 1);
                }
                else if (((ModStr.IndexOf("<N>")) == i))
                {
                    // IndexOf without a start index finds only the first "<N>" in the string, so
                    // this reset fires only there. The jump of 2 plus the loop increment moves
                    // past the three-character tag.
                    CharCount = 0;
                    i = (i + 2);
                }
                else if ((ModStr[i].ToString() == "=" | ModStr[i].ToString() == "$"))
                {
                    CharCount = 0;
                }
                else if ((ModStr[i].ToString() == ">"))
                {
                    if (i > 1)
                    {
                        if (TagStr.IndexOf(ModStr[i - 1].ToString().ToUpper()) == -1 | ModStr[i - 2].ToString() != "<")
                        {
                            CharCount = 0;
                        }
                    }
                    else
                    {
                        CharCount = 0;
                    }
                }
                else if ((ModStr[i].ToString() == "<"))
                {
                    if ((i < ModStr.Length - 2))
                    {
                        if (TagStr.IndexOf(ModStr[i + 1].ToString().ToUpper()) == -1 | ModStr[i + 2].ToString() != ">")
                        {
                            CharCount = 0;
                        }
                    }
                    else
                    {
                        CharCount = 0;
                    }
                }
                i = (i + 1);
            } while (!(i >= ModStr.Length));
            return ModStr;
        }

        /// <summary>
        /// Checks bracket nesting, bar pairing and decimal points across the string. Each fault
        /// gets a message through AddExplanation, and the offending character is wrapped in
        /// &lt;C&gt;...&lt;c&gt;. ParenStack holds one kind per open item, innermost last; "(" and
        /// "{" share a kind, so "}" can close "(". Every "_" clears the stack and the decimal
        /// count, so each part is checked alone. Openers still open at a "_" or at the end get no
        /// message here. The marked string passes through CheckAllowed before it is returned.
        /// </summary>
        public string InsertCTags(string getString)
        {
            string ReturnStr = (getString);
            // All "?" are marked at once under a single message. This happens before any position
            // is recorded, so the positions below refer to the string with these tags already in
            // it.
            if (ReturnStr.IndexOf("?") > -1)
            {
                ReturnStr = ReturnStr.Replace("?", ("<C>?<c>"));
                AddExplanation(" - A value is needed at <C>?<c>");
            }
            int i;
            int DecimalPtCount = 0;
            int CommaCount = 0;
            ArrayList ParenStack = new ArrayList();
            bool inAbsStack = false;
            ArrayList ErrLocs = new ArrayList();
            // isJunk marks a parenthesis that sits right against a bar; such a parenthesis is not
            // pushed or popped.
            bool isJunk = false;

            for (i = 0; i <= ReturnStr.Length - 1; i++)
            {
                // Any character other than a digit or "." ends the current number. "1.2+3.4"
                // counts one point per number, while "1.2.3" reaches 2 at its second point and is
                // flagged there.
                if (((ReturnStr[i].ToString() != ".") & !(System.Char.IsNumber(ReturnStr[i]))))
                {
                    DecimalPtCount = 0;
                }
                if (ReturnStr[i].ToString() == "|")
                {
                    // A bar closes when one is already open. If the top of the stack is not a bar,
                    // as in "|[x|" where "[" is on top, the closing bar is reported; otherwise the
                    // bar is popped.
                    if ((inAbsStack == true))
                    {
                        inAbsStack = false;
                        if (ParenStack.Count == 0 || ParenStack[ParenStack.Count - 1].ToString() != "|")
                        {
                            AddExplanation(" - The <C>|<c> is outside the opening <C>|<c>");
                            ErrLocs.Add(i);
                        }
                        else
                        {
                            ParenStack.RemoveAt(ParenStack.Count - 1);
                        }
                    }
                    else
                    {
                        inAbsStack = true;
                        ParenStack.Add("|");
                    }
                }
                else if (((ReturnStr[i].ToString() == "(") | (ReturnStr[i].ToString() == "{")))
                {
                    // CommaCount restarts at each opener. A "(" or "{" right after a bar is
                    // treated as belonging to the bar and is not pushed.
                    CommaCount = 0;
                    isJunk = false;
                    if (i > 0)
                    {
                        if (ReturnStr[i - 1].ToString() == "|")
                        {
                            isJunk = true;
                        }
                    }
                     
                    if (isJunk == false)
                    {
                        ParenStack.Add("(");
                    }
                }
                else if (((ReturnStr[i].ToString() == ")") | (ReturnStr[i].ToString() == "}")))
                {
                    // Likewise, a ")" or "}" right before a bar is skipped.
                    isJunk = false;
                    if (i < ReturnStr.Length - 1)
                    {
                        if (ReturnStr[i + 1].ToString() == "|")
                        {
                            isJunk = true;
                        }
                    }
                    if (isJunk == false)
                    {
                        // With exactly one comma since the last opener and exactly one item on the
                        // stack, the closer pops that item whatever its kind, so "[1,2)" passes.
                        // Otherwise the top must be the "(" kind, which "(" and "{" both push.
                        if (ParenStack.Count == 0)
                        {
                            AddExplanation(" - The <C>)<c> needs an opening <C>(<c>");
                            ErrLocs.Add(i);
                        }
                        else if ((CommaCount == 1 & ParenStack.Count == 1))
                        {
                            CommaCount = 0;
                            ParenStack.RemoveAt(ParenStack.Count - 1);
                        }

                        else if (ParenStack[ParenStack.Count - 1].ToString() != "(")
                        {
                            AddExplanation(" - The <C>)<c> needs an opening <C>(<c>");
                            ErrLocs.Add(i);
                        }
                        else
                        {
                            ParenStack.RemoveAt(ParenStack.Count - 1);
                        }
                    }
                }
                else if ((ReturnStr[i].ToString() == "["))
                {
                    CommaCount = 0;
                    ParenStack.Add("[");
                }
                else if ((ReturnStr[i].ToString() == "]"))
                {
                    // The same rules apply to "]". The one-comma case pops any kind, so "(1,2]"
                    // passes.
                    if (ParenStack.Count == 0)
                    {
                        AddExplanation(" - The <C>]<c> needs an opening <C>[<c>");
                        ErrLocs.Add(i);
                    }
                    else if ((CommaCount == 1 & ParenStack.Count == 1))
                    {
                        CommaCount = 0;
                        ParenStack.RemoveAt(ParenStack.Count - 1);
                    }
                    else if (ParenStack[ParenStack.Count - 1].ToString() != "[")
                    {
                        AddExplanation(" - The <C>]<c> needs an opening <C>[<c>");
                        ErrLocs.Add(i);
                    }
                    else
                    {
                        ParenStack.RemoveAt(ParenStack.Count - 1);
                    }
                }
                else if ((ReturnStr[i].ToString() == "."))
                {
                    DecimalPtCount += 1;
                    if ((DecimalPtCount > 1))
                    {
                        AddExplanation(" - There are too many decimal points in the expression");
                        ErrLocs.Add(i);
                    }
                }
                else if ((ReturnStr[i].ToString() == ","))
                {
                    CommaCount += 1;
                }
                else if ((ReturnStr[i].ToString() == "=") | (ReturnStr[i].ToString() == "$"))
                {
                    // Reaching "=" or "$" with openers pending marks the separator itself and
                    // clears all bracket state. The right side then starts fresh, and the same
                    // openers are not reported again.
                    if ((ParenStack.Count > 0))
                    {
                        AddExplanation((" - There are still open parenthesis, brackets, and/or absolute values on the left side of <C>" + ReturnStr[i].ToString() + "<c>"));
                        ErrLocs.Add(i);
                        ParenStack.Clear();
                        inAbsStack = false;
                        isJunk = false;
                    }
                }
                else if ((ReturnStr[i].ToString() == ">"))
                {
                    // A ">" whose previous character is not in TagStr is taken as a comparison,
                    // and with openers pending it is reported like "=". Only the previous
                    // character is tested here, not a "<" before it.
                    if ((TagStr.IndexOf(ReturnStr[i - 1].ToString().ToUpper()) == -1) & (ParenStack.Count > 0))
                    {
                        AddExplanation(" - There are still open parenthesis, brackets, and/or absolute values on the left side of <C>><c>");
                        ErrLocs.Add(i);
                        ParenStack.Clear();
                        inAbsStack = false;
                        isJunk = false;
                    }
                }
                else if ((ReturnStr[i].ToString() == "<"))
                {
                    // A "<" is tested only when a character follows it. A "<" followed by a TagStr
                    // letter is taken as the start of a tag and ignored.
                    if ((i < ReturnStr.Length - 1))
                    {
                        if ((TagStr.IndexOf(ReturnStr[i + 1].ToString().ToUpper()) == -1) & (ParenStack.Count > 0))
                        {
                            AddExplanation(" - There are still open parenthesis, brackets, and/or absolute values on the left side of <C><<c>");
                            ErrLocs.Add(i);
                            ParenStack.Clear();
                            inAbsStack = false;
                            isJunk = false;
                        }
                    }
                }
                else if ((ReturnStr[i].ToString() == "_"))
                {
                    // Openers still pending at a "_" are dropped without a message. CommaCount is
                    // not cleared here.
                    DecimalPtCount = 0;
                    ParenStack.Clear();
                    inAbsStack = false;
                    isJunk = false;
                }
            }

            // Each error position is wrapped in turn: "<c>" goes after the character first, then
            // "<C>" before it, so the second insert does not move the spot of the first. Every
            // earlier pair added 6 characters, hence the i * 6 shift. With errors at 2 and 5 in
            // "ab)cd)", the second ")" sits at 5 + 6 = 11 by its turn. This relies on ErrLocs
            // being ascending, which the left-to-right scan gives.
            for (i = 0; i <= ErrLocs.Count - 1; i++)
            {
                ReturnStr = ReturnStr.Insert((Convert.ToInt32(ErrLocs[i]) + 1 + (i * 6)), "<c>");
                ReturnStr = ReturnStr.Insert((Convert.ToInt32(ErrLocs[i]) + (i * 6)), "<C>");
            }

            // A ")" directly before a marked bar is removed. Such a ")" is the kind the scan
            // treats as belonging to the bar.
            ReturnStr = ReturnStr.Replace(")<C>|<c>", "<C>|<c>");

            ReturnStr = CheckAllowed(ReturnStr);

            return ReturnStr;
        }

        /// <summary>
        /// Reports whether getPointerLoc lies strictly inside a group opened by WhatTag in upper
        /// case followed by "[" or "&gt;". The left walk stops at the first "]" or lower-case
        /// WhatTag. The right walk, in InputMode, looks for a "]" before any "["; otherwise it
        /// looks for the lower-case WhatTag before another upper-case one. The character at
        /// getPointerLoc is never examined. WhatTag is compared with single characters, so only a
        /// one-letter tag can match.
        /// </summary>
        public bool CursorInTag(string getString, int getPointerLoc, bool InputMode, string WhatTag)
        {
            int FirstPtr;

            //Walk through string to the Left until we hit a boundary
            FirstPtr = -1;
            for (int i = getPointerLoc - 1; i >= 0; i += -1)
            {
                //Find beginning tag marker of WhatTag
                if (((getString[i].ToString() == WhatTag.ToUpper()) & (i < getString.Length - 1)))
                {
                    // An upper-case match not followed by "[" or ">" neither starts nor ends the
                    // walk, and the scan goes on leftward.
                    if ((getString[i + 1].ToString() == "[" | getString[i + 1].ToString() == ">"))
                    {
                        FirstPtr = i;
                        break;
                    }
                }
                //Terminate loop if we hit a boundary
                else if (((getString[i].ToString() == "]")))
                {
                    break;
                }
                else if ((getString[i].ToString() == WhatTag.ToLower()))
                {
                    break;
                }
            }

            //Walk through string to the Right to find enclosing end tag
            bool blnReStr;
            blnReStr = false;
            // Both walks start one step away from getPointerLoc, so the final test holds exactly
            // when both ends were found. For "S[12]" with getPointerLoc 3, WhatTag "S" and
            // InputMode true: the left walk finds "S" at 0 followed by "[", the right walk finds
            // "]" at 4, and 0 < 3 < 4 gives true.
            if ((FirstPtr > -1))
            {
                int SecondPtr;
                SecondPtr = -1;
                for (int i = getPointerLoc + 1; i <= getString.Length - 1; i++)
                {
                    if ((InputMode))
                    {
                        if ((getString[i].ToString() == "]"))
                        {
                            SecondPtr = i;
                            break;
                        }
                        else if ((getString[i].ToString() == "["))
                        {
                            break;
                        }
                    }
                    else
                    {
                        if ((getString[i].ToString() == WhatTag.ToLower()))
                        {
                            SecondPtr = i;
                            break;
                        }
                        //Terminate loop if we hit boundary
                        else if ((getString[i].ToString() == WhatTag.ToUpper()))
                        {
                            break;
                        }
                    }
                }

                //Check if Pointer is inside tag
                if ((FirstPtr < getPointerLoc & getPointerLoc < SecondPtr))
                    blnReStr = true;
            }

            return blnReStr;
        }

        /// <summary>
        /// Inserts "?" wherever an operand is missing. It also turns a letter or closer followed by
        /// digits into a power, or, in chemistry mode, into a bracketed count. Positions for "?"
        /// are only collected during the scan and inserted afterwards, while "^", "[" and "]" are
        /// inserted at once. Each such insertion lands after every position collected so far, so
        /// those positions stay valid. The string must be non-empty. Doubled separators and bare
        /// function names are handled by plain replacements at the end.
        /// </summary>
        public string InsertQMarks(string getString)
        {
            string ModStr = (getString);
            // Each trig name gets a "(" in front for the scan and loses it again below. A "("
            // typed before a name survives, since only one "(" per occurrence is removed: "((sin"
            // goes back to "(sin".
            string[] TrigParts = "sin;cos;tan;sec;cot;csc".Split(";".ToCharArray());
            for (int k = 0; k <= (TrigParts.Length - 1); k++)
            {
                ModStr = ModStr.Replace(TrigParts[k], ("(" + TrigParts[k]));
            }

            // A leading "U" or "O" (outside chemistry mode), or a leading operator or separator,
            // has nothing before it, so a "?" goes in front: "*3" becomes "?*3".
            if ("UO".IndexOf(ModStr[0]) >= 0 & (isChemistry == false))
            {
                ModStr = ModStr.Insert(0, ("?"));
            }
            else if ("^<>=$*_,:%!;".IndexOf(ModStr[0]) >= 0)
            {
                ModStr = ModStr.Insert(0, ("?"));
            }

            ArrayList Locations;
            Locations = new ArrayList();
            bool onAbsPair;
            int i;
            onAbsPair = false;
            i = 0;
            do
            {
                //Check for absolute values so we don't put a ? between |) or (| frames
                if ((ModStr[i].ToString() == "|"))
                {
                    // After this toggle, onAbsPair is true for an opening bar and false for a
                    // closing one; the closer and opener branches below rely on this. "_", "=",
                    // "$", "<" and ">" end any open bar.
                    if ((onAbsPair == true))
                    {
                        onAbsPair = false;
                    }
                    else
                    {
                        onAbsPair = true;
                    }
                }
                else if (("_=$<>".IndexOf(ModStr[i]) >= 0))
                {
                    onAbsPair = false;
                }

                // A letter or "`" followed by a digit marks a power, unless the letter ends a
                // function name. The names are matched so that they end at i: three letters from i
                // - 2, four from i - 3, and "ln" from i - 1. Outside chemistry mode the letters
                // "U" and "O" are also exempt.
                if (((System.Char.IsLetter(ModStr[i]) | ModStr[i].ToString() == "`") & i < ModStr.Length - 1))
                {
                    if ((System.Char.IsNumber(ModStr[i + 1])))
                    {
                        bool IsTrigOrLog;
                        IsTrigOrLog = false;
                        if (i > 1)
                        {
                            if (ModStr.IndexOf("sin", i - 2) == i - 2 | ModStr.IndexOf("cos", i - 2) == i - 2 | ModStr.IndexOf("tan", i - 2) == i - 2 | ModStr.IndexOf("sec", i - 2) == i - 2 | ModStr.IndexOf("csc", i - 2) == i - 2 | ModStr.IndexOf("cot", i - 2) == i - 2 | ModStr.IndexOf("log", i - 2) == i - 2 | ModStr.IndexOf("for", i - 2) == i - 2)
                            {
                                IsTrigOrLog = true;
                            }
                        }
                        if (IsTrigOrLog == false)
                        {
                            if (i > 2)
                            {
                                if (ModStr.IndexOf("sinh", i - 3) == i - 3 | ModStr.IndexOf("cosh", i - 3) == i - 3 | ModStr.IndexOf("tanh", i - 3) == i - 3 | ModStr.IndexOf("sech", i - 3) == i - 3 | ModStr.IndexOf("csch", i - 3) == i - 3 | ModStr.IndexOf("coth", i - 3) == i - 3)
                                {
                                    IsTrigOrLog = true;
                                }
                            }
                        }
                        if ((ModStr.IndexOf("U", i)) == i | ModStr.IndexOf("O", i) == i)
                        {
                            if ((isChemistry == false))
                            {
                                IsTrigOrLog = true;
                            }
                        }
                        if ((IsTrigOrLog == false & i > 0))
                        {
                            if ((ModStr.IndexOf("ln", i - 1)) == i - 1)
                            {
                                IsTrigOrLog = true;
                            }
                        }

                        if ((IsTrigOrLog == false))
                        {
                            if ((isChemistry == false))
                            {
                                // Outside chemistry mode, "x2" becomes "x^2".
                                ModStr = ModStr.Insert((i + 1), "^");
                            }
                            else
                            {
                                // In chemistry mode the digit run is bracketed, so "H2O" becomes
                                // "H[2]O". The "[" goes at i + 1, so the first digit is at i + 2
                                // and counting starts at i + 3. Counter1 counts the digits after
                                // the first one, and "]" is inserted at the first non-digit.
                                ModStr = ModStr.Insert((i + 1), "[");
                                int j = i + 3;
                                int Counter1;
                                Counter1 = 0;
                                while (j < ModStr.Length)
                                {
                                    if (!(Char.IsNumber(ModStr[j])))
                                    {
                                        break;
                                    }

                                    j = j + 1;
                                    Counter1 = Counter1 + 1;
                                }
                                ModStr = ModStr.Insert(j, ("]"));
                                i = i + Counter1;
                            }
                        }

                    }
                }
                else if ((")]}".IndexOf(ModStr[i]) >= 0 | (ModStr[i].ToString() == "|" & onAbsPair == false)))
                {
                    // This branch takes ")", "]", "}" and a closing bar. A closer right after an
                    // operator or opener has an empty operand: in "()" position 1 is recorded and
                    // the result is "(?)", and "2+)" becomes "2+?)".
                    if ((i > 0))
                    {
                        if ("*-+([{<>=$,;".IndexOf(ModStr[i - 1]) >= 0)
                        {
                            Locations.Add(i);
                        }
                    }
                    if ((i < ModStr.Length - 1))
                    {
                        // A closer followed by a digit is raised to it, so "(x)2" becomes "(x)^2".
                        // In chemistry mode only ")" and "}" get the digit run bracketed as
                        // letters do, so "(OH)2" becomes "(OH)[2]".
                        if ((System.Char.IsNumber(ModStr[i + 1])))
                        {
                            if ((isChemistry == false))
                            {
                                ModStr = ModStr.Insert((i + 1), "^");
                            }
                            else if (ModStr[i].ToString() == ")" | ModStr[i].ToString() == "}")
                            {
                                ModStr = ModStr.Insert((i + 1), "[");
                                int j = i + 3;
                                int Counter2;
                                Counter2 = 0;
                                while (j < ModStr.Length)
                                {
                                    if (!(Char.IsNumber(ModStr[j])))
                                    {
                                        break;
                                    }

                                    j = j + 1;
                                    Counter2 = Counter2 + 1;
                                }
                                ModStr = ModStr.Insert(j, ("]"));
                                i = i + Counter2;
                            }
                        }
                    }
                }
                else if ((("([{".IndexOf(ModStr[i]) >= 0 | (ModStr[i].ToString() == "|" & onAbsPair == true)) & i < ModStr.Length - 1))
                {
                    // An opener or opening bar directly followed by "*", a comparison or a
                    // separator gets "?" after it: "(*2)" becomes "(?*2)".
                    if ("*<>=$,;".IndexOf(ModStr[i + 1]) >= 0)
                    {
                        Locations.Add((i + 1));
                    }
                }
                else if ((ModStr[i].ToString() == "."))
                {
                    // A "." after a letter, "`", ":", "%" or "!" gets "?" before it. A "." not
                    // followed by a digit, "&", "?" or "R" gets one after it, so "3.+" becomes
                    // "3.?+".
                    if (i > 0)
                    {
                        if ((System.Char.IsLetter(ModStr[i - 1])) | "`:%!".IndexOf(ModStr[i - 1]) >= 0)
                        {
                            Locations.Add(i);
                        }
                    }
                    if ((i < ModStr.Length - 1))
                    {
                        if ((!(System.Char.IsNumber(ModStr[i + 1]))) & ModStr[i + 1].ToString() != "&" & ModStr[i + 1].ToString() != "?" & ModStr[i + 1].ToString() != "R")
                        {
                            Locations.Add((i + 1));
                        }
                    }
                }
                else if ("=$<>".IndexOf(ModStr[i]) >= 0)
                {
                    // Before "=", "$", "<" or ">", an operator or separator leaves the left
                    // operand empty, so "x+=2" becomes "x+?=2". The pairs "<=" and ">=", and "=>"
                    // in chemistry mode, are left alone as single operators.
                    if ((i > 0))
                    {
                        if (!("><".IndexOf(ModStr[i - 1]) >= 0 & ModStr[i].ToString() == "="))
                        {
                            if ( !("=".IndexOf(ModStr[i - 1]) >= 0 & ModStr[i].ToString() == ">" & isChemistry == true))
                            {
                                if ("*+-=$<>_,:;".IndexOf(ModStr[i - 1]) >= 0)
                                {
                                    Locations.Add(i);
                                }
                            }
                        }
                    }
                    // A comparison or separator directly followed by "*", ",", ":" or ";" gets "?"
                    // after it.
                    if ((i < ModStr.Length - 1))
                    {
                        if ("*,:;".IndexOf(ModStr[i + 1]) >= 0)
                        {
                            Locations.Add((i + 1));
                        }
                    }
                }
                else if ((ModStr[i].ToString() == "*"))
                {
                    if ((i > 0))
                    {
                        // A "*" after another operator or separator gets "?" before it, so "2+*3"
                        // becomes "2+?*3".
                        if ("*+-_,:;".IndexOf(ModStr[i - 1]) >= 0)
                        {
                            Locations.Add(i);
                        }
                    }
                }
                else if ((ModStr[i].ToString() == "!" | ModStr[i].ToString() == "%"))
                {
                    if ((i > 0))
                    {
                        // "!" and "%" need a value before them, so one that follows anything other
                        // than a letter, digit, "&", "?" or "." is flagged: "2+!" becomes "2+?!".
                        // A letter or digit right after it gets "?" in between, so "5!x" becomes
                        // "5!?x".
                        if (!(Char.IsLetter(ModStr[i - 1])) & !(System.Char.IsNumber(ModStr[i - 1])) & ModStr[i - 1].ToString() != "&" & ModStr[i - 1].ToString() != "?" & ModStr[i - 1].ToString() != ".")
                        {
                            Locations.Add(i);
                        }
                    }
                    if ((i < ModStr.Length - 1))
                    {
                        if ((System.Char.IsLetter(ModStr[i + 1])) | (System.Char.IsNumber(ModStr[i + 1])))
                        {
                            Locations.Add((i + 1));
                        }
                    }
                }
                i = i + 1;
            } while (!(i >= ModStr.Length));

            //Insert ? at all the locations in the array
            i = 0;
            // Each earlier "?" shifts later positions by one, hence the + i. The positions are
            // ascending, because each step records only the current index or the next. "(*)"
            // collects 1 and 2 and becomes "(?*?)".
            for (; i <= Locations.Count - 1; i++)
            {
                ModStr = ModStr.Insert(Convert.ToInt32(Locations[i]) + i, "?");
            }

            //Fix cases of double underscore problems
            ModStr = ModStr.Replace("__", "_?_").Replace("__", "_?_");
            //Fix case of double comma problems
            ModStr = ModStr.Replace(",,", ",?,").Replace(",,", ",?,");
            //Fix cases of double colon problems
            ModStr = ModStr.Replace("::", ":?:").Replace("::", ":?:");
            //Fix cases of double "p,q:" problems for border bases
            ModStr = ModStr.Replace(":,", ":?,");

            // Replace does not overlap its matches, which is why each doubled-separator
            // replacement above runs twice: "___" becomes "_?__" and then "_?_?_". A trailing "_"
            // or "," likewise gets a final "?".
            if ((ModStr.EndsWith("_") | ModStr.EndsWith(",")))
            {
                ModStr = (ModStr + "?");
            }
            // The "(" added before trig names at the start is removed here, once the scan is done.
            for (int j = 0; j <= TrigParts.Length - 1; j++)
            {
                ModStr = ModStr.Replace(("(" + TrigParts[j]), TrigParts[j]);
            }

            // A function name followed directly by "+", "-", "*" or "/" lacks its argument, so
            // "sin+x" becomes "sin?+x". Only tan, sin, cos, log and ln get this step.
            ModStr = ModStr.Replace("tan+", "tan?+").Replace("tan-", "tan?-").Replace("tan*", "tan?*").Replace("tan/", "tan?/");
            ModStr = ModStr.Replace("sin+", "sin?+").Replace("sin-", "sin?-").Replace("sin*", "sin?*").Replace("sin/", "sin?/");
            ModStr = ModStr.Replace("cos+", "cos?+").Replace("cos-", "cos?-").Replace("cos*", "cos?*").Replace("cos/", "cos?/");
            ModStr = ModStr.Replace("log+", "log?+").Replace("log-", "log?-").Replace("log*", "log?*").Replace("log/", "log?/");
            ModStr = ModStr.Replace("ln+", "ln?+").Replace("ln-", "ln?-").Replace("ln*", "ln?*").Replace("ln/", "ln?/");
            return ModStr;
        }

        /// <summary>
        /// Wraps every "_"-separated part after the first in &lt;N&gt;...&lt;n&gt;. "a_b_c" becomes
        /// "a&lt;N&gt;b&lt;n&gt;&lt;N&gt;c&lt;n&gt;", and "a_" gives "a&lt;N&gt;&lt;n&gt;". A
        /// string without "_" is returned unchanged.
        /// </summary>
        public string InsertNTags(string getString)
        {
            string retStr = getString;
            if ((getString.IndexOf("_") > -1))
            {
                string[] TempStr = null;
                TempStr = (getString.Split("_".ToCharArray()));
                retStr = TempStr[0];
                for (int i = 1; i <= TempStr.Length - 1; i++)
                {
                    retStr = retStr + "<N>" + TempStr[i] + "<n>";
                }
            }
            return retStr;
        }

        /// <summary>
        /// Renames the tag pair after "log" by swapping its letters in place, so
        /// "log&lt;E&gt;2&lt;e&gt;" becomes "log&lt;S&gt;2&lt;s&gt;". Every "&amp;" is removed
        /// before the search, and only one is put back, at the first one's original index. The
        /// swaps keep the length, so that index still lines up with the text before it.
        /// </summary>
        public string InsertSTags(string getString)
        {
            int AmpPos = getString.IndexOf("&");

            string ModStr;
            ModStr = getString.Replace("&", "");
            int i = 0;
            do
            {
                if ((ModStr.IndexOf("log<E>", i) == i))
                {
                    // i now points just past "log<E>". If another "<E>" comes before the next
                    // "<e>", this one is left alone; otherwise the "E" at i - 2 pairs with the
                    // first "<e>" found. In "log<E>2<e>" the "<e>" is found at 7, so index 4
                    // becomes "S" and index 8 becomes "s".
                    i = i + 6;
                    for (int j = i; j <= ModStr.Length - 1; j++)
                    {
                        if ((ModStr.IndexOf("<e>", j) == j))
                        {
                            ModStr = ModStr.Remove(i - 2, 1);
                            ModStr = ModStr.Insert(i - 2, "S");
                            ModStr = ModStr.Remove((j + 1), 1);
                            ModStr = ModStr.Insert((j + 1), "s");
                            i = j + 2;
                            break;
                        }
                        else if ((ModStr.IndexOf("<E>", j) == j))
                        {
                            i = i + 2;
                            break;
                        }
                    }
                }
                i = (i + 1);
            } while (!(i >= ModStr.Length));

            if ((AmpPos > -1))
            {
                ModStr = ModStr.Insert(AmpPos, "&");
            }

            return ModStr;
        }

        /// <summary>
        /// Turns each S[...] and S&amp;[...] group into &lt;A&gt;...&lt;a&gt;, then gives every
        /// &lt;A&gt; a leading "sum,", so "S[x]" becomes "&lt;A&gt;sum,x&lt;a&gt;". The result goes
        /// through InsertATags2. With no "]" in the string the input comes back unchanged, and
        /// InsertATags2 is not called.
        /// </summary>
        public string InsertATags(string getString)
        {
            string ModStr;
            ModStr = (getString);
            
            //Find start of S[], S&[]
            int i = 0;
            if (ModStr.IndexOf("]") == -1)
            {
                return ModStr;
            }
            do
            {
                // IndexOf without a start index gives the first "S[" in the string. Each group
                // found is rewritten, so the next call finds the next group. For "S&[", i first
                // moves onto the "&"; both forms then move i onto the "[".
                if ((ModStr.IndexOf("S[") == i | ModStr.IndexOf("S&[") == i))
                {
                    bool WasDerivative = false;
                    if ((ModStr.IndexOf("S&[") == i))
                    {
                        i = (i + 1);
                        WasDerivative = true;
                    }

                    int Counter1;
                    Counter1 = 0;

                    i = (i + 1);
                    //Loop through to find end of S[], S&[]
                    for (int j = i + 2; j <= ModStr.Length - 1; j++)
                    {
                        // The closing "]" is the one where the nesting count reaches -1, or else
                        // the point past which no "]" remains. The search starts two places after
                        // "[", so the character right after "[" is not counted.
                        if ((ModStr[j].ToString() == "["))
                        {
                            Counter1 += 1;
                        }
                        else if ((ModStr[j].ToString() == "]"))
                        {
                            Counter1 -= 1;
                        }

                        if ((ModStr[j].ToString() == "]" & Counter1 == -1) | ModStr.Substring(j + 1, ModStr.Length - j - 1).IndexOf("]") == -1)
                        {
                            // Both rewrites make the opening one character longer: "S[" becomes
                            // "<A>", and "S&[" becomes "&<A>" because the "[" and "S" are removed
                            // and the tag goes after the "&". The "]" found at j therefore now
                            // sits at j + 1, where it is swapped for "<a>".
                            if ((WasDerivative))
                            {
                                ModStr = ModStr.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<A>");
                            }
                            else
                            {
                                ModStr = ModStr.Remove(i - 1, 2).Insert((i - 1), "<A>");
                            }
                            ModStr = ModStr.Remove(j + 1, 1).Insert((j + 1), "<a>");
                            i = (i + 5);
                            break;
                        }
                    }
                }
                i = (i + 1);
            } while (!(i >= ModStr.Length));

            ModStr = ModStr.Replace("<A>", "<A>sum,");
            // InsertATags2 adds "integral," to every <A>, including these, and then folds
            // "integral,sum" back to "sum".
            ModStr = InsertATags2(ModStr);

            return ModStr;
        }

        /// <summary>
        /// Does for I[...] and I&amp;[...] what InsertATags does for S[...], with the label
        /// "integral,", and also supplies a missing integration variable. Tracing "I[x^2]": the
        /// group becomes "&lt;A&gt;x^2,?&lt;a&gt;", and the label makes it
        /// "&lt;A&gt;integral,x^2,?&lt;a&gt;". The body contains "x", so the "?" becomes "x",
        /// giving "&lt;A&gt;integral,x^2,x&lt;a&gt;".
        /// </summary>
        public string InsertATags2(string getString)
        {
            string ModStr;
            ModStr = getString;

            //Find start of I[], I&[]
            int i = 0;
            string WhichIntVar = "";
            if (ModStr.IndexOf("]") == -1)
            {
                return ModStr;
            }
            do
            {
                if ((ModStr.IndexOf("I[") == i | ModStr.IndexOf("I&[") == i))
                {
                    bool WasDerivative = false;
                    if ((ModStr.IndexOf("I&[") == i))
                    {
                        i = (i + 1);
                        WasDerivative = true;
                    }

                    int Counter1;
                    Counter1 = 0;

                    i = (i + 1);
                    //Loop through to find end of I[], I&[]
                    for (int j = i + 2; j <= ModStr.Length - 1; j++)
                    {
                        if ((ModStr[j].ToString() == "["))
                        {
                            Counter1 += 1;
                        }
                        else if ((ModStr[j].ToString() == "]"))
                        {
                            Counter1 -= 1;
                        }

                        if ((ModStr[j].ToString() == "]" & Counter1 == -1) | ModStr.Substring(j + 1, ModStr.Length - j - 1).IndexOf("]") == -1)
                        {
                            //Find integration variable
                            WhichIntVar += ModStr.Substring(i + 1, j - (i + 1));
                            // WhichIntVar grows with += across groups, then is split at commas,
                            // and the second-to-last part is kept, or the only part when there is
                            // just one. For "I[x^2,t]" that part is "x^2".
                            string[] TempStr;
                            TempStr = WhichIntVar.Split(",".ToCharArray());
                            WhichIntVar = TempStr[Math.Max(0, TempStr.Length - 2)];

                            if ((WasDerivative))
                            {
                                ModStr = ModStr.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<A>");
                            }
                            else
                            {
                                ModStr = ModStr.Remove(i - 1, 2).Insert((i - 1), "<A>");
                            }
                            // A body with no comma gets ",?" before the closing tag as a slot for
                            // the variable, unless the body is just "?". A body with commas is
                            // closed with "<a>" alone.
                            if (TempStr.Length == 1 & WhichIntVar != "?")
                            {
                                ModStr = ModStr.Remove(j + 1, 1).Insert((j + 1), ",?<a>");
                            }
                            else
                            {
                                ModStr = ModStr.Remove(j + 1, 1).Insert((j + 1), "<a>");
                            }
                            i = (i + 5);
                            break;
                        }
                    }
                }
                i = (i + 1);
            } while (!(i >= ModStr.Length));

            ModStr = ModStr.Replace("<A>", "<A>integral,");
            // An integral whose body was only "?" ends as "<A>integral,?<a>" and is reduced to
            // "<A>integral,<a>".
            ModStr = ModStr.Replace("<A>integral,?<a>", "<A>integral,<a>");
            // The variable comes from the last body read. Tags named in AllTagStr are stripped in
            // both cases; then "x" is taken if present, otherwise the first letter other than "e",
            // "i", "I" or "T". Every "?<a>" in the string, not only those added above, then
            // receives that letter.
            if (!String.IsNullOrEmpty(WhichIntVar) & WhichIntVar != null)
            {
                for (int j = 0; j <= AllTagStr.Length - 1; j++)
                {
                    WhichIntVar = WhichIntVar.Replace("<" + AllTagStr[j].ToString() + ">", "");
                    WhichIntVar = WhichIntVar.Replace("<" + AllTagStr[j].ToString().ToLower() + ">", "");
                }

                string ToInsert;
                ToInsert = "";
                if ((WhichIntVar.IndexOf("x") > -1))
                {
                    ToInsert = "x";
                }
                else
                {
                    for (i = 0; i <= WhichIntVar.Length - 1; i++)
                    {
                        if ((char.IsLetter(WhichIntVar[i])) & WhichIntVar[i].ToString() != "e" & WhichIntVar[i].ToString() != "i" & WhichIntVar[i].ToString() != "I" & WhichIntVar[i].ToString() != "T")
                        {
                            ToInsert = WhichIntVar[i].ToString();
                            break;
                        }
                    }
                }
                if (!(String.IsNullOrEmpty(ToInsert)))
                {
                    ModStr = ModStr.Replace("?<a>", (ToInsert + "<a>"));
                }
            }

            // Groups from InsertATags already read "<A>sum,", so the label added above turned them
            // into "<A>integral,sum,". This restores "<A>sum,".
            ModStr = ModStr.Replace("integral,sum", "sum");
            return ModStr;
        }

        /// <summary>
        /// Turns each M[...] and M&amp;[...] group into &lt;M&gt;...&lt;m&gt; the same way
        /// InsertATags does, changing every "_" met inside the group to ":". "M[1,2_3,4]" becomes
        /// "&lt;M&gt;1,2:3,4&lt;m&gt;". The string then goes through InsertZTags, InsertLTags,
        /// InsertATags, InsertGTags, InsertVTags, InsertUTags and InsertWTags in that order. With
        /// no "]" present it returns at once, and none of those passes run.
        /// </summary>
        public string InsertMTags(string getString)
        {
            string ModStr;
            ModStr = getString;

            //Find start of M[, M&[
            int i = 0;
            if (ModStr.IndexOf("]") == -1)
            {
                return ModStr;
            }
            do
            {
                // As in InsertATags, only the first "M[" in the string is tested, and each rewrite
                // exposes the next one.
                if ((ModStr.IndexOf("M[") == i | ModStr.IndexOf("M&[") == i))
                {
                    bool WasDerivative = false;
                    if ((ModStr.IndexOf("M&[") == i))
                    {
                        i = (i + 1);
                        WasDerivative = true;
                    }

                    int Counter1;
                    Counter1 = 0;

                    i = (i + 1);
                    //Loop through to find end of M[, M&[
                    for (int j = i + 2; j <= ModStr.Length - 1; j++)
                    {
                        if ((ModStr[j].ToString() == "["))
                        {
                            Counter1 += 1;
                        }
                        else if ((ModStr[j].ToString() == "]"))
                        {
                            Counter1 -= 1;
                        }

                        if ((ModStr[j].ToString() == "]" & Counter1 == -1) | ModStr.Substring(j + 1, ModStr.Length - j - 1).IndexOf("]") == -1)
                        {
                            if ((WasDerivative))
                            {
                                ModStr = ModStr.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<M>");
                            }
                            else
                            {
                                ModStr = ModStr.Remove(i - 1, 2).Insert((i - 1), "<M>");
                            }
                            ModStr = ModStr.Remove(j + 1, 1).Insert((j + 1), "<m>");
                            i = (i + 5);
                            break;
                        }
                        // The "_" check comes after the end test, so a "_" is changed only while
                        // still inside the group. The swap keeps the length, so j stays valid.
                        if (ModStr[j].ToString() == "_")
                        {
                            ModStr = ModStr.Remove(j, 1);
                            ModStr = ModStr.Insert(j, (":"));
                        }
                    }
                }
                i = (i + 1);
            } while (!(i >= ModStr.Length));

            //Remove underscores when the string holds B[<M>
            if ((ModStr.Replace("&", "").IndexOf("B[<M>") > -1))
            {
                // When "B[" is followed directly by "<M>" (ignoring "&"), every remaining "_" is
                // dropped from the whole string, not just inside the group.
                ModStr = ModStr.Replace("_", "");
            }

            // InsertVTags, below, rewrites W[...] groups, and it runs before InsertWTags.
            ModStr = InsertZTags(ModStr);
            ModStr = InsertLTags(ModStr);
            ModStr = InsertATags(ModStr);
            ModStr = InsertGTags(ModStr);
            ModStr = InsertVTags(ModStr);
            ModStr = InsertUTags(ModStr);
            ModStr = InsertWTags(ModStr);

            return ModStr;
        }

        /// <summary>
        /// Turns a "[" after a letter, ")" or "}" into a subscript when only digits follow up to
        /// the "]", so "x[2]" becomes "x&lt;S&gt;2&lt;s&gt;". After "log", the contents may be a
        /// single letter, or may also hold ".", "/", "F", "f", "&lt;" and "&gt;"; "log[b]" becomes
        /// "log&lt;S&gt;b&lt;s&gt;". Anything else, such as "x[a]" or "x[2a]", is left as it is.
        /// The scan starts at index 1 because the character before "[" is read.
        /// </summary>
        public string InsertSubscript(string getString)
        {
            string retStr = (getString);

            int i = 1;
            do
            {
                for (int j = i; j <= retStr.Length - 1; j++)
                {
                    if ((retStr.IndexOf("[", j) == j))
                    {
                        if ((System.Char.IsLetter(retStr[j - 1]) | retStr[j - 1].ToString() == ")") | retStr[j - 1].ToString() == "}")
                        {
                            int k;
                            k = j + 1;
                            int HowManyChars;
                            HowManyChars = 0;
                            bool blnSubScript;
                            blnSubScript = false;
                            while (retStr.Length > k)
                            {
                                if ((System.Char.IsNumber(retStr[k])))
                                {
                                    k = k + 1;
                                    HowManyChars += 1;
                                }
                                else if ((System.Char.IsLetter(retStr[k])) & HowManyChars == 0)
                                {
                                    if ((k + 1 < retStr.Length && retStr[k + 1].ToString() == "]") & k > 3 && retStr.Substring(k - 4, 3).ToLower() == ("log"))
                                    {
                                        blnSubScript = true;
                                        HowManyChars = HowManyChars + 1;
                                    }
                                    break;
                                }
                                else if (retStr[k].ToString() == "]")
                                {
                                    blnSubScript = true;
                                    break;
                                }
                                else if ((retStr[k].ToString() == "." | retStr[k].ToString() == "/" | retStr[k].ToString() == "F" | retStr[k].ToString() == "f" | retStr[k].ToString() == "<" | retStr[k].ToString() == ">") & j > 2 && retStr.Substring(j - 3, 3).ToLower() == ("log"))
                                {
                                    k = k + 1;
                                    HowManyChars += 1;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            if ((blnSubScript))
                            {
                                // Replacing "[" with "<S>" adds two characters, so the "]" that
                                // was at j + 1 + HowManyChars is now at j + 3 + HowManyChars. For
                                // "x[2]", j = 1 and HowManyChars = 1, so index 5 becomes "<s>".
                                retStr = retStr.Remove(j, 1).Insert(j, "<S>");
                                retStr = retStr.Remove((j + 3 + HowManyChars), 1).Insert((j + 3 + HowManyChars), ("<s>"));
                                i = (i + 6 + HowManyChars);
                                break;
                            }
                        }
                    }
                }

                i = (i + 1);
            } while (!(i >= retStr.Length));
            return retStr;
        }

        /// <summary>
        /// Turns a ";" next to an &lt;F&gt;...&lt;f&gt; group into ",", and marks the reach of its
        /// two operands with &lt;J&gt; and &lt;j&gt;. It acts only when ";&lt;F&gt;" or
        /// "&lt;f&gt;;" occurs and "&lt;f&gt;;&lt;F&gt;" does not. If the final string lacks either
        /// marker or contains "&lt;J&gt;,", the original input is returned instead. Tracing
        /// "a+b;&lt;F&gt;c&lt;f&gt;": the left walk stops at "+", the right walk passes the whole
        /// &lt;F&gt;c&lt;f&gt; group, and the result is
        /// "a+&lt;J&gt;b,&lt;F&gt;c&lt;f&gt;&lt;j&gt;".
        /// </summary>
        public string InsertJTags(string getString)
        {
            string ModStr;
            ModStr = getString;

            //Loop through looking for ;
            int i = 0;
            if ((ModStr.IndexOf(";<F>") == -1 & ModStr.IndexOf("<f>;") == -1) | ModStr.IndexOf("<f>;<F>") > -1)
            {
                return ModStr;
            }
            do
            {
                if ((i > 0))
                {
                    // Only the first ";" in the string can match i; once it becomes ",", the next
                    // ";" is the first. Past index 2, the method returns at once, with the
                    // rewrites made so far, unless a ";<F>" occurs from i on or a "<f>;" starts
                    // after i - 3, and no "<f>;<F>" occurs from i - 3 on.
                    if ((ModStr.IndexOf(";") == i))
                    {
                        if ((i > 2))
                        {
                            if ((ModStr.IndexOf(";<F>", i) > -1 || ModStr.IndexOf("<f>;", i - 3) > i - 3) & ModStr.IndexOf("<f>;<F>", i - 3) < i - 3)
                            {
                                //Do nothing
                            }
                            else
                            {
                                return ModStr;
                            }
                        }

                        //Replace ; with ,
                        ModStr = ModStr.Remove(i, 1).Insert(i, (","));

                        //Loop through backwards to insert <J>
                        int j;
                        // Walking left, closers raise Counter1 (round or curly), Counter2 (square)
                        // and Counter3 (each "f"), and the matching openers lower them. At zero
                        // depth, the first opener or operator gets <J> right after it, and an "F"
                        // gets it two places on, past the ">" of "<F>". Reaching the start of the
                        // string puts <J> before its first character. Each insertion moves the ","
                        // three places right, hence i + 3.
                        j = (i - 1);
                        int Counter1;
                        int Counter2;
                        int Counter3;
                        Counter1 = 0;
                        Counter2 = 0;
                        Counter3 = 0;
                        do
                        {
                            if ((ModStr[j].ToString() == ")" | ModStr[j].ToString() == "}"))
                            {
                                Counter1 = (Counter1 + 1);
                            }
                            else if ((ModStr[j].ToString() == "(" | ModStr[j].ToString() == "{"))
                            {
                                if ((Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                {
                                    ModStr = ModStr.Insert((j + 1), ("<J>"));
                                    i = (i + 3);
                                    break;
                                }
                                else
                                {
                                    Counter1 = (Counter1 - 1);
                                }
                            }
                            else if ((ModStr[j].ToString() == "]"))
                            {
                                Counter2 = (Counter2 + 1);
                            }
                            else if ((ModStr[j].ToString() == "["))
                            {
                                if ((Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                {
                                    ModStr = ModStr.Insert((j + 1), ("<J>"));
                                    i = (i + 3);
                                    break;
                                }
                                else
                                {
                                    Counter2 = (Counter2 - 1);
                                }
                            }
                            else if ((ModStr[j].ToString() == "f"))
                            {
                                Counter3 = (Counter3 + 1);
                            }
                            else if ((ModStr[j].ToString() == "F"))
                            {
                                if ((Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                {
                                    ModStr = ModStr.Insert((j + 2), ("<J>"));
                                    i = (i + 3);
                                    break;
                                }
                                else
                                {
                                    Counter3 = (Counter3 - 1);
                                }
                            }
                            else if ((("+-*=$><".IndexOf(ModStr[j]) >= 0) & Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                            {
                                ModStr = ModStr.Insert((j + 1), ("<J>"));
                                i = (i + 3);
                                break;
                            }
                            if ((j == 0 & Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                            {
                                ModStr = ModStr.Insert(j, "<J>");
                                i = (i + 3);
                                break;
                            }
                            j = (j - 1);
                        } while (!(j < 0));

                        //Loop through forwards to insert <j>
                        j = (i + 1);
                        // Walking right from the ",", the counts run the other way: openers lower
                        // them, and closers raise them back. At zero depth, the first ")", "}",
                        // "]" or one of "+-*=$" gets <j> before it. An "f" gets it one place
                        // earlier, before the "<" of "<f>", and the end of the string gets it
                        // appended. i then lands on the new tag, so the outer scan resumes after
                        // it.
                        Counter1 = 0;
                        Counter2 = 0;
                        Counter3 = 0;
                        if ((j < ModStr.Length))
                        {
                            do
                            {
                                if ((ModStr[j].ToString() == ")" | ModStr[j].ToString() == "}"))
                                {
                                    if ((Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                    {
                                        ModStr = ModStr.Insert(j, ("<j>"));
                                        i = (j + 2);
                                        break;
                                    }
                                    else
                                    {
                                        Counter1 = (Counter1 + 1);
                                    }
                                }
                                else if ((ModStr[j].ToString() == "(" | ModStr[j].ToString() == "{"))
                                {
                                    Counter1 = (Counter1 - 1);
                                }
                                else if ((ModStr[j].ToString() == "]"))
                                {
                                    if ((Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                    {
                                        ModStr = ModStr.Insert(j, ("<j>"));
                                        i = (j + 2);
                                        break;
                                    }
                                    else
                                    {
                                        Counter2 = (Counter2 + 1);
                                    }
                                }
                                else if ((ModStr[j].ToString() == "["))
                                {
                                    Counter2 = (Counter2 - 1);
                                }
                                else if ((ModStr[j].ToString() == "f"))
                                {
                                    if ((Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                    {
                                        ModStr = ModStr.Insert((j - 1), ("<j>"));
                                        i = (j + 2);
                                        break;
                                    }
                                    else
                                    {
                                        Counter3 = (Counter3 + 1);
                                    }
                                }
                                else if ((ModStr[j].ToString() == "F"))
                                {
                                    Counter3 = (Counter3 - 1);
                                }
                                else if ((("+-*=$".IndexOf(ModStr[j]) >= 0) & Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                {
                                    ModStr = ModStr.Insert(j, ("<j>"));
                                    i = (j + 2);
                                    break;
                                }
                                if ((j == ModStr.Length - 1 & Counter1 == 0 & Counter2 == 0 & Counter3 == 0))
                                {
                                    ModStr = ModStr.Insert(ModStr.Length, ("<j>"));
                                    i = (j + 2);
                                    break;
                                }
                                j = (j + 1);
                            } while (!(j >= ModStr.Length));
                        }
                    }
                }

                i = (i + 1);
            } while (!(i >= ModStr.Length));

            // Both markers must exist, and "<J>" must not be followed by the ","; otherwise every
            // change is dropped and the input is returned.
            if ((ModStr.IndexOf("<J>") == -1 | ModStr.IndexOf("<j>") == -1 | ModStr.IndexOf("<J>,") > -1))
            {
                ModStr = getString;
            }

            return ModStr;
        }

        /// <summary>
        /// Turns each W[...] and W&amp;[...] group into &lt;V&gt;...&lt;v&gt; and changes each "?"
        /// inside to "!" along the way. Every "!" in the string then becomes "&lt;P&gt;Q&lt;p&gt;"
        /// before the result goes to InsertVTags2, so "W[?]" reaches it as
        /// "&lt;V&gt;&lt;P&gt;Q&lt;p&gt;&lt;v&gt;". With no "]" the input is returned untouched,
        /// and InsertVTags2 is not called.
        /// </summary>
        public string InsertVTags(string getString)
        {
            string ModStr;
            ModStr = (getString);

            //Find start of W[], W&[]
            int i = 0;
            if (ModStr.IndexOf("]") == -1)
            {
                return ModStr;
            }
            do
            {
                // As in the other group passes, only the first "W[" in the string is tested, and
                // each rewrite exposes the next one.
                if ((ModStr.IndexOf("W[") == i | ModStr.IndexOf("W&[") == i))
                {
                    bool WasDerivative = false;
                    if ((ModStr.IndexOf("W&[") == i))
                    {
                        i = (i + 1);
                        WasDerivative = true;
                    }

                    i = (i + 1);
                    //Loop through to find end of W[], W&[]
                    for (int j = i + 1; j <= ModStr.Length - 1; j++)
                    {
                        // Unlike the other group passes, the search starts right after "[" and
                        // takes the first "]" with no nesting count. The rewrite of the opening
                        // adds one character, so that "]" is at j + 1 when it is swapped for
                        // "<v>".
                        if ((ModStr[j].ToString() == "]"))
                        {
                            if ((WasDerivative))
                            {
                                ModStr = ModStr.Remove(i, 1).Remove(i - 2, 1).Insert((i - 1), "<V>");
                            }
                            else
                            {
                                ModStr = ModStr.Remove(i - 1, 2).Insert((i - 1), "<V>");
                            }
                            ModStr = ModStr.Remove(j + 1, 1).Insert((j + 1), "<v>");
                            i = (i + 5);
                            break;
                        }
                        else
                        {
                            // The "?" to "!" swap keeps the length, so j and later positions are
                            // unaffected.
                            if (ModStr[j].ToString() == "?")
                            {
                                ModStr = ModStr.Remove(j, 1).Insert(j, "!");
                            }
                        }
                    }
                }
                i = (i + 1);
            } while (!(i >= ModStr.Length));

            ModStr = InsertVTags2(ModStr.Replace("!", "<P>Q<p>"));

            return ModStr;
        }

    }
}
