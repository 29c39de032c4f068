/*
 * Runs the in-battle versus bar: a countdown, both sides' race and flag icons, army gauges, and
 * the kill and revive points later handed to the result dialog. SetArmyInfo fills the sides and
 * army counts; then SetBattleVSStart fixes the deadline in fBattleTimer and sets bStartBattle, so
 * Update refreshes the countdown every 0.5 seconds. SetKilledChar, SetArmyCount and
 * AdjustArmyCount change the counts and redraw the gauges. When the deadline passes or either
 * current army drops to zero, CloseBattle runs once: it sends an end request in PVP or stage mode,
 * and otherwise passes the tallies to BattleVSResultDlg.
 */
using System;
using ObvaTec;
using SPPacket;
using SPSound;
using PrivaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleVSStatusDlg : UIBaseDialog
{
	private void Start()
	{
		base.SetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG);
		base.SetChangeOrder(false);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(base.gameObject);
		base.SetZeroDepth();
		this.pkBattleVSAnimator = base.gameObject.GetComponent<Animator>();
		// Every tally starts at zero; SetArmyInfo relies on the totals being zero to take the
		// first monster counts as gauge maximums.
		this.bStartBattle = false;
		this.szAllyRace = string.Empty;
		this.szAllyNation = string.Empty;
		this.nAllyTotalArmy = 0;
		this.nAllyCurrentArmy = 0;
		this.nAllyPoint = 0;
		this.nAllyRevive = 0;
		this.szEnemyRace = string.Empty;
		this.szEnemyNation = string.Empty;
		this.nEnemyTotalArmy = 0;
		this.nEnemyCurrentArmy = 0;
		this.nEnemyPoint = 0;
		this.nEnemyRevive = 0;
		this.fReservedBattleTime = 0f;
		base.SetShowAni(false);
		base.SetShow(false);
	}

	protected override void Update()
	{
		base.Update();
		// Nothing ticks until SetBattleVSStart sets bStartBattle, and CloseBattle clears it again.
		if (!this.bStartBattle)
		{
			return;
		}
		this.fUpdateDeltaTimer -= Time.deltaTime;
		if (this.fUpdateDeltaTimer > 0f)
		{
			return;
		}
		this.UpdateBattleTime();
		this.fUpdateDeltaTimer = 0.5f;
	}

	private void PlayAnimation(string aniname)
	{
		if (this.pkBattleVSAnimator != null)
		{
			this.pkBattleVSAnimator.Play(aniname);
		}
	}

	private void UpdateBattleTime()
	{
		// fBattleTimer is an absolute Time.time deadline, so the remaining time is recomputed on
		// each tick rather than counted down.
		float fRemainTime = this.fBattleTimer - Time.time;
		if (fRemainTime < 0f)
		{
			this.CloseBattle();
			return;
		}
		if (this.pkBattleTimer != null)
		{
			this.pkBattleTimer.SetText(SPUtil.GetTimeString((double)fRemainTime));
		}
	}

	public void SetReserveBattleTime(long sec)
	{
		// Read only by SetBattleVSStart in stage mode; if left at 0, the deadline equals the start
		// time and the first timer tick closes the battle.
		this.fReservedBattleTime = sec;
	}

	public void SetBattleVSStart()
	{
		// PVP always gets 300 seconds, stage mode gets the reserved time, and any other mode gets
		// the map's battle time.
		if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_PVP)
		{
			this.fBattleTimer = Time.time + 300f;
		}
		else if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_STAGE)
		{
			this.fBattleTimer = Time.time + this.fReservedBattleTime;
			// The stage request carries the current army counts, so SetArmyInfo should already
			// have filled them.
			SOCKET_STAGERANK_FIGHT_REQ socket_STAGERANK_FIGHT_REQ = new SOCKET_STAGERANK_FIGHT_REQ();
			socket_STAGERANK_FIGHT_REQ.ft = 1002;
			socket_STAGERANK_FIGHT_REQ.pm1 = (long)this.nAllyCurrentArmy;
			socket_STAGERANK_FIGHT_REQ.pm2 = (long)this.nEnemyCurrentArmy;
			socket_STAGERANK_FIGHT_REQ.pm3 = (long)SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_FIGHT_REQ, socket_STAGERANK_FIGHT_REQ);
		}
		else
		{
			float mapBattleTime = TSingleton<GkMapManager>.Instance.GetMapBattleTime();
			this.fBattleTimer = Time.time + mapBattleTime;
		}
		// The flag is set before showing, so the next Update begins the countdown.
		this.bStartBattle = true;
		if (!base.IsShow())
		{
			base.SetShow(true);
		}
		this.PlayAnimation("BattleVSStart");
		this.ReportBattleVSStart();
	}

	/// <summary>
	/// Besides updating the icons, the race and nation are kept for the result dialog that
	/// CloseBattle fills.
	/// </summary>
	private void SetAllyInfo(string race, string nation)
	{
		this.szAllyRace = race;
		this.szAllyNation = nation;
		if (this.pkAllyRace != null)
		{
			this.pkAllyRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(race);
		}
		if (this.pkAllyFlag != null)
		{
			this.pkAllyFlag.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(nation);
		}
	}

	private void SetEnemyInfo(string race, string nation)
	{
		this.szEnemyRace = race;
		this.szEnemyNation = nation;
		if (this.pkEnemyRace != null)
		{
			this.pkEnemyRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(race);
		}
		if (this.pkEnemyFlag != null)
		{
			this.pkEnemyFlag.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(nation);
		}
	}

	public void SetArmyInfo()
	{
		GkCharUser myChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (myChar == null)
		{
			return;
		}
		// In user PVP mode the gauges track hit points rather than unit counts.
		if (GkBattleManager.IsUserPVPMode())
		{
			int nMyMaxHP = myChar.GetMaxHP();
			int nMyHP = myChar.GetHP();
			string szRivalRace = string.Empty;
			string szRivalNation = string.Empty;
			int nRivalMaxHP = 0;
			int nRivalHP = 0;
			long nRivalCharID = 0L;
			GkCharUser reservedPVPUser = TSingleton<GkBattleManager>.Instance.GetReservedPVPUser();
			// Without a valid reserved rival, race and country come from the battle manager, and
			// the rival's hit points and id stay 0.
			if (reservedPVPUser != null && reservedPVPUser.IsValidChar())
			{
				szRivalRace = reservedPVPUser.GetCharRace();
				szRivalNation = reservedPVPUser.GetCharCountryCode();
				nRivalMaxHP = reservedPVPUser.GetMaxHP();
				nRivalHP = reservedPVPUser.GetHP();
				nRivalCharID = reservedPVPUser.GetCharID();
			}
			else
			{
				szRivalRace = GkBattleManager.BattleEnemyRace();
				szRivalNation = GkBattleManager.BattleEnemyCountry();
			}
			// Which side shows as ally depends on MyCharType: as ALLY the player fills the ally
			// side; otherwise the sides swap.
			if (GkBattleManager.MyCharType == GAME.eBattleCharType.ALLY)
			{
				this.SetAllyInfo(myChar.GetCharRace(), myChar.GetCharCountryCode());
				this.SetEnemyInfo(szRivalRace, szRivalNation);
				this.nAllyTotalArmy = nMyMaxHP;
				this.nAllyCurrentArmy = nMyHP;
				this.nEnemyTotalArmy = nRivalMaxHP;
				this.nEnemyCurrentArmy = nRivalHP;
				// Stage mode replaces the hit points just set with the reserved ally and enemy
				// values, starting both gauges full.
				if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_STAGE)
				{
					this.nAllyTotalArmy = TSingleton<GkBattleManager>.Instance.GetReservedPVPAllyHP();
					this.nAllyCurrentArmy = TSingleton<GkBattleManager>.Instance.GetReservedPVPAllyHP();
					this.nEnemyTotalArmy = TSingleton<GkBattleManager>.Instance.GetReservedPVPEnemyHP();
					this.nEnemyCurrentArmy = TSingleton<GkBattleManager>.Instance.GetReservedPVPEnemyHP();
					SOCKET_STAGERANK_FIGHT_REQ socket_STAGERANK_FIGHT_REQ = new SOCKET_STAGERANK_FIGHT_REQ();
					socket_STAGERANK_FIGHT_REQ.ft = 1001;
					socket_STAGERANK_FIGHT_REQ.pm1 = nRivalCharID;
					socket_STAGERANK_FIGHT_REQ.pm2 = myChar.GetCharID();
					socket_STAGERANK_FIGHT_REQ.pm3 = (long)SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
					TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_FIGHT_REQ, socket_STAGERANK_FIGHT_REQ);
				}
			}
			else
			{
				this.SetAllyInfo(szRivalRace, szRivalNation);
				this.SetEnemyInfo(myChar.GetCharRace(), myChar.GetCharCountryCode());
				this.nAllyTotalArmy = nRivalMaxHP;
				this.nAllyCurrentArmy = nRivalHP;
				this.nEnemyTotalArmy = nMyMaxHP;
				this.nEnemyCurrentArmy = nMyHP;
			}
		}
		else
		{
			this.SetAllyInfo(myChar.GetCharRace(), myChar.GetCharCountryCode());
			this.SetEnemyInfo(GkBattleManager.BattleEnemyRace(), GkBattleManager.BattleEnemyCountry());
			int allyMonsterCount = TSingleton<GkBattleManager>.Instance.GetAllyMonsterCount();
			int enemyMonsterCount = TSingleton<GkBattleManager>.Instance.GetEnemyMonsterCount();
			// A total is taken only while it is still 0, so later calls keep the first count as
			// the gauge maximum and update only the current count.
			if (this.nAllyTotalArmy == 0)
			{
				this.nAllyTotalArmy = allyMonsterCount;
			}
			this.nAllyCurrentArmy = allyMonsterCount;
			if (this.nEnemyTotalArmy == 0)
			{
				this.nEnemyTotalArmy = enemyMonsterCount;
			}
			this.nEnemyCurrentArmy = enemyMonsterCount;
		}
		this.UpdateStatusGage();
	}

	public void SetKilledChar(GAME.eBattleCharType allytype, bool revival, int exp)
	{
		// A revival is worth half, and the opposing side then receives half of that: exp 100 adds
		// 50 points for a kill and 25 for a revival.
		if (revival)
		{
			exp /= 2;
		}
		// A match with MyCharType means the player's side lost the unit; a revival adds to the
		// revive count instead of reducing the army.
		if (allytype == GkBattleManager.MyCharType)
		{
			if (!revival)
			{
				this.nAllyCurrentArmy--;
			}
			else
			{
				this.nAllyRevive++;
			}
			this.nEnemyPoint += exp / 2;
		}
		else
		{
			if (!revival)
			{
				this.nEnemyCurrentArmy--;
			}
			else
			{
				this.nEnemyRevive++;
			}
			this.nAllyPoint += exp / 2;
		}
		// Either army reaching zero ends the battle instead of redrawing the gauges.
		if (this.nAllyCurrentArmy <= 0 || this.nEnemyCurrentArmy <= 0)
		{
			this.CloseBattle();
		}
		else
		{
			this.UpdateStatusGage();
		}
	}

	public void SetArmyCount(GAME.eBattleCharType allytype, int curarmy, bool bSub)
	{
		// Unlike SetKilledChar, this compares against ALLY directly; with bSub false the count is
		// replaced, with bSub true curarmy is subtracted from it.
		if (allytype == GAME.eBattleCharType.ALLY)
		{
			if (!bSub)
			{
				this.nAllyCurrentArmy = curarmy;
			}
			else
			{
				this.nAllyCurrentArmy -= curarmy;
			}
		}
		else if (!bSub)
		{
			this.nEnemyCurrentArmy = curarmy;
		}
		else
		{
			this.nEnemyCurrentArmy -= curarmy;
		}
		// Stage mode reports every count change with the new counts.
		if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_STAGE)
		{
			SOCKET_STAGERANK_FIGHT_REQ socket_STAGERANK_FIGHT_REQ = new SOCKET_STAGERANK_FIGHT_REQ();
			socket_STAGERANK_FIGHT_REQ.ft = 1002;
			socket_STAGERANK_FIGHT_REQ.pm1 = (long)this.nAllyCurrentArmy;
			socket_STAGERANK_FIGHT_REQ.pm2 = (long)this.nEnemyCurrentArmy;
			socket_STAGERANK_FIGHT_REQ.pm3 = (long)SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_FIGHT_REQ, socket_STAGERANK_FIGHT_REQ);
		}
		if (this.nAllyCurrentArmy <= 0 || this.nEnemyCurrentArmy <= 0)
		{
			this.CloseBattle();
		}
		else
		{
			this.UpdateStatusGage();
		}
	}

	public void AdjustArmyCount(int allyarmy, int enemyarmy)
	{
		// Totals and currents are set equal, so both gauges redraw full; no zero check or close
		// happens here.
		this.nAllyTotalArmy = allyarmy;
		this.nAllyCurrentArmy = allyarmy;
		this.nEnemyTotalArmy = enemyarmy;
		this.nEnemyCurrentArmy = enemyarmy;
		this.UpdateStatusGage();
	}

	private void UpdateStatusGage()
	{
		// The width is the current share of the total scaled to nGageWidth: 30 of 40 units gives
		// 0.75 × 320 = 240.
		float fAllyGageWidth = (float)this.nAllyCurrentArmy / (float)this.nAllyTotalArmy * (float)this.nGageWidth;
		float fEnemyGageWidth = (float)this.nEnemyCurrentArmy / (float)this.nEnemyTotalArmy * (float)this.nGageWidth;
		if (this.pkAllyGageBar != null)
		{
			this.pkAllyGageBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fAllyGageWidth);
		}
		if (this.pkEnemyGageBar != null)
		{
			this.pkEnemyGageBar.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fEnemyGageWidth);
		}
		if (this.pkAllyGageCount != null)
		{
			this.pkAllyGageCount.text = string.Format("{0} / {1}", this.nAllyCurrentArmy, this.nAllyTotalArmy);
		}
		if (this.pkEnemyGageCount != null)
		{
			this.pkEnemyGageCount.text = string.Format("{0} / {1}", this.nEnemyCurrentArmy, this.nEnemyTotalArmy);
		}
	}

	private void CloseBattle()
	{
		// A battle closes once, whether its timer ran out or an army reached zero first.
		if (!this.bStartBattle)
		{
			return;
		}
		this.bStartBattle = false;
		// Only the last branch fills the result dialog and hides this bar; PVP and stage mode just
		// send a request.
		if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_PVP)
		{
			SOCKET_PVP_END_REQ socket_PVP_END_REQ = new SOCKET_PVP_END_REQ();
			socket_PVP_END_REQ.roomid = TSingleton<GkBattleManager>.Instance.GetPVPRoomID();
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_PVP_END_REQ, socket_PVP_END_REQ);
			// The room id is reset after it has been copied into the end request.
			TSingleton<GkBattleManager>.Instance.SetPVPRoomID(0);
		}
		else if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_STAGE)
		{
			SOCKET_STAGERANK_FIGHT_REQ socket_STAGERANK_FIGHT_REQ = new SOCKET_STAGERANK_FIGHT_REQ();
			socket_STAGERANK_FIGHT_REQ.ft = 1003;
			socket_STAGERANK_FIGHT_REQ.pm1 = (long)this.nAllyCurrentArmy;
			socket_STAGERANK_FIGHT_REQ.pm2 = (long)this.nEnemyCurrentArmy;
			socket_STAGERANK_FIGHT_REQ.pm3 = (long)SPUtil.DateTimeToUnixTimestamp(DateTime.UtcNow);
			TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_STAGERANK_FIGHT_REQ, socket_STAGERANK_FIGHT_REQ);
		}
		else
		{
			BattleVSResultDlg battleVSResultDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSRESULT_DLG) as BattleVSResultDlg;
			if (battleVSResultDlg != null)
			{
				battleVSResultDlg.SetAllyInfo(this.szAllyRace, this.szAllyNation, this.nAllyPoint, this.nAllyRevive);
				battleVSResultDlg.SetEnemyInfo(this.szEnemyRace, this.szEnemyNation, this.nEnemyPoint, this.nEnemyRevive);
				// The remaining time is negative when the timer ran out, and SetBattleResult
				// clamps it to 0 time points; both sides' info is set first because
				// SetBattleResult uses their points.
				battleVSResultDlg.SetBattleResult(this.fBattleTimer - Time.time);
			}
			base.SetShow(false);
		}
	}

	private void ReportBattleVSStart()
	{
		// The start report is sent only in modes other than PVP and stage.
		if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_PVP || GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_STAGE)
		{
			return;
		}
		SOCKET_BATTLEVS_REPORT socket_BATTLEVS_REPORT = new SOCKET_BATTLEVS_REPORT();
		socket_BATTLEVS_REPORT.mapid = TSingleton<GkMapManager>.Instance.GetCurrentMapIndex();
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_BATTLEVS_REPORT, socket_BATTLEVS_REPORT);
	}

	/// <summary>
	/// Gauge width at a full army; UpdateStatusGage scales it by the current-to-total ratio.
	/// </summary>
	private int nGageWidth = 320;

	public TextMeshProUGUI pkBattleTimer;

	public Image pkAllyRace;

	public Image pkAllyFlag;

	public Image pkAllyGageBar;

	public Text pkAllyGageCount;

	public Image pkEnemyRace;

	public Image pkEnemyFlag;

	public Image pkEnemyGageBar;

	public Text pkEnemyGageCount;

	private Animator pkBattleVSAnimator;

	private bool bStartBattle;

	private string szAllyRace;

	private string szAllyNation;

	/// <summary>
	/// Gauge maximum used as the divisor in UpdateStatusGage.
	/// </summary>
	private int nAllyTotalArmy;

	private int nAllyCurrentArmy;

	private int nAllyPoint;

	private int nAllyRevive;

	private string szEnemyRace;

	private string szEnemyNation;

	private int nEnemyTotalArmy;

	private int nEnemyCurrentArmy;

	private int nEnemyPoint;

	private int nEnemyRevive;

	private float fReservedBattleTime;

	/// <summary>
	/// Absolute deadline in Time.time seconds, set by SetBattleVSStart.
	/// </summary>
	private float fBattleTimer;

	private float fUpdateDeltaTimer;
}
