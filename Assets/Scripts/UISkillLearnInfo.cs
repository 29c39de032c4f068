/*
 * Fills a detail panel from a SKILL_INFO record for a skill the character has not learned, and
 * passes its button clicks to the skill info dialog. SetSkillInfo stores the skill ID and writes
 * each label whose reference is assigned. It then enables or greys the learn button by comparing
 * inventory counts against the skill's learn item. The stored ID is the only state shared with
 * RefreshLearnButton's null path and the two click handlers, so SetSkillInfo must first run with a
 * non-null skill for them to act on a real skill.
 */
using GAME;
using ObvaTec;
using PrivaRa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Skill detail panel for a skill not yet learned, showing its cost, effect and the item needed to
/// learn it.
/// </summary>
public class UISkillLearnInfo : MonoBehaviour
{
	public Text pkSkillName;
	public Image pkSkillIcon;
	public Image pkSkillATB1BG;
	public TextMeshProUGUI pkSkillATB1;
	public Image pkSkillATB2BG;
	public TextMeshProUGUI pkSkillATB2;

	public TextMeshProUGUI pkNeedMP;
	public TextMeshProUGUI pkCoolTime;
	public TextMeshProUGUI pkAbility;
	public Text pkVocation;
	public Text pkLearnItem;

	public Button pkLearnSkill;

	/// <summary>
	/// Stays zero until SetSkillInfo accepts a skill. It is read by both click handlers and by
	/// RefreshLearnButton when that method is given null.
	/// </summary>
	int nSkillID;

	public UISkillLearnInfo()
	{
		nSkillID = 0;
	}

	void Start()
	{
		// The listener is attached only when the button is assigned, so a panel without a learn
		// button still fills its labels.
		if (pkLearnSkill != null) {
			pkLearnSkill.onClick.AddListener(OnClickLearnSkill);
		}
	}

	public void SetSkillInfo(SKILL_INFO skillinfo)
	{
		// Returning here leaves the previously stored ID and labels untouched.
		if (skillinfo == null) {
			return;
		}

		nSkillID =  skillinfo.SKILLID;

		if (pkSkillName != null) {
			pkSkillName.text = skillinfo.SKILLNAME;
		}
	
		// The icon is replaced only when a sprite is found, so an unknown icon name keeps the
		// sprite already shown.
		Sprite spIcon = TSingleton<GkUIManager>.Instance.GetSpriteIcon(skillinfo.ICONNAME);
		if(spIcon != null && pkSkillIcon != null) {
			pkSkillIcon.sprite = spIcon;
		}
			
		// The first type label that matches wins, in this order, with AREA when none match.
		if (pkSkillATB1 != null) {
			// For example, a skill flagged both SUPPORT and BULLET shows BUFF, because SUPPORT is
			// tested first.
			string szSkillATB = "AREA";
			if (skillinfo.IsATB((int)eSkillConst.eSkillConst_SUPPORT)) {
				szSkillATB = "BUFF";
			}
			else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_BULLET)) {
				szSkillATB = "BULLET";
			}
			else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_BREATH)) {
				szSkillATB = "BREATH";
			}
			else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_TENSION)) {
				szSkillATB = "TENSION";
			}
			else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_COLLECT)) {
				szSkillATB = "COLLECT";
			}
			pkSkillATB1.text = szSkillATB;
		}

		// These two objects are used without null checks, unlike the other fields.
		if (skillinfo.IsATB((int)eSkillConst.eSkillConst_ATTACK)) {
			// The badge and its background are shown together, and only for skills with the ATTACK
			// flag.
			pkSkillATB2BG.gameObject.SetActive(true);
			pkSkillATB2.gameObject.SetActive(true);
		}
		else {
			pkSkillATB2BG.gameObject.SetActive(false);
			pkSkillATB2.gameObject.SetActive(false);
		}
	
		if (pkNeedMP != null) {
			// This is the raw base cost, with no grade adjustment.
			pkNeedMP.text = skillinfo.NEEDMP.ToString();
		}

		if (pkCoolTime != null) {
			pkCoolTime.text = SPUtil.GetTimeStringForDate(skillinfo.COOLTIME);
		}
		
		if (pkAbility != null) {
			string szAbility = string.Empty;
			// Support skills show their effect from DAMAGEPARAM; other skills show NUMPARAM1 as
			// damage.
			if (skillinfo.IsATB((int)eSkillConst.eSkillConst_SUPPORT)) {
				// PROTECT and SUPPORT_ATDOWN share one branch, and BAREATTACK produces the same
				// "Dmg. -" wording. Any other damage type falls through to the default "Dmg. +"
				// text.
				switch ((eBattleDamageType)skillinfo.DAMAGETYPE) {
					case eBattleDamageType.DMGTYPE_CURE: {
						szAbility = "All Cure!";
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_BLOOD: {
						szAbility = string.Format("HP. +{0}", skillinfo.DAMAGEPARAM);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_ATDOWN:
					case eBattleDamageType.DMGTYPE_PROTECT: {
						szAbility = string.Format("Dmg. -{0}%", skillinfo.DAMAGEPARAM);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_EVADE: {
						szAbility = "Invisible";
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_REATTACK: {
						szAbility = string.Format("Counter Attack +{0}%", skillinfo.DAMAGEPARAM);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_BAREATTACK: {
						szAbility = string.Format("Dmg. -{0}%", skillinfo.DAMAGEPARAM);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_ATTACKUP: {
						szAbility = string.Format("Attack Power +{0}%", skillinfo.DAMAGEPARAM);
					}
					break;
					default: {
						szAbility = string.Format("Dmg. +{0}%", skillinfo.DAMAGEPARAM);
					}
					break;
				}
			}
			else {
				// The damage shown is NUMPARAM1 as stored, with no grade or level bonus added.
				szAbility = string.Format("Dmg. <color=red>{0}</color>", skillinfo.NUMPARAM1);
				// A status effect in DAMAGETYPE takes precedence over the COLLECT and TENSION
				// suffixes.
				if (skillinfo.DAMAGETYPE > 0) {
					// A positive DAMAGETYPE that matches no case adds no suffix, yet it still
					// bypasses the COLLECT and TENSION suffixes below.
					switch ((eBattleDamageType)skillinfo.DAMAGETYPE) {
						case eBattleDamageType.DMGTYPE_SLEEP: {
							szAbility += " (w/Sleep)";
						}
						break;
						case eBattleDamageType.DMGTYPE_POISON: {
							szAbility += " (w/Poison)";
						}
						break;
						case eBattleDamageType.eBattleDamageType_CURSE: {
							szAbility += " (w/Dark)";
						}
						break;
						case eBattleDamageType.DMGTYPE_FREEZE: {
							szAbility += " (w/Freeze)";
						}
						break;
						case eBattleDamageType.DMGTYPE_DARK: {
							szAbility += " (w/Fear)";
						}
						break;
						case eBattleDamageType.eBattleDamageType_TIME: {
							szAbility += " (w/Weak)";
						}
						break;
						case eBattleDamageType.DMGTYPE_FAINT: {
							szAbility += " (w/Faint)";
						}
						break;
						case eBattleDamageType.eBattleDamageType_ATTACK_2: {
							szAbility += " (w/Shock)";
						}
						break;
					}
				}
				else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_COLLECT)) {
					szAbility += " (w/User)";
				}
				else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_TENSION)) {
					szAbility += " (w/Push)";
				}
			}
			pkAbility.SetText(szAbility);
		}

		if (pkVocation != null) {
			// Vocation keys shorter than three characters are treated as no vocation limit.
			if (skillinfo.NEEDVOCATION.Length < 3) {
				pkVocation.color = Color.gray;
				pkVocation.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem("nolimit");
			}
			else {
				pkVocation.color = Color.white;
				pkVocation.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem(skillinfo.NEEDVOCATION);
			}
		}

		if (pkLearnItem != null) {
			// An unknown learn item clears the text, so a requirement from an earlier skill does
			// not remain on screen.
			GkItemInfo pkItemInfo = TSingleton<GkItemManager>.Instance.GetItemInfo(skillinfo.LEARNITEMUNIQUE);
			if (pkItemInfo != null) {
				// For example, an item at level 3 that needs 2 copies reads as "Name Lv3 X 2",
				// using the localized item name.
				pkLearnItem.text = string.Format("{0} Lv{1} X {2}", TSingleton<GkTextManager>.Instance.GetTextFromItem(pkItemInfo.GetItemName()), pkItemInfo.GetItemLevel(), skillinfo.LEARNITEMNUM);
			}
			else {
				pkLearnItem.text = string.Empty;
			}
		}

		// SetSkillInfo always ends by refreshing the learn button.
		RefreshLearnButton(skillinfo);
	}

	public void RefreshLearnButton(SKILL_INFO skillinfo)
	{
		// Passing null re-fetches the skill by the stored ID, so the button can be refreshed after
		// inventory changes.
		if (skillinfo == null) {
			// The lookup is keyed by the ID's string form, in the same way as the owned-skill
			// panel.
			skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(nSkillID.ToString());
			if (skillinfo == null) {
				return;
			}
		}

		if (pkLearnSkill != null) {
			// A missing inventory entry is handled the same way as holding too few items.
			GAME.ItemData pkItemData = TSingleton<GkItemManager>.Instance.GetInvenItemData(skillinfo.LEARNITEMUNIQUE);
			// Learning is allowed only when the inventory holds at least LEARNITEMNUM of the learn
			// item.
			if (pkItemData != null && pkItemData.nItemNum >= skillinfo.LEARNITEMNUM) {
				pkLearnSkill.interactable = true;
				// Only the first Text child found is tinted, so the button's appearance matches
				// its interactable state.
				Text buttontext = pkLearnSkill.GetComponentInChildren<Text>();
				if (buttontext != null) {
					buttontext.color = Color.white;
				}
			}
			else {
				pkLearnSkill.interactable = false;
				Text buttontext = pkLearnSkill.GetComponentInChildren<Text>();
				if (buttontext != null) {
					buttontext.color = Color.gray;
				}
			}
		}
	}

	void OnClickLearnSkill()
	{
		// A zero ID means no skill was ever set, so no learn request reaches the dialog.
		if (nSkillID == 0) {
			return;
		}

		// The dialog is fetched on every click; if it is not a SkillInfoDlg, the click does
		// nothing.
		SkillInfoDlg skillinfodlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
		if (skillinfodlg != null) {
			skillinfodlg.SetLearnSkill(nSkillID);
		}
	}

	public void OnClickSkillExplain()
	{
		// Unlike the learn handler, this passes the stored ID on without first checking it against
		// zero.
		SkillInfoDlg skillinfodlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
		if (skillinfodlg != null) {
			skillinfodlg.ShowSkillExplain(nSkillID);
		}
	}
}
