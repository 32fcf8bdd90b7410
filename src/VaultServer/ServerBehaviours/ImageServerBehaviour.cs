/*
 * Serves image bytes for HTTP requests by resolving the decoded request path against the
 * configured pictures directory. A file is read from disk when present, and otherwise fetched from
 * the content base URL. Paths that resolve outside the pictures directory, blank paths and failed
 * downloads all yield an empty byte array.
 */
using System;
using System.Net;
using System.Web;

namespace TorteTor.VaultServer.ServerBehaviours
{
    internal class ImageServerBehaviour : ServerBehaviour
    {
        public override int Port { get; set; }
        public override string ServerName { get; set; }
        public override int SleepTime { get; set; }

        public ImageServerBehaviour(int port, string serverName)
        {
            this.Port = port;
            this.ServerName = serverName;
            this.SleepTime = 30;
        }

        public override byte[] ProcessURI(string uri, HttpListenerRequest request)
        {
            string imageURI = HttpUtility.UrlDecode(uri);
            Console.WriteLine("[Image] Requested image " + imageURI);
            byte[] image = new byte[] { };

            // Containment is checked before any disk or network access. A path like ../x that
            // climbs out of the directory is therefore refused rather than read or downloaded.
            if (imageURI != "" && !IsInsidePicturesPath(VaultConfig.PicturesPath + imageURI))
            {
                return image;
            }

            if (System.IO.File.Exists(VaultConfig.PicturesPath + imageURI) && imageURI != "")
            {
                Console.WriteLine("[Image] Requested image " + imageURI);
                image = System.IO.File.ReadAllBytes(VaultConfig.PicturesPath + imageURI);
            }
            else if (!System.IO.File.Exists(VaultConfig.PicturesPath + imageURI) && imageURI != "")
            {
                //Download From GitHub
                try
                {
                    // The same decoded path is appended to the remote Images/ folder. Any download
                    // error is swallowed, leaving the empty array as the reply.
                    using (WebClient webClient = new WebClient())
                    {
                        image = webClient.DownloadData(VaultConfig.ContentBaseURL + "Images/" + imageURI);
                    }
                }
                catch { }
            }

            return image;
        }

        /// <summary>
        /// Compares absolute paths, and an empty PicturesPath means the current directory. A
        /// trailing separator is added so a sibling such as pics2 does not pass as inside pics. For
        /// base /data/pics/ and path /data/pics/../etc/x, the full path is /data/etc/x, which fails
        /// the prefix test.
        /// </summary>
        private static bool IsInsidePicturesPath(string path)
        {
            try
            {
                string basePath = System.IO.Path.GetFullPath(string.IsNullOrEmpty(VaultConfig.PicturesPath) ? "." : VaultConfig.PicturesPath);
                if (!basePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    basePath += System.IO.Path.DirectorySeparatorChar;
                }
                string fullPath = System.IO.Path.GetFullPath(path);
                // The comparison ignores case, and any exception from path resolution counts as
                // outside.
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch
            {
                return false;
            }
        }
    }
}
