/*
 * Topic data shapes. TieredTopics splits topics into two tiers, and PagedTopics carries one page
 * plus a next index and a more-topics flag. Each Topic holds an id, display text, a label used for
 * searching and a sorted key-value map for event data.
 */
namespace ZalleTo
{
    // TIERED TOPICS
    public sealed class TieredTopics
    {
        public Topic[] tier1 { get; set; }
        public Topic[] tier2 { get; set; }
        public TieredTopics() { }
    }

    //PAGED
    public sealed class PagedTopics
    {
        public Topic[] topics { get; set; }
        public int nextIndex { get; set; }
        public bool moreTopics { get; set; }
        public PagedTopics() { }
    }

    //TOPIC
    public sealed class Topic
    {
        public string id { get; set; }
        public string text { get; set; }

        //for eventing
        public System.Collections.Generic.SortedDictionary<string, string> customData { get; set; }

        //for searching label
        public string searchText { get; set; } 
        public Topic() { }
    }
}
