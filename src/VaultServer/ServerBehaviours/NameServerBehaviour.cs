/*
 * Answers every request with the same JSON document. It tells clients where the API, image and
 * notification servers live on localhost, using ports from VaultConfig.
 */
using Newtonsoft.Json;
using System.Net;
using System.Text;

namespace TorteTor.VaultServer.ServerBehaviours
{
    public class NameServerData
    {
        public string API { get; set; }
        public string Notifications { get; set; }
        public string Images { get; set; }
    }

    internal class NameServerBehaviour : ServerBehaviour
    {
        public override int Port { get; set; }
        public override string ServerName { get; set; }
        public override int SleepTime { get; set; }

        /// <summary>
        /// The URLs are built once per instance, when it is created. Notifications uses a ws
        /// scheme, while the other two use http.
        /// </summary>
        private NameServerData NSD = new NameServerData()
        {
            API = $"http://localhost:{VaultConfig.PORT_APIServer}/",
            Images = $"http://localhost:{VaultConfig.PORT_ImageServer}/",
            Notifications = $"ws://localhost:{VaultConfig.PORT_WebSocketServer}/"
        };

        public NameServerBehaviour(int port, string serverName)
        {
            this.Port = port;
            this.ServerName = serverName;
            this.SleepTime = 100;
        }

        public override byte[] ProcessURI(string uri, HttpListenerRequest request)
        {
            // The request path and body are ignored, and the whole object is serialized to ASCII
            // bytes on each call.
            return Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(NSD));
        }
    }
}
