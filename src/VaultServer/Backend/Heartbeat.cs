/*
 * Builds a heartbeat reply that pairs an empty error string with a presence snapshot taken from
 * PlayerPresence.
 */
using TorteTor.VaultServer.BackendData;

namespace TorteTor.VaultServer.Backend
{
    internal class Heartbeat
    {
        public class HeartbeatData
        {
            public string Error { get; set; }
            public PlayerPresence.PresenseResponse Presence { get; set; }
        }

        /// <summary>
        /// Each read builds a new object, so the presence reflects the game session at the moment
        /// of the call.
        /// </summary>
        public static HeartbeatData HeartbeatResponse
        {
            get
            {
                HeartbeatData r = new HeartbeatData();
                r.Error = "";
                r.Presence = PlayerPresence.userCurrentResponse;
                return r;
            }
        }
    }
}
