/*
 * Default ICharEvent whose handlers all do nothing; subclasses override the virtual methods to
 * react to forwarded mouse and trigger events.
 */
using UnityEngine;

public class GkCharEvent : ICharEvent
{
	public GkCharEvent()
	{

	}

	//마우스 이벤트 
	public virtual void MouseEvent_Enter()
	{
		
	}

	public virtual void MouseEvent_Over()
	{
	}

	public virtual void MouseEvent_Down()
	{
		
	}

	public virtual void MouseEvent_ButtonUp()
	{
		
	}

	public virtual void MouseEvent_Exit()
	{
		
	}
	//트리거 이벤트 
	public virtual void TriggerEvent_Enter(int id)
	{

	}

	public virtual void TriggerEvent_Exit(int id)
	{

	}
	
}
