/*
 * Keeps a lazily loaded, shared list of unlocked avatar items (a description plus an unlock level)
 * backed by the local Items save data. The first read of UnlockedItemsInstance decodes the saved
 * data, AddItems appends an item and rewrites all of it, and OwnsItem scans for an exact
 * description match. EquipmentData only holds properties.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorteTor.VaultServer.BackendData
{
	class Wardrobe
	{
		public class Items
		{
			public class AvatarItem
			{
				public string AvatarItemDesc { get; set; }
				public int UnlockedLevel { get; set; }
			}

			/// <summary>
			/// Stays null until the first read of UnlockedItemsInstance.
			/// </summary>
			private static List<AvatarItem> unlockedItems;
			public static List<AvatarItem> UnlockedItemsInstance
			{
				get
				{
					if (unlockedItems == null)
					{
						LoadItems();
					}
					return unlockedItems;
				}
			}
			private static void LoadItems()
			{
				List<AvatarItem> avatarItems = new List<AvatarItem>();
				if (LocalSaveData.ContainsSaveDataType(LocalSaveData.SaveDataType.Items))
				{
					using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(LocalSaveData.LoadConfigData(LocalSaveData.SaveDataType.Items))))
					{
						// Each record is a length-prefixed string followed by a four-byte int; a
						// truncated last record makes the read throw.
						while (binaryReader.BaseStream.Position != binaryReader.BaseStream.Length)
						{
							AvatarItem avatarItem = new AvatarItem();
							avatarItem.AvatarItemDesc = binaryReader.ReadString();
							avatarItem.UnlockedLevel = binaryReader.ReadInt32();
							avatarItems.Add(avatarItem);
						}
					}
				}

				// With no saved Items data, the list starts empty rather than null.
				unlockedItems = avatarItems;
			}
			public static void AddItems(string ItemDesc, int UnlockedLevel)
			{
				AvatarItem avatarItem = new AvatarItem();
				avatarItem.AvatarItemDesc = ItemDesc;
				avatarItem.UnlockedLevel = UnlockedLevel;
				// Going through the property loads the saved list first; duplicates are not
				// checked.
				UnlockedItemsInstance.Add(avatarItem);
				SaveItems();
			}

			private static void SaveItems()
			{
				byte[] data;
				using (MemoryStream memoryStream = new MemoryStream())
				{
					using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
					{
						// Writes every item in the layout LoadItems reads back.
						foreach (AvatarItem avatarItem in unlockedItems)
						{
							binaryWriter.Write(avatarItem.AvatarItemDesc);
							binaryWriter.Write(avatarItem.UnlockedLevel);
						}
					}
					data = memoryStream.ToArray();
				}
				LocalSaveData.SaveConfigData(LocalSaveData.SaveDataType.Items, data);
			}

			public static bool OwnsItem(string ItemDesc)
			{
				// An empty description counts as owned without loading the list.
				if (ItemDesc == "")
				{
					return true;
				}

				foreach (AvatarItem item in UnlockedItemsInstance)
				{
					if (item.AvatarItemDesc == ItemDesc) return true;
				}
				return false;
			}
		}
		public class EquipmentData
		{
			public EquipmentData()
			{
			}

			public string PrefabName { get; set; }

			public string ModificationGuid { get; set; }

			public int UnlockedLevel { get; set; }

			public bool Favorited { get; set; }
		}
	}
}
