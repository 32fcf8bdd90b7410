using System.Collections.Generic;

namespace TorteTor.VaultServer.BackendData
{
    partial class OutfitItems
    {
        /// <summary>
        /// Static and uninitialized here: each table stays null until another class assigns it.
        /// </summary>
        public static Dictionary<string, OutfitData> outfitDatas;
        public static Dictionary<string, OutfitData> hairOutfitDatas;
        public static Dictionary<string, OutfitData> alreadyOwnedItems;
    }
}
