/*
 * Keeps a fixed English word list for charades, each word paired with a difficulty, built lazily
 * into one static list.
 */
using System.Collections.Generic;

namespace TorteTor.VaultServer.BackendData
{
    public class Activities
    {



        public class Charades
        {
            public class WordData
            {
                public string EN_US { get; set; }
                public int Difficulty { get; set; }
            }

            /// <summary>
            /// This field is public, so assigning it directly replaces the list the property
            /// returns.
            /// </summary>
            public static List<WordData> charadesWordsInstance;
            /// <summary>
            /// Builds the 18-word list on the first read and returns that same list afterwards, so
            /// changes made by callers persist. Every word currently has difficulty 0.
            /// </summary>
            public static List<WordData> CharadesWordsInstance
            {
                get
                {

                    if (charadesWordsInstance == null)
                    {
                        charadesWordsInstance = new List<WordData>
                        {
                            new WordData{EN_US = "Vault", Difficulty = 0},
                            new WordData{EN_US = "Boat", Difficulty = 0},
                            new WordData{EN_US = "Post Office", Difficulty = 0},
                            new WordData{EN_US = "Basketball", Difficulty = 0},
                            new WordData{EN_US = "Trampoline", Difficulty = 0},
                            new WordData{EN_US = "Cookies", Difficulty = 0},
                            new WordData{EN_US = "Ground", Difficulty = 0},
                            new WordData{EN_US = "Board Game", Difficulty = 0},
                            new WordData{EN_US = "Glove", Difficulty = 0},
                            new WordData{EN_US = "High Heels", Difficulty = 0},
                            new WordData{EN_US = "Chocolate", Difficulty = 0},
                            new WordData{EN_US = "Umbrella", Difficulty = 0},
                            new WordData{EN_US = "The Wizard of Oz", Difficulty = 0},
                            new WordData{EN_US = "Laser", Difficulty = 0},
                            new WordData{EN_US = "Machine", Difficulty = 0},
                            new WordData{EN_US = "Think", Difficulty = 0},
                            new WordData{EN_US = "Music", Difficulty = 0},
                            new WordData{EN_US = "Bank", Difficulty = 0}
                        };
                    }
                    return charadesWordsInstance;
                }
            }
        }
    }
}
