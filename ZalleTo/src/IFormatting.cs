/*
 * Contract for LaTeX output and glossary lookups, each taking the IS_SYVILIN and LATEX_MODE
 * switches.
 */
namespace ZalleTo {
using System.Net.Http;
using Newtonsoft.Json;

public interface IFormatting {
/// <summary>
/// The output goes into AddToStr through ref, not through a return value.
/// </summary>
void LatexOutput(string getStr, ref string AddToStr, bool isInput, bool IS_SYVILIN);
string FindGlossaryTerms(string getSentence, bool IS_SYVILIN, bool LATEX_MODE);
string GlossaryDefinition(int GlossaryIndex, bool IS_SYVILIN, bool LATEX_MODE, bool isInput = true);
}
}
