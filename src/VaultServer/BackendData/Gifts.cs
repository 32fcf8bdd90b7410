/*
 * Keeps the player's unopened gifts in memory and opens them. A gift is made either straight from
 * a given drop or, for a gift request, from the first outfit in Items.json that the wardrobe
 * lacks. Both paths go through AddGift, which numbers the gift from a static counter and appends
 * it to the shared list. ConsumeGift removes a gift by Id and passes its contents to the wardrobe,
 * the consumables or the storefront balance.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorteTor.VaultServer.Backend;
using static TorteTor.VaultServer.BackendData.GiftDrops;

namespace TorteTor.VaultServer.BackendData
{
    public class Gifts
    {
        public enum GiftTypes
        {
            GiftDrop
        }

        public class PlayerGift
        {
            public int Id { get; set; }
            public int GiftContext { get; set; }
            public string Message { get; set; }
            public string AvatarItemDesc { get; set; }
            public string ConsumableItemDesc { get; set; }
            public Storefront.CurrencyTypes CurrencyType { get; set; }
            public int Currency { get; set; }
        }

        /// <summary>
        /// The player's unopened gifts. They live in memory only, like a bought item.
        /// </summary>
        public static List<PlayerGift> PlayerGiftsInstance = new List<PlayerGift>();
        /// <summary>
        /// The counter is pre-incremented, so ids run 1, 2, 3 and are not reused after a gift is
        /// opened.
        /// </summary>
        static int lastGiftId = 0;

        static PlayerGift AddGift(int giftContext, string message, GiftDrop giftDrop)
        {
            PlayerGift gift = new PlayerGift
            {
                Id = ++lastGiftId,
                GiftContext = giftContext,
                Message = message,
                AvatarItemDesc = giftDrop.AvatarItemDesc,
                ConsumableItemDesc = giftDrop.ConsumableItemDesc,
                CurrencyType = giftDrop.CurrencyType,
                Currency = giftDrop.Currency
            };
            PlayerGiftsInstance.Add(gift);
            return gift;
        }

        public static PlayerGift GenerateFromGiftdrop(GiftDrop giftDrop)
        {
            return AddGift(0, "", giftDrop);
        }

        /// <summary>
        /// The form holds GiftContext, IsGameGift and an optional Message. The gift holds an outfit
        /// of Items.json that the player does not own yet, or 10 RecCenterTokens once every one
        /// is owned.
        /// </summary>
        public static PlayerGift GenerateFromGift(Dictionary<string, string> data)
        {
            // Reloads the outfit table from the working directory on each call and replaces
            // OutfitItems.outfitDatas for every later GetGiftDropByName. A missing file throws
            // before any gift is made.
            OutfitItems.outfitDatas = JsonConvert.DeserializeObject<Dictionary<string, OutfitItems.OutfitData>>(File.ReadAllText("Items.json"));
            // Outfits are tried in dictionary order and the first one not owned wins. The fallback
            // drop keeps GiftDropId 0.
            GiftDrop giftDrop = OutfitItems.outfitDatas.Keys
                .Select(name => GetGiftDropByName(name, GiftDropType.Clothing))
                .FirstOrDefault(drop => !Wardrobe.Items.OwnsItem(drop.AvatarItemDesc))
                ?? new GiftDrop { AvatarItemDesc = "", ConsumableItemDesc = "", CurrencyType = Storefront.CurrencyTypes.RecCenterTokens, Currency = 10 };

            string message;
            // A form without Message leaves message null, which becomes an empty string.
            // GiftContext must be present and numeric, or the lookup or the parse throws.
            data.TryGetValue("Message", out message);
            return AddGift(int.Parse(data["GiftContext"]), message ?? "", giftDrop);
        }

        /// <summary>
        /// Opens the gift with the form's Id and grants what it holds. An unknown Id changes
        /// nothing.
        /// </summary>
        public static void ConsumeGift(Dictionary<string, string> data)
        {
            PlayerGift gift = PlayerGiftsInstance.Find(g => g.Id == int.Parse(data["Id"]));
            if (gift == null)
            {
                Console.WriteLine("[Gifts] No unopened gift has the Id " + data["Id"] + ".");
                return;
            }

            // The gift is removed before its contents are granted. One gift can carry an item, a
            // consumable and currency at once, and each non-empty part is granted.
            PlayerGiftsInstance.Remove(gift);
            if (!string.IsNullOrEmpty(gift.AvatarItemDesc))
            {
                Wardrobe.Items.AddItems(gift.AvatarItemDesc, 0);
            }
            if (!string.IsNullOrEmpty(gift.ConsumableItemDesc))
            {
                Consumables.AddConsumable(gift.ConsumableItemDesc);
            }
            if (gift.Currency != 0)
            {
                Storefront.AddBalance(gift.CurrencyType, gift.Currency);
            }
        }
    }
}
