/*
 * Holds the player's current avatar outfit and a list of saved outfits in static caches. Each
 * cache is loaded from its own binary save on first access through its property, and written back
 * in full whenever a JSON request sets it. Records are length-prefixed strings as written by
 * BinaryWriter, four per outfit and six per saved outfit, read back in the same field order.
 */
using System.Collections.Generic;
using System.IO;

namespace TorteTor.VaultServer.BackendData
{
    public class Avatars
    {
        public class Outfit 
        {
            public string OutfitSelections { get; set; }
            public string HairColor { get; set; }
            public string SkinColor { get; set; }
            public string FaceFeatures { get; set; }

        }

        /// <summary>
        /// Null until LoadOutfit or SetOutfit runs; PlayerOutfitInstance loads it on first read.
        /// </summary>
        private static Outfit outfit;

        private static List<SavedOutfit> savedOutfits;

        public static List<SavedOutfit> SavedOutfits
        { 
            get 
            {
                if (savedOutfits == null) 
                {
                    LoadSavedOutfits();
                }
                return savedOutfits;
            }
        }

        public static Outfit PlayerOutfitInstance
        {
            get
            {
                if (outfit == null)
                {
                    LoadOutfit();
                }
                return outfit;
            }
        }

        public static void LoadOutfit()
        {
            // With no avatar save, all four fields become empty strings rather than null, so
            // SaveOutfit can later write them.
            Outfit loadedOutfit = new Outfit();
            if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.Avatar)) 
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.Avatar))))
                {
                    loadedOutfit.OutfitSelections = reader.ReadString();
                    loadedOutfit.HairColor = reader.ReadString();
                    loadedOutfit.SkinColor = reader.ReadString();
                    loadedOutfit.FaceFeatures = reader.ReadString();
                }
            }
            else
            {
                //if there is no avatar config saved
                loadedOutfit = new Outfit
                {
                    OutfitSelections = "",
                    HairColor = "",
                    SkinColor = "",
                    FaceFeatures = ""
                };

            }
            outfit = loadedOutfit;
        }

        /// <summary>
        /// Replaces the cached outfit with the posted JSON and saves it at once. BinaryWriter
        /// rejects a null string with ArgumentNullException, so all four fields must be present in
        /// the JSON for the save to succeed.
        /// </summary>
        public static void SetOutfit(string postData) 
        {
            outfit = Newtonsoft.Json.JsonConvert.DeserializeObject<Outfit>(postData);
            SaveOutfit();
        }
        
        public static void LoadSavedOutfits() 
        {
            // Starts from an empty list, so a missing save yields no saved outfits. Each record is
            // six strings in Slot, PreviewImageName, outfit, hair, skin, face order, read until
            // the stream ends.
            savedOutfits = new List<SavedOutfit>();
            if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.SavedOutfits))
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.SavedOutfits))))
                {
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {

                        SavedOutfit so = new SavedOutfit();
                        so.Slot = reader.ReadString();
                        so.PreviewImageName = reader.ReadString();
                        so.OutfitSelections = reader.ReadString();
                        so.HairColor = reader.ReadString();
                        so.SkinColor = reader.ReadString();
                        so.FaceFeatures = reader.ReadString();
                        savedOutfits.Add(so);
                    }
                }
            }
        }
        /// <summary>
        /// Writes the cached field directly in the order LoadSavedOutfits reads. SetSavedOutfit
        /// fills that field first by reading SavedOutfits.
        /// </summary>
        public static void SaveSavedOutfits() 
        {
            byte[] buffer;
            using (var memory_stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memory_stream))
                {

                    foreach (SavedOutfit so in savedOutfits) 
                    {
                        writer.Write(so.Slot);
                        writer.Write(so.PreviewImageName);
                        writer.Write(so.OutfitSelections);
                        writer.Write(so.HairColor);
                        writer.Write(so.SkinColor);
                        writer.Write(so.FaceFeatures);
                    }

                }
                buffer = memory_stream.ToArray();
            }
            LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.SavedOutfits, buffer);

        }

        public class SavedOutfit
        {
            public string Slot { get; set; }
            public string PreviewImageName { get; set; }
            public string OutfitSelections { get; set; }
            public string HairColor { get; set; }
            public string SkinColor { get; set; }
            public string FaceFeatures { get; set; }
        }

        /// <summary>
        /// Removes any entry with the same slot and appends the new one, so an updated slot moves
        /// to the end of the list before the whole list is saved.
        /// </summary>
        public static void SetSavedOutfit(string postData) 
        {
            SavedOutfit so = Newtonsoft.Json.JsonConvert.DeserializeObject<SavedOutfit>(postData);

            for (int i = 0; i < SavedOutfits.Count; i++)
            {
                if (so.Slot == SavedOutfits[i].Slot)
                {
                    SavedOutfits.RemoveAt(i);
                }
            }
            SavedOutfits.Add(so);
            SaveSavedOutfits();
        }

        public static void SaveOutfit()
        {
            byte[] buffer;
            using (var memory_stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memory_stream))
                {
                    writer.Write(outfit.OutfitSelections);
                    writer.Write(outfit.HairColor);
                    writer.Write(outfit.SkinColor);
                    writer.Write(outfit.FaceFeatures);
                }
                buffer = memory_stream.ToArray();
            }

            LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.Avatar, buffer);
        }
        public class Gift 
        {
            
        }
    }
}
