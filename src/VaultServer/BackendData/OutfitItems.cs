using System.Collections.Generic;

namespace TorteTor.VaultServer.BackendData
{
    partial class OutfitItems
    {
        /// <summary>
        /// Static and uninitialized here: each table stays null until assigned elsewhere in the
        /// class.
        /// </summary>
        public static Dictionary<string, OutfitData> outfitDatas;
        public static Dictionary<string, OutfitData> hairOutfitDatas;
        public static Dictionary<string, OutfitData> alreadyOwnedItems;
    }
}
