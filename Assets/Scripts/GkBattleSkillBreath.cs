/*
 * Plays one breath skill hit from an attacker to a target. CreateEffect resets the state and sets
 * two absolute deadlines from Time.time. The caller then polls Update each frame until it returns
 * false. While started, the effect sits at the attacker and faces the target, and damage is
 * applied once when the damage deadline passes. The effect then lingers until the life deadline,
 * when it is hidden; a dead target ends it at once.
 */
using UnityEngine;

public class GkBattleSkillBreath
{
	public GkBattleSkillBreath()
	{
		this.Init();
	}

	public void Init()
	{
		this.attackChar = null;
		this.targetChar = null;
		this.effectObject = null;
		this.attackPos = Vector3.zero;
		this.targetPos = Vector3.zero;
		this.battleCharSkill = null;
		this.bStart = false;
		this.bFinish = true;
		this.nDamage = 0;
		this.bCritical = false;
		this.fDamageTimer = 0.3f;
		this.fLifeTimer = 1f;
	}

	public void CreateEffect(GkBattleChar attack, GkBattleChar target, GameObject effect, int damage, GkBattleCharSkill skillinfo, bool critical)
	{
		// Init leaves bFinish true, so with a null target Update returns false straight away.
		this.Init();
		if (target == null)
		{
			return;
		}
		this.attackChar = attack;
		this.targetChar = target;
		this.effectObject = effect;
		this.attackPos = attack.GetCharPos();
		this.targetPos = target.GetCharPos();
		this.nDamage = damage;
		this.bCritical = critical;
		this.bStart = true;
		this.bFinish = false;
		// Created at Time.time 10.0, the hit lands on the first Update after 10.3.
		this.fDamageTimer = Time.time + 0.3f;
		this.battleCharSkill = skillinfo;
		if (this.battleCharSkill != null)
		{
			// With LIFETIME 2 set at time 10, the effect is hidden after 12.
			this.fLifeTimer = Time.time + this.battleCharSkill.SkillData.LIFETIME;
		}
		else
		{
			this.fLifeTimer = Time.time + 1f;
		}
	}

	/// <summary>
	/// Only an already finished instance returns false; the frame that finishes still returns true.
	/// </summary>
	public bool Update()
	{
		if (this.bFinish)
		{
			return false;
		}
		if (this.bStart)
		{
			// A dead attacker keeps its last position, so the effect stays where it was.
			if (null != this.attackChar && this.attackChar.GetHP() > 0)
			{
				this.attackPos = this.attackChar.GetCharPos();
			}
			if (null != this.targetChar && this.targetChar.GetHP() > 0)
			{
				this.targetPos = this.targetChar.GetCharPos();
			}
			else
			{
				if (this.effectObject != null)
				{
					this.effectObject.SetActive(false);
				}
				this.bFinish = true;
				return true;
			}
			if (this.effectObject != null)
			{
				this.effectObject.transform.position = this.attackPos;
				this.effectObject.transform.LookAt(this.targetPos);
			}
			if (Time.time - this.fDamageTimer > 0f && null != this.targetChar)
			{
				if (this.bCritical)
				{
					this.targetChar.SetDamageType(GAME.eBattleDamageKind.CRITICAL, GAME.eBattleDamageType.HP, 0f, 180);
				}
				GAME.eEffectType effectType = GAME.eEffectType.EFFECT_NONE;
				if (null != this.battleCharSkill)
				{
					this.battleCharSkill.SetSkillDamageType(this.attackChar, this.targetChar);
					effectType = GAME.CharDefine.ConvertHitEffectType(this.battleCharSkill.SkillData.STRPARAM);
				}
				this.targetChar.SetHitEffect(effectType);
				this.targetChar.SetDamage(this.attackChar, this.nDamage, true, false, this.battleCharSkill);
				// Clearing bStart makes the hit apply once and starts the wait for fLifeTimer.
				this.bStart = false;
			}
		}
		else if (Time.time > this.fLifeTimer)
		{
			if (this.effectObject != null)
			{
				this.effectObject.SetActive(false);
			}
			this.bFinish = true;
		}
		return true;
	}

	public bool IsFinished()
	{
		return this.bFinish;
	}

	private GkBattleChar attackChar;

	private GkBattleChar targetChar;

	private GameObject effectObject;

	private Vector3 attackPos;

	private Vector3 targetPos;

	private GkBattleCharSkill battleCharSkill;

	private bool bStart;

	private bool bReach;

	private bool bFinish;

	private int nDamage;

	private bool bCritical;

	private float fDamageTimer;

	private float fLifeTimer;
}
