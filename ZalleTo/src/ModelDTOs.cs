/*
 * Holds plain data models plus a thin bridge from C# to a JavaScript event bus. SyvilinSolution
 * puts a DataHelper null marker in every field, and KeyboardMaster is built from JSON through
 * Newtonsoft.Json. ChatClient turns an event name and an optional payload into a $.publish script,
 * then passes it to the platform's IChatClient, which it looks up through Xamarin.Forms
 * DependencyService. ChatInput and ChatBubble only carry data.
 */
using System;

namespace ZalleTo
{
    public class SyvilinSolution
    {
        public int ID { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        public string Subject { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string ProblemText { get; set; }
        public string LatexText { get; set; }
        public string Device { get; set; }
        public string Culture { get; set; }
        public bool Error { get; set; }
        public short Rating { get; set; }
        public string Comments { get; set; }
        public bool StepByStep { get; set; }
        public string AnonUserID { get; set; }
        public int MoreStepsClicks { get; set; }

        /// <summary>
        /// Every property starts at its DataHelper null marker, so DataHelper's null checks can
        /// tell a field a caller never set from one holding a real value.
        /// </summary>
        public SyvilinSolution()
        {
            this.ID = DataHelper.Int32Null;
            this.TimeStamp = DataHelper.DateTimeNull;
            this.MWuserID = DataHelper.Int32Null;
            this.Subject = DataHelper.StringNull;
            this.TopicID = DataHelper.Int32Null;
            this.TopicText = DataHelper.StringNull;
            this.ProblemText = DataHelper.StringNull;
            this.LatexText = DataHelper.StringNull;
            this.Device = DataHelper.StringNull;
            this.Culture = DataHelper.StringNull;
            this.Error = DataHelper.BooleanNull;
            this.Rating = DataHelper.Int16Null;
            this.Comments = DataHelper.StringNull;
            this.StepByStep = DataHelper.BooleanNull;
            this.AnonUserID = DataHelper.StringNull;
            this.MoreStepsClicks = DataHelper.Int32Null;
        }
    }
    
    public class KeyboardMaster
    {
        public Keyboard Qwerty { get; set; }
        public Keyboard Small { get; set; }
        public Keyboard Large { get; set; }

        public KeyboardMaster() { }

        /// <summary>
        /// Deserializes the three keyboard layouts from JSON. The parameterless constructor sets
        /// nothing, so any layout missing from the JSON stays null.
        /// </summary>
        public static KeyboardMaster Create(string kJson = "")
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<KeyboardMaster>(kJson);
        }
    }
    
    public class ChatClient
    {
        public getTopicsData EditorState { get; set; }

        public ChatClient() { }

        /// <summary>
        /// Reports an error by publishing its key as a string payload on the apps/error event.
        /// </summary>
        public void Error(string key)
        {
            this.Publish("apps/error", key);
        }

        /// <summary>
        /// Builds the script from the event name and the payload. A string is quoted inside a
        /// one-element array; any other object is serialized to JSON and inserted as is; null gives
        /// a call with the event name only. For example, Publish("apps/error", "k") evaluates
        /// $.publish('apps/error', ['k']), while an object whose Count is 3 gives $.publish('e',
        /// [{"Count":3}]).
        /// </summary>
        public void Publish(string anEvent, object data = null)
        {
            string pData = "";
            if (data != null)
            {
                // This is an exact type check, so only System.String takes the quoted path.
                // Everything else, numbers included, is serialized, so 5 becomes [5].
                if (data.GetType() == typeof(string))
                {
                    pData = data as string;
                    this.EvalJs("$.publish('" + anEvent + "', ['" + pData + "'])");
                }
                else
                {
                    pData = Newtonsoft.Json.JsonConvert.SerializeObject(data);
                    this.EvalJs("$.publish('" + anEvent + "', [" + pData + "])");
                }
            }
            else
            {
                this.EvalJs("$.publish('" + anEvent + "')");
            }
        }

        /// <summary>
        /// Looks up the platform IChatClient on every call instead of caching it. A platform
        /// implementation must therefore be registered with DependencyService before the first
        /// publish.
        /// </summary>
        public void EvalJs(string js)
        {
            IChatClient client = Xamarin.Forms.DependencyService.Get<IChatClient>();
            client.EvalJs(js);
        }
    }

    public sealed class ChatInput
    {
        private System.Collections.Generic.List<ChatBubble> bubbles { get; set; }

        public ChatInput() { }
    }

    public sealed class ChatBubble
    {
        public string action { get; set; }
        public string anonUserId { get; set; }
        public string callout { get; set; }
        public string content { get; set; }
        public string extraClass { get; set; }
        public string genre { get; set; }
        public string solutionId { get; set; }
        public string typeset { get; set; }
        public string userId { get; set; }

        public ChatBubble() { }

    }
}
