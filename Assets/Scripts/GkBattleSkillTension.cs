/*
 * CreateEffect resets the instance and records the attacker, target room, effect object and
 * damage. Each Update call then keeps the effect on the attacker's centre, deals the room damage
 * once the delay passes, and hides the effect once its lifetime ends. The caller keeps calling
 * Update until it returns false.
 */
using UnityEngine;

/// <summary>
/// Area hit centred on the attacker, dealt once to the target room after 0.6 s.
/// </summary>
public class GkBattleSkillTension
{
	public GkBattleSkillTension()
	{
		this.Init();
	}

	public void Init()
	{
		this.attackChar = null;
		this.targetRoom = null;
		this.effectObject = null;
		this.targetPos = Vector3.zero;
		this.battleCharSkill = null;
		this.bStart = false;
		// A new or reset instance counts as finished, so Update returns false until CreateEffect
		// starts it.
		this.bFinish = true;
		this.nDamage = 0;
		this.bCritical = false;
		this.fDamageTimer = 0.6f;
		this.fLifeTimer = 1f;
	}

	public void CreateEffect(GkBattleChar attack, GkBattleRoom target, GameObject effect, int damage, GkBattleCharSkill skillinfo, bool critical)
	{
		this.Init();
		this.attackChar = attack;
		this.targetRoom = target;
		this.effectObject = effect;
		this.targetPos = attack.GetCenterPosition();
		this.nDamage = damage;
		this.bCritical = critical;
		this.bStart = true;
		this.bFinish = false;
		// The hit lands on the first frame after a 0.6 s delay; an effect created at time 5.0 hits
		// after 5.6.
		this.fDamageTimer = Time.time + 0.6f;
		this.battleCharSkill = skillinfo;
		if (this.battleCharSkill != null)
		{
			// Lifetime counts from creation but is only checked after the hit, so a LIFETIME under
			// 0.6 still keeps the effect visible until the hit.
			this.fLifeTimer = Time.time + this.battleCharSkill.SkillData.LIFETIME;
		}
		else
		{
			this.fLifeTimer = Time.time + 1f;
		}
	}

	public bool Update()
	{
		if (this.bFinish)
		{
			return false;
		}
		if (this.bStart)
		{
			if (null != this.attackChar && this.attackChar.GetHP() > 0)
			{
				this.targetPos = this.attackChar.GetCenterPosition();
			}
			else
			{
				// If the attacker dies before the hit, the room takes no damage. This call still
				// returns true and the next returns false.
				if (this.effectObject != null)
				{
					this.effectObject.SetActive(false);
				}
				this.bFinish = true;
				return true;
			}
			if (this.effectObject != null)
			{
				this.effectObject.transform.position = this.targetPos;
				this.effectObject.transform.LookAt(this.targetPos);
			}
			// With no room, bStart never clears, so the lifetime never ends the effect; only the
			// attacker's death does.
			if (Time.time - this.fDamageTimer > 0f && this.targetRoom != null)
			{
				int nHitCount = this.targetRoom.SetRangeDamage(this.attackChar, this.nDamage, this.battleCharSkill, this.bCritical);
				// Clearing bStart makes the room damage happen only once; after it, only the
				// lifetime check runs.
				this.bStart = false;
				// Slow motion needs at least one hit counted by SetRangeDamage and a GetBID of 1.
				if (this.attackChar != null && this.attackChar.GetBID() == 1 && nHitCount > 0)
				{
					TSingleton<GkBattleManager>.Instance.SetImpactSlowMotion(0.1f);
				}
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

	private GkBattleRoom targetRoom;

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
}
