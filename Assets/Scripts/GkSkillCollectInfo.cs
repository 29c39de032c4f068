/// <summary>
/// Holds one skill-collection record that SetCollectInfo fills and the getters read back, with the
/// constructor and Init resetting all four fields to zero or an empty string.
/// </summary>
public class GkSkillCollectInfo
{   
    int     nCharUnique;
    int     nSkillID;
    int     nSkillPower;
    string  szUserName;

    public GkSkillCollectInfo()
    {
        Init();
    }

    public void Init()
    {        
        nCharUnique = 0;
        nSkillID = 0;
        nSkillPower = 0;
        szUserName = string.Empty;
    }

    /// <summary>
    /// Overwrites all four fields at once; the userspower argument becomes the skill power.
    /// </summary>
    public void SetCollectInfo(int charunique, int skillid, int userspower, string username)
    {
        nCharUnique = charunique;
        nSkillID = skillid;
        nSkillPower = userspower;
        // The user name is stored as given, so null is not replaced.
        szUserName = username;
    }

    public int GetCharUnique()
    {
        return nCharUnique;
    }

    public int GetSkillID()
    {
        return nSkillID;
    }

    public int GetSkillPower()
    {
        return nSkillPower;
    }

    public string GetUserName()
    {
        return szUserName;
    }


}
