/*
 * Drives the damage of a room-wide skill over time. CreateEffect resets the tracker, splits the
 * damage into up to three timed hits or one hit at the skill's damage time, and sets when the
 * visual ends. Update deals each hit to the target room once its time passes. It then waits for
 * the life timer, hides the effect and marks the tracker finished, and from then on returns false.
 * Init returns everything to the idle, finished state and destroys any effect object still held.
 */
using System;
using GAME;
using UnityEngine;

public class GkBattleSkillStage 
{
  /// <summary>
  /// Up to three timed hits can be scheduled; bReach and fDamageTimer hold one slot per hit.
  /// </summary>
  const int MOBDAMAGESPLIT_COUNT = 3;
  const long ATB_UP = 512L;

  GkBattleChar        attackChar;
  GkBattleRoom        targetRoom;
  GameObject          effectObject = null;
  GkBattleCharSkill   SkillInfo;
  bool                bStart;
  bool[]              bReach;
  bool                bFinish;
  bool                bMultiDamage;
  int                 nDamage;
  int                 nAddDamage;
  int                 nVocGrade;
  bool                bCritical;
  GAME.eEffectType    eStageHit;
  float[]             fDamageTimer;
  float               fLifeTimer;
  int                 nStartRate;
  
  public GkBattleSkillStage() 
  {
    bReach = new bool[MOBDAMAGESPLIT_COUNT];
    fDamageTimer = new float[MOBDAMAGESPLIT_COUNT];

    Init();
  }
  public void Init()
  {
    attackChar = null;
    targetRoom = null;
    
    if (effectObject != null) 
    {
      GameObject.DestroyImmediate(effectObject);
      effectObject = null;
    }

    SkillInfo = null;

    bStart = false;
    for (int i=0; i< MOBDAMAGESPLIT_COUNT; ++i) 
    {
      bReach[i] = false;
      fDamageTimer[i] = 0.0f;
    }

    // An idle tracker counts as finished, so Update returns false until CreateEffect starts it.
    bFinish = true;
    bMultiDamage = false;

    nDamage = 0;
    nAddDamage = 0;
    nVocGrade = 0;
    bCritical = false;
    
    // 최적화 모드인경우 연출 효과를 보여주지 않는다
    if (TSingleton<GameClient>.Instance.IsOptimize())
      eStageHit = (GAME.eEffectType)(-1);
    else
      eStageHit = GAME.eEffectType.EFFECT_STAGEHIT;
    
    fLifeTimer = 1.0f;
    nStartRate = 0;
  }

  public void CreateEffect(GkBattleChar attack, GkBattleRoom target, GameObject effect, int damage, GkBattleCharSkill skillInfo, bool critical)
  {
    Init();

    attackChar = attack;
    targetRoom = target;

    effectObject = effect;

    // Skill power is split out so that multi-hit damage scales only the remainder by nStartRate
    // and adds the power part whole.
    nDamage = damage - attack.GetSkillPower();
    nAddDamage = attack.GetSkillPower();
    
    nVocGrade =  attack.GetCharBase().GetVocGrade();

    bCritical = critical;

    bStart = true;
    bFinish = false;

    SkillInfo = skillInfo;
    
    // 스킬의 Damage 연출
    float lifeTime = 1.0f;
    if (SkillInfo != null)
      lifeTime = SkillInfo.SkillData.LIFETIME;
    
    if (SkillInfo == null || SkillInfo.IsATB(ATB_UP) == false)
    {
      // The hit count is vocGrade/2+1, capped at 3, and hits are spaced by 60% of lifeTime divided
      // by the count. For lifeTime 2 and vocGrade 4, hits fall at 0.4, 0.8 and 1.2 seconds; a
      // single hit falls at lifeTime/2.
      int nCount = Math.Min(MOBDAMAGESPLIT_COUNT, nVocGrade/2+1);
      float time = (lifeTime/nCount)*0.6f;
      if(nCount == 1)
        time = lifeTime/2;
      
      for (int i=0; i<nCount; ++i) 
        fDamageTimer[i] = Time.time + (time*(i+1)) + 0.0f;
      
      bMultiDamage = true;
    }
    else
    {
      // With ATB_UP, one full hit lands at the skill's DAMAGETIME.
      fDamageTimer[0] = Time.time + SkillInfo.SkillData.DAMAGETIME;
    }

    fLifeTimer = Time.time + lifeTime;
    
    if (SkillInfo != null)
      nStartRate =  SkillInfo.CharSkill.GetStageStartRate() ;
    
    if (effectObject != null)
      effectObject.transform.localPosition += Vector3.up;
  }

  public bool Update()
  {
    if (bFinish == true)
      return false;
    
    if (bStart == true)
    {
      if (bMultiDamage) 
      {
        int  nCount = Math.Min(MOBDAMAGESPLIT_COUNT, nVocGrade/2+1);
        int nDamageValue = 0;
        for (int i=0; i<MOBDAMAGESPLIT_COUNT; ++i) 
        {
          if (i >= nCount) 
            break;
                              
          if (bReach[i] == false && Time.time > fDamageTimer[i]) 
          {
            bReach[i] = true;
            // Each hit deals nDamage times the current rate percent plus the full skill power.
            // Several overdue hits can land in one call.
            nDamageValue = ((nDamage*nStartRate)/100)+nAddDamage;
            if(i == nCount-1) //마지막..
            {
              int nResult = targetRoom.SetRoomDamage(attackChar, nDamageValue, SkillInfo, bCritical, eStageHit);
              
              bStart = false;
              
              if(attackChar != null && attackChar.GetBID() == 1) //사용자 용병
              if(nResult > 0 ) //이팩트가 있을때
                TSingleton<GkBattleManager>.Instance.SetImpactSlowMotion(0.0f);
              
              break;
            }
            else
            {
              targetRoom.SetRoomDamage(attackChar, nDamageValue, SkillInfo, bCritical, eStageHit);
              
              // The rate rises by 6 per vocGrade after each non-final hit: rate 50 with vocGrade 4
              // gives 50, 74, then 98. Only the first hit shows the stage hit effect.
              nStartRate += 6 *  nVocGrade;
              if(eStageHit != (GAME.eEffectType)(-1))
                eStageHit = (GAME.eEffectType)(-1);
            }
          }
        }
      } 
      else 
      {
        if (Time.time > fDamageTimer[0]) 
        {
          int nResult = targetRoom.SetRoomDamage(attackChar, nDamage + nAddDamage, SkillInfo, bCritical, eStageHit);
          bStart = false;
          
          if(attackChar != null && attackChar.GetBID() == 1) //사용자 용병
          if(nResult > 0 ) //이팩트가 있을때
            TSingleton<GkBattleManager>.Instance.SetImpactSlowMotion(0.0f);
        }
      }
    }
    else 
    {
      if (Time.time > fLifeTimer) 
      {
        if (effectObject != null) 
          effectObject.SetActive(false);
        
        bFinish = true;
      }
    }

    return true;
  }
    public bool IsFinished()
  {
    return bFinish;
  }
}
