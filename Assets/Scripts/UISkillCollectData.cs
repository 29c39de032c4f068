/*
 * Shows one offer to join another character's skill, valid for ten seconds after
 * SetSkillCollectData fills it. IsValidData reports whether the offer is set and unexpired.
 * Clicking the join button sends the request once and ends the offer at once.
 */
using GAME;
using PrivaRa;
using UnityEngine;
using UnityEngine.UI;

public class UISkillCollectData : MonoBehaviour
{
	public Image pkVocation;
	public Text pkDesc;
	public Text pkNeedMP;
	public Button pkJoinCollect;

	int nCharUnique;
	int nSkillID;
	float fLifeTime;
    bool bClickSend;

	public UISkillCollectData()
	{
		InitData();
	}

	void Start()
	{
		pkJoinCollect.onClick.AddListener(OnClickJoinCollect);
	}

	public void InitData()
	{
		nCharUnique = 0;
		nSkillID = 0;
		fLifeTime = 0.0f;
        bClickSend = false;
	}

    public void SetSkillCollectData(int charunique, int skillid, string vocation, string charname)
    {
		// An unknown skill ID returns before any field is set, leaving earlier data and text in
		// place.
		SKILL_INFO skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
		if (skillinfo == null) {
			return;
		}

		nCharUnique = charunique;
		nSkillID = skillid;

		Sprite spIcon = TSingleton<GkUIManager>.Instance.GetSpriteIcon(vocation);
		if (spIcon == null) {
			pkVocation.gameObject.SetActive(false);
		}
		else {
			pkVocation.sprite = spIcon;
		}

		pkDesc.text = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("collectspell"), charname, skillinfo.SKILLNAME);

		// The MP shown is half the skill's cost using integer division, e.g. 25 becomes 12.
		int nDiscountMP = skillinfo.NEEDMP / 2;		
		pkNeedMP.text = string.Format("MP:{0}", nDiscountMP);
		
		fLifeTime = Time.time + 10.0f;
        bClickSend = false;
    }

	public bool IsValidData()
	{
		if (nCharUnique == 0 || nSkillID == 0) {
			return false;
		}

		if (Time.time >= fLifeTime) {
			return false;
		}

		return true;
	}

    void OnClickJoinCollect()
    {
        if (bClickSend) {
            return;
        }

        MainSystemDlg mainsystemdlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
        if (mainsystemdlg == null) {
            return;
        }
        mainsystemdlg.SendSkillCollectJoin(nCharUnique, nSkillID);
        // Setting the lifetime to now makes IsValidData false right away, and bClickSend blocks
        // repeat sends.
        fLifeTime = Time.time;

        bClickSend = true;
    }
}
