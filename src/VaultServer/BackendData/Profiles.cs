/*
 * Builds the local player's profile and keeps it as the first entry of a static list, persisted
 * through LocalSaveData under the Profile save type. ReadLocalProfileData must run before
 * SaveLocalProfileData, since saving reads element 0 of that list. Loading decodes a fixed binary
 * record, reconciles its Id with a number derived from the Windows MachineGuid registry value, and
 * writes the result back; without saved data a default level-1 profile is built in memory.
 * GetMachineProfileID supplies that machine-derived number.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;

namespace TorteTor.VaultServer.BackendData
{
    public class Profiles
    {
        #region Default Values
        public static List<string> DefaultProfileNames = new List<string>()
        {
            "CrazyCow",
            "SmallFox",
            "BigDog",
        };
        #endregion

        #region Profile data
        public class LocalProfileData
        {
            public ulong Id { get; set; }
            public string DisplayName { get; set; }
            public string Username { get; set; }
            public int Level { get; set; }
            public int XP { get; set; }
            public bool Developer { get; set; }
        }

        /// <summary>
        /// Reset by each ReadLocalProfileData call, which adds exactly one profile; the code here
        /// only reads index 0.
        /// </summary>
        public static List<LocalProfileData> localProfilesInstance { get; set; }
        #endregion

        #region Public Functions
        public static void ReadLocalProfileData()
        {

            localProfilesInstance = new List<LocalProfileData>();
            LocalProfileData currentProfile = new LocalProfileData();

            if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.Profile))
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.Profile))))
                {
                    // Field order here must match SaveLocalProfileData: an 8-byte Id, Username and
                    // DisplayName as length-prefixed strings, then two 32-bit ints and a bool.
                    currentProfile.Id = reader.ReadUInt64();
                    currentProfile.Username = reader.ReadString();
                    currentProfile.DisplayName = reader.ReadString();
                    currentProfile.Level = reader.ReadInt32();
                    currentProfile.XP = reader.ReadInt32();
                    currentProfile.Developer = reader.ReadBoolean();
                }

                ulong testID = GetMachineProfileID();
                // A stored Id that differs from the machine-derived one is overwritten, except a
                // stored Id of 2, which is kept as it is.
                if (currentProfile.Id != testID && currentProfile.Id != 2UL)
                {
                    currentProfile.Id = testID;
                }

                // If either name equals "ReservedUser", the process ends with exit code 1 before
                // the profile is added to the list or saved.
                if(currentProfile.Username == "ReservedUser" || currentProfile.DisplayName == "ReservedUser")
                {
                    currentProfile.Username= string.Format("{0}", currentProfile.Id);
                    currentProfile.DisplayName = string.Format("{0}", currentProfile.Id);
                    Environment.Exit(1);
                }

                localProfilesInstance.Add(currentProfile);
                // The loaded profile is written back straight away so any Id replacement above is
                // persisted.
                SaveLocalProfileData();
            }
            else
            {
                // This default profile is not saved here; it reaches storage when
                // SaveLocalProfileData is next called.
                currentProfile.Id = GetMachineProfileID();
                currentProfile.Username = "Player";
                currentProfile.DisplayName = "Player";
                currentProfile.Level = 1;
                currentProfile.XP = 0;
                currentProfile.Developer = false;
                localProfilesInstance.Add(currentProfile);
            }
        }

        public static void SaveLocalProfileData()
        {
            byte[] data;
            using (MemoryStream stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(stream))
                {
                    writer.Write(localProfilesInstance[0].Id);
                    writer.Write(localProfilesInstance[0].Username);
                    writer.Write(localProfilesInstance[0].DisplayName);
                    writer.Write(localProfilesInstance[0].Level);
                    writer.Write(localProfilesInstance[0].XP);
                    writer.Write(localProfilesInstance[0].Developer);
                }
                data = stream.ToArray();
            }
            LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.Profile, data);
        }

        public static uint GetMachineProfileID()
        {
            string keyPath = @"SOFTWARE\Microsoft\Cryptography";
            string valueName = "MachineGuid";

            // The 64-bit registry view is opened explicitly so the same key is read whether the
            // process runs as 32- or 64-bit.
            using (RegistryKey localMachineX64View = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
            using (RegistryKey rk = localMachineX64View.OpenSubKey(keyPath))
                {
                    if (rk == null) throw new KeyNotFoundException(string.Format("Key Not Found: {0}", keyPath));

                    object guidValue = rk.GetValue(valueName);
                    if (guidValue == null) throw new IndexOutOfRangeException(string.Format("Index Not Found: {0}", valueName));

                    // Only the first dash-separated group of the GUID is kept and parsed as hex
                    // into a uint; e.g. a value starting "0000001f-" yields 31. A non-hex group
                    // makes Parse throw FormatException.
                    string[] strID = guidValue.ToString().Split('-');
                    return UInt32.Parse(strID[0], System.Globalization.NumberStyles.HexNumber);
                }
            }
        }
        #endregion
    }
}
