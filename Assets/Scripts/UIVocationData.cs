/*
 * Displays one vocation entry with its icon, name and stats, animates its background, and drives
 * learning or upgrading that vocation. SetVocationData stores a CHAR_VOCATIONINFO and picks a
 * color cycle through SetVocationStyle. Update then cross-fades the background to the next color
 * about once per second and, for some vocations, spins the icon. SetVocationStatus relies on
 * SetVocationData having run first. The upgrade button opens a message box whose callback,
 * ProcessCharUpgrade, checks the local character, sends a learn or enhance request, and then tells
 * CharInfoDlg to hide its vocation list.
 */
using UnityEngine;
using UnityEngine.UI;
using SPPacket;
using static SPPacket.PID;
using PrivaRa;
using ObvaTec;
using GAME;


/*
-----------------------------------------------------------------------------
UIVocationData
-----------------------------------------------------------------------------
*/
public class UIVocationData : MonoBehaviour
{
	public Image? pkVocationBG;
	public Image? pkVocationIcon;
	public Image? pkVocNameBG;
	public Text? pkVocName;

	public Text? pkMaxWeight;
	public Text? pkMaxHP;
	public Text? pkMaxMP;
	public Text? pkEnhanceExp;
	public Text? pkUpgradeExp;

	public Button? pkShowHelp;
	public Button? pkUpgradeVoc;

	/// <summary>
	/// Derived from NAMEKEY; it is also used as a bit position and, via ToString, as a lookup key
	/// in ProcessCharUpgrade.
	/// </summary>
	private eCharBaseVocation eVocation;
	private CHAR_VOCATIONINFO? pkVocationInfo;

	/// <summary>
	/// Holds nMaxStyleNum colors, and nStyleIndex points at the next one; nMaxStyleNum of 0 turns
	/// off all animation in Update.
	/// </summary>
	private Color[]? kStyleColor;
	private int nMaxStyleNum;
	private int nStyleIndex;

	private bool bRotateStyle;
	private float fRotateDegree;
	private float fRotateSpeed;
	/// <summary>
	/// Counts down the seconds until the next background color change.
	/// </summary>
	private float fStyleChangeTimer;

	public UIVocationData()
	{
		pkVocationInfo = null;
		nMaxStyleNum = 0;
		nStyleIndex = 0;

		bRotateStyle = false;
		fRotateDegree = 0.0f;
		fRotateSpeed = 1.0f;
		fStyleChangeTimer = 1.0f;
	}

	/*
	-----------------------------------------------------------------------------
	MonoBehaviour CallBack Function
	-----------------------------------------------------------------------------
	*/
	// Use this for initialization
	void Start()
	{
		if (pkShowHelp != null)
		{
			pkShowHelp.onClick.AddListener(OnClickShowHelp);
		}

		if (pkUpgradeVoc != null)
		{
			pkUpgradeVoc.onClick.AddListener(OnClickUpgradeVoc);
		}
	}

	// Update is called once per frame
	void Update()
	{
		if (nMaxStyleNum > 0)
		{
			// The timer starts at 1.0 and is reset to 1.0 after each change, which matches the
			// 1-second cross-fade, so colors blend back to back.
			fStyleChangeTimer -= Time.deltaTime;
			if (fStyleChangeTimer < 0.0f)
			{
				ChangeVocationStyle();
				fStyleChangeTimer = 1.0f;
			}

			if (bRotateStyle)
			{
				// Each frame covers a fraction deltaTime*speed of the remaining distance to 360;
				// at 60 fps and speed 1 that goes 0 → 6 → about 11.9 degrees, slowing near the
				// end. The reset below starts the next turn.
				fRotateDegree = Mathf.Lerp(fRotateDegree, 360.0f, Time.deltaTime * fRotateSpeed);
				if (fRotateDegree > 359.9f)
				{
					fRotateDegree = 0.0f;
				}

				// Spins the icon about its Y axis.
				pkVocationIcon!.rectTransform.localRotation = Quaternion.Euler(0, fRotateDegree, 0);
			}
		}
	}

	/*
	-----------------------------------------------------------------------------
	Public UpdateFunctions
	-----------------------------------------------------------------------------
	*/
	public eCharBaseVocation GetVocationType()
	{
		return eVocation;
	}

	public string GetVocationName()
	{
		if (pkVocationInfo == null)
			return string.Empty;

		return pkVocationInfo.NAMEKEY;
	}

	public bool IsSameVocation(string vocname)
	{
		// Compares NAMEKEY; with no data this compares against an empty string.
		return (GetVocationName() == vocname);
	}

	public int GetVocationGrade()
	{
		if (pkVocationInfo == null)
			return 0;

		return pkVocationInfo.GRADE;
	}

	public void SetVocationData(CHAR_VOCATIONINFO vocation)
	{
		if (vocation == null)
			return;

		this.pkVocationInfo = vocation;

		this.eVocation = CharDefine.ConvertBaseVocation(vocation.NAMEKEY);

		this.pkVocationIcon!.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkVocationInfo.NAMEKEY);
		this.pkVocNameBG!.color = SPUtil.GetColorFromNameForBG(pkVocationInfo.NAMECOLOR);
		this.pkVocName!.text = TSingleton<GkTextManager>.Instance.GetTextFromSystem(pkVocationInfo.NAMEKEY);

		// The style is chosen from the same NAMEKEY that set eVocation.
		this.SetVocationStyle(pkVocationInfo.NAMEKEY);
	}

	public void SetVocationStatus(eVocationStatus curstatus)
	{
		if (pkVocationInfo == null)
			return;

		// MASTER_DONE shows stats and enables the button (LEARN at grade 0, otherwise UPGRADE).
		// MASTER_WAIT shows stats with an unlock sprite and a disabled button. NOT_MASTERED masks
		// stats with "????" and a lock sprite. Any other status changes nothing.
		switch (curstatus)
		{
			case eVocationStatus.MASTER_DONE:
				{
					this.pkMaxWeight!.text = string.Format("{0:n0}", pkVocationInfo.MAXWEIGHT);
					this.pkMaxHP!.text = string.Format("{0:n0}", pkVocationInfo.MAXHP);
					this.pkMaxMP!.text = string.Format("{0:n0}", pkVocationInfo.MAXMP);
					this.pkEnhanceExp!.text = string.Format("{0:n0}", pkVocationInfo.ENHANCEEXP);
					this.pkUpgradeExp!.text = string.Format("{0:n0}", pkVocationInfo.GRADEEXP);

					Text? pkUpgradeText = pkUpgradeVoc!.GetComponentInChildren<Text>();
					if (pkUpgradeText != null)
					{
						if (pkVocationInfo.GRADE == 0)
						{
							pkUpgradeText!.text = "LEARN";
							pkUpgradeText!.color = Color.white;
						}
						else
						{
							pkUpgradeText!.text = "UPGRADE";
							pkUpgradeText!.color = Color.yellow;
						}
					}
					pkUpgradeVoc!.interactable = true;
				}
				break;
			case eVocationStatus.MASTER_WAIT:
				{
					this.pkMaxWeight!.text = string.Format("{0:n0}", pkVocationInfo.MAXWEIGHT);
					this.pkMaxHP!.text = string.Format("{0:n0}", pkVocationInfo.MAXHP);
					this.pkMaxMP!.text = string.Format("{0:n0}", pkVocationInfo.MAXMP);
					this.pkEnhanceExp!.text = string.Format("{0:n0}", pkVocationInfo.ENHANCEEXP);
					this.pkUpgradeExp!.text = string.Format("{0:n0}", pkVocationInfo.GRADEEXP);

					Image? pkUpgradeImage = pkUpgradeVoc!.GetComponent<Image>();
					if (pkUpgradeImage != null)
					{
						pkUpgradeImage!.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("unlock");
						pkUpgradeImage!.color = Color.white;
					}

					Text? pkUpgradeText = pkUpgradeVoc!.GetComponentInChildren<Text>();
					if (pkUpgradeText != null)
					{
						pkUpgradeText!.text = "Enhanced";
						pkUpgradeText!.color = Color.white;
					}

					pkUpgradeVoc!.interactable = false;
				}
				break;
			case eVocationStatus.NOT_MASTERED:
				{
					this.pkMaxWeight!.text = "????";
					this.pkMaxHP!.text = "????";
					this.pkMaxMP!.text = "????";
					this.pkEnhanceExp!.text = "????";
					this.pkUpgradeExp!.text = "????";

					Image? pkUpgradeImage = pkUpgradeVoc!.GetComponent<Image>();
					if (pkUpgradeImage != null)
					{
						pkUpgradeImage!.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("lock");
					}

					Text? pkUpgradeText = pkUpgradeVoc!.GetComponentInChildren<Text>();
					if (pkUpgradeText != null)
					{
						pkUpgradeText!.text = "Locked";
						pkUpgradeText!.color = Color.red;
					}

					pkUpgradeVoc!.interactable = false;
				}
				break;
		}
	}

	/*
	-----------------------------------------------------------------------------
	Vocation Style Control
	-----------------------------------------------------------------------------
	*/
	private void SetVocationStyle(string voc)
	{
		// Only the matched case assigns values; an unmatched vocation leaves nMaxStyleNum, the
		// colors and rotation as they were (0 and off on a fresh instance).
		switch (CharDefine.ConvertBaseVocation(voc))
		{
			case eCharBaseVocation.VOC_DARK:
				nMaxStyleNum = 2;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.white;
				kStyleColor[1] = Color.gray;
				break;
			case eCharBaseVocation.VOC_POISON:
				nMaxStyleNum = 2;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.gray;
				kStyleColor[1] = Color.red;
				break;
			case eCharBaseVocation.VOC_GRAVITY:
				nMaxStyleNum = 2;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.white;
				kStyleColor[1] = Color.yellow;
				break;
			case eCharBaseVocation.VOC_TELEKINESIS:
				nMaxStyleNum = 3;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.white;
				kStyleColor[1] = Color.green;
				kStyleColor[2] = Color.yellow;
				break;
			case eCharBaseVocation.VOC_LIGHTNING:
				nMaxStyleNum = 3;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.white;
				kStyleColor[1] = Color.red;
				kStyleColor[2] = Color.blue;
				break;
			case eCharBaseVocation.VOC_CHARM:
				nMaxStyleNum = 3;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.white;
				kStyleColor[1] = SPUtil.GetColorFromName("purple");
				kStyleColor[2] = Color.yellow;
				break;
			case eCharBaseVocation.VOC_DOWSING:
				nMaxStyleNum = 3;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.white;
				kStyleColor[1] = SPUtil.GetColorFromName("orange");
				kStyleColor[2] = Color.blue;
				bRotateStyle = true;
				fRotateSpeed = 1.0f;
				break;
			case eCharBaseVocation.VOC_Summoner:
				nMaxStyleNum = 3;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.blue;
				kStyleColor[1] = SPUtil.GetColorFromName("gold");
				kStyleColor[2] = SPUtil.GetColorFromName("sienna");
				bRotateStyle = true;
				fRotateSpeed = 1.5f;
				break;
			case eCharBaseVocation.VOC_KARMA:
				nMaxStyleNum = 4;
				kStyleColor = new Color[nMaxStyleNum];
				kStyleColor[0] = Color.black;
				kStyleColor[1] = Color.yellow;
				kStyleColor[2] = Color.blue;
				kStyleColor[3] = Color.red;
				bRotateStyle = true;
				fRotateSpeed = 2.0f;
				break;
		}

		// The background is shown only when a color cycle was chosen.
		if (nMaxStyleNum > 0 && pkVocationBG != null)
		{
			pkVocationBG.gameObject.SetActive(true);
		}
	}

	private void ChangeVocationStyle()
	{
		if (nMaxStyleNum == 0)
			return;

		// Wraps the index: with 3 colors the order is 0,1,2,0…, because the post-increment below
		// leaves it at 3 after the last color.
		if (nStyleIndex >= nMaxStyleNum)
		{
			nStyleIndex = 0;
		}

		// Fades over 1 second in scaled time, leaving alpha unchanged.
		pkVocationBG!.CrossFadeColor(kStyleColor![nStyleIndex++], 1.0f, false, false);
	}

	/*
	-----------------------------------------------------------------------------
	Private UpdateFunctions
	-----------------------------------------------------------------------------
	*/
	private void OnClickShowHelp()
	{
		if (pkVocationInfo == null)
			return;

		// Help content comes from CharInfoDlg, keyed by this vocation's name and explanation keys.
		CharInfoDlg? pkCharInfo = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg;
		if (pkCharInfo != null)
			pkCharInfo!.ShowVocationHelp(pkVocationInfo.NAMEKEY, pkVocationInfo.EXPLAINKEY);
	}

	private void OnClickUpgradeVoc()
	{
		if (pkVocationInfo == null)
			return;

		// Reuses the shared message box through SetMessage and passes ProcessCharUpgrade as the
		// callback.
		MessageBoxDlg? pkDlg = TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
		if (pkDlg != null)
		{
			string sOrg = TSingleton<GkTextManager>.Instance.GetTextFromUI("vocenhance");
			// The localized confirm text receives this entry's GRADEEXP as {0}.
			string sConfirm = string.Format(sOrg, pkVocationInfo.GRADEEXP);

			pkDlg!.SetMessage(sConfirm, new ButtonActionEvent(ProcessCharUpgrade), string.Empty);
		}
	}

	private void ProcessCharUpgrade(object? sender, eUIButtonEvent eEvent, string param)
	{
		// The box hides on any event; only CLOSE stops here, and every other event proceeds.
		MessageBoxDlg? pkMessageBox = TSingleton<GkUIManager>.Instance.GetMessageBoxDlg();
		if (pkMessageBox != null)
			pkMessageBox!.SetShow(false);

		if (eEvent == eUIButtonEvent.UIBTNEVENT_CLOSE)
			return;

		if (pkVocationInfo == null)
			return;

		// Grade 0 takes the learn path for this entry's vocation; otherwise the code enhances the
		// character's current vocation.
		if (pkVocationInfo.GRADE == 0)
		{
			// Character slot 1 is cast to GkCharUser, which yields null if it is another type.
			GkCharUser? pkMyChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if (pkMyChar == null)
				return;

			GkCharStatInfo? pkCharStat = pkMyChar.GetStatInfo();
			if (pkCharStat == null)
				return;

			// Strips the enum prefix, so VOC_DARK becomes "DARK"; that string is used for the data
			// lookup and in the notice.
			string strVoc = eVocation.ToString().Replace("VOC_", string.Empty);
			CHAR_VOCATIONINFO? pkVocInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(strVoc);
			if (pkVocInfo == null)
				return;

			// The enum value is the bit index, so a value of 3 gives flag 8; an owned vocation
			// stops with a notice.
			int nVocationFlag = (1 << (int)eVocation);
			if (pkCharStat.IsHaveVocation(nVocationFlag))
			{
				string sNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("vocexist"), strVoc);
				TSingleton<GkUIManager>.Instance.SetGeneralNotice(sNotice);
				return;
			}

			// Experience equal to GRADEEXP is enough; anything lower shows the requirement and
			// stops.
			if (pkMyChar.GetCurrentExp() < pkVocInfo.GRADEEXP)
			{
				string sNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("vocneed"), pkVocInfo.GRADEEXP);
				TSingleton<GkUIManager>.Instance.SetGeneralNotice(sNotice);
				return;
			}

			SOCKET_CHAR_VOCLEARN_REQ kNetPacket = new SOCKET_CHAR_VOCLEARN_REQ();
			kNetPacket.vocation = pkVocInfo.NAMEKEY;

			TSingleton<GameProtocol>.Instance.SendPacket(eSOCKET_PacketID.SOCKET_CHAR_VOCLEARN_REQ, kNetPacket);
		}
		else
		{
			GkCharUser? pkMyChar = TSingleton<GkCharManager>.Instance.GetChar(1) as GkCharUser;
			if (pkMyChar == null)
				return;

			// Quietly returns unless the character holds a base master vocation below max grade.
			if (!pkMyChar!.IsBaseMasterVocation() || pkMyChar.IsMaxVocGrade())
				return;

			CHAR_VOCATIONINFO? pkMyVocInfo = pkMyChar.GetCharVocationInfo();
			if (pkMyVocInfo == null)
				return;

			// The next grade is looked up from the character's own vocation info, not from this
			// entry.
			CHAR_VOCATIONINFO? pkNextVocInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(pkMyVocInfo.NEXTGRADE);
			if (pkNextVocInfo == null)
				return;

			if (pkMyChar!.GetCurrentExp() < pkNextVocInfo.GRADEEXP)
			{
				string sNotice = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("vocneed"), pkNextVocInfo.GRADEEXP);
				TSingleton<GkUIManager>.Instance.SetGeneralNotice(sNotice);
				return;
			}

			SOCKET_CHAR_VOCENHANCE_REQ kNetPacket = new SOCKET_CHAR_VOCENHANCE_REQ();
			// The request names the character's current vocation, not this entry's.
			kNetPacket.vocation = pkMyChar.GetCharVocation();

			TSingleton<GameProtocol>.Instance.SendPacket(eSOCKET_PacketID.SOCKET_CHAR_VOCENHANCE_REQ, kNetPacket);
		}

		// Reached only after a request was sent; the enhance effect plays only on the upgrade
		// path, and the list is hidden in both cases.
		CharInfoDlg? pkCharInfo = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_CHARINFO_DLG) as CharInfoDlg;
		if (pkCharInfo != null)
		{
			if (pkVocationInfo.GRADE > 0)
				pkCharInfo!.PushEnhanceEffect();

			pkCharInfo!.ShowHideVocationList(false);
		}
	}
}
