/*
 * Answers the login calls from the profiles saved on this machine. LoginAccount reads PlayerId
 * from a form body and looks it up among the profiles, which are reloaded from disk on each read.
 * CreateAccount replaces the saved list with one new profile. Both successful paths end in
 * LoggedIn, which logs the name and returns the profile with a fresh random token.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TorteTor.VaultServer.BackendData;

namespace TorteTor.VaultServer.Backend
{
    internal class PlatformLogin
    {
        public class LoginResponse
        {
            public string Error { get; set; }
            public Profiles.LocalProfileData Player { get; set; }
            public string Token { get; set; }
            public bool CanUseScreenMode { get; set; }
        }

        /// <summary>
        /// Reads the local profiles again on each read, so the reply shows what is saved.
        /// </summary>
        public static List<Profiles.LocalProfileData> profileInstances
        {
            get
            {
                Profiles.ReadLocalProfileData();
                return Profiles.localProfilesInstance;
            }
        }

        /// <summary>
        /// The body is a form such as Platform=0&amp;PlatformId=...&amp;PlayerId=...; only PlayerId
        /// picks the profile.
        /// </summary>
        public static LoginResponse LoginAccount(string postData)
        {
            // ulong.Parse throws when PlayerId is missing or is not an unsigned number, so such a
            // body never reaches the lookup.
            ulong playerId = ulong.Parse(HttpUtility.ParseQueryString(postData).Get("PlayerId"));
            Profiles.LocalProfileData profile = profileInstances.Find(p => p.Id == playerId);
            if (profile == null)
            {
                Console.WriteLine($"[PlatformLogin] No local profile has the Id {playerId}.");
                return new LoginResponse() { Error = "No profile with that PlayerId." };
            }
            return LoggedIn(profile);
        }

        /// <summary>
        /// Makes and saves the player's first profile, named with one of the default names.
        /// </summary>
        public static LoginResponse CreateAccount(string postData)
        {
            // A new Random on each call picks an index from 0 to Count - 1, so any of the default
            // names can be chosen.
            string name = Profiles.DefaultProfileNames[new Random().Next(Profiles.DefaultProfileNames.Count)];
            Profiles.LocalProfileData profile = new Profiles.LocalProfileData()
            {
                Id = Profiles.GetMachineProfileID(),
                Username = name,
                DisplayName = name,
                Level = 1,
                XP = 0,
                Developer = false
            };
            // Assigning a one-item list drops any profiles held before, and saving then writes
            // that list out.
            Profiles.localProfilesInstance = new List<Profiles.LocalProfileData>() { profile };
            Profiles.SaveLocalProfileData();
            return LoggedIn(profile);
        }

        static LoginResponse LoggedIn(Profiles.LocalProfileData profile)
        {
            Console.WriteLine($"[PlatformLogin] {profile.DisplayName} logged in.");
            // An empty Error string marks success. The token is a new GUID on each call, so two
            // logins get different tokens.
            return new LoginResponse()
            {
                Error = "",
                Player = profile,
                Token = Guid.NewGuid().ToString(),
                CanUseScreenMode = true
            };
        }
    }
}
