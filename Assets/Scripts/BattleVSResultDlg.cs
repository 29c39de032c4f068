/*
 * Shows the end-of-battle versus result. It displays a win or defeat title, a battle-point and
 * time-point tally that counts up on screen, a bonus experience figure, up to three reward icons,
 * and a button back to the village. SetAllyInfo and SetEnemyInfo store both sides' points, and
 * SetBattleResult turns their difference into the battle score, fills the rewards, shows the
 * dialog and sends the result request. Update then calls UpdateBattlePoint every 0.05 seconds,
 * stepping the displayed numbers toward their targets until bFinishUpdatePoint stops it.
 */
using SPPacket;
using SPSound;
using PrivaRa;
using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BattleVSResultDlg : UIBaseDialog
{
	private void Start()
	{
		base.SetDialog(eUIDialogID.UID_BATTLEVSRESULT_DLG);
		base.SetChangeOrder(false);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(base.gameObject);
		base.SetZeroDepth();
		if (this.pkWinTitle != null)
		{
			this.pkWinTitle.gameObject.SetActive(false);
		}
		if (this.pkDefeatTitle != null)
		{
			this.pkDefeatTitle.gameObject.SetActive(false);
		}
		if (this.pkBattleResult != null)
		{
			this.pkBattleResult.gameObject.SetActive(false);
		}
		if (this.pkBonusArea != null)
		{
			this.pkBonusArea.SetActive(false);
		}
		// The loop indexes slots 0 to 2 directly, so pkBonusIcon and pkBonusNum must each hold at
		// least three entries; slots hidden here stay hidden unless SetRewardInfo fills them.
		for (int i = 0; i < 3; i++)
		{
			if (this.pkBonusIcon[i] != null)
			{
				this.pkBonusIcon[i].gameObject.SetActive(false);
			}
			if (this.pkBonusNum[i] != null)
			{
				this.pkBonusNum[i].gameObject.SetActive(false);
			}
		}
		if (this.pkReturnVillage != null)
		{
			this.pkReturnVillage.onClick.AddListener(new UnityAction(this.GotoVillage));
		}
		// The animator is optional; PlayAnimation skips playback when none is attached.
		this.pkBattleVSAnimator = base.gameObject.GetComponent<Animator>();
		this.nAllyPoint = 0;
		this.nAllyRevive = 0;
		this.nEnemyPoint = 0;
		this.nEnemyRevive = 0;
		this.bFinishUpdatePoint = false;
		this.nCurBattlePoint = 0;
		this.nDestBattlePoint = 0;
		this.nCurTimePoint = 0;
		this.nDestTimePoint = 0;
		// Three-element buffers passed by ref to GetVSRewardInfo, which may fill or replace them.
		this.nBonusItemUnique = new int[3];
		this.nBonusItemNum = new int[3];
		base.SetShow(false);
	}

	protected override void Update()
	{
		base.Update();
		// fUpdateDeltaTimer starts at 0, so the first frame ticks at once; after that the tally
		// advances once per 0.05 seconds, whatever the frame rate.
		this.fUpdateDeltaTimer -= Time.deltaTime;
		if (this.fUpdateDeltaTimer > 0f)
		{
			return;
		}
		this.UpdateBattlePoint();
		this.fUpdateDeltaTimer = 0.05f;
	}

	private void PlayAnimation(string aniname)
	{
		if (this.pkBattleVSAnimator != null)
		{
			this.pkBattleVSAnimator.Play(aniname);
		}
	}

	private void UpdateBattlePoint()
	{
		if (this.bFinishUpdatePoint)
		{
			return;
		}
		// A non-positive target means a draw or loss: nothing counts up, and zeros are shown
		// straight away.
		if (this.nDestBattlePoint > 0)
		{
			if (this.nCurBattlePoint < this.nDestBattlePoint || this.nCurTimePoint < this.nDestTimePoint)
			{
				// Both counters advance in the same tick, and each stops on its own once it
				// reaches its target.
				if (this.nDestBattlePoint > 0 && this.nCurBattlePoint < this.nDestBattlePoint)
				{
					this.tempdiff = this.nDestBattlePoint - this.nCurBattlePoint;
					// The step shrinks as the gap closes and never exceeds the gap, so the count
					// lands exactly on the target: from 0 to 1234 it goes 1000, 1100, 1200, then
					// by fives to 1225, then by ones to 1234.
					if (this.tempdiff > 1000)
					{
						this.nCurBattlePoint += 1000;
					}
					else if (this.tempdiff > 100)
					{
						this.nCurBattlePoint += 100;
					}
					else if (this.tempdiff > 10)
					{
						this.nCurBattlePoint += 5;
					}
					else
					{
						this.nCurBattlePoint++;
					}
				}
				if (this.nDestTimePoint > 0 && this.nCurTimePoint < this.nDestTimePoint)
				{
					this.tempdiff = this.nDestTimePoint - this.nCurTimePoint;
					if (this.tempdiff > 1000)
					{
						this.nCurTimePoint += 1000;
					}
					else if (this.tempdiff > 100)
					{
						this.nCurTimePoint += 100;
					}
					else if (this.tempdiff > 10)
					{
						this.nCurTimePoint += 5;
					}
					else
					{
						this.nCurTimePoint++;
					}
				}
				if (this.pkBattleStatus != null)
				{
					this.pkBattleStatus.text = string.Format("{0:n0}\r\n{1:n0}", this.nCurBattlePoint, this.nCurTimePoint);
				}
			}
			else
			{
				// Reached once both counters hit their targets; the total is computed from the
				// targets, not from the displayed values.
				if (this.pkBattleResult != null)
				{
					this.pkBattleResult.text = string.Format("Total Point  {0:n0}", this.nDestBattlePoint + this.nDestTimePoint);
					this.pkBattleResult.gameObject.SetActive(true);
				}
				// Once set, every later tick returns at once; only Start clears this flag.
				this.bFinishUpdatePoint = true;
			}
		}
		else
		{
			if (this.pkBattleStatus != null)
			{
				this.pkBattleStatus.text = string.Format("0\r\n0", new object[0]);
			}
			if (this.pkBattleResult != null)
			{
				this.pkBattleResult.text = string.Format("Total Point  0", new object[0]);
				this.pkBattleResult.gameObject.SetActive(true);
			}
			this.bFinishUpdatePoint = true;
		}
	}

	public void SetBattleResult(float remaintime)
	{
		this.nCurBattlePoint = 0;
		// A positive difference is a win, and equal points count as a defeat; for example, ally
		// 900 and enemy 400 give 500 battle points.
		this.nDestBattlePoint = this.nAllyPoint - this.nEnemyPoint;
		this.nCurTimePoint = 0;
		// The cast drops the fraction, and a timer that already ran out passes a negative value
		// that clamps to 0.
		this.nDestTimePoint = Math.Max(0, (int)remaintime);
		if (this.nDestBattlePoint > 0)
		{
			if (this.pkWinTitle != null)
			{
				this.pkWinTitle.gameObject.SetActive(true);
			}
			TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.UI, "UI_WINNER");
			TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.UI, "UI_BOSSCLEAR");
		}
		else
		{
			if (this.pkDefeatTitle != null)
			{
				this.pkDefeatTitle.gameObject.SetActive(true);
			}
			TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.UI, "UI_LOSER");
		}
		// SetRewardInfo reads nDestBattlePoint and nDestTimePoint, so the targets above must be
		// set first.
		this.SetRewardInfo();
		TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);
		TSingleton<GkUIManager>.Instance.CloseBattleBaseDlg();
		base.SetShow(true);
		this.PlayAnimation("BattleVSResult");
		// Sent after the targets are set, because the request carries them.
		this.SendPacketBattleVSReward();
	}

	private void SetRewardInfo()
	{
		// The ref arguments let the battle manager supply the rate and the three reward ids and
		// counts.
		TSingleton<GkBattleManager>.Instance.GetVSRewardInfo(ref this.nBonusRate, ref this.nBonusItemUnique, ref this.nBonusItemNum);
		// On a defeat the fetched counts are overridden, so at most the first reward can appear,
		// with a count of 1, and bonus experience shows 0.
		if (this.nDestBattlePoint <= 0)
		{
			this.nBonusRate = 1;
			this.nBonusItemNum[0] = 1;
			this.nBonusItemNum[1] = 0;
			this.nBonusItemNum[2] = 0;
			if (this.pkBonusExp != null)
			{
				this.pkBonusExp.text = "0";
			}
		}
		else if (this.pkBonusExp != null)
		{
			// Bonus experience is the total score plus rate/20 of it in integer math: 1000 battle
			// and 50 time points at rate 4 give 1050 + 4200/20 = 1260.
			int nBonusExp = this.nDestBattlePoint + this.nDestTimePoint;
			nBonusExp += nBonusExp * this.nBonusRate / 20;
			this.pkBonusExp.text = string.Format("{0:n0}", nBonusExp);
		}
		// nSlot packs shown slots to the front, so skipped rewards leave no gaps in the row.
		int nSlot = 0;
		for (int i = 0; i < 3; i++)
		{
			// A reward shows only when both its id and its count are positive.
			if (this.nBonusItemUnique[i] > 0 && this.nBonusItemNum[i] > 0)
			{
				if (this.pkBonusIcon[nSlot] != null)
				{
					// The first two rewards use item icons; the third looks up a sprite named Key
					// followed by its id.
					if (i < 2)
					{
						this.pkBonusIcon[nSlot].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(this.nBonusItemUnique[i]);
					}
					else
					{
						this.pkBonusIcon[nSlot].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Key" + this.nBonusItemUnique[i].ToString());
					}
					this.pkBonusIcon[nSlot].gameObject.SetActive(true);
				}
				if (this.pkBonusNum[nSlot] != null)
				{
					this.pkBonusNum[nSlot].text = string.Format("+{0}", this.nBonusItemNum[i]);
					this.pkBonusNum[nSlot].gameObject.SetActive(true);
				}
				nSlot++;
			}
		}
		if (this.pkBonusArea != null)
		{
			this.pkBonusArea.SetActive(true);
		}
	}

	/// <summary>
	/// Stores the points that SetBattleResult subtracts, so it must run before that call, as
	/// CloseBattle in BattleVSStatusDlg does.
	/// </summary>
	public void SetAllyInfo(string race, string nation, int point, int revive)
	{
		this.nAllyPoint = point;
		this.nAllyRevive = revive;
		if (this.pkAllyRace != null)
		{
			this.pkAllyRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(race);
		}
		if (this.pkAllyFlag != null)
		{
			this.pkAllyFlag.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(nation);
		}
		if (this.pkAllyStatus != null)
		{
			this.pkAllyStatus.text = string.Format("Point : {0:n0}, Revive : {1}", this.nAllyPoint, this.nAllyRevive);
		}
	}

	public void SetEnemyInfo(string race, string nation, int point, int revive)
	{
		this.nEnemyPoint = point;
		this.nEnemyRevive = revive;
		if (this.pkEnemyRace != null)
		{
			this.pkEnemyRace.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(race);
		}
		if (this.pkEnemyFlag != null)
		{
			this.pkEnemyFlag.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon(nation);
		}
		if (this.pkEnemyStatus != null)
		{
			this.pkEnemyStatus.text = string.Format("Point : {0:n0}, Revive : {1}", this.nEnemyPoint, this.nEnemyRevive);
		}
	}

	/// <summary>
	/// Bound to the return button in Start; the stage change is requested before the dialog hides.
	/// </summary>
	private void GotoVillage()
	{
		TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
		base.SetShow(false);
	}

	private void SendPacketBattleVSReward()
	{
		SOCKET_BATTLEVS_RESULT_REQ socket_BATTLEVS_RESULT_REQ = new SOCKET_BATTLEVS_RESULT_REQ();
		socket_BATTLEVS_RESULT_REQ.mapid = TSingleton<GkMapManager>.Instance.GetCurrentMapIndex();
		// A defeat reports zero time and zero points instead of the negative difference.
		if (this.nDestBattlePoint > 0)
		{
			socket_BATTLEVS_RESULT_REQ.battletime = this.nDestTimePoint;
			socket_BATTLEVS_RESULT_REQ.battlepoint = this.nDestBattlePoint;
		}
		else
		{
			socket_BATTLEVS_RESULT_REQ.battletime = 0;
			socket_BATTLEVS_RESULT_REQ.battlepoint = 0;
		}
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_BATTLEVS_RESULT_REQ, socket_BATTLEVS_RESULT_REQ);
	}

	public TextMeshProUGUI pkWinTitle;

	public TextMeshProUGUI pkDefeatTitle;

	public Image pkAllyRace;

	public Image pkAllyFlag;

	public Text pkAllyStatus;

	public Image pkEnemyRace;

	public Image pkEnemyFlag;

	public Text pkEnemyStatus;

	public Text pkBattleStatus;

	public Text pkBattleResult;

	public GameObject pkBonusArea;

	public Text pkBonusExp;

	public Image[] pkBonusIcon;

	public Text[] pkBonusNum;

	public Button pkReturnVillage;

	private Animator pkBattleVSAnimator;

	private int nAllyPoint;

	private int nAllyRevive;

	private int nEnemyPoint;

	private int nEnemyRevive;

	private bool bFinishUpdatePoint;

	/// <summary>
	/// The Cur fields hold what is currently displayed; the Dest fields hold the values they count
	/// toward.
	/// </summary>
	private int nCurBattlePoint;

	private int nDestBattlePoint;

	private int nCurTimePoint;

	private int nDestTimePoint;

	private int nBonusRate;

	private int[] nBonusItemUnique;

	private int[] nBonusItemNum;

	private float fUpdateDeltaTimer;

	/// <summary>
	/// Scratch gap shared by both counters within one UpdateBattlePoint call.
	/// </summary>
	private int tempdiff;
}
