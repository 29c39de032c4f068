/*
 * Fills one map's row in a personal ranking list with map name, last and current rank, the key
 * type and count a run needs, and a challenge button gated by character level. The reward button
 * state comes from last period's rank data and can be refreshed alone through RefreshRewardStatus.
 * Clicking reward sends a request keyed by the map group number, while clicking challenge hands
 * the map index back to the ranking dialog.
 */
using ObvaTec;
using SPPacket;
using PrivaRa;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 내 순위 정보
/// </summary>
public class UIMyRankData : MonoBehaviour
{
    public Text pkMapName;          // 맵 이름
    public Text pkLastRank;         // 지난 순위
    public Text pkNowRank;          // 현재 순위
    public Image pkKeyIcon;         // 키 아이콘
    public Text pkKeyNum;           // 키 개수
    public Button pkGetReward;      // 보상 버튼
    public Button pkChallenge;      // 도전 버튼

    /// <summary>
    /// Used for the challenge callback and exposed through GetMapIndex.
    /// </summary>
    private int nMapIndex;          // 맵 번호
    /// <summary>
    /// Used as the map id in the reward request, unlike the challenge path, which uses nMapIndex.
    /// </summary>
    private int nMapGroupNum;       // 맵그룹 번호

    // Start
    void Start()
    {
        pkGetReward.onClick.AddListener(OnClickGetReward);
        pkChallenge.onClick.AddListener(OnClickBattleChallenge);
    }

    public int GetMapIndex()
    {
        return nMapIndex;
    }

    public void SetMyRankData(MAP_INFO mapinfo, GkMyRankData lastrankdata, GkMyRankData nowrankdata)
    {
        if (mapinfo == null)
            return;

        // Both rank records are required; with either null, nothing is updated, including the
        // cached map ids.
        if (lastrankdata == null || nowrankdata == null)
            return;

        nMapIndex = mapinfo.MAPINDEX;
        nMapGroupNum = mapinfo.GROUPNUM;
        pkMapName.text = mapinfo.MAPNAME;
        pkLastRank.text = lastrankdata.nMyRank.ToString();
        pkNowRank.text = nowrankdata.nMyRank.ToString();

        RefreshRewardStatus(lastrankdata);
        
        // 키 아이콘 설정
        pkKeyIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("key" + mapinfo.NEEDKEYTYPE.ToString());
        // The key icon sprite name is "key" plus the key type, so type 2 loads "key2"; the count
        // shows as "x 3".
        pkKeyNum.text = string.Format("x {0}", mapinfo.NEEDKEYNUM);

        // With no current user character, the challenge button keeps its previous text and state.
        GkCharUser pkMyUser = TSingleton<GkCharManager>.Instance.GetMyChar();
        if (pkMyUser != null)
        {
            // At or above MINLEVEL the button reads "Challenge" and is clickable; below it the
            // text shows the needed level and the button is disabled.
            if (pkMyUser.GetCharLevel() >= mapinfo.MINLEVEL)
            {
                Text pkText = pkChallenge.GetComponentInChildren<Text>();
                if (pkText != null)
                    pkText.text = "Challenge";

                pkChallenge.interactable = true;
            }
            else
            {
                Text pkText = pkChallenge.GetComponentInChildren<Text>();
                if (pkText != null)
                    pkText.text = string.Format("Need Lv.{0}", mapinfo.MINLEVEL);

                pkChallenge.interactable = false;
            }
        }        
    }

    public void RefreshRewardStatus(GkMyRankData lastrankdata)
    {
        // 보상 버튼
        if (lastrankdata.nReward > 0 || lastrankdata.nMyPoint == 0)
        {
            // Reward is blocked when it has already been taken (nReward above zero) or when last
            // period scored no points.
            pkGetReward.interactable = false;

            Text pkText = pkGetReward.GetComponentInChildren<Text>();
            if (pkText != null)
                pkText.color = Color.gray;
        }
        else
        {
            pkGetReward.interactable = true;

            Text pkText = pkGetReward.GetComponentInChildren<Text>();
            if (pkText != null)
                pkText.color = Color.white;
        }
    }

    private void OnClickGetReward()
    {
        SOCKET_BATTLEVS_REWARD_REQ pkPacket = new SOCKET_BATTLEVS_REWARD_REQ();
        // The reward is requested per map group, not per map.
        pkPacket.mapid = nMapGroupNum;
        TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_BATTLEVS_REWARD_REQ, pkPacket);

        pkGetReward.interactable = false;
    }

    private void OnClickBattleChallenge()
    {
        MyRankingDlg pkDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MYRANKING_DLG) as MyRankingDlg;
        if (pkDlg != null)
        {
            // The ranking dialog decides what a challenge does with this map index.
            pkDlg.OnCallBackChallenge(nMapIndex);
        }
    }
}
