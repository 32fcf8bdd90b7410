/*
 * Contract a Server relies on: listening port, display name, pause after each reply, and the bytes
 * to send for a raw URL.
 */
using System.Net;

namespace TorteTor
{
    abstract class ServerBehaviour
    {
        public abstract int Port { get; set; }
        public abstract string ServerName { get; set; }
        public abstract byte[] ProcessURI(string uri, HttpListenerRequest request);
        public abstract int SleepTime { get; set; }
    }
}
