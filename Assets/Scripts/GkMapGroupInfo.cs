using System;
using GAME;

/// <summary>
/// One map of a map group, as GkMapManager.SetGroupMapInfo reads it from MAP_INFO: entry needs,
/// clear rewards and the boss's random drop. The UI reads the public fields.
/// </summary>
public class GkMapGroupInfo
{
    public int nMapIndex;
    public string szMapName;
    public int nNeedKeyType;
    public int nNeedKeyNum;
    public int nMinLevel;
    public int nMinGrade;

    // Clear rewards: two items and a key, each written "unique+count" in MAP_INFO.
    public int nRewardItem1;
    public int nRewardNum1;
    public int nRewardItem2;
    public int nRewardNum2;
    public int nRewardKeyIndex;
    public int nRewardkeyNum;

    // Random drop of the map's boss (item, count, rate).
    public int nBossRandItem;
    public int nBossRandNum;
    public int nBossRandRate;

    public GkMapGroupInfo()
    {
        nMapIndex = 0;
        szMapName = string.Empty;
        nNeedKeyType = 0;
        nNeedKeyNum = 0;
        nMinLevel = 0;
        nMinGrade = 0;
        nRewardItem1 = 0;
        nRewardNum1 = 0;
        nRewardItem2 = 0;
        nRewardNum2 = 0;
        nRewardKeyIndex = 0;
        nRewardkeyNum = 0;
        nBossRandItem = 0;
        nBossRandNum = 0;
        nBossRandRate = 0;
    }

    public void SetGroupData(int mapindex, string mapname, int needkeytype, int needkeynum, int minlevel, int mingrade)
    {
        nMapIndex = mapindex;
        szMapName = mapname;
        nNeedKeyType = needkeytype;
        nNeedKeyNum = needkeynum;
        nMinLevel = minlevel;
        nMinGrade = mingrade;
    }

    public void SetRewardData(string itemreward1, string itemreward2, string keyreward)
    {
        ParseReward(itemreward1, out nRewardItem1, out nRewardNum1);
        ParseReward(itemreward2, out nRewardItem2, out nRewardNum2);
        ParseReward(keyreward, out nRewardKeyIndex, out nRewardkeyNum);
    }

    /// <summary>
    /// A map with a reviving boss is given the drop of both forms; the later call, the revived
    /// form that ends the fight, is kept.
    /// </summary>
    public void SetBossRandom(int itemunique, int itemnum, int droprate)
    {
        nBossRandItem = itemunique;
        nBossRandNum = itemnum;
        nBossRandRate = droprate;
    }

    /// <summary>
    /// "unique+count" as joined with CharDefine.RewardSeperator. An empty text, "N" or a text
    /// that is not a number gives 0; a missing count gives 1.
    /// </summary>
    internal static void ParseReward(string reward, out int unique, out int count)
    {
        unique = 0;
        count = 0;
        if (reward == null || reward.Length == 0)
            return;
        string[] parts = reward.Split(CharDefine.RewardSeperator, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || int.TryParse(parts[0], out unique) == false)
        {
            unique = 0;
            return;
        }
        if (parts.Length < 2 || int.TryParse(parts[1], out count) == false)
            count = 1;
    }
}
