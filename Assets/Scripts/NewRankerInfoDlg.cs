/*
 * Shows the newest top rankers for six fixed map groups. SetNewRankerInfo destroys the earlier
 * rows, clones a template row per group and hands each the whole ranker list, sizes the content
 * two rows per line, plays a sound and shows the dialog. Closing the dialog sets the
 * new-top-ranker event in GameClient.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PrivaRa;
using ObvaTec;

public class NewRankerInfoDlg : UIBaseDialog
{
	public RectTransform pkContentRect;				// Content 사이즈조절
	public UINewRankerData pkNewRankerData;			// UINewRankerData
	private float fIncContentHeight = 171f;			// Content 크기
	/// <summary>
	/// One row per entry; all six are created whenever the list is non-null.
	/// </summary>
	private int[] nRankMapGroupNumList = { 10, 30, 50, 70, 90, 110 }; // 트라이얼 맵 리스트
	private List<UINewRankerData> kClearViewList;	// 유니티 Clear UI Container

	void Start()
	{
		SetDialog(eUIDialogID.UID_NEWTOPRANKER_DLG);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		// UI Clear용 컨테이너 생성
		kClearViewList = new List<UINewRankerData>();

		AddCloseButton();
		SetNeedBackground(true);
		SetShow(false);
	}

	// 데이터 정리
	void ClearData()
	{
		if (kClearViewList == null || kClearViewList.Count == 0) return;
		for (int i = 0; i < kClearViewList.Count; ++i)
		{
			DestroyImmediate(kClearViewList[i].gameObject, false);
		}
		kClearViewList.Clear();
	}

	// 신규 랭커 정보
	public void SetNewRankerInfo()
	{
		ClearData();

		int nCount = 0;
		List<GkTopRankerData> pkList = TSingleton<GkMapManager>.Instance.GetMapRankerNewInfo();
		// With a null list no rows are made, yet the dialog still opens with its previous height.
		if (pkList != null)
		{
			pkNewRankerData.gameObject.SetActive(false);
			for (int i = 0; i < nRankMapGroupNumList.Length; ++i)
			{
				UINewRankerData pkRankData = Instantiate<UINewRankerData>(pkNewRankerData, pkNewRankerData.transform.parent);
				pkRankData.SetTopRankData(nRankMapGroupNumList[i], pkList);
				pkRankData.gameObject.SetActive(true);
				++nCount;

				// 화면 비우는 데이터 추가
				kClearViewList.Add(pkRankData);
			}
		}

		// 인터페이스 갱신
		if (nCount > 0)
		{
			// Six rows give (6 + 1) / 2 = 3, so the height is 171 × 3 + 20 = 533.
			pkContentRect.sizeDelta = new Vector2(0.0f, fIncContentHeight * ((nCount + 1) / 2) + 20.0f);
		}

		// 사운드
		TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_BTNDONE");

		SetShow(true);
	}

	// Override
	protected override void onClickCloseDialog()
	{
		// 신규 탑랭커 이벤트 처리
		TSingleton<GameClient>.Instance.SetNewTopRankerEvent(true);
		base.onClickCloseDialog();
	}
}
