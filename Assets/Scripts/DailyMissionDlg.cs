/*
 * Lists the daily missions from the bonus table in a scrolling panel. The first SetMissionInfo
 * call builds one row per mission-type table entry. It reuses the assigned template for the first
 * row and clones it for the rest. Later calls only refresh the existing rows through
 * UpdateMissionInfo.
 */
using GAME;
using BradaRen;
using PrivaRa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyMissionDlg : UIBaseDialog
{
    public Text pkTitleText;
    public RectTransform pkContentRect;
    public UIMissionData pkMissionData;

    List<UIMissionData> kRegisterdData;
    /// <summary>
    /// Row height used to size the content: four missions give 155 times 4 plus 20, or 640.
    /// </summary>
    float fIncContentHeight = 155f;

    // Use this for initialization
    void Start()
    {
        SetDialog(eUIDialogID.UID_DAILYMISSION_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        kRegisterdData = new List<UIMissionData>();

        AddCloseButton();
        SetNeedBackground(true);
        SetShow(false);
    }
    public void SetMissionInfo()
    {
        // Rows are built only once; if none were built, the next call tries again.
        if (kRegisterdData.Count > 0)
        {
            UpdateMissionInfo();
            return;
        }
        GkCharUser pkMyChar = GkCharManager.Instance.GetMyChar();
        if (pkMyChar == null)
            return;

        List<DAILYBONUS_INFO> BonusList = GkGameDataManager.Instance.GetListAllData<DAILYBONUS_INFO>(GkBaseData.eGameDataType.eGDT_DAILYBONUS_INFO);
        if (BonusList == null || BonusList.Count <= 0)
            return;

        int addcount = 0;
        UIMissionData pkNewMission = null;
        for(int i = 0; i < BonusList.Count; i++ )
        {
            if (BonusList[i] == null)
                continue;
            if (BonusList[i].BONUSTYPE != (int)eDailyBonus.DAYBONUS_MISSION)
                continue;
            // The template itself becomes the first row, so it is shown rather than kept hidden.
            if (addcount == 0)
                pkNewMission = pkMissionData;
            else
                pkNewMission = Instantiate<UIMissionData>(pkMissionData, pkMissionData.transform.parent);

            pkNewMission.SetMissionInfo(BonusList[i], 0);
            kRegisterdData.Add(pkNewMission);
            pkNewMission.gameObject.SetActive(true);
            addcount++;
        }

        // The dialog opens only when at least one mission row exists.
        if (addcount > 0)
        {
            pkContentRect.sizeDelta = new Vector2(0, (fIncContentHeight * addcount) + 20f);

            SetShow(true);
        }
    }

    public void UpdateMissionInfo()
    {
        for(int i = 0; i < kRegisterdData.Count; i++ )
        {
            kRegisterdData[i].SetMissionData();
        }

        SetShow(true);
    }
}
