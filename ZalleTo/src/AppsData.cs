/*
 * Plain property bags with only auto-properties and no logic, one per kind of viewport request,
 * plus the camera options. With default serializer settings each property name, with its exact
 * casing, becomes a JSON key. Renaming or recasing a property therefore changes the body the page
 * receives.
 */
using System.Collections.Generic;

namespace ZalleTo
{
    // The JSON bodies posted to the viewport pages (see Globals' viewport URLs).

    public class AppsChatData
    {
        public string version { get; set; }
        public string culture { get; set; }
        public string platform { get; set; }
        public string anonUserId { get; set; }
        public string subject { get; set; }
        /// <summary>
        /// A nested object, serialized as a sub-object of the chat body.
        /// </summary>
        public UserStateDTO userState { get; set; }
    }

    public class AppsStepsData
    {
        public string culture { get; set; }
        public string platform { get; set; }
        public string subject { get; set; }
        public string asciitext { get; set; }
        public string mathml { get; set; }
        public string topicid { get; set; }
        public string topictext { get; set; }
        public string solutionid { get; set; }
        public string anonuserid { get; set; }
        public string userid { get; set; }
        public string deviceid { get; set; }
        public string version { get; set; }
        public string freeTrialToken { get; set; }
        /// <summary>
        /// Held as a string rather than a bool, so whatever text is set is sent as a JSON string.
        /// </summary>
        public string showLineNumbers { get; set; }
        public string userRoles { get; set; }
        /// <summary>
        /// A SortedDictionary keeps its entries ordered by key, so they come out in the same order
        /// however they were added.
        /// </summary>
        public SortedDictionary<string, string> customData { get; set; }
        public bool adSbSUsed { get; set; }
    }

    public class AppsGraphData
    {
        public string culture { get; set; }
        public string platform { get; set; }
        public string graphinput { get; set; }
    }

    public class AppsDefinitionData
    {
        public string culture { get; set; }
        public string platform { get; set; }
        /// <summary>
        /// An int, so it goes out as a JSON number, unlike the string fields around it.
        /// </summary>
        public int definitionId { get; set; }
    }

    /// <summary>
    /// The options the chat page sends with its camera request.
    /// </summary>
    public class CameraFlags
    {
        public bool isPreTutorSession { get; set; }
    }
}
