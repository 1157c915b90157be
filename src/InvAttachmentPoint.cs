using UnityEngine;

/// <summary>
/// Attachment point used by InvEquipment. Attach this to the objects that you want
/// to serve as attachment points, such as the hat, left hand, or right hand.
/// </summary>

[AddComponentMenu("NGUI/Examples/Item Attachment Point")]
public class InvAttachmentPoint : MonoBehaviour
{
	public InvBaseItem.Slot slot;

	GameObject mPrefab;
	GameObject mChild;

	/// <summary>
	/// Attach the specified object to the attachment point.
	/// </summary>

	public GameObject Attach (GameObject prefab)
	{
		// The same prefab keeps the current child; a different one or null destroys it.
		if (mPrefab != prefab)
		{
			mPrefab = prefab;
			if (mChild != null) Destroy(mChild);

			if (mPrefab != null)
			{
				Transform t = transform;
				mChild = Instantiate(mPrefab, t.position, t.rotation) as GameObject;
				Transform ct = mChild.transform;
				// Parent first, then zero the local transform so the child sits on the point at
				// unit scale.
				ct.parent = t;
				ct.localPosition = Vector3.zero;
				ct.localRotation = Quaternion.identity;
				ct.localScale = Vector3.one;
			}
		}
		return mChild;
	}
}
