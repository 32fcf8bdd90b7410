using System.Collections.Generic;

namespace TorteTor.VaultServer.Backend
{
    internal class PlayerEvents
    {
        public class PlayerEventsData
        {
            public List<object> Created { get; set; }
            public List<object> Responses { get; set; }
        }

        /// <summary>
        /// The server keeps no events, so both lists stay empty.
        /// </summary>
        public static PlayerEventsData playerEventsAll = new PlayerEventsData()
        {
            Created = new List<object>(),
            Responses = new List<object>()
        };
    }
}
