/*
 * Shows two short-lived battle pop-ups: one introduces a skill with up to three fading hit icons
 * labelled with rising percentages, the other announces a triggered skill with its grade and level
 * and plays an animation. Both register themselves as global UI and start hidden. Each stores an
 * absolute hide time in fPlayTimer when shown, and its Update hides the dialog once Time.time
 * passes it. A value of zero means no hide is pending.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SPUI = PrivaRa;

#region -- Skill Intro Dlg (스킬시작) --
public class MagicIntroDlg : SPUI.UIBaseDialog
{
	public TextMeshProUGUI  pkSkillName;
	public Image[]			pkHitCount;

	//------------------------------------------------------------------------------
	private float fPlayTimer = 0.0f;

	//------------------------------------------------------------------------------
	private void Start()
	{
		SetDialog(SPUI.eUIDialogID.UID_MAGICINTRO_DLG);
		TSingleton<SPUI.GkUIManager>.Instance.RegistGlobalUI(gameObject);

		SetShow(false);
	}

	protected override void Update()
	{
		base.Update();

		// The timer holds an absolute time, so this hides the dialog on the first frame after the
		// deadline and then clears it.
		if (fPlayTimer > 0.0f && (Time.time - fPlayTimer) > 0.0f)
		{
			SetShow(false);
			fPlayTimer = 0.0f;
		}
	}

	//------------------------------------------------------------------------------
	public void SetSkillName(GkBattleCharSkill skillinfo, float waitingtime, int vocgrade)
	{
		if (pkSkillName != null)
        {
			pkSkillName.SetText(skillinfo.SkillData.SKILLNAME);
		}

		int skillrate	= skillinfo.CharSkill.GetStageStartRate() / 1;							// 스킬 시작확률. (at, bt, ct 상관없이 셋팅한 횟수첸이 발동해야될 스킬임)
		// Gives one icon for grade 0 or 1, two for grade 2 or 3, and three from grade 4 up.
		int maxhitcnt	= Math.Min(vocgrade / 2 + 1, 3);

		float fadetime	= 0.0f;
		for (int i = 0; i < pkHitCount.Length; ++i)
		{		
			if (i >= maxhitcnt) break;

			pkHitCount[i].sprite = TSingleton<SPUI.GkUIManager>.Instance.GetSpriteIcon(skillinfo.SkillData.ICONNAME);
			// Alpha starts at zero so the cross-fade below can bring each icon in from invisible.
			pkHitCount[i].canvasRenderer.SetAlpha(0);
			
			Text hitrate = pkHitCount[i].GetComponentInChildren<Text>();
			if (hitrate != null)
			{
				// 스킬 발동 확률(괄호안에 표시) 일단은 강화보정 넣지 말자.
				hitrate.text = string.Format("{0}%", skillrate);

				// 강화에 따른 다음 발동확률 셋팅.
				skillrate += 6 * vocgrade;		// 일단은 발동 타입 확률만 간단하게 표시.
			}

			// Fade lengths are staggered so icons appear one after another. With waitingtime 2 and
			// three icons, they take 0.6, 1.2 and 1.8 seconds, so the last finishes 0.2 seconds
			// before the dialog hides.
			fadetime = (i + 1) * (waitingtime - 0.2f) / maxhitcnt;
			pkHitCount[i].CrossFadeAlpha(1.0f, fadetime, false);
			pkHitCount[i].gameObject.SetActive(true);
		}

		// Icons beyond the grade's count are turned off so none are left over from an earlier,
		// higher-grade call.
		for (int i = maxhitcnt; i < pkHitCount.Length; ++i)
		{
			pkHitCount[i].gameObject.SetActive(false);
		}

		TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_STAGESKILL0");

		fPlayTimer = Time.time + waitingtime;
		SetShow(true);
	}
}
#endregion

#region -- Skill Notice Dlg (스킬발동) --
public class MagicNoticeDlg : SPUI.UIBaseDialog
{
	public Text	pkSkillName;
	public Text pkSkillLevel;

	private Animator pkNoticeAnimator = null;

	//------------------------------------------------------------------------------
	private float fPlayTimer = 0.0f;

	//------------------------------------------------------------------------------
	private void Start()
	{
		SetDialog(SPUI.eUIDialogID.UID_MAGICNOTICE_DLG);
		TSingleton<SPUI.GkUIManager>.Instance.RegistGlobalUI(gameObject);

		pkNoticeAnimator = gameObject.GetComponent<Animator>();

		SetShowAni(false);

		SetShow(false);
	}

	protected override void Update()
	{
		base.Update();

		if ( fPlayTimer > 0.0f && (Time.time - fPlayTimer) > 0.0f )
		{
			SetShow(false);
			fPlayTimer = 0.0f;
		}

	}

	//------------------------------------------------------------------------------
	public void SetSkillName(string skillname, int grade, int level)
	{
		// Calls made while the notice is visible are dropped, so a running notice is not cut short
		// and is only replaced after its 1.6-second hide.
		if ( IsShow() ) return;

		if ( pkSkillName != null )
		{
			pkSkillName.text = skillname;
		}

		if ( pkSkillLevel != null )
		{
			pkSkillLevel.text = string.Format("Grade {0} / Level {1}", grade, level);
		}

		fPlayTimer = Time.time + 1.6f;
		SetShow(true);

		if ( null != pkNoticeAnimator )
		{
			// Layer -1 with normalized time 0 restarts the clip from its beginning on every
			// showing.
			pkNoticeAnimator.Play("MagicNotice", -1, 0);
		}
	}
}
#endregion
