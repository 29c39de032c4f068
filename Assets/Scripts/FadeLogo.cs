/*
 * Plays the splash sequence. The logo fades in and drifts, then fades out with a sound. The game
 * title then fades in while a mask widens, and finally the title fades out and the intro stage is
 * told to finish. Update is a chain of checks on canvas alpha, flags and two timers, so each phase
 * starts when the previous fade reaches 0 or 1. Only CompanyLogoImage is null-checked, so the
 * three title images must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeLogo : MonoBehaviour
{
	public Image	CompanyLogoImage;
	public Image	MaskGameTitle;
	public Image	GameTitlePoint;
	public Image	GameTitleImage;

	float			fWaitingTimer = 2.0f;
	float			fGameTitleWaitingTimer = 2.0f;
	float			fSpeedFade = 1.2f;

	Vector2			vMaskDelta = Vector2.zero;

	bool			bStartTitle;
	bool			bCompleted;
	bool			bPlaySound;

	//------------------------------------------------------------
	void Awake()
	{
		if(CompanyLogoImage == null)
			return;

		// Alpha is set to 0 up front so the CrossFadeAlpha in Start fades in from nothing.
		CompanyLogoImage.canvasRenderer.SetAlpha(0.0f);
		CompanyLogoImage.gameObject.SetActive(false);

		MaskGameTitle.gameObject.SetActive(false);
		GameTitlePoint.canvasRenderer.SetAlpha(0.0f);
		GameTitlePoint.gameObject.SetActive(false);
		GameTitleImage.canvasRenderer.SetAlpha(0.0f);
		GameTitleImage.gameObject.SetActive(false);
	}

	void Start()
	{
		if(CompanyLogoImage == null)
			return;

		CompanyLogoImage.rectTransform.anchoredPosition = Vector2.up * 10.0f;
		CompanyLogoImage.gameObject.SetActive(true);

		CompanyLogoImage.CrossFadeAlpha(1.0f, fSpeedFade, false);

		vMaskDelta.x = 10.0f;
		vMaskDelta.y = 500.0f;
	}

	void Update()
	{
		if(CompanyLogoImage == null)
			return;

		// The first 2 s only count down; the fade-in started in Start runs meanwhile.
		if(fWaitingTimer > 0.0f)
		{
			fWaitingTimer -= Time.deltaTime;
			return;
		}

		if(CompanyLogoImage.canvasRenderer.GetAlpha() >= 1.0f)
		{
			// The fade-out lasts 1.2 / 0.7 ≈ 1.71 s, and bPlaySound makes the sound play just
			// once.
			CompanyLogoImage.CrossFadeAlpha(0.0f, fSpeedFade / 0.7f, false);

			if(bPlaySound == false)
			{
				AudioSource pkAudio = gameObject.GetComponent<AudioSource>();
                if(pkAudio != null)
                	pkAudio.Play();

				bPlaySound = true;
			}
		}

		if(bStartTitle == false)
		{
			// The logo moves 0.2 per frame, so the drift speed depends on the frame rate.
			CompanyLogoImage.rectTransform.anchoredPosition += Vector2.down * 0.2f;

			if(CompanyLogoImage.canvasRenderer.GetAlpha() <= 0.0f)
			{
				CompanyLogoImage.gameObject.SetActive(false);
				MaskGameTitle.gameObject.SetActive(true);
				GameTitlePoint.gameObject.SetActive(true);
				GameTitleImage.gameObject.SetActive(true);

				GameTitlePoint.CrossFadeAlpha(1.0f, fSpeedFade, false);
				GameTitleImage.CrossFadeAlpha(1.0f, fSpeedFade, false);

				bStartTitle = true;
			}
		}

		if(bStartTitle == true)
		{
			if(GameTitleImage.canvasRenderer.GetAlpha() >= 1.0f)
			{
                if(GameTitlePoint.canvasRenderer.GetAlpha() >= 1.0f)
					GameTitlePoint.CrossFadeAlpha(0.0f, fSpeedFade / 1.5f, false);

				// Returning here also pauses the mask growth below for these 2 s.
				if(fGameTitleWaitingTimer > 0.0f)
				{
					fGameTitleWaitingTimer -= Time.deltaTime;
					return;
				}

				GameTitleImage.CrossFadeAlpha(0.0f, fSpeedFade, false);
			}

			if(bCompleted == false)
			{
				// Reads the live width each frame and Lerps it toward 970 at Time.deltaTime × 4.8,
				// while the height stays at 500. Lerp approaches 970 without quite reaching it,
				// hence the 969 threshold.
				vMaskDelta.x =  MaskGameTitle.rectTransform.rect.width;

				vMaskDelta.x = Mathf.Lerp(vMaskDelta.x, 970.0f, Time.deltaTime * fSpeedFade * 4.0f);
				MaskGameTitle.rectTransform.sizeDelta = vMaskDelta;

				if(vMaskDelta.x >= 969.0f)
					bCompleted = true;
			}
		}

		if(bCompleted == true)
		{
			if(GameTitleImage.canvasRenderer.GetAlpha() <= 0.0f)
			{
				GameTitleImage.gameObject.SetActive(false);
				CompleteIntro();
			}
		}
	}

	void CompleteIntro()
	{
		StageIntro pkCurStage = TSingleton<StageManager>.Instance.GetProcStage() as StageIntro;
		if(pkCurStage != null)
		{
			pkCurStage.FinishIntro();
		}
	}
}
