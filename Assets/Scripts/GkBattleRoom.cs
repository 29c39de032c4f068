/*
 * Tracks which battle characters are inside one numbered battle area and starts or stops their
 * fighting as the enemy and ally populations change. The room keeps up to 30 characters in fixed
 * slots and keeps per-type counters beside them. Join, leave and per-frame area checks raise a
 * change flag, and the next Update turns that flag into a start or end call on every member.
 * Update also runs the healing or damage ticks for the life-tree and trap modes. The query and
 * damage helpers pick targets from the same slots, using GetEnemyChar as the common filter.
 * Wave-mob control in PvP is handled through the control unique and ApplyWaveControl.
 */
using UnityEngine;
using System;

using GAME;

//전투영역들의 정보를 관리하고 있다가 AI몬스터들을 시작 및 멈추게한다.
public class GkBattleRoom
{
	private const int MAX_BATTLE_SIZE = 30;
	private const int BATTLE_CHAR_TYPE_COUNT = 3;

	/// <summary>
	/// Fixed slot table, not a packed list: a cleared slot stays null and every loop skips nulls,
	/// so a character's index can change only through leaving and rejoining.
	/// </summary>
	private GkBattleChar[] m_arBattleRoomChar;
	/// <summary>
	/// Indexed by the integer value of eBattleCharType; the room is in battle only while both index
	/// 0 and index 1 are above zero.
	/// </summary>
	private int[] m_nBattleCharCount; //0은 적 캐릭터들, 1은 아군 캐릭터들

	private int m_nAreaNum; //파티던전 영역번호
	private GAME.eBattleRoomMode m_eRoomMode;
	private GAME.eBattleCharType m_eRoomAllyType;

	private bool m_bLastGateArea; //마지막 관문 영역여부..
	private int m_nGateCharUnique;

	/// <summary>
	/// Consumed by the next Update rather than acted on immediately, so several joins and leaves in
	/// one frame lead to a single status check.
	/// </summary>
	private bool m_bChangedChar; //캐릭터가 들어오거나 나갈때 true가 된다.
	private bool m_bOnBattleStatus;

	/// <summary>
	/// Counts down in seconds; SetRoomMode primes it to 6 when the mode becomes life-tree, so the
	/// first heal comes later than the repeating ones.
	/// </summary>
	private float m_fRecoveryTimer;
	private Vector3 m_kCenterPos;
	private float m_fMapSize;

	private GkBattleChar m_pkAllyHolySpiritChar;
	private GkBattleChar m_pkEnemyHolySpiritChar;

	private int m_nControlUnique;


	public GkBattleRoom()
	{
		// Holds the 30 slots that JoinBattleRoom fills in order, each starting out empty.
		m_arBattleRoomChar = new GkBattleChar[MAX_BATTLE_SIZE];

		m_eRoomMode = eBattleRoomMode.BATTLEROOM_NORMAL;
		m_nBattleCharCount = new int[BATTLE_CHAR_TYPE_COUNT];
		m_eRoomAllyType = eBattleCharType.ALLY;
		m_kCenterPos = Vector3.zero;
	}


	/// <summary>
	/// Clears the slots and counters and returns every flag to its default, so a pooled room can be
	/// reused. The center position is not reset here.
	/// </summary>
	public void Init()
	{
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			m_arBattleRoomChar [i] = null;
		}
		for(int i = 0; i < BATTLE_CHAR_TYPE_COUNT; i++) {
			m_nBattleCharCount [i] = 0;
		}
		m_nAreaNum = 0;
		m_eRoomMode = eBattleRoomMode.BATTLEROOM_NORMAL;
		m_eRoomAllyType = eBattleCharType.ALLY;
		m_bLastGateArea = false;
		m_nGateCharUnique = 0;
		m_bChangedChar = false;
		m_bOnBattleStatus = false;
		m_fRecoveryTimer = 0.0f;
		m_fMapSize = 0.0f;
		m_pkAllyHolySpiritChar = null;
		m_pkEnemyHolySpiritChar = null;
		m_nControlUnique = 0;
	}


	public void Update()
	{
		// While the room is in waiting mode the flag is left set, so the pending status check runs
		// on the first frame after the mode changes.
		if (m_bChangedChar && m_eRoomMode != eBattleRoomMode.BATTLEROOM_WAITING) {
			CheckBattleRoomStatus();
			m_bChangedChar = false;
		}

		if(m_eRoomMode == eBattleRoomMode.BATTLEROOM_LIFETREE) {
			//회복이 필요한지 체크한다.
			if( m_nBattleCharCount[(int)m_eRoomAllyType] > 0 ) {
				m_fRecoveryTimer -= Time.deltaTime;
				if(m_fRecoveryTimer <= 0.0f) {
					//포인트 3%
					//관문 2%
					if( m_eRoomAllyType == eBattleCharType.ALLY ) {
						RecoveryAllyChar (m_eRoomAllyType, 3);
					} else {
						RecoveryAllyChar (m_eRoomAllyType, 2);
					}

					if( !GkBattleManager.IsBattleVSMode() ) {
						m_fRecoveryTimer = 4.0f;
					} else {
						m_fRecoveryTimer = 2.0f;
					}
				}
			}
		} else if(m_eRoomMode == eBattleRoomMode.BATTLEROOM_TRAP) {
			//회복이 필요하지 체크한다.
			if( m_nBattleCharCount[(int)GkBattleManager.MyCharType] > 0 ) {
				m_fRecoveryTimer -= Time.deltaTime;
				if(m_fRecoveryTimer <= 0.0f) {
					// The trap mode passes a negative percent to RecoveryAllyChar on the local
					// player's type every 2 seconds. Because the percent is not positive,
					// RecoveryAllyChar shows no heal effect, and the trap notice is shown instead.
					RecoveryAllyChar (GkBattleManager.MyCharType, -5); //음수는 내가 가진 캐릭터 타입
					m_fRecoveryTimer = 2.0f;
					string strnotice = TSingleton<GkTextManager>.Instance.GetTextFromUI("trapnotice");
					TSingleton<PrivaRa.GkUIManager>.Instance.SetGeneralNotice (strnotice);
				}
			}
		}

		//내부 갱신 Loop이고 진입영역이 다른것에 대해서는 다른 전투영역으로 이동시킨다.
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			if (m_arBattleRoomChar [i] == null) {
				continue;
			}
			// A character whose own area number moved away (for example through another room's
			// JoinBattleRoom) is dropped here. The count is clamped at zero and the flag is
			// raised, so the start/end check runs on the next frame.
			if (m_arBattleRoomChar[i].GetAreaNum() != m_nAreaNum) {
				//몬스터가 이동했다..몬스터수를 줄이고..
				int nCharCount = m_nBattleCharCount[(int)m_arBattleRoomChar[i].GetBattleCharType()];
				m_nBattleCharCount[(int)m_arBattleRoomChar[i].GetBattleCharType()] = Math.Max(0, nCharCount - 1);
				m_bChangedChar = true;
				m_arBattleRoomChar[i] = null;
			} else {
				m_arBattleRoomChar[i].Update(this);
			}
		}
	}

	//현재 전투영역에 캐릭터가 들어온다...
	public bool JoinBattleRoom(GkBattleChar battlechar)
	{
		// Takes the first empty slot and returns false when all 30 are in use or the character is
		// null.
		if (battlechar == null) {
			return false;
		}
		for(int i = 0; i < MAX_BATTLE_SIZE; i++) {
			if( m_arBattleRoomChar[i] == null ) {
				// Removes the character from the room it still claims before taking it in, so one
				// character is not counted in two rooms.
				if( battlechar.GetAreaNum() != m_nAreaNum )  {
					GkBattleRoom kBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(battlechar.GetAreaNum());
					if( kBattleRoom != null ) {
						kBattleRoom.LeaveBattleRoom(battlechar);
					}
				}
				battlechar.SetOldBattleStarted(false);
				battlechar.SetAreaNum(m_nAreaNum);
				battlechar.SetActionControl(false);
				m_arBattleRoomChar[i] = battlechar;
				m_nBattleCharCount[(int)battlechar.GetBattleCharType()]++;
				m_bChangedChar = true;

				//승리의 여신 패시브
				//리더가 승리의 여신일 경우 처리
				if (battlechar.IsDeBuffStatus (GAME.eBattleDamageType.DMGTYPE_HOLYSPIRIT)) {
					if (battlechar.GetBattleCharType () == eBattleCharType.ENEMY) {
						m_pkAllyHolySpiritChar = battlechar;
					} else {
						m_pkEnemyHolySpiritChar = battlechar;
					}
					SetRoomHolySpiritChar (battlechar);
				} else {
					//다른 캐릭터들은 승리여신 캐릭터 포인터 받아두기
					//단, 나중에 들어왔어도 승리여신이 있었을 경우 처리
					GkBattleChar holychar = null;
					if( battlechar.GetBattleCharType() == eBattleCharType.ENEMY ) {
						holychar = m_pkAllyHolySpiritChar;
					} else {
						holychar = m_pkEnemyHolySpiritChar;
					}
					battlechar.SetHolySpiritChar(holychar);
				}

				//보스로가는 몬스터는 기본 위치 패킷을 보낸다.
				if(m_nAreaNum > 0 && battlechar.IsBossChar()) {
					battlechar.SendAICharPos(m_kCenterPos, 0);
				}

				// The character with BID 1 joining re-evaluates wave-mob control for this room.
				if (battlechar.GetBID () == 1) {
					ApplyWaveControl ();
				}

				return true;
			}
		}
		return false;
	}


	//현재 전투영역에서 캐릭터가 나간다...
	public bool LeaveBattleRoom(GkBattleChar battlechar)
	{
		if( battlechar == null ) {
			return false;
		}
		for(int i = 0; i < MAX_BATTLE_SIZE; i++) {
			// Matches by BID, not by reference, and clears only the first matching slot.
			if(m_arBattleRoomChar[i] == null || m_arBattleRoomChar[i].GetBID() != battlechar.GetBID()) {
				continue;
			}
			m_arBattleRoomChar[i] = null;
			int nCharCount = m_nBattleCharCount[(int)battlechar.GetBattleCharType()];
			m_nBattleCharCount[(int)battlechar.GetBattleCharType()] = Math.Max(0, nCharCount-1);
			m_bChangedChar = true;

			//보스몬스터가 전투영역주변일때 영역을 나가면..전투영역에 넣어준다...
			if(battlechar.IsBossChar() && battlechar.GetAreaNum() > 0) {
				GkBattleRoom kBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(0);
				if( kBattleRoom != null ) {
					kBattleRoom.JoinBattleRoom(battlechar);
				}
			}

			if (battlechar.IsDeBuffStatus (GAME.eBattleDamageType.DMGTYPE_HOLYSPIRIT)) {
				if (battlechar.GetBattleCharType () == eBattleCharType.ENEMY) {
					m_pkAllyHolySpiritChar = null;
				} else {
					m_pkEnemyHolySpiritChar = null;
				}
				// The other characters of the same type drop their reference to the departed
				// holy-spirit character.
				for (int j = 0; j < MAX_BATTLE_SIZE; j++) {
					if (m_arBattleRoomChar [j] != null && m_arBattleRoomChar [j].GetBattleCharType () == battlechar.GetBattleCharType ()) {
						m_arBattleRoomChar [j].SetHolySpiritChar (null);
					}
				}
			}

			return true;
		}
		return false;
	}


	//신성 영역안의 다른 캐릭터에게 전달
	private void SetRoomHolySpiritChar(GkBattleChar holychar)
	{
		// Skips the holy-spirit character itself and characters of the other type.
		if (holychar == null) {
			return;
		}
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			if (m_arBattleRoomChar [i] == null) {
				continue;
			}
			if (m_arBattleRoomChar [i].GetBID () == holychar.GetBID ()) {
				continue;
			}
			if (m_arBattleRoomChar [i].GetBattleCharType () == holychar.GetBattleCharType ()) {
				m_arBattleRoomChar [i].SetHolySpiritChar (holychar);
			}
		}
	}


	/// <summary>
	/// Example: counts {2, 0, 0} end the battle, while counts {2, 1, 0} start it. The third counter
	/// is never consulted.
	/// </summary>
	private void CheckBattleRoomStatus()
	{
		//전투 시작/종료 상태가 바뀌었는지 확인한다...
		if (m_nBattleCharCount [0] > 0 && m_nBattleCharCount [1] > 0) {
			BeginBattleRoom ();
		} else {
			EndBattleRoom ();
		}
	}

	//전투 시작..
	private void BeginBattleRoom()
	{
		// Skipping in waiting mode keeps m_bOnBattleStatus unchanged as well.
		if (GetRoomMode () == eBattleRoomMode.BATTLEROOM_WAITING) {
			return;
		}
		m_bOnBattleStatus = true;
		for (int i =0 ; i < MAX_BATTLE_SIZE; i++) {
			if (m_arBattleRoomChar [i] == null) {
				continue;
			}
			if (m_arBattleRoomChar [i].GetAreaNum () != m_nAreaNum) {
				continue;
			}
			// Called for every member on each status change while both sides are present, not only
			// on the first transition.
			m_arBattleRoomChar [i].BattleStart ();
		}
	}

	//전투 종료
	private void EndBattleRoom()
	{
		if (GetRoomMode () == eBattleRoomMode.BATTLEROOM_WAITING) {
			return;
		}
		m_bOnBattleStatus = false;
		for (int i =0 ; i < MAX_BATTLE_SIZE; i++) {
			if (m_arBattleRoomChar [i] == null) {
				continue;
			}
			if (m_arBattleRoomChar [i].GetAreaNum () != m_nAreaNum) {
				continue;
			}
			//영역 이동중이면..아직 전투 영역 체크를 할수 없음
			if (m_arBattleRoomChar [i].IsMovingArea ()) {
				continue;
			}
			m_arBattleRoomChar [i].BattleEnd (this);
		}
	}

	public void SetAreaNum(int areanum) { m_nAreaNum = areanum; }
	public int GetAreaNum() { return m_nAreaNum; }

	public void SetRoomMode(GAME.eBattleRoomMode roommode) { 
		m_eRoomMode = roommode; 
		if( m_eRoomMode == eBattleRoomMode.BATTLEROOM_LIFETREE ) {
			m_fRecoveryTimer = 6.0f;
		}
	}
	public GAME.eBattleRoomMode GetRoomMode() { return m_eRoomMode; }

	/// <summary>
	/// True only for a life-tree room whose ally type equals the given type.
	/// </summary>
	public bool IsTreeArea(eBattleCharType allytype) {
		if (GetRoomMode () != eBattleRoomMode.BATTLEROOM_LIFETREE) {
			return false;
		}
		if (GetRoomAllyType () != allytype) {
			return false;
		}
		return true;
	}

	public void SetRoomAllyType(eBattleCharType allytype) { m_eRoomAllyType = allytype; }
	public eBattleCharType GetRoomAllyType() { return m_eRoomAllyType; }

	public int GetAllyCharCount(eBattleCharType chartype) { return m_nBattleCharCount[(int)chartype]; }
	/// <summary>
	/// Returns the count of the opposing side: ENEMY maps to ALLY, and every other type maps to
	/// ENEMY.
	/// </summary>
	public int GetEnemyCharCount(eBattleCharType chartype) { 
		eBattleCharType enemytype = eBattleCharType.ENEMY;
		if( chartype == eBattleCharType.ENEMY ) {
			enemytype = eBattleCharType.ALLY;
		}
		return m_nBattleCharCount[(int)enemytype]; 
	}

	public void SetLastGateArea(int gateunique) { 
		m_nGateCharUnique = gateunique; 
		m_bLastGateArea = true; 
	}
	public bool IsLastGateArea() { return m_bLastGateArea; }

	/// <summary>
	/// Falls back to 2 when the gate character set by SetLastGateArea can't be found.
	/// </summary>
	public int GetGateMapIndex() { 
		GkCharObject gatechar = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(m_nGateCharUnique) as GkCharObject;
		if (gatechar == null) {
			return 2;
		}
		return gatechar.GetTargetMapIndex();
	}

	/// <summary>
	/// Forces a start/end re-evaluation on the next Update without any join or leave.
	/// </summary>
	public void RefreshRoomStatus() { m_bChangedChar = true; }
	public bool IsOnBattleStatus() { return m_bOnBattleStatus; }


	public void SetCenterPos(Vector3 pos) { m_kCenterPos = pos; }
	public Vector3 GetCenterPos() { return m_kCenterPos; }
	public void SetMapSize(float mapsize) { m_fMapSize = mapsize; }
	public float GetMapSize() { return m_fMapSize; }


	public GkBattleChar GetBattleChar(int index)
	{
		if (index < 0 || index >= MAX_BATTLE_SIZE) {
			return null;
		}
		return m_arBattleRoomChar [index];
	}


	/// <summary>
	/// A slot counts as a target only if it is filled, valid, of a different type from allytype,
	/// has HP above zero, and lacks the FORBIDDEN buff.
	/// </summary>
	public GkBattleChar GetEnemyChar(int index, eBattleCharType allytype)
	{
		GkBattleChar battlechar = GetBattleChar( index );
		if (index < 0 || index >= MAX_BATTLE_SIZE) {
			return null;
		}
		if (battlechar == null || !battlechar.IsValidChar()) {
			return null;
		}
		if (battlechar.GetBattleCharType () == allytype) {
			return null;
		}
		if (battlechar.GetHP () <= 0) {
			return null;
		}
		if (battlechar.IsBuffStatus (eBattleDamageType.FORBIDDEN)) {
			return null;
		}

		return battlechar;
	}


	//특정 위치내에 기준캐릭터에 적합한 캐릭터를 찾는다....
	public GkBattleChar GetEnemyInRange (int index, eBattleCharType allytype, float range, ref Vector3 centerpos)
	{
		//기준 캐릭터가 다를때만 찾는다....
		GkBattleChar ret = GetEnemyChar(index, allytype);
		if (ret == null) {
			return null;
		}

		// Uses full 3D distance from centerpos; the distance equal to range still counts as in
		// range.
		if (Vector3.Distance (ret.GetCharPos (), centerpos) > range) {
			return null;
		}

		return ret;
	}

	//가장 가까운 공격대상을 찾는다...
	public GkBattleChar FindAttackTarget(GkBattleChar myinfo)
	{
		if (myinfo == null) {
			return null;
		}

		// Only enemies within 80% of the map size are considered. Example: map size 20 gives a 16
		// cap, and in AI mode the enemy must also lie within 10 of the room center. Because the
		// comparison is <=, a later slot wins a tie.
		float mindist = m_fMapSize * 0.8f;
		float curdist = 0.0f;
		int nMinIndex = -1;
		Vector3 targetpos = myinfo.GetCharPos ();

		bool bAIMode = GkBattleManager.IsAIMode();
		float limitrange = m_fMapSize / 2.0f;
		GkBattleChar enemychar = null;

		for(int i =0 ; i < MAX_BATTLE_SIZE; i++) {
			enemychar = GetEnemyChar(i, myinfo.GetBattleCharType());
			if(enemychar == null) {
				continue;
			}
			if(bAIMode && Vector3.Distance(enemychar.GetCharPos(), m_kCenterPos) > limitrange) {
				continue;
			}

			curdist = Vector3.Distance(targetpos, m_arBattleRoomChar[i].GetCharPos());
			if(curdist <= mindist) {
				nMinIndex = i;
				mindist = curdist;
			}
		}

		// Null when no enemy passes the filters, including whenever map size is still 0 and no
		// enemy sits exactly on this character.
		if( nMinIndex < 0 ) {
			return null;
		}
		return m_arBattleRoomChar[nMinIndex];
	}

	//나무 해체 모드시 전투중인 아군들을 회복시켜준다..
	public void RecoveryAllyChar(GAME.eBattleCharType allytype, int percent)
	{
		int recovercount = 0;
		for(int i = 0; i < MAX_BATTLE_SIZE; i++) {
			if(m_arBattleRoomChar[i] == null) {
				continue;
			}
			if(m_arBattleRoomChar[i].GetBattleCharType() != allytype) {
				continue;
			}
			// Counts only the characters whose RecoveryHPMP call reports success.
			if( m_arBattleRoomChar[i].RecoveryHPMP(percent, true) ) {
				recovercount++;
			}
		}

		//아군 전체 회복 이펙트 출력
		if (percent > 0 && recovercount > 0) {			
			Vector3 vClonePos = GetCenterPos();
			vClonePos.y += 0.5f;
			TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_HEALAREA, vClonePos);
		}
	}

	//전방위 공격이 가운데 캐릭터의 중심점에서 발생
	public int SetRoomDamage(GkBattleChar pkAttacker, int nDamage, GkBattleCharSkill battleCharSkill, bool bCritical, GAME.eEffectType addHitEffect)
	{
		//0.우선 타격이펙트 결정...
		GAME.eEffectType hiteffect = GAME.eEffectType.EFFECT_NONE;
		if (battleCharSkill != null) {
			hiteffect = CharDefine.ConvertHitEffectType (battleCharSkill.SkillData.STRPARAM);
		}
		int nHitCount = 0;
		// Each hit enemy gets the clone effect for slightly longer than the one before. Example:
		// the first hit lasts 3.5, the second 3.55 and the third 3.6.
		float addtime = 3.5f;
		GkBattleChar pkHitChar = null;
		// Hits every eligible enemy in the room regardless of distance and returns how many were
		// hit.
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			pkHitChar = GetEnemyChar (i, pkAttacker.GetBattleCharType());
			if(pkHitChar == null) {
				continue;
			}

			//타격 타입..
			if (bCritical) {
				pkHitChar.SetDamageType (eBattleDamageKind.CRITICAL, eBattleDamageType.DMGTYPE_CRITICAL, 0f, 180);
			}

			if (battleCharSkill != null) {
				battleCharSkill.SetSkillDamageType (pkAttacker, pkHitChar);
			}

			pkHitChar.SetHitEffect(hiteffect);
			pkHitChar.SetDamage (pkAttacker, nDamage, true, false, battleCharSkill);

			//2.타격 클론 이펙트 해결
			if(addHitEffect > eEffectType.EFFECT_NONE) {
				pkHitChar.SetCloneEffect(addHitEffect, addtime );
				addtime += 0.05f;
			}

			nHitCount++;
		}

		return nHitCount;
	}


	//스킬이 아닌 전방위 기본 공격이 가운데 캐릭터의 중심점에서 발생 
	public int SetRangeDamage(GkBattleChar pkAttacker, int nDamage, GkBattleCharSkill battleCharSkill, bool bCritical)
	{
		//0.우선 타격이펙트 결정...
		GAME.eEffectType hiteffect = GAME.eEffectType.EFFECT_NONE;
		if (battleCharSkill != null) {
			hiteffect = CharDefine.ConvertHitEffectType (battleCharSkill.SkillData.STRPARAM);
		}

		int nHitCount = 0;
		// The radius is the skill's tension range when a skill is given, otherwise the attacker's
		// attack range, measured from the attacker.
		float range = (battleCharSkill != null) ? battleCharSkill.GetTensionRange() : pkAttacker.GetAttackRange();

		GkBattleChar pkHitChar = null;
		Vector3 centerpos = pkAttacker.GetCharPos ();

		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			pkHitChar = GetEnemyInRange (i, pkAttacker.GetBattleCharType(), range, ref centerpos);
			if(pkHitChar == null) {
				continue;
			}

			//타격 타입..
			if (bCritical) {
				pkHitChar.SetDamageType (eBattleDamageKind.CRITICAL, eBattleDamageType.DMGTYPE_CRITICAL, 0f, 180);
			}

			if (battleCharSkill != null) {
				battleCharSkill.SetSkillDamageType (pkAttacker, pkHitChar);
			}

			pkHitChar.SetHitEffect(hiteffect);
			pkHitChar.SetDamage (pkAttacker, nDamage, true, false, battleCharSkill);
			nHitCount++;
		}

		return nHitCount;
	}


	//스킬 확률공격 분열
	public void SetSplitDamage(GkBattleChar pkAttacker, GkBattleCharSkill battleCharSkill, GkBattleChar pkHitChar, int nDamage, float range)
	{
		int splitrate = battleCharSkill.GetSplitDamageRate ();
		if (splitrate <= 0) {
			return;
		}

		//분열 데미지는 분열량만큼 내린다
		nDamage = nDamage * splitrate / 100;

		GAME.eEffectType hiteffect = GAME.eEffectType.EFFECT_NONE;
		if (battleCharSkill != null) {
			hiteffect = CharDefine.ConvertHitEffectType (battleCharSkill.SkillData.STRPARAM);
		}

		Vector3 centerpos = pkHitChar.GetCharPos ();
		GkBattleChar pkSplitHit = null;

		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			pkSplitHit = GetEnemyInRange (i, pkAttacker.GetBattleCharType(), range, ref centerpos);
			// The character that took the original hit is excluded, so only its neighbours within
			// range take split damage.
			if(pkSplitHit == null || pkSplitHit.GetBID() == pkHitChar.GetBID()) {
				continue;
			}

			pkSplitHit.SetHitEffect( hiteffect );
			pkSplitHit.SetDamage(pkAttacker, nDamage, true, false, battleCharSkill );
		}
	}


	//특정 위치에 대상의 주변에 적들에게 데미지를 추가시킨다...
	public void AddDamageChars(GkBattleChar pkAttacker, Vector3 targetpos, int damage, int exceptbid, int cridmg, GAME.eEffectType hiteffect)
	{
		// The splash radius is 1.8 times the attack range and damage is 60% in integer math.
		// Example: 105 damage becomes 63.
		float range = pkAttacker.GetAttackRange () * 1.8f;
		//데미지 0.6
		damage = damage * 6 / 10;
		// A positive crit value is scaled to 60% but not below 12. Example: 150 gives 90, and 15
		// gives max(120, 90) / 10 = 12. Zero or negative disables the crit type.
		cridmg = (cridmg > 0 ) ? Math.Max(120, cridmg * 6) / 10 : 0;

		GkBattleChar pkHitChar = null;
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			pkHitChar = GetEnemyInRange (i, pkAttacker.GetBattleCharType (), range, ref targetpos);
			if (pkHitChar == null) {
				continue;
			}
			if(pkHitChar.GetBID () == exceptbid) {
				continue;
			}
			if (cridmg > 0) {
				pkHitChar.SetDamageType (eBattleDamageKind.CRITICAL, eBattleDamageType.DMGTYPE_CRITICAL, 0f, cridmg);
			}

			pkHitChar.SetHitEffect(hiteffect);
			pkHitChar.SetDamage (pkAttacker, damage, false, false, null);
		}
	}

	/// <summary>
	/// Deals no damage itself. It returns the first enemy of attackally, in slot order, within
	/// range of targetpos other than exceptbid, or null.
	/// </summary>
	public GkBattleChar AddDamageChar(eBattleCharType attackally, Vector3 targetpos, int exceptbid, float range)
	{
		GkBattleChar pkHitChar = null;
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			pkHitChar = GetEnemyInRange (i, attackally, range, ref targetpos);
			if (pkHitChar == null) {
				continue;
			}
			if(pkHitChar.GetBID () == exceptbid) {
				continue;
			}
			return pkHitChar;
		}
				
		return null;
	}


	public bool IsSafePos(Vector3 checkpos, float checkbound)
	{
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			if (m_arBattleRoomChar [i] == null || !m_arBattleRoomChar[i].IsValidChar()) {
				continue;
			}
			Vector3 pos = m_arBattleRoomChar [i].GetCharPos ();
			float dist = m_arBattleRoomChar [i].GetCharBound ();
			// Compares on the ground plane only. Example: bounds 0.5 and 0.5 at a flat distance of
			// 0.9 overlap, so the position is unsafe.
			pos.y = checkpos.y = 0.0f;
			if (Vector3.Distance (pos, checkpos) <= (dist + checkbound)) {
				return false;
			}
		}
		return true;
	}
		

	//모든 몬스터들의 동작을 한번 끊어준다...
	public void AllMoveStop()
	{
		for (int i = 0; i < MAX_BATTLE_SIZE; i++) {
			if (m_arBattleRoomChar [i] == null || !m_arBattleRoomChar[i].IsValidChar()) {
				continue;
			}
			m_arBattleRoomChar [i].MoveStop (true);
		}
	}


	//웨이브몹 제어
	public void SetControlUnique(int charunique, bool bFromUser)
	{
		// Re-applies control only when the unique actually changes and the change comes from the
		// user. The same value twice does nothing.
		if (m_nControlUnique != charunique) {
			m_nControlUnique = charunique;
			if (bFromUser) {
				ApplyWaveControl ();
			}
		}
	}


	public int GetControlUnique() { return m_nControlUnique; }


	public void ApplyWaveControl()
	{
		// Acts only in PvP and only when the battle manager's character 1 is inside this area.
		if (GkBattleManager.BattleMode == eBattleMode.BATTLEMODE_PVP) {
			GkBattleChar pkHotChar = TSingleton<GkBattleManager>.Instance.GetBattleChar( 1 );
			if(pkHotChar == null || pkHotChar.GetAreaNum() != GetAreaNum()) {
				return;
			}

			// When character 1 holds the control unique, opposing AI mobs stop and report their
			// current position. Otherwise they are handed back to PvP AI. User characters and the
			// local player's own type are never touched.
			if(pkHotChar.GetCharUnique() == GetControlUnique()) {
				foreach( GkBattleChar battlechar in m_arBattleRoomChar ) {
					if( battlechar == null || battlechar.IsUserChar()) {
						continue;
					}
					if( battlechar.GetBattleCharType() == GkBattleManager.MyCharType ) {
						continue;
					}
					battlechar.SetBattleCharAction("NONE");
					battlechar.SendAICharPos(battlechar.GetCharPos(), 0);
				}
			} else {
				foreach( GkBattleChar battlechar in m_arBattleRoomChar ) {
					if( battlechar == null || battlechar.IsUserChar()) {
						continue;
					}
					if( battlechar.GetBattleCharType() == GkBattleManager.MyCharType ) {
						continue;
					}
					battlechar.SetBattleCharAction("PVPAI");
				}
			}
		}
	}
}
