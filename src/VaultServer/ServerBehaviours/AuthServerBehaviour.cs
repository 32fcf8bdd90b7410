/*
 * Declares an auth server behaviour with an empty constructor and no members.
 */
namespace TorteTor.VaultServer.ServerBehaviours
{
    internal class AuthServerBehaviour
    {
        public AuthServerBehaviour()
        {
        }
    }
}
