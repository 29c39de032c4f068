/*
 * Runs one fighter: a battle room calls Update each frame and LateUpdate for status timers, and
 * this class steers a GkCharBase body using stats held in GkBattlePower. Update passes through
 * loading, the revival hold, boss area AI, knockback and manual moves, then DecideAttack, which
 * picks a target and casts a skill or swings; swings arm hit timers whose hit processes call
 * SetDamage on the target. SetDamage turns damage into a negative HP delta and starts death
 * handling at zero HP, and DieChar, RevivalChar and DeleteChar end the life. In PVP and wave modes
 * results go out as packets, PVPAI fighters only replay them, and battle ID 1 is the local player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PrivaRa;
using SPSound;
using GAME;
using SPPacket;

/// <summary>
/// Has no base class, so nothing calls Update or LateUpdate on its own; the owner calls them and
/// passes the current GkBattleRoom each frame. Many members read m_pkCharBase directly, so
/// SetCharBase has to run before them.
/// </summary>
public class GkBattleChar
{
    /// <summary>
    /// Battle-wide ID of this fighter. The value 1 marks the local player, and every GetBID() == 1
    /// test gates camera moves, UI dialogs and saved preferences on it. Zero means unset, and
    /// IsValidChar rejects any value of 0 or below.
    /// </summary>
    private int m_nBattleID = 0;
    /// <summary>
    /// Which side this fighter is on. Init resets it to ALLY, and SetBattleCharInfo sets the real
    /// value before SetCharBase hands it to the body.
    /// </summary>
    private GAME.eBattleCharType m_eBattleCharType;
    /// <summary>
    /// The body this object steers. Only SetCharBase and Init assign it; methods such as
    /// SetCharPos, IsCharATB, CalcStat and SetBattleStarted read it without a null check, so a body
    /// must be set before they run.
    /// </summary>
    private GkCharBase m_pkCharBase = null;
    /// <summary>
    /// Becomes true on the first frame the body reports it is ready for actions, which is also the
    /// only frame OnReadyToAction does its setup.
    /// </summary>
    private bool m_bLoadCompleted = false;
    /// <summary>
    /// Above zero, the fighter is dead and waiting to revive: Update only polls for revival and
    /// IsBattleStarted reports false. InitRevival sets it to 1, and only a successful RevivalChar
    /// puts it back to 0.
    /// </summary>
    private int m_nRevivalSkipFrame = 0;

    /// <summary>
    /// Running total of Time.deltaTime since Init. It is the clock that MoveStartToTarget stamps
    /// and Update compares for the 9-second manual-move timeout.
    /// </summary>
    private float m_fCharDeltaTime = 0.0f;

    /// <summary>
    /// Delay before SetBattleTarget may search for a target on its own. CalcStat gives monsters 1
    /// second; DeleteBattleTarget and Init set it back to 0.
    /// </summary>
    private float m_fStartTargetTime = 0.0f;
    /// <summary>
    /// Time left before the next attack decision. It counts down in DecideAttack and during manual
    /// moves and goes negative while idle; attacks, skills, hit delays, debuffs and server round
    /// trips all set or lengthen it.
    /// </summary>
    private float m_fAttackDeltaTime = 0.0f;
    /// <summary>
    /// Time left of the current attack or skill animation, taken from SetAnimation's return value.
    /// IsAttacking, the approach code and the hit reactions in SetDamage all check it.
    /// </summary>
    private float m_fAttackAniTime = 0.0f;
    /// <summary>
    /// Countdown to the first hit of the current swing. A positive value is pending, -1 means it
    /// has fired, and 0 means nothing is armed.
    /// </summary>
    private float m_fAttackHitTime1 = 0.0f;
    /// <summary>
    /// Countdown to the second hit. Only double-rate attacks arm it; plain, critical and missed
    /// swings set it to 0.
    /// </summary>
    private float m_fAttackHitTime2 = 0.0f;
    
    /// <summary>
    /// Time.time when the fighter last left battle or last passed the idle-voice check; Update
    /// compares against it for the 30-second idle line.
    /// </summary>
    private float m_fBattlePeaceTime = 0.0f;
    /// <summary>
    /// Stats, HP and MP of this fighter. Created once in the constructor and never replaced; Init
    /// does not reset it, and SetCharBase reloads it from the new body.
    /// </summary>
    private GkBattlePower m_kBattlePower = null;

    /// <summary>
    /// SetBattleCharAction matches incoming strings against these member names through ToString, so
    /// renaming a member changes which string selects it. MAXACT only bounds that search.
    /// </summary>
    public enum eBattleCharAction
    { 
        NONE = 0,
        WAITING,
        MOVING,
        ATTACK,
        LORD,       // 토너먼트주인공 특공대장
        KING,       // 토너먼트 보스
        FOLLOW,     // 따까리
        FIGHT,      // 대전격투기
        PVPAI,      // PVP_AI
        WARP,       // 타운이동
        MAXACT
    };
    /// <summary>
    /// Current AI role. CharActionStart reads it to decide how the fighter moves between areas, and
    /// PVPAI marks a fighter whose moves and attacks come from the network.
    /// </summary>
    private GkBattleChar.eBattleCharAction m_eCharAction = eBattleCharAction.NONE;
    /// <summary>
    /// While above zero, CheckForceAction counts it down and blocks the normal action timer, then
    /// starts one action on the frame it runs out.
    /// </summary>
    private float m_fForceActionTimer = 0.0f;
    /// <summary>
    /// Countdown until BossCharAction next decides a move. SetCharActionTimer sets it, and the
    /// local player always gets 4 seconds.
    /// </summary>
    private float m_fCharActionTimer = 0.0f;
    /// <summary>
    /// When true, BossCharAction does nothing. BossActionMove sets it after starting a move between
    /// areas; in this class only SetActionControl and Init change it back.
    /// </summary>
    private bool m_bActionControl = false;

    /// <summary>
    /// Neighbouring area numbers found by GetMoveActionDirCount in the order right, left, up, down,
    /// with 0 for no exit. DecideRandomDirMove casts an index straight to eMapAreaDirType and
    /// DecideAttackDirMove indexes it with a direction, so index i and direction value i must name
    /// the same side.
    /// </summary>
    private int[] m_nDirAreaNum;
    /// <summary>
    /// Direction a boss prefers to push toward; SetBattleCharInfo picks it and fills m_eCanDirType
    /// from it.
    /// </summary>
    private GAME.eMapAreaDirType m_eAttackAreaDir = GAME.eMapAreaDirType.AREADIR_WEST;
    /// <summary>
    /// The three other directions, in the order DecideAttackDirMove tries them when the preferred
    /// one has no exit.
    /// </summary>
    private GAME.eMapAreaDirType[] m_eCanDirType;
    /// <summary>
    /// Last non-zero area this fighter left. The movement AI skips an exit leading there once, then
    /// forgets it by setting it to 0.
    /// </summary>
    private int m_nPrevAreaNum = 0;

    /// <summary>
    /// Area the fighter is fighting in. 0 means no area, which limits Update to the boss AI and
    /// stops position checks and network position reports.
    /// </summary>
    private int m_nAreaNum = 0;
    private bool m_bUserChar = false;
    private bool m_bBossChar = false;
    
    /// <summary>
    /// Whether death leads to a revival instead of removal. A revivable fighter also never summons
    /// and grants no kill reward.
    /// </summary>
    private bool m_bRevivalChar = false;
    /// <summary>
    /// Monster kind spawned by CreateReviveChar when this fighter is deleted; 0 for none.
    /// </summary>
    private int m_nReviveChar = 0;
    /// <summary>
    /// A peaceful fighter is stopped early in Update every frame and is never knocked back by heavy
    /// hits.
    /// </summary>
    private bool m_bPeace = false;
    /// <summary>
    /// Set once summons have been made, or by SetCallSafe, so CreateCallChar runs at most once per
    /// life.
    /// </summary>
    private bool m_bCallChar = false;
    /// <summary>
    /// Monster kind to summon; only dungeon battles fill it.
    /// </summary>
    private int m_nCallCharKind = 0;
    /// <summary>
    /// How many monsters to summon; CreateCallChar does nothing when it is 0.
    /// </summary>
    private int m_nCallCharNum = 0;
    /// <summary>
    /// Selects the ranged path (RangeAttack and RangeHitProcess) instead of the melee path;
    /// SetCharBase sets it from ATB 256.
    /// </summary>
    private bool m_bRangeAttack = false;

    /// <summary>
    /// Scratch vector reused by AICharPos to hold the received position.
    /// </summary>
    private Vector3 m_kTempPos = Vector3.zero;
    
    /// <summary>
    /// Value m_bBattleStarted had before its last change. BattleEnd reads it so it runs only once
    /// per battle.
    /// </summary>
    private bool m_bOldBattleStarted = false;
    /// <summary>
    /// Raw battle flag; IsBattleStarted adds the area and revival-hold checks on top of it.
    /// </summary>
    private bool m_bBattleStarted = false;
    /// <summary>
    /// True while the fighter walks toward its target; a hit taken in that state makes SetDamage
    /// search for a new target.
    /// </summary>
    private bool m_bMoveToTarget = false;
    /// <summary>
    /// Target handed in from outside, adopted at the next attack decision and then cleared.
    /// </summary>
    private GkBattleChar m_pkReservedTargetChar = null;
    /// <summary>
    /// Current target. IsValidBattleTarget checks it is valid, in the same area and alive before
    /// most uses.
    /// </summary>
    private GkBattleChar m_pkBattleTargetChar = null;
    /// <summary>
    /// Marker effect shown over the target. This object owns it and destroys it in
    /// InitTargetingObj.
    /// </summary>
    private GameObject m_pkTargetingObj = null;

    /// <summary>
    /// Minimap slot index from the minimap dialog; -1 until SetMinimapPos takes one.
    /// </summary>
    private int m_nMinimapPosIndex = -1;

    /// <summary>
    /// Battle ID of the leader this fighter follows. Above 0 makes it a follower, which blocks
    /// summons and revive spawns.
    /// </summary>
    private int m_nFollowID = 0;
    /// <summary>
    /// Leader looked up from m_nFollowID when first needed and kept for the follow AI and buff
    /// copying.
    /// </summary>
    private GkBattleChar m_pkFollowChar = null;
    /// <summary>
    /// Battle IDs of up to three followers, 0 for an empty slot; m_nFollowerCount counts the filled
    /// ones.
    /// </summary>
    private int[] m_nFollowers;
    private int m_nFollowerCount = 0;

    /// <summary>
    /// True while a manual move from MoveStartToTarget is in progress; Update then watches the move
    /// instead of deciding attacks.
    /// </summary>
    private bool m_bCharMovingStart = false;
    /// <summary>
    /// m_fCharDeltaTime at the start of the manual move.
    /// </summary>
    private float m_fCharMovingTime = 0.0f;
    /// <summary>
    /// Countdown to the next CheckBattleCharPos check: 1 second after Init, 7 after an area change,
    /// then every half second.
    /// </summary>
    private float m_fCheckCharAreaTime = 0.0f;
    /// <summary>
    /// Skills DecideSkillUse picks from, addressed by index.
    /// </summary>
    private List<GkBattleCharSkill> m_kSkillList;
    /// <summary>
    /// Ultra skills of a user outside user PVP; in this class only GetBattleSkill and
    /// GetSpecialSkillList read it.
    /// </summary>
    private List<GkBattleCharSkill> m_kSpecialSkillList;
    /// <summary>
    /// Crazy mode widens attack range by 20%, makes user melee and local ranged attacks always
    /// critical, divides damage taken by 5 and can add extra bullets.
    /// </summary>
    private bool m_bCrazyMode = false;

    /// <summary>
    /// Whether skills are chosen automatically; in dungeons it also switches the AI role between
    /// ATTACK and NONE.
    /// </summary>
    private bool bUseAutoSkill;
    /// <summary>
    /// Set when a chosen skill could not be used, so the next decision makes a plain attack;
    /// AttackAction clears it.
    /// </summary>
    private bool bForceDefaultAttack = false;
    /// <summary>
    /// Whether the last swing was critical. The hit processes read it later for VIOLENCE, the
    /// critical sound and the bullet's critical flag.
    /// </summary>
    private bool bHitAction = false;
    /// <summary>
    /// True during a dash glide toward m_kDashPos; damage taken while dashing is divided by 5.
    /// </summary>
    private bool m_bDashAction = false;
    private Vector3 m_kDashPos = Vector3.zero;
    /// <summary>
    /// Skill requested from outside: -1 means none, 0 forces one plain attack, and a positive value
    /// is a skill ID DecideSkillUse prefers.
    /// </summary>
    private int nReservedSkillID = -1;
    /// <summary>
    /// Crazy-mode aura, created once and afterwards only shown or hidden.
    /// </summary>
    private GameObject m_pkCrazyEffect = null;
    /// <summary>
    /// Time.time before which the next collected skill may not be cast.
    /// </summary>
    private float fCollectSkillWaiting = 0.0f;
    /// <summary>
    /// Slow-motion amount built up by dashes and critical swings; MeleeHitProcess spends it when
    /// the local player lands a hit.
    /// </summary>
    private float fImpactMotion = 0.0f;
    /// <summary>
    /// Knockback destination that DamageAction glides toward.
    /// </summary>
    private Vector3 m_kDamagePos = Vector3.zero;
    /// <summary>
    /// Reused buffer for GetChar2DPos; Vector2 is a struct, so each caller gets its own copy.
    /// </summary>
    private Vector2 m_kChar2DPos = Vector2.zero;
    
    /// <summary>
    /// Bullet effect for ranged hits, taken from the weapon or monster table in SetCharBase.
    /// </summary>
    private GAME.eEffectType m_eWeaponBullet = GAME.eEffectType.EFFECT_NONE;
    /// <summary>
    /// Hit effect this fighter's melee hits place on the target.
    /// </summary>
    private GAME.eEffectType m_eWeaponHitEffect = GAME.eEffectType.EFFECT_NONE;
    /// <summary>
    /// Hit effect to show on this fighter's next hit; SetDamage plays it and resets it to none.
    /// </summary>
    private GAME.eEffectType m_eHitEffect = GAME.eEffectType.EFFECT_NONE;

    /// <summary>
    /// Hit delays given to an ordinary monster; from two on, further hits stop pushing its attack
    /// back. DecideAttack clears it for non-users.
    /// </summary>
    private int m_nEnableHitDelay = 0;
    /// <summary>
    /// True while a knockback glide runs; Update then does nothing but DamageAction.
    /// </summary>
    private bool m_bDamageAction = false;
    /// <summary>
    /// Auto-skill dialog, looked up in SetBattleSkill only for the local player; every other
    /// fighter keeps null.
    /// </summary>
    private BattleAutoSkillDlg pkAutoSkillDlg = null;
    /// <summary>
    /// Time.time before which a user may not pick another automatic skill.
    /// </summary>
    private float fSkillFocusTime = 0.0f;
    /// <summary>
    /// Skill slot where the next automatic pick starts.
    /// </summary>
    private int nSkillFocusIndex = 0;
    /// <summary>
    /// Set by SetReadyRewardSkill; the next decision casts the shared reward skill instead of an
    /// own skill or plain attack.
    /// </summary>
    private bool bReadyRewardSkill = false;

    /// <summary>
    /// One-shot status from a SELFNORMAL attack (VIOLENCE, FEARLESS or MINIMAL) that shapes the
    /// next one or two hits taken.
    /// </summary>
    private GAME.eBattleDamageType m_eDamageStatus;
    /// <summary>
    /// Current debuff; a new debuff replaces it.
    /// </summary>
    private GAME.eBattleDamageType m_eDeBuffStatus;
    /// <summary>
    /// Hits left for m_eDamageStatus before InitDamageStatus clears it.
    /// </summary>
    private int m_nStatusCount = 0;
    /// <summary>
    /// Percent applied to incoming damage while a one-shot status lasts; 100 is neutral and
    /// InitDamageStatus restores it.
    /// </summary>
    private int m_nInstantDamagePercent = 0;
    /// <summary>
    /// Percent of the attack interval added as delay on the next hit, set by SETDELAY and used
    /// once.
    /// </summary>
    private int m_nInstantIntervalPercent = 0;
    /// <summary>
    /// Attack bonus percent from the OVERMIND buff, added to a user's hit damage.
    /// </summary>
    private int m_nBuffAttackPercent = 0;
    /// <summary>
    /// Highest defense percent among active buff slots, taken off incoming damage.
    /// </summary>
    private int m_nBuffDefensePercent = 0;
    /// <summary>
    /// Extra damage percent taken while a debuff lasts.
    /// </summary>
    private int m_nDebuffDamagePercent = 0;
    /// <summary>
    /// Visual of each of the six timed buff slots, indexed by the eBuffTimeType value of the buff.
    /// </summary>
    private GameObject[] m_pkBuffEffect;
    private GameObject m_pkStatusEffect = null;
    /// <summary>
    /// Defense percent held by each buff slot; SetBuffDamagePercent takes the highest.
    /// </summary>
    private int[] m_nBuffStatusDefense;
    /// <summary>
    /// Absolute Time.time at which each buff slot ends; 0 when empty.
    /// </summary>
    private float[] m_fBuffStatusTimer;
    /// <summary>
    /// Absolute Time.time at which the current debuff ends.
    /// </summary>
    private float m_fDebuffStatusTimer = 0.0f;
    /// <summary>
    /// Tick amount set by damage-over-time debuffs.
    /// </summary>
    private int m_nDamageParam = 0;
    /// <summary>
    /// Countdown to the next damage-over-time tick.
    /// </summary>
    private float m_fSelfDamageTimer = 0.0f;
    /// <summary>
    /// Blocks approaching the target; set by control debuffs and cleared with the debuff.
    /// </summary>
    private bool m_bPreventMoving = false;
    /// <summary>
    /// Blocks attacks and most skills; set by control debuffs and cleared with the debuff.
    /// </summary>
    private bool m_bPreventAttack = false;
    /// <summary>
    /// Percent added to the hit delay of a VIOLENCE hit on an ordinary monster; some debuffs set it
    /// to 180 on monsters.
    /// </summary>
    private int m_nAttackIntervalPercent = 0;
    /// <summary>
    /// Percent of taken damage sent back to a physical attacker; set by the REFLECT buff.
    /// </summary>
    private int m_nCounterAttackPercent = 0;

    /// <summary>
    /// 초기화
    /// </summary>
    public GkBattleChar()
    {
        // The stat block is created once here and reused by every fighter this object later
        // represents.
        m_kBattlePower = new GkBattlePower();

        // Array sizes match the fixed loop bounds used elsewhere: 4 directions, 3 fallback
        // directions, 3 followers and 6 buff slots. Init only clears these containers, so they are
        // allocated once per object.
        m_nDirAreaNum = new int[4] { 0, 0, 0, 0 };
        m_eCanDirType = new GAME.eMapAreaDirType[3];
        m_nFollowers = new int[3] { 0, 0, 0 };

        m_kSkillList = new List<GkBattleCharSkill>();
        m_kSpecialSkillList = new List<GkBattleCharSkill>();
        // kSkillCollectList is declared further down beside the collect methods but is created
        // here with the other lists.
        kSkillCollectList = new List<GkSkillCollectInfo>();

        m_pkBuffEffect = new GameObject[6];
        m_nBuffStatusDefense = new int[6];
        m_fBuffStatusTimer = new float[6];
    }

    /// <summary>
    /// Resets the object so it can be reused for another character. Lists and arrays are kept, and
    /// only their contents are cleared.
    /// </summary>
    public virtual void Init()
    {
        // Init does not touch m_kBattlePower or the saved effect objects beyond hiding and
        // destroying them through the helpers below; stats come back when SetCharBase loads a new
        // body.
        m_nBattleID = 0;
        m_eBattleCharType = GAME.eBattleCharType.ALLY;
        m_pkCharBase = null;
        m_bLoadCompleted = false;
        m_nRevivalSkipFrame = 0;

        m_fCharDeltaTime = 0.0f;

        m_fStartTargetTime = 0.0f;
        m_fAttackDeltaTime = 0.0f;
        m_fAttackAniTime = 0.0f;
        m_fAttackHitTime1 = 0.0f;
        m_fAttackHitTime2 = 0.0f;
        m_eCharAction = GkBattleChar.eBattleCharAction.NONE;
        m_fForceActionTimer = 0.0f;
        m_fCharActionTimer = 0.0f;
        m_bActionControl = false;
        m_eAttackAreaDir = GAME.eMapAreaDirType.AREADIR_WEST;
        // Until SetBattleCharInfo fills them for a boss, all fallback directions equal the default
        // attack direction.
        for (int i = 0; i < 4; i++)
            m_nDirAreaNum[i] = 0;
        for (int i = 0; i < 3; i++)
            m_eCanDirType[i] = m_eAttackAreaDir;
        m_nPrevAreaNum = 0;

        m_nAreaNum = 0;
        m_bUserChar = false;
        m_bBossChar = false;

        m_bRevivalChar = false;
        m_nReviveChar = 0;
        m_bPeace = false;
        m_bCallChar = false;
        m_nCallCharKind = 0;
        m_nCallCharNum = 0;
        m_bRangeAttack = false;

        m_bOldBattleStarted = false;
        m_bBattleStarted = false;
        m_pkReservedTargetChar = null;
        m_pkBattleTargetChar = null;
        m_pkTargetingObj = null;
        m_bMoveToTarget = false;
        m_nMinimapPosIndex = -1;

        m_nFollowID = 0;
        m_pkFollowChar = null;
        for (int i = 0; i < 3; i++)
            m_nFollowers[i] = 0;
        m_nFollowerCount = 0;

        m_bCharMovingStart = false;
        m_fCharMovingTime = 0.0f;
        // The first area position check waits one second.
        m_fCheckCharAreaTime = 1.0f;

        m_bDashAction = false;
        m_nEnableHitDelay = 0;
        m_bDamageAction = false;

        m_eWeaponBullet = GAME.eEffectType.EFFECT_NONE;
        m_eWeaponHitEffect = GAME.eEffectType.EFFECT_NONE;
        m_eHitEffect = GAME.eEffectType.EFFECT_NONE;
        // Drops the holy-spirit partner, so damage is no longer redirected.
        m_pkHolySpiritChar = null;

        // Clearing keeps the list objects and their capacity for the next fighter.
        m_kSkillList.Clear();
        m_kSpecialSkillList.Clear();
        m_bCrazyMode = false;
        // Only hides the crazy aura; the object itself is kept.
        InitCrazyEffect();

        // Auto skill starts on; SetBattleCharInfo then loads the saved choice for the local
        // player.
        bUseAutoSkill = true;
        bForceDefaultAttack = false;
        InitReserveSkillID();
        nSkillFocusIndex = 0;

        kSkillCollectList.Clear();
        bReadyRewardSkill = false;

        // Clears one-shot statuses, buffs and debuffs and destroys their effect objects.
        InitDamageType();
    }

    /// <summary>
    /// Clears the combat state while keeping the identity and side. m_nRevivalSkipFrame = 1 holds
    /// Update until revival.
    /// </summary>
    private void InitRevival()
    {    
        m_nRevivalSkipFrame = 1;
        m_fStartTargetTime = 0.0f;
        m_fAttackDeltaTime = 0.0f;
        m_fAttackAniTime = 0.0f;
        m_fAttackHitTime1 = 0.0f;
        m_fAttackHitTime2 = 0.0f;
        // The revived fighter waits 5 seconds (4 for the local player) before its AI picks a move.
        SetCharActionTimer(5.0f, false);
        m_nPrevAreaNum = 0;

        // SetBattleStarted copies the current flag into the old flag, so the old flag is cleared
        // explicitly afterwards. With both false, the next BattleEnd is not skipped as already
        // ended.
        SetBattleStarted(false);
        SetOldBattleStarted(false);
        m_pkReservedTargetChar = null;
        m_pkBattleTargetChar = null;
        // Destroys the target marker as well as dropping the target.
        InitTargetingObj();
        m_bMoveToTarget = false;

        m_bCharMovingStart = false;
        m_fCharMovingTime = 0.0f;

        m_bDashAction = false;
        m_nEnableHitDelay = 0;
        m_bDamageAction = false;

        m_eHitEffect = GAME.eEffectType.EFFECT_NONE;
        m_pkHolySpiritChar = null;

        m_bCrazyMode = false;
        InitCrazyEffect();

        bForceDefaultAttack = false;
        InitReserveSkillID();
        nSkillFocusIndex = 0;

        // Collected skills still queued are dropped on death.
        kSkillCollectList.Clear();
        bReadyRewardSkill = false;

        InitDamageType();
    }

    /// <summary>
    /// Per-frame driver. The order matters: loading, then the revival hold, then peace, then idle
    /// boss AI, then knockback, moving and attack. Leaving the revival wait early would let a dead
    /// character act.
    /// </summary>
    public void Update(GkBattleRoom pkBattleRoom)
    {
        // A null room skips the whole frame, including the clock below.
        if (pkBattleRoom == null)
            return;

        float fElapsedTime = Time.deltaTime;
        // Accumulated before every later return, so the manual-move clock keeps running through
        // loading and revival holds.
        m_fCharDeltaTime += fElapsedTime;

        if (m_bLoadCompleted == false)
        {
            if (m_pkCharBase == null)
                return;
            // Polled every frame until the body is ready. OnReadyToAction only acts on the frame
            // this turns true, so its setup runs once; the rest of Update still runs on frames
            // where loading is not finished.
            m_bLoadCompleted = m_pkCharBase.IsReadyCharAction();
            OnReadyToAction();
        }

        // After a death with revival, the character is held here until its body reports it is
        // waiting to revive.
        if (m_nRevivalSkipFrame > 0)
        {
            // RevivalChar only clears the hold when a revival area exists, so without one this
            // check repeats every frame.
            if (m_pkCharBase != null && m_pkCharBase.IsWaitingRevival() == true)
                RevivalChar();
            return;
        }

        // A peaceful fighter stops here every frame and never reaches the position check.
        if (m_bPeace == true)
            return;

        // Outside a battle, only the boss movement AI runs. A user who stays idle for 30 seconds
        // may say an idle line.
        if (m_nAreaNum == 0 || m_bBattleStarted == false)
        {
            // BossCharAction returns at once for non-bosses, so for them this branch only runs the
            // idle-voice and position steps.
            BossCharAction(pkBattleRoom);
            // Outside any area there is no room position to keep, so the frame ends here.
            if (m_nAreaNum == 0)
                return;

            if (m_bUserChar == true && m_bBattleStarted == false)
            {
                // Only the local side's user fighters outside battle reach this idle check.
                if (Time.time - m_fBattlePeaceTime > 30.0f)
                {
                    if (UnityEngine.Random.value <= 0.85f)
                        PlayBattleVoice("STAY1");
                    else if (UnityEngine.Random.value <= 0.7f)
                        PlayBattleVoice("STAY1");
                    // The idle timer restarts whether or not a line played.
                    m_fBattlePeaceTime = Time.time;
                }
            }
        }
        else
        {
            // A knockback in progress stops all other actions that frame.
            if (m_bDamageAction == true)
            {
                DamageAction();
                return;
            }

            // While a swing is still in progress the move is not watched; the frame goes to
            // DecideAttack instead, which resolves the pending hits.
            if (m_bCharMovingStart == true && IsAttacking() == false)
            {
                // Manual moves give up after 9 seconds, so a blocked path cannot lock the
                // character.
                if (m_fCharDeltaTime - m_fCharMovingTime > 9.0f)
                {
                    StopCharMoving();
                }
                else
                {
                    // The move is over once the body stops moving; a non-user body counts as
                    // stopped at once.
                    m_bCharMovingStart = CheckCharMoving();
                }

                if (m_bCharMovingStart == false)
                {
                    // Turns back to the current target, or plays the idle animation when there is
                    // none.
                    ProcessAfterTarget();
                    if (GetBID() == 1)
                        TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
                }

                // The attack timers still count down while moving, so an attack can be made as
                // soon as the move ends.
                m_fAttackAniTime -= fElapsedTime;
                m_fAttackDeltaTime -= fElapsedTime;
                return;
            }
            else
            {
                // Regular battle frame: resolves pending hits, counts the cooldown down and may
                // start an attack or skill.
                DecideAttack(fElapsedTime);
            }
        }

        // Only reached from the idle branch or after DecideAttack; knockback and manual-move
        // frames return earlier and skip the position check.
        if (m_nAreaNum > 0)
            CheckBattleCharPos(pkBattleRoom.GetCenterPos(), pkBattleRoom.GetMapSize(), pkBattleRoom.GetAreaNum());

    }

    public virtual void LateUpdate()
    {
        // Keeps status timers apart from Update, so buff expiry and damage-over-time still tick on
        // frames where Update returns early, provided the owner calls both.
        ActionDamageStatus();
    }

    /// <summary>
    /// SetCharBase copies the boss flag, area, battle ID and side into the body when it runs, so
    /// these should be set first. charlevel only matters for whether a user boss revives, and the
    /// auto-skill preference is loaded only for battle ID 1.
    /// </summary>
    public void SetBattleCharInfo(int bid, GAME.eBattleCharType eAlly, bool bBoss, bool bUser, int charlevel)
    {
        m_nBattleID = bid;
        m_eBattleCharType = eAlly;
        m_bBossChar = bBoss;
        m_bUserChar = bUser;

        // Only bosses get direction preferences and a revival rule; other fighters keep the Init
        // values and so never revive.
        if (m_bBossChar)
        {
            int canindex = 0;
            int dirindex = 0;
            if (GkBattleManager.IsUserPVPMode() == true)
            {
                // In user PVP the sides push in fixed opposite directions: allies east, enemies
                // west.
                if (eAlly == GAME.eBattleCharType.ALLY)
                    m_eAttackAreaDir = GAME.eMapAreaDirType.AREADIR_EAST;
                else
                    m_eAttackAreaDir = GAME.eMapAreaDirType.AREADIR_WEST;
            }
            else
            {
                // Outside user PVP, a boss starts by pushing in a random one of the four
                // directions.
                m_eAttackAreaDir = (GAME.eMapAreaDirType)UnityEngine.Random.Range(0, 4);
            }

            // Fills the three other directions in rotation after the attack direction. Example:
            // attack dir 2 gives 3, 0, 1.
            for (int i = 0; i < 4; i++)
            {
                dirindex = (int)m_eAttackAreaDir + i;
                if (dirindex == (int)m_eAttackAreaDir)
                    continue;
                if (dirindex >= 4)
                    dirindex -= 4;
                    
                m_eCanDirType[canindex] = (GAME.eMapAreaDirType)dirindex;
                canindex++;
                if (canindex >= m_eCanDirType.Length)
                    break;
            }
             
            // AI and dungeon-victory modes never revive. Versus modes, and user characters below
            // level 10, do revive.
            if (GkBattleManager.IsAIMode() || GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_STAGE)
            {
                m_bRevivalChar = false;
            }
            else if (GkBattleManager.IsBattleVSMode() || (m_bUserChar == true && charlevel < 10))
            {
                m_bRevivalChar = true;
            }
        }
        if (m_nBattleID == 1)
        {
            // Only the local player (battle ID 1) loads the saved auto-skill preference.
            int nSaveAutoSkillUse = PlayerPrefs.GetInt("SaveAutoSkillUse");
            // Any positive saved value means on. In dungeons this also sets the AI role to ATTACK
            // or NONE.
            SetUseAutoSkill((nSaveAutoSkillUse > 0) ? true : false);
        }

    }

    /// <summary>
    /// 배틀아이디
    /// </summary>
    public int GetBID() { return m_nBattleID; }

    public GAME.eBattleCharType GetBattleCharType() { return m_eBattleCharType; }

    /// <summary>
    /// A fighter is valid only with a positive battle ID, a body, loaded stats and a body that
    /// reports itself valid.
    /// </summary>
    public bool IsValidChar()
    {
        if (m_nBattleID <= 0)
            return false;
        if (m_pkCharBase == null)
            return false;
        if (m_kBattlePower.IsSetStat() == false)
            return false;
        return m_pkCharBase.IsValidChar();
    }

    /// <summary>
    /// Adds the area match on top of IsValidChar; SetDamage uses it to decide whether the
    /// holy-spirit partner can still take damage.
    /// </summary>
    public bool IsValidRoomChar(int areanum)
    {
        if (m_nAreaNum != areanum)
            return false;
        return IsValidChar();
    }

    /// <summary>
    /// 캐릭터베이스
    /// </summary>
    public void SetCharBase(GkCharBase pkChar)
    {
        // Binds a body and derives everything that depends on it: stats, skill lists, the ranged
        // flag, the body's battle info, weapon effects, revive and summon settings and peace. A
        // null body is ignored and the previous one stays.
        if (pkChar == null)
            return;
        m_pkCharBase = pkChar;
        // Stats load first; SetBattleSkill then rebuilds both skill lists from the same body.
        m_kBattlePower.SetCharInfo(pkChar);
        SetBattleSkill();
        // ATB 256 on the body selects ranged attacks; nothing else in this class changes the flag.
        m_bRangeAttack = IsCharATB(256L);

        if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_USER)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
            {
                pkUser.SetBattleBoss(m_bBossChar);
                pkUser.SetBattleAreaNum(m_nAreaNum);
                pkUser.SetBattleID(GetBID());
                pkUser.SetAllyType(m_eBattleCharType);

                // An equipped weapon supplies bullet and hit effects through its item info; with
                // no weapon, race defaults are used below.
                int weaponunique = pkUser.GetEquipInfo().GetEquipItemUnique(eCharEquipType.EQUIP_WEAPON);
                if (weaponunique > 0)
                {
                    GkItemInfo recentitem = TSingleton<GkItemManager>.Instance.GetItemInfo(weaponunique);
                    if (recentitem != null)
                    {
                        m_eWeaponBullet = CharDefine.ConvertEffectType(recentitem.GetBulletEffect());
                        m_eWeaponHitEffect = CharDefine.ConvertHitEffectType(recentitem.GetHitEffect());
                    }
                }
                else
                {
                    if (pkUser.GetRaceType() == GAME.eCharRaceType.RACE_ELF)
                        m_eWeaponBullet = GAME.eEffectType.EFFECT_BULLET_ARROW11;
                    else if (pkUser.GetRaceType() == GAME.eCharRaceType.RACE_ELF)
                        m_eWeaponBullet = GAME.eEffectType.EFFECT_BULLET_ARROW12;
                    m_eWeaponHitEffect = GAME.eEffectType.EFFECT_HIT;
                }
            }
        }
        if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_MONSTER)
        {
            GkCharMonster pkMonster = m_pkCharBase as GkCharMonster;
            if (pkMonster != null)
            {
                pkMonster.SetBattleBoss(m_bBossChar);
                pkMonster.SetBattleAreaNum(m_nAreaNum);
                pkMonster.SetBattleID(GetBID());
                pkMonster.SetAllyType(m_eBattleCharType);
                // Revive kinds are only taken in dungeon battles; elsewhere m_nReviveChar keeps
                // the Init value 0.
                if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_DUNGEON)
                {
                    int revivechar = pkMonster.GetReviveChar();
                    // Dungeon monsters with a revive kind always revive when they have the ATB,
                    // and otherwise only 10% of the time.
                    if (revivechar > 0)
                    {
                        if (IsCharATB(512L) == true)
                            m_nReviveChar = revivechar;
                        else if (UnityEngine.Random.value > 0.9f)
                            m_nReviveChar = revivechar;
                    }
                }
                // ATB 1024 makes the monster peaceful.
                m_bPeace = IsCharATB(1024L);

                CHAR_MONSTERINFO pkCharInfo = pkMonster.GetMonsterInfo() as CHAR_MONSTERINFO;
                if (pkCharInfo != null)
                {
                    // Summons only happen in dungeons. With ATB 4112 the full table count is used;
                    // otherwise it is capped at 3 and is 0 at difficulty 1 or below. Example:
                    // CALLNUM 5 at difficulty 2 gives 3.
                    if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_DUNGEON)
                    {
                        m_nCallCharKind = pkCharInfo.CALLCHAR;
                        if (IsCharATB(4112L) == true)                        
                            m_nCallCharNum = pkCharInfo.CALLNUM;
                        else
                            m_nCallCharNum = Mathf.Min(3, (GkBattleManager.Difficulty > 1) ? pkCharInfo.CALLNUM : 0);
                    }
                    else
                    {
                        m_nCallCharKind = 0;
                        m_nCallCharNum = 0;
                    }
                    // Monster table effects override anything set above; the fallbacks at the end
                    // fill in whatever is still none.
                    m_eWeaponBullet = CharDefine.ConvertEffectType(pkCharInfo.BULLETEFFECT);
                    m_eWeaponHitEffect = CharDefine.ConvertEffectType(pkCharInfo.HITEFFECT);
                }
            }
        }
        // Falls back to the default bullet and hit effects when the weapon or table gives none.
        if (m_eWeaponBullet == GAME.eEffectType.EFFECT_NONE)
            m_eWeaponBullet = GAME.eEffectType.EFFECT_BULLET_ARROW11;
        if (m_eWeaponHitEffect == GAME.eEffectType.EFFECT_NONE)
            m_eWeaponHitEffect = GAME.eEffectType.EFFECT_HIT;
    }

    public GkCharBase GetCharBase() { return m_pkCharBase; }

    /// <summary>
    /// Reads the body without a null check, so SetCharBase must have run.
    /// </summary>
    public bool IsCharATB(long atb)
    {
        return m_pkCharBase.IsCharATB(atb);
    }


    /// <summary>
    /// Returns null when either the body or its 3D model is missing, which lets effect code give up
    /// early.
    /// </summary>
    public GameObject GetCharRootObject()
    {
        if (m_pkCharBase == null || m_pkCharBase.Get3DChar() == null)
            return null;
        return m_pkCharBase.Get3DChar().GetRootGameObject();
    }

    public int GetCharUnique()
    {
        if (m_pkCharBase == null)
            return 0;
        return m_pkCharBase.GetCharUnique();
    }

    public Vector3 GetCharPos()
    {
        if (m_pkCharBase == null)
            return Vector3.zero;
        return m_pkCharBase.GetCharPos();
    }

    private void SetCharPos(Vector3 newpos)
    {
        SetCharPos(newpos.x, newpos.y, newpos.z);
    }

    /// <summary>
    /// Writes straight to the body, with no null check.
    /// </summary>
    public void SetCharPos(float x, float y, float z)
    {
        m_pkCharBase.SetCharPos(x, y, z);
    }

    /// <summary>
    /// Projects onto the ground plane: x stays x and world z becomes y.
    /// </summary>
    public Vector2 GetChar2DPos()
    {
        Vector3 pos = GetCharPos();
        m_kChar2DPos.x = pos.x;
        m_kChar2DPos.y = pos.z;
        return m_kChar2DPos;
    }

    public string GetCharName()
    {
        if (m_pkCharBase == null)
            return string.Empty;
        return m_pkCharBase.GetCharName();
    }

    public int GetCharLevel()
    {
        if (m_pkCharBase == null)
            return 0;
        return m_pkCharBase.GetCharLevel();
    }

    /// <summary>
    /// Only the body's X bound is used as its size in reach checks.
    /// </summary>
    public float GetCharBound()
    {
        if (m_pkCharBase == null)
            return 0.0f;
        return m_pkCharBase.GetCharBoundX();
    }

    /// <summary>
    /// Clears knockback and dash, so no glide continues after a stop.
    /// </summary>
    public void CleanBattleOption()
    {
        m_bDamageAction = false;
        m_bDashAction = false;
    }
    
    public void MoveChar(float x, float y, float z)
    {
        if (m_pkCharBase != null)
            m_pkCharBase.MoveChar(x, y, z);
    }

    /// <summary>
    /// Does nothing without a body. The camera distance is reset only when a manual move was
    /// running for the local player; bSetAni decides whether the body plays its stop animation.
    /// </summary>
    public void MoveStop(bool bSetAni)
    {
        if (m_pkCharBase != null)
        {
            if (m_bCharMovingStart == true && GetBID() == 1)
                TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
            m_bMoveToTarget = false;
            m_bCharMovingStart = false;
            CleanBattleOption();
            m_pkCharBase.GetCharMove().MoveStop(bSetAni, false);
        }
    }

    /// <summary>
    /// Places the body first, then stops it with the stop animation.
    /// </summary>
    public void MoveStop(float x, float y, float z)
    {
        if (m_pkCharBase != null)
        {
            SetCharPos(x, y, z);
            MoveStop(true);
        }
    }

    /// <summary>
    /// Position corrections for PVPAI fighters only. Differences of 1 unit or less are ignored; for
    /// example a report 0.6 units away leaves the body where it is.
    /// </summary>
    public void AICharPos(float x, float y, float z)
    {
        if (IsAIChar() == false)
            return;
        if (m_pkCharBase != null)
        {
            Vector3 pos = GetCharPos();
            m_kTempPos.x = x;
            m_kTempPos.y = y;
            m_kTempPos.z = z;
            if (Vector3.Distance(pos, m_kTempPos) > 1.0f)
                SetCharPos(x, y, z);
        }
    }

    /// <summary>
    /// Unlike AICharPos and AICharMoveStop this has no PVPAI check. Any dash in progress is
    /// cancelled by the new move.
    /// </summary>
    public void AICharMove(float x, float y, float z)
    {
        if (m_pkCharBase != null)
            m_pkCharBase.MoveChar(x, y, z);

        if (m_bDashAction == true)
            m_bDashAction = false;
    }

    /// <summary>
    /// Places a PVPAI fighter and stops it, but leaves a running attack animation alone.
    /// </summary>
    public void AICharMoveStop(float x, float y, float z)
    {
        if (IsAIChar() == false)
            return;

        if (m_pkCharBase != null)
        {
            SetCharPos(x, y, z);
            if (GkCharAnimation.IsAttackAnimation(m_pkCharBase.GetCurrentAniType()) == false)
                MoveStop(false);
        }
    }

    /// <summary>
    /// 머리가슴배꼽 좌표들
    /// </summary>
    public Vector3 GetHeadPosition()
    {
        // The head, center, bottom and high points are model offsets added to the body position;
        // without a model the body position itself is returned.
        if (m_pkCharBase != null)
        {
            if (m_pkCharBase.Get3DChar() != null)
                return GetCharPos() + m_pkCharBase.Get3DChar().GetHeadPosition();
        }
        return GetCharPos();
    }

    public Vector3 GetCenterPosition()
    {
        if (m_pkCharBase != null)
        {
            if (m_pkCharBase.Get3DChar() != null)
                return GetCharPos() + m_pkCharBase.Get3DChar().GetCenterPosition();
        }
        return GetCharPos();
    }

    public Vector3 GetBottomPosition()
    {
        if (m_pkCharBase != null)
        {
            if (m_pkCharBase.Get3DChar() != null)
                return GetCharPos() + m_pkCharBase.Get3DChar().GetBottomPosition();
        }
        return GetCharPos();
    }

    public Vector3 GetHighPosition()
    {
        if (m_pkCharBase != null)
        {
            if (m_pkCharBase.Get3DChar() != null)
                return GetCharPos() + m_pkCharBase.Get3DChar().GetHighPosition();
        }
        return GetCharPos();
    }

    /// <summary>
    /// Elves shoot from the bullet point; other races ask the Gk3DCharBase model; both fall back to
    /// the body position.
    /// </summary>
    public Vector3 GetShotPosition()
    {
        if (m_pkCharBase != null)
        {
            if (m_pkCharBase.GetRaceType() == GAME.eCharRaceType.RACE_ELF)
            {
                return GetBulletPosition();
            }
            Gk3DCharBase pk3DChar = m_pkCharBase.Get3DChar() as Gk3DCharBase;
            if (pk3DChar != null)
                return pk3DChar.GetShotPosition();
        }
        return GetCharPos();
    }

    /// <summary>
    /// The model's bullet point is returned as it is, without adding the body position.
    /// </summary>
    public Vector3 GetBulletPosition()
    {
        if (m_pkCharBase != null)
        {
            if (m_pkCharBase.Get3DChar() != null)
                return m_pkCharBase.Get3DChar().GetBulletPosition();
        }
        return GetCharPos();
    }
	
	/// <summary>
    /// ATPower
    /// </summary>
    public int GetAttackPower() { return m_kBattlePower.GetAttackPower(); }
    /// <summary>
    /// DFPower
    /// </summary>
    public int GetDefensePower() { return m_kBattlePower.GetDefensePower(); }
    /// <summary>
    /// SKPower
    /// </summary>
    public int GetSkillPower() { return m_kBattlePower.GetSkillPower(); }
    /// <summary>
    /// MDEF
    /// </summary>
    public int GetMagicDefensePower() { return m_kBattlePower.GetMagicDefensePower(); }
    /// <summary>
    /// HP
    /// </summary>
    public int GetMaxHP() { return m_kBattlePower.GetMaxHP(); }
    public int GetHP() { return m_kBattlePower.GetHP(); }
    /// <summary>
    /// MP
    /// </summary>
    public int GetMaxMP() { return m_kBattlePower.GetMaxMP(); }
    public int GetMP() { return m_kBattlePower.GetMP(); }
    public int GetNeedMP(int skillneedmp) { return m_kBattlePower.GetReducedNeedMP(skillneedmp); }
    /// <summary>
    /// 이런저런 결과값
    /// </summary>
    public float GetAttackRange()
    {
        // Crazy mode adds 20% attack range.
        if (m_bCrazyMode == true)
            return m_kBattlePower.GetAttackRange() * 1.2f;
        return m_kBattlePower.GetAttackRange();
    }
    public float GetAttackInterval() { return m_kBattlePower.GetAttackInterval(); }
    public float GetSkillInterval() { return m_kBattlePower.GetSkillInterval(); }
    public float GetCriticalRate() { return m_kBattlePower.GetCriticalRate(); }
    public float GetEvasionRate() { return m_kBattlePower.GetEvasionRate(); }
    public float GetDamageTime1() { return m_kBattlePower.GetDamageTime1(); }
    public float GetDamageTime2() { return m_kBattlePower.GetDamageTime2(); }
    public int GetWeaponCriticalDamage() { return m_kBattlePower.GetCriticalDamage(); }
    public int GetAddWeaponAttack(int enemygrade) { return m_kBattlePower.GetAddWeaponAttack(enemygrade); }
    public int GetExpReward() { return m_kBattlePower.GetExpReward(); }
    public int GetGoldReward() { return m_kBattlePower.GetGoldReward(); }
    public int GetVocationGrade() { return m_kBattlePower.GetVocationGrade(); }
    public int GetCharGrade() { return m_kBattlePower.GetCharGrade(); }
    public int GetStealRate() { return m_kBattlePower.GetStealRate(); }
    public int GetDamageLevel() { return m_kBattlePower.GetDamageLevel(); }
    public int GetMinDamage() { return m_kBattlePower.GetMinDamage(); }
    /// <summary>
    /// Sum of the body's INT and LUC, 0 without a body.
    /// </summary>
    public int GetStatINTandLUC()
    {
        if (m_pkCharBase == null)
            return 0;
        return m_pkCharBase.GetINT() + m_pkCharBase.GetLUC();
    }
    
    /// <summary>
    /// Reports full HP even when HP goes above the maximum.
    /// </summary>
    public bool IsMaxHP() { return GetHP() >= GetMaxHP(); }
    /// <summary>
    /// Adds calc (negative for damage) to HP and returns the resulting HP, which SetDamage uses to
    /// detect death.
    /// </summary>
    public int UpdateHP(int calc)
    {
        return m_kBattlePower.UpdateAddHP(calc);
    }

    /// <summary>
    /// Full MP uses the same at-or-above test as IsMaxHP.
    /// </summary>
    public bool IsMaxMP() { return GetMP() >= GetMaxMP(); }
    public int UpdateMP(int calc)
    {
        return m_kBattlePower.UpdateAddMP(calc);
    }

    public void SetHP(int hp)
    {
        m_kBattlePower.SetHP(hp);
    }

    public void SetMP(int mp)
    {
        m_kBattlePower.SetMP(mp);
    }

    /// <summary>
    /// Caps both attack timers at maxinterval and clears any pending SETDELAY percent. SPORE calls
    /// it with the attack interval so a long wait is cut down.
    /// </summary>
    private void SetAttackInterval(float maxinterval)
    {
        m_fAttackDeltaTime = Mathf.Min(maxinterval, m_fAttackDeltaTime);
        m_fAttackAniTime = Mathf.Min(maxinterval, m_fAttackAniTime);
        m_nInstantIntervalPercent = 0;
    }

    /// <summary>
    /// Recomputes stats, passing bPotion through. Monsters also get a 1-second delay before they
    /// search for a target.
    /// </summary>
    public void CalcStat(bool bPotion)
    {
        m_kBattlePower.CalcStat(bPotion);
        if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_MONSTER)
            m_fStartTargetTime = 1.0f;
    }

    public void IncreaseAbility(int percent)
    {
        m_kBattlePower.IncreaseAbility(percent);
    }

    /// <summary>
    /// Removes all buffs, then applies self damage of defense + 5. After defense this is -5, and
    /// the 80..120% scaling in SetDamage turns it into -4..-6 before the remaining percents apply.
    /// </summary>
    public void ReduceAbility()
    {
        InitBuffStatus();
        SetDamage(null, GetDefensePower() + 5, false, true, null);
    }

    public void ReduceFollwer()
    {
        m_kBattlePower.ReduceFollwer();
    }

    public void SummonIncrease()
    {
        m_kBattlePower.SummonIncrease();
    }

    /// <summary>
    /// Negative percents hurt instead of healing, adding defense so the loss gets past it.
    /// Characters below level 10 heal double. Example: 20% of 1000 max HP plus LUC/2 (LUC 10) gives
    /// 205 HP.
    /// </summary>
    public bool RecoveryHPMP(int percent, bool effect)
    {
        if (percent < 0)
        {
            // Defense is added so SetDamage's min(0, defense - damage) gives back exactly -loss
            // before its random scaling. Example: -10% of 1000 max HP is 100, sent as 100 +
            // defense.
            int loss = GetMaxHP() * System.Math.Abs(percent) / 100;
            loss += GetDefensePower();
            SetDamage(this, loss, false, true, null);
            m_pkCharBase.SetAnimation(m_pkCharBase.GetIdleAnimation());
            PlayBattleUI("UI_POTION");
            return false;
        }

        // Nothing to heal: returns false without effects.
        if (IsMaxHP() && IsMaxMP())
            return false;

        // Vocation bonuses are percentage points added only from level 10 on: a messenger turns 20
        // into 22 and a cleric into 21.
        if (GetCharLevel() < 10)
        {
            percent *= 2;
            if (GetBID() == 1)
            {
                string noticestr = TSingleton<GkTextManager>.Instance.GetTextFromUI("newbiecare1");
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(noticestr);
            }
        }
        else if (m_pkCharBase.CheckEnableVocation(eCharBaseVocation.MESSANGER))
            percent += 2;
        else if (m_pkCharBase.CheckEnableVocation(eCharBaseVocation.CLERIC))
            percent += 1;

        bool bNotice = false;
        if (IsMaxHP() == false)
        {
            int calc = GetMaxHP() * percent / 100;
            if (m_pkCharBase != null)
                calc += m_pkCharBase.GetLUC()/2;
            UpdateHP(calc);
            // Only the first restored amount gets a floating number; effect is switched off so MP
            // healing does not show a second one.
            if (effect == true)
            {
                TSingleton<GkBattleManager>.Instance.PushBattleDamageCount(this, calc);
                effect = false;
                m_pkCharBase.SetAnimation(m_pkCharBase.GetIdleAnimation());
            }
            // The heal sound is reserved for the local player.
            if (GetBID() == 1)
                bNotice = true;
        }
        if (IsMaxMP() == false)
        {
            // MP gain adds half of INT instead of LUC. Example: 20% of 500 max MP with INT 30
            // gives 100 + 15 = 115.
            int calc = GetMaxMP() * percent / 100;
            if (m_pkCharBase != null)
                calc += m_pkCharBase.GetINT() / 2;
                
            UpdateMP(calc);
            if (effect == true)
            {
                TSingleton<GkBattleManager>.Instance.PushBattleDamageCount(this, calc);
            }
            if (GetBID() == 1)
                bNotice = true;
        }
        if (bNotice == true)
            PlayBattleFX("SFX_HEALUP");
        return true;
    }

    /// <summary>
    /// AI
    /// </summary>
    public void SetBattleCharAction(string charaction)
    {
        // Compares the string against each member name in order. An unknown name leaves the role
        // as it was, but the action timer is still reset.
        for (GkBattleChar.eBattleCharAction action = eBattleCharAction.NONE; action < eBattleCharAction.MAXACT; action++)
        {
            if (charaction == action.ToString())
            {
                m_eCharAction = action;
                break;
            }
        }
        // Six seconds before the new role acts, or 4 for the local player.
        SetCharActionTimer(6.0f, false);
    }
    public GkBattleChar.eBattleCharAction GetBattleCharAction() { return m_eCharAction; }
    public bool IsNoneAction() { return (m_eCharAction == GkBattleChar.eBattleCharAction.NONE); }
    public bool IsFollow() { return (m_eCharAction == GkBattleChar.eBattleCharAction.FOLLOW); }
    public bool IsLord() { return (m_eCharAction == GkBattleChar.eBattleCharAction.LORD); }
    public bool IsKing() { return (m_eCharAction == GkBattleChar.eBattleCharAction.KING); }
    public bool IsAIChar() { return (m_eCharAction == GkBattleChar.eBattleCharAction.PVPAI); }

    /// <summary>
    /// Sets a one-off delay; CheckForceAction starts one action when it runs out.
    /// </summary>
    public void SetForceActionTimer(float timer) { m_fForceActionTimer = timer; }
    /// <summary>
    /// The local player always uses a fixed 4-second action timer. Random timers pick between the
    /// given value and 10 seconds.
    /// </summary>
    public void SetCharActionTimer(float timer, bool random)
    {
        if (GetBID() == 1)
        {
            m_fCharActionTimer = 4.0f;
            return;
        }
        // Random.Range with floats can return either end, so a random timer lies between timer and
        // 10 seconds.
        if (random == false)
            m_fCharActionTimer = timer;
        else
            m_fCharActionTimer = UnityEngine.Random.Range(timer, 10.0f);
    }
    /// <summary>
    /// BossActionMove sets this to true; while true BossCharAction does nothing.
    /// </summary>
    public void SetActionControl(bool actioncontrol) { m_bActionControl = actioncontrol; }
    public bool IsActionControl() { return m_bActionControl; }


    /// <summary>
    /// Remembers the last real area, so movement AI avoids going back. Entering an area delays the
    /// first position check by 7 seconds.
    /// </summary>
    public void SetAreaNum(int areanum)
    {
        if (m_nAreaNum == areanum)
            return;
        if (m_nAreaNum > 0)
            m_nPrevAreaNum = m_nAreaNum;
        
        m_nAreaNum = areanum;
        m_fCheckCharAreaTime = 7.0f;
    }
    public int GetAreaNum() { return m_nAreaNum; }
    public bool IsUserChar() { return m_bUserChar; }
    public bool IsBossChar() { return m_bBossChar; }
    public bool IsRevivalChar() { return m_bRevivalChar; }
    /// <summary>
    /// Marks summons as already made, so the first battle start creates none.
    /// </summary>
    public void SetCallSafe() { m_bCallChar = true; }
    /// <summary>
    /// Only the local player reports the area it is heading to, and only while battle-moving; every
    /// other fighter returns 0. Followers read this in CharActionStart to trail their leader.
    /// </summary>
    public int GetMovingAreaNum()
    {
        if (GetBID() == 1)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null && pkUser.ISBattleMoving() == true)
            {
                return pkUser.GetBattleAreaNum();
            }
        }
        return 0;
    }

    /// <summary>
    /// Only bosses can be moving between areas. The local player asks the map manager; other users
    /// and monsters ask their body.
    /// </summary>
    public bool IsMovingArea()
    {
        if (IsBossChar() == false)
            return false;

        if (IsUserChar() == true)
        {
            if (GetBID() == 1)
            {
                return TSingleton<GkMapManager>.Instance.IsMovingArea();
            }
            else
            {
                GkCharUser pkUser = m_pkCharBase as GkCharUser;
                if (pkUser != null)
                {
                    return pkUser.ISBattleMoving();
                }
            }
        }
        else
        {
            GkCharMonster pkMonster = m_pkCharBase as GkCharMonster;
            if (pkMonster != null)
            {
                return pkMonster.ISBattleMoving();
            }
        }
        return false;
    }

    public void SetOldBattleStarted(bool bChange) { m_bOldBattleStarted = bChange; }
    /// <summary>
    /// Keeps the previous state for BattleEnd's run-once check. A monster's first start triggers
    /// its summons.
    /// </summary>
    public void SetBattleStarted(bool bStart)
    {
        SetOldBattleStarted(m_bBattleStarted);
        m_bBattleStarted = bStart;
        // Passes the new flag on to the body.
        if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_USER)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.SetBattleStart(bStart);
        }
        else if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_MONSTER)
        {
            GkCharMonster pkMonster = m_pkCharBase as GkCharMonster;
            if (pkMonster != null)
                pkMonster.SetBattleStart(bStart);

            // A monster's first start summons its allies; CreateCallChar itself refuses to run
            // twice.
            if (bStart == true && m_bCallChar == false)
                CreateCallChar();
        }
        if (m_bBattleStarted == false)
        {    
            m_fBattlePeaceTime = Time.time;
        }
    }
    public bool IsOldBattleStarted() { return m_bOldBattleStarted; }
    /// <summary>
    /// Reports false outside an area or during the revival hold, whatever the flag holds.
    /// </summary>
    public bool IsBattleStarted()
    {
        if (m_nAreaNum == 0)
            return false;
        if (m_nRevivalSkipFrame > 0)
            return false;
        return m_bBattleStarted;
    }

    public int GetMinimapPosIndex() { return m_nMinimapPosIndex; }
    
    public void SetFollowID(int id) { m_nFollowID = id; }
    /// <summary>
    /// Holds up to three followers, and ignores extras when full.
    /// </summary>
    public void AddFollower(int id)
    {
        // Takes the first empty slot; with all three filled the ID is dropped and the count stays
        // at 3.
        for (int i = 0; i < 3; i++)
        {
            if (m_nFollowers[i] == 0)
            {
                m_nFollowers[i] = id;
                m_nFollowerCount++;
                break;
            }
        }
    }
    public void DelFollower(int id)
    {
        for (int i = 0; i < 3; i++)
        {
            // Only the first slot holding the ID is freed, and the count drops only when one was
            // found.
            if (m_nFollowers[i] == id)
            {
                m_nFollowers[i] = 0;
                m_nFollowerCount--;
                break;
            }
        }
        // Losing the last follower weakens a character with the linked-summon ATB.
        if (m_nFollowerCount <= 0 && IsCharATB(4112L) == true)
        {
            ReduceAbility();
        }
    }
    public void FollowerAction()
    {
        if (m_nFollowerCount <= 0)
            return;
        for (int i = 0; i < 3; i++)
        {
            if (m_nFollowers[i] > 0)
            {
                // Each follower's action timer is set to 0.3 seconds so it acts soon after its
                // leader.
                GkBattleChar pkChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(m_nFollowers[i]);
                if (pkChar != null)
                    pkChar.SetCharActionTimer(0.3f, false);
            }
        }
    }
    public void FollowerRecovery()
    {
        if (m_nFollowerCount <= 0)
            return;
        for (int i = 0; i < 3; i++)
        {
            if (m_nFollowers[i] > 0)
            {
                GkBattleChar pkChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(m_nFollowers[i]);
                if (pkChar != null)
                {
                    // Heals each follower fully, then reports its HP in AI modes.
                    pkChar.RecoveryHPMP(100, true);
                    pkChar.SendAIHPInfo(null);
                }
            }
        }
    }

    /// <summary>
    /// Starts combat. In dungeons, unlinked monsters get a random head start on their first attack,
    /// shorter on harder difficulty: max(0.5, 3 - difficulty) seconds. Example: difficulty 1 gives
    /// up to 2 seconds.
    /// </summary>
    public void BattleStart()
    {
        // Runs once; a fighter already in battle is left alone.
        if (IsBattleStarted() == true)
            return;
        SetBattleStarted(true);
        // Half a second before the boss AI acts again; 4 seconds for the local player.
        SetCharActionTimer(0.5f, false);

        if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_DUNGEON && IsUserChar() == false && m_nFollowID == 0)
        {
            float advance = Mathf.Max(0.5f, 3.0f - GkBattleManager.Difficulty);
            m_fAttackDeltaTime = UnityEngine.Random.Range(0.0f, advance);
        }
        // The local player loses the move buttons, the camera switches to battle mode and any move
        // between areas is marked finished.
        if (GetBID() == 1)
        {
            CheckMoveControl(true);
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.SetBattleMoving(false);
        }
    }

    /// <summary>
    /// Leaves combat only once. For the local player it then checks the mode's clear condition,
    /// recenters, and reports the new position. Followers scatter within ±9 units.
    /// </summary>
    public void BattleEnd(GkBattleRoom battleroom)
    {
        if (IsOldBattleStarted() == true && IsBattleStarted() == false)
            return;
        SetBattleStarted(false);
        // User PVP keeps the running action timer; other modes wait 1 second, or 4 for the local
        // player.
        if (GkBattleManager.IsUserPVPMode() == false)
            SetCharActionTimer(1.0f, false);
        // All attack timers are cleared so no pending hit fires after the fight.
        m_fAttackDeltaTime = 0.0f;
        m_fAttackAniTime = 0.0f;
        m_fAttackHitTime1 = 0.0f;
        m_fAttackHitTime2 = 0.0f;

        if (GetBID() == 1 && battleroom != null)
        {
            CheckMoveControl(false);
            if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_DUNGEON)
            {
                // Dungeon ends may report a clear and drop an item, then show the area objects at
                // the room's height.
                CheckAreaClear(battleroom);

                Vector3 areacenterpos = battleroom.GetCenterPos();
                TSingleton<GkCharManager>.Instance.ShowBattleAreaObject(battleroom.GetAreaNum(), areacenterpos.y);

                // With auto skill on at the last gate area, the role becomes WARP so the next
                // action leaves the map, unless the map has ATB 262144, which sets NONE. Otherwise
                // the role goes back to ATTACK or NONE from the auto-skill flag.
                if (IsUseAutoSkill() && battleroom.IsLastGateArea() == true)
                {
                    if (TSingleton<GkMapManager>.Instance.IsCurrentMapATB(262144L) == false)
                        SetBattleCharAction("WARP");
                    else
                        SetBattleCharAction("NONE");
                }
                else
                    RefreshUseAutoSkill();
            }
            else if (GkBattleManager.IsUserPVPMode() == true)
            {
                // User PVP and AI modes report their own clear results instead.
                CheckFightingClear();
            }
            else if (GkBattleManager.IsAIMode() == true)
            {
                CheckWaveClear();
            }
            if (m_pkCharBase != null)
            {
                Vector3 areacenterpos = battleroom.GetCenterPos();
                // The local player walks back to the room center and reports that position with
                // sync 0.
                m_pkCharBase.MoveChar(areacenterpos.x, areacenterpos.y, areacenterpos.z);
                SendAICharPos(areacenterpos, 0);
            }
            // Collected skills not yet cast are dropped.
            kSkillCollectList.Clear();

            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.SetBattleMoving(false);
        }
        else if (m_nFollowID > 0 && m_pkCharBase != null)
        {
            // The random offsets are added to a copy of the center, so the room's value is
            // unchanged.
            Vector3 areacenterpos = battleroom.GetCenterPos();
            areacenterpos.x += UnityEngine.Random.Range(-9.0f, 9.0f);
            areacenterpos.z += UnityEngine.Random.Range(-9.0f, 9.0f);
            m_pkCharBase.MoveChar(areacenterpos.x, areacenterpos.y, areacenterpos.z);
            SendAICharPos(areacenterpos, 0);
        }
    }

    /// <summary>
    /// disable true turns off all four move directions and puts the camera in battle mode; false
    /// lets the dialog decide which moves are available again and ends camera battle mode.
    /// </summary>
    private void CheckMoveControl(bool disable)
    {
        MoveControlDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
        if (pkDlg != null)
        {
            if (disable == false)
                pkDlg.SetAvailableMove();
            else
                pkDlg.SetAvailable(false, false, false, false);
        }

        MapCameraController pkCameraController = TSingleton<GkMapManager>.Instance.GetCameraController();
        if (pkCameraController != null)
            pkCameraController.SetBattleStarted(disable);
    }

    /// <summary>
    /// An area counts as cleared only if something was killed and no enemies are left. In that case
    /// allies may recover, rewards are reported, and half the time the map drops an item. The kill
    /// count is always reset.
    /// </summary>
    private void CheckAreaClear(GkBattleRoom battleroom)
    {
        if (TSingleton<GkBattleManager>.Instance.GetEnemyKillCount() > 0)
        {
            // The enemy count is relative to this fighter's side.
            if (battleroom != null && battleroom.GetEnemyCharCount(m_eBattleCharType) <= 0)
            {
                // RecoveryAllyChar runs only when the room's ally type differs from the local
                // player's side.
                if (battleroom.GetRoomAllyType() != GkBattleManager.MyCharType)
                    battleroom.RecoveryAllyChar(m_eBattleCharType, 3);
                BattleRewardDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
                if (kDlg != null)
                    kDlg.SendPacketRewardInfo();

                float fItem = UnityEngine.Random.value;
                if (fItem > 0.5f)
                {
                    // The item roll reuses the first random value to seed a second generator.
                    // Example: fItem 0.6 gives seed 120 + 12000.
                    int randseed = (int)(fItem * 200.0f) + (int)(fItem * 20000.0f);
                    System.Random myRandom = new System.Random(randseed);
                    float rand = (float)myRandom.NextDouble();
                    GkMapBase mapdata = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
                    if (mapdata != null)
                    {
                        int dropitem = 0;
                        int dropcount = 0;
                        int deductgold = 0;
                        // GetDropItem fills the item, count and gold to deduct from the seeded
                        // roll and returns whether anything dropped.
                        if (mapdata.GetDropItem(ref dropitem, ref dropcount, ref deductgold, rand) == true)
                        {
                            TSingleton<GkItemManager>.Instance.GiveItem(dropitem, dropcount, GAME.eItemUpdateType.ITEMUPDATE_BATTLEREWARD, deductgold);
                            TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_GetItem");
                        }
                    }
                }
                // A boss room marks the boss clear with slow motion; any other room reports a
                // normal dungeon clear.
                if (battleroom.GetRoomMode() == GAME.eBattleRoomMode.BATTLEROOM_BOSS)
                {
                    TSingleton<GkBattleManager>.Instance.SetBossClear();
                    TSingleton<GameClient>.Instance.SetGameSlowMotion();
                }
                else
                {
                    TSingleton<GkBattleManager>.Instance.SetDungeonClear();
                }
                // The fighter plays Stay2 and the camera plays its clear animation.
                m_pkCharBase.SetAnimation(GAME.eCharAniType.Stay2);
                TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraPosition");
            }
        }
        // The reset runs whether or not the area cleared, so kills never count toward a later
        // area.
        TSingleton<GkBattleManager>.Instance.SetEnemyKillCount(0);
    }
    /// <summary>
    /// Sends the fight result only when something was killed and the fight has no enemies left.
    /// </summary>
    private void CheckFightingClear()
    {
        if (TSingleton<GkBattleManager>.Instance.GetEnemyKillCount() > 0)
        {
            // Returning here while enemies remain also skips the kill-count reset at the end, so
            // the count carries into the next check.
            if (TSingleton<GkBattleManager>.Instance.GetBattleEnemyCount() > 0)
                return;
            
            if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_FIGHT)
            {
                // Example: a roll of 42 is raised to 43 before sending.
                int fightrand = UnityEngine.Random.Range(0, 100);
                // A fight win is always reported with an odd number. DeleteChar reports a loss
                // with an even one.
                if (fightrand % 2 == 0)
                    fightrand += 1;
                
                SOCKET_FIGHT_RESULT_REQ kPacket = new SOCKET_FIGHT_RESULT_REQ();
                kPacket.fight = fightrand;
                TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_FIGHT_RESULT_REQ, kPacket);
            }
        }
        TSingleton<GkBattleManager>.Instance.SetEnemyKillCount(0);
    }
    private void CheckWaveClear()
    {
        if (TSingleton<GkBattleManager>.Instance.GetEnemyKillCount() > 0)
        {
            // As in CheckFightingClear, enemies left means an early return that keeps the kill
            // count.
            if (TSingleton<GkBattleManager>.Instance.GetBattleEnemyCount() > 0)
                return;
            
            // Only wave mode sends a clear; other AI modes just reset the count.
            if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_WAVE)
            {
                SOCKET_WAVE_CLEAR_REQ kPacket = new SOCKET_WAVE_CLEAR_REQ();
                kPacket.cuid = TSingleton<GameClient>.Instance.CharUnique;
                TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_CLEAR_REQ, kPacket);
            }
        }
        TSingleton<GkBattleManager>.Instance.SetEnemyKillCount(0);
    }

    /// <summary>
    /// Only bosses show on the minimap. A slot is taken the first time, and later calls move it.
    /// </summary>
    public void SetMinimapPos(int toarea)
    {
        if (m_bBossChar == false)
            return;

        if (m_pkCharBase == null)
            return;

        // PVPAI fighters that are not users get no minimap slot.
        if (IsUserChar() == false && IsAIChar() == true)
            return;

        MiniMapDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MINIMAP_DLG) as MiniMapDlg;
        if (kDlg != null)
        {
            bool bPosUpdate = true;
            if (m_nMinimapPosIndex < 0)
            {
                string racestr = m_pkCharBase.GetCharRace();
                // Enemy monsters in a boss room use the BOSS race key instead of their own.
                if (m_eBattleCharType == GAME.eBattleCharType.ENEMY && IsUserChar() == false)
                {
                    GkBattleRoom battleroom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(m_nAreaNum);
                    if (battleroom != null && battleroom.GetRoomMode() == GAME.eBattleRoomMode.BATTLEROOM_BOSS)
                        racestr = "BOSS";
                }

                // The first placement takes a slot and passes the update flag as false; later
                // calls pass true.
                m_nMinimapPosIndex = kDlg.GetPosIndex(m_eBattleCharType, m_nBattleID, racestr);
                bPosUpdate = false;
            }
            
            // toarea 0 means the current area.
            if (toarea == 0)
                toarea = m_nAreaNum;

            GkMapAreaInfo mapareainfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfo(toarea);
            if (mapareainfo != null)
            {
                // Allies and enemies go through different setters of the dialog.
                if (m_eBattleCharType == GAME.eBattleCharType.ALLY)
                    kDlg.SetCharAreaPos(m_nMinimapPosIndex, mapareainfo.GetAreaPosX(), mapareainfo.GetAreaPosY(), bPosUpdate);
                else
                    kDlg.SetEnemyAreaPos(m_nMinimapPosIndex, mapareainfo.GetAreaPosX(), mapareainfo.GetAreaPosY(), bPosUpdate);
            }
        }
    }

    public void MoveStartToTarget(Vector3 tpos)
    {
        // No manual move during knockback, a dash or a movement block, or when dead.
        if (m_bDamageAction == true)
            return;
        if (m_bDashAction == true)
            return;
        if (m_bPreventMoving == true)
            return;
        if (GetHP() <= 0)
            return;

        // Only user bodies can take manual moves.
        GkCharUser pkUser = m_pkCharBase as GkCharUser;
        if (pkUser == null)
            return;

        // A move between areas already in progress takes priority.
        if (pkUser.ISBattleMoving() == true)
            return;

        if (IsAIChar() == false)
        {
            Vector3 areacenter = TSingleton<GkMapManager>.Instance.GetAreaCenterPos();
            float areasize = TSingleton<GkMapManager>.Instance.GetCurrentMapAreaSize();
            // A manual move target is pulled inward so it stays 5 units inside the area edge. This
            // is skipped for AI characters, whose positions come from the network.
            float moveover = Vector3.Distance(tpos, areacenter) - areasize / 2.0f + 5.0f;
            // Example: area size 40 gives a 20-unit half width; a target 22 units from the center
            // gives moveover 22 - 20 + 5 = 7 and ends 15 units out.
            if (moveover > 0.0f)
            {
                Vector3 dir = areacenter - tpos;
                dir.Normalize();
                tpos += dir * moveover;
            }
        }
        // Starting to move cancels pending hits, so a swing does not land after the character has
        // left.
        if (IsAttacking() == true)
        {
            m_fAttackHitTime1 = 0.0f;
            m_fAttackHitTime2 = 0.0f;
        }

        // The body starts walking and the goal is reported with sync 0.
        pkUser.MoveStartToTarget(tpos);
        SendAICharPos(tpos, 0);

        // Update now watches this move and gives it up after 9 seconds.
        m_bCharMovingStart = true;
        m_fCharMovingTime = m_fCharDeltaTime;
        TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(true);
    }

    /// <summary>
    /// A body that is not a user counts as not moving, which ends a manual move on the next frame.
    /// </summary>
    private bool CheckCharMoving()
    {
        GkCharUser pkUser = m_pkCharBase as GkCharUser;
        if (pkUser == null)
            return false;

        return pkUser.GetCharMove().IsMoving();
    }

    /// <summary>
    /// Stops the body only when a manual move is running, but always clears the move state.
    /// </summary>
    private void StopCharMoving()
    {
        if (m_bCharMovingStart == true)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.GetCharMove().MoveStop(true, false);
            if (GetBID() == 1)
                TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
        }
        m_bCharMovingStart = false;
        m_fCharMovingTime = 0.0f;

    }

    /// <summary>
    /// Switching off hides the aura and returns the spotlight to white; switching on clears any
    /// debuff, shows the aura and turns the spotlight red. Only user bodies have a spotlight.
    /// </summary>
    public void SetCrazyMode(bool bUseCrazy)
    {
        m_bCrazyMode = bUseCrazy;
        if (m_bCrazyMode == false)
        {
            InitCrazyEffect();
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.SetSpotLightColor(Color.white);
        }
        else
        {
            InitDeBuffStatus();
            PushCrazyEffect();
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.SetSpotLightColor(Color.red);

            
        }
    }
    public bool IsCrazyMode() { return m_bCrazyMode; }
    
    /// <summary>
    /// Runs once loading is done. It counts this character as loaded and sets up HP bars, versus
    /// markers, starting buffs and the minimap.
    /// </summary>
    private void OnReadyToAction()
    {
        // Update calls this every frame until loaded, so this check keeps the setup to the single
        // ready frame.
        if (m_bLoadCompleted == true)
        {
            TSingleton<GkBattleManager>.Instance.AddLoadCompleteCount(1);
            // The local player and every PVP fighter hide the overhead HP bar.
            if (GetBID() == 1 || GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_PVP)
            {
                m_pkCharBase.SetHPBarControl(false);
            }
            else
            {
                // Followers show grade 0; others show their random grade.
                if (m_eCharAction == GkBattleChar.eBattleCharAction.FOLLOW)
                    m_pkCharBase.SetCharHPBar(GetMaxHP(), GetHP(), GetMaxMP(), GetMP(), 0);
                else
                    m_pkCharBase.SetCharHPBar(GetMaxHP(), GetHP(), GetMaxMP(), GetMP(), m_kBattlePower.GetRandomGrade());
            }
            if (GkBattleManager.IsBattleVSMode() == true)
            {
                string CommanderSignForUI = string.Empty;
                // Only LORD and KING send a sign, which is their role name; others send an empty
                // string.
                if (IsLord() == true || IsKing() == true)
                    CommanderSignForUI = m_eCharAction.ToString();
                m_pkCharBase.SetBattleAllyInfo(GetBattleCharType(), CommanderSignForUI);
            }

            // Starting buffs and the minimap position are applied once, when the body becomes
            // ready.
            SetSkillBuffStatus();
            SetMinimapPos(GetAreaNum());
        }
    }

    private void BossCharAction(GkBattleRoom pkBattleRoom)
    {
        if (pkBattleRoom == null)
            return;

        // Only bosses move between areas on their own.
        if (m_bBossChar == false)
            return;

        // Paused while a move between areas is still under way.
        if (m_bActionControl == true)
            return;

        // A forced timer replaces the regular countdown while it runs.
        if (CheckForceAction(pkBattleRoom) == true)
            return;

        // The boss AI acts each time its timer runs out. Force-action and external action control
        // both pause it.
        m_fCharActionTimer -= Time.deltaTime;
        if (m_fCharActionTimer > 0.0f)
            return;

        // In versus mode a non-user boss stays in its own tree area until it is at full HP. User
        // characters never leave it through this AI.
        if (GkBattleManager.IsBattleVSMode() == true && pkBattleRoom.IsTreeArea(m_eBattleCharType) == true)
        {
            // Tree-area fighters re-check every 5 seconds; anywhere else the next check falls
            // 2..10 seconds away.
            SetCharActionTimer(5.0f, false);
            if (m_bUserChar == true)
                return;
            // A monster leaves the tree area only at full HP.
            if (GetHP() < GetMaxHP())
                return;
        }
        else
            SetCharActionTimer(2.0f, true);
        if (m_nAreaNum > 0)
        {
            // The enemy count is relative to this fighter's side.
            int enemycount = pkBattleRoom.GetEnemyCharCount(m_eBattleCharType);
            // While enemies remain in the area, the boss re-checks every 0.1 seconds and does not
            // move.
            if (enemycount > 0)
            {
                SetCharActionTimer(0.1f, false);
                return;
            }
        }

        CharActionStart(pkBattleRoom);
    }

    /// <summary>
    /// Returns true while a forced timer runs, which keeps the normal countdown from advancing.
    /// </summary>
    private bool CheckForceAction(GkBattleRoom pkBattleRoom)
    {
        if (m_fForceActionTimer <= 0.0f)
            return false;

        m_fForceActionTimer -= Time.deltaTime;
        // The forced action happens only on the frame the timer crosses zero.
        if (m_fForceActionTimer <= 0.0f)
            CharActionStart(pkBattleRoom);
        return true;
    }

    private void CharActionStart(GkBattleRoom pkBattleRoom)
    {
        if (m_bUserChar == false)
        {
            // Monster roles: WAITING and KING never move on their own.
            if (m_eCharAction == GkBattleChar.eBattleCharAction.WAITING ||
                m_eCharAction == GkBattleChar.eBattleCharAction.KING)
            {
                return;
            }
            // MOVING wanders to a random neighbouring area.
            if (m_eCharAction == GkBattleChar.eBattleCharAction.MOVING)
            {
                int dircount = GetMoveActionDirCount();
                if (dircount == 0)
                    return;
                DecideRandomDirMove(dircount);
            }
            else if (m_eCharAction == GkBattleChar.eBattleCharAction.ATTACK || m_eCharAction == GkBattleChar.eBattleCharAction.LORD)
            {
                int dircount = GetMoveActionDirCount();
                if (dircount == 0)
                    return;
                
                // When the room's ally type is this fighter's side it pushes toward its attack
                // direction; otherwise it wanders randomly.
                if (m_eBattleCharType == pkBattleRoom.GetRoomAllyType())
                    DecideAttackDirMove();
                else
                    DecideRandomDirMove(dircount);
            }
            else if (m_eCharAction == GkBattleChar.eBattleCharAction.FOLLOW)
            {
                // Followers move only when the leader is heading to a different area; a leader
                // farther away than the map size makes the follower warp instead of walk.
                if (m_pkFollowChar == null)
                    m_pkFollowChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(m_nFollowID);
                if (m_pkFollowChar != null)
                {
                    int followarea = m_pkFollowChar.GetMovingAreaNum();
                    if (followarea > 0 && followarea != GetAreaNum())
                    {
                        bool bWarp = false;
                        if (Vector3.Distance(m_pkFollowChar.GetCharPos(), GetCharPos()) > pkBattleRoom.GetMapSize())
                            bWarp = true;
                        BossActionMove(followarea, bWarp);
                    }
                }
                // The follow check repeats every 5 seconds.
                SetCharActionTimer(5.0f, false);
            }
        }
        else
        {
            // User roles: FIGHT moves like ATTACK and LORD.
            if (m_eCharAction == GkBattleChar.eBattleCharAction.ATTACK ||
                m_eCharAction == GkBattleChar.eBattleCharAction.LORD ||
                m_eCharAction == GkBattleChar.eBattleCharAction.FIGHT)
            {
                int dircount = GetMoveActionDirCount();
                if (dircount == 0)
                    return;
                
                if (m_eBattleCharType == pkBattleRoom.GetRoomAllyType())
                {
                    // While a loading page shows, the decision waits 8 seconds.
                    if (TSingleton<GkUIManager>.Instance.IsShowLoadingPage() == true)
                    {
                        SetCharActionTimer(8.0f, false);
                        return;
                    }

                    // Body ID 1 wanders randomly inside its own side's tree area; otherwise it
                    // pushes toward its attack direction.
                    if (m_pkCharBase.GetID() == 1 && pkBattleRoom.IsTreeArea(GkBattleManager.MyCharType) == true)
                        DecideRandomDirMove(dircount);
                    else
                        DecideAttackDirMove();
                }
                else
                    DecideRandomDirMove(dircount);
            }
            else if (m_eCharAction == GkBattleChar.eBattleCharAction.FOLLOW)
            {
                if (m_pkFollowChar == null)
                    m_pkFollowChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(m_nFollowID);
                if (m_pkFollowChar != null)
                {
                    int followarea = m_pkFollowChar.GetMovingAreaNum();
                    if (followarea > 0 && followarea != GetAreaNum())
                    {
                        bool bWarp = false;
                        if (Vector3.Distance(m_pkFollowChar.GetCharPos(), GetCharPos()) > pkBattleRoom.GetMapSize())
                            bWarp = true;
                        BossActionMove(followarea, bWarp);
                    }
                }
                SetCharActionTimer(5.0f, false);
            }
            else if (m_eCharAction == GkBattleChar.eBattleCharAction.WARP)
            {
                // WARP applies only to the local player at the last gate area.
                if (GetBID() != 1)
                    return;
                if (pkBattleRoom.IsLastGateArea() == false)
                    return;

                // Hides the move buttons before leaving.
                MoveControlDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
                if (kDlg != null && kDlg.IsShow() == true)
                    kDlg.SetShow(false);

                int mapindex = pkBattleRoom.GetGateMapIndex();
                MAP_INFO mapinfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(mapindex.ToString());
                if (mapinfo == null)
                    return;

                // A gate map with ATB 524288 needs a key item: the player is told which item and
                // how many, and auto skill is switched off and saved as off. No scene change
                // happens on this path.
                if (mapinfo.IsATB(524288L) == true)
                {
                    GkItemInfo keyiteminfo = TSingleton<GkItemManager>.Instance.GetItemInfo(mapinfo.NEEDKEYTYPE);
                    if (keyiteminfo == null)
                        return;
                    string noticemessage = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("needbadge"), TSingleton<GkTextManager>.Instance.GetTextFromItem(keyiteminfo.GetItemName()), mapinfo.NEEDKEYNUM);
                    string movemapindex = mapinfo.MAPINDEX.ToString();
                    TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(noticemessage, movemapindex, eUIButtonEvent.UIBTNEVENT_NEEDBADGE);
                    PlayerPrefs.SetInt("SaveAutoSkillUse", 0);
                    if (pkAutoSkillDlg != null)
                        pkAutoSkillDlg.SetUseAuto();
                }
                else
                {
                    // Otherwise the target map is stored and the scene changes by map index: 1
                    // opens the tree-of-life scene, 2 to 5 the village, any other index a dungeon.
                    TSingleton<GkMapManager>.Instance.SetTargetMapIndex(mapindex);
                    switch (mapindex)
                    {
                        case 1:
                            TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_TREE_OF_LIFE);
                            break;
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                            TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
                            break;
                        default:
                            TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_DUNGEON);
                            break;
                    }
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_WARP");
                }
            }
        }
    }

    /// <summary>
    /// Fills m_nDirAreaNum in right, left, up, down order and counts the neighbouring areas. For
    /// the local player with several exits, it keeps only an exit that has enemies, or removes the
    /// area it came from.
    /// </summary>
    private int GetMoveActionDirCount()
    {
        GkMapBase mapdata = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
        if (mapdata == null)
            return 0;

        // Counts exits whose area number is above 0.
        int dircount = 0;
        m_nDirAreaNum[0] = mapdata.GetMoveAreaNum(m_nAreaNum, Vector2.right);
        if (m_nDirAreaNum[0] > 0)
            dircount++;
        m_nDirAreaNum[1] = mapdata.GetMoveAreaNum(m_nAreaNum, Vector2.left);
        if (m_nDirAreaNum[1] > 0)
            dircount++;
        m_nDirAreaNum[2] = mapdata.GetMoveAreaNum(m_nAreaNum, Vector2.up);
        if (m_nDirAreaNum[2] > 0)
            dircount++;
        m_nDirAreaNum[3] = mapdata.GetMoveAreaNum(m_nAreaNum, Vector2.down);
        if (m_nDirAreaNum[3] > 0)
            dircount++;

        // Only the local player's character takes this path, so it follows its own side's fights.
        if (m_pkCharBase.GetID() == 1 && dircount > 1)
        {
            int startdir = UnityEngine.Random.Range(0, 4);
            int addind = 0;
            for (int i = 0; i < m_nDirAreaNum.Length; i++)
            {
                if (dircount <= 1)
                    break;
                addind = startdir + i;                
                // This wraps to 0 instead of taking the index modulo 4. For startdir 3, the order
                // checked is 3, 0, 0, 0.
                if (addind >= 4)
                    addind = 0;
                if (m_nDirAreaNum[addind] > 0)
                {
                    GkBattleRoom battleroom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(m_nDirAreaNum[addind]);
                    if (battleroom != null && battleroom.GetEnemyCharCount(GkBattleManager.MyCharType) > 0)
                    {
                        for (int j = 0; j < m_nDirAreaNum.Length; j++)
                        {
                            if (j == addind)
                                continue;
                            m_nDirAreaNum[j] = 0;
                        }
                        dircount = 1;
                        break;
                    }
                    else if (m_nPrevAreaNum == m_nDirAreaNum[addind])
                    {
                        m_nDirAreaNum[addind] = 0;
                        dircount--;
                    }
                }
            }
        }
        // May return 0, which makes every caller skip the move.
        return dircount;
    }

    /// <summary>
    /// Picks the randint-th available exit. When that exit is the area it came from, it skips it
    /// once and tries the next one.
    /// </summary>
    private void DecideRandomDirMove(int dircount)
    {
        // Example: exits [7, 0, 9, 4] with dircount 3 and a roll of 1 pass area 7, land on area 9
        // and move there; if 9 is the previous area it is forgotten and area 4 is taken instead.
        // If the skipped exit was the last one, no move happens.
        int randintex = UnityEngine.Random.Range(0, dircount);
        int dirindex = 0;
        int topostatus = 0;
        for (int i = 0; i < m_nDirAreaNum.Length; i++)
        {
            topostatus = m_nDirAreaNum[i];
            if (topostatus > 0)
            {
                if (randintex <= dirindex)
                {
                    if (m_nPrevAreaNum == topostatus)
                    {
                        m_nPrevAreaNum = 0;
                        continue;
                    }
                    // Body ID 1 moves through the move dialog; others move straight toward the
                    // area number.
                    if (m_pkCharBase.GetID() == 1)
                        MyActionMove((GAME.eMapAreaDirType)i);
                    else
                        BossActionMove(topostatus, false);
                    break;
                }
                else
                    dirindex++;
            }
        }
    }

    /// <summary>
    /// Tries the preferred attack direction first, then the three other directions in the order set
    /// up in SetBattleCharInfo.
    /// </summary>
    private void DecideAttackDirMove()
    {
        // The preferred direction is used without checking the previous area.
        if (m_nDirAreaNum[(int)m_eAttackAreaDir] > 0)
        {
            if (m_pkCharBase.GetID() == 1)
                MyActionMove(m_eAttackAreaDir);
            else
                BossActionMove(m_nDirAreaNum[(int)m_eAttackAreaDir], false);
        }
        else
        {
            int topostatus = 0;
            for (int i = 0; i < m_eCanDirType.Length; i++)
            {
                topostatus = m_nDirAreaNum[(int)m_eCanDirType[i]];
                if (topostatus > 0)
                {
                    // A fallback that leads back to the previous area is skipped once and the
                    // memory cleared.
                    if (m_nPrevAreaNum == topostatus)
                    {
                        m_nPrevAreaNum = 0;
                    }
                    else
                    {
                        if (m_pkCharBase.GetID() == 1)
                            MyActionMove(m_eCanDirType[i]);
                        else
                            BossActionMove(topostatus, false);
                        break;
                    }
                }
            }
        }
    }
    private void MyActionMove(GAME.eMapAreaDirType movedir)
    {
        // Maps the area direction to a 2D step and passes it to the move-control dialog instead of
        // moving the body itself.
        Vector2 dir = Vector2.zero;
        switch (movedir)
        {
            case GAME.eMapAreaDirType.AREADIR_EAST:
                dir = Vector2.right;
                break;
            case GAME.eMapAreaDirType.AREADIR_WEST:
                dir = Vector2.left;
                break;
            case GAME.eMapAreaDirType.AREADIR_NORTH:
                dir = Vector2.up;
                break;
            case GAME.eMapAreaDirType.AREADIR_SOUTH:
                dir = Vector2.down;
                break;
        }
        if (dir.Equals(Vector2.zero) == false)
        {
            MoveControlDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
            if (kDlg != null)
                kDlg.MoveAction(dir);
        }
    }

    /// <summary>
    /// Moves the character toward another area's center. Unless it is following, it does not enter
    /// a room already cleared. A warp stops the current movement, and the character joins the new
    /// room at once. Otherwise it only leaves the old room.
    /// </summary>
    private void BossActionMove(int toareanum, bool bWarp)
    {
        // A move to the current area does nothing.
        if (m_nAreaNum == toareanum)
            return;

        // Non-user fighters outside FOLLOW do not enter a cleared room.
        if (m_bUserChar == false && m_eCharAction != GkBattleChar.eBattleCharAction.FOLLOW)
        {
            GkBattleRoom battleroom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(toareanum);
            if (battleroom != null && battleroom.GetRoomMode() == GAME.eBattleRoomMode.EMBT_CLEARED)
                return;
        }

        Vector3 toAreaCenterPos = TSingleton<GkMapManager>.Instance.GetAreaCenterPos(toareanum);
        // The goal height comes from a raycast at the area center's x and z.
        Vector3 targetpos = TSingleton<GameClient>.Instance.GetRaycastPos(toAreaCenterPos.x, toAreaCenterPos.z);
        // Other characters stop 5 units short with a random ±5 spread, so a group does not stack
        // on one point.
        if (m_nBattleID != 1)
        {
            Vector3 todir = targetpos - GetCharPos();
            todir.Normalize();
            targetpos -= todir * 5;
            targetpos.x += UnityEngine.Random.Range(-5.0f, 5.0f);
            targetpos.z += UnityEngine.Random.Range(-5.0f, 5.0f);
        }
        // The map manager performs the move between areas, walking or warping.
        TSingleton<GkMapManager>.Instance.MoveAreaTargetPos(m_nAreaNum, toareanum, targetpos, m_pkCharBase, bWarp);

        // PVP reports the goal with the new area; wave mode reports only the area.
        if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_PVP)
        {
            SendAICharPos(targetpos, 0, toareanum);
        }
        else if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_WAVE)
        {
            SendAICharArea(toareanum);
        }

        // Targets are tied to an area, so the target is cleared before leaving.
        DeleteBattleTarget();
        if (bWarp == true)
        {
            if (m_bCharMovingStart == true && GetBID() == 1)
                TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
            m_bMoveToTarget = false;
            m_bCharMovingStart = false;
            CleanBattleOption();
            if (m_pkCharBase != null)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
        }
        // Stops BossCharAction from choosing another move while this one is in progress.
        SetActionControl(true);

        // The fighter leaves its old room now; only a warp joins the new room here.
        GkBattleRoom kOldBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(m_nAreaNum);
        if (kOldBattleRoom != null)
            kOldBattleRoom.LeaveBattleRoom(this);
        if (bWarp == true)
        {
            GkBattleRoom kNewBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(toareanum);
            if (kNewBattleRoom != null)
                kNewBattleRoom.JoinBattleRoom(this);
        }
        // Moves the minimap marker to the destination area.
        SetMinimapPos(toareanum);
    }

    private void DamageAction()
    {
        // Knockback cancels a manual move and stops the body without changing the animation.
        if (m_bCharMovingStart == true)
        {
            if (GetBID() == 1)
                TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
            m_bCharMovingStart = false;
            m_fCharMovingTime = 0.0f;
        }
        if (m_pkCharBase != null)
            m_pkCharBase.GetCharMove().MoveStop(false, false);
        // Knockback glides toward m_kDamagePos at 12×deltaTime per frame, and snaps in place once
        // within 1 unit.
        Vector3 damagepos = Vector3.Lerp(GetCharPos(), m_kDamagePos, Time.deltaTime * 12.0f);
        if (Vector3.Distance(m_kDamagePos, damagepos) < 1.0f)
        {
            damagepos = m_kDamagePos;
            m_bDamageAction = false;
        }
        // Until the snap, the glide slows as the distance shrinks, since each frame covers a
        // fraction of what is left.
        SetCharPos(damagepos.x, damagepos.y, damagepos.z);
    }

    /// <summary>
    /// Every half second, a character that is not changing area is snapped back when it is more
    /// than 20 units outside its area, or off the ground height. The snap is sent out with sync
    /// code 1.
    /// </summary>
    private void CheckBattleCharPos(Vector3 centerpos, float mapsize, int area)
    {
        m_fCheckCharAreaTime -= Time.deltaTime;
        if (m_fCheckCharAreaTime < 0.0f)
        {
            // No correction while moving between areas.
            if (IsMovingArea() == false)
            {
                Vector3 charpos = GetCharPos();
                if (Vector3.Distance(charpos, centerpos) > mapsize / 2.0f + 20.0f)
                {
                    // centerpos is a copy, so raising it by 1 unit leaves the room's value alone;
                    // the body is placed just above the center and the snap is reported with sync
                    // 1.
                    centerpos.y += 1f;
                    MoveStop(centerpos.x, centerpos.y, centerpos.z);
                    SendAICharPos(centerpos, 1);
                    charpos = centerpos;
                }

                // Height is corrected too: more than 1 unit above or below the center puts the
                // body 1 unit above it. After a snap this check sees no difference.
                if (Mathf.Abs(charpos.y - centerpos.y) > 1.0f)
                {                 
                    charpos.y = centerpos.y + 1.0f;
                    SetCharPos(charpos.x, charpos.y, charpos.z);
                }
            }
            // The timer resets whether or not a correction happened.
            m_fCheckCharAreaTime = 0.5f;
        }
    }

    public void SetUseAutoSkill(bool bUse)
    {
        bUseAutoSkill = bUse;
        // In dungeons auto skill also switches the role, which resets the action timer.
        if (GkBattleManager.BattleMode == GAME.eBattleMode.BATTLEMODE_DUNGEON)
        {
            if (bUseAutoSkill == true)
                SetBattleCharAction("ATTACK");
            else
                SetBattleCharAction("NONE");
        }
    }
    public bool IsUseAutoSkill() { return bUseAutoSkill; }
    public void RefreshUseAutoSkill()
    {
        // Reapplies the current flag, restoring the ATTACK or NONE role in dungeons.
        SetUseAutoSkill(bUseAutoSkill);
    }

    /// <summary>
    /// -1 means no reservation.
    /// </summary>
    private void InitReserveSkillID() { nReservedSkillID = -1; }
    public void SetReserveSkillID(int skillid) { nReservedSkillID = skillid; }

    private void PushDashEffect()
    {
        // Needs both a model root and a target, since the effect faces from one toward the other.
        GameObject pkRoot = GetCharRootObject();
        if (pkRoot == null)
            return;
        if (m_pkBattleTargetChar == null)
            return;
        // The dash effect starts 3 units ahead of the body's center toward the target, takes the
        // body's rotation and lasts 1.2 seconds.
        Vector3 pos = GetCenterPosition();
        Vector3 dir = m_pkBattleTargetChar.GetCharPos() - GetCharPos();
        dir.Normalize();
        pos += dir * 3.0f;
        GkEffectBase pkEffect = TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_DASHMELEE, pos);
        if (pkEffect != null)
        {
            pkEffect.SetLifeTime(1.2f);
            GameObject pkEffectObject = pkEffect.GetEffectObject();
            if (pkEffectObject != null)
            {
                Vector3 charang = pkRoot.transform.rotation.eulerAngles;
                pkEffectObject.transform.rotation = Quaternion.Euler(charang);
            }
        }
        // The body runs during the dash; a move mark is added unless optimization is on.
        m_pkCharBase.SetAnimation(GAME.eCharAniType.Run1);

        if (TSingleton<GameClient>.Instance.IsOptimize() == false)
            TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_MOVEMARK, GetCharPos());
    }

    private void InitCrazyEffect()
    {
        if (m_pkCrazyEffect == null)
            return;
        m_pkCrazyEffect.SetActive(false);
    }
    private void PushCrazyEffect()
    {
        // The aura is created once, 0.2 units under the model's bottom point and attached to the
        // root; later calls only show it.
        if (m_pkCrazyEffect == null)
        {
            GameObject pkRoot = GetCharRootObject();
            if (pkRoot == null)
                return;
            Vector3 pos = m_pkCharBase.Get3DChar().GetBottomPosition();
            pos.y -= 0.2f;
            m_pkCrazyEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.CHAR_AIR, pkRoot, pos, 1);
        }
        else
            m_pkCrazyEffect.SetActive(true);
    }

    /// <summary>
    /// Runs once per frame while in battle. The two pending hit timers are resolved first, and a
    /// fired timer is set to -1 so it never fires twice. The attack timers then count down.
    /// </summary>
    private void DecideAttack(float deltatime)
    {
        // One random value serves both pending hits and the attack or skill decision of this
        // frame.
        float randval = UnityEngine.Random.value;
        if (m_fAttackHitTime1 > 0.0f)
        {
            m_fAttackHitTime1 -= deltatime;
            if (m_fAttackHitTime1 <= 0.0f)
            {
                if (m_bRangeAttack == true)
                    RangeHitProcess(randval);
                else
                    MeleeHitProcess(randval);
                // -1 marks the hit as done; IsAttacking only counts values above 0.
                m_fAttackHitTime1 = -1.0f;
            }
        }
        if (m_fAttackHitTime2 > 0.0f)
        {
            m_fAttackHitTime2 -= deltatime;
            if (m_fAttackHitTime2 <= 0.0f)
            {
                if (m_bRangeAttack == true)
                    RangeHitProcess(randval);
                else
                    MeleeHitProcess(randval);
                m_fAttackHitTime2 = -1.0f;
            }
        }

        // Both timers run down before the cooldown check, so the animation time also goes negative
        // while waiting.
        m_fAttackAniTime -= deltatime;
        m_fAttackDeltaTime -= deltatime;
        if (m_fAttackDeltaTime > 0.0f)
            return;

        // AI-controlled characters only carry out the dash glide here. Their attacks arrive from
        // the network.
        if (GkBattleManager.IsAIMode() == true && IsAIChar() == true)
        {
            if (m_bDashAction == true)
            {
                Vector3 dashpos = Vector3.Lerp(GetCharPos(), m_kDashPos, Time.deltaTime * 7.0f);
                if (Vector3.Distance(m_kDashPos, dashpos) < 1.0f)
                {
                    dashpos = m_kDashPos;
                    m_bDashAction = false;
                }
                SetCharPos(dashpos.x, dashpos.y, dashpos.z);
            }
            return;
        }

        // A target reserved from outside replaces the current one before a new attack is chosen.
        if (m_pkReservedTargetChar != null && m_pkReservedTargetChar.IsValidChar() == true)
        {
            if (m_pkBattleTargetChar == null || m_pkBattleTargetChar.GetBID() != m_pkReservedTargetChar.GetBID())
            {
                m_pkBattleTargetChar = m_pkReservedTargetChar;
                ChangeTargetingObj();
            }
            ProcessAfterTarget();
            m_pkReservedTargetChar = null;
        }
        else if (IsValidBattleTarget() == false && SetBattleTarget(null) == false)
        {
            // With no target found, the fighter stops and waits.
            MoveStop(false);
            return;
        }

        if (IsUserChar() == true)
        {
            // Shared collected skills are used before the character's own skills, one at a time,
            // each after that skill's waiting time.
            if (kSkillCollectList.Count > 0 && fCollectSkillWaiting < Time.time)
                CollectSkillAttack(randval);
            else
            {
                int useskill = -1;
                // No own skill is tried while a plain attack is forced or a reward skill is
                // waiting.
                if (bForceDefaultAttack == false && bReadyRewardSkill == false)
                    useskill = DecideSkillUse(randval);
                if (useskill < 0)
                {
                    // A waiting reward skill is cast in place of the plain attack.
                    if (bReadyRewardSkill == true)
                        RewardSkillAttack();
                    else if (m_bRangeAttack == true)
                        RangeAttack(randval);
                    else
                        MeleeAttack(randval);
                }
                else
                    SkillAttack(useskill, randval, true);
            }
        }
        else
        {
            // Non-users follow the same choice without collected and reward skills.
            int useskill = -1;
            if (bForceDefaultAttack == false && bReadyRewardSkill == false)
                useskill = DecideSkillUse(randval);
            if (useskill < 0)
            {
                    if (m_bRangeAttack == true)
                        RangeAttack(randval);
                    else
                        MeleeAttack(randval);
            }
            else
                SkillAttack(useskill, randval, true);
            // Clears the hit-delay counter for monsters on every attack decision, so each fight
            // starts with a fresh allowance of two delays.
            m_nEnableHitDelay = 0;
        }
    }

    private bool IsAttacking()
    {
        if (m_fAttackHitTime1 > 0.0f)
            return true;
        if (m_fAttackHitTime2 > 0.0f)
            return true;
        // A short remaining animation (0.1 seconds or less) does not count, so movement can start
        // at the end of a swing.
        if (m_fAttackAniTime > 0.1f)
            return true;
        return false;
    }

    /// <summary>
    /// Returns true while the character still has to approach or is unable to act, and false when
    /// the target is in reach and facing it.
    /// </summary>
    private bool MoveToTarget()
    {
        // A control debuff stops any walking and reports not ready.
        if (m_bPreventMoving == true || m_bPreventAttack == true)
        {
            if (m_pkCharBase.GetCharMove().IsMoving() == true)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
            return true;
        }

        // No valid target: stop and report not ready.
        if (IsValidBattleTarget() == false)
        {
            if (m_pkCharBase.GetCharMove().IsMoving() == true)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
            return true;
        }

        // Does nothing while a hit reaction animation plays.
        if (m_pkCharBase.GetCurrentAniType() == eCharAniType.Damage1 ||
            m_pkCharBase.GetCurrentAniType() == eCharAniType.Damage2)
        {
            return true;
        }

        Vector3 charpos = GetCharPos();
        Vector3 tpos = m_pkBattleTargetChar.GetCharPos();
        float target = Vector3.Distance(charpos, tpos);
        float charbounds = (GetCharBound() + m_pkBattleTargetChar.GetCharBound()) * 0.5f;   // 체형 분석
        // Combined bounds are half the sum of both bodies' bounds. Example: bounds 2 and 4 with
        // range 3 reach 6 units.
        if (target <= charbounds + GetAttackRange())
        {
            if (m_pkCharBase.GetCharMove().IsMoving() == true)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
            m_pkCharBase.SetLookAt(tpos.x, tpos.y, tpos.z);
            m_bMoveToTarget = false;
            return false;
        }

        // New move orders are issued only when no attack animation is running.
        if (m_fAttackAniTime <= 0.0f)
        {
            if (m_bUserChar == true && target > 12.0f && target <= 15.0f)
            {
                if (m_pkCharBase.GetCharMove().IsMoving() == true)
                    m_pkCharBase.GetCharMove().MoveStop(true, false);
                Vector3 dir = tpos - charpos;
                dir.y = 0;
                dir.Normalize();
                // The dash stops short of the target by the combined bounds plus half the range,
                // so the attack begins inside reach. It only happens at a distance of 12..15
                // units.
                m_kDashPos = charpos + dir * (target - (charbounds + GetAttackRange()/2.0f));
                // Example: a target 14 units away with bounds 1 and range 4 gives a dash of 14 -
                // (1 + 2) = 11 units, ending 3 units away and inside the 5-unit reach.
                m_bDashAction = true;
                PushDashEffect();
                if (GetBID() == 1)
                    TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraImpactMelee");
                // The dash goal is reported with sync 3.
                SendAICharPos(m_kDashPos, 3);
                return true;
            }
            else
            {
                Vector3 dir = tpos - charpos;
                dir.Normalize();
                // The move goal is pulled back along the approach line by the bounds, so the two
                // bodies do not overlap.
                tpos -= dir * charbounds;
                m_pkCharBase.MoveChar(tpos.x, tpos.y, tpos.z);
                m_bMoveToTarget = true;
                // The walk goal is reported with sync 0; m_bMoveToTarget lets a hit taken on the
                // way trigger a new search.
                SendAICharPos(tpos, 0);
            }
        }
        return true;
    }

    /// <summary>
    /// Replays a remote dash: faces the target, takes the first glide step, and lets the attack
    /// loop finish it.
    /// </summary>
    public void PVPMoveDash(float x, float y, float z)
    {
        // Replays a remote dash locally and sends nothing back.
        if (m_pkCharBase.GetCharMove().IsMoving() == true)
            m_pkCharBase.GetCharMove().MoveStop(true, false);
        m_pkCharBase.SetLookAt(x, y, z);
        m_kDashPos.x = x;
        m_kDashPos.y = y;
        m_kDashPos.z = z;
        m_bDashAction = true;
        Vector3 dashpos = Vector3.Lerp(GetCharPos(), m_kDashPos, Time.deltaTime * 7.0f);
        SetCharPos(dashpos.x, dashpos.y, dashpos.z);
        PushDashEffect();
    }

    private void AttackTarget(float randval)
    {
        // Attacks are blocked by a control debuff or a missing target.
        if (m_bPreventAttack == true)
            return;
        if (IsValidBattleTarget() == false)
            return;

        // A swing stops walking without changing the animation.
        if (m_pkCharBase.GetCharMove().IsMoving() == true)
            m_pkCharBase.GetCharMove().MoveStop(false, false);

        // A critical needs a high roll that also beats the target's evasion minus our critical
        // rate. Users always crit in crazy mode. Example for a user: randval 0.85 with diffper 0.3
        // gives a crit.
        bool bUltra = false;
        float diffper = m_pkBattleTargetChar.GetEvasionRate() - GetCriticalRate();
        if (m_bUserChar == true)
        {
            bUltra = m_bCrazyMode || (randval > 0.8f && diffper < randval) ? true : false;
        }
        else
        {
            // Non-users need a roll above 0.9 and get no crazy-mode guarantee.
            bUltra = randval > 0.9f && diffper < randval ? true : false;
        }
        // Crits, doubles and misses exclude each other in that priority order. Only a non-crit can
        // double, and only a plain hit can miss.
        int bDoubleRate = 0;
        if(bUltra == false)
            bDoubleRate = CheckDoubleHit(randval);

        bool bMissing = false;
        if (bUltra == false && bDoubleRate == 0)
            bMissing = IsMissingAttack(randval);

        // In AI modes the result goes to the server instead of being played locally. attackmode is
        // 1 for a crit, 2 for a miss, or the double percent, which is never below 60 and so never
        // clashes with those codes.
        if (GkBattleManager.IsAIMode() == true)
        {
            int attackmode = 0;
            if (bUltra == true)
                attackmode = 1;
            else if (bMissing == true)
                attackmode = 2;
            else if (bDoubleRate > 0)
                attackmode = bDoubleRate;
            SendAIBattleInfo(0, attackmode);
            return;
        }

        // Outside AI modes the swing is played here, with the cooldown check.
        AttackAction(bUltra, bDoubleRate, bMissing, true);
    }

    /// <summary>
    /// With checktime set, the call does nothing while the attack cooldown is still running.
    /// Network replays pass false to force the attack.
    /// </summary>
    public void AttackAction(bool critical, int doublerate, bool miss, bool checktime)
    {
        if (checktime == true && m_fAttackDeltaTime > 0.0f)
            return;
        // ProcessAfterTarget drops a target that is in another area. Without this return, the code
        // below would dereference a null m_pkBattleTargetChar.
        if (ProcessAfterTarget() == false)
            return;
        // The hit processes read this later to decide critical damage and sound.
        bHitAction = critical;
        bool specialsound = false;
        if (miss == true)
        {
            // A miss still plays an attack, but it marks the target MINIMAL with param 0, so the
            // hit lands as a scratch.
            m_pkBattleTargetChar.SetDamageType(eBattleDamageKind.SELFNORMAL, eBattleDamageType.MINIMAL, 0.0f, 0);
            // A miss plays only the basic swing and arms no second hit.
            m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack1);
            m_fAttackHitTime2 = 0.0f;
        }
        else if (doublerate > 0)
        {
            // FEARLESS with the double percent lasts two hits, so both hits of the double attack
            // are scaled by it. Example: percent 90 turns a 100 hit into 90, twice.
            m_pkBattleTargetChar.SetDamageType(eBattleDamageKind.SELFNORMAL, eBattleDamageType.FEARLESS, 0.0f, doublerate);
            if (IsUserChar() == true)
            {
                if (UnityEngine.Random.value > 0.7f)
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack4);
                else
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack3);
            }
            else
                m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack2);
            // A charge effect shows at this fighter's center for 1 second.
            GkEffectBase keffect = TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.HIT_READY, GetCenterPosition());
            if (keffect != null)
                keffect.SetLifeTime(1.0f);

            // The second hit is armed at DamageTime2.
            m_fAttackHitTime2 = GetDamageTime2();
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_CHARGEUP");
            PlayBattleVoice("CHARGE");

            // The local player's camera plays an impact animation, ranged or melee.
            if (GetBID() == 1)
            {
                if (m_bRangeAttack == true)
                    TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraImpactRange");
                else
                    TSingleton<GkMapManager>.Instance.PlayCameraAnimation("CameraImpactMelee");
            }
        }
        else
        {
            // Critical swing: users play Attack4 or Attack5, monsters Attack3.
            if (bHitAction == true)
            {
                if (IsUserChar() == true)
                {
                    if (UnityEngine.Random.value > 0.8f)
                        m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack4);
                    else
                        m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack5);
                }
                else
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack3);
                // The extra wait cut only applies to users outside user PVP.
                if (GkBattleManager.IsUserPVPMode() == false)
                    specialsound = IsUserChar();
                PlayBattleVoice("CRITICAL");
            }
            else
            {
                // Plain swing: users play Attack1 or Attack2, monsters Attack1.
                if (IsUserChar() == true)
                {
                    if (UnityEngine.Random.value > 0.5f)
                        m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack2);
                    else
                        m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack1);
                }
                else
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack1);
                if (UnityEngine.Random.value <= 0.5f)
                    PlayBattleVoice("ATTACK1");
                else
                    PlayBattleVoice("ATTACK2");
            }
            // Plain and critical swings arm no second hit.
            m_fAttackHitTime2 = 0.0f;
        }

        // Monsters add their table attack sound.
        if (m_bUserChar == false)
        {
            CHAR_MONSTERINFO pkMonster = m_kBattlePower.GetCharMonsterInfo() as CHAR_MONSTERINFO;
            if (pkMonster != null)
                PlayMonsterVoice(pkMonster.ATTACKSOUND);
        }
        // The next attack waits for whichever is longer, the animation or the stat interval.
        // Double hits lengthen it by 10%. A user critical shortens both timers by 20%, and a
        // monster critical adds 20%.
        m_fAttackDeltaTime = Mathf.Max(m_fAttackAniTime, GetAttackInterval());
        if (doublerate > 0)
            m_fAttackDeltaTime *= 1.1f;
        else if (bHitAction == true)
        {
            if (IsUserChar() == true)
            {
                m_fAttackDeltaTime *= 0.8f;
                m_fAttackAniTime *= 0.8f;
            }
            else
                m_fAttackDeltaTime *= 1.2f;
        }
        // The first hit lands after DamageTime1. A second hit (m_fAttackHitTime2) is armed only
        // for double-rate attacks, and DecideAttack resolves it.
        m_fAttackHitTime1 = GetDamageTime1();

        // The special-sound case applies only to user crits outside user PVP, and it cuts the wait
        // by a further 30%. Example: 2.0s becomes 1.6s after the crit, then 1.12s.
        if (specialsound == true)
            m_fAttackDeltaTime = m_fAttackDeltaTime * 0.7f;

        // The local player's skill bar is told a plain attack happened, and a critical is flashed.
        if (GetBID() == 1 && pkAutoSkillDlg != null)
        {
            pkAutoSkillDlg.UseSkill(-1);
            if (bHitAction == true)
                pkAutoSkillDlg.SetMyImpact();
        }
        // A forced plain attack is done, so skills are allowed again.
        bForceDefaultAttack = false;

        // A reserved ID of 0 forces one default attack. It is cleared once that attack happens, so
        // skill selection starts again.
        if (nReservedSkillID == 0)
            InitReserveSkillID();

        // Melee plays the swing sound now; ranged attacks play it when the bullet is fired.
        if (m_bRangeAttack == false)
            PlayAttackSound();

        // The weapon trail lasts as long as the swing animation.
        if (IsUserChar() == true)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
                pkUser.SetWeaponTrail(true, m_fAttackAniTime);
        }
    }

    private void MeleeHitProcess(float randval)
    {
        // The target may have died or left since the swing began.
        if (IsValidBattleTarget() == false)
            return;
        int weaponattackrate = 0;
        int attack = 0;
        float target = Vector3.Distance(GetCharPos(), m_pkBattleTargetChar.GetCharPos());
        float charbounds = (GetCharBound() + m_pkBattleTargetChar.GetCharBound()) * 0.5f;   // 체형 분석
        // Melee allows 30% extra reach, so a target that drifts a little during the swing is still
        // hit. Outside that reach the attack value stays 0, and the hit only applies the effect
        // and the minimum damage.
        if (target <= (charbounds + GetAttackRange()) * 1.3f)
        {
            if (bHitAction == true)
            {
                // Example: critical damage 150 becomes 120 in crazy mode.
                weaponattackrate = GetWeaponCriticalDamage();
                if (m_bCrazyMode == true)
                    weaponattackrate = weaponattackrate * 8 / 10;
                m_pkBattleTargetChar.SetDamageType(eBattleDamageKind.SELFNORMAL, eBattleDamageType.VIOLENCE, 0.0f, weaponattackrate);
            }
            // Example: attack 200 with a 25% OVERMIND bonus gives 250 for a user.
            attack = GetAttackPower();
            if (IsUserChar() == true)
                attack += (attack * GetAttackIncrease() / 100);
        }

        // Puts this fighter's weapon hit effect on the target for its next shown hit.
        m_pkBattleTargetChar.SetHitEffect(m_eWeaponHitEffect);
        // Physical hit: the target's defense applies, and attack 0 still reaches the
        // minimum-damage rule in SetDamage.
        m_pkBattleTargetChar.SetDamage(this, attack, false, false, null);
        GkBattleRoom kInvolvedBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(m_nAreaNum);
        if (kInvolvedBattleRoom != null && m_pkBattleTargetChar != null)
        {
            // The room also receives the hit with its position, damage, critical percent and hit
            // effect.
            kInvolvedBattleRoom.AddDamageChars(this, m_pkBattleTargetChar.GetCharPos(), attack, m_pkBattleTargetChar.GetBID(), weaponattackrate, GetWeaponHitEffect());
        }
        
        // fImpactMotion builds up from dash and critical hits. It is spent here as one slow-motion
        // effect for the local player.
        if (GetBID() == 1 && fImpactMotion > 0.0f)
        {
            TSingleton<GkBattleManager>.Instance.SetImpactSlowMotion(fImpactMotion);
            fImpactMotion = 0.0f;
        }

        // The hit sound depends on race and on whether the swing was critical.
        PlayHitSound(bHitAction);
    }

    /// <summary>
    /// Returns the bonus percent for a double hit, or 0. The roll has to exceed the double-hit
    /// rate. Monsters that have a second damage time always use 60. Otherwise the grade gives 80+10
    /// per grade (grade 2 gives 100), and some vocations give a fixed percent.
    /// </summary>
    private int CheckDoubleHit(float randval)
    {
        int doubleper = 0;
        if (randval > m_kBattlePower.GetDoubleHitRate())
        {
            if (m_bUserChar == false && GetDamageTime2() > 0.0f)
            {
                doubleper = 60;
                return doubleper;
            }

            int chargrade = m_kBattlePower.GetCharGrade();
            if (chargrade > 0)
            {
                doubleper = 80 + 10 * chargrade;
            }
            else if (m_pkCharBase.CheckEnableVocation(GAME.eCharBaseVocation.MESSANGER))
                doubleper = 80;
            else if (m_pkCharBase.CheckEnableVocation(GAME.eCharBaseVocation.KNIGHT))
                doubleper = 70;
        }
        return doubleper;
    }

    private void MeleeAttack(float randval)
    {
        // Without a dash, the swing waits until MoveToTarget reports the target in reach.
        if (m_bDashAction == false)
        {
            if (MoveToTarget() == true)
                return;
        }
        else
        {
            // A dash ends any manual move.
            if (m_bCharMovingStart == true)
            {
                if (GetBID() == 1)
                    TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
                m_bCharMovingStart = false;
                m_fCharMovingTime = 0.0f;
            }
            // Each frame covers 7×deltaTime of the remaining distance and snaps once within 1
            // unit.
            Vector3 dashpos = Vector3.Lerp(GetCharPos(), m_kDashPos, Time.deltaTime * 7.0f);
            if (Vector3.Distance(m_kDashPos, dashpos) < 1.0f)
            {
                dashpos = m_kDashPos;
                m_bDashAction = false;

                // A dash that ends on a high roll adds 0.21 to the roll, which makes a critical
                // more likely. A mid roll above level 10 applies a class debuff to the target.
                if (randval > 0.6f)
                {
                    randval += 0.21f;
                }
                else if (randval > 0.3f)
                {
                    // Example: a human above level 10 with a roll of 0.5 leaves the target SHOCKED
                    // for 3 seconds with param 40.
                    if (m_pkBattleTargetChar != null && GetCharLevel() > 10)
                    {
                        switch (m_pkCharBase.GetRaceType())
                        {
                            case eCharRaceType.RACE_HUMAN:
                                m_pkBattleTargetChar.SetDamageType(eBattleDamageKind.DMGKIND_DEBUFF, eBattleDamageType.SHOCKED, 3.0f, 40);
                                break;
                            case eCharRaceType.RACE_DRAGON:
                                m_pkBattleTargetChar.SetDamageType(eBattleDamageKind.DMGKIND_DEBUFF, eBattleDamageType.DMGTYPE_FAINT, 3.0f, 30);
                                break;
                            case eCharRaceType.RACE_VIKING:
                                m_pkBattleTargetChar.SetDamageType(eBattleDamageKind.DMGKIND_DEBUFF, eBattleDamageType.SLOWED, 3.0f, 20);
                                break;
                        }
                    }
                }
                // Every finished dash adds 0.1 to the slow motion spent on the next hit.
                fImpactMotion += 0.1f;
            }
            SetCharPos(dashpos.x, dashpos.y, dashpos.z);
            // The attack is not made until the dash has arrived.
            if (m_bDashAction == true)
                return;
        }
        AttackTarget(randval);

        // A critical swing adds another 0.1.
        if (bHitAction == true)
            fImpactMotion += 0.1f;
    }

    private bool RangeMoveToTarget()
    {
        // Only a movement block stops the approach here; RangeAttack checks the attack block
        // afterwards.
        if (m_bPreventMoving == true)
        {
            if (m_pkCharBase.GetCharMove().IsMoving() == true)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
            return true;
        }

        if (IsValidBattleTarget() == false)
        {
            if (m_pkCharBase.GetCharMove().IsMoving() == true)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
            return true;
        }

        if (m_pkCharBase.GetCurrentAniType() == eCharAniType.Damage1 ||
            m_pkCharBase.GetCurrentAniType() == eCharAniType.Damage2)
        {
            return true;
        }

        Vector3 charpos = GetCharPos();
        Vector3 tpos = m_pkBattleTargetChar.GetCharPos();
        float target = Vector3.Distance(charpos, tpos);
        // Ranged approach uses 0.6 of the bound sum, against 0.5 for melee, so archers stop a
        // little further away.
        float charbounds = (GetCharBound() + m_pkBattleTargetChar.GetCharBound()) * 0.6f;   // 체형 분석
        if (target <= charbounds + GetAttackRange())
        {
            if (m_pkCharBase.GetCharMove().IsMoving() == true)
                m_pkCharBase.GetCharMove().MoveStop(true, false);
            m_pkCharBase.SetLookAt(tpos.x, tpos.y, tpos.z);
            m_bMoveToTarget = false;
            return false;
        }

        // Moves are only ordered when no attack animation is running; ranged attackers never dash.
        if (m_fAttackAniTime <= 0.0f)
        {
            Vector3 dir = tpos - charpos;
            dir.Normalize();
            tpos -= dir * charbounds;
            m_pkCharBase.MoveChar(tpos.x, tpos.y, tpos.z);
            m_bMoveToTarget = true;
            SendAICharPos(tpos, 0);
        }
        return true;
    }

    private void RangeAttack(float randval)
    {
        // Ranged counterpart of MeleeAttack and AttackTarget: approach, roll the result, then
        // report it or play it.
        if (RangeMoveToTarget() == true)
            return;
        if (m_bPreventAttack == true)
            return;
        if (IsValidBattleTarget() == false)
            return;

        if (m_pkCharBase.GetCharMove().IsMoving() == true)
            m_pkCharBase.GetCharMove().MoveStop(false, false);

        bool bUltra = false;
        float diffper = m_pkBattleTargetChar.GetEvasionRate() - GetCriticalRate();
        // Only the local player gets the lower 0.7 threshold and the crazy-mode guarantee; other
        // users use the 0.9 rule.
        if (GetBID() == 1)
        {
            bUltra = m_bCrazyMode || (randval > 0.7f && diffper < randval) ? true : false;
        }
        else
        {
            bUltra = randval > 0.9f && diffper < randval ? true : false;
        }
        int bDoubleRate = 0;
        if (bUltra == false)
            bDoubleRate = CheckDoubleHit(randval);
        bool bMissing = false;
        if (bUltra == false && bDoubleRate == 0)
            bMissing = IsMissingAttack(randval);
        // AI modes report the result the same way AttackTarget does.
        if (GkBattleManager.IsAIMode() == true)
        {
            int attackmode = 0;
            if (bUltra == true)
                attackmode = 1;
            else if (bMissing == true)
                attackmode = 2;
            else if (bDoubleRate > 0)
                attackmode = bDoubleRate;
            SendAIBattleInfo(0, attackmode);
            return;
        }

        AttackAction(bUltra, bDoubleRate, bMissing, true);

        MakeMovingAction();
    }

    private void RangeHitProcess(float randval)
    {
        if (m_pkBattleTargetChar == null)
            return;
        // attack stays 0 when the target has moved beyond the allowed reach.
        int attack = 0;
        float target = Vector3.Distance(GetCharPos(), m_pkBattleTargetChar.GetCharPos());
        float charbounds = (GetCharBound() + m_pkBattleTargetChar.GetCharBound()) * 0.5f;   // 체형 분석
        // The ranged hit check allows only 10% extra reach. Outside it the bullet still flies, but
        // it carries attack 0.
        if (target <= (charbounds + GetAttackRange()) * 1.1f)
        {
            attack = GetAttackPower();
            if (IsUserChar() == true)
                attack += (attack * GetAttackIncrease() / 100);
        }

        // Every bullet of this hit starts at the shot point.
        Vector3 bulletstartpos = GetShotPosition();

        GkEffectBase effectbase = TSingleton<GkEffectManager>.Instance.AddEffect(m_eWeaponBullet, bulletstartpos);
        if (effectbase != null)
        {
            GameObject effectobject = effectbase.GetEffectObject();
            if (effectobject != null && effectobject.transform != null)
            {
                effectobject.transform.LookAt(m_pkBattleTargetChar.GetCharPos());
            }
            GkBattleSkillBullet kBullet = new GkBattleSkillBullet();
            // Each bullet carries the attacker, target, damage and critical flag and is added to
            // the battle manager's bullet list.
            kBullet.CreateEffect(this, m_pkBattleTargetChar, effectobject, attack, null, 0.3f, 46.0f, bHitAction, 0.0f);
            TSingleton<GkBattleManager>.Instance.AddRangeBullet(kBullet);
        }

        // Crazy mode, or a senior sage on half the rolls, fires an extra bullet at a nearby enemy.
        // A druid fires one more. Each extra bullet lengthens the next wait by 20% of the
        // interval.
        if (m_bCrazyMode == true || (randval < 0.5f && m_pkCharBase.IsMasterVocation(GAME.eCharBaseVocation.SENIOR_SAGE) == true))
        {
            if (AddRangeHitProcess(bulletstartpos, attack, 0.2f) == true)
                m_fAttackDeltaTime += GetAttackInterval() * 0.2f;
            if (m_pkCharBase.IsMasterVocation(GAME.eCharBaseVocation.DRUID) == true && AddRangeHitProcess(bulletstartpos, attack, 0.3f) == true)
                m_fAttackDeltaTime += GetAttackInterval() * 0.2f;
        }

        // Ranged attackers play the swing sound when firing.
        PlayAttackSound();
    }

    private bool AddRangeHitProcess(Vector3 bulletpos, int damage, float delay)
    {
        GkBattleRoom kInvolvedBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(m_nAreaNum);
        if (kInvolvedBattleRoom != null)
        {
            // Picks another enemy within 10 units of the main target. It returns null when none is
            // found, and then no bullet is spent.
            GkBattleChar targetchar = kInvolvedBattleRoom.AddDamageChar(GetBattleCharType(), m_pkBattleTargetChar.GetCharPos(), m_pkBattleTargetChar.GetBID(), 10.0f);
            if (targetchar != null)
            {
                // The extra bullet faces its own target and receives the given delay, 0.2 or 0.3.
                GkEffectBase effectbase = TSingleton<GkEffectManager>.Instance.AddEffect(m_eWeaponBullet, bulletpos);
                if (effectbase != null)
                {
                    GameObject effectobject = effectbase.GetEffectObject();
                    if (effectobject != null && effectobject.transform != null)
                    {
                        effectobject.transform.LookAt(targetchar.GetCharPos());
                    }
                    GkBattleSkillBullet kBullet = new GkBattleSkillBullet();
                    kBullet.CreateEffect(this, targetchar, effectobject, damage, null, 0.3f, 46.0f, bHitAction, delay);
                    TSingleton<GkBattleManager>.Instance.AddRangeBullet(kBullet);
                    return true;
                }
            }
        }
        return false;
    }

    private bool IsMissingAttack(float randval)
    {
        // Misses when the miss rate is at least the roll. Example: rate 0.1 misses on rolls up to
        // 0.1.
        if (m_kBattlePower.GetMissingRate() >= randval)
            return true;
        return false;
    }

    public void SendAICharAdd(Vector3 targetpos, int areanum, int charkind)
    {
        // Only AI modes, only fighters controlled here, and only wave mode send a spawn; z goes in
        // the y field.
        if (GkBattleManager.IsAIMode() == false)
            return;
        if (IsAIChar() == true)
            return;
        if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
        {
            SOCKET_WAVE_CHAR_REQ kPacket = new SOCKET_WAVE_CHAR_REQ();
            kPacket.cuid = GetCharUnique();
            kPacket.kind = charkind;
            kPacket.a = areanum;
            kPacket.x = targetpos.x;
            kPacket.y = targetpos.z;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_CHAR_REQ, kPacket);
        }
    }
    public void SendAICharPos(Vector3 targetpos, int sync)
    {
        int areanum = GetAreaNum();
        // Outside an area nothing is sent.
        if (areanum == 0)
            return;
        SendAICharPos(targetpos, sync, areanum);
    }
    public void SendAICharArea(int areanum)
    {
        if (GkBattleManager.IsAIMode() == false)
            return;
        if (IsAIChar() == true)
            return;
        if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
        {
            SOCKET_WAVE_AREA_REQ kPacket = new SOCKET_WAVE_AREA_REQ();
            kPacket.cuid = GetCharUnique();
            kPacket.a = areanum;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_AREA_REQ, kPacket);
        }
    }
    /// <summary>
    /// Sends nothing outside AI modes, and nothing for AI-controlled characters, whose state comes
    /// from the server. The wave packet sends z in its y field.
    /// </summary>
    public void SendAICharPos(Vector3 targetpos, int sync, int areanum)
    {
        if (GkBattleManager.IsAIMode() == false)
            return;
        if (IsAIChar() == true)
            return;
        // Sync values used in this class: 0 for moves, 1 for area snaps, 3 for dashes, 4 for
        // knockback.
        if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP)
        {
            SOCKET_PVP_POS_REQ kPacket = new SOCKET_PVP_POS_REQ();
            kPacket.roomid = TSingleton<GkBattleManager>.Instance.GetPVPRoomID();
            kPacket.c = GetCharUnique();
            kPacket.a = areanum;
            kPacket.x = targetpos.x;
            kPacket.y = targetpos.y;
            kPacket.z = targetpos.z;
            kPacket.s = sync;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_PVP_POS_REQ, kPacket);
        }
        else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
        {
            SOCKET_WAVE_POS_REQ kPacket = new SOCKET_WAVE_POS_REQ();
            kPacket.cuid = GetCharUnique();
            kPacket.x = targetpos.x;
            kPacket.y = targetpos.z;
            kPacket.s = sync;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_POS_REQ, kPacket);
        }
    }
    /// <summary>
    /// Callers pass 0 or a skill ID as the first argument and the attack result code as the second.
    /// </summary>
    public void SendAIBattleInfo(int attackmode, int damagestatus)
    {
        if (GkBattleManager.IsAIMode() == false)
            return;
        if (IsAIChar() == true)
            return;
        if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP)
        {
            Vector3 pos = GetCharPos();
            SOCKET_PVP_BATTLE_REQ kPacket = new SOCKET_PVP_BATTLE_REQ();
            kPacket.roomid = TSingleton<GkBattleManager>.Instance.GetPVPRoomID();
            kPacket.c = GetCharUnique();
            // A missing target is sent as unique 0.
            kPacket.t = m_pkBattleTargetChar != null ? m_pkBattleTargetChar.GetCharUnique() : 0;
            kPacket.mp = GetMP();
            kPacket.at = attackmode;
            kPacket.ds = damagestatus;
            kPacket.x = pos.x;
            kPacket.y = pos.y;
            kPacket.z = pos.z;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_PVP_BATTLE_REQ, kPacket);
        }
        else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
        {
            Vector3 pos = GetCharPos();
            SOCKET_WAVE_BATTLE_REQ kPacket = new SOCKET_WAVE_BATTLE_REQ();
            kPacket.cuid = GetCharUnique();
            kPacket.tuid = m_pkBattleTargetChar != null ? m_pkBattleTargetChar.GetCharUnique() : 0;
            kPacket.mp = GetMP();
            kPacket.at = attackmode;
            kPacket.ds = damagestatus;
            kPacket.x = pos.x;
            kPacket.y = pos.z;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_BATTLE_REQ, kPacket);
        }
        // After reporting an attack, the next attempt waits half an interval for the server to
        // answer.
        if (attackmode == 0)
            m_fAttackDeltaTime = GetAttackInterval() / 2.0f;
        else
            m_fAttackDeltaTime = GetSkillInterval() / 2.0f;
    }
    /// <summary>
    /// Reports HP after a change; wave mode also names the attacker, 0 when there is none.
    /// </summary>
    public void SendAIHPInfo(GkBattleChar attacker)
    {
        if (GkBattleManager.IsAIMode() == false)
            return;
        if (IsAIChar() == true)
            return;
        if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP)
        {
            SOCKET_PVP_HPMP_REQ kPacket = new SOCKET_PVP_HPMP_REQ();
            kPacket.roomid = TSingleton<GkBattleManager>.Instance.GetPVPRoomID();
            kPacket.c = GetCharUnique();
            kPacket.hp = GetHP();
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_PVP_HPMP_REQ, kPacket);
        }
        else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
        {
            SOCKET_WAVE_HP_REQ kPacket = new SOCKET_WAVE_HP_REQ();
            kPacket.cuid = GetCharUnique();
            kPacket.auid = attacker != null ? attacker.GetCharUnique() : 0;
            kPacket.hp = GetHP();
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_HP_REQ, kPacket);
        }
    }

    private void PlayAttackSound()
    {
        // Only users play swing sounds; races without a case leave the key empty and nothing
        // plays.
        if (m_bUserChar == false)
            return;
        string soundkey = string.Empty;
        switch (m_pkCharBase.GetRaceType())
        {
            case GAME.eCharRaceType.RACE_HUMAN:
                soundkey = "SFX_SWORDATTACK";
                break;

            case GAME.eCharRaceType.RACE_ELF:
                soundkey = "SFX_BOWATTACK";
                break;

            case GAME.eCharRaceType.RACE_DRAGON:
                soundkey = "SFX_BLADEATTACK";
                break;

            case GAME.eCharRaceType.RACE_VIKING:
                soundkey = "SFX_AXEATTACK";
                break;

            case GAME.eCharRaceType.RACE_WIZARD:
                soundkey = "SFX_STAFFATTACK";
                break;
        }
        PlayBattleFX(soundkey);
    }

    private void PlayHitSound(bool bCritical)
    {
        string soundkey = string.Empty;
        switch (m_pkCharBase.GetRaceType())
        {
            case GAME.eCharRaceType.RACE_HUMAN:
                if (bCritical == false)
                    soundkey = "SFX_SWORDHIT";
                else
                    soundkey = "SFX_SWORDCRITICAL";
                break;
            case GAME.eCharRaceType.RACE_ELF:
                if (bCritical == false)
                    soundkey = "SFX_BOWHIT";
                else
                    soundkey = "SFX_BOWCRITICAL";
                break;
            case GAME.eCharRaceType.RACE_DRAGON:
                if (bCritical == false)
                    soundkey = "SFX_BLADEHIT";
                else
                    soundkey = "SFX_BLADECRITICAL";
                break;
            case GAME.eCharRaceType.RACE_VIKING:
                if (bCritical == false)
                    soundkey = "SFX_AXEHIT";
                else
                    soundkey = "SFX_AXECRITICAL";
                break;
            case GAME.eCharRaceType.RACE_WIZARD:
                if (bCritical == false)
                    soundkey = "SFX_STAFFHIT";
                else
                    soundkey = "SFX_STAFFCRITICAL";
                break;
            // Monsters and any other race use the generic hit sounds.
            default:
                if (bCritical == false)
                    soundkey = "SFX_DMGHIT";
                else
                    soundkey = "SFX_DMGCRITICAL";
                break;
        }
        PlayBattleFX(soundkey);
    }

    public void PlayBattleFX(string audiokey)
    {
        // An empty key plays nothing.
        if (audiokey.Length > 0)
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, audiokey);
    }
    public void PlayBattleUI(string audiokey)
    {
        if (audiokey.Length > 0)
            TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, audiokey);
    }
    /// <summary>
    /// 배틀음성
    /// </summary>
    public void PlayBattleVoice(string soundkey)
    {
        // Voices are picked by race.
        if (m_pkCharBase != null && soundkey.Length > 0)
            TSingleton<GkSoundManager>.Instance.PlayVoiceSound(m_pkCharBase.GetRaceType(), soundkey);
    }
    public void PlayMonsterVoice(string audiokey)
    {
        // Monster sounds play at the fighter's position.
        if (m_pkCharBase != null && audiokey.Length > 0)
            TSingleton<GkSoundManager>.Instance.MakeSoundByPos(SPSound.eAudioType.VOICE, audiokey, GetCharPos());
    }

    /// <summary>
    /// A reserved target is adopted at once when there is no current target or when it is a
    /// different character. Any manual move then stops so the character can fight.
    /// </summary>
    public void SetReserveBattleTarget(GkBattleChar targetchar)
    {
        // An invalid target is not stored, and any earlier reservation stays.
        if (targetchar != null && targetchar.IsValidChar() == true)
            m_pkReservedTargetChar = targetchar;
        // With no current target, the reservation becomes the target even when it is null.
        if (m_pkBattleTargetChar == null || 
            (m_pkReservedTargetChar != null && m_pkBattleTargetChar.GetBID() != m_pkReservedTargetChar.GetBID()))
        {
            m_pkBattleTargetChar = m_pkReservedTargetChar;
            ChangeTargetingObj();
            m_pkReservedTargetChar = null;
        }
        // Stops a manual move so the fighter can fight.
        if(m_bCharMovingStart == true)
        {
            if (GetBID() == 1)
                TSingleton<GkMapManager>.Instance.SetMapCameraDistRate(false);
            m_bCharMovingStart = false;
            m_pkCharBase.GetCharMove().MoveStop(true, false);
        }
    }
    /// <summary>
    /// Returns whether a usable target is set. A weak current target (under 100 HP) is kept. With
    /// no given target, it waits out the start-target delay before searching.
    /// </summary>
    public bool SetBattleTarget(GkBattleChar targetchar)
    {
        if (m_pkCharBase == null)
            return false;
        if (IsValidBattleTarget() == true && m_pkBattleTargetChar.GetHP() < 100)
            return true;

        // A forced plain attack or a null argument triggers the automatic search.
        if (bForceDefaultAttack == true || targetchar == null)
        {
            if (m_fStartTargetTime > 0.0f)
            {
                m_fStartTargetTime -= Time.deltaTime;
                return false;
            }
            // The search may return null; ProcessAfterTarget then plays idle and returns false.
            m_pkBattleTargetChar = TSingleton<GkBattleManager>.Instance.SearchAttackTarget(this);
            ChangeTargetingObj();
        }
        else
        {
            // An explicit target does not replace a valid one while an attack is still cooling
            // down.
            if (IsValidBattleTarget() == true && m_fAttackDeltaTime > 0.0f)
                return false;
            m_pkBattleTargetChar = targetchar;
            ChangeTargetingObj();
        }
        // The result also turns the fighter toward the target and drops one in another area.
        return ProcessAfterTarget();
    }

    /// <summary>
    /// Faces the target and keeps the camera on it. It clears a target that has left this area, and
    /// goes idle when there is none.
    /// </summary>
    private bool ProcessAfterTarget()
    {
        if (m_pkBattleTargetChar == null)
        {
            m_pkCharBase.SetAnimation(m_pkCharBase.GetIdleAnimation(), false, true);
            return false;
        }
        if (m_pkBattleTargetChar.GetAreaNum() != GetAreaNum())
        {
            DeleteBattleTarget();
            return false;
        }
        Vector3 pos = m_pkBattleTargetChar.GetCharPos();
        m_pkCharBase.SetLookAt(pos.x, pos.y, pos.z);
        // The camera follows only live targets of the local player.
        if (GetBID() == 1 && m_pkBattleTargetChar.GetHP() > 0)
            TSingleton<GkMapManager>.Instance.SetCameraEnemyPos(pos);
        return true;
    }

    private void InitTargetingObj()
    {
        if (m_pkTargetingObj != null)
        {
            // The marker is destroyed at once rather than at the end of the frame.
            GameObject.DestroyImmediate(m_pkTargetingObj, false);
            m_pkTargetingObj = null;
        }
    }

    /// <summary>
    /// Called on the target: the marker is attached to this fighter's root at its name position.
    /// Returns null without a model.
    /// </summary>
    public GameObject SetTargetingObj()
    {
        GameObject pkRoot = GetCharRootObject();
        if (pkRoot == null)
            return null;
        Vector3 pos = m_pkCharBase.Get3DChar().GetNamePosition();
        return TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_TARGETING, pkRoot, pos, 1);
    }

    /// <summary>
    /// Only user characters show the target marker, and never on their own side.
    /// </summary>
    private void ChangeTargetingObj()
    {
        InitTargetingObj();
        if (IsUserChar() == false)
            return;
        if (IsValidBattleTarget() == false)
            return;
        // No marker on a target of the local player's side.
        if (m_pkBattleTargetChar.GetBattleCharType() == GkBattleManager.MyCharType)
            return;
        m_pkTargetingObj = m_pkBattleTargetChar.SetTargetingObj();
        if (GetBID() == 1 && m_pkBattleTargetChar.GetHP() > 0)
            TSingleton<GkMapManager>.Instance.SetCameraEnemyPos(m_pkBattleTargetChar.GetCharPos());
    }

    public void DeleteBattleTarget()
    {
        // Also clears the start-target delay so the next search is not held back.
        SetTargetTimer(0.0f);
        m_pkBattleTargetChar = null;
        InitTargetingObj();
    }
    public void SetTargetTimer(float addtime) { m_fStartTargetTime = addtime; }
    public int GetBattleTargetID()
    {
        if (m_pkBattleTargetChar == null)
            return 0;
        return m_pkBattleTargetChar.GetBID();
    }
    /// <summary>
    /// A target counts only while valid, in the same area and alive.
    /// </summary>
    public bool IsValidBattleTarget()
    {
        if (m_pkBattleTargetChar == null || m_pkBattleTargetChar.IsValidChar() == false)
            return false;
        if (m_pkBattleTargetChar.GetAreaNum() != GetAreaNum())
            return false;
        if (m_pkBattleTargetChar.GetHP() <= 0)
            return false;
        return true;
    }
    private float GetTargetDistance()
    {
        if (m_pkBattleTargetChar == null)
            return 0.0f;
        return Vector3.Distance(GetCharPos(), m_pkBattleTargetChar.GetCharPos());
    }

    /// <summary>
    /// Partner that takes this fighter's damage while it is valid in the same area; Init and
    /// InitRevival clear it.
    /// </summary>
    GkBattleChar m_pkHolySpiritChar = null;
    public void SetHolySpiritChar(GkBattleChar holychar) { m_pkHolySpiritChar = holychar; }

    /// <summary>
    /// Applies one hit. Damage is handled as a negative HP delta: calc starts as min(0, defense -
    /// damage), so a hit that does not beat defense gives 0, not a heal. Returns at once when the
    /// character is already at zero HP or the damage is zero.
    /// </summary>
    public void SetDamage(GkBattleChar pkAttacker, int nDamage, bool bSkillAttack, bool bSelfDamage, GkBattleCharSkill skillinfo)
    {
        // Dead fighters and zero damage are ignored.
        if (GetHP() <= 0)
            return;
        if (nDamage == 0)
            return;
        // Read once at the start; the status countdown below may clear the status, but this hit
        // keeps the value.
        bool bInvincible = IsDamageStatus(GAME.eBattleDamageType.VIOLENCE);
        // One roll drives the scaling, the small-damage values, the knockback chance, the hit
        // effect, the reaction animation and the monster cry.
        float randval = UnityEngine.Random.value;
        // calc holds the HP change, 0 or negative. A skill hit without skill info leaves it 0, and
        // when no attacker minimum applies, self damage that did not beat defense becomes a random
        // value from -16 down to -32.
        int calc = 0;
        if (bSkillAttack == false)
        {
            // Users hitting non-users add a weapon bonus based on the target's grade.
            if (pkAttacker != null && pkAttacker.IsUserChar() == true && IsUserChar() == false)
                nDamage += pkAttacker.GetAddWeaponAttack(GetCharGrade());
            // Example: defense 40 and damage 100 give calc -60; defense 120 and damage 100 give 0.
            calc = Math.Min(0, GetDefensePower() - nDamage);
        }
        else if (skillinfo != null)
        {
            // Skill hits add the skill's bonus against non-user targets and use magic defense.
            if (pkAttacker != null && pkAttacker.IsUserChar() == true && IsUserChar() == false)
                nDamage += skillinfo.GetAddSkillAttack(nDamage, GetCharGrade());
            calc = Math.Min(0, GetMagicDefensePower() - nDamage);
        }
        // calc and GetMinDamage are compared as negative deltas, so "greater" means a weaker hit.
        // A hit weaker than the attacker's minimum is raised to that minimum, or to a small random
        // value under MINIMAL.
        if (pkAttacker != null && calc > pkAttacker.GetMinDamage())
        {
            if (IsDamageStatus(eBattleDamageType.MINIMAL) == true)
            {
                if (bInvincible == false)
                    calc = (int)(randval * -16);
                else
                    calc = (int)(randval * -16 - 16);
            }
            else
            {
                calc = pkAttacker.GetMinDamage();
                if (bInvincible == true)
                    calc *= 2;
            }
        }
        else if (bSelfDamage == true && calc >= 0)
            calc = (int)(randval * -16 - 16);

        // Scales by a random 80%..120%: (int)(randval*5) is 0..4, so the factor is 8..12 tenths.
        // Example: -60 * 10 / 10 stays -60 when randval is about 0.45.
        calc = calc * ((int)(randval * 5) + 8) / 10;

        // Applies the instant, debuff and defense-buff percents.
        calc = GetDamageIncrease(calc);

        // Every hit removes at least 1 HP, even when buffs have cancelled it out.
        if (calc >= 0)
            calc = -1;

        // Dashing or crazy mode cuts damage to a fifth. Integer division rounds toward zero, so -1
        // becomes 0 here and that hit costs no HP.
        if (m_bDashAction == true || m_bCrazyMode == true)
            calc /= 5;

        // bInvincible actually holds the VIOLENCE damage status, which is set when the attacker
        // lands a critical. This branch handles the heavy-hit reaction: knockback, camera shake
        // and extra attack delay.
        if (bSelfDamage == false && bInvincible == true)
        {
            // Ordinary monsters are delayed at most twice in a row. m_nEnableHitDelay is cleared
            // each time they decide an attack.
            if (IsUserChar() == false && IsBossChar() == false && m_nEnableHitDelay < 2)
            {
                // Example: a 2-second interval with a 180% debuff percent adds 2 + 3.6 = 5.6
                // seconds.
                float hitdelay = GetAttackInterval();
                hitdelay += hitdelay * (float)m_nAttackIntervalPercent / 100.0f;
                m_fAttackDeltaTime += hitdelay;
                m_nEnableHitDelay ++;
            }

            // Knockback of 10 units, only 3 for the local player hit by a non-user, then a camera
            // shake for whichever side is the local player.
            if (pkAttacker != null && m_bPeace == false)
            {
                if (m_bPeace == false)
                {
                    float pushforce = 10.0f;
                    if (GetBID() == 1 && pkAttacker.IsUserChar() == false)
                    {
                        pushforce = 3.0f;
                    }
                    MakeDamageAction(pkAttacker.GetCharPos(), pushforce);
                    string distortsignal = string.Empty;
                    if (GetBID() == 1)
                    {
                        distortsignal = "CameraShake1";
                        if (pkAutoSkillDlg != null)
                            pkAutoSkillDlg.SetMyCritical();
                    }
                    else if (pkAttacker.GetBID() == 1)
                    {
                        distortsignal = "CameraShake2";
                    }
                    if (distortsignal.Length > 0)
                        TSingleton<GkMapManager>.Instance.PlayCameraAnimation(distortsignal);
                }
                // The local player as attacker also gets a camera focus.
                if (pkAttacker != null && pkAttacker.GetBID() == 1)
                    TSingleton<GkMapManager>.Instance.SetCameraFocus();
            }
            // Physical hits show the default hit effect when none is set.
            if (bSkillAttack == false && m_eHitEffect == GAME.eEffectType.EFFECT_NONE)
                m_eHitEffect = GAME.eEffectType.EFFECT_HIT;
        }
        else
        {
            // A pending SETDELAY interval takes priority. The added delay is capped at 20 seconds,
            // and the percent is used only once.
            if (m_nInstantIntervalPercent > 0)
            {
                m_fAttackDeltaTime += GetAttackInterval() * m_nInstantIntervalPercent / 100.0f;
                m_fAttackDeltaTime = Mathf.Min(20.0f, m_fAttackDeltaTime);
                m_nInstantIntervalPercent = 0;
                // With the SETDELAY debuff the model also shows the stun for that long.
                if (m_eDeBuffStatus == GAME.eBattleDamageType.SETDELAY)
                    m_pkCharBase.Get3DChar().SetSturnTime(m_fAttackDeltaTime, false);
            }
            else if (IsUserChar() == false)
            {
                // After two hit delays in a row, further hits take a second off the wait, so hits
                // cannot keep a monster from attacking forever.
                if (m_nEnableHitDelay < 2)
                    m_fAttackDeltaTime = Mathf.Max(1.0f, m_fAttackDeltaTime + 0.6f);
                else
                    m_fAttackDeltaTime = m_fAttackDeltaTime - 1.0f;
                m_nEnableHitDelay ++;
            }
            // Users hitting monsters may knock them back while the monster has had fewer than two
            // delays: 6 units when shocked, else 4 units on half the rolls. Otherwise the local
            // player's skill bar flashes a hit.
            if (pkAttacker != null && pkAttacker.IsUserChar() == true && IsUserChar() == false && m_nEnableHitDelay < 2)
            {
                if (IsDeBuffStatus(GAME.eBattleDamageType.SHOCKED) == true)
                    MakeDamageAction(pkAttacker.GetCharPos(), 6.0f);
                else if (randval < 0.5f)
                    MakeDamageAction(pkAttacker.GetCharPos(), 4.0f);
            }
            else if (GetBID() == 1 && pkAutoSkillDlg != null)
                pkAutoSkillDlg.SetMyHit();
            
            // Physical hits show a slash on 60% of rolls or when no effect was set.
            if (bSkillAttack == false)
            {
                if (randval < 0.6f || m_eHitEffect == GAME.eEffectType.EFFECT_NONE)
                    m_eHitEffect = GAME.eEffectType.EFFECT_SLASH;
            }
        }

        // The hit effect plays at the center and is cleared so it does not repeat on the next hit.
        Vector3 hitpostion = GetCenterPosition();
        TSingleton<GkEffectManager>.Instance.AddEffect(m_eHitEffect, hitpostion);
        m_eHitEffect = GAME.eEffectType.EFFECT_NONE;


        int curHP = 0;
        int hpLoss = 0;
        // While a holy-spirit partner is valid in the same area, it takes the full raw damage as
        // self damage, and this character's HP does not change.
        if (m_pkHolySpiritChar != null && m_pkHolySpiritChar.IsValidRoomChar(m_nAreaNum) == true)
        {
            // The partner receives the raw nDamage with bonuses and applies its own defense.
            m_pkHolySpiritChar.SetDamage(pkAttacker, nDamage, bSkillAttack, true, skillinfo);
            curHP = GetHP();
        }
        else
        {
            // AI-controlled characters in PVP/wave modes keep the HP shown on screen. Their real
            // HP arrives from the server, so only the damage number is shown.
            TSingleton<GkBattleManager>.Instance.PushBattleDamageCount(this, calc);
            if (IsAIChar() == false)
            {
                // hpLoss is the HP actually lost, which the stage army bar uses.
                hpLoss = GetHP();
                curHP = UpdateHP(calc);
                hpLoss -= curHP;
            }
            else
            {
                curHP = GetHP();
            }
        }
        // VIOLENCE and MINIMAL last for one hit and FEARLESS for two, counted here. After that,
        // the instant damage percent goes back to 100.
        if (m_nStatusCount > 0)
        {
            m_nStatusCount--;
            if (m_nStatusCount <= 0)
                InitDamageStatus();
        }
        // At zero HP the death handling runs; otherwise the fighter reacts.
        if (curHP <= 0)
            DieActionAfterHit(pkAttacker);
        else
        {
            // Reactions only when not mid-attack: Damage2 on heavy hits, Defense1 while MINIMAL is
            // still set, Damage1 for monsters and on 40% of user rolls.
            if (m_fAttackAniTime <= 0.0f && m_pkCharBase != null)
            {
                if (bInvincible == true)
                {
                    m_pkCharBase.GetCharMove().MoveStop(true, false);
                    m_pkCharBase.SetAnimation(eCharAniType.Damage2);
                }
                else if (IsDamageStatus(eBattleDamageType.MINIMAL) == true)
                {
                    m_pkCharBase.GetCharMove().MoveStop(true, false);
                    m_pkCharBase.SetAnimation(eCharAniType.Defense1);
                }
                else if (IsUserChar() == false || randval > 0.6f)
                {
                    m_pkCharBase.GetCharMove().MoveStop(true, false);
                    m_pkCharBase.SetAnimation(eCharAniType.Damage1);
                }
            }
            
            if (pkAttacker != null && bSelfDamage == false)
            {
                
                // Without a valid target the attacker becomes it; a fighter walking to another
                // target searches again.
                if (IsValidBattleTarget() == false)
                    SetBattleTarget(pkAttacker);
                else if (m_bMoveToTarget == true)
                    SetBattleTarget(null);
                

                // The counter attack reflects part of the damage taken. It is sent as self
                // damage, so it cannot set off another counter attack.
                if (bSkillAttack == false && m_nCounterAttackPercent > 0)
                {
                    // Example: a -200 hit with 30% reflect sends 60 back.
                    int counterdamage = -calc * m_nCounterAttackPercent / 100;
                    pkAttacker.SetDamage(this, counterdamage, false, true, null); 
                }
            }

            // Monsters cry out on heavy hits or 70% of the time, and turn to face the attacker.
            if (m_bUserChar == false)
            {
                if (bInvincible == true || randval < 0.7f)
                {
                    CHAR_MONSTERINFO pkMonster = m_kBattlePower.GetCharMonsterInfo() as CHAR_MONSTERINFO;
                    if (pkMonster != null)
                        PlayMonsterVoice(pkMonster.HITSOUND);
                }
                if (pkAttacker != null && m_pkCharBase != null)
                {
                    Vector3 pos = pkAttacker.GetCharPos();
                    m_pkCharBase.SetLookAt(pos.x, pos.y, pos.z);
                }
            }
            else
            {
                // Users say a heavier line on heavy hits.
                if (bInvincible == false)
                    PlayBattleVoice("HIT1");
                else
                    PlayBattleVoice("HIT2");
            }
        }

        // In PVP the remaining HP is reported. In dungeon-victory mode the army bar drops by the
        // HP actually lost, which is zero for AI characters.
        if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP)
        {
            SendAIHPInfo(pkAttacker);
            if (IsUserChar() == true)
            {
                BattleVSStatusDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
                if (pkDlg != null)
                    pkDlg.SetArmyCount(GetBattleCharType(), curHP, false);
            }
        }
        else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_STAGE)
        {
            BattleVSStatusDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEVSSTATUS_DLG) as BattleVSStatusDlg;
            if (pkDlg != null)
                pkDlg.SetArmyCount(GetBattleCharType(), hpLoss, true);
        }
        else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
        {
            SendAIHPInfo(pkAttacker);
            // A non-AI enemy dying in wave mode credits a kill; a user attacker gets it directly.
            if (curHP <= 0 && IsAIChar() == false && GetBattleCharType() == eBattleCharType.ENEMY)
            {
                if (pkAttacker != null)
                {
                    if (pkAttacker.IsUserChar() == true)
                        TSingleton<GkBattleManager>.Instance.AddWaveCharKillCount(pkAttacker.GetCharUnique(), 1);
                    else if (pkAttacker.GetBattleCharType() == eBattleCharType.ALLY)
                    {
                        // An allied monster's char unique is offset by 120001 from its owner's
                        // unique. The kill is credited to that owner when one exists, and
                        // otherwise to the shared wave monster count.
                        int monuid = pkAttacker.GetCharUnique() - 120001;
                        GkBattleChar pkMonChar = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(monuid);
                        if (pkMonChar != null)
                            TSingleton<GkBattleManager>.Instance.AddWaveCharKillCount(monuid, 1);
                        else
                            TSingleton<GkBattleManager>.Instance.UpdateWaveMonsterCount(1);
                    }
                }
                else
                    TSingleton<GkBattleManager>.Instance.UpdateWaveMonsterCount(1);
            }
        }
    }

    /// <summary>
    /// Death handling. Rewards come only from deaths on the other side. A user killer drains part
    /// of the victim's MP and shows it when it is over 50.
    /// </summary>
    public void DieActionAfterHit(GkBattleChar pkAttacker)
    {
        // Leaves battle, drops the target and sets an 8-second action timer, or 4 for the local
        // player.
        SetBattleStarted(false);
        DeleteBattleTarget();
        SetCharActionTimer(8.0f, false);
        // Deaths on the local player's side give no reward.
        if (m_eBattleCharType != GkBattleManager.MyCharType)
            SetBattleReward();
        // Removal is reserved with the battle manager instead of done here.
        TSingleton<GkBattleManager>.Instance.ReserveDeleteChar(GetAreaNum(), GetBID());

        if (pkAttacker != null && pkAttacker.IsUserChar() == true)
        {
            // Example: victim MP 400 and steal rate 20 give 80 MP, which is shown because it is
            // over 50.
            int LifeStealing = GetMP() * pkAttacker.GetStealRate() / 100;
            if (LifeStealing > 0)
            {
                pkAttacker.UpdateMP(LifeStealing);
                if (LifeStealing > 50)
                    TSingleton<GkBattleManager>.Instance.PushBattleDropMana(this, pkAttacker, LifeStealing);
            }
        }

        if (m_pkCharBase != null)
        {
            m_pkCharBase.GetCharMove().MoveStop(true, false);
        }

        // Monsters play their table death sound; users play a voice.
        if (m_bUserChar == false)
        {
            CHAR_MONSTERINFO pkMonster = m_kBattlePower.GetCharMonsterInfo() as CHAR_MONSTERINFO;
            if (pkMonster != null)
                PlayMonsterVoice(pkMonster.DEATHSOUND);
        }
        else
        {
            PlayBattleVoice("DEATH");
        }
    }

    /// <summary>
    /// The knockback distance is the smaller of the force and the room left in the area, so a hit
    /// cannot push the character outside. It needs more than 1 unit of room and a character without
    /// the ATB flag that blocks knockback.
    /// </summary>
    public bool MakeDamageAction(Vector3 attackpos, float force)
    {
        // ATB 4144 blocks knockback.
        if (m_pkCharBase.IsCharATB(4144L) == false)
        {
            float distoverarea = TSingleton<GkMapManager>.Instance.CheckCharMoveArea(this);
            if (distoverarea > 1.0f)
            {
                Vector3 mypos = GetCharPos();
                Vector3 dir = mypos - attackpos;
                dir.y = 0.0f;
                dir.Normalize();
                // Pushes away from the attacker on the ground plane. Example: force 10 with 4
                // units of room moves 4 units.
                m_kDamagePos = mypos + dir * Math.Min(distoverarea, force);
                m_bDamageAction = true;
                // Knockback cancels manual moves and dashes and is reported with sync 4.
                StopCharMoving();
                m_bDashAction = false;
                SendAICharPos(m_kDamagePos, 4);
                return true;
            }
        }
        // Returns false when no knockback happened.
        return false;
    }

    /// <summary>
    /// A network knockback is placed 0.2 units higher to keep it above the ground.
    /// </summary>
    public void SetDamageAction(float x, float y, float z)
    {
        m_kDamagePos.x = x;
        m_kDamagePos.y = y + 0.2f;
        m_kDamagePos.z = z;
        m_bDamageAction = true;
        // Like MakeDamageAction it cancels a manual move, but it reports nothing.
        StopCharMoving();
    }

    private void MakeMovingAction()
    {
    }

    /// <summary>
    /// Revivable characters grant nothing. Otherwise it counts a kill, and in dungeons shows gold
    /// and rolls a drop with a second random generator seeded from the first roll.
    /// </summary>
    private void SetBattleReward()
    {
        if (m_bRevivalChar == true)
            return;
        // Every non-revivable kill counts toward area clears, even outside dungeons.
        TSingleton<GkBattleManager>.Instance.AddEnemyKillCount(1);
        if (GkBattleManager.IsDungeonBattle() == false)
            return;
        int charkind = m_kBattlePower.GetCharKind();
        BattleRewardDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
        // Gold effects show only while the reward dialog is open.
        if (kDlg != null && kDlg.IsShow() == true)
        {
            kDlg.SetKillCount(m_kBattlePower);
            if (m_kBattlePower.GetGoldReward() > 0)
            {
                TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_DROPGOLD, GetCharPos());
                // A random grade above 10 shows three gold effects instead of one.
                if (m_kBattlePower.GetRandomGrade() > 10)
                {
                    TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_DROPGOLD, GetCharPos());
                    TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_DROPGOLD, GetCharPos());
                }
                TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_GOLD");
            }
        }
        float fItem = UnityEngine.Random.value;
        if (fItem > 0.5f)
        {
            // Example: fItem 0.6 gives seed 60 + 6000 = 6060.
            int randseed = (int)(fItem * 100.0f) + (int)(fItem * 10000.0f);
            System.Random myRandom = new System.Random(randseed);
            GkCharMonster pkMonster = m_pkCharBase as GkCharMonster;
            if (pkMonster != null)
            {
                int dropitem = 0;
                int dropcount = 0;
                if (pkMonster.GetRandomDropItem(ref dropitem, ref dropcount, (float)myRandom.NextDouble()) == true)
                {
                    // The monster kind is passed along with the drop.
                    TSingleton<GkItemManager>.Instance.GiveItem(dropitem, dropcount, GAME.eItemUpdateType.ITEMUPDATE_BATTLERAND, charkind);
                }
            }
        }
    }
    public GAME.eEffectType GetWeaponHitEffect() { return m_eWeaponHitEffect; }
    public void SetHitEffect(GAME.eEffectType hiteffect)
    {
        m_eHitEffect = hiteffect;
    }
    public void SetCloneEffect(GAME.eEffectType effecttype, float lifetime)
    {
        GameObject pkRoot = GetCharRootObject();
        if (pkRoot == null)
            return;
        // The low point is divided by the model scale before the effect is attached to the root,
        // and the effect is destroyed after lifetime seconds.
        Vector3 pos = m_pkCharBase.Get3DChar().GetLowPosition();
        pos /= m_pkCharBase.Get3DChar().GetCharScale();
        GameObject pkEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(effecttype, pkRoot, pos, 1);
        if (pkEffect != null)
            GameObject.Destroy(pkEffect, lifetime);
    }

    /// <summary>
    /// Returns 0 when the character cannot revive. RevivalChar then leaves it waiting.
    /// </summary>
    private int GetRevivalAreaNum()
    {
        int reviveareanum = 0;
        if (m_bRevivalChar == true)
        {
            reviveareanum = TSingleton<GkBattleManager>.Instance.FindLifeAreaNum(m_eBattleCharType);
        }
        return reviveareanum;
    }

    /// <summary>
    /// Warps to an area where its side still lives, restores some HP, and clears the revival hold.
    /// The local player also gets a notice, and auto-skill is switched off.
    /// </summary>
    public void RevivalChar()
    {
        int areanum = GetRevivalAreaNum();
        if (areanum > 0)
        {
            // Warps straight into a living area of the same side, which leaves the old room and
            // joins the new one at once.
            BossActionMove(areanum, true);
            if (m_bUserChar == true && m_nBattleID == 1)
            {
                TSingleton<GkMapManager>.Instance.MoveCameraTarget(areanum);
                string noticestr = string.Empty;
                if (m_pkCharBase.GetCharLevel() < 10)
                {
                    noticestr = TSingleton<GkTextManager>.Instance.GetTextFromUI("newbiecare3");
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_TUTORIAL");
                }
                else
                {
                    noticestr = TSingleton<GkTextManager>.Instance.GetTextFromUI("newbiecare2");
                }
                TSingleton<GkUIManager>.Instance.SetGeneralNotice(noticestr);
                PlayerPrefs.SetInt("SaveAutoSkillUse", 0);
                if (pkAutoSkillDlg != null)
                    pkAutoSkillDlg.SetUseAuto();
            }

            // Revives with 50 HP added.
            UpdateHP(50);
            m_pkCharBase.SetCharActionSep();
            m_pkCharBase.SetAnimation(m_pkCharBase.GetIdleAnimation(), false, true);
            TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_GENERATE1, m_pkCharBase.GetCharPos());

            // The hold ends only on success; otherwise Update tries again next frame.
            m_nRevivalSkipFrame = 0;
        }
    }

    /// <summary>
    /// Plays the death. Revivable characters are reset and held by m_nRevivalSkipFrame until
    /// RevivalChar runs.
    /// </summary>
    public void DieChar()
    {
        if (m_pkCharBase != null)
        {
            m_pkCharBase.GetCharMove().MoveStop(true, false);
            // Tells the body whether a revival follows before starting its death action.
            m_pkCharBase.SetRevivalAfterDie(m_bRevivalChar);
            m_pkCharBase.GoToDieAction();        
        }
        if (m_bRevivalChar == true)
            InitRevival();
    }

    private void CreateReviveChar(int areanum)
    {
        // Followers never spawn revive monsters.
        if (m_nFollowID > 0)
            return;
        if (m_nReviveChar == 0)
            return;
        // No new monsters are created once 400 battle characters exist.
        if (TSingleton<GkBattleManager>.Instance.GetBattleCharCount() >= 400)
            return;
        CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(m_nReviveChar.ToString());
        if (kindinfo == null)
            return;
        CHAR_MONSTERINFO monstterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
        if (monstterinfo == null)
            return;

        // Example: creation count 7 gives unique 110008 and ID 2008.
        int currentcount = TSingleton<GkBattleManager>.Instance.GetCharCreateCount();
        NEW_MAKECHAR_INFO newcharinfo = new NEW_MAKECHAR_INFO();
        // New monster IDs come from the global creation count with fixed bases. Called monsters
        // add their loop index, so each gets its own ID.
        newcharinfo.CharUnique = 110001 + currentcount;
        newcharinfo.CharID = 2001 + currentcount;
        newcharinfo.CharName = kindinfo.NAMEKEY;
        newcharinfo.CharLevel = monstterinfo.BASELEVEL;
        newcharinfo.CharKind = m_nReviveChar;
        newcharinfo.CharRace = "Monster";
        newcharinfo.CharVocation = monstterinfo.VOCATION;
        newcharinfo.CharCountry = m_pkCharBase.GetCharCountryCode();

        int charid = TSingleton<GkCharManager>.Instance.SetChar(newcharinfo, true);
        GkCharMonster charmonster = TSingleton<GkCharManager>.Instance.GetChar(charid) as GkCharMonster;
        if (charmonster != null)
        {
            Vector3 reservepos = GetCharPos();
            // The new monster appears 20 units above this position and stays around the area's
            // center and size.
            charmonster.SetReservePos(reservepos.x, reservepos.y + 20.0f, reservepos.z);
            GkMapBase currentmap = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
            if (currentmap != null)
            {
                GkMapAreaInfo mapareainfo = currentmap.GetAreaInfo(areanum);
                if (mapareainfo != null)
                    charmonster.SetMoveCenterPos(mapareainfo.GetCenterPos(), currentmap.GetAreaSize());
            }
            // Joins the battle on this fighter's side.
            TSingleton<GkBattleManager>.Instance.PrepareBattleEnemyChar(charmonster, areanum, GetBattleCharType(), false, string.Empty, 0, false);
            TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_GENERATE1, reservepos);
        }
    }

    /// <summary>
    /// Summons the listed allies once per character, on the first battle start. Revivable and
    /// follower characters never summon.
    /// </summary>
    private void CreateCallChar()
    {
        if (m_nFollowID > 0)
            return;
        if (m_bRevivalChar == true || m_bCallChar == true)
            return;
        if (m_nCallCharKind == 0 || m_nCallCharNum == 0)
            return;
        if (TSingleton<GkBattleManager>.Instance.GetBattleCharCount() >= 400)
            return;
        CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(m_nCallCharKind.ToString());
        if (kindinfo == null)
            return;
        CHAR_MONSTERINFO monstterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
        if (monstterinfo == null)
            return;

        int currentcount = TSingleton<GkBattleManager>.Instance.GetCharCreateCount();
        bool bSound = true;
        // Each call uses the same creation count plus its index.
        for (int i = 0; i < m_nCallCharNum; i++)
        {
            NEW_MAKECHAR_INFO newcharinfo = new NEW_MAKECHAR_INFO();
            newcharinfo.CharUnique = 110001 + currentcount + i;
            newcharinfo.CharID = 2001 + currentcount + i;
            newcharinfo.CharName = kindinfo.NAMEKEY;
            newcharinfo.CharLevel = monstterinfo.BASELEVEL;
            newcharinfo.CharKind = m_nCallCharKind;
            newcharinfo.CharRace = "Monster";
            newcharinfo.CharVocation = monstterinfo.VOCATION;
            newcharinfo.CharCountry = m_pkCharBase.GetCharCountryCode();

            int charid = TSingleton<GkCharManager>.Instance.SetChar(newcharinfo, true);
            GkCharMonster charmonster = TSingleton<GkCharManager>.Instance.GetChar(charid) as GkCharMonster;
            if (charmonster != null)
            {
                int areanum = GetAreaNum();
                Vector3 reservepos = GetCharPos();
                GkMapBase currentmap = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
                if (currentmap != null)
                {
                    GkMapAreaInfo mapareainfo = currentmap.GetAreaInfo(areanum);
                    if (mapareainfo != null)
                    {
                        Vector3 mappos = mapareainfo.GetCenterPos();
                        charmonster.SetMoveCenterPos(mapareainfo.GetCenterPos(), currentmap.GetAreaSize());
                        if (reservepos == Vector3.zero)
                            reservepos = mappos;
                    }
                }
                // Called monsters appear 200 units above and fall in. The position falls back to
                // the area center when the caller is at the origin.
                charmonster.SetReservePos(reservepos.x, reservepos.y + 200.0f, reservepos.z);
                // Called monsters are prepared with this fighter's battle ID as an extra argument.
                TSingleton<GkBattleManager>.Instance.PrepareBattleEnemyChar(charmonster, areanum, GetBattleCharType(), false, string.Empty, GetBID(), true);
                TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_GENERATE1, reservepos);
                // The spawn sound plays once per summon.
                if (bSound == true)
                {
                    TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_SPAWN");
                    bSound = false;
                }
            }
        }
        // Marked done even if some creations failed.
        m_bCallChar = true;
    }

    /// <summary>
    /// Removes a dead character. The local player's death reports the loss for the current mode. It
    /// then releases the minimap slot, may spawn a revive monster, detaches from the leader,
    /// reports zero HP and resets.
    /// </summary>
    public void DeleteChar(int prevareanum)
    {
        if (m_pkCharBase != null)
        {
            // A body with ID 1 reports a loss according to the mode.
            if (m_pkCharBase.GetID() == 1)
            {
                if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_FIGHT)
                {
                    // Example: a roll of 37 is raised to 38.
                    int fightrand = UnityEngine.Random.Range(0, 100);
                    if (fightrand % 2 == 1)
                        fightrand += 1;

                    SOCKET_FIGHT_RESULT_REQ kPacket = new SOCKET_FIGHT_RESULT_REQ();
                    kPacket.fight = fightrand;
                    TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_FIGHT_RESULT_REQ, kPacket);
                }
                else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP)
                {
                    SOCKET_PVP_END_REQ kPacket = new SOCKET_PVP_END_REQ();
                    kPacket.roomid = TSingleton<GkBattleManager>.Instance.GetPVPRoomID();
                    TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_PVP_END_REQ, kPacket);
                    // The PVP room ID is cleared after the end packet.
                    TSingleton<GkBattleManager>.Instance.SetPVPRoomID(0);
                }
                else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_STAGE)
                {
                }
                else if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_WAVE)
                {
                    // Wave mode leaves the wave room and shows a round-failed message.
                    SOCKET_WAVE_LEAVE_REQ kPacket = new SOCKET_WAVE_LEAVE_REQ();
                    kPacket.cuid = TSingleton<GameClient>.Instance.CharUnique;
                    TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_WAVE_LEAVE_REQ, kPacket);
                    TSingleton<GkBattleManager>.Instance.SetWaveRoomID(0);
                    string noticestr = TSingleton<GkTextManager>.Instance.GetTextFromUI("roundfail");
                    TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(noticestr, eUIButtonEvent.UIBTNEVENT_CLOSE);
                }
                else
                {
                    // Other modes offer a return to the tree, report the map result, stop the
                    // battle and mark HP zero on the skill bar.
                    TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(TSingleton<GkTextManager>.Instance.GetTextFromUI("dietotree"), eUIButtonEvent.UIBTNEVENT_GOTOTREE);
                    TSingleton<GkBattleManager>.Instance.SendPacketMapClearInfo(1, 0);
                    TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_BattleDie");
                    TSingleton<GkBattleManager>.Instance.SetBattleStatus(false);
                    if (pkAutoSkillDlg != null)
                        pkAutoSkillDlg.SetHPZero();
                    PlayBattleUI("UI_LOSER");
                }
            }
            m_pkCharBase.GoToDieAction();
        }
        // Bosses free their minimap marker for their side.
        if (m_bBossChar == true)
        {
            MiniMapDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MINIMAP_DLG) as MiniMapDlg;
            if (pkDlg != null)
            {
                bool bAlly = false;
                bool bEnemy = false;
                if (m_eBattleCharType == GAME.eBattleCharType.ALLY)
                    bAlly = true;
                if (m_eBattleCharType == GAME.eBattleCharType.ENEMY)
                    bEnemy = true;
                pkDlg.SetDisablePosIndicator(bAlly, bEnemy, m_nMinimapPosIndex);
            }
            // A user boss following the local player clears the friend ID.
            if (m_bUserChar == true && m_pkFollowChar != null && m_pkFollowChar.GetBID() == 1)
            {
                TSingleton<GkCharManager>.Instance.SetUseFriendID(0);
            }
        }
        // A revive monster spawns in the area given by the caller.
        if (m_nReviveChar > 0)
            CreateReviveChar(prevareanum);
        // A follower unregisters from its leader, which may weaken the leader.
        if (m_nFollowID > 0)
        {
            m_pkFollowChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(m_nFollowID);
            if (m_pkFollowChar != null && m_pkFollowChar.IsValidChar() == true)
            {
                m_pkFollowChar.DelFollower(GetBID());
            }
        }
        // HP goes to zero before the report, so the server gets 0 and Init then clears the state.
        SetHP(0);
        SendAIHPInfo(null);
        Init();
    }

    /// <summary>
    /// Users get their auto skills plus ultra skills (ultra skills are not used in PVP). Monsters
    /// get table skills whose grade scales with difficulty and whose level is base level / 5.
    /// </summary>
    private void SetBattleSkill()
    {
        if (m_pkCharBase == null)
            return;
        // Both lists are rebuilt from scratch.
        m_kSkillList.Clear();
        m_kSpecialSkillList.Clear();
        if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_USER)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser != null)
            {
                List<int> AutoSkillList = pkUser.GetBattleAutoSkillList();
                if (AutoSkillList != null && AutoSkillList.Count > 0)
                {
                    foreach (int skillid in AutoSkillList)
                    {
                        GkBattleCharSkill skillinfo = new GkBattleCharSkill();
                        GkCharSkillInfo charskill = pkUser.GetSkillInfo(skillid);
                        if (charskill != null)
                        {
                            // Each auto skill copies the user's skill info and table data and
                            // checks its cooldown; skills the user lacks are skipped.
                            skillinfo.CharSkill.Set(charskill);
                            skillinfo.SkillData = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
                            skillinfo.CheckCoolTime();
                            m_kSkillList.Add(skillinfo);
                        }
                    }
                }

                if (GkBattleManager.IsUserPVPMode() == false)
                {
                    List<GkCharSkillInfo> charskilllist = pkUser.GetSkillListInfo();
                    if (charskilllist != null && charskilllist.Count > 0)
                    {
                        foreach (GkCharSkillInfo skillinfo in charskilllist)
                        {
                            SKILL_INFO skilldata = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillinfo.m_nSkillID.ToString());
                            if (skilldata == null)
                                continue;
                            // Only skills with ATB 256 count as ultra skills.
                            if (skilldata.IsATB(256L) == false)
                                continue;
                            GkBattleCharSkill ultraskillinfo = new GkBattleCharSkill();
                            ultraskillinfo.CharSkill.Set(skillinfo);
                            ultraskillinfo.SkillData = skilldata;
                            ultraskillinfo.CheckCoolTime();
                            m_kSpecialSkillList.Add(ultraskillinfo);
                        }
                    }
                }

                // Caches the auto-skill dialog for the local player and fills it.
                if (GetBID() == 1)
                {
                    pkAutoSkillDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEAUTOSKILL_DLG) as BattleAutoSkillDlg;
                    if (pkAutoSkillDlg != null)
                        pkAutoSkillDlg.SetAutoSkill();
                }
            }
        }
        else if (m_pkCharBase.GetCharKindType() == eCharKindType.CKT_MONSTER)
        {
            GkCharMonster pkMonster = m_pkCharBase as GkCharMonster;
            if (pkMonster != null)
            {
                CHAR_MONSTERINFO monsterinfo = pkMonster.GetMonsterInfo() as CHAR_MONSTERINFO;
                if (monsterinfo != null)
                {
                    for (int i = 0; i < monsterinfo.ADDSKILL.Length; i++)
                    {
                        if (monsterinfo.ADDSKILL[i] > 0)
                        {
                            GkBattleCharSkill newinfo = new GkBattleCharSkill();
                            newinfo.CharSkill.m_nSkillID = monsterinfo.ADDSKILL[i];
                            // Example: MONGRADE 1 at difficulty 2 gives grade 4; base level 23
                            // gives level 4.
                            newinfo.CharSkill.m_nGrade = (monsterinfo.MONGRADE + 1) * GkBattleManager.Difficulty;
                            newinfo.CharSkill.m_nLevel = monsterinfo.BASELEVEL / 5;
                            newinfo.SkillData = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(monsterinfo.ADDSKILL[i].ToString());
                            newinfo.CheckCoolTime();
                            m_kSkillList.Add(newinfo);
                        }
                    }
                }
            }
        }
    }
    public List<GkBattleCharSkill> GetSkillList()
    {
        return m_kSkillList;
    }
    public List<GkBattleCharSkill> GetSpecialSkillList()
    {
        return m_kSpecialSkillList;
    }
    public GkBattleCharSkill GetBattleSkill(int skillid)
    {
        // Searches regular skills first, then ultra skills; the first match wins.
        foreach (GkBattleCharSkill charskill in m_kSkillList)
        {
            if (charskill.CharSkill.m_nSkillID == skillid)
                return charskill;
        }
        foreach (GkBattleCharSkill charskill in m_kSpecialSkillList)
        {
            if (charskill.CharSkill.m_nSkillID == skillid)
                return charskill;
        }
        return null;
    }

    /// <summary>
    /// Queue of skills shared by other players, cast oldest first by CollectSkillAttack.
    /// </summary>
    private List<GkSkillCollectInfo> kSkillCollectList;
    public void AddSkillCollect(int charunique, int skillid, int usersp, string username)
    {
        GkSkillCollectInfo newinfo = new GkSkillCollectInfo();
        newinfo.SetCollectInfo(charunique, skillid, usersp, username);
        kSkillCollectList.Add(newinfo);
    }

    /// <summary>
    /// Returns the skill index to use, or -1. Monsters try a random affordable skill twice on 70%
    /// of rolls. Users go through skills starting at the focus index, with a 1-second gap between
    /// picks, or use a reserved skill.
    /// </summary>
    private int DecideSkillUse(float randval)
    {
        if (m_bUserChar == false)
        {
            if (m_kSkillList.Count > 0 && randval < 0.7f)
            {
                int useskill = FindRandomSkill();
                if (useskill < 0)
                    useskill = FindRandomSkill();
                if (useskill >= 0)
                    return useskill;
            }
        }
        else
        {
            // Holds user picks for 1 second after the last one.
            if (Time.time - fSkillFocusTime < 0.0f)
                return -1;
            // Reserved 0 forces a plain attack.
            if (nReservedSkillID == 0)
                return -1;
            // Without a reservation, manual mode uses no skill.
            if (nReservedSkillID < 0 && bUseAutoSkill == false)
                return -1;

            for (int i = 0; i < m_kSkillList.Count; i++)
            {
                if (m_kSkillList[i].IsValidSkill() == false)
                    continue;
                // && binds before ||: a slot is taken when it matches the reserved ID, or when
                // auto is on and the slot is at or after the focus.
                if (nReservedSkillID > 0 && nReservedSkillID == m_kSkillList[i].GetSkillID() ||
                     bUseAutoSkill == true && i >= nSkillFocusIndex)
                {
                    nSkillFocusIndex = i + 1;
                    // The focus wraps after seven slots, matching the auto-skill bar.
                    if (nSkillFocusIndex >= 7)
                        nSkillFocusIndex = 0;
                    fSkillFocusTime = Time.time + 1.0f;
                    if (pkAutoSkillDlg != null)
                        pkAutoSkillDlg.ChangeFocus(i);
                    return i;
                }
            }
            // A pass with nothing usable restarts the focus at slot 0.
            nSkillFocusIndex = 0;
        }
        return -1;
    }

    /// <summary>
    /// Picks one random skill. It returns -1 when that skill is not ready or not affordable, and
    /// does not look for another.
    /// </summary>
    private int FindRandomSkill()
    {
        int useskill = UnityEngine.Random.Range(0, m_kSkillList.Count);
        if (m_kSkillList[useskill].IsValidSkill() == true && GetNeedMP(m_kSkillList[useskill].GetNeedMP()) <= GetMP())
            return useskill;
        return -1;
    }

    private int CheckMultiSkill(float randval)
    {
        int doubleper = 0;
        // Users only, on rolls above 0.5: grade gives 80 + 10 per grade, rangers 80, anyone else
        // 70.
        if (m_bUserChar == true && randval > 0.5f)
        {
            int chargrade = m_kBattlePower.GetCharGrade();
            if (chargrade > 0)
            {
                doubleper = 80 + 10 * chargrade;
            }
            else if (m_pkCharBase.CheckEnableVocation(GAME.eCharBaseVocation.RANGER))
                doubleper = 80;
            else
                doubleper = 70;
        }
        return doubleper;
    }

    /// <summary>
    /// A skill that cannot be used sets bForceDefaultAttack, so the next decision makes a plain
    /// attack instead. Self-buff skills need no target.
    /// </summary>
    public void SkillAttack(int skillindex, float randval, bool checktime)
    {
        // A bad index forces a plain attack next time.
        if (skillindex < 0 || skillindex >= m_kSkillList.Count)
        {
            bForceDefaultAttack = true;
            return;
        }

        GkBattleCharSkill pkCharSkill = m_kSkillList[skillindex];
        if (pkCharSkill == null)
        {
            bForceDefaultAttack = true;
            return;
        }

        // Only damage type 10 can be cast while attacks are blocked.
        if (m_bPreventAttack == true && pkCharSkill.SkillData.DAMAGETYPE != 10)
            return;

        // Non-self skills need a valid target.
        if (pkCharSkill.IsATB(1L) == false && IsValidBattleTarget() == false)
            return;

        if (bUseAutoSkill == true)
        {
            if (pkCharSkill.IsATB(8L) == true)
            {
                // An auto-cast skill that needs range is skipped when the target is further away
                // than half its range.
                if (GetTargetDistance() > pkCharSkill.SkillData.NUMPARAM2 / 2.0f)
                {
                    bForceDefaultAttack = true;
                    return;
                }
            }
            else if (pkCharSkill.SkillData.DAMAGETYPE == 10 ||
                pkCharSkill.SkillData.DAMAGETYPE == 11)
            {
                // Auto-cast heal skills (types 10 and 11) are kept until HP falls to 90% or below.
                if (GetHP() > GetMaxHP() * 90 / 100)
                {
                    bForceDefaultAttack = true;
                    return;
                }
            }

        }

        // MP cost after reduction.
        int useneedmp = GetNeedMP(pkCharSkill.GetNeedMP());
        if (useneedmp > GetMP())
        {
            bForceDefaultAttack = true;
            return;
        }

        // Casting stops walking without changing the animation.
        if (m_pkCharBase.GetCharMove().IsMoving() == true)
            m_pkCharBase.GetCharMove().MoveStop(false, false);

        // MP is spent before the AI-mode early return, so a skill sent to the server still costs
        // MP.
        UpdateMP(-useneedmp);

        bool bUltra = false;
        int bDoubleRate = 0;
        // Crit and multi rolls need a target; self skills get neither.
        if (m_pkBattleTargetChar != null)
        {
            float diffper = 0;
            if (m_pkBattleTargetChar != null)
                diffper = m_pkBattleTargetChar.GetEvasionRate() - GetCriticalRate();
            if (GetBID() == 1)
            {
                bUltra = randval > 0.8f && diffper < randval ? true : false;
            }
            else
                bUltra = randval > 0.9f && diffper < randval ? true : false;

            if (bUltra == false)
                bDoubleRate = CheckMultiSkill(randval);
        }

        if (GkBattleManager.IsAIMode() == true)
        {
            int attackmode = 0;
            if (bUltra == true)
                attackmode = 1;
            else if (bDoubleRate > 0)
                attackmode = bDoubleRate;
            SendAIBattleInfo(pkCharSkill.GetSkillID(), attackmode);
            return;
        }

        // Outside AI modes the skill is played here.
        SkillAction(bUltra, pkCharSkill, bDoubleRate, checktime);
    }

    public void RewardSkillAttack()
    {
        if (m_bPreventAttack == true)
            return;

        // The shared reward skill costs no MP and cannot crit or multi-cast.
        GkBattleCharSkill pkRewardSkill = TSingleton<GkBattleManager>.Instance.GetUserRewardSkill();
        if (pkRewardSkill == null)
        {
            bForceDefaultAttack = true;
            return;
        }

        if (pkRewardSkill.IsATB(1L) == false && IsValidBattleTarget() == false)
            return;

        if (m_pkCharBase.GetCharMove().IsMoving() == true)
            m_pkCharBase.GetCharMove().MoveStop(false, false);

        bool bUltra = false;
        int bDoubleRate = 0;

        // Passed without the cooldown check, so it fires at once.
        SkillAction(bUltra, pkRewardSkill, bDoubleRate, false);

        // Cleared after casting, so one reward skill is used per SetReadyRewardSkill.
        bReadyRewardSkill = false;
    }

    public void SkillAction(bool critical, GkBattleCharSkill charskill, int multirate, bool checktime)
    {
        // Plays a chosen skill: damage goes through the battle manager's SkillAttackEffect, then
        // the animation, voice, wait and cooldown are set. With checktime set, nothing happens
        // while the previous wait runs.
        if (checktime == true && m_fAttackDeltaTime > 0.0f)
            return;
        bool bHolyMagic = false;
        // ATB 16 skills with SKILLFUNC 4 are holy magic; other ATB 16 skills add a move mark
        // unless optimization is on.
        if (charskill.SkillData.IsATB(16L) == true)
        {
            if (charskill.SkillData.SKILLFUNC == 4)
                bHolyMagic = true;
            else if (TSingleton<GameClient>.Instance.IsOptimize() == false)
                TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_MOVEMARK, GetCharPos());
        }
        if (charskill.IsATB(1L) == false)
        {
            // Damage is skill power plus the skill's total damage.
            int damage = GetSkillPower();
            damage += charskill.GetTotalDamage();
            if (multirate <= 0)
            {
                TSingleton<GkBattleManager>.Instance.SkillAttackEffect(charskill, this, m_pkBattleTargetChar, damage, critical, GetDamageTime1());
            }
            else
            {
                // Multi-casts split the damage by percent over two hits. Example: 300 at 90% gives
                // two hits of 270.
                damage = damage * multirate / 100;
                TSingleton<GkBattleManager>.Instance.SkillAttackEffect(charskill, this, m_pkBattleTargetChar, damage, critical, GetDamageTime1());
                TSingleton<GkBattleManager>.Instance.SkillAttackEffect(charskill, this, m_pkBattleTargetChar, damage, critical, GetDamageTime2());
            }

            if (bHolyMagic == false)
            {
                // SKILLFUNC 3 uses Attack4, ATB 16 uses Skill2, anything else Skill1; holy magic
                // plays Stay2 instead.
                if (charskill.SkillData.SKILLFUNC == 3)
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Attack4);
                else if (charskill.SkillData.IsATB(16L) == true)
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Skill2);
                else
                    m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Skill1);
                if (UnityEngine.Random.value < 0.5f)
                    PlayBattleVoice("ATTACK2");
                else
                    PlayBattleVoice("SKILL1");
            }
            else
            {
                m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Stay2);
                PlayBattleVoice("SKILL2");
            }
        }
        else
        {
            // Self skills play Buff1 and apply the effect to this fighter with no damage.
            m_fAttackAniTime = m_pkCharBase.SetAnimation(eCharAniType.Buff1);
            TSingleton<GkBattleManager>.Instance.SkillAttackEffect(charskill, this, this, 0, false, 0.0f);
            PlayBattleVoice("BUFF");
        }
        // Reward skills put no cooldown or timer on the character.
        if (bReadyRewardSkill == false)
        {
            // Example: skill interval 5 and a 1.2-second animation give a 3-second wait, or 5 for
            // holy magic.
            if (bHolyMagic == true)
                m_fAttackDeltaTime = Mathf.Max(m_fAttackAniTime, GetSkillInterval());
            else
                m_fAttackDeltaTime = Mathf.Max(m_fAttackAniTime, GetSkillInterval() * 0.6f);
            // User cooldowns are set through the user body.
            if (m_bUserChar == true)
                charskill.SetCoolTime((GkCharUser)m_pkCharBase);
            else
                charskill.SetCoolTime();
            if (GetBID() == 1)
            {
                if (pkAutoSkillDlg != null)
                    pkAutoSkillDlg.UseSkill(charskill.GetSkillID());
                // Outside versus and user PVP modes the local player gets skill experience.
                if (GkBattleManager.IsBattleVSMode() == false && GkBattleManager.IsUserPVPMode() == false)
                {
                    BattleRewardDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
                    if (kDlg != null)
                        kDlg.SetSkillExp(charskill.GetSkillID(), 1);
                }
            }
            // A reserved skill is cleared after it is cast.
            if (nReservedSkillID > 0)
                InitReserveSkillID();
        }

        // Local SKILLFUNC 2 skills with NUMPARAM2 above 0 tell the server about the buff.
        if (GetBID() == 1 && charskill.SkillData.SKILLFUNC == 2 && charskill.SkillData.NUMPARAM2 > 0)
        {
            SOCKET_SKILL_BUFF_REQ kPacket = new SOCKET_SKILL_BUFF_REQ();
            kPacket.charunique = TSingleton<GameClient>.Instance.CharUnique;
            kPacket.skillid = charskill.CharSkill.m_nSkillID;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_SKILL_BUFF_REQ, kPacket);
        }

        // Shows the skill name on the model.
        if (m_pkCharBase != null && m_pkCharBase.Get3DChar() != null)
            m_pkCharBase.Get3DChar().SetSkillStatus(charskill.GetSkillName());
    }

    /// <summary>
    /// Casts the oldest collected skill with the average of both casters' power. The originating
    /// player is told how many enemies were present.
    /// </summary>
    public void CollectSkillAttack(float randval)
    {
        if (IsValidBattleTarget() == false)
            return;
        if (kSkillCollectList.Count <= 0)
            return;
        // Works on the front of the queue.
        GkSkillCollectInfo collectinfo = kSkillCollectList[0];
        int skillid = collectinfo.GetSkillID();
        GkBattleCharSkill charskill = GetBattleSkill(skillid);
        if (charskill == null)
            return;
        bool bUltra = false;
        // Example: collected power 300 and own power 200 give 250 before skill damage.
        int damage = (collectinfo.GetSkillPower() + GetSkillPower()) / 2;
        damage += charskill.GetTotalDamage();
        TSingleton<GkBattleManager>.Instance.SkillAttackEffect(charskill, this, m_pkBattleTargetChar, damage, bUltra, 0.0f);
        int enemycount = 0;
        GkBattleRoom kInvolvedBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(GetAreaNum());
        if (kInvolvedBattleRoom != null)
            enemycount = kInvolvedBattleRoom.GetEnemyCharCount(eBattleCharType.ALLY);
        if (GkBattleManager.IsDungeonBattle() == true)
        {
            BattleRewardDlg kDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_BATTLEREWARD_DLG) as BattleRewardDlg;
            if (kDlg != null)
                kDlg.SetSkillExp(charskill.GetSkillID(), 1);
        }

        // Only the local player reports back, and never for its own collected skill.
        if (GetBID() == 1 && collectinfo.GetCharUnique() > 0 && collectinfo.GetCharUnique() != GetCharUnique())
        {
            SOCKET_SKILL_COLLECTRESULT_REQ kPacket = new SOCKET_SKILL_COLLECTRESULT_REQ();
            kPacket.charunique = collectinfo.GetCharUnique();
            kPacket.skillid = skillid;
            kPacket.dmgcount = enemycount;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_SKILL_COLLECTRESULT_REQ, kPacket);
        }
        kSkillCollectList.RemoveAt(0);
        // The next collected skill waits the skill's waiting time.
        fCollectSkillWaiting = Time.time + charskill.SkillData.WAITINGTIME;
        if (pkAutoSkillDlg != null)
            pkAutoSkillDlg.ShowNoticeCollect(charskill.GetSkillName(), collectinfo.GetUserName());
    }

    public void SetReadyRewardSkill()
    {
        bReadyRewardSkill = true;
    }

    /// <summary>
    /// Routes a status. SELFNORMAL lasts one hit or a few, SELFDOUBLE is a timed buff that lasts
    /// half as long on monsters, and DEBUFF replaces the current debuff. The DEFENSE_UP debuff slot
    /// blocks control debuffs.
    /// </summary>
    public void SetDamageType(GAME.eBattleDamageKind dmgkind, GAME.eBattleDamageType dmgtype, float lifetime, int param)
    {
        // A negative lifetime cancels the status.
        if (lifetime < 0.0f)
            return;
        float randval = UnityEngine.Random.value;
        GAME.eBattleDamageType calctype = GAME.eBattleDamageType.DMGTYPE_NONE;
        float stunlifetime = 0.0f;
        switch (dmgkind)
        {
            case eBattleDamageKind.SELFNORMAL:
                // SELFNORMAL ignores lifetime; it is counted in hits instead.
                lifetime = 0.0f;
                PushDamageStatus(dmgtype, lifetime, UnityEngine.Random.value, param);
                m_eDamageStatus = dmgtype;
                calctype = m_eDamageStatus;
                break;
            case eBattleDamageKind.DMGKIND_BUFF:
                // Example: a 600-second buff lasts 300 seconds on a non-user.
                if (IsUserChar() == false)
                    lifetime /= 2;            
                PushDamageStatus(dmgtype, lifetime, UnityEngine.Random.value, param);
                calctype = dmgtype;
                break;
            case eBattleDamageKind.DMGKIND_DEBUFF:
                bool bSetDebuff = true;
                // The PROTECT status in the debuff slot keeps out the listed control debuffs;
                // other debuffs still replace it.
                if (m_eDeBuffStatus == eBattleDamageType.DMGTYPE_PROTECT)
                {
                    switch (dmgtype)
                    {
                        case eBattleDamageType.STUN:
                        case eBattleDamageType.DMGTYPE_FAINT:
                        case eBattleDamageType.LIMIT_SPELL:
                        case eBattleDamageType.SHOCKED:
                        case eBattleDamageType.SLOWED:
                        case eBattleDamageType.SETDELAY:
                            bSetDebuff = false;
                            break;
                    }
                }
                if (bSetDebuff == true)
                {
                    PushDamageStatus(dmgtype, lifetime, UnityEngine.Random.value, param);
                    m_eDeBuffStatus = dmgtype;
                    calctype = m_eDeBuffStatus;
                    // Debuffs that block moving or attacking also show a stun on the model for
                    // their lifetime.
                    if (m_bPreventMoving == true || m_bPreventAttack == true)
                        stunlifetime = lifetime;
                    // A sound plays when param is above 0.
                    if (param > 0)
                        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_DMGBUFF");
                }
                break;
            default:
                return;
        }

        // The model shows the status for its lifetime.
        if (m_pkCharBase != null && m_pkCharBase.Get3DChar() != null)
        {
            if (stunlifetime > 0.0f)
                m_pkCharBase.Get3DChar().SetSturnTime(stunlifetime, true);
            m_pkCharBase.Get3DChar().SetDamageStatus(calctype, lifetime);
        }
    }
    public void SetDamageTension(GkBattleChar pkAttacker)
    {
        // Knockback of up to 20 units away from the attacker.
        MakeDamageAction(pkAttacker.GetCharPos(), 20.0f);
    }

    private void InitDamageType()
    {
        InitDamageStatus();
        InitBuffStatus();
        InitDeBuffStatus();
    }

    private void InitDamageStatus()
    {
        m_nStatusCount = 0;
        m_eDamageStatus = GAME.eBattleDamageType.DMGTYPE_NONE;
        // 100 means incoming damage is not scaled.
        m_nInstantDamagePercent = 100;
        m_nInstantIntervalPercent = 0;
    }
    private void InitBuffStatus()
    {
        m_nBuffAttackPercent = 0;
        m_nBuffDefensePercent = 0;
        // Destroys every slot effect and clears all timers and defense values.
        for (int i = 0; i < 6; i++)
        {
            if (m_pkBuffEffect[i] != null)
            {
                GameObject.DestroyImmediate(m_pkBuffEffect[i]);
                m_pkBuffEffect[i] = null;
            }
            m_fBuffStatusTimer[i] = 0.0f;
            m_nBuffStatusDefense[i] = 0;
        }
        m_nCounterAttackPercent = 0;
    }
    private void InitDeBuffStatus()
    {
        m_eDeBuffStatus = GAME.eBattleDamageType.DMGTYPE_NONE;
        m_nDebuffDamagePercent = 0;
        if (m_pkStatusEffect != null)
        {
            GameObject.DestroyImmediate(m_pkStatusEffect);
            m_pkStatusEffect = null;
        }
        m_fDebuffStatusTimer = 0.0f;
        m_nDamageParam = 0;
        m_fSelfDamageTimer = 0.0f;
        m_bPreventMoving = false;
        m_bPreventAttack = false;
        m_nAttackIntervalPercent = 0;
        // Also removes any stun shown on the model.
        if (m_pkCharBase != null && m_pkCharBase.Get3DChar() != null)
            m_pkCharBase.Get3DChar().SetSturnTime(0.0f, true);
    }

    private void InitBuffByTime(int index)
    {
        if (m_pkBuffEffect[index] != null)
        {
            GameObject.DestroyImmediate(m_pkBuffEffect[index]);
            m_pkBuffEffect[index] = null;
        }
        m_nBuffStatusDefense[index] = 0;
        m_fBuffStatusTimer[index] = 0.0f;
        // Recomputes the defense percent after emptying the slot.
        SetBuffDamagePercent();
        // Only slots 3 and 1 hold state beyond the defense value: the counter percent and the
        // attack percent.
        switch (index)
        {
            case 4:
                break;
            case 0:
                break;
            case 2:
                break;
            case 3:
                m_nCounterAttackPercent = 0;
                break;
            case 5:
                break;
            case 1:
                m_nBuffAttackPercent = 0;
                break;
        }
    }
    private GAME.eBuffTimeType GetBuffTypeChange(GAME.eBattleDamageType dmgtype)
    {
        switch (dmgtype)
        {
            case GAME.eBattleDamageType.DMGTYPE_PROTECT:
                return eBuffTimeType.DMGBUFF_PROTECT;
            case GAME.eBattleDamageType.DMGTYPE_STONEBODY:
                return eBuffTimeType.DMGBUFF_STONEBODY;
            case GAME.eBattleDamageType.DMGTYPE_INVISIBLE:
                return eBuffTimeType.DMGBUFF_INVISIBLE;
            case GAME.eBattleDamageType.DMGTYPE_REFLECT:
                return eBuffTimeType.DMGBUFF_REFLECT;
            case GAME.eBattleDamageType.DMGTYPE_HOLYSPIRIT:
                return eBuffTimeType.DMGBUFF_HOLYSPIRIT;
            case GAME.eBattleDamageType.DMGTYPE_OVERMIND:
                return eBuffTimeType.DMGBUFF_OVERMIND;
            // Every other status maps to SKILL_TIMER; IsBuffStatus returns false unless the index
            // is 0..5.
            default:
                return eBuffTimeType.SKILL_TIMER;
        }
    }
    /// <summary>
    /// Sets the defense percent to the highest slot value, so an expired buff lowers it.
    /// </summary>
    private void SetBuffDamagePercent()
    {
        m_nBuffDefensePercent = 0;
        for (int i = 0; i < 6; i++)
        {
            if (m_nBuffDefensePercent < m_nBuffStatusDefense[i])
                m_nBuffDefensePercent = m_nBuffStatusDefense[i];
        }
    }

    public bool IsDamageStatus(GAME.eBattleDamageType dmgtype) { return m_eDamageStatus == dmgtype; }
    public bool IsBuffStatus(GAME.eBattleDamageType dmgtype)
    {
        int index = (int)GetBuffTypeChange(dmgtype);
        if (index < 0 || index >= 6)
            return false;
        // Active until Time.time passes the slot's end time.
        if (Time.time > m_fBuffStatusTimer[index])
            return false;
        return true;
    }
    public bool IsDeBuffStatus(GAME.eBattleDamageType dmgtype) { return m_eDeBuffStatus == dmgtype; }

    /// <summary>
    /// Scales only negative values: the instant percent first, then the debuff bonus, then the best
    /// defense buff reduction. Example: -100 at 100%, then +20% gives -120, then 50% defense gives
    /// -60.
    /// </summary>
    private int GetDamageIncrease(int hitdamage)
    {
        if (hitdamage < 0)
        {
            hitdamage = hitdamage * m_nInstantDamagePercent / 100;
            hitdamage += hitdamage * m_nDebuffDamagePercent / 100;
            hitdamage -= hitdamage * m_nBuffDefensePercent / 100;
        }
        return hitdamage;
    }

    private int GetAttackIncrease()
    {
        return m_nBuffAttackPercent;
    }

    /// <summary>
    /// Each timed buff uses one of six slots. A shorter new buff never replaces a longer one that
    /// is already running. Applying a buff clears any active debuff.
    /// </summary>
    private void PushDamageStatus(GAME.eBattleDamageType DamageStatus, float lifetime, float randomvalue, int param)
    {
        switch (DamageStatus)
        {
            case eBattleDamageType.VIOLENCE:
                m_nInstantDamagePercent = param;
                m_nStatusCount = 1;
                break;
            case eBattleDamageType.FEARLESS:
                m_nInstantDamagePercent = param;
                m_nStatusCount = 2;
                break;
            case eBattleDamageType.MINIMAL:
                m_nInstantDamagePercent = param;
                m_nStatusCount = 1;
                break;

            case eBattleDamageType.STUN:
                // Each debuff first clears the previous one and its effect.
                InitDeBuffStatus();
                GameObject pkRoot = null;
                if (m_pkCharBase != null)
                {
                    pkRoot = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.BUFF_STUN, pkRoot, Vector3.zero, 1);
                // The end time is absolute and checked in ActionDamageStatus.
                m_fDebuffStatusTimer = Time.time + lifetime;
                m_nDebuffDamagePercent = param;
                // STUN blocks moving and attacking and stops the body.
                m_bPreventMoving = true;
                m_bPreventAttack = true;
                MoveStop(true);
                break;
            case eBattleDamageType.DMGTYPE_FAINT:
                InitDeBuffStatus();
                GameObject pkRoot2 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot2 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_FAINT, pkRoot2, Vector3.zero, 1);
                m_fDebuffStatusTimer = Time.time + lifetime;
                // On monsters FAINT sets the 180% hit-delay percent, and it starts the tick timer
                // at 1 second.
                if (m_bUserChar == false)
                    m_nAttackIntervalPercent = 180;
                m_nDamageParam = param;
                m_fSelfDamageTimer = 1.0f;
                break;
            case eBattleDamageType.LIMIT_SPELL:
                InitDeBuffStatus();
                GameObject pkRoot3 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot3 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.BUFF_LIMIT_SPELL, pkRoot3, Vector3.zero, 1);
                m_fDebuffStatusTimer = Time.time + lifetime;
                if (m_bUserChar == false)
                    m_nAttackIntervalPercent = 180;
                m_nDamageParam = param + GetMagicDefensePower() / 2;
                m_fSelfDamageTimer = 1.0f;
                break;
            case eBattleDamageType.DMGTYPE_POISON:
                InitDeBuffStatus();
                GameObject pkRoot4 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot4 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_POISON, pkRoot4, Vector3.zero, 1);
                m_fDebuffStatusTimer = Time.time + lifetime;
                // POISON blocks moving and attacking and starts ticking.
                m_bPreventMoving = true;
                m_bPreventAttack = true;
                m_nDamageParam = param;
                m_fSelfDamageTimer = 1.0f;
                MoveStop(true);
                break;
            case eBattleDamageType.SHOCKED:
                InitDeBuffStatus();
                GameObject pkRoot5 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot5 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.BUFF_SHOCKED, pkRoot5, Vector3.zero, 1);
                m_fDebuffStatusTimer = Time.time + lifetime;
                if (m_bUserChar == false)
                    m_nAttackIntervalPercent = 180;
                m_nDamageParam = param;
                m_fSelfDamageTimer = 1.0f;
                MoveStop(true);
                break;
            case eBattleDamageType.SLOWED:
                InitDeBuffStatus();
                GameObject pkRoot6 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot6 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.BUFF_SLOWED, pkRoot6, Vector3.zero, 1);
                m_fDebuffStatusTimer = Time.time + lifetime;
                // SLOWED adds param percent to damage taken and stops the body.
                m_nDebuffDamagePercent = param;
                MoveStop(true);
                break;
            case eBattleDamageType.CONFUSED:
                InitDeBuffStatus();
                GameObject pkRoot7 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot7 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkStatusEffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.BUFF_CONFUSED, pkRoot7, Vector3.zero, 1);
                m_fDebuffStatusTimer = Time.time + lifetime;
                m_nDebuffDamagePercent = param;
                m_bPreventMoving = true;
                m_bPreventAttack = true;
                MoveStop(true);
                break;
            case eBattleDamageType.SPORE:
                InitDeBuffStatus();
                GkEffectBase pkEffect = TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.BUFF_SPORE, m_pkCharBase.GetCharPos());
                pkEffect.SetLifeTime(lifetime);
                // SPORE adds param to HP when non-zero and caps the attack timers at one interval.
                if (param != 0)
                    UpdateHP(param);
                SetAttackInterval(GetAttackInterval());
                break;
            case eBattleDamageType.ATTACK:
                GkEffectBase pkEffect2 = TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_RISINGATTACK, m_pkCharBase.GetCharPos());
                pkEffect2.SetLifeTime(lifetime);
                // ATTACK adds param to HP.
                UpdateHP(param);
                break;

            case eBattleDamageType.DMGTYPE_PROTECT:
                // Timed buffs clear any debuff first, even when the buff itself is then kept out.
                InitDeBuffStatus();
                float fDefenseUpTimer = Time.time + lifetime;
                int defenseupindex = (int)GetBuffTypeChange(DamageStatus);
                // Example: a running slot ending at t = 100 keeps out a new one ending at t = 80.
                if (m_fBuffStatusTimer[defenseupindex] > fDefenseUpTimer)
                    break;
                GameObject pkRoot8 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot8 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkBuffEffect[defenseupindex] = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_RISINGDEFENSE, pkRoot8, Vector3.zero, 1);
                m_fBuffStatusTimer[defenseupindex] = fDefenseUpTimer;
                m_nBuffStatusDefense[defenseupindex] = param;
                SetBuffDamagePercent();
                break;
            case eBattleDamageType.DMGTYPE_STONEBODY:
                InitDeBuffStatus();
                float fManaBurnTimer = Time.time + lifetime;
                int manaburnindex = (int)GetBuffTypeChange(DamageStatus);
                if (m_fBuffStatusTimer[manaburnindex] > fManaBurnTimer)
                    break;
                GameObject pkRoot9 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot9 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkBuffEffect[manaburnindex] = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_STONEBODY, pkRoot9, Vector3.zero, 1);
                m_fBuffStatusTimer[manaburnindex] = fManaBurnTimer;
                m_nBuffStatusDefense[manaburnindex] = param;
                SetBuffDamagePercent();
                break;
            case eBattleDamageType.DMGTYPE_INVISIBLE:
                InitDeBuffStatus();
                float fNormalizeTimer = Time.time + lifetime;
                int normalizeindex = (int)GetBuffTypeChange(DamageStatus);
                if (m_fBuffStatusTimer[normalizeindex] > fNormalizeTimer)
                    break;
                GameObject pkRoot10 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot10 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkBuffEffect[normalizeindex] = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_INVISIBLE, pkRoot10, Vector3.zero, 1);
                m_fBuffStatusTimer[normalizeindex] = fNormalizeTimer;
                m_nBuffStatusDefense[normalizeindex] = param;
                SetBuffDamagePercent();
                break;
            case eBattleDamageType.DMGTYPE_REFLECT:
                InitDeBuffStatus();
                float fBreakOutTimer = Time.time + lifetime;
                int breakoutindex = (int)GetBuffTypeChange(DamageStatus);
                if (m_fBuffStatusTimer[breakoutindex] > fBreakOutTimer)
                    break;
                GameObject pkRoot11 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot11 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkBuffEffect[breakoutindex] = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_REFLECT, pkRoot11, Vector3.zero, 1);
                m_fBuffStatusTimer[breakoutindex] = fBreakOutTimer;
                // REFLECT stores a counter percent instead of a defense value.
                m_nCounterAttackPercent = param;
                break;
            case eBattleDamageType.DMGTYPE_HOLYSPIRIT:
                InitDeBuffStatus();
                float fEquipOnTimer = Time.time + lifetime;
                int equipindex = (int)GetBuffTypeChange(DamageStatus);
                if (m_fBuffStatusTimer[equipindex] > fEquipOnTimer)
                    break;
                GameObject pkRoot12 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot12 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkBuffEffect[equipindex] = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_REFLECT, pkRoot12, Vector3.zero, 1);
                m_fBuffStatusTimer[equipindex] = fEquipOnTimer;
                m_nBuffStatusDefense[equipindex] = param;
                SetBuffDamagePercent();
                break;
            case eBattleDamageType.DMGTYPE_OVERMIND:
                InitDeBuffStatus();
                float fAttackupTimer = Time.time + lifetime;
                int attackindex = (int)GetBuffTypeChange(DamageStatus);
                if (m_fBuffStatusTimer[attackindex] > fAttackupTimer)
                    break;
                GameObject pkRoot13 = null;
                if (m_pkCharBase != null)
                {
                    pkRoot13 = m_pkCharBase.Get3DChar().GetRootGameObject();
                }
                m_pkBuffEffect[attackindex] = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_RISINGATTACK, pkRoot13, Vector3.up, 1);
                m_fBuffStatusTimer[attackindex] = fAttackupTimer;
                // OVERMIND stores an attack percent.
                m_nBuffAttackPercent = param;
                break;

            case eBattleDamageType.SETDELAY:
                // SETDELAY adds param+100 percent of the interval on the next hit. Example: param
                // 50 delays by 1.5 intervals.
                m_nInstantIntervalPercent = param + 100;
                MoveStop(true);
                break;
        }
    }

    /// <summary>
    /// Runs in LateUpdate. It expires buffs and debuffs, and applies damage-over-time ticks first
    /// after 1 second and then every 2 seconds, only in battle.
    /// </summary>
    private void ActionDamageStatus()
    {
        for (int i = 0; i < 6; i++)
        {
            // Expired slots are emptied one by one.
            if (m_fBuffStatusTimer[i] > 0.0f && Time.time > m_fBuffStatusTimer[i])
            {
                InitBuffByTime(i);
            }
        }
        // An expired debuff is cleared.
        if (m_fDebuffStatusTimer > 0.0f && Time.time > m_fDebuffStatusTimer && m_eDeBuffStatus != GAME.eBattleDamageType.DMGTYPE_NONE)
        {
            InitDeBuffStatus();
        }
        if (m_eDeBuffStatus != GAME.eBattleDamageType.DMGTYPE_NONE && m_fSelfDamageTimer > 0.0f && m_nDamageParam > 0 && m_bBattleStarted == true)
        {
            m_fSelfDamageTimer -= Time.deltaTime;
            // Ticks pass through SetDamage as skill-type self damage with no attacker.
            if (m_fSelfDamageTimer <= 0.0f)
            {
                SetDamage(null, m_nDamageParam, true, true, null);
                // Later ticks come every 2 seconds.
                m_fSelfDamageTimer = 2.0f;
            }
        }
    }

    /// <summary>
    /// Some monster ATBs get a long MANA_BURN buff that scales with difficulty. Users and followers
    /// copy the user's remaining timed buffs, boosted by grade and level.
    /// </summary>
    private void SetSkillBuffStatus()
    {
        if (IsCharATB(16L))
        {
            // Example: difficulty 3 gives a 90% STONEBODY buff for 600 seconds, which
            // SetDamageType halves to 300 for non-users.
            int addper = 30 * GkBattleManager.Difficulty;
            SetDamageType(eBattleDamageKind.DMGKIND_BUFF, eBattleDamageType.DMGTYPE_STONEBODY, 600.0f, addper);
            return;
        }
        else if (IsCharATB(4096L))
        {
            SetDamageType(eBattleDamageKind.DMGKIND_BUFF, eBattleDamageType.DMGTYPE_STONEBODY, 600.0f, 80);
            return;
        }
        List<GkCharBuffInfo> buffinfo = null;
        if (m_bUserChar == true)
        {
            GkCharUser pkUser = m_pkCharBase as GkCharUser;
            if (pkUser == null)
                return;
            buffinfo = pkUser.GetBuffList();
        }
        else if (m_nFollowID > 0)
        {
            // A follower whose leader is not cached yet copies nothing.
            if (m_pkFollowChar == null)
                return;
            GkCharUser pkUser = m_pkFollowChar.GetCharBase() as GkCharUser;
            if (pkUser == null)
                return;
            buffinfo = pkUser.GetBuffList();
        }
        if (buffinfo == null)
            return;
        foreach (GkCharBuffInfo BuffSkill in buffinfo)
        {
            if (BuffSkill.IsValidBuff() == false)
                continue;
            if (BuffSkill.GetSkillID() <= 0)
                continue;
            SKILL_INFO skilldata = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(BuffSkill.GetSkillID().ToString());
            if (skilldata == null)
                continue;
            if (skilldata.DAMAGETYPE == 0)
                continue;
            // Example: DAMAGEPARAM 20 with grade rate 50 and level rate 10 gives 20 + 10 + 2 = 32.
            int damagepercent = skilldata.DAMAGEPARAM;
            GkBattleCharSkill charskill = GetBattleSkill(skilldata.SKILLID);
            if (charskill != null)
            {
                damagepercent += skilldata.DAMAGEPARAM * charskill.CharSkill.GetGradeIncRate() / 100;
                damagepercent += skilldata.DAMAGEPARAM * charskill.CharSkill.GetLevelIncRate() / 100;
            }
            // The remaining time is cut to whole seconds.
            SetDamageType(eBattleDamageKind.DMGKIND_BUFF, (GAME.eBattleDamageType)skilldata.DAMAGETYPE, (int)BuffSkill.GetRemainTime(), damagepercent);
        }
    }
}
