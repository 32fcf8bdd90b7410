/*
 * End-to-end tests that drive the running server through a shared VaultProgram fixture. They send
 * HTTP GETs and POSTs, multipart uploads and WebSocket messages, then check the replies as exact
 * strings or as parsed JSON. xUnit gives every test in the class the same fixture instance, so
 * state one test changes (settings, outfits, tokens, objectives) is visible to the others. Two
 * tests call Restart to check what survives a fresh start.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Xunit;

namespace TorteTor.Tests
{
    public class ApiTests : IClassFixture<VaultProgram>
    {
        readonly VaultProgram program;

        public ApiTests(VaultProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// A doubled leading slash must route like a single one, and an unknown call must answer
        /// with an empty body.
        /// </summary>
        [Theory]
        [InlineData("/api/versioncheck/v1", "{\"ValidVersion\":true}")]
        [InlineData("//api/versioncheck/v1", "{\"ValidVersion\":true}")]
        [InlineData("/api/nosuchcall/v1", "")]
        [InlineData("/api/config/v1/amplitude", "{\"AmplitudeKey\":\"NoKeyProvided\"}")]
        [InlineData("/api/sanitize/v1/isPure", "{\"IsPure\":true}")]
        [InlineData("/api/equipment/v1/getUnlocked", "[]")]
        [InlineData("/api/relationships/v2/get", "[]")]
        [InlineData("/api/messages/v2/get", "[]")]
        [InlineData("/api/players/v1/list", "[]")]
        public void CallAnswersAsWritten(string path, string expected)
        {
            Assert.Equal(expected, program.Get(path));
        }

        [Fact]
        public void GameConfigChecklistAndCharadesAreServed()
        {
            // Single throws unless exactly one config entry has that key, so a duplicated key also
            // fails the test.
            JToken shooters = program.GetJson("/api/gameconfigs/v1/all").Single(entry => (string)entry["Key"] == "Door.Shooters.Query");
            JToken checklist = program.GetJson("/api/checklist/v1/current");

            Assert.Equal("#pvp #rro", (string)shooters["Value"]);
            // Twenty-one is the count that ProgressionManager slices into seven days of three
            // objectives.
            Assert.Equal(21, checklist.Count());
            Assert.Equal(301, (int)checklist[0]["Objective"]);
            Assert.Contains(program.GetJson("/api/activities/charades/v1/words"), word => (string)word["EN_US"] == "Vault");
        }

        string Setting(string key)
        {
            return program.GetJson("/api/settings/v2/").Where(setting => (string)setting["Key"] == key).Select(setting => (string)setting["Value"]).SingleOrDefault();
        }

        [Fact]
        public void SetSettingsAreReadBackAndNewKeysAdded()
        {
            // Reads the default first, so QualitySettings must still be 2 when this test starts.
            Assert.Equal("2", Setting("QualitySettings"));

            program.Post("/api/settings/v2/set", "{\"Key\":\"QualitySettings\",\"Value\":\"3\"}");
            program.Post("/api/settings/v2/set", "{\"Key\":\"Volume\",\"Value\":\"0.5\"}");
            string settings = program.Get("/api/settings/v2/");
            // An empty body must leave every setting as it was, which the comparison with the
            // snapshot taken just before checks.
            program.Post("/api/settings/v2/set", "");

            Assert.Equal("3", Setting("QualitySettings"));
            Assert.Equal("0.5", Setting("Volume"));
            Assert.Equal(settings, program.Get("/api/settings/v2/"));
        }

        [Fact]
        public void SetOutfitIsReadBack()
        {
            string outfit = "{\"OutfitSelections\":\"a,b\",\"HairColor\":\"red\",\"SkinColor\":\"tan\",\"FaceFeatures\":\"round\"}";

            program.Post("/api/avatar/v2/set", outfit);

            Assert.Equal(outfit, program.Get("/api/avatar/v2"));
        }

        [Fact]
        public void SavedOutfitReplacesTheOneInItsSlot()
        {
            string first = "{\"Slot\":\"1\",\"PreviewImageName\":\"a.jpg\",\"OutfitSelections\":\"a\",\"HairColor\":\"\",\"SkinColor\":\"\",\"FaceFeatures\":\"\"}";
            string second = first.Replace("a.jpg", "b.jpg");

            Assert.Equal("[]", program.Get("/api/avatar/v3/saved"));
            program.Post("/api/avatar/v3/saved", first);
            program.Post("/api/avatar/v3/saved", "{\"Slot\":\"2\",\"PreviewImageName\":\"\",\"OutfitSelections\":\"\",\"HairColor\":\"\",\"SkinColor\":\"\",\"FaceFeatures\":\"\"}");

            // Saving slot 1 again moves it after slot 2, so a replaced outfit goes to the end of
            // the list. The reply lists every saved outfit.
            JToken saved = program.PostJson("/api/avatar/v3/saved", second);

            Assert.Equal("2,1", string.Join(",", saved.Select(outfit => (string)outfit["Slot"])));
            Assert.True(JToken.DeepEquals(JToken.Parse(second), saved[1]));

            // After the restart, slots 2 and 1 must still be there, and the new slot 3 is appended
            // after them.
            program.Restart();
            JToken afterRestart = program.PostJson("/api/avatar/v3/saved", first.Replace("\"1\"", "\"3\""));

            Assert.Equal("2,1,3", string.Join(",", afterRestart.Select(outfit => (string)outfit["Slot"])));
        }

        long Tokens()
        {
            return (long)program.GetJson("/api/storefronts/v3/balance/2")["Balance"];
        }

        [Fact]
        public void CompletedObjectiveIsRewardedOnce()
        {
            // Before any update, the progress lists indexes 2, 1, 0 in that order.
            Assert.Equal(new[] { 2, 1, 0 }, program.GetJson("/api/objectives/v1/myprogress")["Objectives"].Select(objective => (int)objective["Index"]));
            long before = Tokens();
            string completedOne = "{\"Index\":1,\"Group\":0,\"Progress\":1,\"VisualProgress\":1,\"IsCompleted\":true,\"IsRewarded\":false}";

            // Completing index 1 must grant 10 tokens once. Posting it again, including after a
            // restart, must leave the balance unchanged while IsRewarded stays true.
            JToken completed = program.PostJson("/api/objectives/v1/updateobjective", completedOne);
            long afterCompleted = Tokens();
            program.Post("/api/objectives/v1/updateobjective", "{\"Index\":0,\"Group\":0,\"Progress\":1,\"VisualProgress\":1,\"IsCompleted\":true,\"IsRewarded\":true}");
            JToken again = program.PostJson("/api/objectives/v1/updateobjective", completedOne);
            program.Restart();
            program.Post("/api/objectives/v1/updateobjective", completedOne);

            Assert.True((bool)completed["IsRewarded"]);
            Assert.True((bool)again["IsRewarded"]);
            Assert.Equal(before + 10, afterCompleted);
            Assert.Equal(afterCompleted, Tokens());
            Assert.Contains(program.GetJson("/api/objectives/v1/myprogress")["Objectives"], objective => (int)objective["Index"] == 1 && (bool)objective["IsRewarded"]);
        }

        [Fact]
        public void AFailingRequestIsAnsweredWithAnErrorAndTheServerGoesOn()
        {
            // A body of only { fails to parse. The server must answer 500 and keep serving, which
            // the version check afterwards shows.
            WebException failed = Assert.Throws<WebException>(() => program.Post("/api/settings/v2/set", "{"));

            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)failed.Response).StatusCode);
            Assert.Equal("{\"ValidVersion\":true}", program.Get("/api/versioncheck/v1"));
        }

        [Fact]
        public void UploadedImageIsServedAndNoPathLeavesThePictures()
        {
            byte[] image = Encoding.ASCII.GetBytes("not really a jpeg");
            byte[] body = Encoding.ASCII.GetBytes("--b\r\nContent-Disposition: form-data; name=\"image\"; filename=\"image.dat\"\r\nContent-Length: " + image.Length + "\r\n\r\n")
                .Concat(image).Concat(Encoding.ASCII.GetBytes("\r\n--b--\r\n")).ToArray();
            // Places a file in the data folder that the %2F-escaped ../ request below tries to
            // reach; that reply must be empty.
            File.WriteAllBytes(Path.Combine(program.DataPath, "secret.jpg"), image);

            // The upload reply names the stored image, and fetching that name, escaped, must
            // return the same bytes.
            string name = (string)JToken.Parse(Encoding.UTF8.GetString(program.RequestBytes(56700, "/api/images/v3/uploadsaved", body, "multipart/form-data; boundary=b")))["ImageName"];

            Assert.Equal(image, program.RequestBytes(56702, "/" + Uri.EscapeDataString(name)));
            Assert.Empty(program.RequestBytes(56702, "/..%2F..%2Fsecret.jpg"));
        }

        [Fact]
        public void HubAnswersWithTheHandshake()
        {
            // The hub's first reply is the negotiate answer, checked for version 0 and its URL.
            JToken handshake = JToken.Parse(program.WebSocketReplies("/hub/v1", "{\"protocol\":\"json\"}")[0]);

            Assert.Equal(0, (int)handshake["negotiateVersion"]);
            Assert.Equal("ws://localhost:56703/", (string)handshake["url"]);
        }

        [Fact]
        public void NotificationEchoesAnswersASpaceAndIgnoresAnUnknownApi()
        {
            // Of the three messages, a JSON object is echoed, a single space gets an empty array,
            // and an unknown api gets an empty reply.
            string[] replies = program.WebSocketReplies("/api/notification/v2", "{\"hello\":1}", " ", "{\"api\":\"nosuchapi/v1\"}");

            Assert.Equal(new[] { "{\"hello\":1}", "[]", "" }, replies);
        }
    }
}
