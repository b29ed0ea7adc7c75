/*
 * Data shapes holding two arrays of topics, each topic being an id and a text.
 */
namespace ZalleTo.Droid
{
	public class TieredTopics
	{
        public Topic[] tier1 { get; set; }

        public Topic[] tier2 { get; set; }
	}

	public class Topic
	{
		public string id { get; set; }

		public string text { get; set; }
	}
}
