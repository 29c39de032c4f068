/*
 * Shows the player's ranking on each trial map together with their two team monster slots.
 * ShowMyRankInfo destroys the previous rows, refreshes both team slots from GameClient, then
 * clones a hidden template row for every listed map index that has map info and sizes the scroll
 * content. Clones are kept in kClearViewList, so ClearData can destroy them and UpdateRankReward
 * can find one by map index. The team slot buttons either open another dialog or send a team
 * request that zeroes one slot while keeping the other. OnCallBackChallenge builds a key-cost
 * notice and stores the chosen map index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PrivaRa;
using ObvaTec;

public class MyRankingDlg : UIBaseDialog
{
	public Image pkTeamIcon1;						// 팀몬스터 아이콘1
	public Text pkTeamInfo1;						// 팀몬스터 정보1
	public Image pkTeamHPGage1;						// 팀몬스터 HP GAGE1
	public Image pkTeamMPGage1;						// 팀몬스터 MP GAGE1
	public Text pkTeamHPInfo1;						// 팀몬스터 HP INFO1
	public Text pkTeamMPInfo1;						// 팀몬스터 MP INFO1
	public Text pkTeamTime1;						// 팀몬스터 만료시간1
	public Button pkTeamChange1;					// 팀몬스터 변경1
	public Button pkTeamExpire1;					// 팀몬스터 만료1

	public Image pkTeamIcon2;						// 팀몬스터 아이콘2
	public Text pkTeamInfo2;						// 팀몬스터 정보2
	public Image pkTeamHPGage2;						// 팀몬스터 HP GAGE2
	public Image pkTeamMPGage2;						// 팀몬스터 MP GAGE2
	public Text pkTeamHPInfo2;						// 팀몬스터 HP INFO2
	public Text pkTeamMPInfo2;						// 팀몬스터 MP INFO2
	public Text pkTeamTime2;						// 팀몬스터 만료시간2
	public Button pkTeamChange2;					// 팀몬스터 변경2
	public Button pkTeamExpire2;					// 팀몬스터 만료2

	public Button pkTopRank;						// top랭커 정보

	public RectTransform pkContentRect;				// Content 사이즈조절

	/// <summary>
	/// Template row. It stays inactive; every visible row is a copy placed under the same parent.
	/// </summary>
	public UIMyRankData pkMyRankData;				// MyRankData
	private int nTeamMonKind1;						// 팀몬 아이디1
	private int nTeamMonTime1;						// 팀몬 유지시간1
	private int nTeamMonKind2;						// 팀몬 아이디2
	private int nTeamMonTime2;						// 팀몬 유지시간2
	/// <summary>
	/// Content height added per row, used in ShowMyRankInfo's size calculation.
	/// </summary>
	private float fIncContentHeight = 209f;			// Content 크기
	/// <summary>
	/// Each entry is looked up with GetMapInfo, and entries without info are skipped, so at most
	/// six rows are shown.
	/// </summary>
	private int[] nBattleVSMapIndexList = { 22, 41, 62, 82, 103, 125 }; // 트라이얼 맵 인덱스 리스트
	/// <summary>
	/// Holds only the clones, never the template, so ClearData cannot destroy the template.
	/// </summary>
	private List<GameObject> kClearViewList;		// 유니티 Clear UI Container
	/// <summary>
	/// Empty rank data passed to a row whenever the manager has none for a group, so SetMyRankData
	/// never receives null. One instance is shared by every such row.
	/// </summary>
	private GkMyRankData pkTempData;				// MyRank 초기단계 데이터

	void Start()
	{
		SetDialog(eUIDialogID.UID_MYRANKING_DLG);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		pkTeamChange1.onClick.AddListener(OnClickTeamChange1);
		pkTeamExpire1.onClick.AddListener(OnClickTeamExpire1);
		pkTeamChange2.onClick.AddListener(OnClickTeamChange2);
		pkTeamExpire2.onClick.AddListener(OnClickTeamExpire2);

		// Top랭커 보기
		pkTopRank.onClick.AddListener(OnClickShowTopRank);

		pkMyRankData.gameObject.SetActive(false);

		// UI Clear용 컨테이너 생성
		kClearViewList = new List<GameObject>();

		// MyRank 초기단계 데이터
		pkTempData = new GkMyRankData();

		AddCloseButton();
		SetNeedBackground(true);
		SetShow(false);
	}

	// 데이터 정리
	void ClearData()
	{
		// The list is null until Start has run, and there is nothing to remove when it is empty.
		if (kClearViewList == null || kClearViewList.Count == 0) return;
		for (int i = 0; i < kClearViewList.Count; ++i)
		{
			// DestroyImmediate removes the rows at once rather than at the end of the frame, so
			// the old rows are gone before ShowMyRankInfo adds new ones in the same call.
			DestroyImmediate(kClearViewList[i], false);			
		}
		kClearViewList.Clear();
	}

	// 팀몬스터 처리
	public void SetTeamMonster()
	{
		// 팀몬스터 정보 저장
		nTeamMonKind1 = TSingleton<GameClient>.Instance.GetVSTeamMonKind1();
		nTeamMonTime1 = TSingleton<GameClient>.Instance.GetVSTeamMonTime1();

		// 팀몬스터 정보 저장
		nTeamMonKind2 = TSingleton<GameClient>.Instance.GetVSTeamMonKind2();
		nTeamMonTime2 = TSingleton<GameClient>.Instance.GetVSTeamMonTime2();

		// 팀몬스터 정보 처리
		bool bTeamMonState = false;
		// A slot is filled only when its kind is positive and both the kind info and the monster
		// info exist. Any failure falls through to the empty state below.
		if (nTeamMonKind1 > 0)
		{
			CHAR_KINDINFO pkCharInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(nTeamMonKind1.ToString());
			if (pkCharInfo != null)
			{
				CHAR_MONSTERINFO pkMonsterInfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(pkCharInfo.NAMEKEY);
				if (pkMonsterInfo != null)
				{
					// Team Icon
					pkTeamIcon1.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkCharInfo.BUNDLE);

					// Team Info
					pkTeamInfo1.text = string.Format("{0} Lv.{1}\r\nHP\r\nMP\r\nClose Time", pkCharInfo.NAMEKEY, pkMonsterInfo.BASELEVEL);
					// n0 adds group separators with no decimals in the current culture; for
					// example, 12345 becomes 12,345 under en-US.
					pkTeamHPInfo1.text = string.Format("{0:n0}", pkMonsterInfo.MAXHP);
					pkTeamMPInfo1.text = string.Format("{0:n0}", pkMonsterInfo.MAXMP);
					// The stored time is turned into remaining seconds and then into a display
					// string.
					double dbRemain = SPUtil.GetRemainSeconds(nTeamMonTime1);
					pkTeamTime1.text = SPUtil.GetTimeStringForDate(dbRemain);

					pkTeamInfo1.gameObject.SetActive(true);
					pkTeamExpire1.gameObject.SetActive(true);
					bTeamMonState = true;
				}
			}
		}
		// An empty slot shows the EmptySoul icon and hides the info and the expire button, while
		// its change button stays visible.
		if (!bTeamMonState)
		{
			pkTeamIcon1.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptySoul");
			pkTeamInfo1.gameObject.SetActive(false);
			pkTeamExpire1.gameObject.SetActive(false);
		}

		// 팀몬스터 정보 처리
		bTeamMonState = false;
		if (nTeamMonKind2 > 0)
		{
			CHAR_KINDINFO pkCharInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(nTeamMonKind2.ToString());
			if (pkCharInfo != null)
			{
				CHAR_MONSTERINFO pkMonsterInfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(pkCharInfo.NAMEKEY);
				if (pkMonsterInfo != null)
				{
					// Team Icon
					pkTeamIcon2.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon(pkCharInfo.BUNDLE);

					// Team Info
					pkTeamInfo2.text = string.Format("{0} Lv.{1}\r\nHP\r\nMP\r\nCool Time", pkCharInfo.NAMEKEY, pkMonsterInfo.BASELEVEL);
					pkTeamHPInfo2.text = string.Format("{0:n0}", pkMonsterInfo.MAXHP);
					pkTeamMPInfo2.text = string.Format("{0:n0}", pkMonsterInfo.MAXMP);
					double dbRemain = SPUtil.GetRemainSeconds(nTeamMonTime2);
					pkTeamTime2.text = SPUtil.GetTimeStringForDate(dbRemain);

					pkTeamInfo2.gameObject.SetActive(true);
					pkTeamExpire2.gameObject.SetActive(true);
					bTeamMonState = true;
				}
			}
		}
		if (!bTeamMonState)
		{
			pkTeamIcon2.sprite = TSingleton<GkUIManager>.Instance.GetSpriteIcon("EmptySoul");
			pkTeamInfo2.gameObject.SetActive(false);
			pkTeamExpire2.gameObject.SetActive(false);
		}
	}

	// 나의 랭킹 정보
	public void ShowMyRankInfo()
	{
		ClearData();

		// 팀몬스터 처리
		SetTeamMonster();

		int nCount = 0;
		pkMyRankData.gameObject.SetActive(false);
		for (int i = 0; i < nBattleVSMapIndexList.Length; ++i)
		{
			MAP_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(nBattleVSMapIndexList[i].ToString());
			if (pkInfo == null) continue;

			UIMyRankData pkData = Instantiate<UIMyRankData>(pkMyRankData, pkMyRankData.transform.parent);
			// Last and current rank are both fetched by the map's group number, not by its map
			// index.
			GkMyRankData pkLastRankData = TSingleton<GkMapManager>.Instance.GetVSMyLastRankData(pkInfo.GROUPNUM);
			if (pkLastRankData == null) pkLastRankData = pkTempData;
			GkMyRankData pkRankData = TSingleton<GkMapManager>.Instance.GetVSMyRankData(pkInfo.GROUPNUM);
			if (pkRankData == null) pkRankData = pkTempData;
			pkData.SetMyRankData(pkInfo, pkLastRankData, pkRankData);
			pkData.gameObject.SetActive(true);
			++nCount;

			// 화면 비우는 데이터 추가
			kClearViewList.Add(pkData.gameObject);
		}

		// 인터페이스 갱신
		if (nCount > 0)
		{
			// For example, six rows give 209 × 6 + 8 = 1262. Only the height is set, with a width
			// delta of 0.
			pkContentRect.sizeDelta = new Vector2(0.0f, fIncContentHeight * nCount + 8.0f);
			SetShow(true);
		}
	}

	/// <summary>
	/// Refreshes the first row whose map index equals mapid, then stops. Without a match nothing
	/// happens, and only rows from the last ShowMyRankInfo are searched.
	/// </summary>
	public void UpdateRankReward(int mapid, GkMyRankData lastrank)
	{
		for(int i = 0; i < kClearViewList.Count; ++i)
		{
			UIMyRankData pkData = kClearViewList[i].GetComponent<UIMyRankData>();
			if (pkData == null) continue;
			if (pkData.GetMapIndex() != mapid) continue;
			pkData.RefreshRewardStatus(lastrank);
			break;
		}
	}

	// 팀몬스터 변경1
	void OnClickTeamChange1()
	{
		// Opens the monster info dialog if it is registered; this dialog is hidden either way. The
		// slot 2 change button behaves identically.
		MonsterInfoDlg pkDialog = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MONSTERINFO_DLG) as MonsterInfoDlg;
		if (pkDialog != null) pkDialog.SetMonsterInfo();
		SetShow(false);
	}

	// 팀몬스터 만료1
	void OnClickTeamExpire1()
	{
		// 패킷 생성
		SPPacket.SOCKET_BATTLEVS_TEAM_REQ kPacket = new SPPacket.SOCKET_BATTLEVS_TEAM_REQ ();
		// Clears slot 1 and resends slot 2's current kind with mode 3. The slot 2 request mirrors
		// this with mode 4.
		kPacket.team1 = 0;
		kPacket.team2 = TSingleton<GameClient>.Instance.GetVSTeamMonKind2();
		kPacket.mode = 3;
		TSingleton<GameProtocol>.Instance.SendPacket (SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_TEAM_REQ, kPacket);
	}

	// 팀몬스터 변경2
	void OnClickTeamChange2()
	{
		MonsterInfoDlg pkDialog = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MONSTERINFO_DLG) as MonsterInfoDlg;
		if (pkDialog != null) pkDialog.SetMonsterInfo();
		SetShow(false);
	}

	// 팀몬스터 만료2
	void OnClickTeamExpire2()
	{
		// 패킷 생성
		SPPacket.SOCKET_BATTLEVS_TEAM_REQ kPacket = new SPPacket.SOCKET_BATTLEVS_TEAM_REQ ();
		kPacket.team1 = TSingleton<GameClient>.Instance.GetVSTeamMonKind1();
		kPacket.team2 = 0;
		kPacket.mode = 4;
		TSingleton<GameProtocol>.Instance.SendPacket (SPPacket.PID.eSOCKET_PacketID.SOCKET_BATTLEVS_TEAM_REQ, kPacket);
	}

	// Top 랭킹 정보 보기
	public void OnClickShowTopRank()
	{
		VSRankingDlg pkDialog = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_VSRANKING_DLG) as VSRankingDlg;
		// Fills the top-rank dialog if it is registered; this dialog is hidden either way.
		if (pkDialog != null) pkDialog.SetMapRankInfo();
		SetShow(false);
	}

	// 도전 버튼 콜백
	public void OnCallBackChallenge(int mapindex)
	{
		// 도전과제
		if (!TSingleton<GameClient>.Instance.GetOPModeBattleVS())
		{
			// 도전과제 정리중..
			string pkStr = TSingleton<GkTextManager>.Instance.GetTextFromUI("vsalert");
			TSingleton<GkUIManager>.Instance.SetGeneralNotice(pkStr);
			return;
		}

		// 맵 인덱스에서 정보를 얻는다.
		MAP_INFO pkInfo = TSingleton<GkGameDataManager>.Instance.GetMapInfo(mapindex.ToString());
		if (pkInfo != null)
		{
			GkMapGroupInfo pkMapInfo = TSingleton<GkMapManager>.Instance.GetMapGroupInfo(pkInfo);
			if (pkMapInfo == null) return;

			// 필요한 정보를 알림창에 보낸다.
			string pkKeyName = GAME.ItemDefine.KEY_NAME(pkMapInfo.nNeedKeyType);
			// A missing key name or a non-positive key count returns silently: no notice, and no
			// target index stored.
			if (pkKeyName.Length == 0 || pkMapInfo.nNeedKeyNum <= 0)
			{
				// 데이터에러.. 기본키가 필부하나 데이터 없음
				return;
			}

			// 필요한 정보를 알림창에 보낸다.
			string pkStr = string.Format(TSingleton<GkTextManager>.Instance.GetTextFromUI("vschallenge"), pkKeyName, pkMapInfo.nNeedKeyNum, pkMapInfo.szMapName);
			TSingleton<GkUIManager>.Instance.SetNoticeMessage(pkStr, NoticeMessageDlg.eNoticeActionType.NOTICEACTION_BATTLEVS);

			// 맵 인덱스는 저장
			TSingleton<GkMapManager>.Instance.SetTargetMapIndex(mapindex);
		}
	}
}
