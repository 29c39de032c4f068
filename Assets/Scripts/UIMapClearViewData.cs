/*
 * Fills one map row of a clear-view list: name with attribute tags, key and level requirements,
 * clear statistics, reward and drop icons, and a selection toggle. InitialSetting blanks the row
 * and hooks the toggle, and the Set* calls then fill it. SetMapInfo stores nMapIndex, which
 * OnSelectionChanged later passes to the selection callback. SetRewardInfo and SetDropInfo record
 * the item ids that OnClickShowItemInfo reads when a reward icon is clicked. The key and level
 * labels turn red by comparing against the local character from GkCharManager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;
using SPPacket;
using GAME;
using PrivaRa;

public class UIMapClearViewData : MonoBehaviour
{
	public Image				pkClearMap;
	public Image				pkNewMap;
	public Text					pkMapName;
	public TextMeshProUGUI		pkClearInfo;
	public Image[]				pkRewardBG;
	public Image[]				pkRewardIcon;
	public Text					pkRandomRate;
	public Image				pkKeyIcon;
	public Text					pkKeyNum;
	public Text					pkMinLevel;

	public Toggle				pkSelection;

	private int					nMapIndex;
	private MapClearViewSelect	deSelectionCallback;

	private int					nRewardItem1;
	private int					nRewardItem2;
	private int					nRewardItem3;
	private int					nClearNum;

	/// <summary>
	/// SetMapInfo with null returns at once, so this only applies the new-map marker, zeroed stats
	/// and an unselected, non-interactive toggle. The hiding loop indexes pkRewardBG by
	/// pkRewardIcon.Length, so both arrays must be the same length.
	/// </summary>
	public void InitialSetting()
	{
		SetClearMap(false);
		SetMapInfo(null, 0, 1);
		SetClearInfo(0, 0, 0, 0);
		SetSelection(false, false, null);

		if (pkSelection != null)
		{
			pkSelection.onValueChanged.AddListener(OnSelectionChanged);
		}
		for (int i = 0;i < pkRewardIcon.Length;i++)
		{
			pkRewardBG[i].gameObject.SetActive(false);
			pkRewardIcon[i].gameObject.SetActive(false);
		}
		pkRandomRate.gameObject.SetActive(false);
	}

	public void SetClearMap(bool bClear)
	{
		if (pkClearMap != null)
		{
			pkClearMap.gameObject.SetActive(bClear);
		}
		if (pkNewMap != null)
		{
			pkNewMap.gameObject.SetActive(!bClear);
		}
	}

	/// <summary>
	/// Null input leaves everything untouched, including nMapIndex. The mapatb bit tests pick the
	/// name colour and build one parenthesised tag: the first tag opens "(", later ones are joined
	/// with ", ", and nadd &gt; 0 closes it once.
	/// </summary>
	public void SetMapInfo(GkMapGroupInfo mapinfo, long mapatb, int weaponlevel)
	{
		if (mapinfo == null)
		{
			return;
		}
		nMapIndex = mapinfo.nMapIndex;
		if (pkMapName != null)
		{
			StringBuilder strname = new StringBuilder();
			strname.Append(TSingleton<GkTextManager>.Instance.GetTextFromMap(mapinfo.szMapName));
			int nadd = 0;
			if ((mapatb & 512L) > 0)
			{
				pkMapName.color = Color.red;
				strname.Append(" <color=#80C0FF>([Secret]: Exp 200%");
				nadd++;
			}
			else if ((mapatb & 256L) > 0)
			{
				pkMapName.color = Color.yellow;
				if (nadd == 0)
				{
					strname.Append(" <color=#80C0FF>(");
				}
				strname.Append("[Hidden]: Exp 200%");
				nadd++;
			}
			// With weaponlevel 5, pct = 80 + 5 * 8 = 120, which is formatted into the
			// "weaponpercent" text.
			if ((mapatb & 16400L) > 0)
			{
				int pct = 80 + (weaponlevel * 8);
				if (nadd == 0)
				{
					strname.Append(" <color=#80C0FF>(");
				}
				else
				{
					strname.Append(", ");
				}
				strname.Append(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("weaponpercent"), pct));
				nadd++;
			}
			if (nadd > 0)
			{
				strname.Append(")</color>");
			}
			pkMapName.text = strname.ToString();
		}
		SetKeyInfo(mapinfo.nNeedKeyType, mapinfo.nNeedKeyNum);
		SetMinLevel(mapinfo.nMinLevel);
	}

	/// <summary>
	/// The n0 format prints each count with group separators and no decimals. The string is built
	/// even when pkClearInfo is missing.
	/// </summary>
	public void SetClearInfo(int ntry, int nkill, int ndie, int nclear)
	{
		StringBuilder info = new StringBuilder();
		info.AppendFormat("Try <#71FF5E>{0:n0}</color>", ntry);
		info.AppendFormat(", Kill <#FF42FA>{0:n0}</color>", nkill);
		info.AppendFormat(", Die <#FF3636>{0:n0}</color>", ndie);
		info.AppendFormat(", Clear <#15B1FF>{0:n0}</color>", nclear);
		if (pkClearInfo != null)
		{
			pkClearInfo.SetText(info.ToString());
		}
	}

	/// <summary>
	/// Fills slots from the left and skips non-positive ids, so a missing first item moves the
	/// second into slot 0. The key slot stores no id, so clicking it opens no tooltip. Slots that
	/// are not filled keep their earlier state.
	/// </summary>
	public void SetRewardInfo(int itemunique1, int itemunique2, int keyindex)
	{
		if (pkRewardIcon.Length	== 0)
		{
			return;
		}
		int index = 0;
		if (itemunique1 > 0 && index < pkRewardIcon.Length)
		{
			pkRewardIcon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(itemunique1);
			pkRewardBG[index].gameObject.SetActive(true);
			pkRewardIcon[index].gameObject.SetActive(true);
			index++;
			nRewardItem1 = itemunique1;
		}
		if (itemunique2 > 0 && index < pkRewardIcon.Length)
		{
			pkRewardIcon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(itemunique2);
			pkRewardBG[index].gameObject.SetActive(true);
			pkRewardIcon[index].gameObject.SetActive(true);
			index++;
			nRewardItem2 = itemunique2;
		}
		if (keyindex > 0 && index < pkRewardIcon.Length)
		{
			pkRewardIcon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("key" + keyindex.ToString());
			pkRewardBG[index].gameObject.SetActive(true);
			pkRewardIcon[index].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The drop always uses the last slot. randrate is in hundredths of a percent: 1234 becomes
	/// 12.34 and is shown as "12.3%". Before the first clear a "help" icon replaces the item, and
	/// no rate is shown.
	/// </summary>
	public void SetDropInfo(int itemunique, int randrate, int clearnum)
	{
		if (itemunique > 0)
		{
			int index = pkRewardIcon.Length - 1;
			if (clearnum > 0)
			{
				pkRewardIcon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(itemunique);
				pkRandomRate.text = string.Format("Drop\r\n({0:n1}%)", (float)randrate / 100f);
				pkRandomRate.gameObject.SetActive(true);
			}
			else
			{
				pkRewardIcon[index].sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("help");
			}
			pkRewardBG[index].gameObject.SetActive(true);
			pkRewardIcon[index].gameObject.SetActive(true);
			nRewardItem3 = itemunique;
			// OnClickShowItemInfo reads nClearNum, so the drop tooltip stays hidden until the map
			// has been cleared.
			nClearNum = clearnum;
		}
	}

	/// <summary>
	/// A zero type or count hides both key widgets. The null checks come after these SetActive
	/// calls, so both references must be set.
	/// </summary>
	private void SetKeyInfo(int keyindex, int keynum)
	{
		if (keyindex == 0 || keynum == 0)
		{
			pkKeyIcon.gameObject.SetActive(false);
			pkKeyNum.gameObject.SetActive(false);
			return;
		}
		if (pkKeyIcon != null)
		{
			// Values above 3 are treated as item ids for the icon; values 1 to 3 use the named
			// "Key" sprites.
			if (keyindex > 3)
			{
				pkKeyIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteItemIcon(keyindex);
			}
			else
			{
				pkKeyIcon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("Key" + keyindex.ToString());
			}
			pkKeyIcon.gameObject.SetActive(true);
		}
		// Without a local character the owned count stays 0, so any requirement shows in red.
		int nmaxkey = 0;
		GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if (mychar != null)
		{
			nmaxkey = mychar.GetKeyCount(keyindex);
		}
		if (pkKeyNum != null)
		{
			pkKeyNum.text = string.Format("x {0}", keynum);
			if (nmaxkey < keynum)
			{
				pkKeyNum.color = Color.red;
			}
			pkKeyNum.gameObject.SetActive(true);
		}
	}

	private void SetMinLevel(int minlevel)
	{
		if (pkMinLevel != null)
		{
			pkMinLevel.text = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("minlevel"), minlevel);
			GkCharUser mychar = TSingleton<GkCharManager>.Instance.GetMyChar();
			// A missing character is treated like one whose level is too low.
			if (mychar == null || mychar.GetCharLevel() < minlevel)
			{
				pkMinLevel.color = Color.red;
			}
		}
	}

	/// <summary>
	/// The callback is stored even when there is no toggle, and this also makes the toggle visible
	/// again after HideSelection.
	/// </summary>
	public void SetSelection(bool bInteractable, bool bSelect, MapClearViewSelect callback)
	{
		if (pkSelection != null)
		{
			pkSelection.interactable = bInteractable;
			pkSelection.isOn = bSelect;
			pkSelection.gameObject.SetActive(true);
		}
		deSelectionCallback = callback;
	}

	public void HideSelection()
	{
		if (pkSelection != null)
		{
			pkSelection.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only a change to on is reported, so turning a row off never calls the callback.
	/// </summary>
	private void OnSelectionChanged(bool bSelected)
	{
		if (!bSelected)
		{
			return;
		}
		if (deSelectionCallback != null)
		{
			deSelectionCallback(nMapIndex);
		}
	}

	/// <summary>
	/// param comes from the button and maps to a reward slot; 1 and 2 are the fixed rewards, and 3
	/// is the drop. A stored id of zero, or a drop not yet cleared, shows no tooltip.
	/// </summary>
	public void OnClickShowItemInfo(int param)
	{
		Vector2 spos = Vector2.zero;
		int unique = 0;
		switch (param)
		{
		case 1:
			spos.x = pkRewardIcon[0].transform.position.x;
			spos.y = pkRewardIcon[0].transform.position.y;
			unique = nRewardItem1;
			break;
		case 2:
			spos.x = pkRewardIcon[1].transform.position.x;
			spos.y = pkRewardIcon[1].transform.position.y;
			unique = nRewardItem2;
			break;
		case 3:
			spos.x = pkRewardIcon[3].transform.position.x;
			spos.y = pkRewardIcon[3].transform.position.y;
			if (nClearNum > 0)
			{
				unique = nRewardItem3;
			}
			break;
		default:
			return;
		}
		if (unique == 0)
		{
			return;
		}
		TSingleton<GkUIManager>.Instance.ShowItemTooltip(unique, spos, eUIDialogID.UID_MAPCLEAR_DLG);
	}
}
