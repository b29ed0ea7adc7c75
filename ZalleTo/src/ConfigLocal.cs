/*
 * The key/value row that Config.Get and Config.Set look up by Key, one row per key.
 */
using SQLite;

namespace ZalleTo
{
    public class ConfigLocal
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
