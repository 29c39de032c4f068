/*
 * Runs a side menu that slides horizontally by its own width and whose buttons open or close other
 * dialogs. Start caches the panel's anchored position and width and marks the menu closed. The
 * toggle and hide handlers pick a target x through SetActiveMenu and set bToggling. Update then
 * eases currentPos toward that target, snaps at the end and hides the dialog after a closing
 * slide. Most buttons do nothing while the menu is closed, but the shop, character and inventory
 * buttons toggle their dialogs either way.
 */
using UnityEngine;
using UnityEngine.UI;

using SPUI = PrivaRa;

//------------------------------------------------------------------------------
// 메인 메뉴
//------------------------------------------------------------------------------
public class MainMenuDlg : SPUI.UIBaseDialog
{
	private RectTransform pkRectTransform;
	private Vector2 currentPos;

	private float fWidth;
	private float fTargetX;

	private bool bShowMenu;
	private bool bToggling;

	private void Start()
	{
		SetDialog(SPUI.eUIDialogID.UID_MAINMENU_DLG);
		SetChangeOrder(false);
		TSingleton<SPUI.GkUIManager>.Instance.RegistGlobalUI(gameObject);

		pkRectTransform = gameObject.GetComponent<RectTransform>();
		if ( null != pkRectTransform )
		{
			currentPos = pkRectTransform.anchoredPosition;
			fWidth = pkRectTransform.rect.width;
		}

		// bToggling is false here, so this only records the closed state and a target one width to
		// the right. No slide starts.
		SetActiveMenu(false);
		bToggling = false;

		SetShowAni(false);
	}

	protected override void Update()
	{
		if ( !bToggling ) return;
		if ( null == pkRectTransform ) return;

		// Eases by a fraction of the remaining gap each frame. At 60 fps that is about 13 percent,
		// so motion slows as the panel nears the target.
		currentPos.x = Mathf.Lerp(currentPos.x, fTargetX, (Time.deltaTime * 8.0f));
		// Easing never lands exactly, so within one unit the panel is snapped to the target and
		// the slide ends.
		if ( Mathf.Abs(fTargetX - currentPos.x) < 1.0f )
		{
			currentPos.x = fTargetX;
			bToggling = false;

			// The dialog is hidden only after a closing slide completes, so the panel stays
			// visible while it moves out.
			if ( !bShowMenu )
			{
				SetShow(false);
			}
		}
		pkRectTransform.anchoredPosition = currentPos;
	}

	//----------------------------------------------------------------------------
	private void SetActiveMenu(bool bActive)
	{
		bShowMenu = bActive;
		// Showing happens before the slide so the panel is visible while it moves in.
		if ( bShowMenu )
		{
			SetShow(true);
		}

		if ( bActive == false )
		{
			// The target is relative to the current position, or to the pending target if a slide
			// is still moving, so the offsets do not pile up.
			fTargetX = (bToggling ? fTargetX : currentPos.x) + fWidth ;
		}
		else
		{
			// Opening moves one width left of the current x. For example, with a width of 300 and
			// x at 300 the target is 0, and closing from 0 goes back to 300. Toggles are refused
			// mid-slide, so this always starts from rest.
			fTargetX = currentPos.x - fWidth;
		}
	}

	//------------------------------------------------------------------------------
	// 메인메뉴 열기. 닫기
	public void OnToggleShowMenu()
	{
		// Presses during a slide are ignored so targets are not recomputed from a moving position.
		if ( bToggling ) return;

		SetActiveMenu(!bShowMenu);
		bToggling = true;
	}
	public void OnHideMenu()
	{
		// Acts only when the menu is open or opening. A hide during an opening slide reverses it
		// via the pending target.
		if ( false == bShowMenu ) return;

		SetActiveMenu(false);
		bToggling = true;
	}

	//------------------------------------------------------------------------------
	// 카운팅타운 이동
	public void OnAcionGoTreeMenu()
	{
		if ( false == bShowMenu ) return;

		// Asks for confirmation through a message box carrying the go-to-tree button event rather
		// than moving directly.
		TSingleton<SPUI.GkUIManager>.Instance.ShowMessageBoxDlg(TSingleton<GkTextManager>.Instance.GetTextFromUI("movetotree"), SPUI.eUIButtonEvent.UIBTNEVENT_GOTOTREE);
	}

	//------------------------------------------------------------------------------
	// 아이템 샵 on/off
	public void OnAcionShopMenu()
	{
		// Unlike most buttons, this one and the character and inventory buttons work even when the
		// menu is closed.
		ItemShopDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_ITEMSHOP_DLG) as ItemShopDlg;
		if (pkDlg != null)
		{
			if (!pkDlg.IsShow())
			{
				pkDlg.ShowItemList();
			}
			else
			{
				pkDlg.SetShow(false);
			}
		}
	}

	//------------------------------------------------------------------------------
	// 캐릭터 정보 on/off
	public void OnAcionCharMenu()
	{
		CharInfoDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg;
		if ( null != pkDlg )
		{
			if ( !pkDlg.IsShow() )
			{
				pkDlg.SetCharInfo();
			}
			else
			{
				pkDlg.SetShow(false);
			}
		}
	}

	//------------------------------------------------------------------------------
	// 보관함(인벤) 열기
	public void OnAcionInvenMenu()
	{
		InventoryDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_INVENTORY_DLG) as InventoryDlg;
		if ( null != pkDlg )
		{
			if ( !pkDlg.IsShow() )
			{
				pkDlg.SetInvenData();
			}
			else
			{
				pkDlg.SetShow(false);
			}
		}
	}

	//------------------------------------------------------------------------------
	public void OnAcionSkillMenu()
	{
		if ( false == bShowMenu ) return;

		SkillInfoDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
		if (pkDlg != null)
		{
			if (!pkDlg.IsShow())
			{
				pkDlg.SetSkillInfo();
			}
			else
			{
				pkDlg.SetShow(false);
			}
		}
	}

	//------------------------------------------------------------------------------
	public void OnAcionBattleVSMenu()
	{
		if (false == bShowMenu) return;

		// If the player's rank data is not loaded yet, this press only sends the rank request, and
		// the ranking dialog is not opened.
		if (false == TSingleton<GkMapManager>.Instance.IsReadyMyRankData())
		{
			SPPacket.SOCKET_BATTLEVS_MYRANK_REQ packet = new SPPacket.SOCKET_BATTLEVS_MYRANK_REQ();
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_MYRANK_REQ, packet);
		}
		else
		{
			MyRankingDlg myrankInfo = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_MYRANKING_DLG) as MyRankingDlg;
			if (null != myrankInfo)
			{
				if (!myrankInfo.IsShow())
				{
					myrankInfo.ShowMyRankInfo();
				}
				else
				{
					myrankInfo.SetShow(false);
				}
			}
		}
	}

	//------------------------------------------------------------------------------
	public void OnAcionMonsterMenu()
	{
		if ( false == bShowMenu ) return;

		MonsterInfoDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_MONSTERINFO_DLG) as MonsterInfoDlg;
		if (pkDlg != null)
		{
			if (!pkDlg.IsShow())
			{
				pkDlg.SetMonsterInfo();
			}
			else
			{
				pkDlg.SetShow(false);
			}
		}
	}

	//------------------------------------------------------------------------------
	public void OnAcionFriendMenu()
	{
		if (false == bShowMenu) return;

		FriendInfoDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_FRIENDINFO_DLG) as FriendInfoDlg;
		if ( null != pkDlg) 
		{
			// There is no closing branch here, so every press calls SetFriendInfo again.
			pkDlg.SetFriendInfo();
		}		
	}

	//------------------------------------------------------------------------------
	public void OnAcionSettingMenu()
	{
		if (false == bShowMenu) return;

		GameSettingsDlg pkDlg = TSingleton<SPUI.GkUIManager>.Instance.GetDialog(SPUI.eUIDialogID.UID_GAMESETTINGS_DLG) as GameSettingsDlg;
		if ( null != pkDlg )
		{
			pkDlg.ShowSettings();
		}
	}
}
