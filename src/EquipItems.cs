using UnityEngine;

/// <summary>
/// Example script showing how to equip several random items.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	// A list of IDs for the items you want to equip
	public int[] itemIDs;

	/// <summary>
	/// Runs once: equips each listed item with random quality and level, then removes only this
	/// component.
	/// </summary>
	void Start ()
	{
		// A null or empty list equips nothing, but the component is still destroyed below.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			// Inventory component is required for the equipment to work
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Since we want a bunch of random items all of different quality, we create a
			// list of the available quality options (= 12, or otherwise the number of values in the enum)

			int maxQuality = 12;

			// Equip random items
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];

				// Use the item's ID to look up its database entry
				InvBaseItem baseItem = InvDatabase.FindByID(itemID);
				
				// Unknown IDs get a warning and are skipped; the rest are still equipped.
				if (baseItem != null)
				{
					// Item data is only valid for currently logged items, so we create a new item
					InvGameItem item = new InvGameItem(itemID, baseItem);

					// Assign the item quality -- we could've also used Random.Range(min, max+1)
					item.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);

					// Give the item a random level between the two possible values
					item.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);

					// Send this item to the inventory component
					eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}

		// No more need for this script
		Destroy(this);
	}
}
