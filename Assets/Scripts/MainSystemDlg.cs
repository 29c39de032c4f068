/*
 * Runs the main in-game heads-up panel: race icon, class and level, HP/MP/EXP bars, currency
 * counts, daily-bonus and mail indicators, a buff banner, and buttons that open other dialogs or
 * send requests to the server. Start adds button listeners, hides optional widgets, records the
 * full width of each bar, lays out buttons for the current scene and then hides the panel.
 * SetMainSystemInfo fills everything from the player's character and shows it. Update then runs a
 * one-second tick that regenerates HP/MP in the village, redraws the bars and steps several
 * flashing effects, some on every tick and some on every second tick. The bar setters cache the
 * last values drawn, so a call with unchanged numbers does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;
using ObvaTec;
using System;
using System.Text;
using System.Collections.Generic;
using GAME;


//------------------------------------------------------------------------
public class MainSystemDlg : UIBaseDialog
{
	/// <summary>
	/// Scene references assigned in the Unity inspector. pkSkillCollectData is a hidden template
	/// that AddSkillCollect clones.
	/// </summary>
	public		GameObject	pkMyCharInfo;
	public		Image		pkMyRaceIcon;
	public		Image		pkMyHPBar;
	public		Image		pkMyMPBar;
	public		Text		pkMyHPText;
	public		Text		pkMyMPText;
	public		Text		pkMyCharVocation;
	public		Text		pkChannelInfo;
	public		Text		pkKey1Count;
	public		Text		pkKey2Count;
	public		Text		pkKey3Count;
	public		Text		pkMyGoldcoinCount;
	public		Text		pkMySoulstoneCount;
	public		Text		pkMyCrystalCount;
	public		Image		pkTimeBonus;
	public		Image		pkTimeNotice;
	public		Text		pkTimeTimer;
	public		Image		pkStayBonus;
	public		Image		pkStayNotice;
	public		Text		pkStayTimer;
	public		Image		pkMissionBonus;
	public		Image		pkMissionNotice;
	public		Image		GoldBuffIcon;
	public		Text		GoldBuffText;
	public		Image		pkMyExpBar;
	public		Button		pkMenuTab;
	public		Button		pkReturnVillage;
	public		Button		pkVSRank;
	public		Button		pkBattlePVP;
	public		Button		pkStageBattle;
	public		Image		pkStageBattleIcon;
	public		UISkillCollectData	pkSkillCollectData;
	public		Image				pkNoticeHP;
	public		Image				pkPostal;
	public		GameObject			pkShareArea;
	public		Image				pkShareGift;

	/// <summary>
	/// Full widths of the HP, MP and EXP bars, read in Start before any resize. Each bar's drawn
	/// width is this value times its fill fraction.
	/// </summary>
	private		float		fHPSize;
	private		float		fMPSize;
	private		float		fExpSize;
	/// <summary>
	/// Last values drawn by the bar setters; a call with the same values returns early. They start
	/// at zero.
	/// </summary>
	private		int			nMaxHP;
	private		int			nCurHP;
	private		int			nMaxMP;
	private		int			nCurMP;
	private		long		nCurExp;

	/// <summary>
	/// Seconds left until the next periodic refresh in Update; it is set back to 1 after each
	/// refresh.
	/// </summary>
	private		float		fUpdateTimer;
	/// <summary>
	/// Counts refreshes from 0 to 7 and then wraps. Even values select the slower effects, so those
	/// run on every second refresh.
	/// </summary>
	private		int			nUpdateCounter;
	/// <summary>
	/// Each flag flips on every pass where its effect runs and picks which of two colors or alphas
	/// the next cross-fade heads to.
	/// </summary>
	private		bool		bTimeBonusUp;
	private		bool		bStayBonusUp;
	private		bool		bMissionBonusUp;
	private		bool		bNoticeHPFade;
	private		bool		bStageBattle;
	private		bool		bBonusShow;
	private		bool		bPostalNew;
	private		bool		bPostalAction;
	private		bool		bShareGiftAction;
	/// <summary>
	/// Clones of pkSkillCollectData now on screen. AddSkillCollect caps them at five and Update
	/// prunes them.
	/// </summary>
	private		List<UISkillCollectData>	kSkillCollectList;

	//------------------------------------------------------------------------
	void Start()
	{
		SetDialog( eUIDialogID.UID_MAINSYSTEM_DLG );
		SetChangeOrder( false );

		TSingleton<GkUIManager>.Instance.RegistGlobalUI( gameObject );

        // Only these three buttons get listeners in this file.
        pkVSRank.onClick.AddListener( OnClickShowVSRanking );
        pkBattlePVP.onClick.AddListener( OnClickShowPVPInfo );
        pkStageBattle.onClick.AddListener( OnClickShowStageBattle );

        // Optional indicators start hidden. SetDailyBonusIcon, Update and AddSkillCollect turn
        // them on when their condition holds. The template stays hidden; only its clones are
        // shown.
        pkTimeBonus.gameObject.SetActive( false );
        pkTimeNotice.gameObject.SetActive( false );
        pkTimeTimer.gameObject.SetActive( false );
        pkStayNotice.gameObject.SetActive( false );
        pkStayTimer.gameObject.SetActive( false );
        pkMissionNotice.gameObject.SetActive( false );
		pkSkillCollectData.gameObject.SetActive( false );
		pkNoticeHP.gameObject.SetActive( false );

		// On iPhone the share area is hidden here, and the platform checks in
		// ChangeMenuVillageButton, Update and SetShareGift keep it and its gift icon off.
		if( GkPlatform.IsIPhone )
		{
			pkShareArea.SetActive( false );
		}

		// These must be read before any SetMy*Bar call resizes the bars, because every later width
		// is computed as a fraction of them.
		fHPSize		= pkMyHPBar.rectTransform.rect.width;
		fMPSize		= pkMyMPBar.rectTransform.rect.width;
		fExpSize	= pkMyExpBar.rectTransform.rect.width;
		kSkillCollectList = new List<UISkillCollectData>();

		ChangeMenuVillageButton();

		// The panel stays hidden until SetMainSystemInfo has data to show.
		SetShowAni( false );
		SetShow( false );
	}

	//------------------------------------------------------------------------
	void HideStageBattle()
	{
		// Uses UTC, not local time: Monday before 08:00 hides the stage-battle button. It only
		// hides and never shows the button again.
		DateTime dt = DateTime.UtcNow;
		if ( dt.DayOfWeek == DayOfWeek.Monday && dt.Hour < 8 )
		{
			pkStageBattle.gameObject.SetActive( false );
		}
	}

	//------------------------------------------------------------------------
	public void		SetMainSystemInfo()
	{
		// With no character yet, nothing is filled and the panel keeps its previous show state.
		GkCharUser kUser = TSingleton<GkCharManager>.Instance.GetMyChar();
		if( kUser == null )
		{
			Debug.LogWarning( "My char is not available yet. Please check to connect Server." );
			return;
		}

		if( null != pkChannelInfo )
		{
			// The server name comes from saved preferences, with "Mercury" as the default. It is
			// followed by the channel number and the upper-cased village name, e.g. red server
			// name, "Ch.3", then the yellow village.
			pkChannelInfo.text = string.Format( "<color=red>{0}</color>  Ch.{1}  <color=yellow>{2}</color>",
													PlayerPrefs.GetString( "LastServerName", "Mercury" ),
													TSingleton<GameClient>.Instance.ChannelID,
													TSingleton<GameClient>.Instance.Village.ToUpper() );
		}

		SetMyRaceIcon( kUser.GetCharRace() );
		SetMyCharVocation( kUser.GetCharVocation(), kUser.GetCharLevel() );
		SetMyHPBar( kUser.GetHP(), kUser.GetMaxHP() );
		SetMyMPBar( kUser.GetMP(), kUser.GetMaxMP() );
		UpdateCashInfo( kUser.GetCashInfo() );
		SetMyExpBar( kUser.GetCurrentExp(), kUser.GetPercentExpForNext() );
		SetGoldBuffInfo();
		// The gift shows when the hour saved under "SaveSNSShare" differs from the current local
		// hour. With nothing saved, GetInt returns 0, so it shows at every hour except midnight to
		// 1 a.m.
		SetShareGift( PlayerPrefs.GetInt( "SaveSNSShare" ) != DateTime.Now.Hour );

		// The first periodic refresh comes one second after the panel is filled.
		fUpdateTimer = 1.0f;
		kSkillCollectList.Clear();
		SetShow( true );
	}

	//------------------------------------------------------------------------
	protected override void Update()
	{
		// While stage battle is unlocked, its icon spins around Y. Lerp moves the angle a
		// deltaTime share of the way to 360, e.g. 180 with deltaTime 0.02 gives 183.6. The spin
		// slows near 360 and snaps to 0 past 359.9.
		if( bStageBattle )
		{
			float fAngle = pkStageBattleIcon.transform.localRotation.eulerAngles.y;
			fAngle = Mathf.Lerp( fAngle, 360.0f, Time.deltaTime );
			if( fAngle > 359.9f )	fAngle = 0.0f;
			pkStageBattleIcon.transform.localRotation = Quaternion.Euler( Vector3.up*fAngle );
		}

		fUpdateTimer -= Time.deltaTime;
		// The rest runs about once a second. While the character info block is inactive (outside
		// the village, per ChangeMenuVillageButton), Update returns without resetting the timer,
		// so a refresh fires on the first frame the block is active again.
		if( fUpdateTimer > 0.0f || pkMyCharInfo.activeInHierarchy == false ) return;

		GkCharUser kUser = TSingleton<GkCharManager>.Instance.GetMyChar();
		if( null != kUser )
		{
			// 마을에서는 HP, MP 계속 증가(hp 5, mp 2씩 회복)
            if ( GkScene.IsCurScene( GkScene.SceneType.SCENE_VILLAGE ) )
            {
                // On each one-second tick in the village, HP gains 5 and MP gains 2 while each is
                // below its maximum.
                if ( kUser.GetHP() < kUser.GetMaxHP() )
                {
                    kUser.SetChangeHP( kUser.GetHP() + 5 );
                }

                if ( kUser.GetMP() < kUser.GetMaxMP() )
                {
                    kUser.SetChangeMP( kUser.GetMP() + 2 );
                }
            }

			// The setters skip unchanged values, so calling them every tick costs little when
			// nothing moved.
			SetMyHPBar( kUser.GetHP(), kUser.GetMaxHP() );
			SetMyMPBar( kUser.GetMP(), kUser.GetMaxMP() );
			SetMyExpBar( kUser.GetCurrentExp(), kUser.GetPercentExpForNext() );

			// The low-HP warning starts below 20% of max, using integer math. Max 1000 gives a
			// threshold of 200, so 199 warns and 200 does not. While HP is low, each tick flips
			// the overlay between fading in and fading out over one second.
			if( kUser.GetHP() < kUser.GetMaxHP()*2/10 )
			{
				if( pkNoticeHP.IsActive() == false )
				{
					pkNoticeHP.gameObject.SetActive( true );
				}

				if( bNoticeHPFade == false )
				{
					pkNoticeHP.CrossFadeAlpha( 1f, 1f, false );
					bNoticeHPFade = true;
				}
				else
				{
					pkNoticeHP.CrossFadeAlpha( 0f, 1f, false );
					bNoticeHPFade = false;
				}
			}
			else
			if( pkNoticeHP.IsActive() )
			{
				pkNoticeHP.gameObject.SetActive( false );
			}
		}

		// 매일 보상(시간, 머물기)
		SetDailyBonusIcon();

		// Even counter values only, i.e. every second tick, about every 2 seconds.
		if( nUpdateCounter%2 == 0 )
		{
			// 골드버프 연출
			if( GoldBuffIcon.gameObject.activeInHierarchy )
			{
				// The banner fades out over 2 s on one pass and back in on the next; its text
				// fades in over 1 s.
				if( bBonusShow == false )
				{
					GoldBuffIcon.CrossFadeAlpha( 0f, 2f, false );
					GoldBuffText.CrossFadeAlpha( 0f, 2f, false );
				}
				else
				{
					GoldBuffIcon.CrossFadeAlpha( 1f, 2f, false );
					GoldBuffText.CrossFadeAlpha( 1f, 1f, false );
				}
				bBonusShow = !bBonusShow;
			}

			// 우편 연출
			if( bPostalNew )
			{
				// While new mail is flagged, the icon tint alternates white and red.
				// SetPostalNew(false) stops this and restores white.
				if( bPostalAction == false )
				{
					pkPostal.CrossFadeColor( Color.white, 2f, false, false );
				}
				else
				{					
					pkPostal.CrossFadeColor( Color.red, 2f, false, false );
				}
				bPostalAction = !bPostalAction;
			}

			// 스킬콜렉
			if( kSkillCollectList.Count > 0 )
			{
				// Removes at most one expired popup per pass, destroying its clone before dropping
				// it from the list. Any others are caught on later passes.
				for( int i=0; i<kSkillCollectList.Count; ++i )
				{
					if( kSkillCollectList[i].IsValidData() == false )
					{
						DestroyImmediate( kSkillCollectList[i].gameObject );
						kSkillCollectList.RemoveAt( i );
						break;
					}
				}
			}

			// 공유 버튼 연출
			if( GkPlatform.IsIPhone == false && pkShareGift.gameObject.activeInHierarchy )
			{
				// The share gift pulses only on non-iPhone platforms while it is visible.
				if( bShareGiftAction == false )
				{
					pkShareGift.CrossFadeAlpha( 0f, 2f, false );
				}
				else
				{					
					pkShareGift.CrossFadeAlpha( 1f, 1f, false );
				}
				bShareGiftAction = !bShareGiftAction;
			}
		}

		// The timer is reset only after a full refresh, never on the early return.
		fUpdateTimer = 1.0f;
		nUpdateCounter++;
		if( nUpdateCounter >= 8 )
		{
			nUpdateCounter = 0;
		}
	}

	//------------------------------------------------------------------------
	// 아이콘
	public void		SetMyRaceIcon( string info )
	{
		if( null != pkMyRaceIcon )
		{
			// If no sprite matches the race string, the current sprite is kept.
			Sprite tex = TSingleton<GkUIManager>.Instance.GetSpriteIcon( info );
			if( null != tex )
			{
				pkMyRaceIcon.sprite = tex;
			}
		}
	}

	// HP바(hp, maxhp 크기에 따라 사이즈가 조정되며, 텍스트에는 현재 HP/MAX HP로 표시)
	public void		SetMyHPBar( int curhp, int maxhp )
	{
		// Width is full width times cur/max: full width 150 with 300/600 gives 75. The cache
		// updates only when the bar exists.
		if( nCurHP == curhp && nMaxHP == maxhp ) return;

		if( null != pkMyHPBar )
		{
			pkMyHPBar.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, fHPSize * ((float)curhp/(float)maxhp) );
			SetMyHPText( curhp, maxhp );
			nCurHP = curhp;
			nMaxHP = maxhp;
		}
	}

	public void		SetMyHPText( int curhp, int maxhp )
	{
		if( null != pkMyHPText )
		{
			// The "n0" format groups thousands with no decimals, e.g. 12345 becomes "12,345" under
			// a culture that uses commas.
			pkMyHPText.text = string.Format( "{0:n0} / {1:n0}", curhp, maxhp );
		}
	}

	// MP바(mp, maxmp 크기에 따라 사이즈가 조정되며, 텍스트에는 현재 MP/MAX MP로 표시)
	public void		SetMyMPBar( int curmp, int maxmp )
	{
		// Same scheme as SetMyHPBar, using the MP bar's full width.
		if( nCurMP == curmp && nMaxMP == maxmp ) return;

		if( null != pkMyMPBar )
		{
			pkMyMPBar.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, fMPSize * ((float)curmp/(float)maxmp) );
			SetMyMPText( curmp, maxmp );
			nCurMP = curmp;
			nMaxMP = maxmp;
		}
	}

	public void		SetMyMPText( int curmp, int maxmp )
	{
		if( null != pkMyMPText )
		{
			pkMyMPText.text = string.Format( "{0:n0} / {1:n0}", curmp, maxmp );
		}
	}

	// 직업/레벨
	public void		SetMyCharVocation( string vocation, int level )
	{
		if( null != pkMyCharVocation )
		{
			// E.g. the class name, then "Lv.25".
			pkMyCharVocation.text = string.Format( "{0}  Lv.{1:n0}", vocation, level ); 
		}
	}

	//------------------------------------------------------------------------
	// 캐쉬 정보
	public void		UpdateCashInfo( GkCharCashInfo cashinfo )
	{
		// A null info leaves all six counts as they were.
		if( cashinfo != null )
		{
			SetMyKey1Count( cashinfo.m_nKey1 );
			SetMyKey2Count( cashinfo.m_nKey2 );
			SetMyKey3Count( cashinfo.m_nKey3 );
			SetMySoulstoneCount( cashinfo.m_nSoulstone );
			SetMyGoldcoinCount( cashinfo.m_nGoldcoin );
			SetMyCrystalCount( cashinfo.m_nCrystal );
		}
	}

	/// <summary>
	/// All six count setters format through SPUtil.MakeCurrecyText and skip a Text that is not
	/// assigned.
	/// </summary>
	public void		SetMyKey1Count( int amount )
	{
		if( null != pkKey1Count )
		{
			pkKey1Count.text = SPUtil.MakeCurrecyText( amount );
		}
	}

	public void		SetMyKey2Count( int amount )
	{
		if( null != pkKey2Count )
		{
			pkKey2Count.text = SPUtil.MakeCurrecyText( amount );
		}
	}

	public void 	SetMyKey3Count( int amount ) 
	{
		if( null != pkKey3Count )
		{
			pkKey3Count.text = SPUtil.MakeCurrecyText( amount );
		}
	}

	public void		SetMyGoldcoinCount( int amount )
	{
		if( null != pkMyGoldcoinCount )
		{
			pkMyGoldcoinCount.text = SPUtil.MakeCurrecyText( amount );
		}
	}

	public void 	SetMySoulstoneCount( int amount ) 
	{
		if( null != pkMySoulstoneCount )
		{
			pkMySoulstoneCount.text = SPUtil.MakeCurrecyText( amount );
		}
	}

	public void 	SetMyCrystalCount( int amount )
	{
		if( null != pkMyCrystalCount )
		{
			pkMyCrystalCount.text = SPUtil.MakeCurrecyText( amount );
		}
	}

	// EXP 바
	public void		SetMyExpBar( long curexp, float percent )
	{
		// Only the experience value is compared, so a new percent with the same experience is not
		// redrawn. Width is percent times full width, so percent acts as a fraction: 0.25 with
		// full width 200 gives 50.
		if( nCurExp == curexp ) return;

		if( null != pkMyExpBar )
		{
			pkMyExpBar.rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, percent * fExpSize );
			nCurExp = curexp;
		}
	}

	//------------------------------------------------------------------------
	// 매일 보상 (시간, 진입)
	private void	SetDailyBonusIcon()
	{
		// Called on every tick from Update, so each flashing notice swaps red and white about once
		// a second and the countdown texts update every second.
		DailyBonusInfo daily	= TSingleton<GameClient>.Instance.GetDailyInfo();
		if( daily != null )
		{
			int	nTime	= daily.GetTimeBonusRemain();
			// Time bonus: the icon, notice and countdown show while time remains, and all three
			// hide at zero.
			if( nTime > 0 )
			{
				pkTimeBonus.gameObject.SetActive( true );
				pkTimeNotice.gameObject.SetActive( true );
				pkTimeTimer.gameObject.SetActive( true );
				pkTimeTimer.text = SPUtil.GetTimeString( nTime );
				if( bTimeBonusUp == false )
				{
					pkTimeNotice.CrossFadeColor( Color.red, 1f, false, false );
				}
				else
				{
					pkTimeNotice.CrossFadeColor( Color.white, 1f, false, false );
				}
				bTimeBonusUp = !bTimeBonusUp;
			}
			else
			{
				pkTimeBonus.gameObject.SetActive( false );
				pkTimeNotice.gameObject.SetActive( false );
				pkTimeTimer.gameObject.SetActive( false );
			}

			// The stay bonus works the other way round: while time remains, only the countdown
			// shows. At zero or below, the countdown hides and the notice flashes.
			nTime	= daily.GetStayBonusRemain();
			if( nTime <= 0 )
			{
				pkStayNotice.gameObject.SetActive( true );
				pkStayTimer.gameObject.SetActive( false );
				if( bStayBonusUp == false )
				{
					pkStayNotice.CrossFadeColor( Color.red, 1f, false, false );
				}
				else
				{
					pkStayNotice.CrossFadeColor( Color.white, 1f, false, false );
				}
				bStayBonusUp = !bStayBonusUp;
			}
			else
			{
				pkStayNotice.gameObject.SetActive( false );
				pkStayTimer.gameObject.SetActive( true );
				pkStayTimer.text = SPUtil.GetTimeString( nTime );
			}

			// The mission notice flashes while a mission reward is available.
			if( daily.IsHaveMissionReward() )
			{
				pkMissionNotice.gameObject.SetActive( true );
				if( bMissionBonusUp == false )
				{
					pkMissionNotice.CrossFadeColor( Color.red, 1f, false, false );
				}
				else
				{
					pkMissionNotice.CrossFadeColor( Color.white, 1f, false, false );
				}
				bMissionBonusUp = !bMissionBonusUp;
			}
			else
			{
				pkMissionNotice.gameObject.SetActive( false );
			}
		}
	}

	//------------------------------------------------------------------------
	// 골드 버프
	public void		SetGoldBuffInfo()
	{
		// A rate above 100 adds a line to the banner; both at or below 100 hide the icon and text.
		// E.g. gold 150 with EXP 100 gives only "GOLD Drop 150%".
		int droprate = TSingleton<GameClient>.Instance.GetOPModeDailyGoldRate();
		int battlerate = TSingleton<GameClient>.Instance.GetOPModeBattleExpRate();

		if ( droprate > 100 || battlerate > 100 )
		{
			StringBuilder sb = new StringBuilder();
			if ( droprate > 100 )
			{
				sb.AppendFormat( "GOLD Drop {0}%", droprate );
				sb.AppendLine();
			}

			if ( battlerate > 100 )
			{
				sb.AppendFormat( "Battle EXP {0}%", battlerate );
				sb.AppendLine();
			}

			GoldBuffText.text = sb.ToString();
			GoldBuffIcon.gameObject.SetActive( true );
			GoldBuffText.gameObject.SetActive( true );
		}
		else
		{
			GoldBuffIcon.gameObject.SetActive( false );
			GoldBuffText.gameObject.SetActive( false );
		}
	}

	//------------------------------------------------------------------------
	public void SetPostalNew( bool bNew )
	{
		bPostalNew = bNew;
		// Turning it off also resets the tint, because Update's alternation may have left the icon
		// red.
		if( bPostalNew == false )
		{
			pkPostal.color = Color.white;
		}
	}
	public void OnClickPostalWindow()
	{
		// Plays a click, fills the postal dialog, then asks the server for mail. A last post id of
		// 0 sends a list request with the saved language (default 0); any other id sends a check
		// request with that id.
		TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.UI, "UI_BTNCLICK" );

		var pkPostalDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_POSTAL_DLG ) as PostalDlg;
		if( pkPostalDlg != null )
			pkPostalDlg.SetPostInfo();

		long unPostId = TSingleton<GkCharManager>.Instance.GetLastPostID();

		if ( unPostId == 0 )
		{
			// 우편함을 처음 여는경우라면
			SPPacket.SOCKET_POSTAL_LIST_REQ kPacket = new SPPacket.SOCKET_POSTAL_LIST_REQ();
			kPacket.postid = unPostId;
			kPacket.langtype = PlayerPrefs.GetInt( "GOpLanguage", 0 );

			TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_POSTAL_LIST_REQ, kPacket );
		}
		else
		{
			// 한번이라도 우편함을 열어봤다면
			SPPacket.SOCKET_POSTAL_CHECK_REQ kPacket = new SPPacket.SOCKET_POSTAL_CHECK_REQ();
			kPacket.postid = TSingleton<GkCharManager>.Instance.GetLastPostID();

			TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_POSTAL_CHECK_REQ, kPacket );
		}
	}
	public void OnClickTradeWindow()
	{
		var pkDlg = TSingleton<GkUIManager>.Instance.GetDialog<ItemTradeDlg>( eUIDialogID.UID_ITEMTRADE_DLG );
		if( pkDlg != null )
			pkDlg.ShowTradeInfo();
	}
	public void OnClickOpenShop()
	{
		// The shop button always opens the crystal list.
		OpenCashShop( eCashType.CASH_CRYSTAL );
	}

	private void OpenCashShop( eCashType cashtype )
	{
		CashShopDlg pkCashDlg = TSingleton<GkUIManager>.Instance.GetDialog<CashShopDlg>( eUIDialogID.UID_CASHSHOP_DLG );
		if( pkCashDlg != null )
		{
			pkCashDlg.SetCashList( cashtype );
		}
	}

	//------------------------------------------------------------------------
	// 매일 보상 (시간, 진입)	
	public void		OnClickDailyBonus( int bonustype )
	{
		// The int from the UI event is cast to eDailyBonus. Stay and time open the same bonus
		// dialog with a second argument of 0; mission opens the mission dialog. Any other value
		// does nothing.
		eDailyBonus eBonusType = (eDailyBonus)bonustype;
		switch( eBonusType )
		{
		case eDailyBonus.DAYBONUS_STAY:
		case eDailyBonus.DAYBONUS_TIME:
		{
			DailyBonusDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_DAILYBONUS_DLG ) as DailyBonusDlg;
			if( pkDlg != null )
			{
				pkDlg.SetBonusInfo( eBonusType, 0 );
			}
		}
			break;
		case eDailyBonus.DAYBONUS_MISSION:
		{
			DailyMissionDlg pkMissionDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_DAILYMISSION_DLG ) as DailyMissionDlg;
			if( pkMissionDlg != null )
			{
				pkMissionDlg.SetMissionInfo();
			}
		}
			break;
		}
	}

	//------------------------------------------------------------------------
	public void		OnClickMenuTab()
	{
		MainMenuDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_MAINMENU_DLG ) as MainMenuDlg;
		if( pkDlg != null )
		{
			pkDlg.OnToggleShowMenu();
		}
	}

	//------------------------------------------------------------------------
	public void		ChangeMenuVillageButton()
	{
		// Three layouts. A battle scene shows only return-to-village. The village shows the menu
		// tab and EXP bar, plus VS ranking, PVP and stage battle (with icon spin) at level 10 or
		// above. Any other scene hides all of them. bVisual is true only in the village and drives
		// the character info block and share area.
		bool bVisual = false;
		if ( GkScene.IsBattleScene() )
		{
			if( pkMenuTab != null )			pkMenuTab.gameObject.SetActive( false );
			if( pkReturnVillage != null )	pkReturnVillage.gameObject.SetActive( true );
			if( pkVSRank != null )			pkVSRank.gameObject.SetActive( false );
			if( pkBattlePVP != null )		pkBattlePVP.gameObject.SetActive( false );
			if( pkStageBattle != null )		pkStageBattle.gameObject.SetActive( false );
			if( pkShareArea != null )		pkShareArea.SetActive( false );
			bStageBattle = false;
		}
        else if ( GkScene.IsCurScene( GkScene.SceneType.SCENE_VILLAGE ) )
		{
			bVisual = true;
			if( pkMyExpBar != null )		pkMyExpBar.gameObject.SetActive( true );
			if( pkMenuTab != null )			pkMenuTab.gameObject.SetActive( true );
			if( pkReturnVillage != null )	pkReturnVillage.gameObject.SetActive( false );

			GkCharUser kUser = TSingleton<GkCharManager>.Instance.GetMyChar();
			if( kUser != null && kUser.GetCharLevel() >= 10 )
			{
				if( pkVSRank != null )			pkVSRank.gameObject.SetActive( true );
				if( pkBattlePVP != null )		pkBattlePVP.gameObject.SetActive( true );
				if( pkStageBattle != null )		pkStageBattle.gameObject.SetActive( true );
				bStageBattle = true;
			}
			else
			{
				if( pkVSRank != null )			pkVSRank.gameObject.SetActive( false );
				if( pkBattlePVP != null )		pkBattlePVP.gameObject.SetActive( false );
				if( pkStageBattle != null )		pkStageBattle.gameObject.SetActive( false );
				bStageBattle = false;
			}
		}
		else
		{
			if( pkMyExpBar != null )		pkMyExpBar.gameObject.SetActive( false );
			if( pkMenuTab != null )			pkMenuTab.gameObject.SetActive( false );
			if( pkReturnVillage != null )	pkReturnVillage.gameObject.SetActive( false );
			if( pkVSRank != null )			pkVSRank.gameObject.SetActive( false );
			if( pkBattlePVP != null )		pkBattlePVP.gameObject.SetActive( false );
			if( pkStageBattle != null )		pkStageBattle.gameObject.SetActive( false );
			if( pkNoticeHP != null )		pkNoticeHP.gameObject.SetActive( false );
			bStageBattle = false;
		}

		// Runs after the layout, so the Monday-morning rule overrides a level-10 unlock.
		HideStageBattle();

		if( pkMyCharInfo != null )			pkMyCharInfo.SetActive( bVisual );

		if( GkPlatform.IsIPhone == false &&	pkShareArea != null )	pkShareArea.SetActive( bVisual );

		// The buff list dialog repositions itself for the current scene.
		var pkBuff = TSingleton<GkUIManager>.Instance.GetDialog<BuffListDlg>( eUIDialogID.UID_BUFFLIST_DLG );
		if( pkBuff != null )
			pkBuff.ChangePosByScene();
	}

	//------------------------------------------------------------------------
	public		void		OnClickReturnToVillage()
	{
		// Only asks for confirmation with the localized "govillage" text. The move itself belongs
		// to whatever handles UIBTNEVENT_GOTOVILLAGE.
		TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(
			TSingleton<GkTextManager>.Instance.GetTextFromUI( "govillage" ),
			eUIButtonEvent.UIBTNEVENT_GOTOVILLAGE );
	}

	//------------------------------------------------------------------------
	public		void		OnClickShowVSRanking()
	{
		VSRankingDlg pkRankDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_VSRANKING_DLG ) as VSRankingDlg;
		if( pkRankDlg != null )
		{
			pkRankDlg.ShowWeeklyVSRanking();
		}
	}

	//------------------------------------------------------------------------
	public		void		SetPVPButtonEnable()
	{
		// Restores the PVP button that OnClickShowPVPInfo disabled.
		if( pkBattlePVP.interactable == false )
		{
			pkBattlePVP.interactable = true;
		}
	}

	//------------------------------------------------------------------------
	public		void		OnClickShowPVPInfo()
	{
		// Sends an empty PVP list request, then disables the button until SetPVPButtonEnable is
		// called, so repeat clicks cannot send again in between.
		SPPacket.SOCKET_PVP_LIST_REQ kPacket = new SPPacket.SOCKET_PVP_LIST_REQ();
		TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_PVP_LIST_REQ, kPacket );

		pkBattlePVP.interactable = false;
	}

	//------------------------------------------------------------------------
	public		void		OnClickShowStageBattle()
	{
		StageBattleDlg pkRankDlg = TSingleton<GkUIManager>.Instance.GetDialog( eUIDialogID.UID_STAGEBATTLE_DLG ) as StageBattleDlg;
		if( pkRankDlg != null )
		{
			pkRankDlg.ShowStageRanking();
		}
	}

	//------------------------------------------------------------------------
	public		void		AddSkillCollect( int charunique, int skillid, string charvoc, string charname )
	{
		// At most five popups are shown. Each one needs the template, the player's character, that
		// character's own info for the skill id, and game data for the skill. The clone goes under
		// the template's parent.
		if( kSkillCollectList.Count >= 5 ) return;
		if( null == pkSkillCollectData ) return;

		GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if( null == pkMyChar ) return;

		GkCharSkillInfo skillinfo = pkMyChar.GetSkillInfo( skillid );
		if( skillinfo == null ) return;

		SKILL_INFO kSkillInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo( skillid.ToString() );
		if( kSkillInfo == null )	return;

		UISkillCollectData	kSkillCollect = Instantiate( pkSkillCollectData, pkSkillCollectData.transform.parent ) as UISkillCollectData;
		if( kSkillCollect != null )
		{
			kSkillCollect.SetSkillCollectData( charunique, skillid, charvoc, charname );
			kSkillCollect.gameObject.SetActive( true );
			kSkillCollectList.Add( kSkillCollect );
		}
	}

	//------------------------------------------------------------------------
	public		void		SendSkillCollectJoin( int charunique, int skillid )
	{
		GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if( null == pkMyChar ) return;

		SKILL_INFO kSkillInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo( skillid.ToString() );
		if( kSkillInfo == null )	return;

		// Joining costs half the skill's NEEDMP, using integer division: 41 gives 20. With too
		// little MP it returns without sending. Otherwise the MP is deducted locally before the
		// request goes out.
		int nReqMP = kSkillInfo.NEEDMP/2;
		if( nReqMP > pkMyChar.GetMP() ) return;
		pkMyChar.SetChangeMP( pkMyChar.GetMP() - nReqMP );

		SPPacket.SOCKET_SKILL_COLLECTJOIN_REQ kPacket = new SPPacket.SOCKET_SKILL_COLLECTJOIN_REQ();
		kPacket.charunique = charunique;
		kPacket.skillid = skillid;
		// Operator precedence halves only LUC: with every stat at 10 this gives 10+10+10+10+5 =
		// 45.
		int userSP = pkMyChar.GetSTR() + pkMyChar.GetDEX() + pkMyChar.GetPHY() + pkMyChar.GetINT() + pkMyChar.GetLUC()/2;
		kPacket.usersp = userSP;

		TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_SKILL_COLLECTJOIN_REQ, kPacket );
	}

	//----------------------------------------------------------------------------
    public void     SetShareGift( bool enable )
    {
        // On iPhone the gift is always hidden, whatever enable says.
        if ( GkPlatform.IsIPhone == false )
        {
            pkShareGift.gameObject.SetActive( enable );
        }
        else
        {
            pkShareGift.gameObject.SetActive( false );
        }
    }
}
