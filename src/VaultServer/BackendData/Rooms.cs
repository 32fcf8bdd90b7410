/*
 * Builds the in-memory room table that GameSession joins and Backend.Rooms searches read. Each
 * entry is made by NewRoom, which derives the room's settings, its single scene and its tag list
 * from a few arguments. getRoomDetails, as well as direct finds on RoomsInstance, look rooms up.
 * The list is filled once at type initialization, and nothing in this file adds to it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorteTor.VaultServer.BackendData
{
    /// <summary>
    /// Static table of the rooms the server offers, one scene a room. #rro marks the house's own
    /// rooms; the other tags are the ones GameConfig's door queries ask for.
    /// </summary>
    public class Rooms
    {
        public class RoomData
        {
            public long RoomId { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public ulong CreatorPlayerId { get; set; }
            public string ImageName { get; set; }
            public int State { get; set; }
            public int Accessibility { get; set; }
            public bool SupportsLevelVoting { get; set; }
            public bool IsAGRoom { get; set; }
            public bool CloningAllowed { get; set; }
            public bool SupportsScreens { get; set; }
            public bool SupportsWalkVR { get; set; }
            public bool SupportsTeleportVR { get; set; }
        }

        public class SceneData
        {
            public long RoomSceneId { get; set; }
            public long RoomId { get; set; }
            public string RoomSceneLocationId { get; set; }
            public string Name { get; set; }
            public bool IsSandbox { get; set; }
            public string DataBlobName { get; set; }
            public int MaxPlayers { get; set; }
            public bool CanMatchmakeInto { get; set; }
            public DateTime DataModifiedAt { get; set; }
        }

        public class TagData
        {
            public string Tag { get; set; }
            public int Type { get; set; }
        }

        public class RoomDetails
        {
            public RoomData Room { get; set; }
            /// <summary>
            /// Holds one scene for each table room, and GameSession reads only index 0.
            /// </summary>
            public List<SceneData> Scenes { get; set; }
            /// <summary>
            /// Backend.Rooms.SearchRooms compares these tags, ignoring case, against search words
            /// that start with #.
            /// </summary>
            public List<TagData> Tags { get; set; }
            public List<ulong> CoOwners { get; set; }
            public List<ulong> Hosts { get; set; }
            public int CheerCount { get; set; }
            public int FavoriteCount { get; set; }
            public int VisitCount { get; set; }
        }

        /// <summary>
        /// Room ids run 1 to 6. GameSession's placeholder session needs id 1 to be present.
        /// DormRoom is the only private room, and each tag list keeps the order written here.
        /// </summary>
        public static List<RoomDetails> RoomsInstance = new List<RoomDetails>
        {
            NewRoom(1, "DormRoom", "Your own room.", "76d98498-60a1-430c-ab76-b54a29b7a163", 4, true),
            NewRoom(2, "RecCenter", "The place to meet everyone.", "cbad71af-0831-44d8-b8ef-69edafa841f6", 20, false, "#rro", "#featured"),
            NewRoom(3, "Paintball", "Two teams, one field, lots of paint.", "778e4bb4-8144-4048-bdf1-3203ac35876d", 8, false, "#rro", "#pvp"),
            NewRoom(4, "Soccer", "Kick the ball into the goal.", "68598941-d87d-486b-8224-cbb8368aeeb8", 8, false, "#rro", "#sport"),
            NewRoom(5, "LostSkulls", "A quest for pirate gold.", "bff6ce1e-320e-44be-b4d7-9269b6774835", 4, false, "#rro", "#quest"),
            NewRoom(6, "PuzzleRoom", "Find the way out.", "4528c0aa-8175-4242-a604-2decf093ffac", 4, false, "#puzzle", "#featured"),
        };

        /// <summary>
        /// isPrivate sets three things together. For example, DormRoom (private) gets Accessibility
        /// 0, IsSandbox true and CanMatchmakeInto false, while RecCenter gets 1, false and true.
        /// </summary>
        static RoomDetails NewRoom(long roomId, string name, string description, string sceneLocationId, int maxPlayers, bool isPrivate, params string[] tags)
        {
            // IsAGRoom is true just for rooms tagged with the exact string #rro. The image name is
            // the room name plus .png, for example Paintball.png.
            return new RoomDetails
            {
                Room = new RoomData
                {
                    RoomId = roomId,
                    Name = name,
                    Description = description,
                    CreatorPlayerId = 1,
                    ImageName = name + ".png",
                    State = 0,
                    Accessibility = isPrivate ? 0 : 1,
                    SupportsLevelVoting = false,
                    IsAGRoom = tags.Contains("#rro"),
                    CloningAllowed = false,
                    SupportsScreens = true,
                    SupportsWalkVR = true,
                    SupportsTeleportVR = true
                },
                Scenes = new List<SceneData>
                {
                    new SceneData
                    {
                        // The scene reuses the room id as its own id, so RoomSceneId equals RoomId
                        // for every room built here.
                        RoomSceneId = roomId,
                        RoomId = roomId,
                        RoomSceneLocationId = sceneLocationId,
                        Name = name,
                        IsSandbox = isPrivate,
                        DataBlobName = "",
                        MaxPlayers = maxPlayers,
                        CanMatchmakeInto = !isPrivate,
                        DataModifiedAt = new DateTime(2021, 4, 18, 0, 0, 0, DateTimeKind.Utc)
                    }
                },
                Tags = tags.Select(tag => new TagData { Tag = tag, Type = 0 }).ToList(),
                CoOwners = new List<ulong>(),
                Hosts = new List<ulong>(),
                CheerCount = 0,
                FavoriteCount = 0,
                VisitCount = 0
            };
        }

        /// <summary>
        /// Returns null for an id the table does not hold.
        /// </summary>
        public static RoomDetails getRoomDetails(int roomid)
        {
            // The int argument widens to long for the comparison, and the first match is returned.
            return RoomsInstance.Find(details => details.Room.RoomId == roomid);
        }
    }
}
