using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using GAME;
using SPPacket;

namespace PrivaRa
{
	/// <summary>
	/// The UI hub: every dialog registers here under its eUIDialogID (UIBaseDialog.SetDialog), and
	/// the global ones live under one UI root that stays across scene loads. It also runs the
	/// shared dialogs (message box, notices, loading page, screen mask, tooltip, tutorial, chat),
	/// hands out sprites and icons and applies the language texts.
	/// </summary>
	public class GkUIManager : TSingleton<GkUIManager>
	{
		const string kUIRootName = "UIRoot";
		const string kUICameraName = "UICamera";
		const string kCloseButtonName = "CloseButton";
		const string kWeaponGradeName = "WeaponGrade";
		const string kIconSheet = "UI/Icons";
		const string kResourceSprite = "Sprites/";

		/// <summary>
		/// The UI is laid out for 1280x720 and scaled to the screen.
		/// </summary>
		const float kUIWidth = 1280.0f;
		const float kUIHeight = 720.0f;

		/// <summary>
		/// Seconds the loading page takes to fade out once the stage is ready.
		/// </summary>
		const float kLoadingCloseTime = 2.0f;

		/// <summary>
		/// Which dialog class stands behind each id: each dialog registers itself with its id in
		/// Start. A dialog asked for by id that no scene holds is made from this table.
		/// </summary>
		static readonly Dictionary<eUIDialogID, System.Type> kDialogTypes = new Dictionary<eUIDialogID, System.Type>()
		{
			{ eUIDialogID.UID_BATTLEAUTOSKILL_DLG, typeof(BattleAutoSkillDlg) },
			{ eUIDialogID.UID_BATTLEITEMUSE_DLG, typeof(BattleItemUseDlg) },
			{ eUIDialogID.UID_BATTLEREWARD_DLG, typeof(BattleRewardDlg) },
			{ eUIDialogID.UID_BATTLEVSRESULT_DLG, typeof(BattleVSResultDlg) },
			{ eUIDialogID.UID_BATTLEVSSTATUS_DLG, typeof(BattleVSStatusDlg) },
			{ eUIDialogID.UID_BATTLEWAVESTATUS_DLG, typeof(BattleWaveStatusDlg) },
			{ eUIDialogID.UID_BATTLEWAVE_DLG, typeof(BattleWaveDlg) },
			{ eUIDialogID.UID_BUFFLIST_DLG, typeof(BuffListDlg) },
			{ eUIDialogID.UID_CASHSHOP_DLG, typeof(CashShopDlg) },
			{ eUIDialogID.UID_CHANGEVILLAGE_DLG, typeof(ChangeVillageDlg) },
			{ eUIDialogID.UID_CHARINFO_DLG, typeof(CharInfoDlg) },
			{ eUIDialogID.UID_CHATMAIN_DLG, typeof(ChatMainDlg) },
			{ eUIDialogID.UID_CHATSIMPLE_DLG, typeof(ChatSimpleDlg) },
			{ eUIDialogID.UID_DAILYBONUS_DLG, typeof(DailyBonusDlg) },
			{ eUIDialogID.UID_DAILYMISSION_DLG, typeof(DailyMissionDlg) },
			{ eUIDialogID.UID_FIGHTRESULT_DLG, typeof(FightResultDlg) },
			{ eUIDialogID.UID_FIGHTUSER_DLG, typeof(FightUserDlg) },
			{ eUIDialogID.UID_FRIENDINFO_DLG, typeof(FriendInfoDlg) },
			{ eUIDialogID.UID_GAMESETTINGS_DLG, typeof(GameSettingsDlg) },
			{ eUIDialogID.UID_GENERALNOTICE_DLG, typeof(GeneralNoticeDlg) },
			{ eUIDialogID.UID_HELP_DLG, typeof(HelpDlg) },
			{ eUIDialogID.UID_INITCHARINFO_DLG, typeof(InitCharInfoDlg) },
			{ eUIDialogID.UID_INVENTORY_DLG, typeof(InventoryDlg) },
			{ eUIDialogID.UID_ITEMGET_DLG, typeof(ItemGetDlg) },
			{ eUIDialogID.UID_ITEMINFO_DLG, typeof(ItemInfoDlg) },
			{ eUIDialogID.UID_ITEMSHOP_DLG, typeof(ItemShopDlg) },
			{ eUIDialogID.UID_ITEMTRADE_DLG, typeof(ItemTradeDlg) },
			{ eUIDialogID.UID_LOADINGDATA_DLG, typeof(LoadingDataDlg) },
			{ eUIDialogID.UID_LOADING_DLG, typeof(LoadingDlg) },
			{ eUIDialogID.UID_LOGIN_DLG, typeof(LoginDlg) },
			{ eUIDialogID.UID_MAGICINTRO_DLG, typeof(MagicIntroDlg) },
			{ eUIDialogID.UID_MAGICNOTICE_DLG, typeof(MagicNoticeDlg) },
			{ eUIDialogID.UID_MAINMENU_DLG, typeof(MainMenuDlg) },
			{ eUIDialogID.UID_MAINSYSTEM_DLG, typeof(MainSystemDlg) },
			{ eUIDialogID.UID_MAPCLEAR_DLG, typeof(MapClearDlg) },
			{ eUIDialogID.UID_MAPNOTICEAREA_DLG, typeof(MapNoticeAreaDlg) },
			{ eUIDialogID.UID_MESSAGEBOX_DLG, typeof(MessageBoxDlg) },
			{ eUIDialogID.UID_MINIMAP_DLG, typeof(MiniMapDlg) },
			{ eUIDialogID.UID_MONSTERINFO_DLG, typeof(MonsterInfoDlg) },
			{ eUIDialogID.UID_MOVECONTROL_DLG, typeof(MoveControlDlg) },
			{ eUIDialogID.UID_MYRANKING_DLG, typeof(MyRankingDlg) },
			{ eUIDialogID.UID_NATIONAL_DLG, typeof(NationalDlg) },
			{ eUIDialogID.UID_NEWTOPRANKER_DLG, typeof(NewRankerInfoDlg) },
			{ eUIDialogID.UID_NOTICEMESSAGE_DLG, typeof(NoticeMessageDlg) },
			{ eUIDialogID.UID_NOTIFYRESULT_DLG, typeof(NotifyResultDlg) },
			{ eUIDialogID.UID_POSTAL_DLG, typeof(PostalDlg) },
			{ eUIDialogID.UID_PRIVATECHAT_DLG, typeof(PrivateChatDlg) },
			{ eUIDialogID.UID_PVPINFO_DLG, typeof(PVPInfoDlg) },
			{ eUIDialogID.UID_PVPSTART_DLG, typeof(PVPStartDlg) },
			{ eUIDialogID.UID_RANKREWARD_DLG, typeof(RankRewardDlg) },
			{ eUIDialogID.UID_REALTIMENOTICE_DLG, typeof(RealtimeNoticeDlg) },
			{ eUIDialogID.UID_REWARDNOTICE_DLG, typeof(RewardNoticeDlg) },
			{ eUIDialogID.UID_REWARDSUCCESS_DLG, typeof(RewardSuccessDlg) },
			{ eUIDialogID.UID_SCREENMASK_DLG, typeof(ScreenMaskDlg) },
			{ eUIDialogID.UID_SKILLINFO_DLG, typeof(SkillInfoDlg) },
			{ eUIDialogID.UID_STAGEBATTLE_DLG, typeof(StageBattleDlg) },
			{ eUIDialogID.UID_SYSTEMINFO_DLG, typeof(SystemInfoDlg) },
			{ eUIDialogID.UID_TUTORIAL_DLG, typeof(TutorialDlg) },
			{ eUIDialogID.UID_VSRANKING_DLG, typeof(VSRankingDlg) },
			{ eUIDialogID.UID_WEAPONCRAFT_DLG, typeof(WeaponCraftDlg) },
			{ eUIDialogID.UID_WEAPONSHOP_DLG, typeof(WeaponShopDlg) },
			{ eUIDialogID.UID_WORLDMAP_DLG, typeof(WorldMapDlg) },
		};

		/// <summary>
		/// Scripts a dialog's object holds beside the dialog: the cash shop's store, the share buttons'
		/// handlers of the main HUD.
		/// </summary>
		static readonly Dictionary<eUIDialogID, System.Type> kDialogCompanions = new Dictionary<eUIDialogID, System.Type>()
		{
			{ eUIDialogID.UID_CASHSHOP_DLG, typeof(StoreInAppPurchase) },
			{ eUIDialogID.UID_MAINSYSTEM_DLG, typeof(SocialShare) },
		};

		/// <summary>
		/// The HUD of a battle, closed together when the battle's result is shown.
		/// </summary>
		static readonly eUIDialogID[] kBattleBaseDialogs =
		{
			eUIDialogID.UID_BATTLEAUTOSKILL_DLG,
			eUIDialogID.UID_BATTLEITEMUSE_DLG,
			eUIDialogID.UID_BATTLEVSSTATUS_DLG,
			eUIDialogID.UID_BATTLEWAVESTATUS_DLG,
			eUIDialogID.UID_MOVECONTROL_DLG,
		};

		Dictionary<eUIDialogID, UIBaseDialog> kDialogs;
		/// <summary>
		/// Ids registered with the remove option: they are let go when the stage changes.
		/// </summary>
		HashSet<eUIDialogID> kStageDialogs;
		/// <summary>
		/// Scene dialogs moved under the UI root by RegistGlobalUI.
		/// </summary>
		List<GameObject> kGlobalDialogs;
		/// <summary>
		/// Dialogs made here because no scene held them.
		/// </summary>
		HashSet<UIBaseDialog> kMadeDialogs;
		/// <summary>
		/// Items got while the item-get popup was busy, shown one after another.
		/// </summary>
		Queue<KeyValuePair<int, int>> kItemGetBuffer;

		GameObject goUIRoot;
		CanvasScaler pkUIScaler;
		Camera pkUICamera;
		UISpriteCollector pkSpriteCollector;
		SpriteCollection pkIconSheet;

		private GkUIManager()
		{
			kDialogs = new Dictionary<eUIDialogID, UIBaseDialog>();
			kStageDialogs = new HashSet<eUIDialogID>();
			kGlobalDialogs = new List<GameObject>();
			kMadeDialogs = new HashSet<UIBaseDialog>();
			kItemGetBuffer = new Queue<KeyValuePair<int, int>>();

			goUIRoot = null;
			pkUIScaler = null;
			pkUICamera = null;
			pkSpriteCollector = null;
			pkIconSheet = null;
		}

		/// <summary>
		/// Runs once a frame: shows the next buffered item once the item-get popup is free.
		/// </summary>
		public void Update()
		{
			if (kItemGetBuffer.Count == 0)
				return;

			ItemGetDlg pkItemGetDlg = FindDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
			if (pkItemGetDlg != null && pkItemGetDlg.IsShow())
				return;

			KeyValuePair<int, int> kItem = kItemGetBuffer.Dequeue();
			pkItemGetDlg = GetDialog(eUIDialogID.UID_ITEMGET_DLG) as ItemGetDlg;
			if (pkItemGetDlg != null)
				pkItemGetDlg.SetItemInfo(kItem.Key, kItem.Value);
		}

		#region UI root

		/// <summary>
		/// The root every global dialog hangs under: a canvas drawn by the UI camera and scaled
		/// from the 1280x720 layout, kept across scene loads. Made again if it was destroyed.
		/// </summary>
		GameObject GetUIRoot()
		{
			if (goUIRoot == null)
			{
				goUIRoot = new GameObject(kUIRootName);
				Canvas pkCanvas = goUIRoot.AddComponent<Canvas>();
				pkUIScaler = goUIRoot.AddComponent<CanvasScaler>();
				pkUIScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				pkUIScaler.referenceResolution = new Vector2(kUIWidth, kUIHeight);

				GameObject goCamera = new GameObject(kUICameraName);
				goCamera.transform.SetParent(goUIRoot.transform, false);
				pkUICamera = goCamera.AddComponent<Camera>();

				pkCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				pkCanvas.worldCamera = pkUICamera;

				GameObject.DontDestroyOnLoad(goUIRoot);
			}

			return goUIRoot;
		}

		public Camera GetUICamera()
		{
			GetUIRoot();
			return pkUICamera;
		}

		/// <summary>
		/// Lets the UI camera draw the canvases of a scene's UI (login, character creation, ...).
		/// </summary>
		public void SetUICamera(GameObject goUI)
		{
			Camera pkCamera = GetUICamera();
			Canvas[] pkCanvases = goUI.GetComponentsInChildren<Canvas>(true);
			foreach (Canvas pkCanvas in pkCanvases)
			{
				pkCanvas.renderMode = RenderMode.ScreenSpaceCamera;
				pkCanvas.worldCamera = pkCamera;
			}
		}

		public void SetWideScreen()
		{
			TSingleton<GameClient>.Instance.CheckUIResolution(GetUIRoot());
		}

		/// <summary>
		/// The canvas width in UI units: 1280 while the canvas keeps the layout's width, or the
		/// screen's width at 720 high once it keeps the height (wide screens, SetWideScreen).
		/// </summary>
		public float GetUIScreenWidth()
		{
			if (IsUIMatchHeight())
				return kUIHeight * GetScreenRate();

			return kUIWidth;
		}

		public float GetUIScreenHeight()
		{
			if (IsUIMatchHeight())
				return kUIHeight;

			return kUIWidth / GetScreenRate();
		}

		bool IsUIMatchHeight()
		{
			GetUIRoot();
			return pkUIScaler != null && pkUIScaler.matchWidthOrHeight >= 0.5f;
		}

		float GetScreenRate()
		{
			if (Screen.width <= 0 || Screen.height <= 0)
				return kUIWidth / kUIHeight;

			return (float)Screen.width / (float)Screen.height;
		}

		/// <summary>
		/// True while the pointer is over a UI element, so a click there is not also a click on the
		/// 3D world behind it.
		/// </summary>
		public bool IsPointerOverUIObject()
		{
			if (EventSystem.current == null)
				return false;

			return EventSystem.current.IsPointerOverGameObject();
		}

		#endregion

		#region dialog registry

		/// <summary>
		/// Called by each dialog's SetDialog. The latest dialog of an id is the one handed out.
		/// </summary>
		public void AddDialog(eUIDialogID uid, UIBaseDialog pkDialog, bool bRemoveOption)
		{
			// A scene's own dialog takes over from the one made here for the id before.
			UIBaseDialog pkOld;
			if (kDialogs.TryGetValue(uid, out pkOld) && pkOld != null && pkOld != pkDialog && kMadeDialogs.Contains(pkOld))
			{
				kMadeDialogs.Remove(pkOld);
				kGlobalDialogs.Remove(pkOld.gameObject);
				GameObject.Destroy(pkOld.gameObject);
			}
			kMadeDialogs.RemoveWhere(dlg => dlg == null);

			kDialogs[uid] = pkDialog;

			if (bRemoveOption)
				kStageDialogs.Add(uid);
			else
				kStageDialogs.Remove(uid);
		}

		/// <summary>
		/// Lets go of a dialog; one the manager holds under its root is destroyed too.
		/// </summary>
		public void RemoveDialog(eUIDialogID uid)
		{
			UIBaseDialog pkDialog = FindDialog(uid);

			kDialogs.Remove(uid);
			kStageDialogs.Remove(uid);

			if (pkDialog != null && goUIRoot != null && pkDialog.transform.IsChildOf(goUIRoot.transform))
			{
				kGlobalDialogs.Remove(pkDialog.gameObject);
				GameObject.Destroy(pkDialog.gameObject);
			}
		}

		/// <summary>
		/// Moves a scene's dialog under the UI root, so it stays when the scene goes. When the scene
		/// is loaded again its new dialog replaces the copy kept from before.
		/// </summary>
		public void RegistGlobalUI(GameObject goDialog)
		{
			UIBaseDialog pkDialog = goDialog.GetComponent<UIBaseDialog>();

			for (int i = kGlobalDialogs.Count - 1; i >= 0; i--)
			{
				GameObject goGlobal = kGlobalDialogs[i];
				if (goGlobal == null)
				{
					kGlobalDialogs.RemoveAt(i);
					continue;
				}
				if (goGlobal == goDialog)
					continue;

				UIBaseDialog pkGlobal = goGlobal.GetComponent<UIBaseDialog>();
				bool bSameDialog = (pkDialog != null && pkGlobal != null) ? pkDialog.GetType() == pkGlobal.GetType() : goGlobal.name == goDialog.name;
				if (bSameDialog)
				{
					kGlobalDialogs.RemoveAt(i);
					GameObject.Destroy(goGlobal);
				}
			}

			Transform trRoot = GetUIRoot().transform;
			if (goDialog.transform.parent != trRoot)
				goDialog.transform.SetParent(trRoot, false);

			if (!kGlobalDialogs.Contains(goDialog))
				kGlobalDialogs.Add(goDialog);
		}

		/// <summary>
		/// Destroys the dialogs the scenes made global, before the game goes back to its start
		/// (intro, system check): the next login builds them again.
		/// </summary>
		public void RemoveGlobalCopyDialog()
		{
			foreach (GameObject goGlobal in kGlobalDialogs)
			{
				if (goGlobal == null)
					continue;

				List<eUIDialogID> kRemoveIDs = new List<eUIDialogID>();
				foreach (KeyValuePair<eUIDialogID, UIBaseDialog> kPair in kDialogs)
				{
					if (kPair.Value == null || kPair.Value.gameObject == goGlobal)
						kRemoveIDs.Add(kPair.Key);
				}
				foreach (eUIDialogID uid in kRemoveIDs)
				{
					kDialogs.Remove(uid);
					kStageDialogs.Remove(uid);
				}

				GameObject.Destroy(goGlobal);
			}
			kGlobalDialogs.Clear();
		}

		/// <summary>
		/// The registered dialog of the id, or null; never makes one.
		/// </summary>
		UIBaseDialog FindDialog(eUIDialogID uid)
		{
			UIBaseDialog pkDialog;
			if (!kDialogs.TryGetValue(uid, out pkDialog))
				return null;

			// A dialog its scene took away with it is forgotten.
			if (pkDialog == null)
			{
				kDialogs.Remove(uid);
				kStageDialogs.Remove(uid);
				return null;
			}

			return pkDialog;
		}

		/// <summary>
		/// The dialog of the id. When no scene holds one, it is made the way a scene would have held
		/// it: an object named after the dialog class under the UI root, with the dialog on it,
		/// started at once so it has registered itself and is ready. Null for an id without a
		/// dialog (NONE, UID_INIT).
		/// </summary>
		public UIBaseDialog GetDialog(eUIDialogID uid)
		{
			UIBaseDialog pkDialog = FindDialog(uid);
			if (pkDialog != null)
				return pkDialog;

			return MakeDialog(uid);
		}

		public T GetDialog<T>(eUIDialogID uid) where T : UIBaseDialog
		{
			return GetDialog(uid) as T;
		}

		UIBaseDialog MakeDialog(eUIDialogID uid)
		{
			System.Type kType;
			if (!kDialogTypes.TryGetValue(uid, out kType))
				return null;

			GameObject goDialog = new GameObject(kType.Name);
			goDialog.transform.SetParent(GetUIRoot().transform, false);

			System.Type kCompanion;
			if (kDialogCompanions.TryGetValue(uid, out kCompanion))
				goDialog.AddComponent(kCompanion);

			UIBaseDialog pkDialog = goDialog.AddComponent(kType) as UIBaseDialog;
			if (pkDialog == null)
			{
				GameObject.Destroy(goDialog);
				return null;
			}

			// Registered before its Start, so the dialogs that Start asks for find this one.
			kDialogs[uid] = pkDialog;

			kMadeDialogs.Add(pkDialog);

			GkDialogPrefab.Shape(pkDialog);

			// A scene's dialog had run its Start long before anyone asked for it.
			EngineLoop.StartNow(pkDialog);

			return pkDialog;
		}

		public bool IsShowDialog(eUIDialogID uid)
		{
			UIBaseDialog pkDialog = FindDialog(uid);
			return pkDialog != null && pkDialog.IsShow();
		}

		public void ShowDialog(eUIDialogID uid)
		{
			UIBaseDialog pkDialog = GetDialog(uid);
			if (pkDialog != null)
				pkDialog.SetShow(true);
		}

		public void CloseDialog(eUIDialogID uid)
		{
			UIBaseDialog pkDialog = FindDialog(uid);
			if (pkDialog != null && pkDialog.IsShow())
				pkDialog.SetShow(false);
		}

		public MainSystemDlg GetMainSystemDlg()
		{
			return GetDialog(eUIDialogID.UID_MAINSYSTEM_DLG) as MainSystemDlg;
		}

		public void CloseBattleBaseDlg()
		{
			foreach (eUIDialogID uid in kBattleBaseDialogs)
				CloseDialog(uid);
		}

		/// <summary>
		/// A copy of the shared close button, put in the top right corner of the dialog.
		/// </summary>
		public Button CreateCloseButton(UIBaseDialog pkDialog)
		{
			if (pkDialog == null)
				return null;

			GameObject goButton = new GameObject(kCloseButtonName);
			goButton.transform.SetParent(pkDialog.transform, false);

			Image pkImage = goButton.AddComponent<Image>();
			pkImage.sprite = GetSpriteIcon("close");
			Button pkButton = goButton.AddComponent<Button>();

			RectTransform pkRect = goButton.GetComponent<RectTransform>();
			if (pkRect != null)
			{
				pkRect.anchorMin = Vector2.one;
				pkRect.anchorMax = Vector2.one;
				pkRect.pivot = Vector2.one;
				pkRect.anchoredPosition = Vector2.zero;
			}
			goButton.transform.SetAsLastSibling();

			return pkButton;
		}

		#endregion

		#region stage

		/// <summary>
		/// The old stage is being torn down: dialogs registered for the stage are let go, and the
		/// tooltip and screen mask are closed.
		/// </summary>
		public void ClearStage()
		{
			foreach (eUIDialogID uid in kStageDialogs)
				kDialogs.Remove(uid);
			kStageDialogs.Clear();

			ItemInfoDlg pkItemInfoDlg = FindDialog(eUIDialogID.UID_ITEMINFO_DLG) as ItemInfoDlg;
			if (pkItemInfoDlg != null && pkItemInfoDlg.IsShow())
				pkItemInfoDlg.OnClickClose();

			ShowScreenMask(false, eUIDialogID.UID_SCREENMASK_DLG);
		}

		/// <summary>
		/// The new stage has been entered: the dialogs the scene load took away are forgotten.
		/// </summary>
		public void EnterStage()
		{
			List<eUIDialogID> kRemoveIDs = new List<eUIDialogID>();
			foreach (KeyValuePair<eUIDialogID, UIBaseDialog> kPair in kDialogs)
			{
				if (kPair.Value == null)
					kRemoveIDs.Add(kPair.Key);
			}
			foreach (eUIDialogID uid in kRemoveIDs)
			{
				kDialogs.Remove(uid);
				kStageDialogs.Remove(uid);
			}

			kGlobalDialogs.RemoveAll(go => go == null);
		}

		#endregion

		#region message box

		public MessageBoxDlg GetMessageBoxDlg()
		{
			return GetDialog(eUIDialogID.UID_MESSAGEBOX_DLG) as MessageBoxDlg;
		}

		public void ShowMessageBoxDlg(string szMessage)
		{
			ShowMessageBoxDlg(szMessage, string.Empty, eUIButtonEvent.UIBTNEVENT_OK);
		}

		public void ShowMessageBoxDlg(string szMessage, eUIButtonEvent eOKEvent)
		{
			ShowMessageBoxDlg(szMessage, string.Empty, eOKEvent);
		}

		/// <summary>
		/// OK raises the event with the parameter, handled here (OnMessageBoxEvent); cancel and the
		/// close button only close the box.
		/// </summary>
		public void ShowMessageBoxDlg(string szMessage, string szParam, eUIButtonEvent eOKEvent)
		{
			MessageBoxDlg pkDlg = GetMessageBoxDlg();
			if (pkDlg != null)
				pkDlg.SetMessage(szMessage, eOKEvent, eUIButtonEvent.UIBTNEVENT_CLOSE, OnMessageBoxEvent, szParam);
		}

		/// <summary>
		/// The caller's callback gets both buttons and closes the box itself.
		/// </summary>
		public void ShowMessageBoxDlg(string szMessage, ButtonActionEvent onButton, string szParam)
		{
			MessageBoxDlg pkDlg = GetMessageBoxDlg();
			if (pkDlg != null)
				pkDlg.SetMessage(szMessage, onButton, szParam);
		}

		/// <summary>
		/// What a confirmed message box does. The parameter carries the numbers the asking dialog
		/// put in, comma separated.
		/// </summary>
		void OnMessageBoxEvent(object sender, eUIButtonEvent eEvent, string szParam)
		{
			CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

			switch (eEvent)
			{
				case eUIButtonEvent.UIBTNEVENT_APPQUIT:
					Application.Quit();
					break;

				// Back to the title, where the server check and the login start over.
				case eUIButtonEvent.UIBTNEVENT_LOGOUT:
				case eUIButtonEvent.UIBTNEVENT_LOGINFAILED:
				case eUIButtonEvent.UIBTNEVENT_DELETEACCOUNT:
					TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_SYSTEM_CHECK);
					break;

				case eUIButtonEvent.UIBTNEVENT_GOTOTREE:
					TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_TREE_OF_LIFE);
					break;

				case eUIButtonEvent.UIBTNEVENT_GOTOVILLAGE:
					TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
					break;

				case eUIButtonEvent.UIBTNEVENT_RECONNECT:
					TSingleton<GameClient>.Instance.Reconnection();
					break;

				// param: the inviting character's unique
				case eUIButtonEvent.UIBTNEVENT_ACCEPTFRIEND:
				{
					SOCKET_FRIEND_MAKE_REQ kPacket = new SOCKET_FRIEND_MAKE_REQ();
					kPacket.fromunique = int.Parse(szParam);
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_FRIEND_MAKE_REQ, kPacket);
				}
					break;

				// param: the friend id
				case eUIButtonEvent.UIBTNEVENT_DELETEFRIEND:
				{
					SOCKET_FRIEND_DEL_REQ kPacket = new SOCKET_FRIEND_DEL_REQ();
					kPacket.fid = long.Parse(szParam);
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_FRIEND_DEL_REQ, kPacket);
				}
					break;

				case eUIButtonEvent.UIBTNEVENT_REFRESHPVP:
				{
					SOCKET_PVP_LIST_REQ kPacket = new SOCKET_PVP_LIST_REQ();
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_PVP_LIST_REQ, kPacket);
				}
					break;

				// param: room id, own max HP
				case eUIButtonEvent.UIBTNEVENT_CREATEPVP:
				{
					int[] nParams = ParseParams(szParam);
					SOCKET_PVP_MAKE_REQ kPacket = new SOCKET_PVP_MAKE_REQ();
					kPacket.roomid = nParams[0];
					kPacket.myhp = nParams[1];
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_PVP_MAKE_REQ, kPacket);
				}
					break;

				// param: room id, own max HP
				case eUIButtonEvent.UIBTNEVENT_JOINPVP:
				{
					int[] nParams = ParseParams(szParam);
					SOCKET_PVP_MATCH_REQ kPacket = new SOCKET_PVP_MATCH_REQ();
					kPacket.roomid = nParams[0];
					kPacket.myhp = nParams[1];
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_PVP_MATCH_REQ, kPacket);
				}
					break;

				// param: map id, rank
				case eUIButtonEvent.UIBTNEVENT_RANKCHALLENGE:
				{
					int[] nParams = ParseParams(szParam);
					SOCKET_STAGERANK_BATTLE_REQ kPacket = new SOCKET_STAGERANK_BATTLE_REQ();
					kPacket.mapid = nParams[0];
					kPacket.rank = nParams[1];
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_BATTLE_REQ, kPacket);
				}
					break;

				// param: week id, map id, rank
				case eUIButtonEvent.UIBTNEVENT_RANKREWARD:
				{
					int[] nParams = ParseParams(szParam);
					SOCKET_STAGERANK_REWARD_REQ kPacket = new SOCKET_STAGERANK_REWARD_REQ();
					kPacket.weekid = nParams[0];
					kPacket.mapid = nParams[1];
					kPacket.rank = nParams[2];
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_REWARD_REQ, kPacket);
				}
					break;

				// param: map id, rank; the rank slot is given up
				case eUIButtonEvent.UIBTNEVENT_RANKLEAVE:
				{
					int[] nParams = ParseParams(szParam);
					SOCKET_STAGERANK_UPDATE_REQ kPacket = new SOCKET_STAGERANK_UPDATE_REQ();
					kPacket.mapid = nParams[0];
					kPacket.rank = nParams[1];
					kPacket.mode = "leave";
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_UPDATE_REQ, kPacket);
				}
					break;

				// param: the map index; the badge pays the entry
				case eUIButtonEvent.UIBTNEVENT_NEEDBADGE:
				{
					SOCKET_MAPENTER_BADGE_REQ kPacket = new SOCKET_MAPENTER_BADGE_REQ();
					kPacket.mapindex = int.Parse(szParam);
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_MAPENTER_BADGE_REQ, kPacket);
				}
					break;

				default:
					break;
			}
		}

		static int[] ParseParams(string szParam)
		{
			string[] szValues = szParam.Split(',');
			int[] nValues = new int[szValues.Length];
			for (int i = 0; i < szValues.Length; i++)
				nValues[i] = int.Parse(szValues[i]);

			return nValues;
		}

		#endregion

		#region notice, loading, screen mask

		public void SetGeneralNotice(string szNotice)
		{
			GeneralNoticeDlg pkDlg = GetDialog(eUIDialogID.UID_GENERALNOTICE_DLG) as GeneralNoticeDlg;
			if (pkDlg != null)
				pkDlg.SetMessageText(szNotice);
		}

		public void SetRealtimeNotice(string szNotice)
		{
			RealtimeNoticeDlg pkDlg = GetDialog(eUIDialogID.UID_REALTIMENOTICE_DLG) as RealtimeNoticeDlg;
			if (pkDlg != null)
				pkDlg.SetMessageText(szNotice);
		}

		public void SetNoticeMessage(string szNotice, NoticeMessageDlg.eNoticeActionType eAction)
		{
			NoticeMessageDlg pkDlg = GetDialog(eUIDialogID.UID_NOTICEMESSAGE_DLG) as NoticeMessageDlg;
			if (pkDlg != null)
				pkDlg.SetText(szNotice, eAction);
		}

		/// <summary>
		/// Dismisses the notice banner without running its action.
		/// </summary>
		public void CloseNoticeMessage()
		{
			NoticeMessageDlg pkDlg = FindDialog(eUIDialogID.UID_NOTICEMESSAGE_DLG) as NoticeMessageDlg;
			if (pkDlg != null && pkDlg.IsShow())
				pkDlg.OnClickClose();
		}

		/// <summary>
		/// The full-screen loading page of a stage change; hiding lets it fade out.
		/// </summary>
		public void ShowLoadingPage(bool bShow)
		{
			if (bShow)
			{
				LoadingDlg pkDlg = GetDialog(eUIDialogID.UID_LOADING_DLG) as LoadingDlg;
				if (pkDlg != null)
					pkDlg.SetHelpText();
			}
			else
			{
				LoadingDlg pkDlg = FindDialog(eUIDialogID.UID_LOADING_DLG) as LoadingDlg;
				if (pkDlg != null && pkDlg.IsShow())
					pkDlg.CloseAfterTime(kLoadingCloseTime);
			}
		}

		public bool IsShowLoadingPage()
		{
			return IsShowDialog(eUIDialogID.UID_LOADING_DLG);
		}

		/// <summary>
		/// The small busy indicator while waiting for server data.
		/// </summary>
		public void ShowLoadingData(bool bShow)
		{
			if (bShow)
				ShowDialog(eUIDialogID.UID_LOADINGDATA_DLG);
			else
				CloseDialog(eUIDialogID.UID_LOADINGDATA_DLG);
		}

		/// <summary>
		/// The dimming layer behind a modal dialog; it follows that dialog and closes with it.
		/// </summary>
		public void ShowScreenMask(bool bShow, eUIDialogID uid)
		{
			if (bShow)
			{
				ScreenMaskDlg pkMask = GetDialog(eUIDialogID.UID_SCREENMASK_DLG) as ScreenMaskDlg;
				if (pkMask != null)
					pkMask.SetCurrentUID(uid);
			}
			else
			{
				CloseDialog(eUIDialogID.UID_SCREENMASK_DLG);
			}
		}

		public bool IsShowScreenMask()
		{
			return IsShowDialog(eUIDialogID.UID_SCREENMASK_DLG);
		}

		#endregion

		#region item

		/// <summary>
		/// The item tooltip at a screen position; it closes when the dialog it belongs to closes.
		/// </summary>
		public void ShowItemTooltip(int nItemUnique, Vector2 pos, eUIDialogID parentUID)
		{
			ItemInfoDlg pkDlg = GetDialog(eUIDialogID.UID_ITEMINFO_DLG) as ItemInfoDlg;
			if (pkDlg == null)
				return;

			pkDlg.SetParentUID(parentUID);
			pkDlg.ShowItemInfo(nItemUnique, pos);
		}

		public void ShowItemTooltip(GkItemSlotData pkSlotData, Vector2 pos, eUIDialogID parentUID)
		{
			ItemInfoDlg pkDlg = GetDialog(eUIDialogID.UID_ITEMINFO_DLG) as ItemInfoDlg;
			if (pkDlg == null)
				return;

			pkDlg.SetParentUID(parentUID);
			pkDlg.ShowInvenItem(pkSlotData, pos);
		}

		/// <summary>
		/// After an item was used, sold or removed: the open tooltip closes if its item is gone.
		/// </summary>
		public void CheckItemTooltip()
		{
			ItemInfoDlg pkDlg = FindDialog(eUIDialogID.UID_ITEMINFO_DLG) as ItemInfoDlg;
			if (pkDlg != null && pkDlg.IsShow())
				pkDlg.CheckItemChanged();
		}

		public void AddItemGetBuffer(int nItemUnique, int nItemNum)
		{
			kItemGetBuffer.Enqueue(new KeyValuePair<int, int>(nItemUnique, nItemNum));
		}

		/// <summary>
		/// Puts the grade mark (one per weapon level) over a weapon icon, once; level 0 shows none.
		/// </summary>
		public void MakeWeaponGradeIcon(GameObject goIcon, int nItemLevel)
		{
			if (goIcon == null)
				return;

			GameObject goGrade;
			Transform trGrade = goIcon.transform.Find(kWeaponGradeName);
			if (trGrade == null)
			{
				goGrade = new GameObject(kWeaponGradeName);
				goGrade.transform.SetParent(goIcon.transform, false);
				goGrade.AddComponent<Image>();

				RectTransform pkRect = goGrade.GetComponent<RectTransform>();
				if (pkRect != null)
				{
					pkRect.anchorMin = Vector2.zero;
					pkRect.anchorMax = Vector2.one;
					pkRect.sizeDelta = Vector2.zero;
				}
			}
			else
			{
				goGrade = trGrade.gameObject;
			}

			int nGrade = Mathf.Clamp(nItemLevel, 0, ItemDefine.MAX_WEAPON_LEVEL);
			Image pkImage = goGrade.GetComponent<Image>();
			if (pkImage != null)
				pkImage.sprite = GetSpriteIcon(kWeaponGradeName + nGrade.ToString());

			goGrade.SetActive(nGrade > 0);
		}

		#endregion

		#region sprite

		/// <summary>
		/// A sprite by name (icons of races, vocations, items, skills, flags ...). The scene's sprite
		/// collector is asked first; without one, the icon sheet and then a sprite of that name in
		/// Resources.
		/// </summary>
		public Sprite GetSpriteIcon(string szName)
		{
			if (szName == null)
				szName = string.Empty;

			if (pkSpriteCollector == null)
				pkSpriteCollector = GameObject.FindObjectOfType<UISpriteCollector>();
			if (pkSpriteCollector != null)
				return pkSpriteCollector.GetInnerSprite(szName);

			if (pkIconSheet == null)
				pkIconSheet = new SpriteCollection(kIconSheet);

			Sprite pkSprite = pkIconSheet.GetSprite(szName.ToLower());
			if (pkSprite == null)
				pkSprite = Resources.Load<Sprite>(kIconSheet + "/" + szName);

			return pkSprite;
		}

		public Sprite GetSpriteItemIcon(int nItemUnique)
		{
			GkItemInfo pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(nItemUnique);
			if (pkItemInfo == null)
				return GetSpriteIcon("help");

			return GetSpriteIcon(pkItemInfo.GetIconName());
		}

		public Sprite GetSpriteSkillIcon(int nSkillIndex)
		{
			SKILL_INFO pkSkillInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(nSkillIndex.ToString());
			if (pkSkillInfo == null)
				return GetSpriteIcon("help");

			return GetSpriteIcon(pkSkillInfo.ICONNAME);
		}

		public Sprite GetNationalFlagIcon(string szCountry)
		{
			string szFlagName = null;
			if (!string.IsNullOrEmpty(szCountry))
				szFlagName = TSingleton<GkGameDataManager>.Instance.GetNationalFlagName(szCountry);

			return GetSpriteIcon(szFlagName ?? "help");
		}

		/// <summary>
		/// A whole picture kept apart from the icons (the intro story backgrounds).
		/// </summary>
		public Sprite GetSpriteFromResources(string szResourceName)
		{
			return Resources.Load<Sprite>(kResourceSprite + szResourceName);
		}

		#endregion

		#region language

		/// <summary>
		/// Each text of a UI holds its text key until the language is applied: the key is replaced
		/// by its text in the current language (a key without a text stays as it is).
		/// </summary>
		public void SetLanguageText(GameObject goUI)
		{
			if (goUI == null)
				return;

			Text[] pkTexts = goUI.GetComponentsInChildren<Text>(true);
			foreach (Text pkText in pkTexts)
			{
				if (string.IsNullOrEmpty(pkText.text))
					continue;

				pkText.text = TSingleton<GkTextManager>.Instance.GetTextFromUI(pkText.text);
			}
		}

		#endregion

		#region tutorial

		TutorialDlg GetTutorialDlg()
		{
			TutorialDlg pkDlg = GetDialog(eUIDialogID.UID_TUTORIAL_DLG) as TutorialDlg;
			if (pkDlg != null)
				pkDlg.RegisterTutorial();

			return pkDlg;
		}

		/// <summary>
		/// Builds the tutorial hints at login, so the later steps can be asked for by key.
		/// </summary>
		public void ReadyTutorial()
		{
			GetTutorialDlg();
		}

		/// <summary>
		/// Shows the hint of the key once; it waits when its dialog or scene is not there yet.
		/// </summary>
		public void SetTutorial(string szStepKey)
		{
			TutorialDlg pkDlg = GetTutorialDlg();
			if (pkDlg != null)
				pkDlg.ShowTutorialStep(szStepKey, false);
		}

		public void CheckTutorial()
		{
			TutorialDlg pkDlg = GetTutorialDlg();
			if (pkDlg != null)
				pkDlg.CheckTutorial();
		}

		/// <summary>
		/// A new character sees every hint again.
		/// </summary>
		public void CleanTutorial()
		{
			TutorialDlg pkDlg = GetTutorialDlg();
			if (pkDlg != null)
				pkDlg.CleanTutorial();
		}

		#endregion

		#region chat

		/// <summary>
		/// Sends a chat line of the player to the village.
		/// </summary>
		public void SendChatPacket(TelviNex.eChatMsgMode eChatMode, string szMessage)
		{
			if (string.IsNullOrEmpty(szMessage))
				return;

			GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();

			SOCKET_CHAR_CHAT_REQ kPacket = new SOCKET_CHAR_CHAT_REQ();
			kPacket.chatmode = (int)eChatMode;
			kPacket.village = TSingleton<GameClient>.Instance.Village;
			kPacket.charname = (pkMyChar != null) ? pkMyChar.GetCharName() : string.Empty;
			kPacket.chatmsg = szMessage;
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CHAR_CHAT_REQ, kPacket);
		}

		public void ReceiveChatPacket(TelviNex.eChatMsgMode eChatMode, string szCharName, string szMessage)
		{
			ReceiveChatPacket((int)eChatMode, szCharName, szMessage);
		}

		/// <summary>
		/// A chat line goes to the chat log, which passes it on to the short chat view.
		/// </summary>
		public void ReceiveChatPacket(int nChatMode, string szCharName, string szMessage)
		{
			// The short view is there first: one made later replays the log, this line included.
			GetDialog(eUIDialogID.UID_CHATSIMPLE_DLG);

			ChatMainDlg pkDlg = GetDialog(eUIDialogID.UID_CHATMAIN_DLG) as ChatMainDlg;
			if (pkDlg != null)
				pkDlg.AddChatLine(nChatMode, szCharName, szMessage);
		}

		#endregion
	}
}
