
/// <summary>
/// Input of a 3D character: CharEvent forwards Unity's mouse and trigger callbacks here. The
/// trigger calls pass the client id of the other character.
/// </summary>
public interface ICharEvent
{
	void MouseEvent_Enter();
	void MouseEvent_Over();
	void MouseEvent_Down();
	void MouseEvent_ButtonUp();
	void MouseEvent_Exit();
	void TriggerEvent_Enter(int id);
	void TriggerEvent_Exit(int id);
}
