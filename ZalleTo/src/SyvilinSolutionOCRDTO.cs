/*
 * A serializable record of a solution's problem text and device details. Its constructor fills
 * each property with a DataHelper "null" value, so unset fields test as null.
 */
using System;
using Newtonsoft.Json;

namespace ZalleTo
{
    public class SyvilinSolutionOCRDTO
    {
        public SyvilinSolutionOCRDTO()
        {
            ID = DataHelper.Int32Null;
            TimeStamp = DataHelper.DateTimeNull;
            SolutionID = DataHelper.Int32Null;
            ProblemText = DataHelper.StringNull;
            DeviceDetails = DataHelper.StringNull;
        }

        public int ID { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips TimeStamp both when serializing and when deserializing.
        /// </summary>
        [JsonIgnore]
        public DateTime TimeStamp { get; set; }

        public long SolutionID { get; set; }
        public string ProblemText { get; set; }
        public string DeviceDetails { get; set; }
    }
}
