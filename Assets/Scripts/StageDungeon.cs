/*
 * Drives the dungeon and battle stage through a fixed startup order, one step per frame. Update
 * first loads the character root and map info. It then waits for the map load and the base stage
 * action, then for every battle character so the camera can follow the player, and finally for the
 * loading page to close before setting up the UI for the battle mode. Each step sets its flag on
 * success, so a failed step is retried next frame and a finished one is not run again. Leave
 * closes the battle stage and reports the player's HP and MP to the server.
 */
using UnityEngine;
using PrivaRa;
using BradaRen;
using RenbeRia;
using SPPacket;
using GAME;

public class StageDungeon : GkStage
{
	GameObject _CharBase = null;
	bool bLoadMap = false;
	bool bSetCamera = false;
	bool bLoadStageInfo = false;
	bool bAfterLoadingAction = false;


	protected override void Init()
	{
		bLoadMap = false;
		bSetCamera = false;
		bLoadStageInfo = false;
		bAfterLoadingAction = false;
	}
	protected override void Release()
	{
	}

	public override void Enter()
	{
		Init();
	}

	public override void Leave()
	{
		TSingleton<GkBattleManager>.Instance.LeaveBattleStage();
		GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (mychar != null)
		{
			// Turns off the player's after-death action before leaving the stage.
			mychar.SetActionAfterDie(false);

            // 서버로 현재 HP, MP를 보내주자.
            SOCKET_CHAR_HPMP_REQ req = new SOCKET_CHAR_HPMP_REQ();
            req.charhp = mychar.GetHP();
            req.charmp = mychar.GetMP();
            TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CHAR_HPMP_REQ, req);
        }
        TSingleton<GkSoundManager>.Instance.ReturnAudioListener();
		Release();
	}

	/// <summary>
	/// Does nothing until the map finishes loading. Update keeps calling it until the base
	/// stage-action flag turns true.
	/// </summary>
	public override void StageActionReady()
	{
		if (TSingleton<GkMapManager>.Instance.IsLoadCompleted() == false)
			return;
		
		base.StageActionReady();

		MainSystemDlg maindlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
		if (maindlg != null)
		{
			maindlg.ChangeMenuVillageButton();
		}
		GkMapBase mappinfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (mappinfo != null)
		{
			string soundkey = string.Empty;
			// On maps without attribute 4096 there is a roughly 30% chance of battle music.
			// Otherwise the map's own key is used, and a key shorter than two characters plays
			// nothing.
			if (mappinfo.IsMapATB(4096L) == false && UnityEngine.Random.value > 0.7f)
			{
				soundkey = "BGM_BATTLE0";
			}
			else
			{
				soundkey = mappinfo.GetSoundKey();
			}

			if (soundkey.Length > 1)
			{
				TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.BGM, soundkey);
			}
		}

		TSingleton<GkItemManager>.Instance.SendBattleUseItem();		// PVP 나 배틀전용맵에 가면 미리 물약을 소지하고 있어야함.
	}

	/// <summary>
	/// Returns false, and is retried next frame, until both the "_CharBase" object and the map info
	/// are ready. It caches the object so later tries skip the scene search.
	/// </summary>
	bool LoadStageInfo()
	{
		if (_CharBase == null)
		{
			_CharBase = GameObject.Find("_CharBase");
		}
		if (_CharBase == null)
			return false;

        TSingleton<GkCharManager>.Instance.SetCharBaseObject(_CharBase);

        bLoadMap = TSingleton<GkMapManager>.Instance.LoadMapInfo();
		if (bLoadMap == false)
			return false;

		MainSystemDlg maindlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
		if (maindlg != null)
		{
			maindlg.SetMainSystemInfo();
		}


		TSingleton<StageManager>.Instance.SetStageStable(true);
		TSingleton<GkBattleManager>.Instance.EnterBattleStage();

		return true;
	}

	/// <summary>
	/// Each step below must succeed before the next one runs. Camera setup hides the loading page,
	/// and AfterLoadingAction waits for that.
	/// </summary>
	public override void Update()
	{
		if (bLoadStageInfo == false)
		{
			bLoadStageInfo = LoadStageInfo();
			if (bLoadStageInfo == false)
				return;
		}


		if (bStageAction == false)
		{
			StageActionReady();
			if (bStageAction == false)
				return;
		}

		if (bSetCamera == false)
		{
			SetCameraController();
		}

		if (bAfterLoadingAction == false)
		{
			AfterLoadingAction();
		}
	}

	/// <summary>
	/// Returns quietly, to be retried next frame, while the player character isn't ready, has no
	/// root object, or the other battle characters aren't ready.
	/// </summary>
	void SetCameraController()
	{
		GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();

		if (mychar == null || mychar.IsCharActionStatus() == false)
			return;

		GameObject mypivot = mychar.Get3DChar().GetRootGameObject();
		if (mypivot == null)
			return;



		bool bcomplete = TSingleton<GkBattleManager>.Instance.IsReadyAllBattleChar() ;
		if (bcomplete == false)
			return;
		
		// Characters below level 10 get the safe monster call.
		if (mychar.GetCharLevel() < 10)
		{
			TSingleton<GkBattleManager>.Instance.SetSafeMonsterCall();
		}

		if (GkBattleManager.IsDungeonBattle() == false)
		{
			// 전투가 아닐때만 회복하자.
			TSingleton<GkBattleManager>.Instance.RecoverAllChar();
		}

        // Only a successful camera retarget sets the minimap and hides the loading page. That
        // hidden page is what lets AfterLoadingAction run.
        bSetCamera = TSingleton<GkMapManager>.Instance.ChangeCameraTarget(true, mychar, 0, true);
		if (bSetCamera == true)
		{
			TSingleton<GkBattleManager>.Instance.SetMinimapSetting();

            TSingleton<GkUIManager>.Instance.ShowLoadingPage(false);
        }
	}

	/// <summary>
	/// Runs once, after the loading page closes. The first chain sets movement and status UI for
	/// each battle mode. The second adds dungeon rewards and reporting, or the versus start, and
	/// shows the item-use dialog in both cases.
	/// </summary>
	void AfterLoadingAction()
	{
		if (TSingleton<GkUIManager>.Instance.IsShowLoadingPage() == true)
			return;

		if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP)
		{
			TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);

			// PVP Battle READY
			SOCKET_PVP_START_REQ req = new SOCKET_PVP_START_REQ();
			req.roomid = TSingleton<GkBattleManager>.Instance.GetPVPRoomID();
			// The room id and mode are sent; the wait notice below is shown only on the ally side.
			req.mode = 1;
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_PVP_START_REQ, req);

			if (GkBattleManager.MyCharType == eBattleCharType.ALLY)
			{
				string showMsg = TSingleton<GkTextManager>.Instance.GetTextFromUI("waitpvp");
				TSingleton<GkUIManager>.Instance.SetNoticeMessage(showMsg , NoticeMessageDlg.eNoticeActionType.NONE);
			}

			MoveControlDlg controlDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_MOVECONTROL_DLG ) as MoveControlDlg;
			if (controlDlg != null)
			{
				controlDlg.SetShow(false);
			}

		}
		else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_STAGE)
		{
			TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);

			// 이동 못함
			MoveControlDlg controlDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_MOVECONTROL_DLG ) as MoveControlDlg;
			if (controlDlg != null)
			{
				controlDlg.SetShow(false);
			}

			// 2군단 PVP Status UI
			BattleVSStatusDlg vsstatusdlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_BATTLEVSSTATUS_DLG ) as BattleVSStatusDlg;
			if (vsstatusdlg != null)
			{
				vsstatusdlg.SetArmyInfo();
			}

		}
		else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
		{
			TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);

			// 이동 못함
			MoveControlDlg controlDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
			if (controlDlg != null)
			{
				controlDlg.SetShow(false);
			}

			BattleWaveStatusDlg waveDlg = TSingleton<GkUIManager>.Instance.GetDialog<BattleWaveStatusDlg>(eUIDialogID.UID_BATTLEWAVESTATUS_DLG);
			if (waveDlg != null)
			{
				waveDlg.ShowWaveStatus();
			}

			// 물약창
			TSingleton<GkUIManager>.Instance.ShowDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG);
		}
		else
		{
			MoveControlDlg movedlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
			if (movedlg != null)
			{
				movedlg.SetAvailableMove();
			}
		}

		// 배틀 모드일 경우
		if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_DUNGEON)
		{
			BattleRewardDlg rewardDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
			if (rewardDlg != null)
			{
				rewardDlg.InitRewardInfo();
				rewardDlg.SetShow(true);		// 보상 다이얼로그.
			}


			SOCKET_DUNGEON_REPORT packet = new SOCKET_DUNGEON_REPORT();
			packet.mapid = TSingleton<GkMapManager>.Instance.GetCurrentMapIndex();	// 배틀 시작 맵 전달.
			packet.trycount = TSingleton<GkMapManager>.Instance.GetBossBattleCoolTime();
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_DUNGEON_REPORT, packet);

			// Clears the dungeon attributes after the report is sent.
			TSingleton<GkCharManager>.Instance.SetDungeonATB(0L);


			TSingleton<GkUIManager>.Instance.ShowDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG);
		}
		else if (GkBattleManager.IsBattleVSMode())
		{
			BattleVSStatusDlg vsstatusdlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
			if (vsstatusdlg != null)
			{
				vsstatusdlg.SetArmyInfo();

				vsstatusdlg.SetBattleVSStart();	// 배틀 시작!
			}

			TSingleton<GkUIManager>.Instance.ShowDialog(eUIDialogID.UID_BATTLEITEMUSE_DLG);

		}

		bAfterLoadingAction = true;
	}
}
