/*
 * Starts the vault server: an optional first argument replaces the region ID, then a
 * process-watching thread, three HTTP servers and a WebSocket notification server are started in
 * turn.
 */
using TorteTor.VaultServer.ServerBehaviours;

namespace TorteTor
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                // Only the first argument is read; with none, the region stays "eu".
                VaultConfig.photonRegionID = args[0];
            }

            System.Console.WriteLine("Initiating VaultServer v2018.1.0.2");
            System.Console.WriteLine("VaultServer was created by ExampleAuthor#0000. If you did not download this from the official vault server, this copy may be infected.");

            VaultAntiHack GlobalAntiHackThread = new VaultAntiHack();

            //Add Servers/Behaviors
            Server NameServer = new Server(new NameServerBehaviour(VaultConfig.PORT_NameServer, "Name"));
            Server APIServer = new Server(new APIServerBehaviour(VaultConfig.PORT_APIServer, "API"));
            Server ImageServer = new Server(new ImageServerBehaviour(VaultConfig.PORT_ImageServer, "Image"));

            // Main returns after this, and the foreground threads started by the constructors keep
            // the process running.
            VaultSocketServer NotiServer = new VaultSocketServer("Notification", VaultConfig.PORT_WebSocketServer);
        }
    }
}
