/*
 * Groups small data shapes used in responses: a key/value pair, a success flag with a message, and
 * the same with attached WeeklyData.
 */
using TorteTor.VaultServer.Backend;

namespace TorteTor.VaultServer.BackendData
{
    public class Generic
    {

        public class RecNetKeyValue
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        public class RecNetActionComplete
        {
            public bool Success { get; set; }
            public string Message { get; set; }
        }

        public class WeeklyActionComplete
        {
            public bool Success { get; set; }
            public string Message { get; set; }
            public WeeklyChallenge.WeeklyData WeeklyData { get; set; }

            /// <summary>
            /// A new instance reports success with the message "WeeklyData" and a
            /// default-constructed WeeklyData object, so callers need set nothing.
            /// </summary>
            public WeeklyActionComplete()
            {
                Success = true;
                Message = $"WeeklyData";
                WeeklyData = new WeeklyChallenge.WeeklyData();
            }
        }
    }
}
