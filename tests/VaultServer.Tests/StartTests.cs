/*
 * Checks how the program behaves as a process: the name server's address list, the program ending
 * while a process with a cheat name runs, settings surviving a restart, and some fixed API
 * replies. Tests that end or restart the program leave a fresh one running through Start or
 * Restart. This matters because the other tests in the class share the same program.
 */
using Newtonsoft.Json.Linq;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace TorteTor.Tests
{
    public class StartTests : IClassFixture<VaultProgram>
    {
        readonly VaultProgram program;

        public StartTests(VaultProgram program)
        {
            this.program = program;
        }

        [Fact]
        public void NameServerGivesTheServerAddresses()
        {
            // Port 56 is the name server. Its body is read as ASCII and parsed as a JSON object of
            // server addresses, which should match the other three fixed ports.
            JObject names = JObject.Parse(Encoding.ASCII.GetString(program.RequestBytes(56, "/")));

            Assert.Equal("http://localhost:56700/", (string)names["API"]);
            Assert.Equal("http://localhost:56702/", (string)names["Images"]);
            Assert.Equal("ws://localhost:56701/", (string)names["Notifications"]);
        }

        [Fact]
        public void AProcessNamedCheatEndsTheProgram()
        {
            // The copy of sleep lives in the test's own data folder, and its name is the only
            // thing that sets it apart from sleep.
            string cheat = Path.Combine(program.DataPath, "cheatsleep");
            // The wait ensures the copy is complete before it is started.
            Process.Start("cp", $"/bin/sleep \"{cheat}\"").WaitForExit();
            // Sixty seconds outlasts the 30 s wait, so the process is still running for as long as
            // the program is watched.
            using (Process cheatProcess = Process.Start(cheat, "60"))
            {
                try
                {
                    // Mono can be late to tell that a child ended, so its closed ports tell it; the
                    // notification server's port closes last, about a second after the name server's
                    program.WaitFor(() => !VaultProgram.Ports.Any(VaultProgram.Listening), "the program's ports to close", false);
                }
                finally
                {
                    // Killed in finally so the copy never outlives a failed wait.
                    cheatProcess.Kill();
                    cheatProcess.WaitForExit();
                }
            }
            // A new program is started because the rest of the class still needs one.
            program.Start();
        }

        [Fact]
        public void ASetSettingIsReadBackByANewProcess()
        {
            // Restarting first means the setting is written by a newly started process.
            program.Restart();
            program.Post("/api/settings/v2/set", "{\"Key\":\"QualitySettings\",\"Value\":\"4\"}");

            // After a second restart the value can only come from what the first process saved
            // under the data folder.
            program.Restart();

            // Single fails if the key is missing or appears twice.
            JToken quality = program.GetJson("/api/settings/v2/").Single(setting => (string)setting["Key"] == "QualitySettings");
            Assert.Equal("4", (string)quality["Value"]);
        }

        [Fact]
        public void ConfigCarriesThreeDailyObjectivesForEachWeekday()
        {
            JArray days = (JArray)program.GetJson("/api/config/v2")["DailyObjectives"];
            int[] checklistObjectives = program.GetJson("/api/checklist/v1/current").Select(entry => (int)entry["Objective"]).ToArray();

            Assert.Equal(7, days.Count);
            Assert.All(days, day => Assert.Equal(3, day.Count()));
            // The 21 objective types, read day by day, must equal the checklist's Objective values
            // in the same order.
            Assert.Equal(checklistObjectives, days.SelectMany(day => day).Select(objective => (int)objective["type"]));
            Assert.Equal(1, (int)days[0][0]["score"]);
        }

        [Fact]
        public void ChallengeGivesAnEmptyWeeklyChallenge()
        {
            JToken challenge = program.GetJson("/api/challenge/v1/getCurrent");

            Assert.True((bool)challenge["Success"]);
            Assert.Empty(challenge["WeeklyData"]);
        }

        [Fact]
        public void PlayerEventsAreEmpty()
        {
            // The exact text is compared, so key order and the absence of whitespace matter too.
            Assert.Equal("{\"Created\":[],\"Responses\":[]}", program.Get("/api/playerevents/v1/all"));
        }
    }
}
