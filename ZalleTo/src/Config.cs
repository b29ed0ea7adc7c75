using Xamarin.Forms;
using System;
using SQLite;
using Newtonsoft.Json;

namespace ZalleTo
{
    public class Config
    {
        public  const string TableName = "ConfigLocal";
        /// <summary>
        /// Gets a configuration by name.
        /// </summary>
        /// <param name="key">Key.</param>
        public static string Get(string key)
        {
            // A missing key returns an empty string, never null, so an unset key and a stored
            // empty value look the same to callers.
            var value = "";
            ConfigLocal config = DataLocalHelper.GetConnection().Find<ConfigLocal>(x => x.Key == key);
            if (config != null)
            {
                value = config.Value;
            }
            return value;
        }
        /// <summary>
        /// Sets a configuration by name.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public static void Set(string key, string value)
        {
            SQLiteConnection dbconn = DataLocalHelper.GetConnection();
            // Key is the primary key, so a second Insert for the same key would fail. This lookup
            // picks Insert or Update instead.
            var config = dbconn.Find<ConfigLocal>(x => x.Key == key);
            if (config == null)
            {
                // Create new
                config = new ConfigLocal { Key = key, Value = value };
                dbconn.Insert(config);
                return;
            }
            // Update existing
            config.Value = value;
            dbconn.Update(config);
        }
        /// <summary>
        /// Initialize values that not all devices have.
        /// This will need to be called in the start up of all dependent clients.
        /// </summary>
        public static void Init()
        {
            // A default is written only when the subject is missing or empty, so a stored choice
            // survives later calls.
            if (String.IsNullOrEmpty(Config.Get("subject")))
            {
                Config.Set("subject", "Algebra");
            }
        }
    }
}
