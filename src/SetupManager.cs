using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Loads the item data shipped in Resources and keeps the six item categories, every item by id
/// and the player's mastery.
/// </summary>
public class SetupManager : MonoBehaviour {

	public class Item {
		public string id;
		public int level;
		public int subCategory;
		public float length;
		public float trailLength;
		public List<string> wieldSlots = new List<string>();
		public List<string> colors = new List<string>();
		public List<int> stats = new List<int>();

		/// <summary>
		/// Stat 1 of a weapon is its soul bonus.
		/// </summary>
		public int GetStat(int index){
			return stats[index];
		}
	}

	/// <summary>
	/// 0 weapons, 1 hats, 2 bracelets, 3 cloaks, 4 skins, 5 unused.
	/// </summary>
	public class ItemCategory {
		public string equippedItemId;
		public List<Item> items;
		public Item equippedItem;
		public Dictionary<string, Item> itemsByName = new Dictionary<string, Item>();
	}

	public class PlayerData {
		public int mastery;
		public List<ItemCategory> itemCategories;
	}

	public static PlayerData data;
	public static Dictionary<string, Item> items;
	public static int mastery;

	void Awake () {
		data = JsonUtility.FromJson<PlayerData>(Resources.Load<TextAsset>("items").text);
		mastery = data.mastery;
		items = new Dictionary<string, Item>();
		foreach(ItemCategory category in data.itemCategories){
			foreach(Item item in category.items){
				category.itemsByName[item.id] = item;
				items[item.id] = item;
			}
			category.itemsByName.TryGetValue(category.equippedItemId, out category.equippedItem);
		}
	}
}
