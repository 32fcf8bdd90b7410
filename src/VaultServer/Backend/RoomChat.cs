/*
 * Answers chat purity checks without reading the posted text, so every message is reported as
 * pure.
 */
using Newtonsoft.Json;
using static TorteTor.VaultServer.BackendData.Generic;

namespace TorteTor.VaultServer.Backend
{
    internal class RoomChat
    {
        public class isPureResponse
        {
            public bool IsPure { get; set; }
        }

        private class isPureRequest
        {
            public string Value { get; set; }
        }

        /// <summary>
        /// postData is ignored, and IsPure is always true.
        /// </summary>
        public static isPureResponse ResponseIsPure(string postData)
        {

            isPureResponse r = new isPureResponse();

            r.IsPure = true;

            return r;

            
        }
    }
}
