/*
 * Holds the server's fixed configuration as two static object graphs built once when Config is
 * first used: an AmplitudeData key holder and a ConfigData tree. The tree carries a message of the
 * day, a CDN base address, a level-to-XP table, matchmaking weights, daily objectives, a string
 * key/value table and Photon settings. The nested classes are plain property bags that give the
 * tree its shape. Both instances are shared and mutable, so a change made through them at runtime
 * is seen by every later reader.
 */
using TorteTor.VaultServer.Backend;
using System.Collections.Generic;

namespace TorteTor.VaultServer.BackendData
{
    /// <summary>
    /// Acts only as a container: its members are static fields and nested types, so no instance of
    /// Config is needed.
    /// </summary>
    public class Config
    {

        /// <summary>
        /// Static initializers run in textual order, so this is built before configInstance; it
        /// holds only the AmplitudeKey string.
        /// </summary>
        public static AmplitudeData amplitudeInstance = new AmplitudeData()
        {
            AmplitudeKey = "NoKeyProvided"
        };

        /// <summary>
        /// The single shared ConfigData object; its setters are public, so code elsewhere can
        /// replace parts of it for every reader.
        /// </summary>
        public static ConfigData configInstance = new ConfigData()
        {
            MessageOfTheDay = "Brought to you by Rec Room Vault 2021!",
            CdnBaseUri = "https://cdn.rec.net/",
            LevelProgressionMaps = new List<LevelProgressionEntry>()
            {
                new LevelProgressionEntry(){
                    // Each entry pairs Level n with RequiredXp n + 1, from Level 0 needing 1 up to
                    // Level 20 needing 21, 21 entries in ascending order; for example Level 5
                    // needs 6.
                    Level = 0,
                    RequiredXp
                    = 1
                },
                new LevelProgressionEntry(){
                    Level = 1,
                    RequiredXp
                    = 2
                },
                new LevelProgressionEntry(){
                    Level = 2,
                    RequiredXp
                    = 3
                },
                new LevelProgressionEntry(){
                    Level = 3,
                    RequiredXp
                    = 4
                },
                new LevelProgressionEntry(){
                    Level = 4,
                    RequiredXp
                    = 5
                },
                new LevelProgressionEntry(){
                    Level = 5,
                    RequiredXp
                    = 6
                },
                new LevelProgressionEntry(){
                    Level = 6,
                    RequiredXp
                    = 7
                },
                new LevelProgressionEntry(){
                    Level = 7,
                    RequiredXp
                    = 8
                },
                new LevelProgressionEntry(){
                    Level = 8,
                    RequiredXp
                    = 9
                },
                new LevelProgressionEntry(){
                    Level = 9,
                    RequiredXp
                    = 10
                },
                new LevelProgressionEntry(){
                    Level = 10,
                    RequiredXp
                    = 11
                },
                new LevelProgressionEntry(){
                    Level = 11,
                    RequiredXp
                    = 12
                },
                new LevelProgressionEntry(){
                    Level = 12,
                    RequiredXp
                    = 13
                },
                new LevelProgressionEntry(){
                    Level = 13,
                    RequiredXp
                    = 14
                },
                new LevelProgressionEntry(){
                    Level = 14,
                    RequiredXp
                    = 15
                },
                new LevelProgressionEntry(){
                    Level = 15,
                    RequiredXp
                    = 16
                },
                new LevelProgressionEntry(){
                    Level = 16,
                    RequiredXp
                    = 17
                },
                new LevelProgressionEntry(){
                    Level = 17,
                    RequiredXp
                    = 18
                },
                new LevelProgressionEntry(){
                    Level = 18,
                    RequiredXp
                    = 19
                },
                new LevelProgressionEntry(){
                    Level = 19,
                    RequiredXp
                    = 20
                },
                new LevelProgressionEntry(){
                    Level = 20,
                    RequiredXp
                    = 21
                },
            },

            MatchmakingParams = new MatchmakingConfigParams()
            {
                PreferEmptyRoomsFrequency = 0.0f,
                PreferFullRoomsFrequency = 1.0f
            },

            DailyObjectives = ProgressionManager.DailyObjectivesInstance,

            ConfigTable = new List<ConfigTableEntry>()
            {
                new ConfigTableEntry()
                {
                    // Values are text; float.ToString() formats with the current culture at
                    // initialization, so the decimal separator in "0.5" follows that culture.
                    Key = "Gift.DropChance",
                    Value = 0.5f.ToString()
                },
                new ConfigTableEntry()
                {
                    Key = "Gift.XP",
                    Value = 0.5f.ToString()
                }
            },

            PhotonConfig = new photonConfig()
            {
                CloudRegion = "us",
                CrcCheckEnabled = false,
                EnableServerTracingAfterDisconnect = false,
            },
        };
        /// <summary>
        /// Shape of configInstance; every property is settable and none is checked, so an unset
        /// list or object stays null.
        /// </summary>
        public class ConfigData
        {
            public string MessageOfTheDay { get; set; }
            public string CdnBaseUri { get; set; }
            public List<LevelProgressionEntry>
            LevelProgressionMaps { get; set; }
            public MatchmakingConfigParams MatchmakingParams { get; set; }

            /// <summary>
            /// Set from ProgressionManager.DailyObjectivesInstance when configInstance is built;
            /// only the array reference is stored, so reassigning that field later does not reach
            /// here, while edits to the array's elements do.
            /// </summary>
            public ProgressionManager.Objective[][] DailyObjectives { get; set; }

            public List<ConfigTableEntry> ConfigTable { get; set; }

            public photonConfig PhotonConfig { get; set; }
        }

        public class AmplitudeData
        {
            public string AmplitudeKey { get; set; }
        }
        public class MatchmakingConfigParams
        {
            /// <summary>
            /// configInstance sets this to 1.0f and PreferEmptyRoomsFrequency to 0.0f; no range or
            /// sum is checked on either.
            /// </summary>
            public float PreferFullRoomsFrequency { get; set; }
            public float PreferEmptyRoomsFrequency { get; set; }
        }

        /// <summary>
        /// Settings under PhotonConfig; configInstance uses region "us" with CRC checks and tracing
        /// after disconnect both off.
        /// </summary>
        public class photonConfig
        {
            public string CloudRegion { get; set; }
            public bool CrcCheckEnabled { get; set; }
            public bool EnableServerTracingAfterDisconnect { get; set; }
        }

        public class LevelProgressionEntry
        {
            public int Level { get; set; }
            public int RequiredXp { get; set; }

        }

        /// <summary>
        /// One row of ConfigTable; since Value is a string, numeric settings such as
        /// Gift.DropChance must be parsed back by readers.
        /// </summary>
        public class ConfigTableEntry
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

    }
}
