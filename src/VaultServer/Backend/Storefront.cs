/*
 * Serves a local store and currency wallet. Balances for all currency types live in one binary
 * save record: LoadBalances reads it, SaveBalance rewrites it whole, and AddBalance and buyItem
 * both load, change and save through that pair. GiftDropStoreResponse downloads a storefront's
 * item list as JSON, may add clothing items to the Watch store for a developer profile, and caches
 * the result in StorefrontRotation. buyItem must run after that fetch for the same storefront
 * type, because it takes the item and its price from the cached store before charging the balance.
 */
using Newtonsoft.Json;
using TorteTor.VaultServer.BackendData;
using static TorteTor.VaultServer.BackendData.GiftDrops;
using static TorteTor.VaultServer.BackendData.Gifts;
using static TorteTor.VaultServer.BackendData.OutfitItems;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace TorteTor.VaultServer.Backend
{
    public class Storefront
    {
        /// <summary>
        /// Members without an explicit value count up from the one before, so AllNUXChallenges is
        /// 11, LostGame 1001, WonGameRateLimited 1002 and WonGamePartial 1003.
        /// </summary>
        public enum BalanceRewardTypes
        {
            Invalid,
            DirectBalanceWithMultiplier,
            FromGiftBox,
            NUXChallenge = 10,
            AllNUXChallenges,
            DailyChallenge = 100,
            AllDailyChallenges = 101,
            FinishActivity = 200,
            RecRoyaleMatchFinished = 250,
            ChecklistCredit = 303,
            WonGame = 1000,
            LostGame,
            WonGameRateLimited,
            WonGamePartial,
            LevelUp = 1100,
            Registered = 1200
        }
        public class RewardBalanceModificationDTO
        {
            public BalanceRewardTypes BalanceAddType { get; set; }

            public int BaseAward { get; set; }
            public int BonusAward { get; set; }
            public int RateLimit { get; set; }
            public int CurrentCount { get; set; }
            public int Total { get; set; }

            public bool BalanceInGiftBox { get; set; }

            /// <summary>
            /// Puts newBalance into both BaseAward and Total, with no bonus, rate limit or count,
            /// and always marks the award as sitting in a gift box.
            /// </summary>
            public static RewardBalanceModificationDTO CreateResponse(BalanceRewardTypes brt, int newBalance)
            {
                return new RewardBalanceModificationDTO
                {
                    BalanceAddType = brt,
                    BaseAward = newBalance,
                    BonusAward = 0,
                    RateLimit = 0,
                    CurrentCount = 0,
                    Total = newBalance,
                    BalanceInGiftBox = true
                };
            }
        }

        public class CurrencyResponse
        {
            //0  invalid
            //1  LaserTagTickets
            //2  RecCenterTokens
            //100 LostSkullsGold
            //200 RecRoyale_Season1

            public long Balance { get; set; }
            public CurrencyTypes CurrencyType { get; set; }

            /// <summary>
            /// Reads the balance from the save when constructed, so each instance is a snapshot and
            /// does not follow later changes.
            /// </summary>
            public CurrencyResponse(CurrencyTypes type)
            {
                this.Balance = LoadBalances(type);
                this.CurrencyType = type;
            }
        }
        /// <summary>
        /// These numbers are the keys written as Int32 into the balance save, so renumbering one
        /// would map an existing saved balance to a different currency.
        /// </summary>
        public enum CurrencyTypes
        {
            Invalid,
            LaserTagTickets,
            RecCenterTokens,
            LostSkullsGold = 100,
            RecRoyale_Season1 = 200
        }
        /// <summary>
        /// Starts every known currency at zero and lays each saved record over it, so a currency
        /// with no record reads as 0. A value that is neither one of the five defaults nor in the
        /// save makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static long LoadBalances(CurrencyTypes ctt)
        {
            Dictionary<CurrencyTypes, long> balances = new Dictionary<CurrencyTypes, long>
            {
                { CurrencyTypes.Invalid, 0 },
                { CurrencyTypes.LaserTagTickets, 0 },
                { CurrencyTypes.RecCenterTokens, 0 },
                { CurrencyTypes.LostSkullsGold, 0 },
                { CurrencyTypes.RecRoyale_Season1, 0 }
            };

            if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.Storefronts))
            {

                using (BinaryReader reader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.Storefronts))))
                {
                    // Records are 12 bytes each, a 4-byte currency type then an 8-byte balance,
                    // read until the stream ends. A later record for the same currency overwrites
                    // an earlier one, and a truncated last record throws EndOfStreamException.
                    while (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        CurrencyTypes CurrencyType = (CurrencyTypes)reader.ReadInt32();
                        long Balance = reader.ReadInt64();
                        balances[CurrencyType] = Balance;
                    }
                }
            }
            return balances[ctt];
        }

        /// <summary>
        /// Each starting value comes from its own LoadBalances call, so the save is read five
        /// times. Only these five currencies are written back, giving a 60-byte record.
        /// </summary>
        public static void SaveBalance(CurrencyTypes ct, long Balance)
        {
            Dictionary<CurrencyTypes, long> balances = new Dictionary<CurrencyTypes, long>
            {
                { CurrencyTypes.Invalid, LoadBalances(CurrencyTypes.Invalid) },
                { CurrencyTypes.LaserTagTickets, LoadBalances(CurrencyTypes.LaserTagTickets) },
                { CurrencyTypes.RecCenterTokens, LoadBalances(CurrencyTypes.RecCenterTokens) },
                { CurrencyTypes.LostSkullsGold, LoadBalances(CurrencyTypes.LostSkullsGold) },
                { CurrencyTypes.RecRoyale_Season1, LoadBalances(CurrencyTypes.RecRoyale_Season1) }
            };

            balances[ct] = Balance;

            byte[] buffer;
            using (var memory_stream = new MemoryStream())
            {
                using (var writer = new BinaryWriter(memory_stream))
                {
                    foreach (KeyValuePair<CurrencyTypes, long> balance in balances)
                    {
                        writer.Write((Int32)balance.Key);
                        writer.Write(balance.Value);
                    }
                }
                // ToArray runs after the writer's using block so the writer has flushed everything
                // into the stream; MemoryStream still allows ToArray once closed.
                buffer = memory_stream.ToArray();
            }
            // Now 'buffer' contains the bytes of the stream...

            LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.Storefronts, buffer);
        }
        /// <summary>
        /// The numeric value picks the JSON file downloaded for the storefront, so RecRoyale
        /// fetches StoreFront200.json.
        /// </summary>
        public enum StoreFrontTypes
        {
            None,
            LaserTag,
            RecCenter,
            Watch,
            Quest_LostSkulls = 100,
            RecRoyale = 200,
            Cafe = 300,
            Paintball = 400
        }
        /// <summary>
        /// Static cache of the latest fetched store per storefront type, shared by all callers;
        /// GiftDropStoreResponse fills it and buyItem reads it.
        /// </summary>
        public static Dictionary<StoreFrontTypes, GiftDropStore> StorefrontRotation = new Dictionary<StoreFrontTypes, GiftDropStore>();
        public class GiftDropStore
        {
            public StoreFrontTypes StorefrontType { get; set; }
            public DateTime NextUpdate { get; set; }
            public List<StoreItem> StoreItems { get; set; }

            /// <summary>
            /// Keeps the last item whose PurchasableItemId matches and returns its first price
            /// truncated to int, or 10 when nothing matches. A matching item with an empty Prices
            /// list throws ArgumentOutOfRangeException.
            /// </summary>
            public int GetItemPrice(int id)
            {
                int returnCost = 10;

                foreach (StoreItem storeItem in StoreItems) 
                {
                    if (storeItem.PurchasableItemId == id)
                    {
                        returnCost = (int)storeItem.Prices[0].Price;
                    }
                }
                

                return returnCost;
            }
            
            /// <summary>
            /// Same last-match scan as GetItemPrice; returns the matching item's first gift drop,
            /// or a new GiftDrop when nothing matches.
            /// </summary>
            public GiftDrop GetGiftDrop(int id)
            {
                GiftDrop giftDropOut = new GiftDrop();
                foreach (StoreItem storeItem in StoreItems) {
                    if (storeItem.PurchasableItemId == id) 
                    {
                        giftDropOut = storeItem.GiftDrops[0];
                    }
                }
                return giftDropOut;
            }
        }

        public class StoreItem
        {
            public int PurchasableItemId { get; set; }
            public GiftTypes Type { get; set; }
            public bool IsFeatured { get; set; }
            
            public List<StorePrice> Prices { get; set; }
            public List<GiftDrop> GiftDrops { get; set; }
        }

        public class StorePrice
        {
            public Storefront.CurrencyTypes CurrencyType { get; set; }
            public long Price { get; set; }

            public StorePrice(CurrencyTypes ct, long price)
            {
                this.CurrencyType = ct;
                this.Price = price;
            }
        }
        public static GiftDropStore GiftDropStoreResponse(StoreFrontTypes sft)
        {
            GiftDropStore giftDropStoreResp = new GiftDropStore
            {
                StorefrontType = sft,
                NextUpdate = GetNextWeekday(DateTime.Now, DayOfWeek.Wednesday),
                StoreItems = new List<StoreItem>()
            };


            using (WebClient wc = new WebClient())
            {
                // The base URL and file name are joined by plain concatenation, so the base must
                // already end with a separator. A failed download throws WebException out of this
                // method.
                string json = wc.DownloadString($"{VaultConfig.ContentBaseURL}StoreFront{(int)sft}.json");

                giftDropStoreResp = JsonConvert.DeserializeObject<GiftDropStore>(json);
            }

            
            if (sft == StoreFrontTypes.Watch)
            {
                // Only the first local profile is checked. For a developer profile, outfitDatas is
                // reloaded from Items.json in the working directory, and each entry becomes a
                // clothing item priced at 10 RecCenterTokens, with its gift drop ID used as the
                // purchasable ID.
                if(Profiles.localProfilesInstance[0].Developer)
                {
                    OutfitItems.outfitDatas = JsonConvert.DeserializeObject<Dictionary<string, OutfitData>>(File.ReadAllText("Items.json"));

                    foreach (KeyValuePair<string, OutfitItems.OutfitData> od in OutfitItems.outfitDatas)
                    {
                        GiftDrop gifD = GiftDrops.GetGiftDropByName(od.Key, GiftDrops.GiftDropType.Clothing);

                        StoreItem storeItem = new StoreItem
                        {
                            PurchasableItemId = gifD.GiftDropId,
                            Type = GiftTypes.GiftDrop,
                            IsFeatured = false,
                            GiftDrops = new List<GiftDrop> { gifD}
                        };

                        storeItem.Prices = new List<StorePrice> { new StorePrice(CurrencyTypes.RecCenterTokens, 10) };

                        giftDropStoreResp.StoreItems.Add(storeItem);
                    }
                }
            }
            // Add throws on a key that is already present, so the old entry is removed first to
            // let a refetch replace it.
            if (StorefrontRotation.ContainsKey(sft)) { StorefrontRotation.Remove(sft); }
            StorefrontRotation.Add(sft, giftDropStoreResp);
            return giftDropStoreResp;
        }
        public class buyItemRequest
        {


            public StoreFrontTypes StorefrontType { get; set; }
            public long PurchasableItemId { get; set; }
            public CurrencyTypes CurrencyType { get; set; }
        }

        /// <summary>
        /// Looks the storefront up in StorefrontRotation, which throws KeyNotFoundException if it
        /// was never fetched. The price is found by the gift drop's GiftDropId, which equals the
        /// requested ID for the developer-added clothing. For example, a balance of 50 and a price
        /// of 10 saves and returns 40, together with the generated gift.
        /// </summary>
        public static BalanceUpdateData buyItem(string postData)
        {
            buyItemRequest data = JsonConvert.DeserializeObject<buyItemRequest>(postData);

            GiftDrop gd = Storefront.StorefrontRotation[data.StorefrontType].GetGiftDrop((int)data.PurchasableItemId);
            PlayerGift pg = Gifts.GenerateFromGiftdrop(gd);

            long newBalance = LoadBalances(data.CurrencyType);
            newBalance -= StorefrontRotation[data.StorefrontType].GetItemPrice(gd.GiftDropId);
            SaveBalance(data.CurrencyType, newBalance);

            return new BalanceUpdateData(pg, newBalance, data.CurrencyType);
        }

        public class BalanceUpdateData
        {
            public List<BalanceUpdatesData> BalanceUpdates { get; set; }
            public CurrencyTypes CurrencyType { get; set; }
            public long Balance { get; set; }

            /// <summary>
            /// Holds a single update marked OK whose data list contains only updatedata, along with
            /// the currency and its resulting balance.
            /// </summary>
            public BalanceUpdateData(object updatedata, long balance, CurrencyTypes ct)
            {
                BalanceUpdates = new List<BalanceUpdatesData>{ new BalanceUpdatesData()
                {
                    UpdateResponse = BalanceUpdateResults.OK,
                    Data = new List<object> { updatedata   }
                } };
                CurrencyType = ct;
                Balance = balance;
            }
        }
        public class BalanceUpdatesData
        {
            public BalanceUpdateResults UpdateResponse { get; set; }
            public List<object> Data { get; set; }
        }
        public enum BalanceUpdateResults
        {
            OK,
            TooManyRequests,
            NotEnoughCredit,
            AlreadyOwned,
            NoItemAvailable
        }

        /// <summary>
        /// Goes through a full load and rewrite of the balance record; a negative count lowers the
        /// balance.
        /// </summary>
        public static void AddBalance(CurrencyTypes currencyType, int count)
        {
            long currentBalance = LoadBalances(currencyType);
            currentBalance += count;
            SaveBalance(currencyType, currentBalance);

        }
        /// <summary>
        /// Keeps start's time of day. Going from a Friday (5) to a Wednesday (3) gives (3 - 5 + 7)
        /// % 7 = 5 days ahead; when start already falls on that day, start itself is returned.
        /// </summary>
        public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
        {
            // The (... + 7) % 7 ensures we end up with a value in the range [0, 6]
            int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
            return start.AddDays(daysToAdd);
        }
        

    }
}
