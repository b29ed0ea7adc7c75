/*
 * Static forwarders that pass each call unchanged to the IFormatting implementation the platform
 * registers with Xamarin.Forms DependencyService. The implementation is resolved again on every
 * call.
 */
using System;
using Xamarin.Forms;

namespace ZalleTo
{
    //
    // Forwards to the platform's IFormatting implementation
    //
    public static class Formatting
    {
        /// <summary>
        /// AddToStr is passed by ref so the platform implementation can replace the caller's string
        /// in place.
        /// </summary>
        public static void LatexOutput(string getStr, ref string AddToStr, bool isInput, bool IS_SYVILIN)
        {
            DependencyService.Get<IFormatting>().LatexOutput(getStr, ref AddToStr, isInput, IS_SYVILIN);
        }
        public static String FindGlossaryTerms(String getSentence, bool IS_SYVILIN, bool LATEX_MODE)
        {
            return DependencyService.Get<IFormatting>().FindGlossaryTerms(getSentence, IS_SYVILIN, LATEX_MODE);
        }

        public static String GlossaryDefinition(int GlossaryIndex, bool IS_SYVILIN, bool LATEX_MODE, bool isInput = true)
        {
            return DependencyService.Get<IFormatting>().GlossaryDefinition(GlossaryIndex, IS_SYVILIN, LATEX_MODE, isInput);
        }
    }
}
