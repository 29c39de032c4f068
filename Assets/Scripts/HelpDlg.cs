/*
 * Builds rich-text help pages in one scrollable dialog: an age-buff table, a stat guide from UI
 * text, or a sheet for a given skill id. Each Set*Help method rebuilds pkHelpText only when a
 * different page is requested, which it tracks with nHelpSet and nSkillID. On a rebuild it also
 * sets that page's content height and the dialog's position and width, then shows the dialog.
 * Numbers come from GkGameDataManager records, most labels from GkTextManager lookups, all wrapped
 * in Unity color tags.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Text;
using System.Collections.Generic;
using PrivaRa;

public class HelpDlg : UIBaseDialog
{
	/// <summary>
	/// Attribute bit values passed to SKILL_INFO.IsATB; each one reported adds a colored tag after
	/// the skill name in SetSkillHelp.
	/// </summary>
	const long	ATB_BUFF=1L;
	const long	ATB_BULLET=2L;
	const long	ATB_TENSION=8L;
	const long	ATB_STAGE=16L;
	const long	ATB_SPECIAL=256L;

	public RectTransform	pkHelpContentRect;
	public Text				pkHelpText;

	RectTransform	pkDlgBaseRect=null;
	/// <summary>
	/// Which page the text currently holds: 0 none yet, 1 age buffs, 2 stat help, 3 skill help.
	/// Repeated requests for the same page skip rebuilding.
	/// </summary>
	int				nHelpSet=0;
	/// <summary>
	/// Skill id of the page built when nHelpSet is 3, so that asking for another skill rebuilds the
	/// text.
	/// </summary>
	int				nSkillID=0;
	
	#region Initialize
	
	void Start()
	{
		SetDialog(eUIDialogID.UID_HELP_DLG);
		pkDlgBaseRect=this.gameObject.GetComponent<RectTransform>();
		
		// Reset to 0 so the first request of any kind builds its text.
		nHelpSet=0;
		AddCloseButton();
		SetShow(false);
	}

	/// <summary>
	/// Writes one entry per age buff whose buff info is found: a line with the inventory and weight
	/// bonuses, then the positive percentage rates laid out two per line. Rows whose buff type has
	/// no CHAR_BUFFINFO are left out.
	/// </summary>
	public void SetAgeBuffHelp()
	{
		if(nHelpSet!=1)
		{
			List<GkAgeBuffInfo> kList=TSingleton<GkGameDataManager>.Instance.GetAgeBuffList();
			StringBuilder kHelpStr=new StringBuilder();
			CHAR_BUFFINFO	pkBuffInfo=null;
			int	nCnt=0;
			
			kHelpStr.AppendLine("Age Buff (Play 1 day = 1 age)");
			kHelpStr.AppendLine();
			for(int i=0;i<kList.Count;i++)
			{
				pkBuffInfo=TSingleton<GkGameDataManager>.Instance.GetCharBuffInfo(kList[i].nBuffType.ToString());
				if(pkBuffInfo==null) continue;
				
				kHelpStr.AppendFormat("- Age {0} :",kList[i].nAge);
				if(pkBuffInfo.ADDINVEN>0)
				{
					kHelpStr.AppendFormat("    <color=#D6B321>Inven+{0}</color>",pkBuffInfo.ADDINVEN);
				}
				if(pkBuffInfo.SAVEWEIGHT>0)
				{
					kHelpStr.AppendFormat(", <color=#B8B8B8>Weight+{0}</color>",pkBuffInfo.SAVEWEIGHT);
				}
				kHelpStr.AppendLine();
				
				// nCnt counts the rates written for this entry. After each rate, an even count
				// starts a new indented line and an odd count adds a comma. For example, with HP,
				// MP and Exp positive, HP and MP share the first line and Exp starts the second.
				nCnt=0;
				kHelpStr.Append("    ");
				if(pkBuffInfo.HPRATE>0)
				{
					kHelpStr.AppendFormat("<color=#FF0000>HP+{0}%</color>",pkBuffInfo.HPRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.MPRATE>0)
				{
					kHelpStr.AppendFormat("<color=#4A68FB>MP+{0}%</color>",pkBuffInfo.MPRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.EXPRATE>0)
				{
					kHelpStr.AppendFormat("<color=#FFFF00>Exp+{0}%</color>",pkBuffInfo.EXPRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.GOLDRATE>0)
				{
					kHelpStr.AppendFormat("<color=#ECD576>Gold+{0}%</color>",pkBuffInfo.GOLDRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.ATTACKRATE>0)
				{
					kHelpStr.AppendFormat("<color=#FFB76B>AP+{0}%</color>",pkBuffInfo.ATTACKRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.DEFENSERATE>0)
				{
					kHelpStr.AppendFormat("<color=#7CFF6B>Def+{0}%</color>",pkBuffInfo.DEFENSERATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.SKILLRATE>0)
				{
					kHelpStr.AppendFormat("<color=#F76BFF>SP+{0}%</color>",pkBuffInfo.SKILLRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				if(pkBuffInfo.MAGICDEFRATE>0)
				{
					kHelpStr.AppendFormat("<color=#6BFFD4>MDef+{0}%</color>",pkBuffInfo.MAGICDEFRATE);
					if(++nCnt%2==0)
					{
						kHelpStr.AppendLine();
						kHelpStr.AppendFormat("    ");
					}
					else
					{
						kHelpStr.Append(", ");
					}
				}
				kHelpStr.AppendLine();
			}
			pkHelpText.text=kHelpStr.ToString();
			// Content height is fixed at 1700 for this page however many entries were written; an
			// x of zero leaves the width to the anchors.
			pkHelpContentRect.sizeDelta=new Vector2(0f,1700f);

			nHelpSet=1;
			// Placement and width are applied only when the text is rebuilt, so each page keeps
			// its own layout while it stays current.
			if(pkDlgBaseRect!=null)
			{
				pkDlgBaseRect.anchoredPosition=new Vector2(640f,-85f);
				pkDlgBaseRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,420f);
			}
		}
		SetShow(true);
	}

	public void SetStatHelp()
	{
		if(nHelpSet!=2)
		{
			string	strMsg=TSingleton<GkTextManager>.Instance.GetTextFromUI("stathelp");

			// Pads colons and grays the square brackets: "[Str]:x" shows as "[ Str ] : x" with
			// both brackets gray.
			strMsg=strMsg.Replace(":"," : ");
			strMsg=strMsg.Replace("[","<color=#888888>[</color> ");
			strMsg=strMsg.Replace("]"," <color=#888888>]</color>");
			pkHelpText.text=strMsg;
			pkHelpContentRect.sizeDelta=new Vector2(0f,500f);
			
			nHelpSet=2;
			
			if(pkDlgBaseRect!=null)
			{
				pkDlgBaseRect.anchoredPosition=new Vector2(560f,-120f);
				pkDlgBaseRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,700f);
			}
		}
		SetShow(true);
	}

	public void SetSkillHelp(int skillid)
	{
		// Rebuilds when the page is not a skill page or shows a different skill; asking for the
		// same skill again just reshows the text already built.
		if(nHelpSet!=3 || nSkillID!=skillid)
		{
			GkCharUser				pkMyChar=TSingleton<GkCharManager>.Instance.GetMyChar();
			// Without the player's character or the skill's data, the method returns before
			// SetShow and leaves the dialog and its current page as they were.
			if(pkMyChar==null) return;
			
			// May be null when the character lacks this skill; the damage value and duration below
			// then fall back to the base table values.
			GkCharSkillInfo	pkCharSkill=pkMyChar.GetSkillInfo(skillid);
			SKILL_INFO		pkSkillInfo=TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
			if(pkSkillInfo==null) return;

			StringBuilder kHelpStr=new StringBuilder();
			// The skill name comes first, followed by a tag for each attribute bit that IsATB
			// reports.
			kHelpStr.Append(" ◎  "+pkSkillInfo.SKILLNAME);
			if(pkSkillInfo.IsATB(ATB_BUFF))
			{
				kHelpStr.Append("  <color=green>[BUFF]</color>");
			}
			if(pkSkillInfo.IsATB(ATB_BULLET))
			{
				kHelpStr.Append("  <color=yellow>[BULLET]</color>");
			}
			if(pkSkillInfo.IsATB(ATB_TENSION))
			{
				kHelpStr.Append("  <color=blue>[TENSION]</color>");
			}
			if(pkSkillInfo.IsATB(ATB_STAGE))
			{
				kHelpStr.Append("  <color=orange>[STAGE]</color>");
			}
			if(pkSkillInfo.IsATB(ATB_SPECIAL))
			{
				kHelpStr.Append("  <color=red>[SPECIAL]</color>");
			}
			kHelpStr.AppendLine();
			kHelpStr.AppendLine();
			// Each optional stat line begins with </color> to close the previous line's color and
			// open its own. The final AppendLine("</color>") closes whichever was opened last, so
			// the tags stay balanced however many lines appear.
			kHelpStr.Append("   ◇  <color=#F381FF>");
			kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("skillDifficulty"),pkSkillInfo.DIFFICULTY));
			if(pkSkillInfo.NUMPARAM1>0)
			{
				kHelpStr.Append(@"</color>   ◇  <color=#FF6565>");
				kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("skillDamage"),pkSkillInfo.NUMPARAM1));
			}
			if(pkSkillInfo.NEEDMP>0)
			{
				kHelpStr.Append("</color>   ◇  <color=#7296FF>");
				kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("skillNeedMP"),pkSkillInfo.NEEDMP));
			}
			if(pkSkillInfo.COOLTIME>0)
			{
				kHelpStr.Append("</color>   ◇  <color=#47FF8D>");
				kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("skillCooltime"),pkSkillInfo.COOLTIME));
			}
			kHelpStr.AppendLine("</color>");
			
			// A damage type of 0 or less skips the whole special-ability block.
			if(pkSkillInfo.DAMAGETYPE>0)
			{
				GAME.eBattleDamageType	eDamageType=(GAME.eBattleDamageType)pkSkillInfo.DAMAGETYPE;
				// The enum name with underscores removed is the system-text key for the ability
				// title; for example, COOKIE_DMG_STIGMA looks up COOKIEDMGSTIGMA.
				string	strDmgType=eDamageType.ToString().Replace("_",string.Empty);

				bool	b_DMG_SELF=false;
				bool	b_DMG_ATKUP=false;
				bool	b_DMG_DEFUP=false;
				bool	b_DMG_DEFDN=false;
				bool	b_DMG_ATKDIS=false;
				bool	b_DMG_MOVEDIS=false;
				bool	b_DMG_GAUGETIMEDOWN=false;
				bool	b_DMG_CURING=false;
				bool	b_DMG_RECOVER=false;
				bool	b_DMG_REFLECT=false;
				bool	b_DMG_INVISIBLE=false;
				bool	b_DMG_DMGDOWN=false;
				bool	b_DMG_DMGALL=false;
				bool	b_DMG_PENALTY=false;
				
				// Maps the damage type to the effect lines listed below. A type without a case
				// sets no flag, so only the title box and any duration are shown.
				switch(eDamageType)
				{
					case GAME.eBattleDamageType.CONFUSED:
						b_DMG_DEFDN=true;
						b_DMG_ATKDIS=true;
						b_DMG_MOVEDIS=true;
						break;

					case GAME.eBattleDamageType.COOKIE_DMG_STIGMA:
						b_DMG_SELF=true;
						b_DMG_GAUGETIMEDOWN=true;
						break;

					case GAME.eBattleDamageType.DMGTYPE_FEAR:
						b_DMG_SELF=true;
						b_DMG_GAUGETIMEDOWN=true;
						break;

					case GAME.eBattleDamageType.COOKIE_DMG_ADVERSE:
						b_DMG_SELF=true;
						b_DMG_ATKDIS=true;
						b_DMG_MOVEDIS=true;
						break;	

					case GAME.eBattleDamageType.COOKIE_DMG_RIP:
						b_DMG_SELF=true;
						b_DMG_GAUGETIMEDOWN=true;
						break;
						
					case GAME.eBattleDamageType.COOKIE_DMG_DEFNESSDN:
						b_DMG_DEFDN=true;
						break;						

					case GAME.eBattleDamageType.COOKIE_DMG_PENALTYST:
						b_DMG_DEFDN=true;
						b_DMG_ATKDIS=true;
						b_DMG_MOVEDIS=true;
						break;
						
					case GAME.eBattleDamageType.COOKIE_DMG_CURINGOFF:
						b_DMG_CURING=true;
						b_DMG_RECOVER=true;
						break;						

					case GAME.eBattleDamageType.COOKIE_DMG_CURINGOFFDN:
						b_DMG_RECOVER=true;
						break;

					case GAME.eBattleDamageType.COOKIE_DMG_DAMAGEDN:
						b_DMG_DMGDOWN=true;
						break;

					case GAME.eBattleDamageType.DMGTYPE_PROTECT:
						b_DMG_DEFUP=true;
						break;
						
					case GAME.eBattleDamageType.DMGTYPE_INVISIBLE:
						b_DMG_INVISIBLE=true;
						break;
						
					case GAME.eBattleDamageType.DMGTYPE_REFLECT:
						b_DMG_REFLECT=true;
						break;

					case GAME.eBattleDamageType.COOKIE_DMG_DAMAGEALL:
						b_DMG_DMGDOWN=true;
						b_DMG_DMGALL=true;
						break;
						
					case GAME.eBattleDamageType.COOKIE_DMG_PENALTY:
						b_DMG_ATKUP=true;
						break;

					case GAME.eBattleDamageType.COOKIE_DMG_GAUGEPENALTY:
						b_DMG_GAUGETIMEDOWN=true;
						b_DMG_PENALTY=true;
						break;
				}
				
				kHelpStr.AppendLine("----------------------------------");
				kHelpStr.Append("   □  <color=#FF5151>");
				kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgSpecialAbility"),TSingleton<GkTextManager>.Instance.GetTextFromSystem(strDmgType)));
				kHelpStr.AppendLine("</color>----------------------------------");
				
				// One value feeds every numeric effect line: the table's DAMAGEPARAM, plus the
				// character's increase from GetInreaseParam when the skill is owned.
				int	nDmgParam=pkSkillInfo.DAMAGEPARAM;
				if(pkCharSkill!=null)
				{
					nDmgParam+=pkCharSkill.GetInreaseParam(pkSkillInfo,0);
				}
				
				if(b_DMG_SELF)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgSelfDamage"),nDmgParam));
				}
				if(b_DMG_ATKUP)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgAttackUp"),nDmgParam));
				}
				if(b_DMG_DEFUP)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgDefenseUp"),nDmgParam));
				}
				if(b_DMG_DEFDN)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgDefenseDown"),nDmgParam));
				}
				if(b_DMG_ATKDIS)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgAttackDisable"));
				}
				if(b_DMG_MOVEDIS)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgMoveDisable"));
				}
				if(b_DMG_GAUGETIMEDOWN)
				{
					// Only COOKIE_DMG_GAUGEPENALTY sets b_DMG_PENALTY; a DAMAGEPARAM of 50 with no
					// increase then shows 150. The added 100 stays in nDmgParam, but that type
					// sets none of the later numeric flags.
					if(b_DMG_PENALTY) nDmgParam+=100;
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgIntervalUp"),nDmgParam));
				}
				if(b_DMG_CURING)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgCuring"));
				}
				if(b_DMG_RECOVER)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgRecover"),nDmgParam));
				}
				if(b_DMG_REFLECT)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgReflect"),nDmgParam));
				}
				if(b_DMG_INVISIBLE)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgInvisible"));
				}
				if(b_DMG_DMGDOWN)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgDamageDown"),nDmgParam));
				}
				if(b_DMG_DMGALL)
				{
					kHelpStr.Append("     - ");
					kHelpStr.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromUI("dmgDamageAll"));
				}
				
				// Duration is computed the same way as nDmgParam and is listed only when it is
				// above zero.
				float	fDmgTime=pkSkillInfo.DAMAGETIME;
				if(pkCharSkill!=null)
				{
					fDmgTime+=pkCharSkill.GetInreaseTime(pkSkillInfo);
				}
				if(fDmgTime>0f)
				{
					kHelpStr.Append("     - <color=#89FFEB>");
					kHelpStr.Append(string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("skillDuring"),fDmgTime));
					kHelpStr.AppendLine("</color>");
				}
				kHelpStr.AppendLine("----------------------------------");
			}
			kHelpStr.AppendLine();
			// The text that GetTextFromChar returns for EXPLAINKEY ends the page, after the
			// ability block if there is one.
			kHelpStr.AppendLine(TSingleton<GkTextManager>.Instance.GetTextFromChar(pkSkillInfo.EXPLAINKEY));
			
			pkHelpText.text=kHelpStr.ToString();
			pkHelpContentRect.sizeDelta=new Vector2(0f,700f);
			
			nHelpSet=3;
			nSkillID=skillid;
			
			if(pkDlgBaseRect!=null)
			{
				pkDlgBaseRect.anchoredPosition=new Vector2(600f,-100f);
				pkDlgBaseRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,420f);
			}
		}
		SetShow(true);
	}
	#endregion
}
