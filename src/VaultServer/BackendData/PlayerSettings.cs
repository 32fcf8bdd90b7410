/*
 * Keeps the player's settings as an in-memory list of string key-value pairs, persisted through
 * LocalSaveData under the PlayerSettings save type. The list is built lazily: the first read of
 * PlayerSettingsInstance calls LoadSettings, which either decodes stored bytes or falls back to
 * the defaults and writes them out at once. SetValue takes a JSON key-value object, updates or
 * appends one entry, and rewrites the whole list through SaveSettings, which uses the same binary
 * layout that LoadSettings reads.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorteTor.VaultServer.BackendData
{
    internal class PlayerSettings
    {
        
        #region Internal Variables
        /// <summary>
        /// Defaults used when no settings have been saved yet; numeric values are held as their
        /// string form, e.g. QualitySettings as "2".
        /// </summary>
        static List<Generic.RecNetKeyValue> defaultSettingsInstance = new List<Generic.RecNetKeyValue>()
        {
            new Generic.RecNetKeyValue{ Key = "MOD_BLOCKED_TIME", Value = 0.0f.ToString() },
            new Generic.RecNetKeyValue{ Key = "MOD_BLOCKED_DURATION", Value = 0.0f.ToString() },
            new Generic.RecNetKeyValue{ Key = "PlayerSessionCount", Value = 0.0f.ToString() },
            new Generic.RecNetKeyValue{ Key = "ShowRoomCenter", Value = 1.0f.ToString() },
            new Generic.RecNetKeyValue{ Key = "QualitySettings", Value = 2.ToString() },
        };

        /// <summary>
        /// Null until first loaded; LoadSettings replaces it wholesale, so references taken earlier
        /// keep pointing at the old list.
        /// </summary>
        static List<Generic.RecNetKeyValue> playerSettingsInstance;
        /// <summary>
        /// Loads lazily on first access.
        /// </summary>
        public static List<Generic.RecNetKeyValue> PlayerSettingsInstance
        {
            get
            {
                if (playerSettingsInstance == null)
                {
                    LoadSettings();
                }
                return playerSettingsInstance;
            }
        }
        #endregion

        #region Save and Load functions
        public static void LoadSettings()
        {
            playerSettingsInstance = new List<Generic.RecNetKeyValue>();
            if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.PlayerSettings))
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.PlayerSettings))))
                {
                    // Pairs are read until the stream ends, each as two length-prefixed strings in
                    // Key then Value order, matching SaveSettings; a trailing half pair would make
                    // ReadString throw.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        Generic.RecNetKeyValue newItem = new Generic.RecNetKeyValue();
                        newItem.Key = reader.ReadString();
                        newItem.Value = reader.ReadString();
                        playerSettingsInstance.Add(newItem);
                    }
                }
            }
            else
            {
                // The defaults list itself becomes the live list, not a copy, so later SetValue
                // changes also show up in defaultSettingsInstance.
                playerSettingsInstance = defaultSettingsInstance;
                SaveSettings();
            }
        }

        public static void SaveSettings()
        {
            byte[] data;
            using (MemoryStream stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    // Reads the field rather than the property, so LoadSettings must have run
                    // first; SetValue ensures this by going through PlayerSettingsInstance.
                    foreach (var value in playerSettingsInstance)
                    {
                        writer.Write(value.Key);
                        writer.Write(value.Value);
                    }
                }
                // ToArray is taken after the writer is disposed so its buffered output is flushed;
                // a MemoryStream still allows ToArray once closed.
                data = stream.ToArray();
            }
            LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.PlayerSettings, data);
        }
        #endregion

        #region API call functions
        public static void SetValue(string jsonData)
        {
            if(jsonData == "")
            {
                Console.WriteLine("[Settings][Set] Json Data is empty.");
                return;
            }

            // Expects one object with Key and Value, e.g. {"Key":"QualitySettings","Value":"3"};
            // the first entry whose Key matches gets the new Value and later duplicates are
            // untouched, otherwise the pair is appended. Either way the full list is saved again.
            Generic.RecNetKeyValue newValues = JsonConvert.DeserializeObject<Generic.RecNetKeyValue>(jsonData);
            for(int i = 0; i < PlayerSettingsInstance.Count; i++)
            {
                if (PlayerSettingsInstance[i].Key == newValues.Key)
                {
                    PlayerSettingsInstance[i].Value = newValues.Value;
                    SaveSettings();
                    return;
                }
            }

            PlayerSettingsInstance.Add(newValues);
            SaveSettings();
        }
        #endregion
    }
}
