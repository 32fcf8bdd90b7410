/*
 * Reads and writes save data as raw bytes with no format of its own. A missing file should be
 * checked with ContainsSaveDataType first, since File.ReadAllBytes throws on it.
 */
using System.IO;

namespace TorteTor.VaultServer.BackendData
{
    /// <summary>
    /// One file a type under VaultConfig.ServerProfilesPath, holding the bytes it was last given.
    /// </summary>
    class LocalSaveData
    {
        public enum SaveDataType
        {
            Profile,
            PlayerSettings,
            Avatar,
            SavedOutfits,
            Items,
            DailyChallenges,
            Storefronts
        }

        static string SaveDataPath(SaveDataType type)
        {
            // The enum name becomes the file name, for example Storefronts gives Storefronts.dat,
            // joined to the folder with a backslash.
            return string.Format("{0}\\{1}.dat", VaultConfig.ServerProfilesPath, type);
        }

        public static bool ContainsSaveDataType(SaveDataType type)
        {
            return File.Exists(SaveDataPath(type));
        }

        public static byte[] LoadConfigData(SaveDataType type)
        {
            return File.ReadAllBytes(SaveDataPath(type));
        }

        public static void SaveConfigData(SaveDataType type, byte[] data)
        {
            // Creating the folder first lets the first save succeed when no folder exists yet;
            // CreateDirectory does nothing if it already exists.
            Directory.CreateDirectory(VaultConfig.ServerProfilesPath);
            File.WriteAllBytes(SaveDataPath(type), data);
        }
    }
}
