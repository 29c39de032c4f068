/*
 * Shows one monster's details (name, icon, star grade, skills, computed attack and defense, HP and
 * MP) and the controls to summon it or assign it to one of two team slots. SetMonsterInfo caches
 * the kind, soul-stone cost, required level, grade and buff type in private fields, so it must run
 * before SetSummonInfo, CheckAvailable or any click handler does anything useful. SetSummonInfo
 * colours the cost labels and hides controls for a no-move monster; otherwise CheckAvailable
 * decides visibility from the user level and cached values. Each button opens a confirmation box
 * whose callback re-checks the state and sends a summon or team packet.
 */
using SPUtil = ObvaTec.SPUtil;
using PrivaRa;
using ePUID = SPPacket.PID.eSOCKET_PacketID;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 몬스터 정보
/// </summary>
public class UIMonsterInfo : MonoBehaviour
{
    public Text pkMonName;              // 몬스터명
    public Image pkMonIcon;             // 몬스터 아이콘
    public Image[] pkMonGrade;          // 몬스터 별급
    public Image[] pkSkillIcon;         // 몬스터 스킬
    public Text pkAttack;               // 공격력
    public Text pkDefense;              // 방어력
    public Text pkHP;                   // 현재 체력
    public Text pkMP;                   // 현재 마력
	public Text pkSoulStone1;			// 필요 영혼석
	public Text pkSoulStone2;			// 필요 영혼석
	public Text pkSoulStone3;			// 필요 영혼석
	public Button pkSummon;				// 소환버튼
	public Text pkNeedLevel;			// 필요 레벨
    public Button pkMakeTeam1;          // 1팀 만들기
    public Button pkMakeTeam2;          // 2팀 만들기

    /// <summary>
    /// Zero until SetMonsterInfo succeeds; every click handler returns early on zero, so buttons do
    /// nothing before the panel is filled.
    /// </summary>
    private int nMonsterKind;           // 몬스터 종류
	private int nNeedSoul;				// 필요 영혼석
	private int nNeedLevel;				// 필요 레벨
    private int nMonGrade;              // 몬스터 성급
    private int nSoulBuffType;          // 소환 버프 타입
    private bool bNoMove;               // 이동 글상태 타입

    // Start
    void Start()
    {
		// Listeners are added once, and buttons left unassigned in the inspector are skipped.
		if(pkSummon != null)
        {
            pkSummon.onClick.AddListener(OnClickSummonMonster);
        }

        if (pkMakeTeam1 != null)
        {
            pkMakeTeam1.onClick.AddListener(OnClickMakeTeam1);
        }

        if (pkMakeTeam2 != null)
        {
            pkMakeTeam2.onClick.AddListener(OnClickMakeTeam2);
        }
    }

    /// <summary>
    /// If either info object is null it returns before touching any field or widget, so the panel
    /// keeps whatever it showed before.
    /// </summary>
    public void SetMonsterInfo(CHAR_KINDINFO kindinfo, CHAR_MONSTERINFO monsterinfo, int soulstone, int userlevel)
    {
        if (kindinfo == null)
            return;

        if (monsterinfo == null)
            return;

        // These cached values are what SetSummonInfo, CheckAvailable and the submit callbacks read
        // later, so the panel's state is only as fresh as the last successful call here.
        nMonsterKind = kindinfo.CHARKIND;
        nNeedSoul = monsterinfo.NEEDSOUL;
        nNeedLevel = monsterinfo.NEEDLEVEL;
        nMonGrade = monsterinfo.MONGRADE;
        nSoulBuffType = monsterinfo.SOULBUFF;
        // The result of IsATB(32L) becomes bNoMove, which makes SetSummonInfo block summoning and
        // team buttons entirely.
        bNoMove = kindinfo.IsATB(32L);

		// Attack is BASESTR plus half of BASEDEX plus half of BASELUC; defense is half of BASEDEX
		// plus half of BASEPHY plus half of BASELUC, each halving truncated separately by integer
		// division.
		int 조건1 = kindinfo.BASELUC;
		int 조건2 = kindinfo.BASESTR + (kindinfo.BASEDEX / 2) + (조건1 / 2);
		int 조건3 = (kindinfo.BASEDEX / 2) + (kindinfo.BASEPHY / 2) + (조건1 / 2);

		// Level is added, then a 20 % bonus per grade step is added, truncated; e.g. LUC 10, STR
		// 20, DEX 8 gives 20+4+5=29, plus level 5 is 34, and grade 3 adds 34*60/100=20 for 54.
		조건2 += monsterinfo.BASELEVEL;
		조건2 += (조건2 * monsterinfo.MONGRADE * 20) / 100;
		조건3 += monsterinfo.BASELEVEL;
		조건3 += (조건3 * monsterinfo.MONGRADE * 20) / 100;

        // 몬스터명        
        if (pkMonName != null)
        {
            // The label reads like "NAMEKEY Lv.5", and its colour comes from the monster's
            // NAMECOLOR name.
            pkMonName.text = string.Format("{0} Lv.{1}", kindinfo.NAMEKEY, monsterinfo.BASELEVEL);
            pkMonName.color = SPUtil.GetColorFromName(monsterinfo.NAMECOLOR);
		}

        // 몬스터 아이콘
        if (pkMonIcon != null)
            pkMonIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(kindinfo.BUNDLE);

        // 몬스터 별급
        bool bShow = false;
        // The first MONGRADE star images are shown and the rest hidden; grade 3 with five images
        // shows indices 0 to 2.
        for (int i = 0; i < pkMonGrade.Length; ++i)
        {
            if (i < monsterinfo.MONGRADE)
                bShow = true;
            else
                bShow = false;

            if (pkMonGrade[i] != null)
                pkMonGrade[i].gameObject.SetActive(bShow);
        }

        // 몬스터 스킬
        int skillcnt = 0;
        // Skill slots with an index of zero or less are skipped, so the valid skills pack into
        // consecutive icons starting at the first.
        for (int i = 0; i < monsterinfo.ADDSKILL.Length; ++i)
        {
            int skillindex = monsterinfo.ADDSKILL[i];
            if (skillindex <= 0)
                continue;

            pkSkillIcon[skillcnt].sprite = TSingleton<GkUIManager>.Instance.GetSpriteSkillIcon(skillindex);
            pkSkillIcon[skillcnt].gameObject.SetActive(true);
            skillcnt++;
        }

        // Icons past the last filled one are hidden so skills from a previously shown monster do
        // not linger.
        if (skillcnt < pkSkillIcon.Length)
        {
            for (int i = skillcnt; i < pkSkillIcon.Length; ++i)
            {
                pkSkillIcon[i].gameObject.SetActive(false);
            }
        }

        // 공격력
        if (pkAttack != null)
			pkAttack.text = 조건2.ToString();
        
        // 방어력
        if (pkDefense != null)
			pkDefense.text = 조건3.ToString();
        
        // 체력
        if (pkHP != null)
            pkHP.text = monsterinfo.MAXHP.ToString();
        
        // 마력
        if (pkMP != null)
            pkMP.text = monsterinfo.MAXMP.ToString();

        // 소환정보
        SetSummonInfo(soulstone, userlevel);
    }

    /// <summary>
    /// All three cost labels show the same cached nNeedSoul and turn red when the given soul-stone
    /// count is below it, white otherwise.
    /// </summary>
    public void SetSummonInfo(int soulstone, int userlevel)
    {
        if (pkSoulStone1 != null)
        {
			pkSoulStone1.text = nNeedSoul.ToString();
            if(soulstone < nNeedSoul)
                pkSoulStone1.color = Color.red;
            else
                pkSoulStone1.color = Color.white;
		}

        // cost is re-read from nNeedSoul before each of the second and third labels, so all three
        // labels show an identical value.
        int cost = nNeedSoul;
        if (pkSoulStone2 != null)
        {
            pkSoulStone2.text = cost.ToString();
            if (soulstone < cost)
                pkSoulStone2.color = Color.red;
            else
                pkSoulStone2.color = Color.white;
        }

        cost = nNeedSoul;
        if (pkSoulStone3 != null)
        {
            pkSoulStone3.text = cost.ToString();
            if (soulstone < cost)
                pkSoulStone3.color = Color.red;
            else
                pkSoulStone3.color = Color.white;
        }

        // 이동 금지 상태일 경우
        if(bNoMove)
        {
            // For a no-move monster, all costs are forced red, the summon and team buttons are
            // hidden and the level label reads "Not available" regardless of level or stones.
            if (pkSoulStone1 != null)
                pkSoulStone1.color = Color.red;

            if (pkSoulStone2 != null)
                pkSoulStone2.color = Color.red;

            if (pkSoulStone3 != null)
                pkSoulStone3.color = Color.red;

            if (pkSummon != null)
                pkSummon.gameObject.SetActive(false);

            if (pkMakeTeam1 != null)
                pkMakeTeam1.gameObject.SetActive(false);

            if (pkMakeTeam2 != null)
                pkMakeTeam2.gameObject.SetActive(false);

            if (pkNeedLevel != null)
            {
                pkNeedLevel.text = "Not available";
                pkNeedLevel.gameObject.SetActive(true);
            }
        }
        else
        {
            // Only monsters that are not no-move reach the level and cost checks.
            CheckAvailable(userlevel);
        }
    }

	/// <summary>
	/// Three checks run in sequence and later ones override earlier ones: the level check may show
	/// buttons, then a zero cost can hide all three, then a buff type of zero or less hides summon
	/// alone.
	/// </summary>
	public void CheckAvailable(int userlevel)
    {
        // 유저 레벨체크
		if (userlevel < nNeedLevel)
        {
            // Below the required level, all action buttons are hidden and the label shows "Need
            // Lv.N" instead.
            if (pkSummon != null)
                pkSummon.gameObject.SetActive(false);

            if (pkMakeTeam1 != null)
                pkMakeTeam1.gameObject.SetActive(false);

            if (pkMakeTeam2 != null)
                pkMakeTeam2.gameObject.SetActive(false);

            if (pkNeedLevel != null)
            {
                pkNeedLevel.text = string.Format("Need Lv.{0}", nNeedLevel);
				pkNeedLevel.gameObject.SetActive(true);
            }
        }
        else
        {
            // At or above the required level the summon button and team buttons are shown
            // provisionally; the checks below may hide them again.
            if (pkSummon != null)
                pkSummon.gameObject.SetActive(true);

            if (pkNeedLevel != null)
                pkNeedLevel.gameObject.SetActive(false);

            // Team-button visibility here depends on which team slots the game client already has
            // filled.
            SetTeamMonsterButton();
        }

        // 무료 몬스터 일 경우
        if (nNeedSoul <= 0)
        {
            // A cost of zero or less hides every action button, even when the level requirement is
            // met.
            if (pkSummon != null)
                pkSummon.gameObject.SetActive(false);

            if (pkMakeTeam1 != null)
                pkMakeTeam1.gameObject.SetActive(false);

            if (pkMakeTeam2 != null)
                pkMakeTeam2.gameObject.SetActive(false);
        }

        // 소환 무료 몬스터 일경우
        if (nSoulBuffType <= 0)
        {
            // Even with a positive cost, summon stays hidden when the buff type is zero or less,
            // while team buttons keep their state.
            if (pkSummon != null)
                pkSummon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A team button is offered only while that slot's monster kind in the game client is zero or
    /// less, meaning the slot is empty.
    /// </summary>
    public void SetTeamMonsterButton()
    {
        if(TSingleton<GameClient>.Instance.GetVSTeamMonKind1() > 0)
        {
            if (pkMakeTeam1 != null)
                pkMakeTeam1.gameObject.SetActive(false);
        }
        else
        {
            if (pkMakeTeam1 != null)
                pkMakeTeam1.gameObject.SetActive(true);
        }

        if (TSingleton<GameClient>.Instance.GetVSTeamMonKind2() > 0)
        {
            if (pkMakeTeam2 != null)
                pkMakeTeam2.gameObject.SetActive(false);
        }
        else
        {
            if (pkMakeTeam2 != null)
                pkMakeTeam2.gameObject.SetActive(true);
        }
    }

	#region button method

	// 몬스터 소환
    void OnClickSummonMonster()
    {
        // 몬스터가 미선택일 경우
        if (nMonsterKind == 0)
            return;

        // 소환가능 상태인지 체크
        if (nNeedSoul <= 0)
            return;

        // 영혼석 검사
        GkCharUser pkMyUser = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        // When the character from GetChar(1) is missing or holds fewer stones than the cost, a
        // notice with the current count (0 if missing) and the cost is shown and no confirmation
        // opens.
        if(pkMyUser == null || pkMyUser.GetSoulstone() < nNeedSoul)
        {
            // The "soulalert" UI text is formatted with the held stone count as {0} and the
            // required cost as {1}.
            string strNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("soulalert"), pkMyUser != null ? pkMyUser.GetSoulstone() : 0, nNeedSoul);
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strNotice);
            return;
        }

		// 선택 몬스터 확인
        MessageBoxDlg pkMsgBox = TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
        // Without a message box dialog, nothing happens and the click is dropped silently.
        if (pkMsgBox == null)
			return;

        string msg = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("monsummon"), pkMonName.text);
        // SubmitSummon runs when the box is answered with either OK or close.
        pkMsgBox.SetMessage(msg, eUIButtonEvent.UIBTNEVENT_OK, eUIButtonEvent.UIBTNEVENT_CLOSE, SubmitSummon, string.Empty);
    }

	// 몬스터 변경
    public void SubmitSummon(object sender, eUIButtonEvent eEvent, string param)
    {
        // The checks are repeated here because the stone count or level may have changed while the
        // confirmation box was open.
        if (eEvent == eUIButtonEvent.UIBTNEVENT_OK && nMonsterKind > 0)
        {
            bool bRet = true;

            // 영혼석 강제 체크
            GkCharUser pkMyUser = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
            // Too few stones, or no user character, blocks the request.
            if (pkMyUser == null || pkMyUser.GetSoulstone() < nNeedSoul)
            {
                bRet = false;
            }

            // Level and grade are only enforced when GetOPLevel() is zero or less; a positive
            // value skips both checks.
            if (pkMyUser != null && pkMyUser.GetOPLevel() <= 0)
            {
                // 레벨별급 강제 체크
                if (pkMyUser.GetCharLevel() < nNeedLevel || pkMyUser.GetVocGrade() < nMonGrade)
                    bRet = false;
            }

            if (bRet)
            {
                // Send Packet
                SPPacket.SOCKET_SOULBUFF_SET_REQ pkPacket = new SPPacket.SOCKET_SOULBUFF_SET_REQ();
                pkPacket.monkind = nMonsterKind;
                // The request carries only the monster kind.
                TSingleton<GameProtocol>.Instance.SendPacket(ePUID.SOCKET_SOULBUFF_SET_REQ, pkPacket);

				// The monster info dialog closes only when the request was actually sent.
				TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MONSTERINFO_DLG);
            }              
        }

		// The message box is closed on every path, including cancel and failed checks.
		TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);
    }

    // 1팀 변환
    private void OnClickMakeTeam1()
    {
        // 몬스터가 미선택일 경우
        if (nMonsterKind == 0)
            return;

        // 소환가능 상태인지 체크
        if (nNeedSoul <= 0)
            return;

        // 영혼석 검사
        int nCost = nNeedSoul;
        GkCharUser pkMyUser = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        // Same stone check and notice as the summon button, using the same cost.
        if (pkMyUser == null || pkMyUser.GetSoulstone() < nCost)
        {
            string strNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("soulalert"), pkMyUser != null ? pkMyUser.GetSoulstone() : 0, nCost);
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strNotice);
            return;
        }

        string msg = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("monteam"), pkMonName.text);
        // This confirmation is opened through ShowMessageBoxDlg and answers through SubmitTeam1.
        TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg, SubmitTeam1, string.Empty);
    }

    // 1팀 변환 서브밋
    private void SubmitTeam1(object sender, eUIButtonEvent eEvent, string param)
    {
        // The box is closed first, so it goes away whether or not a packet follows.
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

        if (eEvent == eUIButtonEvent.UIBTNEVENT_OK && nMonsterKind > 0)
        {
            SPPacket.SOCKET_BATTLEVS_TEAM_REQ pkPacket = new SPPacket.SOCKET_BATTLEVS_TEAM_REQ();
            // This monster goes into team 1 while the current team 2 kind from the game client is
            // resent unchanged, with mode 1 marking which slot changed.
            pkPacket.team1 = nMonsterKind;
            pkPacket.team2 = TSingleton<GameClient>.Instance.GetVSTeamMonKind2();
            pkPacket.mode = 1;
            TSingleton<GameProtocol>.Instance.SendPacket(ePUID.SOCKET_BATTLEVS_TEAM_REQ, pkPacket);
        }
    }

    // 2팀 변환
    private void OnClickMakeTeam2()
    {
        // 몬스터가 미선택일 경우
        if (nMonsterKind == 0)
            return;

        // 소환가능 상태인지 체크
        if (nNeedSoul <= 0)
            return;

        // 영혼석 검사
        int nCost = nNeedSoul;
        GkCharUser pkMyUser = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
        if (pkMyUser == null || pkMyUser.GetSoulstone() < nCost)
        {
            string strNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("soulalert"), pkMyUser != null ? pkMyUser.GetSoulstone() : 0, nCost);
            TSingleton<GkUIManager>.Instance.SetGeneralNotice(strNotice);
            return;
        }

        string msg = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("monteam"), pkMonName.text);
        TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg, SubmitTeam2, string.Empty);
    }

    // 2팀 변환 서브밋
    private void SubmitTeam2(object sender, eUIButtonEvent eEvent, string param)
    {
        TSingleton<GkUIManager>.Instance.CloseDialog(eUIDialogID.UID_MESSAGEBOX_DLG);

        if (eEvent == eUIButtonEvent.UIBTNEVENT_OK && nMonsterKind > 0)
        {
            SPPacket.SOCKET_BATTLEVS_TEAM_REQ pkPacket = new SPPacket.SOCKET_BATTLEVS_TEAM_REQ();
            // Mirror of SubmitTeam1: team 1 is kept from the game client, this monster fills team
            // 2, and mode is 2.
            pkPacket.team1 = TSingleton<GameClient>.Instance.GetVSTeamMonKind1();
            pkPacket.team2 = nMonsterKind;
            pkPacket.mode = 2;
            TSingleton<GameProtocol>.Instance.SendPacket(ePUID.SOCKET_BATTLEVS_TEAM_REQ, pkPacket);
        }
    }
	#endregion
}
