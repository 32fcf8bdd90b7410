using System;
using System.Net;
using System.IO;
using System.Threading;

using TorteTor.VaultServer.Backend;

namespace TorteTor
{
    class VaultAntiHack
    {
        /// <summary>
        /// Entries are lowercase because they are matched against the lowercased process name.
        /// </summary>
        static string[] blackList = { "cheatengine", "cheat", "567" };
        static string[] whiteList = { "WhitelistGoesHere" };

        public VaultAntiHack()
        {
            Thread HackFindingThread = new Thread(FindHacks);
            HackFindingThread.Start();
        }

        public void FindHacks()
        {
            while (true)
            {
                System.Diagnostics.Process[] proccesses = System.Diagnostics.Process.GetProcesses();

                foreach (System.Diagnostics.Process process in proccesses)
                {
                    string processName;
                    try
                    {
                        processName = process.ProcessName.ToLower();
                    }
                    catch (InvalidOperationException)
                    {
                        // The process ended after GetProcesses listed it.
                        continue;
                    }
                    foreach (string value in blackList)
                    {
                        // Any process whose lowercased name merely contains an entry counts as a
                        // match.
                        if (processName.Contains(value))
                        {
                            bool isWhitelisted = false;
                            foreach (string w in whiteList)
                            {
                                // A whitelist entry must equal the whole lowercased process name.
                                // A partial match does not exempt it.
                                if (processName == w)
                                {
                                    isWhitelisted = true;
                                }
                            }
                            // Exits the whole process with code 0, which stops every server thread
                            // too.
                            if (!isWhitelisted) Environment.Exit(0);
                        }
                    }
                }
            }
        }
    }


    class Server
    {
        ServerBehaviour ServerBehaviourInstance;
        private HttpListener serverListener = new HttpListener();

        public Server(ServerBehaviour serverBehaviour)
        {
            ServerBehaviourInstance = serverBehaviour;
            // This only guards thread creation. Exceptions thrown inside StartListen are not
            // caught here.
            try
            {
                System.Console.WriteLine("Setting up " + ServerBehaviourInstance.ServerName + " Server... ");

                Thread listenThread = new Thread(StartListen);
                listenThread.Start();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("An Exception Occurred while Listening :" + e.ToString());
            }
        }

        public void StartListen()
        {
            // "+" binds the port for every host name, not only localhost.
            serverListener.Prefixes.Add((string.Format("http://+:{0}/", ServerBehaviourInstance.Port)));

            while (true)
            {
                // Start does nothing once the listener runs, and this one thread serves requests
                // one at a time; stopping it between requests dropped the ones that came meanwhile.
                serverListener.Start();

                //Listening for context & setting listener & response variables
                HttpListenerContext context = serverListener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;

                byte[] buffer;
                try
                {
                    buffer = ServerBehaviourInstance.ProcessURI(request.RawUrl, request);
                }
                catch (Exception e)
                {
                    // A request that fails is answered with an error, and the server goes on.
                    System.Console.WriteLine("An Exception Occurred while Processing :" + e.ToString());
                    response.StatusCode = 500;
                    buffer = new byte[0];
                }

                //Server between the client and this program sucks at writing
                //So we have to do this to set a length limit on the writing process
                response.ContentLength64 = buffer.Length;
                Stream s = response.OutputStream;
                s.Write(buffer, 0, buffer.Length);

                //Scared of overload lmaoz
                Thread.Sleep(ServerBehaviourInstance.SleepTime);

                s.Close();
            }
        }
    }
}
