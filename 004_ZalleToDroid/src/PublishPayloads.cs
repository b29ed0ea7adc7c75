namespace ZalleTo.Droid
{
    // The payloads ProblemActivity publishes to the chat page (speechToText/result, ocr/mathpix,
    // surveyText/surveySubmit, surveyText/surveyCancel, apps/setCulture). They are serialized to
    // JSON by ChatClient.Publish, so the property names are what the page reads.

    public class j<TText, TVersion>
    {
        public TText text { get; }
        public TVersion version { get; }
        public j(TText text, TVersion version) { this.text = text; this.version = version; }
    }

    public class m<TText, TConfidence>
    {
        public TText text { get; }
        public TConfidence confidence { get; }
        public m(TText text, TConfidence confidence) { this.text = text; this.confidence = confidence; }
    }

    public class n<TResponseId, TSurveyId, TDetails>
    {
        public TResponseId responseId { get; }
        public TSurveyId surveyId { get; }
        public TDetails details { get; }
        public n(TResponseId responseId, TSurveyId surveyId, TDetails details) { this.responseId = responseId; this.surveyId = surveyId; this.details = details; }
    }

    public class p<TResponseId, TSurveyId>
    {
        public TResponseId responseId { get; }
        public TSurveyId surveyId { get; }
        public p(TResponseId responseId, TSurveyId surveyId) { this.responseId = responseId; this.surveyId = surveyId; }
    }

    public class q<TCulture, TDevice>
    {
        public TCulture culture { get; }
        public TDevice device { get; }
        public q(TCulture culture, TDevice device) { this.culture = culture; this.device = device; }
    }
}
