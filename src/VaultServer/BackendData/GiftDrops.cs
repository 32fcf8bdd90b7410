/*
 * Turns an entry of OutfitItems.outfitDatas into a clothing gift drop. Gifts uses these drops both
 * to find an unowned outfit and to build the gift it stores.
 */
using TorteTor.VaultServer.Backend;

namespace TorteTor.VaultServer.BackendData
{
    public class GiftDrops
    {
        public enum GiftDropType
        {
            Clothing
        }

        public class GiftDrop
        {
            public int GiftDropId { get; set; }
            public string FriendlyName { get; set; }
            public string AvatarItemDesc { get; set; }
            public string ConsumableItemDesc { get; set; }
            public Storefront.CurrencyTypes CurrencyType { get; set; }
            public int Currency { get; set; }
        }

        /// <summary>
        /// The gift drop of the outfit with that name in OutfitItems.outfitDatas. Its avatar item
        /// is the outfit's four GUIDs joined by commas.
        /// </summary>
        public static GiftDrop GetGiftDropByName(string name, GiftDropType type)
        {
            // Indexing the dictionary throws KeyNotFoundException for an unknown name, and the
            // type argument is never read.
            OutfitItems.OutfitData outfit = OutfitItems.outfitDatas[name];
            // An empty consumable and a Currency of 0 make Gifts.ConsumeGift grant only the avatar
            // item.
            return new GiftDrop
            {
                GiftDropId = outfit.ID,
                FriendlyName = name,
                AvatarItemDesc = string.Join(",", outfit.prefabGUID, outfit.maskGUID, outfit.decalGUID, outfit.swatchGUID),
                ConsumableItemDesc = "",
                CurrencyType = Storefront.CurrencyTypes.Invalid,
                Currency = 0
            };
        }
    }
}
