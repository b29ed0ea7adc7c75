using System;
namespace ZalleTo
{
    // rating widget JSON object model
    public class solutionIdData
    {
        /// <summary>
        /// Kept as Int64 to match SolutionDTO.ID.
        /// </summary>
        public Int64 solutionId { get; set; }

        public solutionIdData() { }
    }

    // rating submission JSON object model for solver service
    public class rateSolutionData
    {
        public Int64 solutionId { get; set; }
        public string asciiMath { get; set; }
        public string mathML { get; set; }
        public string subject { get; set; }
        public string topicId { get; set; }
        public string topicText { get; set; }
        public string topicTransform { get; set; }

        //rating and comment
        public short rating  { get; set; }
        public string comment { get; set; }
        public rateSolutionData() { }
    }
}
