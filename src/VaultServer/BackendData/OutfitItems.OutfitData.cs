/*
 * Holds one outfit item's identifiers as a plain data class nested in OutfitItems, made of an
 * integer ID plus four GUID strings.
 */
using System.Web;

namespace TorteTor.VaultServer.BackendData
{
    internal partial class OutfitItems
    {
        #region Outfits Data CLASS
        public class OutfitData
        {
            public int ID { get; set; }
            public string prefabGUID { get; set; }
            public string maskGUID { get; set; }
            public string decalGUID { get; set; }
            public string swatchGUID { get; set; }
        }
        #endregion
    }
}
