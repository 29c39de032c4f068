/*
 * Fills a scrolling dialog with monster entries. The first SetMonsterInfo sorts all monster data
 * by NEEDSOUL ascending and filters it by the player's level, grade and attributes. It fills the
 * template slot first and clones any further slots beside it, then sizes the content at two slots
 * per row. Later calls only refresh each slot's summon info through RefreshTeamMonster.
 */
using System;
using UnityEngine;

public class MonsterInfoDlg : PrivaRa.UIBaseDialog 
{
    public RectTransform pkContentRect;
    public UIMonsterInfo pkMonsterSlot;

    private bool bSetData;
    /// <summary>
    /// Row height and extra padding. Example: 5 slots round up to 3 rows, for a height of 222 * 3 +
    /// 10 = 676.
    /// </summary>
    private float fIncContentArea = 222;
    private float fAddContentArea = 10;

    // Use this for initialization
    private void Start () {
        SetDialog(PrivaRa.eUIDialogID.UID_MONSTERINFO_DLG);
        TSingleton<PrivaRa.GkUIManager>.Instance.RegistGlobalUI(this.gameObject);
        bSetData = false;
        AddCloseButton();
        SetNeedBackground(true);
        SetShow(false);
    }

    public void SetMonsterInfo()
    {
        // bSetData becomes true only after at least one slot is filled, so an empty result repeats
        // the full build on the next call.
        if (bSetData)
        {
            RefreshTeamMonster();
            SetShow(true);
            return;
        }

        // 리스트 위치의 값만 출력해주면 되는 것이니, 셋팅만 해 두면 끝.
        GkCharUser pkCU = TSingleton<GkCharManager>.Instance.GetChar(eCharViewType.CVT_MYCHAR) as GkCharUser;
        if (pkCU == null) return;

        var listMInfo = TSingleton<GkGameDataManager>.Instance.GetListAllData<CHAR_MONSTERINFO>(BradaRen.GkBaseData.eGameDataType.eGDT_CHAR_MONSTERINFO);
        if (listMInfo == null) return;

        listMInfo.Sort(CompareNeedSoul);

        int nSlotNum = 0;
        for (int i = 0; i < listMInfo.Count; ++i)
        {
            CHAR_KINDINFO pkCharKindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(listMInfo[i].CHARKIND.ToString());
            if (pkCharKindInfo == null) continue;
            // Entries must satisfy IsATB(2L); for OP level 0 or below they are also dropped when
            // IsATB(6144) holds, or when the player's level or vocation grade is below the entry's
            // NEEDLEVEL or MONGRADE.
            if (!pkCharKindInfo.IsATB(2L)) continue;
            if (pkCU.GetOPLevel() <= 0)
            {
                if (pkCharKindInfo.IsATB(6144)) continue;
                if (pkCU.GetCharLevel() < listMInfo[i].NEEDLEVEL) continue;
                if (pkCU.GetVocGrade() < listMInfo[i].MONGRADE) continue;
            }

            // 몬스터 스킬 리스트에 들어갈 몬스터들만 보여 준다.
            UIMonsterInfo pkMonster;
            if (nSlotNum == 0)
            {
                // The template itself serves as the first slot, so a rebuild reuses it instead of
                // cloning.
                pkMonster = pkMonsterSlot;
            }
            else
            {
                pkMonster = GameObject.Instantiate<UIMonsterInfo>(pkMonsterSlot, pkMonsterSlot.transform.parent);
            }

            pkMonster.SetMonsterInfo(pkCharKindInfo, listMInfo[i], pkCU.GetSoulstone(), pkCU.GetCharLevel());
            nSlotNum++;
        }

        if (nSlotNum > 0)
        {
            int nSlotMaxCount = nSlotNum / 2;
            if (nSlotNum % 2 > 0) nSlotMaxCount++;
            pkContentRect.sizeDelta = new Vector2(0, fIncContentArea * nSlotMaxCount + fAddContentArea);
            bSetData = true;
            SetShow(true);
        }
    }

    public void RefreshTeamMonster()
    {
        GkCharUser pkCU = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkCU == null) return;

        UIMonsterInfo[] arMonsterInfo = pkContentRect.GetComponentsInChildren<UIMonsterInfo>();
        foreach (var pkMonster in arMonsterInfo)
        {
            pkMonster.SetSummonInfo(pkCU.GetSoulstone(), pkCU.GetCharLevel());
        }
    }
    
    private int CompareNeedSoul(CHAR_MONSTERINFO a, CHAR_MONSTERINFO b)
    {
        // 소울 오름차순으로 정렬.
        return a.NEEDSOUL.CompareTo(b.NEEDSOUL);
    }
}
