/*
 * Reports the local player's presence by combining the first local profile's id with whichever
 * game session is current.
 */
namespace TorteTor.VaultServer.Backend
{
    internal class PlayerPresence
    {
        public enum PlayerLocomotion
        {
            UNINITIALIZED,
            VR_WALK,
            VR_TELEPORT,
            SCREEN
        }

        public class PresenseResponse
        {
            public ulong PlayerId { get; set; }
            public bool IsOnline { get; set; }
            public int PlayerType { get; set; }

            public GameSession.SessionData GameSession { get; set; }

        }

        /// <summary>
        /// Built anew on each read. It falls back to the placeholder session while no current
        /// session is set. Indexing profile 0 throws if no local profile is loaded.
        /// </summary>
        public static PresenseResponse userCurrentResponse
        {
            get
            {
                GameSession.SessionData gameSession;
                if (Backend.GameSession.currentSession == null)
                { gameSession = Backend.GameSession.placeholderSession; } else { gameSession = Backend.GameSession.currentSession; }
                PresenseResponse r = new PresenseResponse();
                r.PlayerId = BackendData.Profiles.localProfilesInstance[0].Id;
                r.IsOnline = true;
                // Locomotion is always reported as SCREEN, which is sent as its enum index 3.
                r.PlayerType = (int)PlayerLocomotion.SCREEN;
                r.GameSession = gameSession;
                return r;
            }
        }

    }
}
