/*
 * Forwards a mouse press on this object to the UIItemSlot on its parent, which is looked up once
 * in Start.
 */
using UnityEngine;
using PrivaRa;

public class UIItemEvent : MonoBehaviour
{
	private UIItemSlot pkItemSlot;

	// Use this for initialization
	void Start ()
	{
		if(transform.parent != null)
			pkItemSlot = transform.parent.GetComponent<UIItemSlot>();
      }

    public void OnMouseDown()
    {
		if(pkItemSlot != null)
			pkItemSlot.OnClickSelected();
    }
}
