// Stand-in for the UI toolkit's inventory example classes (InvBaseItem, InvGameItem, InvDatabase, InvEquipment,
// UIItemSlot, UIItemStorage) that the example scripts in src/ build on.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Head, Body, Hands, Legs, Feet, Weapon, Shield }

	public int id;
	public string name;
	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 1;
	public GameObject attachment;	// prefab put on the attachment point of the slot when equipped
}

public class InvGameItem
{
	public enum Quality { Ruined, Cracked, Rough, Plain, Fair, Fine, Good, Great, Rare, Noble, Grand, Mythic }

	public Quality quality = Quality.Plain;
	public int itemLevel = 1;

	int m_ID;
	InvBaseItem m_BaseItem;

	public InvGameItem(int id, InvBaseItem baseItem)
	{
		m_ID = id;
		m_BaseItem = baseItem;
	}

	public InvBaseItem baseItem { get { return m_BaseItem; } }
	public string name { get { return m_BaseItem != null ? m_BaseItem.name : null; } }
}

// Every enabled database is in the list.
public class InvDatabase : MonoBehaviour
{
	public static List<InvDatabase> list = new List<InvDatabase>();

	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
			foreach (InvBaseItem item in db.items)
				if (item.id == id) return item;
		return null;
	}
}

// One item per slot; equipping puts the item's prefab on the attachment points of that slot under this object.
public class InvEquipment : MonoBehaviour
{
	Dictionary<InvBaseItem.Slot, InvGameItem> m_Items = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	public InvGameItem Equip(InvGameItem item)
	{
		return item != null ? Replace(item.baseItem.slot, item) : null;
	}

	// Returns the item taken off; an item of another slot is handed back unchanged.
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && item.baseItem.slot != slot) return item;
		InvGameItem prev = GetItem(slot);
		m_Items[slot] = item;
		GameObject prefab = item != null ? item.baseItem.attachment : null;
		// the attachment point is the game's own component, so it is reached by its members
		foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>())
		{
			if (mb.GetType().Name != "InvAttachmentPoint") continue;
			dynamic point = mb;
			if (point.slot == slot) point.Attach(prefab);
		}
		return prev;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return m_Items.TryGetValue(slot, out item) ? item : null;
	}
}

// Numbered item places.
public class UIItemStorage : MonoBehaviour
{
	List<InvGameItem> m_Items = new List<InvGameItem>();

	public InvGameItem GetItem(int slot)
	{
		return slot >= 0 && slot < m_Items.Count ? m_Items[slot] : null;
	}

	// Returns the item that was there.
	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0) return item;
		while (m_Items.Count <= slot) m_Items.Add(null);
		InvGameItem prev = m_Items[slot];
		m_Items[slot] = item;
		return prev;
	}
}

// A slot shows its observed item's name on its label each frame; a click swaps the slot's item with the item in hand.
public abstract class UIItemSlot : MonoBehaviour
{
	public UILabel label;

	static InvGameItem s_Held;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	protected void Update()
	{
		if (label == null) return;
		InvGameItem item = observedItem;
		label.text = item != null ? item.name : string.Empty;
	}

	protected void OnClick()
	{
		s_Held = Replace(s_Held);
		Update();
	}
}
