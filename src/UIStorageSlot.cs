/*
 * Ties an item slot to one index of a UIItemStorage and reads and swaps items through it.
 */
using UnityEngine;
using System;

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot {

	public UIItemStorage storage;

	public int slot;
	
	protected override InvGameItem observedItem { get { return (storage != null) ? storage.GetItem(slot) : null; } }

	/// <summary>
	/// Retrieve the proper item.
	/// </summary>
	
	protected override InvGameItem Replace (InvGameItem item)
	{

		// If there is no storage, the offered item is handed back unchanged.
		return (storage!= null) ? storage.Replace(slot, item) : item;
	}
}
