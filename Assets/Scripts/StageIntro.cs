/*
 * Starts the game flow: entering loads the stored game info and drops preloaded audio. FinishIntro
 * then moves to the system-check stage, and only its first call does so, even if it is called
 * again.
 */
using UnityEngine;
using PrivaRa;
using RenbeRia;

public class StageIntro : GkStage
{
	bool bFinishIntro = false;

	protected override void Init()
	{
		bFinishIntro = false;
	}

	protected override void Release()
	{
	}


	public override void Enter()
	{
		Init();

		TSingleton<GkSystemInformation>.Instance.LoadGameInfo();
		TSingleton<GkSoundManager>.Instance.DeletePreloadAudio();
	}

	public override void Leave()
	{
		Release();
	}

	public void FinishIntro()
	{
		if (bFinishIntro == false)
		{
			TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_SYSTEM_CHECK);
		}

		bFinishIntro = true;
	}
}
