/*
 * Runs the login stage. The first Update attaches the UI camera to "LoginUI", adjusts it for wide
 * screens and marks the stage stable. This runs once even if the object is missing. A 3-second
 * countdown started by SetChangeStageTime moves to the tree-of-life stage. Leave preloads
 * character race data and effects and removes the login dialog.
 */
using UnityEngine;
using PrivaRa;
using RenbeRia;

public class StageLogin : GkStage
{
	bool bSetUICamera = false;
	float fChangeStageTime = 0.0f;

	protected override void Init()
	{
		bSetUICamera = false;
		fChangeStageTime = 0.0f;
	}
	protected override void Release()
	{
	}

	public override void Enter()
	{
		Init();

		MessageBoxDlg msgbox =TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
		if (msgbox != null)
		{
			TSingleton<GkUIManager>.Instance.SetLanguageText(msgbox.gameObject);
		}

		TSingleton<GkUIManager>.Instance.ReadyTutorial();
	}

	public override void Leave()
	{
		TSingleton<GkBundleManager>.Instance.PreloadCharRace(1L);		// 준비했던 캐릭만 로딩

		TSingleton<GkEffectManager>.Instance.PreloadEffect();

		TSingleton<GkUIManager>.Instance.RemoveDialog(eUIDialogID.UID_LOGIN_DLG);
		Release();
	}

	void SetLoginUICamera()
	{
		GameObject goLoginUI = GameObject.Find("LoginUI");
		if (goLoginUI != null)
		{
			TSingleton<GkUIManager>.Instance.SetUICamera(goLoginUI);

			// UI 해상도 적용
			if (TSingleton<GameClient>.Instance.IsWideScreen())
			{
				TSingleton<GameClient>.Instance.CheckUIResolution(goLoginUI);
			}
		}

		bSetUICamera = true;
		
		TSingleton<StageManager>.Instance.SetStageStable(true);
	}

	public override void Update()
	{
		if (bSetUICamera == false)
		{
			SetLoginUICamera();
		}

		if (fChangeStageTime > 0.0f)
		{
			fChangeStageTime -= Time.deltaTime;
			if (fChangeStageTime <= 0.0f)
			{
				TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_TREE_OF_LIFE);
			}
		}
	}

	public void SetChangeStageTime()
	{
		fChangeStageTime = 3.0f;
	}

}
