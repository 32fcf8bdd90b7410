/*
 * Exercises storefronts, balances, gifts and consumables through small helpers that each wrap one
 * endpoint. A gift comes from Buy or Generate and is then listed by Gifts. Consume opens it by Id,
 * after which its item shows among owned items or its tokens are added to the balance. The program
 * and its save data are shared by the whole class, so ownership and balances carry over between
 * tests. Most checks therefore compare values before and after an action rather than fixed values.
 */
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using Xunit;

namespace TorteTor.Tests
{
    public class StoreTests : IClassFixture<VaultProgram>
    {
        readonly VaultProgram program;

        public StoreTests(VaultProgram program)
        {
            this.program = program;
            // xUnit builds a new instance for each test, so every test starts with this login.
            program.Get("/api/platformlogin/v1/getcachedlogins");
        }

        /// <summary>
        /// Returns the PurchasableItemIds in the order the store lists them.
        /// </summary>
        int[] StoreItemIds(int store)
        {
            return program.GetJson("/api/storefronts/v3/giftdropstore/" + store)["StoreItems"].Select(item => (int)item["PurchasableItemId"]).ToArray();
        }

        long Balance(int currency)
        {
            return (long)program.GetJson("/api/storefronts/v3/balance/" + currency)["Balance"];
        }

        JToken Gifts()
        {
            return program.GetJson("/api/avatar/v2/gifts");
        }

        JToken Buy(int store, int item)
        {
            // The store is listed, and the result dropped, before the purchase is posted.
            StoreItemIds(store);
            // Always pays with currency 2, the one Balance(2) reads. Returns the first Data entry
            // of the first balance update, which the tests treat as the gift received.
            return program.PostJson("/api/storefronts/v1/buyItem", $"{{\"StorefrontType\":{store},\"PurchasableItemId\":{item},\"CurrencyType\":2}}")["BalanceUpdates"][0]["Data"][0];
        }

        JToken Generate()
        {
            // A form-encoded body, in which '+' decodes to a space, so the message reads "For
            // you".
            return program.PostJson("/api/avatar/v2/gifts/generate", "GiftContext=2&IsGameGift=true&Message=For+you");
        }

        void Consume(JToken gift)
        {
            // Sends the gift's Id as form data; an Id the server does not know leaves everything
            // unchanged, as a test below checks.
            program.Post("/api/avatar/v2/gifts/consume", "Id=" + gift["Id"]);
        }

        [Fact]
        public void StoreListsItsItemsAndTheWatchListsTheCatalogueForADeveloper()
        {
            Assert.Equal(new[] { 201, 202 }, StoreItemIds(2));
            // Store 3 is empty before the profile below exists.
            Assert.Empty(StoreItemIds(3));

            Directory.CreateDirectory(program.PlayersPath);
            // Writes the profile field by field in BinaryWriter's format: an 8-byte unsigned
            // value, two strings each prefixed with its length, two ints and a bool.
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(program.PlayersPath, "Profile.dat"))))
            {
                writer.Write(2UL);
                writer.Write("Dev");
                writer.Write("Dev");
                writer.Write(1);
                writer.Write(0);
                writer.Write(true);
            }
            // Logging in again makes the server pick up the profile that was just written before
            // store 3 is listed.
            program.Get("/api/platformlogin/v1/getcachedlogins");
            JToken watch = program.GetJson("/api/storefronts/v3/giftdropstore/3")["StoreItems"];

            Assert.Equal(new[] { 1001, 1002, 1003 }, watch.Select(item => (int)item["PurchasableItemId"]));
            Assert.Equal("Red Cap", (string)watch[0]["GiftDrops"][0]["FriendlyName"]);
            Assert.Equal("f4761444-349f-40b5-be34-89b3f1651da5,,,1b147765-77b9-4b1e-96f9-089ff388ac58", (string)watch[0]["GiftDrops"][0]["AvatarItemDesc"]);
        }

        [Fact]
        public void BuyingAnItemPaysItsPriceForItsGift()
        {
            long before = Balance(2);

            JToken gift = Buy(2, 202);

            // Item 202 costs 40, taken from currency 2.
            Assert.Equal(before - 40, Balance(2));
            Assert.Equal("c7487a90-5018-4119-b009-ace674755786,,,", (string)gift["AvatarItemDesc"]);
            // The bought gift appears unchanged among the unopened gifts.
            Assert.Contains(Gifts(), unopened => JToken.DeepEquals(unopened, gift));
        }

        [Fact]
        public void GeneratedGiftHoldsAnItemNotOwnedUntilConsumed()
        {
            JToken gift = Generate();
            string item = (string)gift["AvatarItemDesc"];

            Assert.Equal(2, (int)gift["GiftContext"]);
            Assert.Equal("For you", (string)gift["Message"]);
            // A generated gift's item is not owned until the gift is consumed.
            Assert.DoesNotContain(program.GetJson("/api/avatar/v3/items"), owned => (string)owned["AvatarItemDesc"] == item);

            Consume(gift);

            Assert.Contains(program.GetJson("/api/avatar/v3/items"), owned => (string)owned["AvatarItemDesc"] == item);
            Assert.DoesNotContain(Gifts(), unopened => (int)unopened["Id"] == (int)gift["Id"]);
        }

        [Fact]
        public void OnceEveryItemIsOwnedAGiftHoldsTokensThatRaiseTheBalance()
        {
            JToken gift = Generate();
            // Consumes up to three gifts while they still hold an item, generating the next gift
            // after each. A gift with an empty AvatarItemDesc holds tokens and ends the loop. For
            // example, if the first gift is already empty, nothing is consumed. The test relies on
            // at most three items being left unowned.
            for (int i = 0; i < 3 && (string)gift["AvatarItemDesc"] != ""; i++, gift = Generate())
            {
                Consume(gift);
            }
            long before = Balance(2);

            Consume(gift);

            Assert.Equal(10, (int)gift["Currency"]);
            Assert.Equal(before + 10, Balance(2));
        }

        [Fact]
        public void OpenedConsumablesAreCountedByKind()
        {
            // Two gifts of the same consumable must merge into a single entry with a count of 2.
            Consume(Buy(300, 30001));
            Consume(Buy(300, 30001));

            JToken coffee = program.GetJson("/api/consumables/v1/getUnlocked").Single();

            Assert.Equal("23e3c68d-8c43-42dc-a2c8-451d46458472", (string)coffee["ConsumableItemDesc"]);
            Assert.Equal(2, (int)coffee["Count"]);
        }

        [Fact]
        public void ConsumingAnUnknownGiftChangesNothing()
        {
            // Generating first makes sure the compared gift list is not empty.
            Generate();
            string gifts = Gifts().ToString();
            string items = program.Get("/api/avatar/v3/items");

            program.Post("/api/avatar/v2/gifts/consume", "Id=9999");

            Assert.Equal(gifts, Gifts().ToString());
            Assert.Equal(items, program.Get("/api/avatar/v3/items"));
        }

        [Fact]
        public void ImageServerServesAnImageOfTheContentHost()
        {
            // Port 56702 must serve the stub content folder's image byte for byte; that folder is
            // the one given to the program as its content URL.
            Assert.Equal(File.ReadAllBytes(Path.Combine(VaultProgram.RepoPath, "stubs", "content", "Images", "RecCenter.png")), program.RequestBytes(56702, "/RecCenter.png"));
        }
    }
}
