/*
 * Shows the weekly versus-battle ranking for one of several map groups, with a toggle between this
 * week and last week. Each view first checks GkMapManager for cached data and sends a server
 * request when the data is not ready. When the data is there, it draws the per-map exp labels, the
 * selection marker, the player's own rank and a top list sorted by points. The selected group
 * index is saved in PlayerPrefs under "VSRankMapGroup", so the last viewed group comes back on the
 * next open.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

public class VSRankingDlg : UIBaseDialog
{
    public Button[] pkVSMapButton;
    public Image pkVSSelect;
    public Text pkVSTop30;
    public Button pkWeeklyTop30;
    public RectTransform pkContentRect;
    public UIVSRankData pkVSRankData;
    
    public Text pkEmptyRank;
    public Text pkMyRankInfo;
    public Button pkMyRankMore;

    /// <summary>
    /// Height added to the scroll content per rank row.
    /// </summary>
    private float fIncContentHeight = 89.0f;
    private int nCurrentGroupIndex;

    /// <summary>
    /// Group numbers sent to the server and used as cache keys; a button's index selects both its
    /// group number and its map id from the next array.
    /// </summary>
    private int[] nGroupMapIndexList = new int[6] { 10, 30, 50, 70, 90, 110 };
    /// <summary>
    /// Map data ids for the name on each button; this array has one entry more than the group list,
    /// and SetSavedExp stops at its length.
    /// </summary>
    private int[] nBattleVSMapIndexList = new int[7] { 22, 41, 62, 82, 103, 125, 142 };

    /// <summary>
    /// Rank rows created by ShowRankInfo, destroyed at the next redraw.
    /// </summary>
    private List<GameObject> kClearViewList;
    private bool bLastWeek;

    // Use this for initialization
    void Start()
    {
        SetDialog(eUIDialogID.UID_VSRANKING_DLG);

        // 특수설정 경우 닫기버튼을 호출하기위해 전역설정
        TSingleton<GkUIManager>.Instance.RegistGlobalUI(this.gameObject);
        
        // Each listener captures its own copy idx, because the lambdas would otherwise share the
        // single loop variable and all receive its final value.
        for (int i=0; i<pkVSMapButton.Length; i++)
        {
            int idx = i;
            pkVSMapButton[i].onClick.AddListener(() => { OnClickChangeGroup(idx); });
        }
        pkWeeklyTop30.onClick.AddListener(OnClickSeeWeeklyTop);
        pkMyRankMore.onClick.AddListener(OnClickMoreInfo);

        pkVSRankData.gameObject.SetActive(false);
        kClearViewList = new List<GameObject>();

        bLastWeek = false;

        AddCloseButton();
        SetNeedBackground(true);

        SetShow(false);
    }

    /// <summary>
    /// DestroyImmediate removes the old rows at once, so they are gone before ShowRankInfo creates
    /// the new ones in the same frame.
    /// </summary>
    private void ClearData()
    {
        if(kClearViewList == null || kClearViewList.Count == 0)
        {
            return;
        }
        for (int i=0; i<kClearViewList.Count; i++)
        {
            DestroyImmediate(kClearViewList[i], false);
        }
        kClearViewList.Clear();
    }

    /// <summary>
    /// Sends an exp request for the selected week when the cache is not ready; otherwise it goes
    /// straight to SetMapRankInfo.
    /// </summary>
    public void ShowWeeklyVSRanking()
    {
        if(TSingleton<GkMapManager>.Instance.IsReadyExpData(bLastWeek) == false)
        {
            SPPacket.SOCKET_BATTLEVS_EXP_REQ pkLogin = new SPPacket.SOCKET_BATTLEVS_EXP_REQ();
            pkLogin.lastweek = bLastWeek ? 1 : 0;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_EXP_REQ, pkLogin);
        }
        else
        {
            SetMapRankInfo();
        }
    }
    
    public void SetMapExpInfo()
    {
        for (int i = 0; i < nGroupMapIndexList.Length; i++)
        {
            SetSavedExp(i, nGroupMapIndexList[i]);
        }
    }

    /// <summary>
    /// Writes the map name and cached exp onto one button and outlines the selected button in gray
    /// and the others in white. Any missing part ends the method early.
    /// </summary>
    void SetSavedExp(int index, int groupnum)
    {
        if (index < 0 || index >= pkVSMapButton.Length)
        {
            return;
        }
        if (pkVSMapButton[index] == null)
        {
            return;
        }

        var outLine = pkVSMapButton[index].GetComponentInChildren<Outline>();
        if (outLine != null)
        {
            if (nCurrentGroupIndex == index)
            {
                outLine.effectColor = Color.gray;
            }
            else
            {
                outLine.effectColor = Color.white;
            }
        }

        var pkVSText = pkVSMapButton[index].GetComponentInChildren<Text>();
        if (pkVSText == null)
        {
            return;
        }

        if (index >= nBattleVSMapIndexList.Length)
        {
            return;
        }
        var pkMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nBattleVSMapIndexList[index].ToString());
        if (pkMapInfo == null)
        {
            return;
        }

        var nExp = TSingleton<GkMapManager>.Instance.GetMapExpInfo(groupnum, bLastWeek);
        // The n0 format adds group separators, for example 12345 shows as 12,345 in an English
        // culture.
        pkVSText.text = string.Format("{0}\r\nExp: {1:n0}", pkMapInfo.MAPNAME, nExp);
    }

    /// <summary>
    /// The button label names the week it switches to, so it reads "lastweek" while this week is
    /// shown and the other way round.
    /// </summary>
    public void SetWeeklyInfo(int lastweek)
    {
        bLastWeek = (lastweek > 0);
        var lastWeekText = pkWeeklyTop30.GetComponentInChildren<Text>();
        if (lastWeekText != null)
        {
            if (bLastWeek == false)
                lastWeekText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("lastweek");
            else
                lastWeekText.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("thisweek");
        }
    }

    /// <summary>
    /// Reads the saved group, falls back to 0 when it is out of range, refreshes the exp labels and
    /// then either requests the rank list or draws it.
    /// </summary>
    public void SetMapRankInfo()
    {
        nCurrentGroupIndex = PlayerPrefs.GetInt("VSRankMapGroup");
        if (nCurrentGroupIndex < 0 || nCurrentGroupIndex >= nGroupMapIndexList.Length)
        {
            nCurrentGroupIndex = 0;
        }

        var nGroupNum = nGroupMapIndexList[nCurrentGroupIndex];
        SetMapExpInfo();

        var bExistMapInfo = TSingleton<GkMapManager>.Instance.IsReadyRankData(nGroupNum, bLastWeek);
        if (bExistMapInfo == false)
        {
            SPPacket.SOCKET_BATTLEVS_RANK_REQ pkLogin = new SPPacket.SOCKET_BATTLEVS_RANK_REQ();
            pkLogin.lastweek = bLastWeek ? 1 : 0;
            pkLogin.groupnum = nGroupNum;
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_RANK_REQ, pkLogin);
        }
        else
        {
            ShowRankInfo();
        }
    }

    /// <summary>
    /// Rebuilds the whole view from cached data: selection marker, header, own rank line and one
    /// cloned row for each non-null entry.
    /// </summary>
    private void ShowRankInfo()
    {
        ClearData();

        var nGroupNum = nGroupMapIndexList[nCurrentGroupIndex];
        // 지도 위치
        var outLine = pkVSMapButton[nCurrentGroupIndex].GetComponent<RectTransform>();
        if (outLine != null)
        {
            Vector2 targetPos = outLine.anchoredPosition;
            // Moves the marker to the button's left edge plus 10 and 10 up, for example a width of
            // 200 moves x left by 90.
            targetPos.x -= (outLine.sizeDelta.x / 2.0f) - 10.0f;
            targetPos.y += 10;
            pkVSSelect.rectTransform.anchoredPosition = targetPos;
        }

        // 아래 문구 처리
        string thisWeek = string.Empty;
        if (bLastWeek)
        {
            thisWeek = TSingleton<GkTextManager>.Instance.GetTextFromSystem("lastweek");
        }
        else
        {
            thisWeek = TSingleton<GkTextManager>.Instance.GetTextFromSystem("thisweek");
        }

        var pkMapInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nBattleVSMapIndexList[nCurrentGroupIndex].ToString());
        if (pkMapInfo != null)
        {
            pkVSTop30.text = string.Format("{0} {1} RANK TOP 30", thisWeek, pkMapInfo.MAPNAME);
        }

        int currentRank = 0;
        int currentPoint = 0;
        if (bLastWeek == false)
        {
            currentRank = TSingleton<GkMapManager>.Instance.GetVSMyRank(nGroupNum);
            currentPoint = TSingleton<GkMapManager>.Instance.GetVSMyPoint(nGroupNum);
        }
        else
        {
            currentRank = TSingleton<GkMapManager>.Instance.GetVSMyLastRank(nGroupNum);
            currentPoint = TSingleton<GkMapManager>.Instance.GetVSMyLastPoint(nGroupNum);
        }

        string strRank = string.Empty;
        // Ranks from 10000 up show as "10000+", for example 12345.
        if (currentRank >= 10000)
        {
            strRank = "10000+";
        }
        else
        {
            strRank = currentRank.ToString();
        }
        
        string myInfo = TSingleton<GkTextManager>.Instance.GetTextFromUI("myrank");
        // The "myrank" text is a format string that receives the week label, the rank text and the
        // points as {0}, {1} and {2}.
        pkMyRankInfo.text = string.Format(myInfo, thisWeek, strRank, currentPoint);

        int nListCnt = 0;
        List<GkMapRankData> rankDataList = TSingleton<GkMapManager>.Instance.GetRankDataList(nGroupNum, bLastWeek);
        if (rankDataList != null)
        {
            // Sorts the returned list in place by points, highest first, using ComparePoint.
            rankDataList.Sort(ComparePoint);

            // The hidden row is the template; clones are placed under the same parent and the
            // template itself stays inactive.
            pkVSRankData.gameObject.SetActive(false);
            for (int i = 0; i < rankDataList.Count; i++)
            {
                if (rankDataList[i] == null)
                {
                    continue;
                }

                var pkVS = Instantiate(pkVSRankData, pkVSRankData.transform.parent);
                // The displayed rank is the list position plus 1, while nListCnt counts only the
                // rows created, so a null entry leaves a gap in the rank numbers but not in the
                // rotation delay.
                pkVS.SetVSRankData(i + 1, rankDataList[i]);
                pkVS.SetSelfRotation(nListCnt * 0.2f);
                pkVS.gameObject.SetActive(true);
                nListCnt++;

                kClearViewList.Add(pkVS.gameObject);
            }
        }

        if (nListCnt > 0)
        {
            // Each row adds 89 plus a 10 margin, for example 30 rows give 30 * 89 + 10 = 2680.
            pkContentRect.sizeDelta = new Vector2(0.0f, (fIncContentHeight * nListCnt) + 10.0f);
            pkEmptyRank.gameObject.SetActive(false);
        }
        else
        {
            pkEmptyRank.gameObject.SetActive(true);
        }

        SetShow(true);

        // Saves the group again so a clamped fallback index replaces an invalid stored value.
        PlayerPrefs.SetInt("VSRankMapGroup", nCurrentGroupIndex);
    }

    private int ComparePoint(GkMapRankData a, GkMapRankData b)
    {
        return b.nBattlePoint.CompareTo(a.nBattlePoint);
    }

    /// <summary>
    /// Saves the clicked group before SetMapRankInfo, which reads the index from PlayerPrefs rather
    /// than from its argument.
    /// </summary>
    private void OnClickChangeGroup(int index)
    {
        PlayerPrefs.SetInt("VSRankMapGroup", index);
        SetMapRankInfo();
    }

    /// <summary>
    /// Flips the week flag and loads that week's data.
    /// </summary>
    private void OnClickSeeWeeklyTop()
    {
        SetWeeklyInfo(bLastWeek ? 0 : 1);
        ShowWeeklyVSRanking();
    }

    /// <summary>
    /// Either requests the player's own rank data or shows it in MyRankingDlg, and in both cases
    /// hides this dialog.
    /// </summary>
    private void OnClickMoreInfo()
    {
        if(TSingleton<GkMapManager>.Instance.IsReadyMyRankData() == false)
        {
            SPPacket.SOCKET_BATTLEVS_MYRANK_REQ pkLogin = new SPPacket.SOCKET_BATTLEVS_MYRANK_REQ();
            TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_MYRANK_REQ, pkLogin);
        }
        else
        {
            var dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MYRANKING_DLG) as MyRankingDlg;
            if (dlg != null)
            {
                dlg.ShowMyRankInfo();
            }
        }

        SetShow(false);
    }
}
