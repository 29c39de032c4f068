/*
 * A direction pad dialog that moves the player's character into a neighbouring map area.
 * Characters with the WRIGGLE or SHADOW vocation also get observe buttons, which pan the map
 * camera toward an area instead of moving. SetAvailableMove asks the current map which neighbours
 * exist, and SetAvailable shows the matching buttons, hiding the whole dialog when no direction is
 * open. If the target area carries attribute 32, MoveStart runs a camera patrol first and records
 * the direction in bBossRoomPatrol and vObserveDir. FinishPatrol then reads that state and replays
 * the move.
 */
using UnityEngine;
using UnityEngine.UI;
using PrivaRa;

public class MoveControlDlg : UIBaseDialog
{
	public Button pkEastMove; // 동 버튼
	public Button pkWestMove; // 서 버튼
	public Button pkSouthMove; // 남 버튼
	public Button pkNorthMove; // 북 버튼

	public Button pkEastObserve; // 동 버튼
	public Button pkWestObserve; // 서 버튼
	public Button pkSouthObserve; // 남 버튼
	public Button pkNorthObserve; // 북 버튼

	/// <summary>
	/// Set only in Start. When false, the observe buttons stay hidden and SetAvailable never
	/// re-enables them.
	/// </summary>
	private bool bObservation; // 관찰자 여부
	/// <summary>
	/// True from the moment MoveStart diverts into a boss-area patrol until FinishPatrol replays
	/// the move. While it is true, MoveStart skips the boss check, so the replayed move is not
	/// diverted a second time.
	/// </summary>
	private bool bBossRoomPatrol; // 보스순찰 여부
	/// <summary>
	/// Makes the battle voice line play on one move only. Start resets it whenever the dialog is
	/// created.
	/// </summary>
	private bool bFirstMove = true; // 첫이동 체크
	private Vector2 vObserveDir = Vector2.zero; // 저장 방향

	void Start()
	{
		SetDialog(eUIDialogID.UID_MOVECONTROL_DLG);
		TSingleton<GkUIManager>.Instance.RegistGlobalUI(gameObject);

		if (pkEastMove != null) pkEastMove.onClick.AddListener(OnClickMoveEast);
		if (pkWestMove != null) pkWestMove.onClick.AddListener(OnClickMoveWest);
		if (pkSouthMove != null) pkSouthMove.onClick.AddListener(OnClickMoveSouth);
		if (pkNorthMove != null) pkNorthMove.onClick.AddListener(OnClickMoveNorth);

		if (pkEastObserve != null) pkEastObserve.onClick.AddListener(OnClickObserveEast);
		if (pkWestObserve != null) pkWestObserve.onClick.AddListener(OnClickObserveWest);
		if (pkSouthObserve != null) pkSouthObserve.onClick.AddListener(OnClickObserveSouth);
		if (pkNorthObserve != null) pkNorthObserve.onClick.AddListener(OnClickObserveNorth);

		bFirstMove = true;

		// 나의 캐릭터 정보에서 직업 체크
		bObservation = false;
		GkCharUser pkChar = TSingleton<GkCharManager>.Instance.GetMyChar();
		if(pkChar != null)
		{
			// Either vocation on its own enables observation; having both gives the same result.
			if (pkChar.CheckEnableVocation(GAME.eCharBaseVocation.WRIGGLE))
			{
				bObservation = true;
			}

			if (pkChar.CheckEnableVocation(GAME.eCharBaseVocation.SHADOW))
			{
				bObservation = true;
			}
		}

		// 관찰자가 아니면 관찰 버튼 숨김
		if(!bObservation)
		{
			if (pkEastObserve != null) pkEastObserve.gameObject.SetActive(false);
			if (pkWestObserve != null) pkWestObserve.gameObject.SetActive(false);
			if (pkSouthObserve != null) pkSouthObserve.gameObject.SetActive(false);
			if (pkNorthObserve != null) pkNorthObserve.gameObject.SetActive(false);
		}

		// The dialog starts hidden, and SetAvailable decides later when it appears.
		SetShowAni(false);
		SetShow(false);
	}

	// 동쪽으로 이동
	void OnClickMoveEast()
	{
		MoveStart(Vector2.right);
	}

	// 서쪽으로 이동
	void OnClickMoveWest()
	{
		MoveStart(Vector2.left);
	}

	// 남쪽으로 이동
	void OnClickMoveSouth()
	{
		// South sends Vector2.up and North sends Vector2.down. SetAvailableMove queries with the
		// same vectors, so a button is shown exactly when its own direction has a neighbour.
		MoveStart(Vector2.up);
	}

	// 북쪽으로 이동
	void OnClickMoveNorth()
	{
		MoveStart(Vector2.down);
	}

	// 순찰관찰 동쪽으로 이동
	void OnClickObserveEast()
	{
		ObserveStart(Vector2.right);
	}

	// 순찰관찰 서쪽으로 이동
	void OnClickObserveWest()
	{
		ObserveStart(Vector2.left);
	}

	// 순찰관찰 남쪽으로 이동
	void OnClickObserveSouth()
	{
		ObserveStart(Vector2.up);
	}

	// 순찰관찰 북쪽으로 이동
	void OnClickObserveNorth()
	{
		ObserveStart(Vector2.down);
	}

	void MoveStart(Vector2 moveto)
	{
		GkBattleChar myChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(1);
		if (myChar == null) return;

		// The visibility and area-moving guard applies only to an idle character. A character
		// already in an action proceeds even while the dialog is hidden.
		if (myChar.IsNoneAction())
		{
			// Area이동중일때는 리턴
			if (!IsShow() || TSingleton<GkMapManager>.Instance.IsMovingArea()) return;
		}

		if (!bBossRoomPatrol)
		{
			// Boss Area인지 체크
			GkMapAreaInfo pkInfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfoByDir(moveto);
			// With no area info in that direction, nothing happens: no move and no patrol.
			if (pkInfo == null) return;
			// Attribute 32 forces a camera patrol before entering. The direction is saved so that
			// FinishPatrol can call MoveStart again with it.
			if (pkInfo.IsAreaATB(32L))
			{
				//Boss Room일때는 강제로 순찰관찰을 시작
				ObserveStart(moveto);
				bBossRoomPatrol = true;
				vObserveDir = moveto;
				return;
			}
		}

		// 지역 이동
		TSingleton<GkMapManager>.Instance.SetMapMoveArea(moveto);
		// The buttons are cleared only if the manager reports that a move actually started.
		// SetAvailable with all false also hides the dialog.
		if (TSingleton<GkMapManager>.Instance.IsMovingArea())
		{
			// 이동중엔 이동버튼 비활성화
			SetAvailable(false, false, false, false);
		}

		if (bFirstMove)
		{
			GkCharUser pkMyChar = TSingleton<GkCharManager>.Instance.GetMyChar();
			if (pkMyChar != null)
			{
				// Random.value lies in 0..1, so BATTLE1 and BATTLE2 are picked about equally
				// often.
				if (Random.value > 0.5f) TSingleton<GkSoundManager>.Instance.PlayVoiceSound(pkMyChar.GetRaceType(), "BATTLE1");
				else TSingleton<GkSoundManager>.Instance.PlayVoiceSound(pkMyChar.GetRaceType(), "BATTLE2");
			}
			// Cleared even when no own character was found, so no voice line plays on later moves.
			bFirstMove = false;
		}
	}

	/// <summary>
	/// If PatrolMapCamera returns false, the dialog stays visible and no patrol runs.
	/// </summary>
	void ObserveStart(Vector2 moveto)
	{
		// 지역 순찰관찰
		if (!TSingleton<GkMapManager>.Instance.PatrolMapCamera(moveto)) return;

		// UI비활성화
		SetShow(false);
	}

	// 보스 순찰이 끝나고 처리
	public void FinishPatrol()
	{
		// The dialog is shown before MoveStart so that its IsShow guard passes for an idle
		// character. The flag is cleared only after the call, so the replayed move skips the boss
		// check.
		if (bBossRoomPatrol)
		{
			// UI활성화
			SetShow(true);
			MoveStart(vObserveDir);
			bBossRoomPatrol = false;
		}
		else
		{
			// UI활성화
			SetShow(true);
		}
	}

	// 가능한 영역 이동방향 설정
	public void SetAvailableMove()
	{
		// Outside battle status, the buttons and visibility are left untouched.
		if (!TSingleton<GkBattleManager>.Instance.IsBattleStatus()) return;

		// 현재 맵에 렉트 구하기
		bool b_left = false;
		bool b_right = false;
		bool b_top = false;
		bool b_bottom = false;

		GkMapBase pkInfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (pkInfo != null)
		{
			// A direction is open when GetMoveAreaNum returns a positive area number; zero or
			// below closes it. With no current map all four stay false, which hides the dialog.
			b_left = pkInfo.GetMoveAreaNum(pkInfo.GetCurrentAreaNum(), Vector2.right) > 0 ? true : false;
			b_right = pkInfo.GetMoveAreaNum(pkInfo.GetCurrentAreaNum(), Vector2.left) > 0 ? true : false;
			b_top = pkInfo.GetMoveAreaNum(pkInfo.GetCurrentAreaNum(), Vector2.up) > 0 ? true : false;
			b_bottom = pkInfo.GetMoveAreaNum(pkInfo.GetCurrentAreaNum(), Vector2.down) > 0 ? true : false;
		}

		// 인터페이스
		SetAvailable(b_left, b_right, b_top, b_bottom);
	}

	// 이동가능여부 설정
	public void SetAvailable(bool bLeft, bool bRight, bool bTop, bool bBottom)
	{
		// Each flag arrives paired with the vector its caller queried: bLeft comes from
		// Vector2.right, which the east button sends.
		pkEastMove.gameObject.SetActive(bLeft);
		pkWestMove.gameObject.SetActive(bRight);
		pkSouthMove.gameObject.SetActive(bTop);
		pkNorthMove.gameObject.SetActive(bBottom);

		if (bObservation)
		{
			pkEastObserve.gameObject.SetActive(bLeft);
			pkWestObserve.gameObject.SetActive(bRight);
			pkSouthObserve.gameObject.SetActive(bTop);
			pkNorthObserve.gameObject.SetActive(bBottom);
		}

		// Uses a bitwise OR of the flags, so one open direction is enough to show the dialog; for
		// example, only bTop true still shows it.
		SetShow(bLeft | bRight | bTop | bBottom);

		// 튜토리얼 활성화
		if (IsShow())
		{
			// The tutorial is requested every time this path leaves the dialog visible.
			TSingleton<GkUIManager>.Instance.SetTutorial("TUTO_MoveControl");
		}
	}

	// 이동 처리
	public void MoveAction(Vector2 moveto)
	{
		// Public entry into the same path the buttons use, including the boss-area diversion.
		MoveStart(moveto);
	}
}
