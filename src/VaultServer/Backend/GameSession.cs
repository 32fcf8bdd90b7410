/*
 * Hands out game sessions for rooms of the static room table. JoinRoom parses a JSON body and
 * finds the room by name. It then replaces the shared currentSession with a fresh session built
 * from that room's first scene. An unknown name returns NoSuchGame and leaves currentSession as it
 * was. Session ids come from one static counter, which placeholderSession also draws from when the
 * class is first used.
 */
using Newtonsoft.Json;
using System;

namespace TorteTor.VaultServer.Backend
{
    internal class GameSession
    {
        public class SessionData
        {
            public long GameSessionId { get; set; }
            public string PhotonRegionId { get; set; }
            public string PhotonRoomId { get; set; }
            public string Name { get; set; }
            public long RoomId { get; set; }
            public long RoomSceneId { get; set; }
            public string RoomSceneLocationId { get; set; }
            public bool IsSandbox { get; set; }
            public string DataBlobName { get; set; }
            public long? PlayerEventId { get; set; }
            public bool Private { get; set; }
            public bool GameInProgress { get; set; }
            public int MaxCapacity { get; set; }
            public bool IsFull { get; set; }
        }

        public class JoinRoomRequest
        {
            public string RoomName { get; set; }
            public string SceneName { get; set; }
            public bool Private { get; set; }
        }

        public enum JoinResults
        {
            Success,
            NoSuchGame
        }

        public class JoinRoomResponse
        {
            public JoinResults Result { get; set; }
            public SessionData GameSession { get; set; }
        }

        /// <summary>
        /// This field is declared before placeholderSession, so it is already 0 when the
        /// placeholder takes id 1. The first joined session therefore gets id 2.
        /// </summary>
        static long lastGameSessionId = 0;

        /// <summary>
        /// Null until the first join; presence shows placeholderSession until then.
        /// </summary>
        public static SessionData currentSession = null;
        /// <summary>
        /// Built from room 1 during static initialization, so BackendData.Rooms must hold a room
        /// with id 1.
        /// </summary>
        public static SessionData placeholderSession = NewSession(BackendData.Rooms.getRoomDetails(1), false);

        /// <summary>
        /// Each session gets a new id and the region the program was started with.
        /// </summary>
        static SessionData NewSession(BackendData.Rooms.RoomDetails room, bool isPrivate)
        {
            // BackendData.Rooms.NewRoom builds one scene for each room, so index 0 is that scene.
            BackendData.Rooms.SceneData scene = room.Scenes[0];
            long gameSessionId = ++lastGameSessionId;
            // The room id joins the name and the session id, for example RecCenter-2 for a first
            // join of RecCenter after the placeholder took 1.
            return new SessionData
            {
                GameSessionId = gameSessionId,
                PhotonRegionId = VaultConfig.photonRegionID,
                PhotonRoomId = string.Format("{0}-{1}", room.Room.Name, gameSessionId),
                Name = room.Room.Name,
                RoomId = room.Room.RoomId,
                RoomSceneId = scene.RoomSceneId,
                RoomSceneLocationId = scene.RoomSceneLocationId,
                IsSandbox = scene.IsSandbox,
                DataBlobName = scene.DataBlobName,
                PlayerEventId = null,
                Private = isPrivate,
                GameInProgress = false,
                MaxCapacity = scene.MaxPlayers,
                IsFull = false
            };
        }

        public static JoinRoomResponse JoinRoom(string postData)
        {
            JoinRoomRequest request = JsonConvert.DeserializeObject<JoinRoomRequest>(postData);
            // Names match ignoring case, so recceNTer finds RecCenter, and a RoomName left null
            // matches no room.
            BackendData.Rooms.RoomDetails room = BackendData.Rooms.RoomsInstance.Find(details => string.Equals(details.Room.Name, request.RoomName, StringComparison.OrdinalIgnoreCase));
            if (room == null)
            {
                Console.WriteLine("[GameSession] No room is named " + request.RoomName + ".");
                return new JoinRoomResponse { Result = JoinResults.NoSuchGame };
            }

            // Each join makes a new session, even for the room already joined, so joining twice
            // gives two different ids.
            currentSession = NewSession(room, request.Private);
            Console.WriteLine("[GameSession] Joined " + room.Room.Name + " in session " + currentSession.GameSessionId + ".");
            return new JoinRoomResponse { Result = JoinResults.Success, GameSession = currentSession };
        }
    }
}
