/*
 * Request data for viewing solution steps: the problem as ASCII math and MathML, its topic,
 * display options such as line numbers, a free-trial token and a sorted string map for event data.
 */
namespace ZalleTo
{
    public sealed class ViewStepsData
    {
        public bool adSteps { get; set; }
        public string solutionId { get; set; }
        public string asciiMath { get; set; }
        public string mathML { get; set; }
        public string topicId { get; set; }
        public string topicText { get; set; }
        public bool presetProblem { get; set; }
        public string freeTrialToken { get; set; }
        public bool showLineNumbers { get; set; }

        //for eventing
        public System.Collections.Generic.SortedDictionary<string, string> customData { get; set; }

        public ViewStepsData() { }
    }
}
