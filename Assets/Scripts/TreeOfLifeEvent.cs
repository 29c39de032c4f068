/*
 * Registers this object as the UI camera, and sends the player to the village stage on request.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreeOfLifeEvent : MonoBehaviour
{
	void Start()
	{
		TSingleton<PrivaRa.GkUIManager>.Instance.SetUICamera(this.gameObject);
	}

	public void OnGoToVillage()
	{
		TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
	}
}
