using System;
using System.Globalization;

namespace Syvilin
{
    /// <summary>
    /// Members the other clsFprint files call and none of them holds.
    /// </summary>
    public partial class clsFprint
    {
        /// <summary>
        /// True when the text reads as a number, as VB's IsNumeric: "12", "-3.5", " 7 ".
        /// </summary>
        public bool FIsNumeric(string getString)
        {
            double value;
            return double.TryParse(getString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// Adds one line to Explanation, itself an FPRINT string: the first line as given, each
        /// later one on a new line of its own ("&lt;N&gt;...&lt;n&gt;").
        /// </summary>
        public void AddExplanation(string getString)
        {
            if (Explanation.Length == 0)
                Explanation = getString;
            else
                Explanation = Explanation + "<N>" + getString + "<n>";
        }

        /// <summary>
        /// The "&lt;O&gt;...&lt;o&gt;" tag: its content is laid out as written.
        /// </summary>
        void fOfX(string getString, bool printIt)
        {
            fControl(getString, printIt, false);
        }

        // The tag builders InsertMTags chains. Each turns a keyboard form "L[...]" (or "L&[...]",
        // the "&" kept in front) into its tag, as InsertMTags does for "M[...]".

        public string InsertZTags(string getString)
        {
            return InsertBracketTags(getString, 'Z', 'Z', "");
        }

        public string InsertLTags(string getString)
        {
            return InsertBracketTags(getString, 'L', 'L', "");
        }

        public string InsertGTags(string getString)
        {
            return InsertBracketTags(getString, 'G', 'G', "");
        }

        /// <summary>
        /// The piecewise form "P[...]" becomes the brace system "&lt;W&gt;...&lt;w&gt;".
        /// </summary>
        public string InsertWTags(string getString)
        {
            return InsertBracketTags(getString, 'P', 'W', "");
        }

        /// <summary>
        /// The scientific-notation form "E[m,e]" becomes "&lt;V&gt;sci,m,e&lt;v&gt;", the second
        /// word problem fWordProblem draws.
        /// </summary>
        public string InsertVTags2(string getString)
        {
            return InsertBracketTags(getString, 'E', 'V', "sci,");
        }

        /// <summary>
        /// The union operator "U" becomes the symbol "&lt;Z&gt;U&lt;z&gt;", outside chemistry
        /// where U is uranium. The U of a "&lt;U&gt;" tag, or one already in a symbol tag, stays.
        /// </summary>
        public string InsertUTags(string getString)
        {
            if (isChemistry) return getString;
            string ModStr = getString;
            for (int i = 0; i <= ModStr.Length - 1; i++)
            {
                if (ModStr[i] == 'U' && !(i > 0 && i < ModStr.Length - 1 && (ModStr[i - 1] == '<' || ModStr[i - 1] == '>') && (ModStr[i + 1] == '>' || ModStr[i + 1] == '<')))
                {
                    ModStr = ModStr.Remove(i, 1).Insert(i, "<Z>U<z>");
                    i = i + 6;
                }
            }
            return ModStr;
        }

        private string InsertBracketTags(string getString, char inputLetter, char tagLetter, string prefix)
        {
            string ModStr = getString;
            for (int i = 0; i <= ModStr.Length - 2; i++)
            {
                if (ModStr[i] != inputLetter) continue;
                // "&" (a derivative mark) stays in front of the tag.
                int open = (ModStr[i + 1] == '&' && i + 2 < ModStr.Length) ? i + 2 : i + 1;
                if (ModStr[open] != '[') continue;
                int depth = 0;
                for (int j = open + 1; j <= ModStr.Length - 1; j++)
                {
                    if (ModStr[j] == '[')
                        depth++;
                    else if (ModStr[j] == ']' && depth > 0)
                        depth--;
                    else if (ModStr[j] == ']')
                    {
                        string body = ModStr.Substring(open + 1, j - open - 1);
                        string mark = (open == i + 2) ? "&" : "";
                        string tagged = mark + "<" + tagLetter + ">" + prefix + body + "<" + char.ToLower(tagLetter) + ">";
                        ModStr = ModStr.Substring(0, i) + tagged + ModStr.Substring(j + 1);
                        break;
                    }
                }
            }
            return ModStr;
        }
    }
}
