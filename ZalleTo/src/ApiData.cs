/*
 * Plain data-holder classes for request and response payloads. Each exposes only public
 * auto-properties with no validation, so until assigned every string is null, every number 0,
 * every bool false and every DateTime DateTime.MinValue. Ids, flags and counts are mostly strings,
 * but some classes type them as int, long, short or decimal, so one concept can differ by class:
 * userid is a string in apiSolveData and an int in solutionFeedbackData. ExampleNode alone has
 * behaviour, a constructor and a Clear method that shape a tree through its children list.
 */
using System;

namespace ZalleTo
{
	/// <summary>
	/// Every member, including subEndDate and validated, is a string, so the end date and the
	/// validation flag are held as text and nothing here parses them.
	/// </summary>
	public class SubscribeAppData
	{
		public string subId { get; set; }
		public string userId { get; set; }
		public string subSource { get; set; }
		public string subEndDate { get; set; }
		public string subType { get; set; }
		public string validated { get; set; }
	}

	/// <summary>
	/// Inherits the six SubscribeAppData properties and adds anonUserId, so an instance carries
	/// seven string values.
	/// </summary>
	public class SubscribeAppAnonymousData : SubscribeAppData
	{
		public string anonUserId { get; set; }
	}

	/// <summary>
	/// All fields are strings, including save, isexample and version, so flags and version numbers
	/// travel as text whose format is set wherever instances are filled or read.
	/// </summary>
	public class apiSolveData
	{
		public string userid { get; set; }
		public string subject { get; set; }
		public string topictext { get; set; }
		public string topicid { get; set; }
		public string asciitext { get; set; }
		public string mathml { get; set; }
		public string device { get; set; }
		public string culture { get; set; }
		public string language { get; set; }
		public string save { get; set; }
		public string version { get; set; }
		public string anonuserid { get; set; }
		public string isexample { get; set; }
		public string answer { get; set; }
		public string affiliateid { get; set; }
	}

	public class solveResultData
	{
		public long solutionid { get; set; }
		public string solutionhtml { get; set; }
		public string graphinput { get; set; }
		public string answer { get; set; }
		/// <summary>
		/// Stays null unless assigned, so a reader has to handle a missing array as well as an
		/// empty one.
		/// </summary>
		public string[] solutionSteps { get; set; }
		public bool error { get; set; }
	}

	/// <summary>
	/// Unlike SubscribeAppData, userId is an int and the end date a DateTime; an unset
	/// subscriptionEndDate reads as DateTime.MinValue rather than null.
	/// </summary>
	public class RefreshSubscriptionData
	{
		public int userId { get; set; }
		public string subscriptionId { get; set; }
		public SubscriptionSources subscriptionSource { get; set; }
		public SubscriptionTypes subscriptionType { get; set; }
		public DateTime subscriptionEndDate { get; set; }
	}
    
	public class uploadOCRImageData
	{
		public string filename { get; set; }
		public long solutionid { get; set; }
		public string capturetext { get; set; }
		public string cameradetails { get; set; }
	}

	public class saveProblemData
	{
        public string subject { get; set; }
		public int topicid { get; set; }
		public string topictext { get; set; }
		public string inputtext { get; set; }
        public string presentationmathml { get; set; }
	}

	public class getGlossaryDefinitionData
	{
		public string id { get; set; }
	}

	public class solutionFeedbackData
	{
        public long solutionid { get; set; }
        public int userid { get; set; }
        /// <summary>
        /// A short, so a rating outside -32768 to 32767 cannot be stored without overflow or
        /// truncation on conversion.
        /// </summary>
        public short rating { get; set; }
        public string comment { get; set; }
	}

	public class expandExampleNodeData
	{
		public string value { get; set; }
		public string text { get; set; }
		public string category { get; set; }
	}

	public class getAllExamplesData
	{
		public string culture { get; set; }
		public string subject { get; set; }
	}

	public class generateExampleRequestData
	{
		public string topicid { get; set; }
		public string subject { get; set; }
		public string category { get; set; }
		public string culture { get; set; }
	}

    /// <summary>
    /// Declared without an access modifier, so as a top-level class it is internal and visible only
    /// within this assembly.
    /// </summary>
    class refreshProblemsData
    {
        public int folderid { get; set; }
        public int pageindex { get; set; }
        /// <summary>
        /// pagesize is a short while pageindex is an int, so the two paging values have different
        /// ranges.
        /// </summary>
        public short pagesize { get; set; }
    }
    
    public class refreshProblemsResultData
    {
		public string headerhtml { get; set; }
        /// <summary>
        /// Each entry is a string array holding one row of values; count is a separate property,
        /// not computed from items, so both must be set together to agree.
        /// </summary>
        public System.Collections.Generic.List<string[]> items { get; set; }
        public int count { get; set; }
    }

    public class loadProblemData
    {
        public int problemid { get; set; }
    }

    public class updateMathSettingsData
    {
        public short stepdetail { get; set; }
        public short exampledifficulty { get; set; }
        public short roundvar { get; set; }
    }

    public class updateEmailSettingsData
    {
        public string userid { get; set; }
        public string email { get; set; }
        public string password { get; set; }
    }

    public class updatePasswordSettingsData
    {
        public string userid { get; set; }
        public string anonuserid { get; set; }
        public string password { get; set; }
        public string newpassword { get; set; }
        public string newpasswordcheck { get; set; }
        public string version { get; set; }
    }

    public class updateGeneralSettingsData
    {
        public string firstname { get; set; }
        public string lastname { get; set; }
    }

    /// <summary>
    /// Internal like refreshProblemsData, since it also has no access modifier.
    /// </summary>
    class deleteAccountData
    {
        public string password { get; set; }
    }

    public class refreshSolutionsData
    {
        public int pageindex { get; set; }
        public short pagesize { get; set; }
    }
    
    public class refreshSolutionsResultData
    {
        /// <summary>
        /// As in refreshProblemsResultData, count is stored independently of items and is not their
        /// length.
        /// </summary>
        public System.Collections.Generic.List<string[]> items { get; set; }
        public int count { get; set; }
    }

    public class loadSolutionData
    {
        public int solutionid { get; set; }
    }

    public class clickMoreStepsData
    {
		public string userId { get; set; }
        public string solutionId { get; set; }
    }

    public class openGraphData
    {
        public string mathMl { get; set; }
        public string graphInput { get; set; }
    }

	/// <summary>
	/// orderamount is a decimal, which holds currency amounts exactly, while both dates default to
	/// DateTime.MinValue when unset.
	/// </summary>
	public class updatePurchaseData
	{
		public SubscriptionSources subscriptionsource { get; set; }
        public SubscriptionTypes subscriptiontype { get; set; }
		public string subscriptionid { get; set; }
        public DateTime subscriptionenddate { get; set; }
        public DateTime orderdate { get; set; }
        public decimal orderamount { get; set; }
        public string orderdetail { get; set; }
        public string ordernumber { get; set; }
	}
    
    public class chatData
    {
        public string content { get; set; }
        public bool user { get; set; }
        public string mathML { get; set; }
        public bool isMathML { get; set; }
        public string asciiText { get; set; }
        public string topicText { get; set; }
        public string topicId { get; set; }
        public string graphInput { get; set; }
        public bool scrollTo { get; set; }
        public bool isHistory { get; set; }
        public int numTopics { get; set; }
        public bool hasSubscription { get; set; }
        /// <summary>
        /// A double rather than a DateTime, so the time unit and origin are fixed by whatever code
        /// assigns it.
        /// </summary>
        public double timeStamp { get; set; }
		public long solutionId { get; set; }
		public bool error { get; set; }
		public bool autoSolveWithMore { get; set; }
    }
    
    public class CancelGoogleRequestData
    {
        public string subscriptionType { get; set; }
        public string purchaseToken { get; set; }
    }

	/// <summary>
	/// A node in a tree of examples; children holds the nested nodes.
	/// </summary>
	public class ExampleNode
	{
		public string value { get; set; }
		public string text { get; set; }
		public string translated { get; set; }
		public string english { get; set; }
		public string category { get; set; }
		public System.Collections.Generic.List<ExampleNode> children { get; set; }
		/// <summary>
		/// Sets value, text, english and category only; translated and children stay null, so
		/// children must be assigned or Clear called before nodes are added, or Add throws
		/// NullReferenceException.
		/// </summary>
		public ExampleNode(string _value, string _text, string _english, string _category)
		{
			value = _value;
			text = _text;
			english = _english;
			category = _category;
		}
		/// <summary>
		/// Empties value, text and category and swaps in a new empty children list but leaves
		/// english and translated untouched; a node built with ("a","b","c","d") still has english
		/// "c" after Clear. Code holding the old children list still sees its former items.
		/// </summary>
		public void Clear()
		{
			value = string.Empty;
			text = string.Empty;
			category = string.Empty;
			children = new System.Collections.Generic.List<ExampleNode>();
		}
	}
}
