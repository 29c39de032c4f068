/*
 * Shows the world map dialog. A warp button for each fixed map group appears once the player's
 * level reaches that map's minimum, together with the path image leading to it. Clicking a button
 * passes its group number to the map clear dialog. Buttons, icons and rank positions are indexed
 * in parallel with the two group number lists; Start reads the warp list at every button index, so
 * the button array must not be longer than that list. Top ranker entries from the map manager are
 * placed at their group's rank position, with the rank template cloned once per position and
 * reused on later openings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldMapDlg : PrivaRa.UIBaseDialog
{
    public Image[] pkAreaWay;
    public Image[] pkWarpIcon;
    public Button[] pkWarpButton;
    public GameObject[] pkRankPos;
    public UITopRankData pkTopRank;
    public Button pkCloseButton;

    /// <summary>
    /// Index i of each list is the map group for the warp button, icon and rank position at the
    /// same index.
    /// </summary>
    private int[] nWarpMapGroupNumList = new int[] { 10, 30, 50, 70, 90, 110 };
    private int[] nRankMapGroupNumList = new int[] { 10, 30, 50, 70, 90, 110 };

    void Start()
    {
        SetDialog(PrivaRa.eUIDialogID.UID_WORLDMAP_DLG);

        PrivaRa.GkUIManager.Instance.RegistGlobalUI(gameObject);

        for (int i = 0; i < pkAreaWay.Length; ++i)
        {
            pkAreaWay[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < pkWarpButton.Length; ++i)
        {
            // Copied into a loop-local so each listener captures its own group number rather than
            // a shared variable.
            int mapgroup = nWarpMapGroupNumList[i];
            pkWarpButton[i].onClick.AddListener(() => {
                OnClickWarpDungeon(mapgroup);
            });

            pkWarpButton[i].gameObject.SetActive(false);
            pkWarpIcon[i].gameObject.SetActive(false);

            Text pkText = pkWarpButton[i].GetComponentInChildren<Text>();
            if (pkText != null)
            {
                // The label text set in the prefab is used as the key for the localised map name.
                pkText.text = GkTextManager.Instance.GetTextFromMap(pkText.text);
            }
        }

        for(int i=0; i< pkRankPos.Length; ++i)
        {
            pkRankPos[i].gameObject.SetActive(false);
        }

        pkTopRank.gameObject.SetActive(false);

        pkCloseButton.onClick.AddListener(onClickCloseDialog);

        SetShow(false);
    }

    public void ShowWorldMap()
    {
        GkCharUser user = GkCharManager.Instance.GetMyChar();
        if (user == null)
            return;

        MAP_INFO mapinfo = null;
        for (int i = 0; i < pkWarpButton.Length; ++i)
        {
            int mapgroup = nWarpMapGroupNumList[i];
            mapinfo = GkGameDataManager.Instance.GetMapInfo(mapgroup.ToString());
            if (mapinfo == null)
                continue;

            // A map group with no map entry is skipped and keeps its current visibility; otherwise
            // the level check decides.
            if (user.GetCharLevel() >= mapinfo.MINLEVEL)
            {
                pkWarpButton[i].gameObject.SetActive(true);
                pkWarpIcon[i].gameObject.SetActive(true);

                // Path i-1 leads to warp point i, so the first point has no path. This method only
                // turns paths on.
                if (i > 0 && i <= pkAreaWay.Length)
                {
                    if (pkAreaWay[i-1] != null)
                    {
                        pkAreaWay[i-1].gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                pkWarpButton[i].gameObject.SetActive(false);
                pkWarpIcon[i].gameObject.SetActive(false);
            }
        }


        //최고 Max stage 충족자
        SetTopRanker();


        PrivaRa.GkUIManager.Instance.SetTutorial("TUTO_Mission2");

        SetShow(true);
    }

    private void SetTopRanker()
    {
        List<GkTopRankerData> dataList = GkMapManager.Instance.GetMapRankerInfo();
        if (dataList == null)
            return;

        int nRankIndex = 0;
        for (int i = 0; i < dataList.Count; ++i)
        {
            // Ranker entries whose map group is not in the rank list are skipped.
            nRankIndex = GetRankMapGroupIndex(dataList[i].nMapGroupNum);
            if (nRankIndex < 0)
                continue;

            if (pkRankPos[nRankIndex] == null)
                continue;

            // Searches inactive children too, so a rank entry cloned on an earlier opening is
            // reused instead of cloned again.
            UITopRankData toprank = pkRankPos[nRankIndex].GetComponentInChildren<UITopRankData>(true);
            if (toprank == null)
            {
                toprank = Instantiate(pkTopRank, pkRankPos[nRankIndex].transform);
                if (toprank == null)
                    continue;

                toprank.Init();
            }

            // Resets the entry onto its rank position, whether it is a new clone or a reused
            // entry.
            toprank.transform.localPosition = Vector3.zero;
            toprank.SetTopRankData(dataList[i]);
            pkRankPos[nRankIndex].gameObject.SetActive(true);
        }
    }

    private int GetRankMapGroupIndex(int groupnum)
    {
        for (int i=0; i< nRankMapGroupNumList.Length; ++i)
        {
            if (nRankMapGroupNumList[i] == groupnum)
            {
                return i;
            }
        }
        // -1 marks a group number that is not in the rank list.
        return -1;
    }

    //need find mapinfo -> warp ui show
    private void OnClickWarpDungeon(int groupnum)
    {
        // No warp happens here; the map clear dialog receives the group number through SetMapInfo.
        MapClearDlg pkMapClearDlg = PrivaRa.GkUIManager.Instance.GetDialog(PrivaRa.eUIDialogID.UID_MAPCLEAR_DLG) as MapClearDlg;
        if (pkMapClearDlg != null)
        {
            pkMapClearDlg.SetMapInfo(groupnum);
        }
    }
}
