/*
 * One row of a versus ranking list. SetVSRankData fills icons and text from a GkMapRankData and
 * destroys the rank effect objects the row will not use. Update runs an optional flip-in rotation
 * started by SetSelfRotation. For the top three ranks, it also hides or shows the remaining
 * effects as the parent's local y crosses a per-rank threshold. Clicking asks the UI manager for a
 * tooltip of the stored weapon.
 */
using UnityEngine;
using System.Linq;
using PrivaRa;
using ObvaTec;
using System.Text;
using UnityEngine.UI;

public class UIVSRankData : MonoBehaviour
{
	public Image pkRankIcon;
	public Text pkCharRank;
	public Image pkCharNational;
	public Image pkCharVocation;
	public Image pkWeapon;
	public Text pkCharName;

	public Image pkTeamIcon1;
	public Text pkTeamInfo1;
	public Image pkTeamIcon2;
	public Text pkTeamInfo2;

	public GameObject pkIconFX1;
	public GameObject pkIconFX2;

	private int nRank;
	private bool bHideFX;

	private int nWeapon;
	// test rotation
	private bool bRotation;
	private float fDelayRotate;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (bRotation)
		{
			fDelayRotate -= Time.deltaTime;
			if (fDelayRotate <= 0.0f)
			{
				// The rotation is per frame, not per second: from the 90° set by SetSelfRotation
				// it takes 18 frames of 5° each. Angles above 90 are accepted because eulerAngles
				// wraps to near 360 once x dips below zero, and identity then removes any drift.
				transform.Rotate(Vector3.left * 5.0f);

				if (transform.localRotation.eulerAngles.x <= 0.0f ||
					transform.localRotation.eulerAngles.x > 90.0f)
				{
					transform.localRotation = Quaternion.identity;
					bRotation = false;
				}			
			}
		}

		if (nRank > 3)
			return;

		if (bHideFX == false)
		{
			// The threshold is (rank-1)*60+30, so 30 for rank 1, 90 for rank 2 and 150 for rank 3.
			// Effects destroyed in SetVSRankData compare equal to null under Unity's equality, so
			// these checks skip them.
			if( transform.parent.localPosition.y > (nRank -1) * 60 + 30 )
			{
				if(pkIconFX1 != null)
					pkIconFX1.SetActive(false);

				if(pkIconFX2 != null)
					pkIconFX2.SetActive(false);

				bHideFX = true;
			}

		}
		else if( transform.parent.localPosition.y <= (nRank -1) * 60 + 30 )
		{
			// When bHideFX is already set and the parent is back at or below the threshold, this
			// branch turns the effects back on and clears the flag.
			if(pkIconFX1 != null)
				pkIconFX1.SetActive(true);
			
			if(pkIconFX2 != null)
				pkIconFX2.SetActive(true);
			
			bHideFX = false;
		}
	}

	public void SetVSRankData(int rank, GkMapRankData pkData)
	{
		if (pkData == null)
			return;
		nRank = rank;
		nWeapon = pkData.nWeapon;

		// Rank 1 keeps FX1, ranks 2 and 3 keep FX2, and rank 4 and beyond keep neither. Ranks
		// outside 1 to 4 also hide the rank icon.
		switch (rank) {
		case 1:
			pkRankIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("rankgold");
			pkCharRank.fontSize = 36;
			Destroy(pkIconFX2);
			break;
		case 2:
			pkRankIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("ranksilver");
			pkCharRank.fontSize = 34;
			Destroy(pkIconFX1);
			break;
		case 3:
			pkRankIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("rankbronze");
			pkCharRank.fontSize = 32;
			Destroy(pkIconFX1);
			break;
		case 4:
			pkRankIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("wings");
			pkCharRank.fontSize = 30;
			Destroy(pkIconFX1);
			Destroy(pkIconFX2);
			break;
		default:
			pkRankIcon.gameObject.SetActive(false);
			Destroy(pkIconFX1);
			Destroy(pkIconFX2);
			break;
		}

		pkCharRank.text = rank.ToString ();
		pkCharNational.sprite = TSingleton<GkUIManager>.Instance.GetNationalFlagIcon (pkData.szCharNational);
		pkCharVocation.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon (pkData.szCharVocation);
		if (pkData.nWeapon == 0) {
			pkWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ("EmptyWeapon");
		} else {
			pkWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon (pkData.nWeapon);
		}
		
		StringBuilder strMessage = new StringBuilder();
		// Placeholders {0} to {2} are filled by string.Format below with the name, age and battle
		// point.
		strMessage.AppendLine("<color=#FFFFFFFF>{0} [Age:{1}]</color>");
		strMessage.Append("<color=#9C9C9CFF>Point :</color> <color=#FF0000FF>{2}</color>");
		
		pkCharName.text = string.Format (strMessage.ToString(), pkData.szCharName, pkData.nAge, pkData.nBattlePoint);

		// A team slot with no valid monster shows the EmptySoul icon and blank text.
		if (SetTeamMonsterData (pkData.nTeamMonKind1, pkTeamIcon1, pkTeamInfo1) == false) {
			pkTeamIcon1.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ("EmptySoul");
			pkTeamInfo1.text = string.Empty;
		}
		
		if (SetTeamMonsterData (pkData.nTeamMonKind2, pkTeamIcon2, pkTeamInfo2) == false) {
			pkTeamIcon2.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ("EmptySoul");
			pkTeamInfo2.text = string.Empty;
		}
	}

	public void SetSelfRotation(float delay)
	{		
		transform.Rotate (Vector3.right * 90.0f);
		fDelayRotate = delay;
		bRotation = true;
	}

	private bool SetTeamMonsterData(int charkind, Image icon, Text info)
	{
		// Returns false and leaves the slot untouched when the kind is not positive or either
		// lookup fails. The kind number is looked up as a string key, and its NAMEKEY then finds
		// the monster stats.
		if (charkind <= 0)
			return false;

		CHAR_KINDINFO pkKindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());		
		if(pkKindInfo == null)
			return false;
		
		CHAR_MONSTERINFO pkMonsterInfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(pkKindInfo.NAMEKEY);
		if(pkMonsterInfo == null)
			return false;
		
		icon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon ( pkKindInfo.BUNDLE );
		int nMonHP = pkMonsterInfo.MAXHP;
		string szPoint = SPUtil.MakeStatText(nMonHP);
		info.text = string.Format("Lv.{0}\r\nHP {1}", pkMonsterInfo.BASELEVEL, szPoint);

		return true;
	}

	public void OnClickSelected()
	{
		// The weapon image's world position, without z, anchors the tooltip.
		Vector2 pos = Vector2.zero;
		pos.x = pkWeapon.transform.position.x;
		pos.y = pkWeapon.transform.position.y;

		TSingleton<GkUIManager>.Instance.ShowItemTooltip(nWeapon, pos, eUIDialogID.UID_VSRANKING_DLG);
	}
}
