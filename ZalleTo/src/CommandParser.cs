using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ZalleTo
{
    /// <summary>
    /// CommandParser - the frontend brains for deciding once the user clicks 'go'
    /// what types of commands we can do and act on it.
    /// </summary>
    public class CommandParser
    {
        public getTopicsData EditorData { get; set; }
        public CommandType Type { get; set; }
        public int SelectedTopicId { get; set; }
        public string SelectedTopicText { get; set; }
        public Dictionary<string, int> Topics { get; set; }
        public Dictionary<string, int> TopicsTiered { get; set; }
        public bool Go { get; set; }
        public long SolutionId { get; set; }

        /// <summary>
        /// This constructor leaves the topic dictionaries null; Parse and SetTopics would throw
        /// until they are assigned.
        /// </summary>
        public CommandParser()
        {
            EditorData = new getTopicsData();
            Type = CommandType.NotSet;
            Topics = null;
            TopicsTiered = null;
            Go = false;
        }
        /// <summary>
        /// Constructor - set up with the editor data and empty topic lists.
        /// </summary>
        /// <param name="_editorData"></param>
        public CommandParser(getTopicsData _editorData)
        {
            EditorData = _editorData;
            Topics = new Dictionary<string, int>();
            TopicsTiered = new Dictionary<string, int>();
            Type = CommandType.NotSet; // solve or topics

        }

        /// <summary>
        /// Constructor - upgrade resolve (ref #1297, #1389)
        /// </summary>
        /// <param name="_historyData"></param>
        public CommandParser(chatHistoryData _historyData, bool isUpgradeResolve = false)
        {
            EditorData = new getTopicsData()
            {
                subject = Config.Get("subject"),
                mathML = _historyData.mathML,
                asciiText = _historyData.asciiText
            };

            // Throws if the stored topicId is not numeric text; an empty or null value converts to
            // 0.
            this.SelectedTopicId = Convert.ToInt32(_historyData.topicId);
            this.SelectedTopicText = _historyData.topicText;
            bool noSave = true;
            // Solving runs inside the constructor, with noSave set so a re-solve of history
            // creates no new saved record; isUpgradeResolve is not read.
            Solve(noSave);
        }

        /// <summary>
        /// Parse - our main interface for starting a new solve from the Editor
        /// </summary>
        public async Task Parse()
        {
            if (EditorData != null)
            {
                // Topics are always refetched on Go, so a Parse call overwrites any previous
                // Topics and TopicsTiered.
                await GetTopics(); // #5668 force all topic usage on Go
                // NoTopics also covers a first topic with id 0, treated the same as an empty
                // result.
                if (NoTopics())
                {
                    Type = CommandType.NoTopics;
                }
                else if (Topics.Count == 1)
                {
                    int topicId = Topics.First().Value;
                    string topicText = Topics.First().Key;

                    Type = CommandType.SingleTopic;
                    SelectedTopicId = topicId;
                    SelectedTopicText = topicText;

                    if (TopicsTiered.Count > 0)
                    {
                        Type = CommandType.SingleTopicWithMore;
                    }
                }
                else
                {
                    // Two or more normal topics map to Solve, which is the only type that skips
                    // posting the editor text here.
                    Type = CommandType.Solve;
                }
            }

            // If EditorData is null, Type keeps its earlier value and this check still runs
            // against it.
            if (Type != CommandType.Solve)
            {
                // if we are not sending off to solve, go ahead and put 
                // stuff into the chat maybe -- it will be initially, but could
                // be in these cases where we don't solve: (ref #5486)
                PassEditorTextToChat();
            }
        }

        /// <summary>
        /// PassEditorTextToChat - for command types that are not Solve, we will
        /// have already got topics and multiple topic processed.  Pass down to the
        /// Chat WebView what all is there, to be looked at later in TopicSelector.
        /// </summary>
        public void PassEditorTextToChat(bool isExample = false)
        {
            var chatData = new chatData()
            {
                content = EditorData.mathML,
                user = true,
                isMathML = (!string.IsNullOrEmpty(EditorData.mathML)),
                topicId = SelectedTopicId.ToString(),
                topicText = SelectedTopicText,
                asciiText = EditorData.asciiText,
                numTopics = (isExample ? 2 : NumTopics()),
                autoSolveWithMore = (Type == CommandType.SingleTopicWithMore)
            };

            String content = JsonConvert.SerializeObject(chatData);
            // The JSON goes into a JavaScript array literal, then the editor is cleared; the chat
            // message has to be posted before the erase.
            Globals.InjectJS("$.publish('chat/insertText', [" + content + "])", WebViewType.Chat);
            Globals.InjectJS("$.publish('editor/erase')", WebViewType.Editor);
        }

        /// <summary>
        /// GetTopics - fill ourselves with any components containing
        /// topics so we know how to proceed with our 'GO' parsing.
        /// </summary>
        private async Task GetTopics()
        {
            try
            {
                // The call is synchronous although the method is async, so Parse blocks until the
                // server answers.
                APIResult result = API.getTopicsTiered(new apiGetTopicsData()
                {
                    subject = this.EditorData.subject,
                    inputtext = this.EditorData.mathML,
                    asciitext = this.EditorData.asciiText,
                    culture = Globals.GetCulture()
                });

                if (result.status == ResponseStatuses.Success)
                {
                    var data = JsonConvert.DeserializeObject<List<List<string>>>(result.data);
                    SetTopics(data);
                }
                else
                {
                    Globals.LogMessage("CommandParser.Gettopics", "Get topics error");
                }
            }
            catch (Exception)
            {
                // do nothing.
            }
        }

        public void BeginSolve(bool isExample = false)
        {
            try
            {
                PassEditorTextToChat(isExample);
                Globals.SolvingStart();
                Globals.InjectJS("$.publish('solving/start');", WebViewType.Chat);
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.CommandParser.BeginSolve", ex);
            }
        }

        public void Solve(bool noSave = false)
        {
            this.GetSolution(SelectedTopicId, SelectedTopicText, noSave);
        }

        protected void GetSolution(int topicid, string topicText, bool noSave = false)
        {
            API.solveResponseData solution = API.solve(new solveData()
            {
                subject = this.EditorData.subject,
                mathML = this.EditorData.mathML,
                asciiText = this.EditorData.asciiText,
                topicId = topicid.ToString(),
                topicText = topicText,
                noSave = noSave,
                version = Globals.GetVersion()
            });

            UserStateDTO userState = UserStateDTO.getLocal();
            var chatData = new chatData();
            chatData.mathML = EditorData.mathML;
            chatData.user = false;
            chatData.isHistory = false;
            chatData.hasSubscription = userState.hasSubscription();

            if (solution.status != ResponseStatuses.Success)
            {
                chatData.error = true;
            }
            else
            {
                // Single quotes become double quotes and newlines are dropped so the HTML survives
                // the JSON-in-JS injection.
                chatData.content = solution.solutionhtml.Replace('\'', '"').Replace("\n", "");
                chatData.graphInput = solution.graphinput;
                chatData.solutionId = solution.solutionid;
                chatData.error = solution.error;
            }


            String content = JsonConvert.SerializeObject(chatData);

            // Set even on failure, when it carries whatever the failed response held.
            SolutionId = solution.solutionid;


            // An OCR capture is attached to the new solution id; the flag is cleared so the image
            // goes up once.
            if (Globals.OcrStored)
            {
                uploadOCRImageData ocrdata = new uploadOCRImageData()
                {
                    capturetext = Globals.capturetext,
                    cameradetails = Globals.cameradetails,
                    filename = (chatData.solutionId + ".jpg"),
                    solutionid = chatData.solutionId
                };

                API.saveSolutionOCR(ocrdata);
                API.uploadOCRImage(ocrdata.filename);
                Globals.OcrStored = false;
            }

            // Capture text is cleared on every solve, with or without an OCR upload.
            Globals.capturetext = "";

            Globals.InjectJS("$.publish('chat/insertSolution', [" + content + "])", WebViewType.Chat);
            // solving/done follows insertSolution so the chat view ends its busy state after the
            // content is in.
            Globals.InjectJS("$.publish('solving/done');", WebViewType.Chat);
        }

        private void SetTopics(List<List<string>> t)
        {
            Topics.Clear();
            TopicsTiered.Clear();

            // The merge flag is one-shot: it is read and reset before parsing, even if parsing
            // later fails.
            bool mergeTopics = Globals.SetMergeTopics;
            Globals.SetMergeTopics = false;

            // The payload must hold two lists; fewer throws here, outside the try.
            List<string> topics1 = t[0]; //normal topics
            List<string> topics2 = t[1]; //Tiered topics

            try
            {
                foreach (string topic1 in topics1)
                {
                    // Lists alternate name then id, e.g. ["Factor","12","Expand","7"] gives
                    // Factor=12, Expand=7. IndexOf finds the first match, so a name equal to an
                    // earlier id string, or a repeated name, is misread or skipped.
                    int topic1index = topics1.IndexOf(topic1);
                    if (topic1index % 2 == 0 && (topic1index + 1) < topics1.Count)
                    {
                        Topics.Add(topic1, Convert.ToInt32(topics1[topic1index + 1]));
                    }
                }

                foreach (string topic2 in topics2)
                {
                    int topic2index = topics2.IndexOf(topic2);
                    if (topic2index % 2 == 0 && (topic2index + 1) < topics2.Count)
                    {
                        //if topic Merged 
                        if (mergeTopics)
                        {
                            // Merged tiered topics go into Topics, so a duplicate name throws and
                            // stops the remaining entries.
                            Topics.Add(topic2, Convert.ToInt32(topics2[topic2index + 1]));
                        }
                        else
                        {
                            TopicsTiered.Add(topic2, Convert.ToInt32(topics2[topic2index + 1]));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("TopicSelector.SetTopics", ex);
            }


        }

        /// <summary>
        /// NoTopics - there are no topics or the first topic id is 0 (;)
        /// We can use this to resolve multiple command types (NoTopics and 
        /// SingleTopic (in default mode)
        /// </summary>
        /// <returns></returns>
        private bool NoTopics()
        {
            if (Topics.Count == 0 || Topics.First().Value == 0)
            {
                return true;
            }

            return false;
        }

        private int NumTopics()
        {
            if (NoTopics())
            {
                return 0;
            }

            // A count of 0 here also means the first topic id was 0, not only that the list was
            // empty.
            return Topics.Count;
        }
    }
}
