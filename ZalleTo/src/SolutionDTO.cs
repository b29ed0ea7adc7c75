/*
 * Keeps solved problems in a local SQLite table and converts them between the
 * SyvilinSolutionsLocal row type and this DTO. Save inserts while LocalID is still the null marker
 * and updates otherwise. After an insert it copies the new key back, so later saves update the
 * same row. Rate and MoreStepsClick change a field, set ForceSync, save, and then run Sync on a
 * background task. SyncSolutions runs Sync for every row whose ID is 0 or whose ForceSync is set,
 * and the static readers page by timestamp, fetch by LocalID or clear the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;

namespace ZalleTo
{
    /// <summary>
    /// The fields mirror SyvilinSolutionsLocal one for one. A new field must be added to the
    /// constructor and to all three populate methods, or it is silently dropped on save or load.
    /// </summary>
    public class SolutionDTO
    {
        public System.Int64 ID { get; set; }
        public System.DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        public string Subject { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string ProblemText { get; set; }
        public string LatexText { get; set; }
        public string Device { get; set; }
        public bool Error { get; set; }
        public short Rating { get; set; }
        public string Comments { get; set; }
        public string Culture { get; set; }
        public bool StepByStep { get; set; }
        public string AnonUserID { get; set; }
        public int MoreStepsClicks { get; set; }
        /// <summary>
        /// LocalID is the local table key. ID is separate, and a stored ID of 0 is one of the two
        /// conditions that GetUnsyncedLocalSolutions selects on.
        /// </summary>
        public int LocalID { get; set; }
        public string Version { get; set; }
        public string Answer { get; set; }
        /// <summary>
        /// SyncLock makes Sync return at once. ForceSync makes a row count as unsynced even when
        /// its ID is set.
        /// </summary>
        public bool SyncLock { get; set; }
        public bool ForceSync { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SolutionDTO()
        {
            ID = DataHelper.Int64Null;
            LocalID = DataHelper.Int32Null;
            TimeStamp = DataHelper.DateTimeNull;
            MWuserID = DataHelper.Int32Null;
            Subject = DataHelper.StringNull;
            TopicID = DataHelper.Int32Null;
            TopicText = DataHelper.StringNull;
            ProblemText = DataHelper.StringNull;
            LatexText = DataHelper.StringNull;
            Device = DataHelper.StringNull;
            Culture = DataHelper.StringNull;
            Error = DataHelper.BooleanNull;
            Rating = DataHelper.Int16Null;
            Comments = DataHelper.StringNull;
            StepByStep = DataHelper.BooleanNull;
            AnonUserID = DataHelper.StringNull;
            MoreStepsClicks = DataHelper.Int32Null;
            Version = DataHelper.StringNull;
            Answer = DataHelper.StringNull;
            SyncLock = DataHelper.BooleanNull;
            ForceSync = DataHelper.BooleanNull;
        }

        public void Save()
        {
            try
            {
                SQLite.SQLiteConnection conn = DataLocalHelper.GetConnection(); //NEEDS to be where data is local to the service;
                SyvilinSolutionsLocal sol = this.populate();
                // A LocalID still at the null marker means the row was never stored, so it is
                // inserted. Every later Save on the same object takes the update branch.
                if (DataHelper.IsNull(sol.LocalID))
                {
                    conn.Insert(sol);
                    // Copies the key back from the inserted row, so the next Save updates this row
                    // instead of inserting a second one.
                    this.LocalID = sol.LocalID;
                }
                else
                {
                    conn.Update(sol);
                }
            }
            catch (System.Exception ex)
            {
                // Failures are logged and swallowed here, so callers get no signal when the row
                // was not written.
                Globals.LogException("ZalleTo.SolutionDTO.saveLocal", ex);
            }

        }

        public void Sync()
        {
            // Returns without doing anything while the row is locked or the device is offline. ID
            // and ForceSync are left as they are, so GetUnsyncedLocalSolutions still selects the
            // row.
            if (this.SyncLock) return;
            if (!DataSvcHelper.IsConnected()) return;
            // A missing anonymous id is filled from the anonUserId config value, and the row is
            // saved so later reads see it.
            if (String.IsNullOrEmpty(this.AnonUserID))
            {
                this.AnonUserID = Config.Get("anonUserId");
                this.Save();
            }
        }

        /// <summary>
        /// Save runs before the background Sync, so the rating is stored locally even when Sync
        /// returns early. The task is started but not awaited, so Rate returns before Sync
        /// finishes.
        /// </summary>
        public void Rate(short rating, string comments)
        {
            this.Rating = rating;
            this.Comments = comments;
            this.ForceSync = true;
            this.Save();
            new Task(() =>
            {
                this.Sync();
            }).Start();
        }

        public void MoreStepsClick()
        {
            // Plain increment, e.g. 2 becomes 3. It is saved with ForceSync set, so
            // GetUnsyncedLocalSolutions selects the row.
            this.MoreStepsClicks = this.MoreStepsClicks + 1;
            this.ForceSync = true;
            this.Save();
            new Task(() =>
            {
                this.Sync();
            }).Start();
        }

        /// <summary>
        /// Runs Sync one row at a time on the calling thread, in the oldest-first order that
        /// GetUnsyncedLocalSolutions returns. Exceptions from that query propagate to the caller.
        /// </summary>
        public static void SyncSolutions()
        {
            List<SolutionDTO> solutions = SolutionDTO.GetUnsyncedLocalSolutions();
            foreach (SolutionDTO s in solutions)
            {
                s.Sync();
            }
        }
        
        /// <summary>
        /// Returns one page of up to ProbsPerPage rows for the local user and subject that are
        /// older than startDate, oldest first. Example with five per page: rows at t1 to t7 and a
        /// startDate after t7 select t7 down to t3, which become t3..t7; passing t3's timestamp as
        /// the next startDate yields t2 and t1.
        /// </summary>
        public static List<SolutionDTO> GetLocalSolutions(string subject, DateTime startDate)
        {
            SyvilinUserDTO user = SyvilinUserDTO.getLocal();
            List<SolutionDTO> retv = new List<SolutionDTO>();
            // A start date at the null marker means start from now, that is, from the newest rows.
            if (DataHelper.IsNull(startDate)) { startDate = DateTime.UtcNow; }
            try
            {
                SQLite.SQLiteConnection conn = DataLocalHelper.GetConnection(); //NEEDS to be where data is local to the service;
                string sTDString = startDate.Ticks.ToString();
                // Newest-first order plus the limit picks the latest page below the cutoff. The
                // Reverse that follows puts the page back in chronological order.
                string query = @"select * from SyvilinSolutionsLocal where Subject = ? and MWUserID = " + user.MWuserID.ToString() + @" and TimeStamp < '" + sTDString + @"' order by TimeStamp desc limit " + ProbsPerPage.ToString();
                List<SyvilinSolutionsLocal> locals = conn.Query<SyvilinSolutionsLocal>(query, subject);
                locals.Reverse(); //flip it around
                foreach (SyvilinSolutionsLocal item in locals)
                {
                    retv.Add(populate(item));
                }
                return retv;
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.GetLocalSolutions", ex);
                // Logs the exception and then rethrows it, unlike Save, so callers must handle
                // failures.
                throw ex;
            }
        }
        
        /// <summary>
        /// Removes every local solution row. Query is used only to run the statement, and its
        /// result list is discarded.
        /// </summary>
        public static void Truncate()
        {
            try
            {
                SQLite.SQLiteConnection conn = DataLocalHelper.GetConnection(); //NEEDS to be where data is local to the service;
                string query = "DELETE FROM SyvilinSolutionsLocal";
                conn.Query<SyvilinSolutionsLocal>(query);
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.Truncate", ex);
                throw ex;
            }
        }
        
        /// <summary>
        /// Returns a fresh default SolutionDTO, not null, when no row has that LocalID. Callers can
        /// detect the miss with DataHelper.IsNull on the returned LocalID.
        /// </summary>
        public static SolutionDTO GetLocalSolutionByLocalID(int localID)
        {
            SolutionDTO sol = new SolutionDTO();
            try
            {
                SQLite.SQLiteConnection conn = DataLocalHelper.GetConnection(); //NEEDS to be where data is local to the service;
                List<SyvilinSolutionsLocal> locals = conn.Query<SyvilinSolutionsLocal>("Select * from SyvilinSolutionsLocal where LocalID = " + localID.ToString());
                if (locals.Count > 0)
                {
                    sol = populate(locals.First());
                }
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.GetLocalSolutions", ex);
                throw ex;
            }
            return sol;
        }
        
        /// <summary>
        /// Selects rows never given an ID (ID 0) or flagged with ForceSync, oldest first, and logs
        /// each problem text while converting it.
        /// </summary>
        public static List<SolutionDTO> GetUnsyncedLocalSolutions()
        {
            // The connection is obtained outside the try, so a failure to open it is thrown
            // without being logged here.
            SQLite.SQLiteConnection conn = DataLocalHelper.GetConnection(); //NEEDS to be where data is local to the service;
            List<SolutionDTO> retv = new List<SolutionDTO>();
            try
            {
                List<SyvilinSolutionsLocal> locals = conn.Query<SyvilinSolutionsLocal>("Select * from SyvilinSolutionsLocal where ID = 0 or ForceSync=1 order by Timestamp");
                foreach (SyvilinSolutionsLocal item in locals)
                {
                    Globals.LogMessage("GetUnsyncedLocalSolutions", item.ProblemText);
                    retv.Add(populate(item));
                }
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.GetUnsyncedLocalSolutions", ex);
                throw ex;
            }
            return retv;
        }

        /// <summary>
        /// Copies every field of another DTO into this one. A null argument throws at the first
        /// read, and the exception is logged and then rethrown.
        /// </summary>
        private void populate(SolutionDTO solution)
        {
            try
            {
                ID = solution.ID;
                LocalID = solution.LocalID;
                TimeStamp = solution.TimeStamp;
                MWuserID = solution.MWuserID;
                Subject = solution.Subject;
                TopicID = solution.TopicID;
                TopicText = solution.TopicText;
                ProblemText = solution.ProblemText;
                LatexText = solution.LatexText;
                Device = solution.Device;
                Culture = solution.Culture;
                Error = solution.Error;
                Rating = solution.Rating;
                Comments = solution.Comments;
                StepByStep = solution.StepByStep;
                AnonUserID = solution.AnonUserID;
                MoreStepsClicks = solution.MoreStepsClicks;
                Version = solution.Version;
                Answer = solution.Answer;
                SyncLock = solution.SyncLock;
                ForceSync = solution.ForceSync;
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SyvilinSolution.populate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps this DTO to the storage row type that Save inserts or updates.
        /// </summary>
        public SyvilinSolutionsLocal populate()
        {
            try
            {
                SyvilinSolutionsLocal retv = new SyvilinSolutionsLocal();
                retv.ID = this.ID;
                retv.LocalID = this.LocalID;
                retv.TimeStamp = this.TimeStamp;
                retv.MWuserID = this.MWuserID;
                retv.Subject = this.Subject;
                retv.TopicID = this.TopicID;
                retv.TopicText = this.TopicText;
                retv.ProblemText = this.ProblemText;
                retv.LatexText = this.LatexText;
                retv.Device = this.Device;
                retv.Error = this.Error;
                retv.Rating = this.Rating;
                retv.Comments = this.Comments;
                retv.Culture = this.Culture;
                retv.StepByStep = this.StepByStep;
                retv.AnonUserID = this.AnonUserID;
                retv.MoreStepsClicks = this.MoreStepsClicks;
                retv.Version = this.Version;
                retv.Answer = this.Answer;
                retv.SyncLock = this.SyncLock;
                retv.ForceSync = this.ForceSync;
                return retv;
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.populate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Maps a stored row back to a new DTO. All three readers build their results with it.
        /// </summary>
        public static SolutionDTO populate(SyvilinSolutionsLocal solution)
        {
            try
            {
                SolutionDTO retv = new SolutionDTO();
                retv.ID = solution.ID;
                retv.LocalID = solution.LocalID;
                retv.TimeStamp = solution.TimeStamp;
                retv.MWuserID = solution.MWuserID;
                retv.Subject = solution.Subject;
                retv.TopicID = solution.TopicID;
                retv.TopicText = solution.TopicText;
                retv.ProblemText = solution.ProblemText;
                retv.LatexText = solution.LatexText;
                retv.Device = solution.Device;
                retv.Error = solution.Error;
                retv.Rating = solution.Rating;
                retv.Comments = solution.Comments;
                retv.Culture = solution.Culture;
                retv.StepByStep = solution.StepByStep;
                retv.AnonUserID = solution.AnonUserID;
                retv.MoreStepsClicks = solution.MoreStepsClicks;
                retv.Version = solution.Version;
                retv.Answer = solution.Answer;
                retv.SyncLock = solution.SyncLock;
                retv.ForceSync = solution.ForceSync;
                return retv;
            }
            catch (System.Exception ex)
            {
                Globals.LogException("ZalleTo.SolutionDTO.populate", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Page size for GetLocalSolutions; its value is spliced into the query's limit clause.
        /// </summary>
        static int ProbsPerPage = 5; //pageSize
    }
    public class countTester
    {
        public string raw { get; set; }
        public int rawInt { get; set; }
        public int unixInt { get; set; }
        public string unixString { get; set; }
        public System.DateTime dateTime { get; set; }
        public string unixFormatted { get; set; }
        public countTester() { }
    }
    
    /// <summary>
    /// Item type of HistoryResponse.solutions. Every field, the timestamp included, is a string.
    /// </summary>
    public class chatHistoryDTO
    {
        public string mathML { get; set; }
        public string asciiText { get; set; }
        public string topicText { get; set; }
        public string topicId { get; set; }
        public string timestamp { get; set; }
        public chatHistoryDTO() { }
    }
}
