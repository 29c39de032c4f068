/*
 * Shows a six-page story intro, each page a background sprite with a title and a story text, then
 * reveals the tree effects. Awake loads the texts, SetStepInfo prepares a page, and Update steps
 * an eIntroStep state machine through START, TITLE, STORY and END, advancing on fade alphas and
 * two timers. Nothing advances while the loading page is shown. SetNextStep and SkipIntro both end
 * in FinishStep, which hides the page, stops Update and stores the SkipGameIntro preference.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

public class GameIntro : MonoBehaviour
{
	public GameObject	pkTreeEffect1;
	public GameObject	pkTreeEffect2;
	public GameObject	pkCharGround;

	public Image		pkStepBG;
	public Image		pkStepStoryBG;
	public Text			pkStepStory;
	public Image		pkStepTitleBG;
	public Text			pkStepTitle;
	public Image		pkStepBlockBG;
	public Button		pkSkipIntro;

	string[]			szTitle;
	string[]			szStory;

	eIntroStep			eCurStep;
	int					nLastStep;
	int					nCurretStep;
	float				fTitleTimer;
	float				fStoryTimer;
	
	bool				bCheckLoading;
	bool				bFinishStep;

	//------------------------------------------------------------
	void Awake()
	{
		//인트로에 쓰이는 문구
		nLastStep = 6;
		szTitle = new string[nLastStep];
		szStory = new string[nLastStep];
		// Keys run from introtitle0 and introstory0 up to index 5, one pair per page.
		for(int cnt=0; cnt < nLastStep; cnt++)
		{
			szTitle[cnt] = TSingleton<GkTextManager>.Instance.GetTextFromUI("introtitle" + cnt);
		}

		for(int cnt=0; cnt < nLastStep; cnt++)
		{
			szStory[cnt] = TSingleton<GkTextManager>.Instance.GetTextFromUI("introstory" + cnt);
		}
	}

	void Start()
	{
		if(pkTreeEffect1 != null)
			pkTreeEffect1.SetActive(false);

		if(pkTreeEffect2 != null)
			pkTreeEffect2.SetActive(false);

		if(pkCharGround != null)
			pkCharGround.SetActive(false);

		if(pkSkipIntro != null)
			pkSkipIntro.onClick.AddListener(SkipIntro);

		eCurStep = eIntroStep.START;
		nCurretStep = 0;
		bCheckLoading = true;
		bFinishStep = false;

		SetStepInfo();

		Animator	pkAni = transform.parent.GetComponent<Animator>();
		if(pkAni != null)
			pkAni.Play("CreateGameIntro", 0, 0.0f);
	}

	void Update()
	{
		if(bFinishStep == true)
			return;

		// Polls the loading page each frame; the intro starts only once it reports hidden.
		if(bCheckLoading == true)
		{
			bCheckLoading = TSingleton<GkUIManager>.Instance.IsShowLoadingPage();			
			return;
		}

		switch(eCurStep)
		{
		case eIntroStep.START:
			// The block layer starts opaque, so each page appears by fading it out over 2 s.
			if(pkStepBlockBG.canvasRenderer.GetAlpha() >= 1.0f)
				pkStepBlockBG.CrossFadeAlpha(0.0f, 2.0f, false);

			if(pkStepBlockBG.canvasRenderer.GetAlpha() <= 0.0f)
				eCurStep = eIntroStep.TITLE;
			break;
		
		case eIntroStep.TITLE:
			// The title holds for 1 s. Then the title text fades, then its background, and then
			// the story fades in.
			if(fTitleTimer > 0.0f)
			{
				fTitleTimer -= Time.deltaTime;
				return;
			}

			if(pkStepTitle.canvasRenderer.GetAlpha() >= 1.0f)
				pkStepTitle.CrossFadeAlpha(0.0f, 1.0f, false);

			if(pkStepTitle.canvasRenderer.GetAlpha() <= 0.0f)
			{
				if(pkStepTitleBG.canvasRenderer.GetAlpha() >= 1.0f)
					pkStepTitleBG.CrossFadeAlpha(0.0f, 1.0f, false);
			}

			if(pkStepTitleBG.canvasRenderer.GetAlpha() <= 0.0f)
			{
				if(pkStepStoryBG.canvasRenderer.GetAlpha() <= 0.0f)
					pkStepStoryBG.CrossFadeAlpha(1.0f, 1.0f, false);

				if(pkStepStory.canvasRenderer.GetAlpha() <= 0.0f)
					pkStepStory.CrossFadeAlpha(1.0f, 1.0f, false);

				eCurStep = eIntroStep.STORY;
			}
			break;
		
		case eIntroStep.STORY:
			// fStoryTimer only counts down in STORY, so the story stays up 5 s before the block
			// fades back in over 2 s.
			if(fStoryTimer > 0.0f)
			{
				fStoryTimer -= Time.deltaTime;
				return;
			}

			if(pkStepBlockBG.canvasRenderer.GetAlpha() <= 0.0f)
				pkStepBlockBG.CrossFadeAlpha(1.0f, 2.0f, false);

			if(pkStepBlockBG.canvasRenderer.GetAlpha() >= 1.0f)
				eCurStep = eIntroStep.END;
			break;

		case eIntroStep.END:
			SetNextStep();
			eCurStep = eIntroStep.START;

			break;
		}
	}

	void SetStepInfo()
	{
		// Pages use sprites Intro1 to Intro6, one ahead of the zero-based index.
		string	szResourceName = string.Format("Intro{0}", nCurretStep + 1);
		pkStepBG.sprite = TSingleton<GkUIManager>.Instance.GetSpriteFromResources(szResourceName);

		pkStepStory.text = szStory[nCurretStep];
		pkStepTitle.text = szTitle[nCurretStep];

		// Resetting the alphas puts each page back to a blacked-out start, with the title showing
		// and the story hidden.
		pkStepStoryBG.canvasRenderer.SetAlpha(0.0f);
		pkStepStory.canvasRenderer.SetAlpha(0.0f);
		
		pkStepTitleBG.canvasRenderer.SetAlpha(1.0f);
		pkStepTitle.canvasRenderer.SetAlpha(1.0f);
		pkStepBlockBG.canvasRenderer.SetAlpha(1.0f);

		fTitleTimer = 1.0f;
		fStoryTimer = 5.0f;
	}

	void SetNextStep()
	{
		nCurretStep++;

		// After the sixth page (index 5) the counter reaches 6, and the intro ends instead of
		// loading another page.
		if(nCurretStep == nLastStep)
		{
			FinishStep();
			return;
		}

		SetStepInfo();
	}

	void FinishStep()
	{
		pkStepBG.gameObject.SetActive(false);
		pkStepStoryBG.gameObject.SetActive(false);
		pkStepStory.gameObject.SetActive(false);
		pkStepTitleBG.gameObject.SetActive(false);
		pkStepTitle.gameObject.SetActive(false);
		pkStepBlockBG.gameObject.SetActive(false);
		pkSkipIntro.gameObject.SetActive(false);

		if(pkTreeEffect1 != null)
			pkTreeEffect1.SetActive(true);

		if(pkTreeEffect2 != null)
			pkTreeEffect2.SetActive(true);

		bFinishStep = true;
		// The preference is stored whether the intro ran to the end or was skipped.
		PlayerPrefs.SetInt("SkipGameIntro", 1);
	}

	void SkipIntro()
	{
		// Setting the counter to the last step keeps it consistent with a finished intro.
		nCurretStep = nLastStep;
		FinishStep();
	}

	/// <summary>
	/// The values follow the order Update moves through; END loops back to START for the next page.
	/// </summary>
	enum eIntroStep
	{
		START = 0,
		TITLE,
		STORY,
		END
	}
}
