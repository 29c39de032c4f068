/*
 * Defines the NPC character. It sets its kind, reapplies its position from position data while
 * ready, and sets up its model: offset, facing, halo effect, idle animation, name panel and a
 * trigger collider. When the player clicks it, taps its name panel or walks into it, a dialog
 * chosen by the position data's action type is opened.
 */
using UnityEngine;

public class GkCharNPC : GkCharBase
{
    public GkCharNPC()
    {
    }

    public override void Init()
    {
        base.Init();

        m_eCharKindType = GAME.eCharKindType.CKT_NPC;        
    }

    public override void Update()
    {
        base.Update();

		// Position is reapplied only in the READY step; other steps run only the base update.
		GkCharBase.eCharActionStep eStep = this.UpdateStep;
		if( eStep != eCharActionStep.READY )
		{
			return;
		}

		// NPC는 위치 정보가 미리 셋팅돼어있다. 계산할 필요없다

		// 위치 정보 넣기
		int nCharUnique = ( GetCharUnique() -100001 );
		CHAR_POSINFO pkPosData = TSingleton<GkGameDataManager>.Instance.GetGameDataInfo( BradaRen.GkBaseData.eGameDataType.eGDT_CHAR_POSINFO, nCharUnique.ToString() ) as CHAR_POSINFO;
		if( pkPosData != null )
		{
			SetReservePos( pkPosData.POSX, pkPosData.POSY, pkPosData.POSZ );
		}
    }

    protected override void OnComplete3DChar()
    {
        GameObject oChar = m_k3DChar.GetRootGameObject();
        if (oChar == null)
        {
            return;
        }

        // The model is lifted 0.5 above its parent and turned 120 degrees about Y, or 140 for kind
        // 14.
        oChar.transform.localPosition = new Vector3(0, 0.5f, 0);
		float targetRadian = 120.0f;

		if( GetCharKind() == 14 )
		{
			targetRadian = 140.0f;
		}			

		if( TSingleton<GameClient>.Instance.IsWesternVillage() == false )
		{
			oChar.transform.localRotation = Quaternion.Euler( 0.0f, targetRadian, 0.0f );
		}
		else
		{
			// 서양
			oChar.transform.localRotation = Quaternion.Euler( 0.0f, targetRadian, 0.0f );
		}


		// 이펙트 설정
		GAME.eEffectType effectType = GAME.eEffectType.NPC_HALO;

		// Half the X bound and a point just above the model's bottom are passed so the halo sits
		// at the feet.
		float charBoundCenterX = GetCharBoundX() / 2;
		Vector3 effectPos = m_k3DChar.GetBottomPosition();
		effectPos += Vector3.up * 0.05f;

		TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect( effectType, oChar, effectPos, charBoundCenterX );

        SetAnimation(GAME.eCharAniType.Stay1);
    }

	protected override void OnReadyToAction()
	{
		base.OnReadyToAction();

		m_k3DChar.SetNamePanelInfo( GetCharVocation(), GetCharName(), GetCharLevel(), string.Empty, string.Empty );
		m_k3DChar.ShowNameBG( true );

		CapsuleCollider oCollider = m_k3DChar.GetPickingCollider();
		if( oCollider != null )
		{
			// Making the picking capsule a trigger lets it raise trigger events without physically
			// blocking other colliders.
			oCollider.isTrigger = true;
		}
	}

	/// <summary>
	/// Stats come from the kind table at level 1; without kind info, stats are left untouched.
	/// </summary>
	public override void CompleteCharInfo()
	{
		if( m_pkCharKindInfo == null )
		{
			return;
		}

		// 능력치 셋팅		
		SetStatInfo( 1, m_pkCharKindInfo.BASESTR, m_pkCharKindInfo.BASEDEX, m_pkCharKindInfo.BASEPHY, m_pkCharKindInfo.BASEINT, m_pkCharKindInfo.BASELUC, 100, 100, 0, 0, 0x00FFFFFF );
	}

    /// <summary>
    /// Outside battle scenes, the main user must be within 30 units (full 3D distance). Keys at or
    /// below zero are skipped. Action types are matched by exact string, and an unknown type or
    /// race does nothing.
    /// </summary>
    private void OnActionTrigger()
    {
		GkCharBase pkMyChar = TSingleton<GkCharManager>.Instance.GetChar( (int)GAME.eClientID.MAIN_USER );
		if( pkMyChar == null )
		{
			return;
		}
		
		if( ! GkScene.IsBattleScene() )
		{
			// 영지의 모든 거리는 30미터 이내여야 한다
			float fDistance = Vector3.Distance( pkMyChar.GetCharPos(), GetCharPos() );
			if( fDistance > 30.0f )
			{
				return;
			}
		}

		int nCharUnique = ( GetCharUnique() -100001 );
		if( nCharUnique > 0 )
		{
			CHAR_POSINFO pkPosInfo = TSingleton<GkGameDataManager>.Instance.GetCharPosInfo( nCharUnique.ToString() );
			if( pkPosInfo != null )
			{				
				if( pkPosInfo.ACTIONTYPE == "Smith" )
				{
					WeaponCraftDlg pkCraftDlg = TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog( PrivaRa.eUIDialogID.UID_WEAPONCRAFT_DLG ) as WeaponCraftDlg;
					if( pkCraftDlg != null )
					{
						pkCraftDlg.ShowCraftInfo();
					}
				}
				else if( pkPosInfo.ACTIONTYPE == "Weapon" )
				{
					WeaponShopDlg pkShopDlg = TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog( PrivaRa.eUIDialogID.UID_WEAPONSHOP_DLG ) as WeaponShopDlg;
					if( pkShopDlg != null )
					{
						// The shop list depends on the player's race, with one weapon type per
						// race.
						switch( pkMyChar.GetRaceType() )
						{
							case GAME.eCharRaceType.RACE_HUMAN:
								pkShopDlg.SetItemList( GAME.eWeaponType.WEAPON_SWORD );
							break;
								
							case GAME.eCharRaceType.RACE_ELF:
								// 활
								pkShopDlg.SetItemList( GAME.eWeaponType.WEAPON_BOW );
							break;
							
							case GAME.eCharRaceType.RACE_VIKING:
							// 도끼
							pkShopDlg.SetItemList( GAME.eWeaponType.WEAPON_AXE );
							break;
								
							case GAME.eCharRaceType.RACE_WIZARD:
							// 지팡이
							pkShopDlg.SetItemList( GAME.eWeaponType.WEAPON_STAFF );
							break;

							case GAME.eCharRaceType.RACE_DRAGON:
								pkShopDlg.SetItemList( GAME.eWeaponType.WEAPON_BLADE );
								break;
						}
					}
				}
				else if( pkPosInfo.ACTIONTYPE == "Wave" )
				{
					BattleWaveDlg pkWaveDlg = TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog( PrivaRa.eUIDialogID.UID_BATTLEWAVE_DLG ) as BattleWaveDlg;
					if( pkWaveDlg != null )
					{
						pkWaveDlg.RequestBattleList();
					}
				}
			}
		}
    }
    

    public override void MouseEvent_Enter()
    {
        m_k3DChar.OnStartFade(true);
    }

    /// <summary>
    /// Clicks over UI are ignored; otherwise the action runs and GameClient is told a character
    /// event occurred.
    /// </summary>
    public override void MouseEvent_ButtonUp()
    {
		if( TSingleton<PrivaRa.GkUIManager>.Instance.IsPointerOverUIObject() )
		{
			return;
		}    

		OnActionTrigger();
		TSingleton<GameClient>.Instance.SetEventOnChar( true );
    }

    public override void MouseEvent_Exit()
    {
        m_k3DChar.OnStartFade(false);
    }

    public override void TriggerEvent_Enter( int id )
    {
		// Only the player trigger type starts the action, and never in battle scenes, unlike a
		// click.
		if( id != (int)GAME.eCharTriggerType.PLAYER || GkScene.IsBattleScene() )
		{
			return;
		}

		OnActionTrigger();
    }

	public void OnClickNamePanel()
	{
		OnActionTrigger();
		TSingleton<GameClient>.Instance.SetEventOnChar( true );
	}	
}
