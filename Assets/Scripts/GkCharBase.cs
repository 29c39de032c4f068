/*
 * Represents one game character: its ID, basic and stat data, the kind, race and vocation table
 * entries looked up from those, and a 3D model plus a mover object that this class owns. Update
 * runs a step machine once per frame. A character normally passes WAIT, READY, CREATECHAR and then
 * CHARACTION, where the 3D model is loaded before normal action begins. GoToDieAction, DeleteChar,
 * Delete3DChar and the two SetChar* step setters move it into the death, revival, finish or
 * waiting steps from outside. A position set before the model is active is held back and applied
 * once the model appears. Virtual hooks let subclasses add behaviour at each stage.
 */
using System;
using UnityEngine;

/// <summary>
/// Dispose does not release anything itself; it calls Init, so the same instance and its owned
/// sub-objects can be reused after disposal.
/// </summary>
public class GkCharBase : IDisposable, ICharEvent
{    
    /// <summary>
    /// Each value selects one branch of the switch in Update. The step only changes inside Update
    /// or through the public step setters below.
    /// </summary>
    protected enum eCharActionStep
    {
        WAIT = 0,
        READY,
        CREATECHAR,   // 캐릭터 생성대기
        CHARACTION,   // 캐릭터 행동 대기        
        DIEACTION,    // 캐릭터 사망
        REVIVAL, // 부활        
        FINISH,       // 캐릭터 해제        
    }

    /// <summary>
    /// Starts at WAIT. Update, GoToDieAction, Delete3DChar, DeleteChar, SetCharReady and
    /// SetCharActionSep write this field, and IsCharActionStatus and IsWaitingRevival read it.
    /// </summary>
    protected GkCharBase.eCharActionStep UpdateStep = GkCharBase.eCharActionStep.WAIT;

    protected GkCharIDInfo m_kIDInfo = null;
    protected GkCharBasicInfo m_kBasicInfo = null;
    protected GkCharStatInfo m_kStatInfo = null;    
    /// <summary>
    /// The three table entries stay null until SetCharKindInfo or SetCharVocation finds them.
    /// Getters that read them fall back to fixed defaults while they are null.
    /// </summary>
    protected CHAR_KINDINFO m_pkCharKindInfo = null;
    protected CHAR_RACEINFO m_pkRaceInfo = null;
    protected CHAR_VOCATIONINFO m_pkVocationInfo = null;
    
    protected GAME.eCharKindType m_eCharKindType;
    protected GAME.eCharRaceType m_eRaceType;
    protected GAME.eCharBaseVocation m_eBaseVocation;

    protected Gk3DCharBase m_k3DChar = null;
    protected GkCharMove m_kCharMove = null;

    /// <summary>
    /// The held-back position is only meaningful while m_bSetReservedPos is true. CREATECHAR
    /// applies it once and then clears the flag.
    /// </summary>
    protected Vector3 m_kReservedPos = Vector3.zero;
    protected bool m_bSetReservedPos = false;
    
    /// <summary>
    /// Update adds Time.deltaTime here and LateUpdate sets it back to zero, so it holds only the
    /// time added during the current frame.
    /// </summary>
    protected float m_fCharDeltaTime = 0.0f;
    /// <summary>
    /// This is an absolute Time.time value, not a duration. READY will not start loading the model
    /// before this time.
    /// </summary>
    protected float m_fCharCreateTime = 0.0f;
    /// <summary>
    /// This is the absolute time at which the death animation is expected to end, plus a 0.5 second
    /// margin. GoToDieAction sets it.
    /// </summary>
    protected float m_fDeadTime = 0.0f;

    /// <summary>
    /// When this is set, DieCharAction sends the character to REVIVAL instead of removing it. The
    /// flag is consumed when that happens.
    /// </summary>
    protected bool m_bRevivalAfterDie = false;    
    /// <summary>
    /// While either of these two flags is true, the WAIT step never advances to READY, even when
    /// the stage is stable.
    /// </summary>
    protected bool m_bActionAfterDie = false;
    protected bool m_bNeedTotalInfo = false;

    /// <summary>
    /// The info holders, 3D model and mover are created only here. Init and Dispose reset them but
    /// never replace them, so references handed out by the getters stay valid.
    /// </summary>
    public GkCharBase()
    {
        m_kIDInfo = new GkCharIDInfo(-1, -1, -1);
        m_kBasicInfo = new GkCharBasicInfo();
        m_kStatInfo = new GkCharStatInfo();
        
        m_k3DChar = new Gk3DCharBase();
        m_kCharMove = new GkCharMove();                
    }

    /// <summary>
    /// Only the kind table entry is cleared here. The race and vocation entries, the enums and
    /// UpdateStep keep their values until something else writes them.
    /// </summary>
    public virtual void Init()
    {
        m_kIDInfo.Init();
        m_kBasicInfo.Init();
        m_kStatInfo.Init();

        m_pkCharKindInfo = null;
        
        // Both owned objects get a back-reference to this character before they are used.
        m_k3DChar.SetParentChar(this);        
        m_kCharMove.Init(this);
        m_bSetReservedPos = false;

        m_fCharDeltaTime = 0.0f;
        m_fCharCreateTime = 0.0f;
        m_fDeadTime = 0.0f; 
        m_bRevivalAfterDie = false;
        m_bActionAfterDie = false;
        m_bNeedTotalInfo = false;
    }

    public virtual void Dispose()
    {
        Init();
    }

    public virtual void Update()
    {
        // This accumulates across the Update calls of one frame and is reset in LateUpdate.
        m_fCharDeltaTime += Time.deltaTime;

        switch (UpdateStep)
        {
            case eCharActionStep.WAIT:
                {
                    // The character stays in WAIT until the stage manager reports a stable stage
                    // and neither hold flag is set.
                    if (TSingleton<StageManager>.Instance.IsStageStable() == true)
                    {
                        if (m_bActionAfterDie == true || m_bNeedTotalInfo == true)
                            break;

                        UpdateStep = eCharActionStep.READY;                        
                    }
                }
                break;
            case eCharActionStep.READY:
                {
                    // The step stays in READY and retries on the next frame until the basic info
                    // is valid, the create time has passed and a template object is available.
                    if (m_kBasicInfo.IsValid() == false)
                        break;

                    // 생성대기 타임 체크
                    if (m_fCharCreateTime > Time.time)
                        break;
                    
                    // If the manager returns null, the step does not change, so the same check
                    // repeats on the next frame.
                    GameObject charbase = TSingleton<GkCharManager>.Instance.GetCharBaseObject();
                    if (charbase == null)
                        break;

                    // This starts loading the model by character name. CREATECHAR then polls until
                    // the model is active.
                    m_k3DChar.SetBaseLoad(m_kBasicInfo.m_szCharName, charbase);

                    UpdateStep = eCharActionStep.CREATECHAR;
                }
                break;
            case eCharActionStep.CREATECHAR:
                {
                    // The model is polled every frame. Nothing else happens in this step until it
                    // is active.
                    if (m_k3DChar.Is3DCharActive() == true)
                    {
                        // The order matters here. The subclass hook runs first, then the held-back
                        // position is applied, then the mover binds to the model. OnReadyToAction
                        // therefore sees the final position.
                        OnComplete3DChar();

                        if (m_bSetReservedPos == true)
                        {
                            SetCharPos(m_kReservedPos.x, m_kReservedPos.y, m_kReservedPos.z);
                            // The flag is cleared so that GetReservedPos from now on returns the
                            // mover's position.
                            m_bSetReservedPos = false;
                        }

                        m_kCharMove.Set3DChar();
                        OnReadyToAction();
                        UpdateStep = eCharActionStep.CHARACTION;                        
                    }
                }
                break;

            case eCharActionStep.CHARACTION:
                {
                    UpdateCharAction();
                }
                break;

            case eCharActionStep.DIEACTION:
                {
                    DieCharAction();
                }
                break;

            case eCharActionStep.REVIVAL:
                {
                    RevivalAction();
                }
                break;

            // DeleteChar leads here. Dispose resets the data and the step returns to WAIT, so the
            // character loads again only if it later passes the WAIT and READY checks.
            case eCharActionStep.FINISH:
                {
                    Dispose();
                    UpdateStep = eCharActionStep.WAIT;
                }
                break;
        }
    }

    public void FixedUpdate()
    {
        m_k3DChar.FixedUpdate();
    }

    public virtual void LateUpdate()
    {
        // Clearing the time after the frame keeps GetCharDeltaTime scoped to a single frame.
        m_fCharDeltaTime = 0.0f;
        m_k3DChar.LateUpdate();
    }

    public void SetCreateTime(float addtime)
    {
        // The argument is a delay from now. For example, SetCreateTime(2) called at Time.time 10
        // stores 12, and READY waits until Time.time reaches 12.
        m_fCharCreateTime = Time.time + addtime;
    }

    // 아이디 관련 처리
    public void SetIDInfo(GkCharIDInfo pkinfo)
    {
        // The three ID fields are copied into the owned holder, so later changes to pkinfo do not
        // affect this character.
        m_kIDInfo.m_nClientID = pkinfo.m_nClientID;
        m_kIDInfo.m_nCharUnique = pkinfo.m_nCharUnique;
        m_kIDInfo.m_nCharID = pkinfo.m_nCharID;
    }

    public void SetIDInfo(int id, int charunique, long charid)
    {
        m_kIDInfo.m_nClientID = id;
        m_kIDInfo.m_nCharUnique = charunique;
        m_kIDInfo.m_nCharID = charid;
    }

    public int GetID()
    {
        return m_kIDInfo.m_nClientID;
    }

    public int GetCharUnique()
    {
        return m_kIDInfo.m_nCharUnique;
    }

    public long GetCharID()
    {
        return m_kIDInfo.m_nCharID;
    }

    public bool IsValidChar()
    {
        return m_kBasicInfo.IsValid();
    }

    // - 기본 정보 세팅 및 캐릭터 종류 설정
    public void SetBasicInfo(NEW_MAKECHAR_INFO pkinfo)
    {
        SetBasicInfo(pkinfo.CharName, pkinfo.CharKind, pkinfo.CharRace, pkinfo.CharVocation, pkinfo.CharCountry, pkinfo.CharLevel);
    }

    /// <summary>
    /// Every field is written before the lookups run. SetCharKindInfo reads the vocation string
    /// assigned just above. CompleteCharInfo runs last, so an override sees fully populated data.
    /// </summary>
    public void SetBasicInfo(string name, int kind, string race, string voc, string country, int level)
    {        
        m_kBasicInfo.m_szCharName = name;
        m_kBasicInfo.m_nCharKind = kind;
        m_kBasicInfo.m_szCharRace = race;
        m_kBasicInfo.m_szCharVocation = voc;
        m_kBasicInfo.m_szCharCountry = country;

        m_kStatInfo.m_nLevel = level;
        
        SetCharKindInfo(kind); // 캐릭터 종류 정보를 설정합니다.
        SetRaceAndVocation();  // 종족과 직업을 설정합니다.
        CompleteCharInfo();    // 캐릭터 설정을 완료합니다.
    }

    public GkCharBasicInfo GetBasicInfo()
    {
        return m_kBasicInfo;
    }
    
    // - 스텟 정보 세팅
    public void SetStatInfo(long nExp, int nSTR, int nDEX, int nPHY, int nINT, int nLUC, int nHP, int nMP, int nAddHP, int nAddMP, int mastervoc)
    {
        // Current HP and MP are stored as given and are not clamped to the new maximums here.
        m_kStatInfo.m_nEXP = nExp;
        m_kStatInfo.m_nSTR = nSTR;
        m_kStatInfo.m_nDEX = nDEX;
        m_kStatInfo.m_nPHY = nPHY;
        m_kStatInfo.m_nINT = nINT;
        m_kStatInfo.m_nLUC = nLUC;
        m_kStatInfo.m_nHP = nHP;
        m_kStatInfo.m_nMP = nMP;
        m_kStatInfo.m_nAddHP = nAddHP;
        m_kStatInfo.m_nAddMP = nAddMP;
        m_kStatInfo.m_nMasterVocation = mastervoc;

        // 최대 HP/MP 계산
        m_kStatInfo.SetMaxHP(nHP + nAddHP);
        m_kStatInfo.SetMaxMP(nMP + nAddMP);
    }

    public GkCharStatInfo GetStatInfo()
    {
        return m_kStatInfo;
    }


    // 준비가 완료되면 호출되는 함수
    public virtual void CompleteCharInfo()
    {
    }

    #region *** - 캐릭터 이름과 색상 관련 -
    public string GetCharName()
    {
        return m_kBasicInfo.m_szCharName;
    }

    public virtual string GetNameColor()
    {
        // Subclasses can override this. SetCharHPBar passes the result to the 3D model.
        return "white";
    }
    
    #endregion // *** - 캐릭터 이름과 색상 관련 -


    // 국가 정보
    public string GetCharCountryCode()
    {
        // Only ID 1 takes its country code from the game client. Every other ID returns the stored
        // string. DieCharAction also treats ID 1 specially.
        if (GetID() == 1)
            return TSingleton<GameClient>.Instance.CountryCode;

        return m_kBasicInfo.m_szCharCountry;
    }


    // 종족/직업 정보
    public string GetCharRace()
    {
        return m_kBasicInfo.m_szCharRace;
    }

    public CHAR_RACEINFO GetCharRaceInfo()
    {
        return m_pkRaceInfo;
    }

    public GAME.eCharRaceType GetRaceType()
    {
        return m_eRaceType;
    }

    public bool IsSameRace(string targetrace)
    {
        // A null target or one shorter than two characters counts as a match for any race.
        if (targetrace == null || targetrace.Length < 2)
            return true;

        string myrace = m_kBasicInfo.m_szCharRace;
        // The comparison ignores case by upper-casing both sides, so "abc" matches "ABC".
        return myrace.ToUpper().Equals(targetrace.ToUpper());
    }

    public void SetCharVocation(string vocation)
    {
        m_kBasicInfo.m_szCharVocation = vocation;
        // The table entry is refreshed first, and then the enum values are derived again from the
        // strings.
        m_pkVocationInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(m_kBasicInfo.m_szCharVocation);
        
        SetRaceAndVocation();
    }

    private void SetRaceAndVocation()
    {
        m_eRaceType = GAME.CharDefine.ConvertCharRace(m_kBasicInfo.m_szCharRace);
        m_eBaseVocation = GAME.CharDefine.ConvertBaseVocation(m_kBasicInfo.m_szCharVocation);
    }

    public string GetCharVocation()
    {
        return m_kBasicInfo.m_szCharVocation;
    }

    public CHAR_VOCATIONINFO GetCharVocationInfo()
    {
        return m_pkVocationInfo;
    }

    public GAME.eCharBaseVocation GetBaseVocation()
    {
        return m_eBaseVocation;
    }

    public int GetVocGrade()
    {
        // With no vocation entry, the grade is treated as 0.
        if (m_pkVocationInfo == null)
            return 0;

        return m_pkVocationInfo.GRADE;
    }

    public bool IsMaxVocGrade()
    {
        // Grade 9 or above counts as the maximum.
        return (GetVocGrade() >= 9) ? true : false;
    }

    public bool IsMasterVocation(GAME.eCharBaseVocation charvoc)
    {
        // Each base vocation has one bit in m_nMasterVocation. For example, vocation value 3 gives
        // mask 8, and a stored value of 10 (binary 1010) has that bit set, so the result is true.
        int masterbit = 1 << (int)charvoc;
        return ((m_kStatInfo.m_nMasterVocation & masterbit) > 0) ? true : false;
    }

    public bool IsBaseMasterVocation()
    {
        // This checks enum values 0 through 8. All nine bits (0x1FF) must be set for the result to
        // be true.
        for (int i = 0; i < 9; ++i)
        {
            if (IsMasterVocation((GAME.eCharBaseVocation)i) == false)
                return false;
        }
        return true;
    }
        
    public bool CheckEnableVocation(GAME.eCharBaseVocation charvoc)
    {
        // The checks run in a fixed order. No vocation is always allowed. At grade 0, the
        // character's own base vocation is allowed. Otherwise, the vocation's mastery bit decides.
        if (charvoc == GAME.eCharBaseVocation.VOC_None)
            return true;

        if (GetVocGrade() == 0 && charvoc == GetBaseVocation())
            return true;

        return IsMasterVocation(charvoc);
    }
    

    #region *** - 레벨 관련 -
	
    public int GetCharLevel()
    {
        return m_kStatInfo.m_nLevel;        
    }

    #endregion // *** - 레벨 관련 -

            
    #region *** - 스텟 및 HP/MP 관련 -

    public virtual int GetSTR()
    {
        return m_kStatInfo.m_nSTR;
    }

    public virtual int GetDEX()
    {
        return m_kStatInfo.m_nDEX;
    }

    public virtual int GetPHY()
    {
        return m_kStatInfo.m_nPHY;
    }

    public virtual int GetINT()
    {
        return m_kStatInfo.m_nINT;
    }

    public virtual int GetLUC()
    {
        return m_kStatInfo.m_nLUC;
    }

    public virtual int GetHP()
    {
        return m_kStatInfo.m_nHP;
    }

    public virtual int GetMP()
    {
        return m_kStatInfo.m_nMP;
    }

    public virtual int GetMaxHP()
    {
        return m_kStatInfo.GetMaxHP();
    }

    public virtual int GetMaxMP()
    {
        return m_kStatInfo.GetMaxMP();
    }

    public virtual void SetMaxHPMP()
    {

    }

    public void SetIncHP(int percent)
    {
        // This adds a percentage of the maximum to current HP, using integer division. For
        // example, HP 50, max 200 and percent 10 give 50 + 2000/100 = 70.
        int curhp = GetHP() + GetMaxHP() * percent / 100;
        SetChangeHP(curhp);
    }

    public void SetChangeHP(int curhp)
    {        
        // Only the upper bound is applied. The clamped value is then pushed to the 3D model's
        // display.
        m_kStatInfo.m_nHP = System.Math.Min(curhp, GetMaxHP());
        m_k3DChar.SetChangeHP(m_kStatInfo.m_nHP);
    }

    public void SetIncMP(int percent)
    {
        // This works the same way as SetIncHP, but for MP.
        int curmp = GetMP() + (GetMaxMP() * percent / 100);
        SetChangeMP(curmp);
    }

    public void SetChangeMP(int curmp)
    {        
        m_kStatInfo.m_nMP = System.Math.Min(curmp, GetMaxMP());
        m_k3DChar.SetChangeMP(m_kStatInfo.m_nMP);
    }

    #endregion // *** - 스텟 및 HP/MP 관련 -


    #region *** - 캐릭터 종류 정보 관련 -

    public void SetCharKindInfo(int charkind)
    {
        // The numeric kind becomes a string key for the table lookup. If no entry is found, the
        // race and vocation entries are left unchanged.
        m_pkCharKindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());
        if (m_pkCharKindInfo != null)
        {
            // The race entry comes from the kind entry's race, not from the race string in the
            // basic info. The vocation entry, by contrast, comes from the basic info's vocation
            // string.
            m_pkRaceInfo = TSingleton<GkGameDataManager>.Instance.GetCharRaceInfo(m_pkCharKindInfo.CHARRACE);
            m_pkVocationInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(m_kBasicInfo.m_szCharVocation);
        }
    }

    public int GetCharKind()
    {
        if (m_pkCharKindInfo == null)
            return 0;

        return m_pkCharKindInfo.CHARKIND;
    }

    public CHAR_KINDINFO GetCharKindInfo()
    {
        return m_pkCharKindInfo;
    }

    public bool IsCharATB(long atb)
    {
        if (m_pkCharKindInfo == null)
            return false;

        return m_pkCharKindInfo.IsATB(atb);
    }

    public float GetCharSpeed()
    {
        // Without a kind entry, these getters use defaults: speed 10, and scale and bounds of 1.
        if (m_pkCharKindInfo == null)
            return 10.0f;

        return m_pkCharKindInfo.CHARSPEED;
    }

    public float GetCharScale()
    {
        if (m_pkCharKindInfo == null)
            return 1.0f;

        return m_pkCharKindInfo.CHARSCALE;
    }

    public float GetCharBoundX()
    {
        if (m_pkCharKindInfo == null)
            return 1.0f;

        return m_pkCharKindInfo.CHARBOUNDX;
    }

    public float GetCharBoundY()
    {
        if (m_pkCharKindInfo == null)
            return 1.0f;

        return m_pkCharKindInfo.CHARBOUNDY;
    }

    public GAME.eCharKindType GetCharKindType()
    {
        return m_eCharKindType;
    }

    #endregion // *** - 캐릭터 종류 정보 관련 -

    #region *** - 3D캐릭터 생성 및 관련 설정 -

    public Gk3DCharBase Get3DChar()
    {
        return m_k3DChar;
    }

    public void SetHiddenChar(bool bHide)
    {
        m_k3DChar.SetHiddenChar(bHide);
    }

    public bool IsHiddenChar()
    {
        return m_k3DChar.IsHiddenChar();
    }

    public void SetReservePos(float x, float y, float z)
    {
        // If the model is already active, only the 3D model is moved and the mover is not updated.
        // Otherwise the position is stored for CREATECHAR to apply.
        if (m_k3DChar != null && m_k3DChar.Is3DCharActive())
        {
            Set3DCharPos(x, y, z);
            return;
        }

        m_kReservedPos.x = x;
        m_kReservedPos.y = y;
        m_kReservedPos.z = z;
        m_bSetReservedPos = true;
    }

    public Vector3 GetReservedPos()
    {
        // While a position is pending, it is returned instead of the mover's current position.
        if (m_bSetReservedPos == true)
            return m_kReservedPos;

        return GetCharPos();
    }

    public void Set3DCharPos(float x, float y, float z)
    {
        if (m_k3DChar == null)
            return;

        m_k3DChar.SetPosition(x, y, z);
    }

    public bool IsReadyCharAction()
    {
        return m_k3DChar.Is3DCharActive();
    }

    public void SetCharActive(bool bActive)
    {
        m_k3DChar.Set3DCharActive(bActive);
    }

    // 캐릭터 액션상태인가?
    public bool IsCharActionStatus()
    {
        if (UpdateStep == eCharActionStep.CHARACTION)
            return true;

        return false;
    }

    // 부활 대기중인가
    public bool IsWaitingRevival()
    {
        if (UpdateStep == eCharActionStep.REVIVAL)
            return true;

        return false;
    }
    
    #endregion // *** - 3D캐릭터 생성 및 관련 설정 -

    #region *** - 캐릭터 위치/이동 관련 -

    public void SetCharPos(Vector3 newpos)
    {
        SetCharPos(newpos.x, newpos.y, newpos.z);
    }

    public void SetCharPos(float x, float y, float z)
    {
        // The mover is updated first and then the 3D model, so both hold the same coordinates.
        m_kCharMove.SetCharPos(x, y, z);
        Set3DCharPos(x, y, z);
    }

    public Vector3 GetCharPos()
    {
        return m_kCharMove.GetCharPos();
    }

    public Vector3 Get3DCharPos()
    {
        return m_k3DChar.GetPosition();
    }

    #endregion // *** - 캐릭터 위치/이동 관련 -


    #region *** - HP, 이름표시 처리 관련 -

    public void SetBattleAllyInfo(GAME.eBattleCharType allytype, string name)
    {
        // The country code passed on follows GetCharCountryCode, so ID 1 shows the client's
        // country.
        m_k3DChar.SetBattleAllyInfo(allytype, GetCharCountryCode(), name);
    }

    // - 제어 -
    public void SetHPBarControl(bool bActive)
    {
        m_k3DChar.SetHPBarControl(bActive);
    }

    // - 캐릭터바 설정 - 
    public void SetCharHPBar(int maxhp, int curhp, int maxmp, int curmp, int randgrade)
    {
        // Name, level and name colour are filled in from this character; the caller supplies only
        // the bar values and grade.
        m_k3DChar.SetCharHPBar(maxhp, curhp, maxmp, curmp, randgrade, GetCharName(), GetCharLevel(), GetNameColor());
    }
    
    #endregion // *** - HP, 이름표시 처리 관련 -


    // 애니메이션 이동가능 상태
    public bool IsMovableAnimation()
    {
        return m_k3DChar.IsMovableAnimation();
    }
    
    #region *** 캐릭터 이동 모드 처리 ***

    public GkCharMove GetCharMove()
    {
        return m_kCharMove;
    }
    
    #endregion *** 캐릭터 이동 모드 처리 ***

    #region // ****** Char Action Status 관련 ******        
    public void SetCharReady()
    {
        // Returning to WAIT makes Update go through the stage check and model load again.
        UpdateStep = eCharActionStep.WAIT;
    }

    // 퇴장 없이 바로 이동하는시에 필요한 함수
    public void SetCharActionSep()
    {
        // This jumps straight to CHARACTION and skips every loading step.
        UpdateStep = eCharActionStep.CHARACTION;
    }
    #endregion // ***** Char Action Status 관련 ******           

    #region // ****** Character Event 처리 ******
    protected virtual void OnComplete3DChar()
    {
    }

    protected virtual void OnReadyToAction()
    {
    }

    protected virtual void UpdateCharAction()
    {
        // When the mover reports new position info and is no longer moving, the model's movement
        // is stopped. The model itself is updated every frame either way.
        if (m_kCharMove.SetCurrentPosInfo() == true)
        {
            if (m_kCharMove.IsMoving() == false)
            {
                m_k3DChar.MoveStop(false);
            }
        }

        m_k3DChar.Update();
    }

    /// <summary>
    /// Update calls this every frame while the step is DIEACTION.
    /// </summary>
    protected virtual void DieCharAction()
    {
        GameObject kCharRootObject = m_k3DChar.GetRootGameObject();
        if (kCharRootObject != null)
        {
            //Destroy 후 셰이더가 깨지는 문제가..
            //따라서 오브젝트를 옆으로 치워서 안보이게 함
            kCharRootObject.transform.localPosition += Vector3.down * 0.005f;
        }

        if (m_k3DChar.GetAnimationCurrentType() == GAME.eCharAniType.Die1)
        {
            // This returns early only while Die1 is current and playing and the dead time has not
            // yet passed. For example, death at t=10 with a 1.5 s animation gives a dead time of
            // 12, so frames up to t=12 wait.
            if (m_k3DChar.IsAniPlay() == true && m_fDeadTime > 0.0f && Time.time - m_fDeadTime <= 0.0f)
                return;
        }

        // 부활상태 
        if (m_bRevivalAfterDie == true)
        {
            //Destroy 후 셰이더가 깨지는 현상 피하기..
            if (kCharRootObject != null)
            {
                // The root is raised 2.0 units before switching to REVIVAL.
                kCharRootObject.transform.localPosition += Vector3.up * 2.0f;
            }

            UpdateStep = eCharActionStep.REVIVAL;
            m_bRevivalAfterDie = false;
            return;
        }

        // 캐릭터 종료
        int charid = GetID();
        // ID 1 keeps its instance. The model is destroyed, the step returns to WAIT, and
        // m_bActionAfterDie holds it there until SetActionAfterDie(false). Every other ID is
        // removed through the manager.
        if (charid == 1)
        {
            Delete3DChar();
            m_bActionAfterDie = true;
        }
        else
        {
            TSingleton<GkCharManager>.Instance.DeleteChar(charid);
        }

        // The smoke effect is skipped when the client reports optimize mode.
        if(TSingleton<GameClient>.Instance.IsOptimize() == false)
        {
            TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_WHITESMOKE, GetCharPos());
        }
    }

    protected virtual void RevivalAction()
    {
    }
    
    // 사망 액션모드로 들어간다.
    public void GoToDieAction()
    {
        // Movement is stopped before the death animation starts.
        m_kCharMove.MoveStop(false, false);

        float endtime = 1.0f;
        if (IsHaveAnimation(GAME.eCharAniType.Die1))
        {
            // SetAnimation returns a duration, which becomes the base of the dead time. The idle
            // animation is used when the model has no Die1.
            endtime = SetAnimation(GAME.eCharAniType.Die1);
        }
        else
        {
            endtime = SetAnimation(GetIdleAnimation());
        }

        // A 0.5 second margin is added after the animation ends before death handling continues.
        m_fDeadTime = Time.time + endtime + 0.5f;
        UpdateStep = eCharActionStep.DIEACTION;
    }
    
    // 캐릭터를 삭제한다 ( 대기상태로 들어간다 )
    public void Delete3DChar()
    {
        // This differs from DeleteChar, which sends the step to FINISH so the data is also reset
        // on the next Update.
        m_k3DChar.Destroy();
        UpdateStep = eCharActionStep.WAIT;
    }

    // 캐릭터를 삭제한 후에는 아무행동도 하지 않는다.
    public void DeleteChar()
    {
        m_k3DChar.Destroy();
        UpdateStep = eCharActionStep.FINISH;
    }
    
    // 캐릭터 델타 타임
    public float GetCharDeltaTime()
    {
        return m_fCharDeltaTime;
    }

    // 캐릭터 부활에 대한 처리 ( 보스 캐릭터 대상 )
    public void SetRevivalAfterDie(bool bRevival)
    {
        m_bRevivalAfterDie = bRevival;
    }

    public void SetActionAfterDie(bool bActionStatus)
    {
        m_bActionAfterDie = bActionStatus;
    }

    public void SetNeedTotalInfo(bool bNeedMore)
    {
        m_bNeedTotalInfo = bNeedMore;
    }

    #endregion // ****** Character Event 처리 ******        

    #region // ****** Animation 처리 ******        
    // 애니메이션 체크
    public bool IsHaveAnimation(GAME.eCharAniType anitype)
    {
        // These animation helpers guard against a null model and return neutral defaults: false,
        // 0, or Stay1.
        if (m_k3DChar == null)
            return false;

        return m_k3DChar.IsHaveAnimation(anitype);
    }

    // 애니메이션 설정 ( 기본 강제 Action, Blend )
    public float SetAnimation(GAME.eCharAniType anitype)
    {
        // The default call forces the action and blends it.
        return SetAnimation(anitype, true, true);
    }
    
    public float SetAnimation(GAME.eCharAniType anitype, bool bForceAction, bool bBlend)
    {
        if (m_k3DChar == null)
            return 0f;

        return m_k3DChar.SetAnimation(anitype, bForceAction, bBlend);
    }

    // 대기 모션 타입 요청
    public GAME.eCharAniType GetIdleAnimation()
    {
        if (m_k3DChar == null)
            return GAME.eCharAniType.Stay1;

        return m_k3DChar.GetIdleAnimation();
    }

    // 캐릭터가 사용중인 모션 타입 요청
    public GAME.eCharAniType GetCurrentAniType()
    {
        if (m_k3DChar == null)
            return GAME.eCharAniType.Stay1;

        return m_k3DChar.GetAnimationCurrentType();
    }

    #endregion // ****** Animation 처리 ******        
    
    #region // ****** Character Virtual Action ******            
    public virtual void MouseEvent_Enter()
    {
    }

    public virtual void MouseEvent_Over()
    {
    }

    public virtual void MouseEvent_Down()
    {
    }

    public virtual void MouseEvent_ButtonUp()
    {
    }

    public virtual void MouseEvent_Exit()
    {
    }

    public virtual void TriggerEvent_Enter(int id)
    {
    }

    public virtual void TriggerEvent_Exit(int id)
    {
    }

    public void SetLookAt(float x, float y, float z)
    {
        m_k3DChar.SetLookAt(x, y, z, false);
    }
    #endregion // ****** Character Virtual Action ******            

    #region // ****** Move 처리 ******            
    // 지정 위치로 이동시킨다.
    public void MoveChar(float x, float y, float z)
    {
        // If the kind entry has attribute flag 32, both move methods do nothing. With no kind
        // entry, IsCharATB returns false and movement is allowed.
        if (IsCharATB(32L) == true)
        {                        
            return;
        }

        m_kCharMove.MoveTo(x, y, z);
    }

    // 특정 지역 배틀지역에 들어갔을때 사용함
    public void MoveCharFast(float tx, float ty, float tz, float nx, float ny, float nz)
    {
        if (IsCharATB(32L) == true)
        {            
            return;
        }
        
        // Both the target and next coordinate sets are passed to the mover's battle-area move.
        m_kCharMove.MoveBattleArea(tx, ty, tz, nx, ny, nz);
    }
    #endregion // ****** Move 처리 ******            
}
