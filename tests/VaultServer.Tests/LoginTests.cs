/*
 * Tests the login, account and profile calls against the shared VaultProgram fixture, reading the
 * one cached profile before and after each change. CachedProfile fails any test in which the
 * server does not list exactly one cached login, and all but one test use it.
 * CreatedAccountIsSavedAsTheCachedProfile replaces that profile with a new one and
 * ChangedDisplayNameIsKept renames it, so what later tests see depends on run order.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace TorteTor.Tests
{
    public class LoginTests : IClassFixture<VaultProgram>
    {
        readonly VaultProgram program;

        public LoginTests(VaultProgram program)
        {
            this.program = program;
        }

        JToken CachedProfile()
        {
            return program.GetJson("/api/platformlogin/v1/getcachedlogins").Single();
        }

        [Fact]
        public void CachedLoginLogsInToTheLocalProfile()
        {
            JToken profile = CachedProfile();
            string form = "Platform=0&PlatformId=76561198000000000&PlayerId=" + profile["Id"];

            JToken login = program.PostJson("/api/platformlogin/v1/logincached", form);
            JToken again = program.PostJson("/api/platformlogin/v1/logincached", form);

            Assert.Equal("", (string)login["Error"]);
            Assert.True(JToken.DeepEquals(profile, login["Player"]));
            Assert.NotEmpty((string)login["Token"]);
            // Each login draws a new token, so logging in twice must not reuse one.
            Assert.NotEqual((string)login["Token"], (string)again["Token"]);
        }

        [Fact]
        public void LoginWithAnUnknownPlayerIdIsRefused()
        {
            JToken login = program.PostJson("/api/platformlogin/v1/logincached", "Platform=0&PlatformId=76561198000000000&PlayerId=1234");

            Assert.NotEmpty((string)login["Error"]);
            Assert.Equal(JTokenType.Null, login["Player"].Type);
        }

        [Fact]
        public void CreatedAccountIsSavedAsTheCachedProfile()
        {
            JToken player = program.PostJson("/api/platformlogin/v1/createaccount", "Platform=0&PlatformId=76561198000000000")["Player"];

            // The name must come from the default list. DeepEquals with CachedProfile shows that
            // the saved profile is the one returned.
            Assert.Contains((string)player["DisplayName"], new[] { "CrazyCow", "SmallFox", "BigDog" });
            Assert.Equal(1, (int)player["Level"]);
            Assert.False((bool)player["Developer"]);
            Assert.True(JToken.DeepEquals(player, CachedProfile()));
        }

        [Fact]
        public void ChangedDisplayNameIsKept()
        {
            // Called first so the test fails early if no single cached profile exists.
            CachedProfile();

            JToken reply = program.PostJson("/api/players/v2/displayname", "DisplayName=Stargazer");

            Assert.True((bool)reply["Success"]);
            Assert.Equal("Stargazer", (string)CachedProfile()["DisplayName"]);
            // Changing the display name must also change Username.
            Assert.Equal("Stargazer", (string)CachedProfile()["Username"]);
        }

        [Fact]
        public void BlacklistedOrEmptyDisplayNameIsRefused()
        {
            string name = (string)CachedProfile()["DisplayName"];

            // A blacklisted name and an empty name are both refused, and neither may change the
            // saved name.
            Assert.False((bool)program.PostJson("/api/players/v2/displayname", "DisplayName=Coach")["Success"]);
            Assert.False((bool)program.PostJson("/api/players/v2/displayname", "DisplayName=")["Success"]);
            Assert.Equal(name, (string)CachedProfile()["DisplayName"]);
        }

        [Fact]
        public void HeartbeatAndWebSocketShowThePlayerOnline()
        {
            ulong id = (ulong)CachedProfile()["Id"];

            JToken presence = program.GetJson("/api/presence/v3/heartbeat")["Presence"];
            JToken update = JToken.Parse(program.WebSocketReplies("/api/notification/v2", "{\"api\":\"playerSubscriptions/v1/update\"}")[0]);

            Assert.Equal(id, (ulong)presence["PlayerId"]);
            Assert.True((bool)presence["IsOnline"]);
            // DormRoom is the placeholder's room, so this holds only while no test has joined a
            // room.
            Assert.Equal("DormRoom", (string)presence["GameSession"]["Name"]);
            // The update's Id must be 12 and its Msg must equal the presence the heartbeat
            // returned.
            Assert.Equal(12, (int)update["Id"]);
            Assert.True(JToken.DeepEquals(presence, update["Msg"]));
        }
    }
}
