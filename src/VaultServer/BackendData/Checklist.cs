/*
 * Defines a fixed checklist of 21 entries in one static list, ordered 0 to 20. Each entry pairs an
 * objective code with how many times it must be met and the credit it grants.
 */
using System.Collections.Generic;

namespace TorteTor.VaultServer.BackendData
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly.
    /// </summary>
    class Checklist
    {
        /// <summary>
        /// Order gives the entry's position and Objective is kept as a plain number. Count is the
        /// number of completions required, and CreditAmount is the credit granted.
        /// </summary>
        public class ChecklistEntry
        {
            public int Order { get; set; }
            public int Objective { get; set; }
            public int Count { get; set; }
            public int CreditAmount { get; set; }
        }

        /// <summary>
        /// Built once, when the class is first used, and shared by all callers. Most entries need
        /// one completion; Orders 10, 11, 15 and 16 need 3, and Order 13 needs 20 for 80 credit.
        /// The credits across all 21 entries add up to 1220.
        /// </summary>
        public static List<ChecklistEntry> currentChecklistInstance = new List<ChecklistEntry>{
            new ChecklistEntry
            {
                Order = 0,
                Objective = 301,
                Count = 1,
                CreditAmount = 10
            },
            new ChecklistEntry
            {
                Order = 1,
                Objective = 701,
                Count = 1,
                CreditAmount = 30
            },
            new ChecklistEntry
            {
                Order = 2,
                Objective = 601,
                Count = 1,
                CreditAmount = 30
            },
            new ChecklistEntry
            {
                Order = 3,
                Objective = 1000,
                Count = 1,
                CreditAmount = 30
            },
            new ChecklistEntry
            {
                Order = 4,
                Objective = 39,
                Count = 1,
                CreditAmount = 200
            },
            new ChecklistEntry
            {
                Order = 5,
                Objective = 40,
                Count = 1,
                CreditAmount = 100
            },
            new ChecklistEntry
            {
                Order = 6,
                Objective = 35,
                Count = 1,
                CreditAmount = 10
            },
            new ChecklistEntry
            {
                Order = 7,
                Objective = 3,
                Count = 1,
                CreditAmount = 10
            },
            new ChecklistEntry
            {
                Order = 8,
                Objective = 3000,
                Count = 1,
                CreditAmount = 50
            },
            new ChecklistEntry
            {
                Order = 9,
                Objective = 3001,
                Count = 1,
                CreditAmount = 200
            },
            new ChecklistEntry
            {
                Order = 10,
                Objective = 801,
                Count = 3,
                CreditAmount = 50
            },
            new ChecklistEntry
            {
                Order = 11,
                Objective = 400,
                Count = 3,
                CreditAmount = 50
            },
            new ChecklistEntry
            {
                Order = 12,
                Objective = 2000,
                Count = 1,
                CreditAmount = 20
            },
            new ChecklistEntry
            {
                Order = 13,
                Objective = 2003,
                Count = 20,
                CreditAmount = 80
            },
            new ChecklistEntry
            {
                Order = 14,
                Objective = 36,
                Count = 1,
                CreditAmount = 20
            },
            new ChecklistEntry
            {
                Order = 15,
                Objective = 1010,
                Count = 3,
                CreditAmount = 30
            },
            new ChecklistEntry
            {
                Order = 16,
                Objective = 1030,
                Count = 3,
                CreditAmount = 30
            },
            new ChecklistEntry
            {
                Order = 17,
                Objective = 1001,
                Count = 1,
                CreditAmount = 100
            },
            new ChecklistEntry
            {
                Order = 18,
                Objective = 14,
                Count = 1,
                CreditAmount = 50
            },
            new ChecklistEntry
            {
                Order = 19,
                Objective = 15,
                Count = 1,
                CreditAmount = 100
            },
            new ChecklistEntry
            {
                Order = 20,
                Objective = 38,
                Count = 1,
                CreditAmount = 20
            },
        };


    }
}
