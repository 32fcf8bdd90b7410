/*
 * Keeps a shared static list of player IDs, fetched as a JSON array of unsigned integers from a
 * fixed remote file; IsFriended refreshes that list over the network on every call before checking
 * membership.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TorteTor.VaultServer.BackendData
{
    class FriendingSystem
    {
        public static List<ulong> Friends = new List<ulong>();

        public static void UpdateFriendsList()
        {
            using (WebClient client = new WebClient())
            {
                var raw = client.DownloadString("https://raw.githubusercontent.com/example-owner/VaultServer/main/Players.json");
                Friends = JsonConvert.DeserializeObject<List<ulong>>(raw);
            }
        }

        public static bool IsFriended(ulong player)
        {
            // A failed download or parse throws here and leaves Friends unchanged.
            UpdateFriendsList();

            if (Friends.Contains(player))
            {
                return true;
            }
            else
            {
                return false;
            }

            
        }
    }
}
