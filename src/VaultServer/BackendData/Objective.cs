/*
 * Keeps the daily objective state in a static in-memory instance and persists it as a binary blob
 * through LocalSaveData. The ObjectiveProgressInstance getter loads the state on first use. Once a
 * date is known, the getter replaces the state with fresh zeroed entries whenever the stored
 * long-date string differs from today's. UpdateObjective merges a posted JSON entry into the list,
 * grants tokens through Storefront on a first rewarded completion, and saves. LoadObjectives and
 * SaveObjectives share one field order, so they must change together; groups are never saved and
 * are rebuilt on load.
 */
using Newtonsoft.Json;
using TorteTor.VaultServer.Backend;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using static TorteTor.VaultServer.Backend.Storefront;

namespace TorteTor.VaultServer.BackendData {
    public class Objective {
        public class ObjectiveProgress {
            public List<ObjectiveEntry> Objectives { get; set; }
            public List<ObjectiveGroup> ObjectiveGroups { get; set; }
        }
        /// <summary>
        /// One objective's state. Its properties are also the JSON shape UpdateObjective reads, and
        /// SaveObjectives writes them as 4+4+4+4+1+1 = 18 bytes per entry.
        /// </summary>
        public class ObjectiveEntry {
            public int Index { get; set; }
            public int Group { get; set; }
            public float Progress { get; set; }
            public float VisualProgress { get; set; }
            public bool IsCompleted { get; set; }
            public bool IsRewarded { get; set; }
        }
        /// <summary>
        /// Groups are never persisted; LoadObjectives and ResetObjectives build this list in code.
        /// </summary>
        public class ObjectiveGroup {
            public int Group { get; set; }
            public bool IsCompleted { get; set; }
            public string ClearedAt { get; set; }
        }

        /// <summary>
        /// The long date ("D" format) that the loaded progress belongs to. It stays null until
        /// LoadObjectives reads a save or ResetObjectives runs, and the getter skips its date check
        /// while it is null.
        /// </summary>
        private static string currentObjectiveDate = null;
        /// <summary>
        /// Shared by every static method here; UpdateObjective and IsObjectiveCompleted reach it
        /// through the getter so it is loaded first.
        /// </summary>
        private static ObjectiveProgress objectiveProgressInstance = null;
        public static ObjectiveProgress ObjectiveProgressInstance {
            get {
                if (objectiveProgressInstance == null) {
                    Console.WriteLine("[BackEnd] Objective instance not initlaized, initilizing now.");
                    LoadObjectives();
                } else if (currentObjectiveDate != null) {
                    Console.WriteLine("[BackEnd][Get]Objective date does not equal current, resetting.");
                    // Comparing whole date strings means a change of day resets progress on the
                    // next access, even in the middle of a session.
                    if (currentObjectiveDate != DateTime.Now.ToString("D"))
                        ResetObjectives();
                }
                return objectiveProgressInstance;
            }
        }
        public static bool IsObjectiveCompleted(int index) {
            bool tmpReturn = false;

            // Each pass goes through the getter, so the date check runs on every iteration. With
            // duplicate indexes the last match wins, and an unknown index gives false.
            for (int i = 0; i < ObjectiveProgressInstance.Objectives.Count(); i++) {
                if (ObjectiveProgressInstance.Objectives[i].Index == index) {
                    tmpReturn = ObjectiveProgressInstance.Objectives[i].IsCompleted;
                }
            }

            return tmpReturn;
        }

        public static void LoadObjectives() {
            // re new the instance, no use in keeping old progress thats saved
            objectiveProgressInstance = new ObjectiveProgress();

            if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.DailyChallenges)) {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.DailyChallenges)))) {
                    // The save begins with the length-prefixed date string written by
                    // SaveObjectives.
                    currentObjectiveDate = reader.ReadString();
                    if (currentObjectiveDate != DateTime.Now.ToString("D")) {
                        Console.WriteLine("[BackEnd] Objective date does not equal current, resetting.");
                        // ResetObjectives replaces the instance created above and writes a new
                        // save, so the stale entries are never read.
                        ResetObjectives();
                    } else {
                        objectiveProgressInstance.Objectives = new List<ObjectiveEntry>();

                        // No entry count is stored, so records are read until the stream ends; a
                        // truncated trailing record makes a Read call throw EndOfStreamException.
                        while (reader.BaseStream.Position != reader.BaseStream.Length) {
                            ObjectiveEntry tmpEntry = new ObjectiveEntry();
                            tmpEntry.Index = reader.ReadInt32();
                            tmpEntry.Group = reader.ReadInt32();
                            tmpEntry.Progress = reader.ReadSingle();
                            tmpEntry.VisualProgress = reader.ReadSingle();
                            tmpEntry.IsCompleted = reader.ReadBoolean();
                            tmpEntry.IsRewarded = reader.ReadBoolean();
                            tmpEntry.VisualProgress = tmpEntry.Progress; // replace visual progress with actual progress
                            objectiveProgressInstance.Objectives.Add(tmpEntry);
                        }
                    }
                }
            } else {
                ResetObjectives();
            }

            // This runs after both branches, including a reset, so it replaces the group list
            // ResetObjectives built and leaves group 0 reported as completed after any load.
            objectiveProgressInstance.ObjectiveGroups = new List<ObjectiveGroup>();
            objectiveProgressInstance.ObjectiveGroups.Add(
            new ObjectiveGroup() {
                Group = 0,
                IsCompleted = true,
                ClearedAt = "2021-04-18T01:59:14.8642558Z"
            });
        }
        public static void ResetObjectives() {
            // Entries are listed in index order 2, 1, 0, and that order is what gets saved and
            // read back.
            objectiveProgressInstance = new ObjectiveProgress() {
                Objectives = new List<ObjectiveEntry>() {
                    new ObjectiveEntry() {
                        Index = 2,
                        Group = 0,
                        Progress = 0.0f,
                        VisualProgress = 0.0f,
                        IsCompleted = false,
                        IsRewarded = false,
                    },
                    new ObjectiveEntry() {
                        Index = 1,
                        Group = 0,
                        Progress = 0.0f,
                        VisualProgress = 0.0f,
                        IsCompleted = false,
                        IsRewarded = false,
                    },
                    new ObjectiveEntry() {
                        Index = 0,
                        Group = 0,
                        Progress = 0.0f,
                        VisualProgress = 0.0f,
                        IsCompleted = false,
                        IsRewarded = false,
                    }
                },
                ObjectiveGroups = new List<ObjectiveGroup>() {
                    new ObjectiveGroup() {
                        Group = 0,
                        IsCompleted = false,
                        ClearedAt = "2021-04-18T01:59:14.8642558Z"
                    }
                }
            };
            // Stamping the date before saving gives SaveObjectives a string to write and stops the
            // getter from resetting again today.
            currentObjectiveDate = DateTime.Now.ToString("D");
            SaveObjectives();
        }
        public static void SaveObjectives() {
            byte[] outputBuffer;
            using (var ms = new MemoryStream()) {
                using (BinaryWriter writer = new BinaryWriter(ms)) {
                    // The field order here must match the reads in LoadObjectives exactly.
                    writer.Write(currentObjectiveDate);
                    foreach (var entry in objectiveProgressInstance.Objectives) {
                        writer.Write(entry.Index);
                        writer.Write(entry.Group);
                        writer.Write(entry.Progress);
                        writer.Write(entry.VisualProgress);
                        writer.Write(entry.IsCompleted);
                        writer.Write(entry.IsRewarded);
                    }
                }
                // Disposing the writer closes ms, but MemoryStream.ToArray still returns the
                // written bytes after close.
                outputBuffer = ms.ToArray();
            }
            LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.DailyChallenges, outputBuffer);
        }
        public static ObjectiveEntry UpdateObjective(string postData) {
            // The posted entry replaces the stored one wholesale, so Progress, Group and the flags
            // all come from the client. Properties missing from the JSON keep their defaults (0 or
            // false).
            ObjectiveEntry newObjective = JsonConvert.DeserializeObject<ObjectiveEntry>(postData);

            // The matched entry is removed and re-appended at the end, so the loop later meets it
            // again. By then IsRewarded is true, so the reward is granted only once. If no entry
            // matches, nothing is added but the state is still saved.
            // The getter loads the saved progress, or resets it on a new day, before the update.
            List<ObjectiveEntry> objectives = ObjectiveProgressInstance.Objectives;
            for (int i = 0; i < objectives.Count(); i++) {
                if (objectives[i].Index == newObjective.Index) {
                    // The reward depends on the flags the client posts and on the stored entry, so a
                    // report that carries IsRewarded true, or of an entry already rewarded, earns nothing.
                    newObjective.IsRewarded |= objectives[i].IsRewarded;
                    objectives.RemoveAt(i);
                    if (newObjective.IsCompleted == true && newObjective.IsRewarded == false) {
                        // if this objective is complete but not rewarded, give the player a reward and mark it as rewarded.
                        newObjective.IsRewarded = true;
                        // Each first rewarded completion adds 10 tokens, for example when the
                        // client posts IsCompleted true for a stored entry that has not been
                        // rewarded.
                        Storefront.AddBalance(CurrencyTypes.RecCenterTokens, 10);
                    }
                    objectives.Add(newObjective);
                }
            }

            SaveObjectives();
            // The returned object is the one now stored in the list, and its IsRewarded reflects
            // any reward granted.
            return newObjective;
        }
    }
}
