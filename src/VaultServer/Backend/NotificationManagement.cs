/*
 * Turns an incoming notification-socket message into a reply string. ProcessMessage parses the
 * JSON as a dictionary, dispatches on its api field, and wraps any result in a Reponse whose Id is
 * a ResponseResults code. Only the presence update route is answered with data. Other routes give
 * an empty string, and a message without an api field is echoed back unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TorteTor.VaultServer.Backend
{
    internal class NotificationManagement
    {

        /// <summary>
        /// Serialized as an object with Id and Msg; Msg holds any payload object, here the presence
        /// snapshot.
        /// </summary>
        public class Reponse
        {
            public int Id { get; set; }
            public object Msg { get; set; }

            public static Reponse createResponse(int id, object msg)
            {
                Reponse response = new Reponse();
                response.Id = id;
                response.Msg = msg;

                return response;
            }
        }

        public static string ProcessMessage(string jsonData)
        {
            string responseJson = "";
            // Only a message that is exactly one space is treated as empty and answered with "[]".
            if (jsonData != " ")
            {
                Dictionary<string, object> incomingMessage = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonData);
                if (incomingMessage.ContainsKey("api"))
                {

                    // Newtonsoft reads JSON numbers here as long, so this cast throws if api holds
                    // a non-string value.
                    string api = (string)incomingMessage["api"];
                    switch (api)
                    {
                        //Player presence update
                        case "playerSubscriptions/v1/update":
                            Console.WriteLine("[WSS] Game client sent presence update.");
                            // Replies with Id 12, which is SubscriptionUpdatePresence, and a
                            // freshly built presence snapshot.
                            responseJson = JsonConvert.SerializeObject(Reponse.createResponse((int)ResponseResults.SubscriptionUpdatePresence, PlayerPresence.userCurrentResponse));

                            break;



                        default:
                            Console.WriteLine("[WSS] Unknown API call: " + api);
                            responseJson = "";
                            break;
                    }
                } else {
                    // Without an api key, the original text is returned as the reply.
                    responseJson = jsonData;
                }
            }
            else {
                responseJson = "[]";
            }
            return responseJson;
        }

        /// <summary>
        /// Values are explicit and have gaps, so the numbers sent as Reponse.Id stay fixed if
        /// members are reordered or added.
        /// </summary>
        public enum ResponseResults
        {
            RelationshipChanged = 1,
            MessageReceived = 2,
            MessageDeleted = 3,
            PresenceHeartbeatResponse = 4,
            RefreshLogin = 5,
            SubscriptionUpdateProfile = 11,
            SubscriptionUpdatePresence = 12,
            SubscriptionUpdateGameSession = 13,
            SubscriptionUpdateRoom = 15,
            ModerationQuitGame = 20,
            ModerationUpdateRequired = 21,
            ModerationKick = 22,
            ModerationKickAttemptFailed = 23,
            ServerMaintenance = 25,
            GiftPackageReceived = 30,
            GiftPackageReceivedImmediate = 31,
            ProfileJuniorStatusUpdate = 40,
            RelationshipsInvalid = 50,
            StorefrontBalanceAdd = 60,
            ConsumableMappingAdded = 70,
            ConsumableMappingRemoved = 71,
            PlayerEventCreated = 80,
            PlayerEventUpdated = 81,
            PlayerEventDeleted = 82,
            PlayerEventResponseChanged = 83,
            PlayerEventResponseDeleted = 84,
            PlayerEventStateChanged = 85,
            ChatMessageReceived = 90,
            CommunityBoardUpdate = 95,
            CommunityBoardAnnouncementUpdate = 96,
        }


    }
}
