/*
 * Drives one projectile from an attacker to a target and deals its damage on arrival or on a
 * collision hit. CreateEffect resets the state and picks one of two modes. In the default mode,
 * Update moves the effect toward the target and counts a hit within one unit. In self-collision
 * mode, set when the skill has attribute 2048, an EffectCollisionEvent is added and Update polls
 * it for a hit character. An optional delay keeps the effect hidden until it counts down.
 * DamageProcess then applies the critical type, hit effect, damage, split damage and slow motion.
 */
using GAME;
using UnityEngine;

public class GkBattleSkillBullet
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

	private float fDelay;

	private Vector3 kEffectScale;

	private float fMoveTimer;

	private float fBulletSpeed;

	private bool bKeepHeight;

	private bool bSelfCollision;

	private EffectCollisionEvent pkCollisionEvent;

	private float fWaitFinishTime;

	public GkBattleSkillBullet()
	{
		Init();
	}

	public void Init()
	{
		attackChar = null;
		targetChar = null;
		effectObject = null;
		targetPos = Vector3.zero;
		battleCharSkill = null;
		bStart = false;
		bReach = false;
		bFinish = true;
		nDamage = 0;
		bCritical = false;
		fDelay = 0f;
		kEffectScale = Vector3.one;
		fMoveTimer = 0.3f;
		fBulletSpeed = 1f;
		bKeepHeight = false;
		bSelfCollision = false;
		pkCollisionEvent = null;
		fWaitFinishTime = 0f;
	}

	public void CreateEffect(GkBattleChar attack, GkBattleChar target, GameObject effect, int damage, GkBattleCharSkill skillinfo, float movetime, float speed, bool critical, float delay)
	{
		Init();
		// A null target leaves the instance finished, because Init set bFinish.
		if (target == null)
		{
			return;
		}
		attackChar = attack;
		targetChar = target;
		effectObject = effect;
		targetPos = target.GetCenterPosition();
		nDamage = damage;
		bCritical = critical;
		fDelay = delay;
		kEffectScale = effect.transform.localScale;
		bStart = true;
		bFinish = false;
		// Example: at Time.time 5 with movetime 0.2 and delay 0.3, movement starts once Time.time
		// passes 5.5. The delay itself is counted down separately by deltaTime in Update.
		fMoveTimer = Time.time + movetime + fDelay;
		fBulletSpeed = speed;
		battleCharSkill = skillinfo;
		if (battleCharSkill != null)
		{
			bKeepHeight = battleCharSkill.IsATB(64L);
			if (battleCharSkill.IsATB(2048L))
			{
				bSelfCollision = true;
				pkCollisionEvent = effectObject.AddComponent<EffectCollisionEvent>();
				if (pkCollisionEvent != null)
				{
					pkCollisionEvent.SetBattleAlly(attackChar.GetBattleCharType());
				}
			}
			effectObject.transform.LookAt(targetChar.GetCenterPosition());
		}
		else
		{
			bKeepHeight = false;
			// Shots without a skill start at one twentieth of their scale, and Update lerps them
			// back toward the stored scale.
			effectObject.transform.localScale = kEffectScale / 20f;
		}
		if (fDelay > 0f && effectObject != null)
		{
			effectObject.SetActive(value: false);
			if (bSelfCollision)
			{
				ParticleSystem pkParticle = effectObject.GetComponent<ParticleSystem>();
				if (pkParticle != null)
				{
					pkParticle.Stop();
				}
			}
		}
	}

	public bool Update()
	{
		if (bFinish)
		{
			if (fWaitFinishTime > 0f)
			{
				fWaitFinishTime -= Time.deltaTime;
			}
			return false;
		}
		if (effectObject == null)
		{
			if (targetChar != null)
			{
				DamageProcess();
			}
			return false;
		}
		// After a hit sets bReach, the next call falls to the final else and marks the bullet
		// finished.
		if (bStart && !bReach)
		{
			if (targetChar != null && targetChar.GetHP() > 0)
			{
				targetPos = targetChar.GetCenterPosition();
				// During the delay, the target position is still refreshed but the effect stays
				// hidden. When the delay runs out, the effect is shown, the sound plays and the
				// particles restart.
				if (fDelay > 0f)
				{
					fDelay -= Time.deltaTime;
					if (fDelay > 0f)
					{
						return true;
					}
					effectObject.SetActive(value: true);
					if (battleCharSkill != null)
					{
						battleCharSkill.PlaySkillSound();
					}
					if (bSelfCollision)
					{
						ParticleSystem pkParticle = effectObject.GetComponent<ParticleSystem>();
						if (pkParticle != null)
						{
							pkParticle.Play();
						}
					}
				}
			}
			else
			{
				if (effectObject != null)
				{
					effectObject.SetActive(value: false);
				}
				bFinish = true;
				return false;
			}
			if (!bSelfCollision && effectObject != null)
			{
				Vector3 position = effectObject.transform.position;
				if (bKeepHeight)
				{
					// Flattening the target to the bullet's current height keeps flight and the
					// one-unit hit test level.
					targetPos.y = position.y;
				}
				if (Vector3.Distance(targetPos, position) <= 1f)
				{
					bReach = true;
					effectObject.SetActive(value: false);
					DamageProcess();
				}
				else
				{
					if (Time.time - fMoveTimer > 0f)
					{
						// MoveTowards steps at most speed times deltaTime and never overshoots the
						// target.
						effectObject.transform.position = Vector3.MoveTowards(position, targetPos, Time.deltaTime * fBulletSpeed);
						effectObject.transform.LookAt(targetPos);
					}
					if (battleCharSkill == null)
					{
						effectObject.transform.localScale = Vector3.Lerp(effectObject.transform.localScale, kEffectScale, Time.deltaTime * 6f);
					}
				}
			}
			else
			{
				effectObject.transform.LookAt(targetPos);
				// If adding the collision component failed, damage goes straight to the original
				// target and the bullet finishes.
				if (pkCollisionEvent == null)
				{
					if (targetChar != null)
					{
						bFinish = true;
						DamageProcess();
					}
					return false;
				}
				GkBattleChar hitChar = pkCollisionEvent.GetHitChar();
				if (hitChar != null)
				{
					bReach = true;
					// Setting bReach ensures only the first reported hit deals damage.
					DamageProcess(hitChar);
					// The 0.3-second wait keeps IsFinished false while Update counts it down after
					// finishing.
					fWaitFinishTime = 0.3f;
				}
			}
		}
		else
		{
			bFinish = true;
		}
		return true;
	}

	public bool IsFinished()
	{
		if (fWaitFinishTime > 0f)
		{
			return false;
		}
		return bFinish;
	}

	/// <summary>
	/// A hit character passed in replaces the stored target, so collision hits damage whoever was
	/// struck.
	/// </summary>
	private void DamageProcess(GkBattleChar hitchar = null)
	{
		if (hitchar != null)
		{
			targetChar = hitchar;
		}
		if (targetChar == null)
		{
			return;
		}
		if (bCritical)
		{
			int nCriticalDamage = 180;
			if (battleCharSkill == null)
			{
				nCriticalDamage = attackChar.GetWeaponCriticalDamage();
				if (attackChar.IsCrazyMode())
				{
					// Crazy mode scales weapon critical damage with integer math, for example 150
					// * 8 / 10 = 120.
					nCriticalDamage = nCriticalDamage * 8 / 10;
				}
			}
			targetChar.SetDamageType(eBattleDamageKind.CRITICAL, eBattleDamageType.DMGTYPE_NONE, 0f, nCriticalDamage);
			targetChar.PlayBattleFX("SFX_SKILLCRITICAL");
		}
		else
		{
			targetChar.PlayBattleFX("SFX_SKILLHIT");
		}
		eEffectType kEffectType = eEffectType.EFFECT_NONE;
		bool isSkill = false;
		bool bSplitDamage = false;
		if (battleCharSkill != null)
		{
			battleCharSkill.SetSkillDamageType(attackChar, targetChar);
			kEffectType = CharDefine.ConvertHitEffectType(battleCharSkill.SkillData.STRPARAM);
			isSkill = true;
			// Split damage is only spread when the skill has attribute 1024. It goes through the
			// attacker's battle room with the value 8.
			bSplitDamage = battleCharSkill.IsATB(1024L);
		}
		else
		{
			kEffectType = attackChar.GetWeaponHitEffect();
		}
		targetChar.SetHitEffect(kEffectType);
		targetChar.SetDamage(attackChar, nDamage, isSkill, false, battleCharSkill);
		if (bSplitDamage)
		{
			GkBattleRoom battleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(attackChar.GetAreaNum());
			if (battleRoom != null)
			{
				battleRoom.SetSplitDamage(attackChar, battleCharSkill, targetChar, nDamage, 8f);
			}
		}
		// Slow motion only triggers for a weapon (non-skill) critical by an attacker whose BID is
		// 1.
		if (attackChar != null && attackChar.GetBID() == 1 && battleCharSkill == null && bCritical)
		{
			TSingleton<GkBattleManager>.Instance.SetImpactSlowMotion(0f);
		}
	}
}
