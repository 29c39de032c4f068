/*
 * Runs the loading screen UI: a progress gauge, status and download texts, and a blinking wait
 * label. Once the stage manager is stable and its stage is a StageSystemCheck, Update hands this
 * object to it once; that stage then drives the screen through the public setters. Setters only
 * store a target fill, and Update eases the gauge toward it, locking it as complete once it passes
 * 1.0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using System.Linq;

public class SystemLoad : MonoBehaviour
{
	public Text PleaseWait;
	public Image SystemProgress;
	public Text SystemStatus;
	public Text DownloadStatus;
	public AudioSource AudioUnit;

	float fMaxGageLength = 1200.0f;

	float fCurrentFillAmount = 0.0f;
	float fBeforeFillAmount = 0.0f;
	bool bShowDownloadControl = false;
	bool bCompletedDownload = false;

	bool bShowPleaseWait = false;
	float fPleaseWaitBlinkTimer = 0.0f;
	bool bPleaseWaitBlinkStatus = false;

	bool bSetStage = false;

	void Start()
	{
		fCurrentFillAmount = 0.0f;
		fBeforeFillAmount = 0.0f;
		PleaseWait.gameObject.SetActive(false);
		SetDownloadVisiable(false);

		// 와이드 UI가 늘어나는 만큼 Gage를 늘려주자
		if (TSingleton<GameClient>.Instance.IsWideScreen())
		{
			// E.g. a screen rate of 2.0 gives 2.0 × 720 / 1280 = 1.125, so the gauge grows to
			// 1350.
			float kRate = TSingleton<GameClient>.Instance.GetScreenRate() * 720.0f
																		  / 1280.0f;
			fMaxGageLength *= kRate;
		}

		TSingleton<GkSoundManager>.Instance.SetPreloadAudio(AudioUnit.gameObject);

		bSetStage = false;
	}

	void Update()
	{
		if (!bSetStage && TSingleton<StageManager>.Instance.IsStageStable())
		{
			StageSystemCheck system_check = TSingleton<StageManager>.Instance.GetProcStage() as StageSystemCheck;
			if (system_check != null)
			{
				system_check.SetSystemLoad(this);
				bSetStage = true;
			}
		}

		SetFillSystemProgress();

		// Fades out, fades back in 1 second later, then fades out again 2 seconds after that.
		if (bShowPleaseWait)
		{
			fPleaseWaitBlinkTimer -= Time.deltaTime;
			if (fPleaseWaitBlinkTimer < 0.0f)
			{
				if (!bPleaseWaitBlinkStatus)
				{
					PleaseWait.CrossFadeAlpha(0.0f, 1.0f, false);
					bPleaseWaitBlinkStatus = true;

					fPleaseWaitBlinkTimer = 1.0f;
				}
				else
				{
					PleaseWait.CrossFadeAlpha(1.0f, 1.0f, false);
					bPleaseWaitBlinkStatus = false;

					fPleaseWaitBlinkTimer = 2.0f;
				}
			}
		}
	}


	void SetDownloadVisiable(bool bShow)
	{
		if (bShowDownloadControl != bShow)
		{
			DownloadStatus.gameObject.SetActive(bShow);

			bShowDownloadControl = bShow;
		}
	}

	public void ShowPleaseWait(bool bShow)
	{
		bShowPleaseWait = bShow;
		PleaseWait.gameObject.SetActive(bShow);
		fPleaseWaitBlinkTimer = 2.0f;
		bPleaseWaitBlinkStatus = false;
	}

	public void SetSystemStatus(string statustext)
	{
		SystemStatus.text = statustext;
	}

	public void SetDownloadStatus(string statustext)
	{
		// An empty text hides the download label.
		bool bShow = statustext.Length > 0 ? true : false;
		SetDownloadVisiable(bShow);
		DownloadStatus.text = statustext;
	}

	public void SetSystemProcessRate(float rate)
	{
		// The cap is 1.01 because the gauge completes only once its eased value passes 1.0, which
		// an ease toward exactly 1.0 never reaches.
		fCurrentFillAmount = Mathf.Min(1.01f, rate);
	}

	public void SetFillSystemProgress()
	{
		if (bCompletedDownload)
		{
			return;
		}

		// The gauge only grows, and a lower target is ignored. Each frame closes 5% of the gap, so
		// from 0 toward 1.01 the first frame gives 0.0505.
		if (fBeforeFillAmount < fCurrentFillAmount)
		{
			fBeforeFillAmount = Mathf.Lerp(fBeforeFillAmount, fCurrentFillAmount, 0.05f);
			SystemProgress.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
																	fBeforeFillAmount * fMaxGageLength);
			if (fBeforeFillAmount > 1.0f)
			{
				bCompletedDownload = true;
			}
		}
	}

	public void SetDownloadProcessRate(float rate)
	{
		float fControlRate = Mathf.Min(1.0f, rate);
		// Maps download progress into the 0.12–0.90 band of the gauge, e.g. 0.5 gives 0.51.
		fCurrentFillAmount = (fControlRate * 0.78f) + 0.12f;
	}

	public void ResetDownload(string infotext)
	{
		SetDownloadStatus(infotext);
		StartCoroutine(ProcPatchDownload());
	}

	public bool IsCompletedDownload()
	{
		return bCompletedDownload;
	}

	IEnumerator ProcPatchDownload()
	{
		// From 0.12, the next value is 0.13 × 0.78 + 0.12 = 0.2214. The loop ends after 100 frames
		// or once the amount passes 1.0.
		for (int i = 0; i < 100; i++)
		{
			SetDownloadProcessRate(fCurrentFillAmount + 0.01f);
			if (fCurrentFillAmount > 1.0f)
				break;

			yield return false;
		}

		yield return true;
	}

	public void SetAudioVolume(float volume)
	{
		AudioUnit.volume = volume;
	}

	public float GetAudioVolume()
	{
		return AudioUnit.volume;
	}
}
