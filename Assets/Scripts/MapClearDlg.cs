using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SPPacket;
using PrivaRa;

/// <summary>
/// 맵 클리어 정보 표시
/// </summary>
public class MapClearDlg : UIBaseDialog
{
	public RectTransform pkContentRect;			// 컨텐츠 높이 설정을 위해
	public UIMapClearViewData pkMapViewData;	// 맵 정보 표시 개체
	public Button pkEnter1XButton;				// 1배 입장
	public Button pkEnter2XButton;				// 2배 입장

	private int nCurrentGroupNum;				// 현재 선택된 그룹
	private int nSelectedMapIndex = 0;			// 현재 선택된 맵 인덱스
	private List<GameObject> kClearViewList;	// 표시했던 리스트 삭제를 위해

	// 각 창의 높이
	private float fIncContentHeight = 160;

	#region Init

	private void Start()
	{
		SetDialog(eUIDialogID.UID_MAPCLEAR_DLG);

		GkUIManager.Instance.RegistGlobalUI(gameObject);

		pkEnter1XButton.onClick.AddListener(OnClickEnterMap1X);
		pkEnter2XButton.onClick.AddListener(OnClickEnterMap2X);

		// 맵 표시 개체 감추기
		pkMapViewData.gameObject.SetActive(false);

		// 초기화
		kClearViewList = new List<GameObject>();

		// 2배 입장 내용 추가
		var pkText = pkEnter2XButton.GetComponentInChildren<Text>();
		// Suffix is appended once, in Start, to whatever label text the button already has.
		if (pkText != null)
		{
			pkText.text = string.Format("{0}, Exp +15%", pkText.text);
		}

		AddCloseButton();
		SetShow(false);
	}
	#endregion

	#region data

	// 이전 데이타 삭제.
	private void ClearData()
	{
		if (null == kClearViewList || 0 == kClearViewList.Count)
			return;

		for (int i = 0; i < kClearViewList.Count; i++)
		{
			// Destroyed immediately rather than at frame end so old rows are gone before new ones
			// are laid out this frame.
			DestroyImmediate(kClearViewList[i], false);
		}

		kClearViewList.Clear();
	}

	public void SetMapInfo(int groupnum)
	{
		// Rows from the previous group are destroyed first so two groups never mix in the list.
		ClearData();

		// 맵 그룹
		nCurrentGroupNum = groupnum;

		// 해당 맵의 그룹 클리어 정보가 있는지 확인
		if (false == GkMapManager.Instance.IsGroupClearInfo(nCurrentGroupNum))
		{
			// 없으면 요청
			var reqInfo = new SOCKET_MAPCLEAR_GET_REQ();
			// The dialog only shows after the reply arrives and SetGroupMapInfo runs. Nothing is
			// shown here.
			reqInfo.groupnum = nCurrentGroupNum;

			GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_MAPCLEAR_GET_REQ, reqInfo);
		}
		else
		{
			// 있으면 정보 표시
			SetGroupMapInfo();
		}
	}

	/// <summary>
	/// 맵 그룹 정보를 받았을 때 리스트로 생성
	/// </summary>
	private void SetGroupMapInfo()
	{
		GkCharUser charinfo = GkCharManager.Instance.GetMyChar();
		if (null == charinfo)
			return;

		List<GkMapGroupInfo> map_list = GkMapManager.Instance.GetGroupMapList(nCurrentGroupNum);
		if (null == map_list)
			return;

		int nCount = 0;		// 맵 목록중 몇번째인지

		// 진행 여부
		bool bPlay = false;

		int nTotalClearCount = 0;

		// 제작된 맵 전체의 정보가 담겨있으므로 셋팅하지 않고 숨겨둔다.
		pkMapViewData.gameObject.SetActive(false);

		for (int i = 0; i < map_list.Count; ++i)
		{
			// The loop skips null entries, maps with no map info and event maps, and none of these
			// count toward nCount or the total.
			if (null == map_list[i])
				continue;

			MAP_INFO mapinfo = GkGameDataManager.Instance.GetMapInfo(map_list[i].nMapIndex.ToString());
			if (null == mapinfo)
				continue;

			// 이벤트 맵이면 넘어간다
			if (true == mapinfo.IsATB(1024L))
			{
				continue;
			}

			GkMapClearData clearinfo = GkMapManager.Instance.GetMapClearData(map_list[i].nMapIndex);

			// With no clear data yet, maps with any of the 768 attribute bits are left out of the
			// list, while maps that already have clear data stay.
			if (null == clearinfo)
			{
				if (mapinfo.IsATB(768L))
					continue;
			}

			UIMapClearViewData pkData = Instantiate(
				pkMapViewData, pkMapViewData.transform.parent);

			pkData.InitialSetting();

			pkData.SetMapInfo(map_list[i], mapinfo.MAPATB, charinfo.GetWeaponLevel());
			pkData.SetRewardInfo(map_list[i].nRewardItem1, map_list[i].nRewardItem2, map_list[i].nRewardKeyIndex);

			// 현재 맵 처리
			bPlay = false;
			int nClearNum = 0;
			if (null != clearinfo)
			{
				if (0 < clearinfo.nClearNum)
				{
					pkData.SetClearMap(true);
					bPlay = true;
				}

				pkData.SetClearInfo(clearinfo.nTryNum, clearinfo.nKillNum, clearinfo.nDieNum, clearinfo.nClearNum);

				nClearNum = clearinfo.nClearNum;
			}

			pkData.SetDropInfo(map_list[i].nBossRandItem, map_list[i].nBossRandRate, nClearNum);

			nTotalClearCount += nClearNum;

			// 맨 처음 맵은 무조건 컨텐츠 사용
			if (0 == nCount)
			{
				nSelectedMapIndex = map_list[i].nMapIndex;
				pkData.SetSelection(bPlay, true, OnCallbackSelection);
			}
			else
			{
				pkData.SetSelection(bPlay, false, OnCallbackSelection);
			}

			if (true == mapinfo.IsATB(832L))
			{
				pkData.HideSelection();
			}

			pkData.gameObject.SetActive(true);

			++nCount;

			kClearViewList.Add(pkData.gameObject);
		}

		// With no rows to show the dialog stays hidden, but the world map dialog below is still
		// closed.
		if (0 < nCount)
		{
			// Double-rate entry is enabled only when clears across all listed maps sum to 150 or
			// more, e.g. 100 + 50. Maps without clear data add 0.
			pkEnter2XButton.interactable = (150 <= nTotalClearCount);
			// Each row is fIncContentHeight (160) high plus 20 of padding, so 3 rows give 500.
			// Without this the content rect does not grow and later rows overlap.
			pkContentRect.sizeDelta = new Vector2(0, (fIncContentHeight * nCount) + 20);	// 미리 높이를 잡아주지 않으면 뒤의 요소들이 겹쳐진다.

			SetShow(true);
		}

		// 현황판 닫기
		GkUIManager.Instance.CloseDialog(eUIDialogID.UID_WORLDMAP_DLG);
	}

	/// <summary>
	/// 선택된 맵 인덱스를 받음.
	/// </summary>
	/// <param name="mapindex"></param>
	private void OnCallbackSelection(int mapindex)
	{
		nSelectedMapIndex = mapindex;
	}
	#endregion

	#region Button Func

	private void OnClickEnterMap1X()
	{
		StartGoBattle(1);
	}

	private void OnClickEnterMap2X()
	{
		StartGoBattle(2);
	}

	// 배틀맵으로 이동
	private void StartGoBattle(int ratio)
	{
		// 입장 가능한지 검사.
		bool bRet = GkMapManager.Instance.CheckEnterBattleMap(nSelectedMapIndex);
		if (false == bRet)
			return;

		var reqInfo = new SOCKET_MAPENTER_KEY_REQ();
		reqInfo.mapindex = nSelectedMapIndex;
		reqInfo.ratio = ratio;

		GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_MAPENTER_KEY_REQ, reqInfo);
	}
	#endregion
}
