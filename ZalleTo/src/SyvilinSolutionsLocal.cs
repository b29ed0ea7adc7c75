/*
 * Describes a local SQLite table of solution records, with one property per column. The attributes
 * shape the table that sqlite-net creates: its key and the declared sizes of the capped text
 * columns.
 */
using System;
using SQLite;

namespace ZalleTo
{
    public class SyvilinSolutionsLocal
    {
        /// <summary>
        /// LocalID is the table key, assigned by SQLite on insert. It is separate from ID, which
        /// carries no key or uniqueness attribute.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int LocalID { get; set; }
        public long ID { get; set; }
        public DateTime TimeStamp { get; set; }
        public int MWuserID { get; set; }
        [MaxLength(50)]
        public string Subject { get; set; }
        public int TopicID { get; set; }
        public string TopicText { get; set; }
        public string ProblemText { get; set; }
        public string LatexText { get; set; }
        [MaxLength(50)]
        public string Device { get; set; }
        public bool Error { get; set; }
        public Int16 Rating { get; set; }
        [MaxLength(255)]
        public string Comments { get; set; }
        public string Culture { get; set; }
        public bool StepByStep { get; set; }
        [MaxLength(255)]
        public string AnonUserID { get; set; }
        public Int32 MoreStepsClicks { get; set; }
        public string Version { get; set; }
        public string Answer { get; set; }
        public bool SyncLock { get; set; }
        public bool ForceSync { get; set; }
    }
}
