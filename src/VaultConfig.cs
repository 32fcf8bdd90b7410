using System;
using System.IO;

namespace TorteTor
{
    class VaultConfig
    {
        /// <summary>
        /// With the default of 0, the server data lives under ...\VaultServer\Servers\0.
        /// </summary>
        public static ulong ServerID = 0;
        public static string photonRegionID = "eu";

        //Port Configs
        public static int PORT_NameServer = 56;
        public static int PORT_APIServer = 56700;
        public static int PORT_WebSocketServer = 56701;
        public static int PORT_ImageServer = 56702;
        public static int PORT_WSServer2 = 56703;

        /// <summary>
        /// Base address of the online content (store files and images); the environment variable
        /// VAULTSERVER_CONTENT_URL replaces it, e.g. with a file:// address of a local copy.
        /// </summary>
        public static string ContentBaseURL = Environment.GetEnvironmentVariable("VAULTSERVER_CONTENT_URL") ?? "https://raw.githubusercontent.com/example-user/VaultServer/main/";

        //AppData Configs
        public static string AppDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VaultServer");
        /// <summary>
        /// Built on each read, so a change to ServerID moves every derived path.
        /// </summary>
        public static string ServerRootPath { get { return string.Format("{0}\\Servers\\{1}", AppDataPath, ServerID); } }
        public static string PicturesPath
        {
            get
            {
                // The folder is created on any read if it is missing, so reading this property can
                // touch the disk.
                string path = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + "\\Rec Room\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                return path;
            }
        }
        /// <summary>
        /// With the defaults this gives &lt;AppData&gt;\VaultServer\Servers\0\Players.
        /// </summary>
        public static string ServerProfilesPath { get { return ServerRootPath + "\\Players"; } }
    }
}
