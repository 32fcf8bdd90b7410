/*
 * Defines a static list of key/value settings, each with an optional start and end time, held as
 * the server's game configuration. Keys come in pairs such as Door.Sports.Query and
 * Door.Sports.Title, where the query value is a space-separated list of hashtags and the title is
 * display text. The list and its entries are shared mutable statics built once on first use.
 */
using System;
using System.Collections.Generic;

namespace TorteTor.VaultServer.BackendData


{
    public class GameConfig
    {
        /// <summary>
        /// Eleven entries, each with StartTime and EndTime null; keys are unique here, but a List
        /// accepts duplicates, so nothing stops a second entry with the same key.
        /// </summary>
        public static List<Entry> GameConfigInstance = new List<Entry> 
        {
            new Entry
            {
                // Value is always a string, so even this flag is stored as the text "1".
                Key = "Screens.ForceVerification",
                Value = "1",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Creative.Query",
                Value = "#puzzle",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Creative.Title",
                Value = "PUZZLE",
                StartTime = null,
            EndTime = null
            },
            new Entry{
                Key = "Door.Featured.Query",
                Value = "#featured",
                StartTime = null,
            EndTime = null
            },
            new Entry{
                Key = "Door.Featured.Title",
                Value = "Featured",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Quests.Query",
                Value = "#quest #rro",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Quests.Title",
                Value = "QUESTS",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Shooters.Query",
                Value = "#pvp #rro",
                StartTime = null,
            EndTime = null
            },
            new Entry{
                Key = "Door.Shooters.Title",
                Value = "PVP",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Sports.Query",
                Value = "#sport #rro",
                StartTime = null,
            EndTime = null
            },
            new Entry
            {
                Key = "Door.Sports.Title",
                Value = "SPORTS & PVP",
                StartTime = null,
            EndTime = null
            },
        };

        public class Entry
        {
            public string Key { get; set; }
            public string Value { get; set; }
            /// <summary>
            /// Nullable; null means no time is set, as in every shown entry.
            /// </summary>
            public DateTime? StartTime { get; set; }
            public DateTime? EndTime { get; set; }

        }
    }
}
