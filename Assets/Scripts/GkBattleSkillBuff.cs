/*
 * Tracks one skill effect attached to a target character, applying its damage once after a fixed
 * wait and hiding the effect when its lifetime ends. CreateEffect resets the state and sets two
 * deadlines from Time.time: damage half a second later, and the end of life after the skill's
 * LIFETIME, or one second without a skill. Update is meant to be polled each frame. It keeps the
 * effect on the target, deals damage once the first deadline passes, then waits for the second. It
 * returns false only after the effect has finished.
 */
using GAME;
using UnityEngine;

public class GkBattleSkillBuff
{
	private GkBattleChar attackChar;

	private GkBattleChar targetChar;

	private GameObject effectObject;

	private Vector3 targetPos;

	private GkBattleCharSkill battleCharSkill;

	private bool bStart;

	private bool bReach;

	private bool bFinish;

	private int nDamage;

	private bool bCritical;

	private float fDamageTimer;

	private float fLifeTimer;

	public GkBattleSkillBuff()
	{
		Init();
	}

	/// <summary>
	/// Ends with bFinish true, so a new instance reports finished until CreateEffect starts it.
	/// </summary>
	public void Init()
	{
		attackChar = null;
		targetChar = null;
		effectObject = null;
		targetPos = Vector3.zero;
		battleCharSkill = null;
		bStart = false;
		bFinish = true;
		nDamage = 0;
		bCritical = false;
		fDamageTimer = 0.3f;
		fLifeTimer = 1f;
	}

	public void CreateEffect(GkBattleChar attack, GkBattleChar target, GameObject effect, int damage, GkBattleCharSkill skillinfo, bool critical)
	{
		Init();
		attackChar = attack;
		targetChar = target;
		effectObject = effect;
		targetPos = target.GetCharPos();
		nDamage = damage;
		bCritical = critical;
		bStart = true;
		bFinish = false;
		fDamageTimer = Time.time + 0.5f;
		battleCharSkill = skillinfo;
		// Both deadlines count from creation, so a LIFETIME under 0.5 hides the effect on the
		// first frame after the damage frame.
		fLifeTimer = ((battleCharSkill != null) ? (Time.time + battleCharSkill.SkillData.LIFETIME) : (Time.time + 1f));
	}

	public bool Update()
	{
		if (bFinish)
		{
			return false;
		}
		if (bStart)
		{
			// If the target is gone or has no HP left, the effect is hidden and finishes without
			// dealing damage.
			if (targetChar != null && targetChar.GetHP() > 0)
			{
				targetPos = targetChar.GetCharPos();
			}
			else
			{
				if (effectObject != null)
				{
					effectObject.SetActive(false);
				}
				bFinish = true;
				return true;
			}
			if (effectObject != null)
			{
				effectObject.transform.position = targetPos;
			}
			if (Time.time - fDamageTimer > 0f && targetChar != null)
			{
				if (bCritical)
				{
					targetChar.SetDamageType(eBattleDamageKind.CRITICAL, eBattleDamageType.DMGTYPE_NONE, 0f, 180);
				}
				if (battleCharSkill != null)
				{
					battleCharSkill.SetSkillDamageType(attackChar, targetChar);
				}
				// The critical and skill damage types are set on the target even when attacker and
				// target share a type, but damage is only dealt across types.
				if (attackChar.GetBattleCharType() != targetChar.GetBattleCharType())
				{
					targetChar.SetDamage(attackChar, nDamage, true, false, battleCharSkill);
				}
				bStart = false;
			}
		}
		else if (Time.time > fLifeTimer)
		{
			if (effectObject != null)
			{
				effectObject.SetActive(false);
			}
			bFinish = true;
		}
		return true;
	}

	public bool IsFinished()
	{
		return bFinish;
	}
}
