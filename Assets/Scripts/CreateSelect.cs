/*
 * Runs the race and vocation selection screen for character creation. Start hides the sub-areas,
 * wires the create button and caches the current StageCreateChar, then disables the object until
 * StartSelect opens it. Race and vocation buttons record the chosen names, pass them to the stage
 * and call ShowHideConfirmChar. That method reveals the next area, restarts the CreateCharStat
 * roulette once a vocation is known, resets the create button and rebuilds the description text.
 * RequestCreateChar sends the typed name with both selections to the stage.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

public class CreateSelect : MonoBehaviour
{
	public GameObject		pkHelperArea;
	public GameObject		pkRaceArea;
	public GameObject		pkVocationArea;
	public GameObject		pkNameArea;

	public Image[]			pkRaceFlag;
	public Image			pkVocationSelect;
	public Image			pkSelectedWeapon;
	public CreateCharStat	pkCharStat;

	public Text				pkCharExplain;
	public InputField		pkCharName;
	public Button			pkCreateButton;
	public GameObject		pkCharGround;

	/// <summary>
	/// Empty until chosen; ShowHideConfirmChar treats an empty name as not yet picked.
	/// </summary>
	string			szRaceName;
	string 			szVocationName;
	Vector2			kTempPos;
	StageCreateChar pkCurStage;
	/// <summary>
	/// Kind id the stage returns for the chosen race. It stays 0 until a race is selected and keys
	/// the description lookup.
	/// </summary>
	int				nSelectedKind;

	//------------------------------------------------------------

	// Use this for initialization
	void Start()
	{
		szRaceName = string.Empty;
		szVocationName = string.Empty;
		kTempPos = Vector2.zero;

		ShowHideConfirmChar();

		if(pkRaceArea != null)
			pkRaceArea.SetActive(false);

		if(pkVocationArea != null)
			pkVocationArea.SetActive(false);

		if(pkVocationSelect != null)
			pkVocationSelect.gameObject.SetActive(false);

		if(pkSelectedWeapon != null)
			pkSelectedWeapon.gameObject.SetActive(false);

		if(pkCharStat != null)
			pkCharStat.gameObject.SetActive(false);

		pkCreateButton.onClick.AddListener(RequestCreateChar);

		pkCurStage = TSingleton<StageManager>.Instance.GetProcStage() as StageCreateChar;

		// The object stays hidden until StartSelect. pkCurStage is cached before this so later
		// handlers can use it.
		gameObject.SetActive(false);
	}

	void DisableRace()
	{
		for(int cnt=0; cnt < pkRaceFlag.Length; cnt++)
		{
			if(pkRaceFlag[cnt] == null)
				continue;

			pkRaceFlag[cnt].color = Color.gray;
		}
	}

	public void StartSelect()
	{
		if(pkHelperArea != null)
			pkHelperArea.gameObject.SetActive(false);

		if(pkRaceArea != null)
			pkRaceArea.SetActive(true);

		gameObject.SetActive(true);

		//좌우 회전하는 캐릭터 재생
		if(pkCharGround != null)
			pkCharGround.SetActive(true);

		// All race flags start gray; SelectRace turns the chosen one white.
		DisableRace();

		Animator	pkAni = transform.parent.GetComponent<Animator>();
		if(pkAni != null)
			pkAni.Play("CreateSelectRace", 0, 0.0f);

		TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_ITEMPUSH");
		TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_CreateRace");
	}

	public void SelectRace(Button btn)
	{
		// Clicking the current race again does nothing, so the model and the stat roulette are not
		// restarted.
		if(btn == null || szRaceName == btn.gameObject.name)
			return;

		szRaceName = btn.gameObject.name;
		DisableRace();

		// GetComponentInChildren also checks the button's own object, so the first Image found
		// there is the one highlighted.
		Image	pkImage = btn.GetComponentInChildren<Image>();
		if(pkImage != null)
			pkImage.color = Color.white;

		//캐릭 모델 교체		
		if(pkCurStage != null)
		{
			pkCurStage.SetCreateSelection(szRaceName, szVocationName);

			nSelectedKind = pkCurStage.GetSelectedKind(szRaceName);
			pkCurStage.ChangeCharModel(nSelectedKind);
		}

		//선택된 장비 설정
		if(pkSelectedWeapon != null)
		{
			// The weapon icon is looked up by the race name plus "Weapon".
			pkSelectedWeapon.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(szRaceName + "Weapon");
			pkSelectedWeapon.gameObject.SetActive(true);
		}

		ShowHideConfirmChar();
		gameObject.SetActive(true);
	}

	public void SelectVocation(Button btn)
	{
		// Picking the current vocation again is ignored, so the stats are not rolled again.
		if(szVocationName == btn.gameObject.name)
			return;

		szVocationName = btn.gameObject.name;

		RectTransform pkPos = btn.GetComponent<RectTransform>();
		if(pkPos != null)
			SetSelectionPos(pkVocationSelect, pkPos.anchoredPosition.x - 20.0f, pkPos.anchoredPosition.y + 10.0f);

		ShowHideConfirmChar();
	}

	void ShowHideConfirmChar()
	{
		// These branches only reveal areas; nothing is hidden again when a name is empty.
		if(szRaceName.Length > 0)
		{
			if(pkVocationArea != null)
				pkVocationArea.SetActive(true);

			TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_CreateVocation");
		}

		if(szVocationName.Length > 0)
		{
			//확정 보여줌
			pkCurStage.SetCreateSelection(szRaceName, szVocationName);

			if(pkCharStat != null)
			{
				// The stat panel is activated first so its Update can run the animation. Every new
				// race or vocation chosen after a vocation is set restarts the roulette.
				if(pkCharStat.gameObject.activeInHierarchy == false)
					pkCharStat.gameObject.SetActive(true);

				pkCharStat.ConfirmStat();				
				TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_RANDSHORT");
			}
		}

		// Any selection change hides the name area and re-enables the create button, undoing the
		// wait state set by RequestCreateChar.
		if(pkNameArea != null)
		{
			pkNameArea.SetActive(false);
			pkCreateButton.interactable = true;
		
			Text	pkText = pkCreateButton.GetComponentInChildren<Text>();
			if(pkText != null)
				pkText.text = "CREATE";
		}

		if(pkCharExplain != null)
		{
			// Before a race is chosen, this looks up kind 0.
			CHAR_KINDINFO	kCharKindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(nSelectedKind.ToString());
			if(kCharKindInfo != null)
			{
				string	szResult = TSingleton<GkTextManager>.Instance.GetTextFromChar(kCharKindInfo.EXPLAINKEY);
				CHAR_VOCATIONINFO kCharVocaInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(szVocationName);

				if(kCharVocaInfo != null)
				{
					szResult += "\r\n";
					szResult += TSingleton<GkTextManager>.Instance.GetTextFromChar(kCharVocaInfo.EXPLAINKEY);

					// Race and vocation texts are joined with a line break, then any doubled break
					// is collapsed, so a text that already ends in a break leaves no blank line.
					szResult = szResult.Replace("\r\n\r\n", "\r\n");
				}

				pkCharExplain.text = szResult;
			}
		}

		TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNCLICK");
	}

	public void RequestCreateChar()
	{
		if(pkCurStage != null)
		{
			// Only a true result locks the button; on false the player can press again.
			bool	bResult = pkCurStage.SendCreateChar(pkCharName.text, szRaceName, szVocationName);
			if(bResult == true)
			{
				//전송이 완료됨 - 재전송 방지
				pkCreateButton.interactable = false;
				Text	pkText = pkCreateButton.GetComponentInChildren<Text>();
				if(pkText != null)
					pkText.text = "Please wait..";
			}
		}

		TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNCLICK");
	}

	void SetSelectionPos(Image pkSelection, float x, float y)
	{
		if(pkSelection == null)
			return;

		kTempPos.x = x;
		kTempPos.y = y;
		pkSelection.rectTransform.anchoredPosition = kTempPos;

		//보이게 설정
		pkSelection.gameObject.SetActive(true);			
	}

	//좌우 버튼 클릭했을때 캐릭터 넘기기
	public void StartCharRotation()
	{
		if(pkCurStage != null)
		{
			pkCurStage.StartCharRotation();
		}
	}

	//보려고 캐릭터 그냥 밀어버림..
	public void DragCharRotation()
	{
		if(pkCurStage != null)
		{
			pkCurStage.DragCharRotation();
		}
	}

	/// <summary>
	/// Forwards the value unchanged to the stage's SetRaceShape.
	/// </summary>
	public void ChangeCharShape(int vocgrade)
	{
		if(pkCurStage != null)
		{
			pkCurStage.SetRaceShape(vocgrade);
		}
	}
}
