namespace ZalleTo
{
    /// <summary>
    /// Questionnaire JSON object object model
    /// </summary>
    public class SurveyDetailDTO
    {
        /// <summary>
        /// Both ids default to 0 when absent.
        /// </summary>
        public int surveyId { get; set; }
        public int responseId { get; set; }
        public string surveyText { get; set; }

        public SurveyDetailDTO() { }
    }
}
