/*
 * Response shapes for API JSON, each adding its payload fields to BaseResponse, or to UserResponse
 * in the case of the history list. Some constructors create a nested object or an empty
 * collection. When a deserializer builds the object through the parameterless constructor, a field
 * absent from the JSON therefore stays empty rather than null, and callers can iterate without a
 * null check. An explicit null in the JSON still overwrites it. The other types carry single
 * scalar values.
 */
namespace ZalleTo
{
    /// <summary>
    /// Wrapper for deserializing Solution JSON strings from the API.
    /// </summary>
    public class SolutionResponse : BaseResponse
    {
        public SolutionDTO solution { get; set; }
        
        public SolutionResponse() : base()
        {
            this.solution = new SolutionDTO();
        }
    }
    
    public class SolutionsResponse : BaseResponse
    {
        public System.Collections.ObjectModel.Collection<SolutionDTO> solutions { get; set; }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public SolutionsResponse() : base()
        {
            // Starting empty means a response without a solutions field still enumerates as zero
            // items.
            this.solutions = new System.Collections.ObjectModel.Collection<SolutionDTO>();
        }
    }
    
    public class HistoryResponse : UserResponse
    {
        /// <summary>
        /// Holds chatHistoryDTO items, not SolutionDTO, even though the property shares the name
        /// solutions with SolutionsResponse.
        /// </summary>
        public System.Collections.ObjectModel.Collection<chatHistoryDTO> solutions { get; set; }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public HistoryResponse() : base()
        {
            this.solutions = new System.Collections.ObjectModel.Collection<chatHistoryDTO>();
        }
    }
    
	/// <summary>
	/// Wrapper for deserializing Glossary stringed JSON from the API.
	/// </summary>
    public class GlossaryResponse : BaseResponse
    {
        public string definition { get; set; }

        public GlossaryResponse() : base()
        {

        }
    }

    public class GenerateExampleResponse : BaseResponse
    {
        public string inputtext { get; set; }
        public string mathml { get; set; }
        public string topicid { get; set; }
        public string topictext { get; set; }
        public string category { get; set; }

        public GenerateExampleResponse() : base()
        {

        }
    }
    
    /// <summary>
    /// Wrapper for deserializing the Example Tree from the API.
    /// </summary>
    public class GetAllExamplesResponse : BaseResponse
    {
        public System.Collections.Generic.List<ExampleNode> nodes { get; set; }
        
        public GetAllExamplesResponse() : base()
        {
            // Uses Clear, so construction and later resets go through one path.
            this.Clear();
        }

        /// <summary>
        /// Replaces the list with a new empty one instead of emptying it. Any reference taken to
        /// the old list keeps its former nodes.
        /// </summary>
        public void Clear()
        {
            this.nodes = new System.Collections.Generic.List<ExampleNode>();
        }
    }

    public class ExpandExampleNodeResponse : BaseResponse
    {
        /// <summary>
        /// Each node arrives as a bare string array with no field names, so callers index into it
        /// by position.
        /// </summary>
        public System.Collections.Generic.List<string[]> nodes { get; set; }

        public ExpandExampleNodeResponse()
            : base()
        {
            this.nodes = new System.Collections.Generic.List<string[]>();
        }
    }
    
    public class SolutionOCRResponse : BaseResponse
    {
        public SyvilinSolutionOCRDTO solutionocr { get; set; }
        
        public SolutionOCRResponse() : base()
        {
            // The nested DTO is created up front, so solutionocr is not null when the field is
            // absent from the JSON.
            this.solutionocr = new SyvilinSolutionOCRDTO();
        }
    }
    
    /// <summary>
	/// Wrapper for deserializing Count stringed JSON from the API.
	/// </summary>
    public class CountResponse : BaseResponse
    {
        public int count { get; set; }
        

        public CountResponse()
            : base()
        {

        }
    }
    
    public class ReceiptResponse : BaseResponse
    {
        /// <summary>
        /// The end date stays the raw string from the response; no date parsing happens here.
        /// </summary>
        public string enddate { get; set; }

        public ReceiptResponse()
            : base()
        {

        }
    }
    
    public class AppReviewClickResponse : BaseResponse
    {
        public bool Clicked { get; set; }
        
        public AppReviewClickResponse() : base()
        {
            
        }
    }
    
    public class StringResponse : BaseResponse
    {
        public string value { get; set; }
        
        public StringResponse() : base()
        {

        }
    }
    
    public class getCreditsForUserResponse : BaseResponse
    {
        public int Credits { get; set; }
        
        public getCreditsForUserResponse() : base()
        {
            
        }
    }
}
