/*
 * Starts a WebSocket server on localhost at the given port with two services: a notification
 * endpoint that hands each message's text to NotificationManagement and sends back its result, and
 * a hub endpoint that answers any message with the same JSON handshake.
 */
using System;
using WebSocketSharp;
using WebSocketSharp.Server;

using TorteTor.VaultServer.Backend;

using Newtonsoft.Json;
using System.Collections.Generic;


namespace TorteTor
{
    class VaultSocketServer
    {
        public VaultSocketServer(string serverName, int port)
        {
            Console.WriteLine("Setting up " + serverName + " server...");
            var wsv = new WebSocketServer(string.Format("ws://localhost:{0}", port));
            wsv.AddWebSocketService<NotificationV2>("/api/notification/v2");
            wsv.AddWebSocketService<Hub>("/hub/v1");
            wsv.Start();
        }

        public class NotificationV2 : WebSocketBehavior
        {
            protected override void OnMessage(MessageEventArgs e)
            {
                // A message whose Data is null gets an empty string back, so every message still
                // receives a reply.
                if (e.Data == null) Send("");
                else Send(NotificationManagement.ProcessMessage(e.Data));
            }
        }

        public class Hub : WebSocketBehavior
        {
            protected override void OnMessage(MessageEventArgs e)
            {
                Send(JsonConvert.SerializeObject(new WebSocketNotificationsHandshake()));
            }
        }

        public class WebSocketNotificationsHandshake
        {
            public string accessToken { get; set; }
            public List<string> availableTransports { get; set; }
            public int negotiateVersion { get; set; }
            public string url { get; set; }

            public WebSocketNotificationsHandshake()
            {
                accessToken = "AccessTokenLololololol";
                availableTransports = new List<string>();
                negotiateVersion = 0;
                url = string.Format("ws://localhost:{0}/", VaultConfig.PORT_WSServer2);
            }
        }
    }
}
