/*
 * Drives a clickable map object whose placement, destination and click behaviour come from data
 * tables keyed by its unique id minus 100001. Each READY frame re-reads the position record,
 * places the object (relative to a battle area centre when one is given) and refreshes the
 * destination map index. A click or the player entering its trigger runs OnActionTrigger, which
 * checks HP, distance or battle state and then opens the world map, starts a village move or a
 * dungeon move depending on the record's action type. A random roll made once per object can turn
 * it into a village exit to map 2, and both Update and OnActionTrigger read that flag. In dungeon
 * scenes the destination map's attribute bits are cached for IsDungeonATB queries.
 */
using UnityEngine;
using PrivaRa;

public class GkCharObject : GkCharBase
{
	/// <summary>
	/// Set only when the position record has a positive area number; otherwise it keeps its earlier
	/// value, 0 after Init.
	/// </summary>
	int								nBattleAreaNum;
	/// <summary>
	/// Holds only bits 256 and 512 of the destination map's attributes, filled by SetDungeonATB; 0
	/// means no filter.
	/// </summary>
	long							nDungeonATB;
	bool							bForceVillage;
	bool							bVillageRolled;
	/// <summary>
	/// Starts at 1 and is overwritten from NUMINFO on READY frames, or set to 2 when the village
	/// roll succeeded.
	/// </summary>
	int								nTargetMapIndex;


	//------------------------------------------------------------------------
	// constructor
	//------------------------------------------------------------------------
	public GkCharObject()
	{
	}


	//------------------------------------------------------------------------
	public override void Init()
	{
		base.Init();

		// Init resets both village flags, so a reused object rolls again.
		m_eCharKindType = GAME.eCharKindType.CKT_MONSTER;

		nBattleAreaNum = 0;
		nDungeonATB = 0;
		bForceVillage = false;
		bVillageRolled = false;
		nTargetMapIndex = 1;
	}

	//------------------------------------------------------------------------
	// Frame 단위 로직
	//------------------------------------------------------------------------
	public override void Update()
	{
		base.Update();

		// Placement and destination logic run only while the step is READY; every other step stops
		// after the base update.
		switch (UpdateStep) {
		case eCharActionStep.READY:
			break;

		default:
			return;
		}

		// Table key comes from the unique id, e.g. unique 100005 gives key "4".
		int nCharIndex = GetCharUnique() - 100001;
		CHAR_POSINFO kCharPosInfo = TSingleton<GkGameDataManager>.Instance.GetGameDataInfo(BradaRen.GkBaseData.eGameDataType.eGDT_CHAR_POSINFO, nCharIndex.ToString()) as CHAR_POSINFO;
		if (kCharPosInfo != null) 
		{
			if( kCharPosInfo.AREANUM > 0 )
			{
				nBattleAreaNum = kCharPosInfo.AREANUM;
				// Area coordinates are offsets on X and Z only; a centre of (10,0,20) with POSX 3
				// and POSZ -2 places the object at (13, POSY, 18).
				Vector3 vBattleAreaPos = TSingleton<GkMapManager>.Instance.GetAreaCenterPos(kCharPosInfo.AREANUM);
				SetReservePos(vBattleAreaPos.x + kCharPosInfo.POSX,
							  kCharPosInfo.POSY,
							  vBattleAreaPos.z + kCharPosInfo.POSZ);
			} 
			else
			{
				SetReservePos(kCharPosInfo.POSX,
							  kCharPosInfo.POSY,
							  kCharPosInfo.POSZ);
			}

			// Reassigned on every READY frame, so the forced value below has to be reapplied each
			// time.
			nTargetMapIndex = kCharPosInfo.NUMINFO;
			// Only on maps carrying attribute 131072, roughly three objects in ten become village
			// exits to map 2. The roll happens once, and its result holds on later READY frames.
			if (bVillageRolled == false) {
				bVillageRolled = true;
				if (TSingleton<GkMapManager>.Instance.IsCurrentMapATB(131072L) && Random.value < 0.3f) {
					bForceVillage = true;
				}
			}
			if (bForceVillage) {
				nTargetMapIndex = 2;
			}
		}
	}

	//------------------------------------------------------------------------
	protected override void OnComplete3DChar()
	{
		GameObject targetObject = m_k3DChar.GetRootGameObject();
		if (targetObject == null) {
			return;
		}

		// The model root is raised 0.5 and turned 180 degrees around Y relative to its parent;
		// nothing happens if no root exists yet.
		targetObject.transform.localPosition = new Vector3(0.0f, 0.5f, 0.0f);
		targetObject.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

		SetAnimation(GAME.eCharAniType.Stay1);
	}

	//------------------------------------------------------------------------
	protected override void OnReadyToAction()
	{
		base.OnReadyToAction();

		m_k3DChar.SetNamePanelInfo(GetCharVocation(), GetCharName(), GetCharLevel(), string.Empty, string.Empty);
		m_k3DChar.ShowNameBG(true);

		CapsuleCollider targetCollider = m_k3DChar.GetPickingCollider();
		if (targetCollider != null) {
			// As a trigger the picking collider still reports contacts but no longer blocks
			// movement physically, which TriggerEvent_Enter relies on.
			targetCollider.isTrigger = true;
		}

		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON) == true)
		{
			// In dungeons the attribute bits are cached before the object is hidden.
			SetDungeonATB();
			SetHiddenChar(true);
		}
	}

	//------------------------------------------------------------------------
	public override void CompleteCharInfo()
	{
		// Without kind data no stats are set.
		if (m_pkCharKindInfo == null) return;

		SetStatInfo(1L, m_pkCharKindInfo.BASESTR,
						m_pkCharKindInfo.BASEDEX,
						m_pkCharKindInfo.BASEPHY,
						m_pkCharKindInfo.BASEINT,
						m_pkCharKindInfo.BASELUC,
						100,
						100,
						0,
						0,
						0xFFFFFF);
	}

	//------------------------------------------------------------------------
	private void OnActionTrigger()
	{
		// Character 1 is the one whose HP, position and battle state gate every action below.
		GkCharBase targetChar = TSingleton<GkCharManager>.Instance.GetChar(1);
		if (targetChar == null) {
			return;
		}

		if (targetChar.GetHP() <= 0) {
			string strNoHP = TSingleton<GkTextManager>.Instance.GetTextFromUI("nohp");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(strNoHP);
			TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ERROR");
			return;
		}

		if (GkScene.IsBattleScene() == false) {
			float distance = Vector3.Distance(targetChar.GetCharPos(), GetCharPos());
			// Outside battle the action fires only within 40 units of that character.
			if (distance > 40f) {
				string strWarpAlert = TSingleton<GkTextManager>.Instance.GetTextFromUI("warpalert");
				TSingleton<GkUIManager>.Instance.SetGeneralNotice(strWarpAlert);
				return;
			}
		} else {
			GkBattleChar targetBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
			// Once that battle character's fight has started, a click only refreshes its area's
			// room status and starts no move.
			if (targetBattleChar != null && targetBattleChar.IsBattleStarted() == true) {
				GkBattleRoom targetRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(targetBattleChar.GetAreaNum());
				if (targetRoom != null) {
					targetRoom.RefreshRoomStatus();
				}
				return;
			}
		}
		
		int nCharIndex = GetCharUnique() - 100001;
		// Unlike Update, the lookup here is skipped when the key is 0 or less, e.g. unique 100001.
		if (nCharIndex > 0)
		{
			CHAR_POSINFO kCharPosInfo = TSingleton<GkGameDataManager>.Instance.GetCharPosInfo(nCharIndex.ToString());
			if (kCharPosInfo != null)
			{
				string strActionType = kCharPosInfo.ACTIONTYPE;
				int nNumInfo				 = kCharPosInfo.NUMINFO;
				// The village roll overrides both the action type and the destination, whatever
				// the table says.
				if (bForceVillage) {
					strActionType = "Village";
					nNumInfo = 2;
				}

				switch (strActionType)
				{
				case "Map":
					{
						WorldMapDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(PrivaRa.eUIDialogID.UID_WORLDMAP_DLG) as WorldMapDlg;
						if (dlg != null)
						{
							dlg.ShowWorldMap();
						}
					}
					break;

				case "Village":
					{
						MAP_INFO mapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nNumInfo.ToString());
						if (mapInfo != null) {
							string strNotice = string.Format("Move to {0}.", mapInfo.MAPNAME);
							TSingleton<GkUIManager>.Instance.SetNoticeMessage(strNotice, NoticeMessageDlg.eNoticeActionType.NOTICEACTION_VILLAGE);
							TSingleton<GkMapManager>.Instance.SetTargetMapIndex(nNumInfo);
						}

						MoveControlDlg kMoveDlg = TSingleton<GkUIManager>.Instance.GetDialog(PrivaRa.eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
						if (kMoveDlg != null && kMoveDlg.IsShow() == true) {
							kMoveDlg.SetShow(false);
						}
					}
					break;

				case "Dungeon":
					{
						MAP_INFO mapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nNumInfo.ToString());
						if (mapInfo != null) {
							// Maps with attribute 524288 need a key item; they show a message box
							// carrying the map index instead of setting a target map.
							if (mapInfo.IsATB(524288L) == false) {
								string strNotice = string.Format("Go to {0}.", mapInfo.MAPNAME);
								TSingleton<GkUIManager>.Instance.SetNoticeMessage(strNotice, NoticeMessageDlg.eNoticeActionType.NOTICEACTION_DUNGEON);
								TSingleton<GkMapManager>.Instance.SetTargetMapIndex(nNumInfo);
							}
							else {
								GkItemInfo kItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(mapInfo.NEEDKEYTYPE);
								if (kItemInfo == null) {
									// This break leaves the whole switch, so with no item info the
									// move control dialog stays as it is.
									break;
								}

								string strMessageNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("needbadge"), TSingleton<GkTextManager>.Instance.GetTextFromItem(kItemInfo.GetItemName()), mapInfo.NEEDKEYNUM);
								string strParam = mapInfo.MAPINDEX.ToString();
								TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(strMessageNotice, strParam, PrivaRa.eUIButtonEvent.UIBTNEVENT_NEEDBADGE);

							}
						}
						MoveControlDlg kMoveDlg = TSingleton<GkUIManager>.Instance.GetDialog(PrivaRa.eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
						if (kMoveDlg != null && kMoveDlg.IsShow() == true) {
							kMoveDlg.SetShow(false);
						}
					}
					break;

				default:
					break;
				}
			}
		}
	}

	//------------------------------------------------------------------------
	public override void MouseEvent_Enter()
	{
		m_k3DChar.OnStartFade(true);
	}

	//------------------------------------------------------------------------
	public override void MouseEvent_Down()
	{
		// Objects with attribute 64 react to clicks even when the pointer is over UI.
		if (IsCharATB(64L) == false) {
			if (TSingleton<GkUIManager>.Instance.IsPointerOverUIObject() == true) {
				return;
			}
		}

		// The action runs and the event flag is set; while the flag stays set, further clicks do
		// nothing here.
		if (TSingleton<GameClient>.Instance.IsEventOnChar() == false) {
			OnActionTrigger();
			TSingleton<GameClient>.Instance.SetEventOnChar(true);
		}
	}

	//------------------------------------------------------------------------
	public override void MouseEvent_Exit()
	{
		m_k3DChar.OnStartFade(false);
	}

	//------------------------------------------------------------------------
	public override void TriggerEvent_Enter(int id)
	{
		// In a battle scene, id 1 also falls through to the push branch below.
		if (id == 1 && GkScene.IsBattleScene() == false) {
			OnActionTrigger();
		} else {
			GkCharMonster enterMonster = TSingleton<GkCharManager>.Instance.GetChar(id) as GkCharMonster;
			if (enterMonster != null && enterMonster.ISBattleMoving() == false) {
				// Pushes the entering monster 5 units further along the line from this object:
				// object at origin and monster at (3,0,4) give direction (0.6,0,0.8) and target
				// (6,0,8).
				Vector3 targetPos = enterMonster.GetCharPos() - GetCharPos();
				targetPos.Normalize();
				targetPos = enterMonster.GetCharPos() + (targetPos * 5f);
				enterMonster.MoveChar(targetPos.x, targetPos.y, targetPos.z);
			}
		}
	}

	//------------------------------------------------------------------------
	public int GetBattleAreaNum()
	{
		return nBattleAreaNum;
	}

	//------------------------------------------------------------------------
	public bool IsDungeonATB(long dunatb)
	{
		// A zero mask matches every query.
		if (nDungeonATB == 0) {		// Trap등의 몬스터
			return true;
		}

		// True when any queried bit is set: a stored 256 matches a query of 768 but not one of
		// 512.
		return (nDungeonATB & dunatb) > 0 ? true : false;
	}

	//------------------------------------------------------------------------
	public long GetDungeonATB()
	{
		return nDungeonATB;
	}

	//------------------------------------------------------------------------
	private void SetDungeonATB()
	{
		// Any failed lookup leaves the mask unchanged, so it stays 0 after Init and matches
		// everything.
		int nIndex = GetCharUnique() - 100001;
		if (nIndex <= 0) {
			return;
		}

		CHAR_POSINFO kPosInfo = TSingleton<GkGameDataManager>.Instance.GetCharPosInfo(nIndex.ToString());
		if (kPosInfo == null) {
			return;
		}

		MAP_INFO kMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(kPosInfo.NUMINFO.ToString());
		if (kMapInfo == null) {
			return;
		}

		// 768 is 256 plus 512, so only those two map attribute bits are kept.
		nDungeonATB = (kMapInfo.MAPATB & 768L);
	}

	/// <summary>
	/// Returns 1 until a READY frame has read the position record.
	/// </summary>
	public int GetTargetMapIndex()
	{
		return nTargetMapIndex;
	}
}
