/*
 * Defines the shapes that the API's JSON replies are deserialized into, as SyvilinProblem.Get and
 * Save do with problemResponseData. Each class derives from BaseResponse, directly or through
 * UserResponse, so callers can check status before reading the type-specific members. Most
 * constructors create empty collections, arrays or nested DTOs up front. With Newtonsoft.Json, a
 * member the JSON leaves out keeps that constructed value, while a member sent as null is set to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalleTo
{
    // base class
    public class BaseResponse
    {
        /// <summary>
        /// Callers branch on this first: SyvilinProblem.Get uses the payload only on Success, logs
        /// on Failure, and returns its default object for any other value.
        /// </summary>
        public ResponseStatuses status { get; set; }
        public string message { get; set; }
        public int messageId { get; set; }
        /// <summary>
        /// Filled on error replies; SyvilinProblem passes it to Globals.LogException when status is
        /// not Success.
        /// </summary>
        public Exception exception { get; set; }
    }

    public class AnonymousUserResponse : BaseResponse
    {
        public string AnonUserId { get; set; }
    }

    public class topicsResponseData : BaseResponse
    {
        public string[] topics { get; set; }
        public topicsResponseData()
        {
            // An empty array rather than null, so a reply without topics still gives a zero-length
            // array to enumerate.
            topics = new string[] { };
        }

    }

    public class topicsTieredResponseData : BaseResponse
    {
        public string[][] topics { get; set; }
        public topicsTieredResponseData()
        {
            // Only the outer array of two slots is created; both inner arrays stay null until the
            // JSON supplies them.
            topics = new string[2][];
        }
    }

    /// <summary>
    /// UserResponse - generic response class for endpoints returning an
    /// authenticated user.
    /// </summary>
    public class UserResponse : BaseResponse
    {
        public SyvilinUserDTO user { get; set; }
        /// <summary>
        /// Present only on some replies; otherwise it stays null, since the constructor does not
        /// set it.
        /// </summary>
        public string token { get; set; }  // with some responses it's sent
        public UserResponse()
        {
            user = new SyvilinUserDTO();
        }
    }

    /// <summary>
    /// userStateResponsedData - for getting/saving the UserState DTO which
    /// is stored on the phone and/or saved via API
    /// </summary>
    public class UserStateResponse : BaseResponse
    {
        public UserStateDTO userState { get; set; }

        public UserStateResponse()
        {
            userState = new UserStateDTO();
        }
    }

    public class refreshSubscriptionResponseData : BaseResponse
    {
        public SubscriptionSources SubscriptionSource { get; set; }
        public SubscriptionTypes SubscriptionType { get; set; }
        public string SubscriptionId { get; set; }
        /// <summary>
        /// Left at DateTime.MinValue when the reply omits it.
        /// </summary>
        public DateTime SubscriptionEndDate { get; set; }
    }

    public class solutionResponseData : BaseResponse
    {
        public SolutionDTO solution { get; set; }

        public solutionResponseData()
        {
            solution = new SolutionDTO();
        }
    }

    public class solutionsResponseData : BaseResponse
    {
        public Collection<SolutionDTO> solutions { get; set; }

        public solutionsResponseData()
        {
            solutions = new Collection<SolutionDTO>();
        }
    }

    /// <summary>
    /// Inherits user and token from UserResponse and adds a solutions list of chat history
    /// entries.
    /// </summary>
    public class historyResponseData : UserResponse
    {
        /// <summary>
        /// Together with the inherited user and token, one reply carries both the account and its
        /// chat history entries.
        /// </summary>
        public Collection<chatHistoryDTO> solutions { get; set; }

        public historyResponseData()
        {
            solutions = new Collection<chatHistoryDTO>();
        }
    }


    public class problemResponseData : BaseResponse
    {
        public SyvilinProblem problem { get; set; }

        public problemResponseData()
        {
            problem = new SyvilinProblem();
        }
    }

    public class problemsResponseData : BaseResponse
    {
        public Collection<SyvilinProblem> problems { get; set; }

        public problemsResponseData()
        {
            problems = new Collection<SyvilinProblem>();
        }
    }

    public class glossaryResponseData : BaseResponse
    {
        public string definition { get; set; }
    }

    public class generateExampleResponseData : BaseResponse
    {
        public string inputtext { get; set; }
        public string mathml { get; set; }
        public string topicid { get; set; }
        public string topictext { get; set; }
        public string category { get; set; }
    }

    /// <summary>
    /// getAllExamplesResponseData - example nodes for the front-end Examples page.
    /// </summary>
    public class getAllExamplesResponseData : BaseResponse
    {
        public List<ExampleNode> nodes { get; set; }

        public getAllExamplesResponseData()
        {
            Clear();
        }
        /// <summary>
        /// Assigns a new list instead of emptying the old one, so a list a caller already holds
        /// keeps its nodes.
        /// </summary>
        public void Clear()
        {
            nodes = new List<ExampleNode>();
        }
    }

    /// <summary>
    /// expandExampleNodeResponseData (pass back a list of string arrays)
    /// </summary>
    public class expandExampleNodeResponseData : BaseResponse
    {
        /// <summary>
        /// Each entry is a string array whose length this class does not fix.
        /// </summary>
        public List<String[]> nodes { get; set; }

        public expandExampleNodeResponseData()
        {
            nodes = new List<string[]>();
        }
    }

    /// <summary>
    /// solutionOCRResponseData
    /// </summary>
    public class solutionOCRResponseData : BaseResponse
    {
        public SyvilinSolutionOCRDTO solutionocr { get; set; }

        public solutionOCRResponseData()
        {
            solutionocr = new SyvilinSolutionOCRDTO();
        }
    }

    public class countResponseData : BaseResponse
    {
        public int count { get; set; }
    }

    /// <summary>
    /// receiptResponseData - for passing along the end date returned
    /// by receipt validation.
    /// </summary>
    public class receiptResponseData : BaseResponse
    {
        /// <summary>
        /// Kept as the raw string from the reply; nothing here parses it into a date.
        /// </summary>
        public string enddate { get; set; }
    }
}
