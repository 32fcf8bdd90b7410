/*
 * Handles display-name changes for the local profile. The name is decoded from a form body and
 * checked against a fixed list of rejected names. An accepted name is written to both DisplayName
 * and Username of the first local profile before the profiles are saved.
 */
using TorteTor.VaultServer.BackendData;
using static TorteTor.VaultServer.BackendData.Generic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorteTor.VaultServer.Backend
{
    internal class Players
    {
        /// <summary>
        /// List.Contains matches exactly and case-sensitively, so a differently cased variant of an
        /// entry is not rejected.
        /// </summary>
        public static List<string> UsernameBlacklist = new List<string>()
        {
            "Coach",
            "Nigger",
            "Tranny",
            "Wetbag",
            "Faggot",
            ""
        };


        public static RecNetActionComplete changeDisplayname(string postData)
        {
            // Takes the text between the first and second '=', URL-decoded. A body with no '='
            // throws.
            string DisplayName = HttpUtility.UrlDecode(postData.Split('=')[1]);
            RecNetActionComplete respondObject = new RecNetActionComplete();

            if (!UsernameBlacklist.Contains(DisplayName))
            {
                Profiles.localProfilesInstance[0].DisplayName = DisplayName;
                Profiles.localProfilesInstance[0].Username = DisplayName;
                // Saving runs only after both fields are set, so they are persisted together.
                Profiles.SaveLocalProfileData();

                respondObject.Success = true;
                respondObject.Message = "DisplayName changed!";
            }
            else
            {
                // A rejected name leaves the profile untouched, and nothing is saved.
                respondObject.Success = false;
                respondObject.Message = "DisplayName failed.";
            }

            return respondObject;
        }
    }
}
