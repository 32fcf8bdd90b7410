/*
 * Counts the consumables a player holds by their description, one entry for each kind, and adds
 * one unit for each grant; Gifts.ConsumeGift calls it when an opened gift carries a consumable.
 */
using System.Collections.Generic;

namespace TorteTor.VaultServer.Backend
{
    internal class Consumables
    {
        public class Consumable
        {
            public int Id { get; set; }
            public string ConsumableItemDesc { get; set; }
            public int Count { get; set; }
        }

        /// <summary>
        /// One entry a kind. Kept in memory, like the gifts they come from.
        /// </summary>
        public static List<Consumable> PlayerConsumablesInstance = new List<Consumable>();

        public static void AddConsumable(string consumableItemDesc)
        {
            Consumable consumable = PlayerConsumablesInstance.Find(c => c.ConsumableItemDesc == consumableItemDesc);
            if (consumable == null)
            {
                // Ids follow list position, so the first kind gets 1 and the second gets 2. Count
                // starts at 0 because the increment below adds the first unit for a new and an old
                // entry alike.
                consumable = new Consumable { Id = PlayerConsumablesInstance.Count + 1, ConsumableItemDesc = consumableItemDesc, Count = 0 };
                PlayerConsumablesInstance.Add(consumable);
            }
            consumable.Count++;
        }
    }
}
