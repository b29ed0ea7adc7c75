/*
 * Holds one problem record and moves it to and from the API's general service through ApiClient,
 * reading each JSON reply as problemResponseData. Save sends this instance and, on Success, copies
 * the returned problem over its own fields through populate. Get builds a fresh instance and
 * replaces it with the returned one. Both check DataSvcHelper.IsConnected first and make no
 * request when it is false. Errors are logged through Globals.LogException rather than thrown to
 * the caller, so a failed Save leaves the fields unchanged and a failed Get returns a default
 * problem.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ZalleTo
{
    /// <summary>
    /// SyvilinProblem - shared problem class
    /// </summary>
    public class SyvilinProblem
    {
        public int ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        public int FolderID { get; set; }
        public int WorksheetID { get; set; }
        public int GraphID { get; set; }
        public Subjects SubjectID { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string InputText { get; set; }
        public string LatexText { get; set; }
        public string Color { get; set; }

        public SyvilinProblem()
        {
            // Each field starts at a DataHelper marker value and the subject at Subjects.NotSet,
            // which is what Get returns when no problem is loaded.
            ID = DataHelper.Int32Null;
            TimeStamp = DataHelper.DateTimeNull;
            MWuserID = DataHelper.Int32Null;
            FolderID = DataHelper.Int32Null;
            WorksheetID = DataHelper.Int32Null;
            GraphID = DataHelper.Int32Null;
            SubjectID = Subjects.NotSet;
            TopicID = DataHelper.Int32Null;
            TopicText = DataHelper.StringNull;
            InputText = DataHelper.StringNull;
            LatexText = DataHelper.StringNull;
            Color = DataHelper.StringNull;
        }

        /// <summary>
        /// Save - save the problem through the api and take back what it returns
        /// </summary>
        public void Save()
        {
            // When offline, Save returns at once with no request and no log, and the fields stay
            // unchanged.
            if (!DataSvcHelper.IsConnected())
            {
                return;
            }

            try
            {
                // call apiGeneralController
                ApiClient client = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.SaveProblem, this, true);

                // Invoke returns the reply as a JSON string; if it deserializes to null, reading
                // status throws and the catch below logs it.
                problemResponseData responsedata = JsonConvert.DeserializeObject(client.Invoke(), typeof(problemResponseData)) as problemResponseData;
                // On Success every field, ID and TimeStamp included, is overwritten with what the
                // service sent back.
                if (responsedata.status == ResponseStatuses.Success)
                {
                    // found it, so populate into ourselves
                    populate(responsedata.problem);
                }
                else
                {
                    Globals.LogException("ZalleTo.SyvilinProblem.save", responsedata.exception);
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinProblem.save", ex);
            }

        }

        /// <summary>
        /// Get - get a Syvilin Problem by id
        /// </summary>
        /// <param name="id">
        /// int - id of the problem
        /// </param>
        /// <returns>SyvilinProblem</returns>
        public static SyvilinProblem Get(int id)
        {
            // This default instance is returned when offline, when the reply is not Success, or
            // when the call throws.
            SyvilinProblem ret = new SyvilinProblem();

            if (!DataSvcHelper.IsConnected())
            {
                return ret;
            }

            try
            {
                // call apiGeneralController
                ApiClient client = new ApiClient(ApiClient.Service.ApiGeneral, ApiClient.Endpoint.GetProblem);
                // The id goes out as GET data in its decimal string form, for example 42 becomes
                // "42".
                client.AddGetData(id.ToString());

                problemResponseData responses = JsonConvert.DeserializeObject(client.Invoke(), typeof(problemResponseData)) as problemResponseData;
                if (responses.status == ResponseStatuses.Success)
                {
                    // The deserialized object itself becomes the result; nothing is copied field
                    // by field as in Save.
                    ret = responses.problem;
                }
                else if (responses.status == ResponseStatuses.Failure)
                {
                    // Only Failure is logged; any other status that is not Success returns the
                    // default instance silently.
                    Globals.LogException("ZalleTo.SyvilinProblem.getProblem", responses.exception);
                }
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinProblem.getProblem", ex);
            }

            return ret;
        }

        /// <summary>
        /// Populate - populate our class from our basic data class
        /// </summary>
        /// <param name="problem"></param>
        private void populate(SyvilinProblem problem)
        {
            try
            {
                // A null problem throws here; the catch logs and rethrows, and Save's own catch
                // then logs the same error again.
                ID = problem.ID;
                TimeStamp = problem.TimeStamp;
                MWuserID = problem.MWuserID;
                FolderID = problem.FolderID;
                WorksheetID = problem.WorksheetID;
                GraphID = problem.GraphID;
                SubjectID = problem.SubjectID;
                TopicID = problem.TopicID;
                TopicText = problem.TopicText;
                InputText = problem.InputText;
                LatexText = problem.LatexText;
                Color = problem.Color;
            }
            catch (Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinProblem.populate", ex);
                throw ex;
            }
        }
        /// <summary>
        /// getProblemData - data class for what we send to/get back from api
        /// </summary>
        public class getProblemData
        {
            public int id { get; set; }

            public getProblemData()
            {
            }
        }
    }
}
