/*
 * Passes Unity mouse callbacks and trigger contacts on this object to a replaceable ICharEvent
 * handler, which is a GkCharEvent by default. Trigger events pass on the other character's client
 * ID.
 */
using UnityEngine;

public class CharEvent : MonoBehaviour 
{	
	// 캐릭터 인풋을 담당함 (마우스 혹은 트리거)
	private ICharEvent	m_kCharEvent = null;
	private int			nClientID	 = 0;

	public CharEvent()
	{
		this.m_kCharEvent = new GkCharEvent();
	}

	public ICharEvent CharInput
	{
		get { return this.m_kCharEvent; }
		// Every callback below calls the handler without a null check, so it must not be set to
		// null.
		set { this.m_kCharEvent = value; }
	}

	public int CharClientID
	{
		get { return this.nClientID; }
		set { this.nClientID = value; }
	}

	// Event Call Back!!
	void OnMouseEnter() 
	{
		this.m_kCharEvent.MouseEvent_Enter();
	}

	void OnMouseOver()
	{
		this.m_kCharEvent.MouseEvent_Over();
	}

	void OnMouseDown()
	{
		this.m_kCharEvent.MouseEvent_Down();
	}

	void OnMouseUpAsButton()
	{
		this.m_kCharEvent.MouseEvent_ButtonUp();
	}

	void OnMouseExit()
	{
		this.m_kCharEvent.MouseEvent_Exit();
	}

	void OnTriggerEnter(Collider other)
	{
		// Looks on the other collider's object and its children, and skips colliders with no
		// CharEvent.
		CharEvent kTrigger = other.GetComponentInChildren<CharEvent>();
		if (null != kTrigger)
		{
			this.m_kCharEvent.TriggerEvent_Enter(kTrigger.CharClientID);
		}
	}

	void OnTriggerExit(Collider other)
	{
		CharEvent kTrigger = other.GetComponentInChildren<CharEvent>();
		if (null != kTrigger)
		{
			this.m_kCharEvent.TriggerEvent_Exit(kTrigger.CharClientID);
		}
	}
}
