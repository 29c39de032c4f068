/*
 * Spawns and tracks the visual and damage effects of battle skills. SetSkillEffect reads a skill's
 * attribute flags to choose the effect kind and its targets, and asks GkEffectManager for the
 * effect object. It then wraps that object in a buff, bullet, breath, tension or stage tracker and
 * stores the tracker in a list for its kind. Update ticks every tracker and resets each one whose
 * Update returns false, and LateUpdate drops those whose IsFinished reports true, so the owner
 * needs to call both regularly. AddBullet lets bullet trackers built elsewhere share the same
 * ticking and pruning.
 */
using System.Collections.Generic;
using PrivaRa;
using UnityEngine;

public class GkBattleSkillEffect 
{
  /// <summary>
  /// Attribute flags are checked through skillinfo.IsATB. Each is a distinct power of two, so one
  /// skill can carry several. ATB_ALL switches SetSkillEffect from single-target handling to
  /// whole-room handling.
  /// </summary>
  const long ATB_BUFF           = 1L;
  const long ATB_BULLET         = 2L;
  const long ATB_BREATH         = 4L;
  const long ATB_TENSION        = 8L;
  const long ATB_ALL            = 16L;
  const long ATB_TOP            = 128L;
  const long ATB_SPECIAL_HEIGHT = 256L;
  const long ATB_BULLET_START   = 2048L;
  const long ATB_DOWN           = 4096L;

  /// <summary>
  /// There is one list per tracker kind; SetSkillEffect fills them and LateUpdate removes finished
  /// entries.
  /// </summary>
  List<GkBattleSkillBuff> m_kBuffEffectList;
  List<GkBattleSkillBullet> m_kBulletEffectList;
  List<GkBattleSkillBreath> m_kBreathEffectList;
  List<GkBattleSkillTension> m_kTensionEffectList;
  List<GkBattleSkillStage> m_kStageEffectList;

  public GkBattleSkillEffect() 
  {
    // Effect Lists
    m_kBuffEffectList      = new List<GkBattleSkillBuff>();
    m_kBulletEffectList    = new List<GkBattleSkillBullet>();
    m_kBreathEffectList    = new List<GkBattleSkillBreath>();
    m_kTensionEffectList   = new List<GkBattleSkillTension>();
    m_kStageEffectList     = new List<GkBattleSkillStage>();
    
    // Init empties all five lists without calling Init on the trackers they held, so calling it
    // later discards every tracked effect at once.
    Init();
  }
  
  public void Init() 
  {
    m_kBuffEffectList.Clear();
    m_kBulletEffectList.Clear();
    m_kBreathEffectList.Clear();
    m_kTensionEffectList.Clear();
    m_kStageEffectList.Clear();
  }

  /// <summary>
  /// A tracker whose Update returns false gets its Init called. For GkBattleSkillStage that happens
  /// only once it is already finished, and its Init then destroys its effect object while leaving
  /// it marked finished for LateUpdate to remove.
  /// </summary>
  public void Update() 
  {
    if (m_kBuffEffectList.Count > 0) 
    {
      foreach (GkBattleSkillBuff kBuffInfo in m_kBuffEffectList) 
      {
        // Buff Timer
        if (kBuffInfo.Update() == false) 
          kBuffInfo.Init();
      }
    }

    // Bullet Timer
    if (m_kBulletEffectList.Count > 0) 
    {
      foreach (GkBattleSkillBullet kBulletInfo in m_kBulletEffectList)
      {
        // Bullet Timer
        if (kBulletInfo.Update() == false) 
          kBulletInfo.Init();
      }
    }

    // Breath Timer
    if (m_kBreathEffectList.Count > 0) 
    {
      foreach (GkBattleSkillBreath kBreathInfo in m_kBreathEffectList)
      {
        // Breath Timer
        if (kBreathInfo.Update() == false) 
          kBreathInfo.Init();
      }
    }

    // Tension Timer
    if (m_kTensionEffectList.Count > 0) 
    {
      foreach (GkBattleSkillTension kTensionInfo in m_kTensionEffectList)
      {
        // Tension Timer
        if (kTensionInfo.Update() == false) 
          kTensionInfo.Init();
      }
    }

    // Stage Timer
    if (m_kStageEffectList.Count > 0) 
    {
      foreach (GkBattleSkillStage kStageInfo in m_kStageEffectList) 
      {
        // Stage Timer
        if (kStageInfo.Update() == false) 
          kStageInfo.Init();
      }
    }
  }

  /// <summary>
  /// Removes trackers that report finished; running it after Update also drops the entries that
  /// Update just reset.
  /// </summary>
  public void LateUpdate()
  {
    if (m_kBuffEffectList.Count > 0) 
    {
      for (int i=0; i<m_kBuffEffectList.Count; i++) 
      {
        if (m_kBuffEffectList[i].IsFinished() == true) 
        {
          m_kBuffEffectList.RemoveAt(i);
        }
      }
    }

    if (m_kBulletEffectList.Count > 0) 
    {
      for (int i=0; i<m_kBulletEffectList.Count; i++) 
      {
        if (m_kBulletEffectList[i].IsFinished() == true) 
        {
          m_kBulletEffectList.RemoveAt(i);
        }
      }
    }

    if (m_kBreathEffectList.Count > 0) 
    {
      for (int i=0; i<m_kBreathEffectList.Count; i++) 
      {
        if (m_kBreathEffectList[i].IsFinished() == true) 
        {
          m_kBreathEffectList.RemoveAt(i);
        }
      }
    }

    if (m_kTensionEffectList.Count > 0) 
    {
      for (int i=0; i<m_kTensionEffectList.Count; i++) 
      {
        if (m_kTensionEffectList[i].IsFinished() == true) 
        {
          m_kTensionEffectList.RemoveAt(i);
        }
      }
    }

    if (m_kStageEffectList.Count > 0) 
    {
      for (int i=0; i<m_kStageEffectList.Count; i++) 
      {
        if (m_kStageEffectList[i].IsFinished() == true) 
        {
          m_kStageEffectList.RemoveAt(i);
        }
      }
    }
  }

  public void SetSkillEffect(GkBattleCharSkill skillinfo, GkBattleChar attack, GkBattleChar target, int damage, bool critical, float delay) 
  {
    Vector3 pos = Vector3.zero;
    // The skill's effect number is one-based and is an offset from EFFECT_BATTLESKILL: effect
    // number 1 gives EFFECT_BATTLESKILL itself, and 3 gives the value two entries later.
    GAME.eEffectType eEffectType = (GAME.eEffectType)GAME.eEffectType.EFFECT_BATTLESKILL + (skillinfo.GetEffectNum() - 1);
    
    // The single-target path handles only buff, bullet and breath. A skill with none of those
    // flags gets no effect here, only the sound check at the end.
    if (skillinfo.IsATB(ATB_ALL) == false)
    {
      // 한명에게 거는 버프 
      if (skillinfo.IsATB(ATB_BUFF)) 
      {
        // 케릭터 중심 위치
        pos = target.GetCharPos();
        
         GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
        
        if (effect != null) 
        {
          GkBattleSkillBuff info = new GkBattleSkillBuff();
          
          info.CreateEffect(attack, target, effect, damage, skillinfo, critical);
          m_kBuffEffectList.Add(info);
        }
      }
      
      // 총알 모양의 스킬
      else if (skillinfo.IsATB(ATB_BULLET)) 
      {
        // The spawn point is chosen in this order: bullet start, then top, then bottom, otherwise
        // the attacker's center.
        if (skillinfo.IsATB(ATB_BULLET_START))
          pos = attack.GetBulletPosition();
        else if (skillinfo.IsATB(ATB_TOP))
          pos = attack.GetHighPosition();
        else if (skillinfo.IsATB(ATB_DOWN))
          pos = attack.GetBottomPosition();
        else
          pos = attack.GetCenterPosition();
        
        GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
        if (effect != null) 
        {
          GkBattleSkillBullet info = new GkBattleSkillBullet();
          
          info.CreateEffect(attack, target, effect, damage, skillinfo, 0.3f, 30.0f, critical, delay);
          m_kBulletEffectList.Add(info);
        }
      }
      
      // 브레스 스킬
      else if (skillinfo.IsATB(ATB_BREATH)) 
      {
        pos = attack.GetCenterPosition();
        
        GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
        if (effect != null) 
        {
          GkBattleSkillBreath info = new GkBattleSkillBreath();
          
          info.CreateEffect(attack, target, effect, damage, skillinfo, critical);
          m_kBreathEffectList.Add(info);
        }
      }
    }
    else
    {
      // Room-wide skills need the attacker's room; without one the method returns before the skill
      // sound can play.
      GkBattleRoom battleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(attack.GetAreaNum());
        
      if (battleRoom == null)
        return;

      // 파티원 모두에게 거는 버프스킬
      if (skillinfo.IsATB(ATB_BUFF)) 
      {
        // One shared effect is placed 0.5 above the room center, while each ally gets its own buff
        // tracker that holds no effect object.
        pos = battleRoom.GetCenterPos();
        pos.y += 0.5f;
        
        TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
        
        // Character
        for (int i=0; i<30; ++i) 
        {
          GkBattleChar battleChar = battleRoom.GetBattleChar(i);
          
          if (battleChar == null) 
            continue;

          // Allies are characters with the same battle char type as the attacker; slots 0 to 29
          // are scanned and empty slots are skipped.
          if (battleChar.GetBattleCharType() != attack.GetBattleCharType())
            continue;

          GkBattleSkillBuff info = new GkBattleSkillBuff();
          
          info.CreateEffect(attack, battleChar, null, damage, skillinfo, critical);
          m_kBuffEffectList.Add(info);
        }
      }
      
      // 상대 애들에게 총을 발사하는 Effect
      else if (skillinfo.IsATB(ATB_BULLET)) 
      {
        if (skillinfo.IsATB(ATB_BULLET_START))
          pos = attack.GetBulletPosition();
        else if (skillinfo.IsATB(ATB_TOP))
          pos = attack.GetHighPosition();
        else if (skillinfo.IsATB(ATB_DOWN))
          pos = attack.GetBottomPosition();
        else
          pos = attack.GetCenterPosition();
        
        // At most grade + 3 enemies are hit, and only bullets whose effect was created count
        // toward that limit, so grade 2 fires up to 5. Each later bullet starts 0.2 later: with
        // delay 0 they start at 0, 0.2, 0.4, 0.6 and 0.8.
        int nCount = skillinfo.GetGrade() + 3;
        int nIndex = 0;
        for (int i = 0; i < 30; ++i)
        {
          GkBattleChar battleChar = battleRoom.GetBattleChar(i);
          
          if (battleChar == null) 
            continue;

          // Enemies are characters whose battle char type differs from the attacker's.
          if (battleChar.GetBattleCharType() == attack.GetBattleCharType())
            continue;

          GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
          if (effect != null) 
          {
            GkBattleSkillBullet info = new GkBattleSkillBullet();
            
            info.CreateEffect(attack, battleChar, effect, damage, skillinfo, 0.3f, 30.0f, critical, delay);
            m_kBulletEffectList.Add(info);
            delay += 0.2f;
            ++nIndex;
          }
          if (nIndex >= nCount)
            break;
        }
      }
      
      // 브레스
      else if (skillinfo.IsATB(ATB_BREATH)) 
      {
        pos = attack.GetCenterPosition();

        // Unlike bullets, breath has no cap: every enemy in slots 0 to 29 gets its own effect and
        // tracker.
        for (int i=0; i<30; ++i) 
        {
          GkBattleChar battleChar = battleRoom.GetBattleChar(i);
          
          if (battleChar == null) 
            continue;

          if (battleChar.GetBattleCharType() == attack.GetBattleCharType())
            continue;
          
          GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
          
          if (effect != null) 
          {
            GkBattleSkillBreath info = new GkBattleSkillBreath();
            
            info.CreateEffect(attack, battleChar, effect, damage, skillinfo, critical);
            m_kBreathEffectList.Add(info);
          }
        }
      }
      
      // 상대 지역에 처맞는 Effect
      else if (skillinfo.IsATB(ATB_TENSION)) 
      {
        pos = attack.GetCenterPosition();
        
        GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, skillinfo.SkillData.BUNDLESCALE);
        if (effect != null) 
        {
          GkBattleSkillTension info = new GkBattleSkillTension();
          // The tension tracker gets the whole room as its target instead of a single character.
          info.CreateEffect(attack, battleRoom, effect, damage, skillinfo, critical);
          m_kTensionEffectList.Add(info);
        
          // Camera Focus On
          if (attack != null && attack.GetBID() == 1)
            TSingleton<GkMapManager>.Instance.SetCameraFocus();
        }
      }
      
      // Stage 스킬
      else 
      {
        // Stage effects sit at the area center, raised one unit. When the top flag is set, the
        // attacker's high point replaces the base height before that unit is added.
        pos = TSingleton<GkMapManager>.Instance.GetAreaCenterPos(attack.GetAreaNum());
        if (skillinfo.IsATB(ATB_TOP))
          pos.y = attack.GetHighPosition().y;
        pos.y += 1.0f;
        
        float scale = skillinfo.SkillData.BUNDLESCALE;
        // Scale grows with the map area size relative to 50: a BUNDLESCALE of 1 in an area of size
        // 100 becomes 2.
        scale *= TSingleton<GkMapManager>.Instance.GetCurrentMapAreaSize() / 50f;
        
        if (skillinfo.IsATB(ATB_SPECIAL_HEIGHT) == true)
          pos.y += skillinfo.SkillData.NUMPARAM2;
        
        GameObject effect = TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, pos, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, scale);
        
        if (effect != null) 
        {
          GkBattleSkillStage info = new GkBattleSkillStage();
          
          info.CreateEffect(attack, battleRoom, effect, damage, skillinfo, critical);
          m_kStageEffectList.Add(info);
        }
        
        // 한번이상 일어나는 스테이지 서치
        int count = skillinfo.GetMultiCount();
        // The extra copies are visuals only, with no tracker and so no damage. Each is scattered
        // up to a quarter of the area size from the center on x and z, within 25 units each way
        // for size 100, and keeps the main effect's height and scale.
        if (0 < count)
        {
          Vector3 position = pos;
          float fRange = TSingleton<GkMapManager>.Instance.GetCurrentMapAreaSize() / 4f;

          for (int i = 0; i < count; i++)
          {
            position.x = pos.x + UnityEngine.Random.Range(-fRange, fRange);
            position.z = pos.z + UnityEngine.Random.Range(-fRange, fRange);

            TSingleton<GkEffectManager>.Instance.AddBattleSkillEffect(eEffectType, position, skillinfo.SkillData.BUNDLE, skillinfo.SkillData.LIFETIME, scale);
          }
        }
        
        // Camera Wave
        if (attack != null && attack.GetBID() == 1)
          TSingleton<GkMapManager>.Instance.SetCameraWave();
      }

      // Magic Notice
  		if (attack != null && attack.GetBID() == 1) 
      {
        // Every room-wide kind, including those that produced no effect object, shows the skill
        // name, grade and level in the magic notice dialog when the attacker has BID 1.
        MagicNoticeDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MAGICNOTICE_DLG) as MagicNoticeDlg;
        if (dlg != null)
        {
          dlg.SetSkillName(skillinfo.SkillData.SKILLNAME, skillinfo.CharSkill.m_nGrade, skillinfo.CharSkill.m_nLevel);
        }
      }
    }

    // Delay here includes the 0.2 added per room-wide bullet. A skill that spawned any such bullet
    // therefore reaches this check with delay above zero, and no sound plays from this call.
    if (delay <= 0.0f) 
      skillinfo.PlaySkillSound();
  }
  
  /// <summary>
  /// Registers a bullet tracker built outside SetSkillEffect so that Update and LateUpdate handle
  /// it like the others.
  /// </summary>
  public void AddBullet( GkBattleSkillBullet pkinfo )
  {
      m_kBulletEffectList.Add( pkinfo );
  }
}
