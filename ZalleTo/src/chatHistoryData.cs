/*
 * Plain data shapes for chat history, topic lookup, editor commands and solve requests; their
 * member names become the JSON keys when serialised. The same kind of input appears in two
 * spellings: mathML/asciiText in most types and lowercase inputtext/asciitext in apiGetTopicsData.
 * Each type's casing therefore sets the keys it produces.
 */
namespace ZalleTo
{
    public class getTopicsData
    {
        public string subject { get; set; }
        public string mathML { get; set; }
        public string asciiText { get; set; }
    }

    public class apiGetTopicsData
    {
        public string subject { get; set; }
        public string inputtext { get; set; }
        public string asciitext { get; set; }
        public string exampleid { get; set; }
        public string exampletext { get; set; }
        public string culture { get; set; }
    }
    public class chatHistoryData
    {
        public string mathML { get; set; }
        public string asciiText { get; set; }
        public string topicText { get; set; }
        public string topicId { get; set; }
    }

    public class editorData
    {
        public string asciiText { get; set; }
        public string mathML { get; set; }
        public string command { get; set; }
    }

    /// <summary>
    /// Uses public fields rather than properties; Newtonsoft serialises public fields as well, so
    /// both appear as JSON keys.
    /// </summary>
    public class dymData
    {
        public string asciimath;
        public string html;
    }

    public class solveData
    {
        public string subject { get; set; }
        public string mathML { get; set; }
        public string asciiText { get; set; }
        public string topicId { get; set; }
        public string topicText { get; set; }
        /// <summary>
        /// noSave is the only non-string member of solveData.
        /// </summary>
        public bool noSave { get; set; }
        public string version { get; set; }
    }


}
