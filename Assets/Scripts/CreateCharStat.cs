/*
 * Animates five stat bars as a random roulette, then settles them on the real values. A caller
 * invokes ConfirmStat, which resets the display through InitDecision, picks random targets and
 * stamps the start time. Update then drives every bar through SetSizeStat each frame. About 1.1 s
 * later FinalDecision swaps in the stage's stats and sets bDoneDecision, so the bars snap to their
 * targets and show their numbers. At 1.2 s the name area appears and the timer stops.
 * bDoneDecision is the shared flag that switches SetSizeStat between cycling and settled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateCharStat : MonoBehaviour
{
	public GameObject	pkNameArea;
	public Image	pkStatSTR;
	public Image	pkStatDEX;
	public Image	pkStatPHY;
	public Image	pkStatINT;
	public Image	pkStatLUC;

	Text			pkTextSTR;
	Text			pkTextDEX;
	Text			pkTextPHY;
	Text			pkTextINT;
	Text			pkTextLUC;
				
	/// <summary>
	/// Current bar widths, carried between frames. They start at 1, so the first roulette pass
	/// grows from almost nothing.
	/// </summary>
	float			fCurSTR = 1.0f;
	float			fCurDEX = 1.0f;
	float			fCurPHY = 1.0f;
	float			fCurINT = 1.0f;
	float			fCurLUC = 1.0f;
		
	/// <summary>
	/// Widths the bars head for: random during the roulette, then the stage's stats scaled by 6
	/// once decided.
	/// </summary>
	float			fTargetSTR;
	float			fTargetDEX;
	float			fTargetPHY;
	float			fTargetINT;
	float			fTargetLUC;
			
	/// <summary>
	/// Time.time of the last ConfirmStat call; zero means no animation is running.
	/// </summary>
	float			fCalcTime;
	bool			bDoneDecision;

	//------------------------------------------------------------

	// Use this for initialization
	void Start()
	{
		TSingleton<PrivaRa.GkUIManager>.Instance.SetUICamera(gameObject);
		InitDecision();
	}

	void InitDecision()
	{
		if(pkStatSTR != null	&& pkTextSTR == null)
			pkTextSTR = pkStatSTR.transform.GetComponentInChildren<Text>();
		if(pkStatDEX != null && pkTextDEX == null)
			pkTextDEX = pkStatDEX.transform.GetComponentInChildren<Text>();
		if(pkStatPHY != null && pkTextPHY == null)
			pkTextPHY = pkStatPHY.transform.GetComponentInChildren<Text>();
		if(pkStatINT != null && pkTextINT == null)
			pkTextINT = pkStatINT.transform.GetComponentInChildren<Text>();
		if(pkStatLUC != null && pkTextLUC == null)
			pkTextLUC = pkStatLUC.transform.GetComponentInChildren<Text>();

		// If any label is missing, the decision is marked done, so the bars skip the roulette and
		// just take their targets.
		if(pkTextSTR == null
		|| pkTextDEX == null
		|| pkTextPHY == null
		|| pkTextINT == null
		|| pkTextLUC == null)
		{
			bDoneDecision = true;			
			return;
		}

		bDoneDecision = false;

		// bDoneDecision is false here, so every number label is hidden until the final values
		// arrive.
		pkTextSTR.gameObject.SetActive(bDoneDecision);
		pkTextDEX.gameObject.SetActive(bDoneDecision);
		pkTextPHY.gameObject.SetActive(bDoneDecision);
		pkTextINT.gameObject.SetActive(bDoneDecision);
		pkTextLUC.gameObject.SetActive(bDoneDecision);

		if(pkNameArea != null)
			pkNameArea.SetActive(false);
	}

	void Update()
	{
		if(fCalcTime > 0.0f)
		{
			float	dt = Time.time - fCalcTime;
			// This check comes before the 1.1 s branch, so the frame that crosses 1.2 s only
			// reveals the name area and stops the animation.
			if(dt >= 1.2f)
			{
				if(pkNameArea != null)
				{
					pkNameArea.SetActive(true);
					TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_OPEN");
				}
				fCalcTime = 0.0f;	
				return;
			}
			else if(dt >= 1.1f)
			{
				FinalDecision();			
			}

			// The different speeds make the bars cycle out of step with each other.
			fCurSTR = SetSizeStat(fCurSTR, fTargetSTR, pkStatSTR, pkTextSTR, 0.2f);
			fCurDEX = SetSizeStat(fCurDEX, fTargetDEX, pkStatDEX, pkTextDEX, 0.15f);
			fCurPHY = SetSizeStat(fCurPHY, fTargetPHY, pkStatPHY, pkTextPHY, 0.1f);
			fCurINT = SetSizeStat(fCurINT, fTargetINT, pkStatINT, pkTextINT, 0.15f);
			fCurLUC = SetSizeStat(fCurLUC, fTargetLUC, pkStatLUC, pkTextLUC, 0.2f);
		}
	}

	public void ConfirmStat()
	{
		InitDecision();

		pkStatSTR.gameObject.SetActive(true);
		pkStatDEX.gameObject.SetActive(true);
		pkStatPHY.gameObject.SetActive(true);
		pkStatINT.gameObject.SetActive(true);
		pkStatLUC.gameObject.SetActive(true);

		// Random widths from 90 to 120 keep the bars moving until FinalDecision supplies the real
		// values.
		fTargetSTR = Random.Range(15.0f, 20.0f) * 6.0f;
		fTargetDEX = Random.Range(15.0f, 20.0f) * 6.0f;
		fTargetPHY = Random.Range(15.0f, 20.0f) * 6.0f;
		fTargetINT = Random.Range(15.0f, 20.0f) * 6.0f;
		fTargetLUC = Random.Range(15.0f, 20.0f) * 6.0f;
			
		fCalcTime = Time.time;
	}

	void FinalDecision()
	{
		if(bDoneDecision)
			return;

		bDoneDecision = true;

		// GetCharStat overwrites the targets by reference. If it reports no data, the targets are
		// left without the extra scaling below.
		StageCreateChar pkCurStage = TSingleton<StageManager>.Instance.GetProcStage() as StageCreateChar;
		if(pkCurStage != null)
		{
			bool	bGetData = pkCurStage.GetCharStat(ref fTargetSTR, ref fTargetDEX, ref fTargetPHY, ref fTargetINT, ref fTargetLUC);
			if(bGetData == false)
				return;
		}

		// Stat points become bar widths at 6 per point, matching nBarSizeRate, which SetStatText
		// uses to read them back.
		fTargetSTR *= 6.0f;
		fTargetDEX *= 6.0f;
		fTargetPHY *= 6.0f;
		fTargetINT *= 6.0f;
		fTargetLUC *= 6.0f;
	}

	float SetSizeStat(float cursize, float targetsize, Image pkProgress, Text pkText, float speed)
	{
		if(pkProgress == null)
			return 0.0f;

		if(bDoneDecision == false)
		{
			// Roulette: Lerp moves a fixed fraction of the remaining gap each frame, and once the
			// bar is past 98% of the target it restarts at 1. For example, with target 96 and
			// speed 0.2 the width goes 1 → 20 → 35.2 → … until it exceeds 94.08, then drops back
			// to 1.
			cursize = Mathf.Lerp(cursize, targetsize, speed);

			if(cursize > targetsize * 0.98f)
				cursize = 1.0f;
		}
		else
		{
			cursize = targetsize;

			SetStatText(cursize, pkProgress, pkText);
		}

		pkProgress.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, cursize);
		return cursize;
	}

	const int nBarSizeRate = 6;
	void SetStatText(float targetstat, Image pkProgress, Text pkText)
	{
		if(pkText == null)
			return;

		if(targetstat > 0)
		{
			// The 0.1 nudge stops float error from losing a point when truncating. For example,
			// 107.9999 / 6 would show +17, but 108.0999 / 6 shows +18.
			targetstat += 0.1f;

			pkText.text = string.Format("+{0}", (int)(targetstat / nBarSizeRate));

			if(pkText.IsActive() != bDoneDecision)
				pkText.gameObject.SetActive(bDoneDecision);
		}
	}
}
