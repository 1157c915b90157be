using UnityEngine;

/// <summary>
/// Simple script showing how to equip a random item from the database.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	/// <summary>
	/// Each click equips one random item from the first database, if equipment and items exist.
	/// </summary>
	void OnClick ()
	{
		if (equipment == null) return;

		// Get the items
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		// Since we want a bunch of random items all of different quality, we create a
		// list of the available quality options (= 12, or otherwise the number of values in the enum)
		int maxQuality = 12;
		// Yields 0 to Count-1, since the int Random.Range excludes its maximum.
		int itemID = Random.Range(0, items.Count);

		// Retrieve the randonly chosen item's base data
		InvBaseItem baseItem = items[itemID];

		// Item data is only valid for currently logged items, so we create a new item
		InvGameItem item = new InvGameItem(itemID, baseItem);

		// Assign the item quality -- we could've also used Random.Range(min, max+1)
		item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);

		// Give the item a random level between the two possible values
		item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);

		// Send this item to the inventory component
		equipment.Equip(item);
	}
}
