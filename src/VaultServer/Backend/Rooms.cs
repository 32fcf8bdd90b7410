using System;
using System.Collections.Generic;
using System.Linq;

namespace TorteTor.VaultServer.Backend
{
    internal class Rooms
    {
        public class FeaturedRoomGroup
        {
            public int FeaturedRoomGroupId { get; set; }
            public string Name { get; set; }
            public List<BackendData.Rooms.RoomData> Rooms { get; set; }
        }

        public static FeaturedRoomGroup getFeaturedRooms
        {
            get
            {
                return new FeaturedRoomGroup { FeaturedRoomGroupId = 1, Name = "Featured", Rooms = SearchRooms("#featured") };
            }
        }

        public static List<BackendData.Rooms.RoomData> HotRooms
        {
            get { return SearchRooms("#rro"); }
        }

        /// <summary>
        /// A room matches when it matches every word of value, case ignored: a word that starts
        /// with # must be one of its tags, any other word must occur in its name.
        /// </summary>
        public static List<BackendData.Rooms.RoomData> SearchRooms(string value)
        {
            string[] words = value.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return BackendData.Rooms.RoomsInstance
                .Where(details => words.All(word => word.StartsWith("#")
                    ? details.Tags.Any(tag => tag.Tag.ToLower() == word)
                    : details.Room.Name.ToLower().Contains(word)))
                .Select(details => details.Room)
                .ToList();
        }
    }
}
