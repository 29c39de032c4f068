/*
 * Shows an area-name banner for six seconds. SetAreaName fills in the text, makes both backgrounds
 * visible but fully transparent, sets a deadline and restarts the animator clip from the start.
 * Update closes the notice once Time.time passes that deadline, and each frame copies the first
 * background's color onto the second so both fade together.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

/// <summary>
/// 현재 맵 정보 출력
/// </summary>
public class MapNoticeAreaDlg : UIBaseDialog
{
	public Image pkBackground;			// 배경
	public Image pkBackground2;			// 배경2
	public Text pkAreaName;				// 지역 이름
	private Animator pkNoticeAnimator;	// 공지 효과
	private float fShowTextTime;		// 출력 시간

	#region system

	private void Start()
	{
		SetDialog(eUIDialogID.UID_MAPNOTICEAREA_DLG);

		GkUIManager.Instance.RegistGlobalUI(gameObject);

		pkBackground.gameObject.SetActive(false);
		pkBackground2.gameObject.SetActive(false);

		pkNoticeAnimator = gameObject.GetComponent<Animator>();

		SetShowAni(false);
		CloseNotice();
	}

	protected override void Update()
	{
		base.Update();

		// A value of 0 means no deadline is pending; CloseNotice resets it to 0 so this check does
		// not close the notice again.
		if (0 < fShowTextTime)
		{
			if (Time.time > fShowTextTime)
			{
				CloseNotice();
			}
		}
		
		// 알파 동기화
		if (null != pkBackground2)
		{
			pkBackground2.color = pkBackground.color;
		}
	}
	#endregion

	#region func

	public void SetAreaName(string info)
	{
		pkAreaName.text = info;
		Color color = pkBackground.color;
		color.a = 0;
		pkBackground.color = color;
		pkBackground2.color = color;
		pkBackground.gameObject.SetActive(true);
		pkBackground2.gameObject.SetActive(true);

		// For example, a call at Time.time 10 closes the notice on the first frame after 16.
		fShowTextTime = Time.time + 6;

		SetShow(true);

		// 애니메이션 실행
		if (null != pkNoticeAnimator)
		{
			pkNoticeAnimator.Play("MapNoticeArea", -1, 0f);
		}
	}

	private void CloseNotice()
	{
		fShowTextTime = 0;

		SetShow(false);
	}
	#endregion
}
