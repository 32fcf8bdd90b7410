/*
 * Defines the reply body for an image upload, which carries only the image name passed to its
 * constructor.
 */
using TorteTor.VaultServer.ServerBehaviours;
using System.Web;

namespace TorteTor.VaultServer.Backend
{
    public class Images
    {
        public class ImageUploadResponse
        {
            public string ImageName { get; set; }

            public ImageUploadResponse(string name)
            {
                this.ImageName = name;
            }
        }
    }
}
