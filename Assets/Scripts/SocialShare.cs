/*
 * Lets the player share a promotional text, or a screenshot with that text, through the native
 * share sheet on mobile builds, and grants a share reward. Both click handlers return off mobile,
 * play a UI sound, then return in the editor. The screenshot path runs in a coroutine that
 * captures the frame, writes a PNG and waits for the file before sharing. bProcessCapture blocks a
 * second capture until a success or failure callback clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Text;

public class SocialShare : MonoBehaviour
{
    private bool bProcessCapture = false;
    private string szShareTitle = "Social Share";
    private string szShareSubject = "Strategy MMORPG [Lord of Stage]!";
    private string szReferURL = "http://lordofstage.example/";

	/// <summary>
	/// Cycles 1 to 9, so at most nine capture files are reused.
	/// </summary>
	private int nFileNum = 0;
	private string szCaptureFileFormat = "ScreenShot{0}.png";

	public void OnClickGameShare()
	{
		if (!GkPlatform.IsMobile)
		{
			return;
		}
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_OPEN");

		if (GkPlatform.IsEditor)
		{
			// Return if PC Editor
			return;
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendLine(szShareSubject);
		sb.AppendLine("- Realtime PVP, VS Battle, Stage Ranking");
		sb.AppendLine();
		sb.AppendLine(szReferURL);
		sb.AppendLine();

		NativeShare share = new NativeShare();
		share.SetTitle(szShareTitle);
		share.SetSubject(szShareSubject);
		share.SetText(sb.ToString());

		share.Share();

		// The reward is given right after the share sheet opens, whatever the user does in it.
		ProcessShareReward();
	}

    public void OnClickCaptureScreenShot()
    {
        if (!GkPlatform.IsMobile)
        {
            return;
        }
        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_OPEN");

		if (GkPlatform.IsEditor)
		{
			return;
		}

        // Ignores taps while a capture is in flight.
        if (bProcessCapture)
        {
            return;
        }

        bProcessCapture = true;

        //Take a screenshot and save it
		nFileNum++;
		// E.g. after ScreenShot9.png the next capture writes ScreenShot1.png again.
		if(nFileNum > 9)
		{
			nFileNum = 1;
		}

		string szImageName = string.Format(szCaptureFileFormat, nFileNum);

		StringBuilder sb = new StringBuilder();
		sb.AppendLine(szShareSubject);
		sb.AppendLine("- Realtime PVP, VS Battle, Stage Ranking");
		sb.AppendLine();
		sb.AppendLine(szReferURL);
		sb.AppendLine();

        StartCoroutine(ImageCapture(sb.ToString(), szImageName));
    }

    void CallBackScreenShot()
    {
		Debug.Log("Completed share screenshot.");

		ProcessShareReward();

		bProcessCapture = false;
    }

    void CallBackFailed()
    {
		string scriptString = "Screenshot not saved. Please try again later.";
        TSingleton<PrivaRa.GkUIManager>.Instance.SetGeneralNotice(scriptString);
        bProcessCapture = false;
    }

	/// <summary>
	/// The stored number is only the hour of day (0–23). A share is rewarded whenever the current
	/// hour differs from the hour of the last reward, on any date. The hour is saved and the main
	/// dialog's share gift marker cleared even when no character is found.
	/// </summary>
	void ProcessShareReward()
	{ 
		// Gift with item
		int nCurHour = DateTime.Now.Hour;
		int nLastHour = PlayerPrefs.GetInt("SaveSNSShare", 0);
		if (nCurHour != nLastHour)
		{
			GkCharUser myuser = TSingleton<GkCharManager>.Instance.GetMyChar();
			if (myuser != null)
			{
                TSingleton<GkItemManager>.Instance.GiveItem(myuser.GetCharLevel(), (int)Item.eGACHA_TBL_INDEX.SHARETREASURE,
                                                            GAME.eItemUpdateType.ITEMUPDATE_SNSSHARE, myuser.GetLUC());
			}

			PlayerPrefs.SetInt("SaveSNSShare", nCurHour);

			MainSystemDlg kDlg = TSingleton<PrivaRa.GkUIManager>.Instance.GetMainSystemDlg();
			if(kDlg != null)
			{
				kDlg.SetShareGift(false);
			}
		}
	}

    IEnumerator ImageCapture(string sharetext, string imageName)
    {
        // ReadPixels needs the finished frame, so the capture waits for the end of the frame.
        yield return new WaitForEndOfFrame();

		string szFilePath = imageName;
		if (!GkPlatform.IsEditor)
		{
			szFilePath = Path.Combine(Application.temporaryCachePath, imageName);
		}

		// 예전이 있으면 삭제
		if (File.Exists(szFilePath))
		{
			File.Delete(szFilePath);
		}

        // Screenshot을 저장하자
        Texture2D kScreenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        kScreenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        kScreenshot.Apply();
        File.WriteAllBytes(szFilePath, kScreenshot.EncodeToPNG());
        Destroy(kScreenshot);

		// 저장 완료 기다리자
		float _latency = 0;
		float _latencyLimit = 5;
		while (_latency < _latencyLimit)
		{
			if (File.Exists(szFilePath))
			{
				break;
			}
			_latency += Time.deltaTime;
			yield return null;
		}

		if (_latency >= _latencyLimit)
		{
			Debug.LogWarning("Wait timeout! Screen shot has failed.");
			CallBackFailed();
			yield break;
		}
		
		// iPhone / iPad 는 Caches 폴더에 이미지를 읽어올 수 없게 되어 있다.
		if (!GkPlatform.IsIPhone)
		{
			NativeShare share = new NativeShare();
			share.SetTitle(szShareTitle);
			share.SetSubject(szShareSubject);
			share.SetText(sharetext);

			// SNS text popup is not available when adding photo
			share.AddFile(szFilePath, "image/png");
			share.Share();
		}

		// iPhone builds skip the share sheet but still count as success, so the reward is still
		// processed.
		CallBackScreenShot();
    }
}
