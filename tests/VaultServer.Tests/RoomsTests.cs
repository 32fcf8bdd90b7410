/*
 * Checks the room endpoints through the shared VaultProgram fixture: the featured group, the hot
 * list, search, room details, and joining a room. Room lists are flattened to comma-joined names,
 * so one assertion checks both which rooms came back and their order. The join tests log in first,
 * then compare the join reply with the session reported by the presence heartbeat. The server
 * process is shared by every test in the class, so the current session carries over from one test
 * to the next.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using Xunit;

namespace TorteTor.Tests
{
    public class RoomsTests : IClassFixture<VaultProgram>
    {
        readonly VaultProgram program;

        public RoomsTests(VaultProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// Joins the Name of each room in the order given; an empty array yields "", which the
        /// search theory uses for no match.
        /// </summary>
        static string Names(JToken rooms)
        {
            return string.Join(",", rooms.Select(room => (string)room["Name"]));
        }

        [Fact]
        public void FeaturedGroupHoldsTheFeaturedRooms()
        {
            JToken group = program.GetJson("/api/rooms/v1/featuredRoomGroup");

            Assert.Equal("Featured", (string)group["Name"]);
            Assert.Equal("RecCenter,PuzzleRoom", Names(group["Rooms"]));
        }

        [Fact]
        public void HotRoomsAreTheHouseRooms()
        {
            Assert.Equal("RecCenter,Paintball,Soccer,LostSkulls", Names(program.GetJson("/api/rooms/v1/hot")));
        }

        /// <summary>
        /// Values are URL-encoded, %23 being '#' and %20 a space, so the first case searches "#PVP
        /// #rro". The third case expects no room, as no room matches both of its words.
        /// </summary>
        [Theory]
        [InlineData("%23PVP%20%23rro", "Paintball")]
        [InlineData("ball", "Paintball")]
        [InlineData("%23puzzle%20%23rro", "")]
        public void SearchMatchesEveryWordByTagOrName(string value, string expected)
        {
            Assert.Equal(expected, Names(program.GetJson("/api/rooms/v2/search?value=" + value)));
        }

        [Fact]
        public void DetailsOfAKnownAndAnUnknownRoom()
        {
            JToken details = program.GetJson("/api/rooms/v4/details/2");

            Assert.Equal("RecCenter", (string)details["Room"]["Name"]);
            Assert.Equal("cbad71af-0831-44d8-b8ef-69edafa841f6", (string)details["Scenes"][0]["RoomSceneLocationId"]);
            Assert.Equal("#rro,#featured", string.Join(",", details["Tags"].Select(tag => (string)tag["Tag"])));
            // An unknown id still gets a body, the JSON literal null, so the raw text is compared.
            Assert.Equal("null", program.Get("/api/rooms/v4/details/99"));
        }

        [Fact]
        public void JoiningARoomMakesItTheCurrentSession()
        {
            // Each session test calls getcachedlogins before touching game sessions or presence.
            program.Get("/api/platformlogin/v1/getcachedlogins");

            // One public join and one private join; the distinct GameSessionIds checked below show
            // that each join makes a new session.
            JToken first = program.PostJson("/api/gamesessions/v3/joinroom", "{\"RoomName\":\"Paintball\",\"SceneName\":\"\",\"Private\":false}");
            JToken second = program.PostJson("/api/gamesessions/v3/joinroom", "{\"RoomName\":\"RecCenter\",\"SceneName\":\"\",\"Private\":true}");
            JToken session = second["GameSession"];

            Assert.Equal(0, (int)second["Result"]);
            Assert.Equal("RecCenter", (string)session["Name"]);
            Assert.Equal(VaultProgram.Region, (string)session["PhotonRegionId"]);
            Assert.Equal("cbad71af-0831-44d8-b8ef-69edafa841f6", (string)session["RoomSceneLocationId"]);
            Assert.True((bool)session["Private"]);
            Assert.NotEqual((long)first["GameSession"]["GameSessionId"], (long)session["GameSessionId"]);
            // The heartbeat must report exactly the session from the last join, field for field.
            Assert.True(JToken.DeepEquals(session, program.GetJson("/api/presence/v3/heartbeat")["Presence"]["GameSession"]));
        }

        [Fact]
        public void JoiningAnUnknownRoomKeepsTheSession()
        {
            program.Get("/api/platformlogin/v1/getcachedlogins");
            // The session is recorded before the failed join so it can be compared with the one
            // reported afterwards.
            JToken before = program.GetJson("/api/presence/v3/heartbeat")["Presence"]["GameSession"];

            JToken reply = program.PostJson("/api/gamesessions/v3/joinroom", "{\"RoomName\":\"NoSuchRoom\",\"SceneName\":\"\",\"Private\":false}");

            // A failed join answers with Result 1 and a null GameSession instead of an error
            // status.
            Assert.Equal(1, (int)reply["Result"]);
            Assert.Equal(JTokenType.Null, reply["GameSession"].Type);
            Assert.Equal(VaultProgram.Region, (string)before["PhotonRegionId"]);
            Assert.True(JToken.DeepEquals(before, program.GetJson("/api/presence/v3/heartbeat")["Presence"]["GameSession"]));
        }
    }
}
