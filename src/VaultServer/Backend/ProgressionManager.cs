using System.Linq;
using TorteTor.VaultServer.BackendData;

namespace TorteTor.VaultServer.Backend
{
    public class ProgressionManager
    {
        public class Objective
        {
            public int type { get; set; }
            public int score { get; set; }
        }

        /// <summary>
        /// One array a weekday, Sunday first, each of three objectives (the progress holds Index 0
        /// to 2): the checklist's 21 objectives, taken three at a time in its order.
        /// </summary>
        public static Objective[][] DailyObjectivesInstance = Enumerable.Range(0, 7)
            .Select(day => Checklist.currentChecklistInstance.Skip(day * 3).Take(3)
                .Select(entry => new Objective { type = entry.Objective, score = entry.Count }).ToArray())
            .ToArray();
    }
}
