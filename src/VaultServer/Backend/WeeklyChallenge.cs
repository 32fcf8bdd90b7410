namespace TorteTor.VaultServer.Backend
{
    public class WeeklyChallenge
    {
        /// <summary>
        /// The challenge reply carries an empty one.
        /// </summary>
        public class WeeklyData
        {
        }
    }
}
