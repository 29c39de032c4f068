/*
 * Fills a detail panel for a skill the character owns. It combines the static SKILL_INFO record,
 * looked up by ID, with the character's grade, level and experience held in GkCharSkillInfo.
 * SetSkillInfo writes each assigned label using values raised by those bonuses, and decides
 * whether the auto-skill button can be pressed. The stored ID is the only state the three click
 * handlers read. Each handler forwards that ID to the skill info dialog, and the add-auto and
 * enhance handlers ignore a zero ID.
 */
using GAME;
using ObvaTec;
using PrivaRa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Skill detail panel for an owned skill, with values raised by its grade and level.
/// </summary>
public class UISkillOwnInfo : MonoBehaviour
{
	public Text pkSkillName;
	public Image pkSkillIcon;
	public Image pkSkillATB1BG;
	public Text pkSkillATB1;
	public Image pkSkillATB2BG;
	public Text pkSkillATB2;

	public TextMeshProUGUI pkSkillGrade;
	public TextMeshProUGUI pkSkillLevel;
	public TextMeshProUGUI pkSkillExp;

	public TextMeshProUGUI pkNeedMP;
	public TextMeshProUGUI pkCoolTime;
	public TextMeshProUGUI pkAbility;

	public Button pkAddAutoSkill;
	public Button pkEnhanceSkill;

	/// <summary>
	/// Holds zero until SetSkillInfo finds the skill's record; every click handler reads it.
	/// </summary>
	int nSkillID;

	public UISkillOwnInfo()
	{
		nSkillID = 0;
	}

	void Start()
	{
		// Each listener is attached only when its button is assigned.
		if (pkAddAutoSkill != null) {
			pkAddAutoSkill.onClick.AddListener(OnClickAddAutoSkill);
		}
		if (pkEnhanceSkill != null) {
			pkEnhanceSkill.onClick.AddListener(OnClickEnhanceSkill);
		}
	}

	/// <summary>
	/// A null skill or unknown skill ID leaves the panel unchanged.
	/// </summary>
	public void SetSkillInfo(GkCharSkillInfo charskillinfo)
	{
		if (charskillinfo == null) {
			return;
		}

		SKILL_INFO skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(charskillinfo.m_nSkillID.ToString());
		if (skillinfo == null) {
			return;
		}

		// The ID is stored only after the record lookup succeeds, so a failed lookup keeps the
		// previous skill's ID.
		nSkillID = charskillinfo.m_nSkillID;

		if (pkSkillName != null) {
			pkSkillName.text = skillinfo.SKILLNAME;
		}

		Sprite spIcon = TSingleton<GkUIManager>.Instance.GetSpriteIcon(skillinfo.ICONNAME);
		if (spIcon != null && pkSkillIcon != null) {
			pkSkillIcon.sprite = spIcon;
		}

		if (pkSkillATB1 != null) {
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

		if (skillinfo.IsATB((int)eSkillConst.eSkillConst_ATTACK)) {
			pkSkillATB2BG.gameObject.SetActive(true);
			pkSkillATB2.gameObject.SetActive(true);
		}
		else {
			pkSkillATB2BG.gameObject.SetActive(false);
			pkSkillATB2.gameObject.SetActive(false);
		}

		if (pkSkillGrade != null) {
			// For example, grade 3 with a 10 percent rate reads "3 (+10%)", with the bonus shown
			// in red.
			pkSkillGrade.text = string.Format("{0} <color=red>(+{1}%)</color>", charskillinfo.m_nGrade, charskillinfo.GetGradeIncRate());
		}

		if (pkSkillLevel != null) {
			pkSkillLevel.text = string.Format("{0} <color=red>(+{1}%)</color>", charskillinfo.m_nLevel, charskillinfo.GetLevelIncRate());
		}

		if (pkSkillExp != null) {
			// At max level no next-level target exists, so MAX is shown.
			if (charskillinfo.IsMaxLevel() == false) {
				// For example, 40 experience toward a 100 target reads "40 / 100", with the target
				// shown in yellow.
				pkSkillExp.text = string.Format("{0} / <color=yellow>{1}</color>", charskillinfo.m_nExp, charskillinfo.GetNextLevelExp());
			}
			else {
				pkSkillExp.text = "<color=yellow>MAX</color>";
			}
		}

		if (pkNeedMP != null) {
			// Grade adds to the base MP cost.
			pkNeedMP.text = (skillinfo.NEEDMP + charskillinfo.NeedMPByGrade(skillinfo.NEEDMP, 0)).ToString();
		}

		if (pkCoolTime != null) {
			pkCoolTime.text = SPUtil.GetTimeStringForDate(skillinfo.COOLTIME);
		}

		if (pkAbility != null) {
			string szAbility = string.Empty;
			int nDamageParam = skillinfo.DAMAGEPARAM;
			// Support values add the character's increase on top of the base parameter.
			nDamageParam += charskillinfo.GetInreaseParam(skillinfo, 0);
			// nDamageParam is read only in this support branch; other skills scale NUMPARAM1
			// instead.
			if (skillinfo.IsATB((int)eSkillConst.eSkillConst_SUPPORT)) {
				switch ((eBattleDamageType)skillinfo.DAMAGETYPE) {
					case eBattleDamageType.DMGTYPE_CURE: {
						szAbility = "All Cure!";
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_BLOOD: {
						szAbility = string.Format("HP. +{0}", nDamageParam);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_ATDOWN:
					case eBattleDamageType.DMGTYPE_PROTECT: {
						szAbility = string.Format("Dmg. -{0}%", nDamageParam);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_EVADE: {
						szAbility = "Invisible";
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_REATTACK: {
						szAbility = string.Format("Counter Attack +{0}%", nDamageParam);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_BAREATTACK: {
						szAbility = string.Format("Dmg. -{0}%", nDamageParam);
					}
					break;
					case eBattleDamageType.eBattleDamageType_SUPPORT_ATTACKUP: {
						szAbility = string.Format("Attack Power +{0}%", nDamageParam);
					}
					break;
					default: {
						szAbility = string.Format("Dmg. +{0}%", nDamageParam);
					}
					break;
				}
			}
			else {
				// Grade and level bonuses are percentages of the base, each truncated by integer
				// division. For example, base 200 with +10% and +5% gives 200 + 20 + 10 = 230.
				int nSkillParam = skillinfo.NUMPARAM1;
				// Both bonuses are taken from the unmodified NUMPARAM1, so they add together
				// rather than compound. Multiplying before dividing keeps small bases from
				// rounding away, for example 55 * 10 / 100 = 5, whereas 10 / 100 computed first
				// would give 0.
				nSkillParam += skillinfo.NUMPARAM1 * charskillinfo.GetGradeIncRate() / 100;
				nSkillParam += skillinfo.NUMPARAM1 * charskillinfo.GetLevelIncRate() / 100;

				szAbility = string.Format("Dmg. <color=red>{0}</color>", nSkillParam);
				// The suffix rules match the learn panel: a status damage type outranks the
				// COLLECT and TENSION suffixes.
				if (skillinfo.DAMAGETYPE > 0) {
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
				else if(skillinfo.IsATB((int)eSkillConst.eSkillConst_COLLECT)) {
					szAbility += " (w/User)";
				}
				else if (skillinfo.IsATB((int)eSkillConst.eSkillConst_TENSION)) {
					szAbility += " (w/Push)";
				}
			}
			pkAbility.SetText(szAbility);
		}

		// Passive skills cannot be added to the auto-skill list; the button is enabled for other
		// skills.
		if (skillinfo.IsATB((int)eSkillConst.eSkillConst_PASSIVE)) {
			pkAddAutoSkill.interactable = false;
		}
		else {
			pkAddAutoSkill.interactable = true;
		}
	}

	void OnClickAddAutoSkill()
	{
		// A zero ID means no skill was set, so nothing is forwarded to the dialog.
		if (nSkillID == 0) {
			return;
		}

		SkillInfoDlg skillinfodlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
		if (skillinfodlg != null) {
			skillinfodlg.SetAddAutoSkill(nSkillID);
		}
	}

	void OnClickEnhanceSkill()
	{
		// The same zero-ID guard as the auto-skill handler applies before an enhance request.
		if (nSkillID == 0) {
			return;
		}

		SkillInfoDlg skillinfodlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
		if (skillinfodlg != null) {
			skillinfodlg.SetEnhanceSkill(nSkillID);		
		}
	}

	public void OnClickSkillExplain()
	{
		// This passes the stored ID to the dialog without checking it against zero first.
		SkillInfoDlg skillinfodlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_SKILLINFO_DLG) as SkillInfoDlg;
		if (skillinfodlg != null) {
			skillinfodlg.ShowSkillExplain(nSkillID);
		}
	}
}
