/*
 * Runs the built server under mono as a child process and gives tests ways to reach it. Start
 * points config and pictures at a temporary folder owned by this instance, and content and
 * registry at the repository's stubs. It then blocks until all four ports accept connections. Stop
 * kills the process and waits for it to end, while Dispose also deletes the data folder. HTTP
 * calls go through RequestBytes: Get and Post target port 56700 and decode UTF-8, and GetJson and
 * PostJson also parse the result. WaitFor is the polling loop used both here and by tests.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using WebSocketSharp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorteTor.Tests
{
    /// <summary>
    /// The built program, started as the README starts it, with its save data and pictures in a
    /// folder of its own. One a test class; the servers' fixed ports allow one at a time.
    /// </summary>
    public sealed class VaultProgram : IDisposable
    {
        /// <summary>
        /// Found by walking up from the test binaries' folder to the first folder that holds
        /// "stubs".
        /// </summary>
        public static readonly string RepoPath = FindRepo(AppDomain.CurrentDomain.BaseDirectory);
        public const string Region = "jp";
        public static readonly int[] Ports = { 56, 56700, 56701, 56702 };
        /// <summary>
        /// A new Guid gives each instance its own data folder.
        /// </summary>
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "vaultserver-tests-" + Guid.NewGuid());
        /// <summary>
        /// Lies under the config folder passed as XDG_CONFIG_HOME, where tests can place player
        /// files for the server to read.
        /// </summary>
        public string PlayersPath { get { return Path.Combine(DataPath, "config", "VaultServer", "Servers", "0", "Players"); } }
        /// <summary>
        /// Replaced by each call to Start.
        /// </summary>
        public Process Process;

        public VaultProgram()
        {
            Directory.CreateDirectory(DataPath);
            Start();
        }

        static string FindRepo(string path)
        {
            // The trailing separator is trimmed because GetDirectoryName of a path ending in one
            // returns the same folder. With no such ancestor the walk reaches the root, where
            // GetDirectoryName returns null and Path.Combine throws.
            return Directory.Exists(Path.Combine(path, "stubs")) ? path : FindRepo(Path.GetDirectoryName(path.TrimEnd(Path.DirectorySeparatorChar)));
        }

        public void Start()
        {
            // The region argument is what the session tests expect back as PhotonRegionId.
            ProcessStartInfo start = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VaultServer.exe")}\" {Region}")
            {
                WorkingDirectory = Path.Combine(RepoPath, "src"),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // Makes mono match file paths regardless of case and path separator.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(RepoPath, "stubs", "registry");
            start.EnvironmentVariables["VAULTSERVER_CONTENT_URL"] = new Uri(Path.Combine(RepoPath, "stubs", "content") + "/").AbsoluteUri;
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(DataPath, "config");
            start.EnvironmentVariables["XDG_PICTURES_DIR"] = Path.Combine(DataPath, "pictures");
            Process = Process.Start(start);
            // Reading both redirected streams keeps their pipes drained; a full pipe would block
            // the child's writes.
            Process.BeginOutputReadLine();
            Process.BeginErrorReadLine();
            foreach (int port in Ports)
            {
                // Start returns only once every port accepts a connection, and it fails sooner if
                // the process ends first.
                WaitFor(() => Listening(port), "port " + port);
            }
        }

        public void Stop()
        {
            // Kill throws on a process that has already ended, hence the check; WaitForExit runs
            // either way.
            if (!Process.HasExited) Process.Kill();
            Process.WaitForExit();
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public void Dispose()
        {
            Stop();
            Directory.Delete(DataPath, true);
        }

        /// <summary>
        /// Polls for up to 30 s; unless whileRunning is false, it fails at once when the program ended.
        /// </summary>
        public void WaitFor(Func<bool> condition, string what, bool whileRunning = true)
        {
            // Polls every 100 ms, and a condition already true returns at once. Since && binds
            // tighter than ||, the loop fails on a timeout, or on exit when whileRunning is true;
            // either failure carries the "Timed out" message.
            for (DateTime end = DateTime.Now.AddSeconds(30); !condition(); Thread.Sleep(100))
            {
                Assert.False(DateTime.Now > end || whileRunning && Process.HasExited, "Timed out waiting for " + what);
            }
        }

        public static bool Listening(int port)
        {
            try
            {
                // A successful connect is the whole check; the client is closed straight away.
                using (TcpClient client = new TcpClient("localhost", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// GET, or POST when a body is given.
        /// </summary>
        public byte[] RequestBytes(int port, string path, byte[] body = null, string contentType = "application/x-www-form-urlencoded")
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create($"http://localhost:{port}{path}");
            // Post always sends the default content type, so JSON bodies also go out labelled as
            // form data.
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            // GetResponse throws a WebException on an error status, which fails the calling test.
            using (WebResponse response = request.GetResponse())
            using (MemoryStream memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }

        public string Get(string path)
        {
            return Encoding.UTF8.GetString(RequestBytes(56700, path));
        }

        public string Post(string path, string body)
        {
            return Encoding.UTF8.GetString(RequestBytes(56700, path, Encoding.UTF8.GetBytes(body)));
        }

        public JToken GetJson(string path)
        {
            return JToken.Parse(Get(path));
        }

        public JToken PostJson(string path, string body)
        {
            return JToken.Parse(Post(path, body));
        }

        /// <summary>
        /// Sends each message to the websocket path and returns the replies in order.
        /// </summary>
        public string[] WebSocketReplies(string path, params string[] messages)
        {
            // Replies arrive on the socket's event thread and are queued here for the test thread.
            BlockingCollection<string> replies = new BlockingCollection<string>();
            using (WebSocket socket = new WebSocket("ws://localhost:56701" + path))
            {
                socket.OnMessage += (sender, e) => replies.Add(e.Data);
                socket.Connect();
                string[] result = new string[messages.Length];
                for (int i = 0; i < messages.Length; i++)
                {
                    socket.Send(messages[i]);
                    // Each message waits up to 10 s for the next queued reply, so replies are
                    // paired with messages by order alone.
                    Assert.True(replies.TryTake(out result[i], 10000), "No reply to " + messages[i]);
                }
                return result;
            }
        }
    }
}
