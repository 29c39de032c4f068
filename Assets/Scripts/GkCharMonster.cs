/*
 * Monster character built on the shared character base. CompleteCharInfo loads a monster record by
 * the kind's name key and derives stats plus a grade-scaled HP/MP bonus. Once the 3D model is
 * ready, grade, difficulty and boss effects are attached and movement begins. Each frame
 * UpdateCharAction either walks a boss toward its battle room until GoToBattle hands it to the
 * battle manager, or schedules idle wandering around kRandomMoveCenter, and blinks the model while
 * a target notice runs. Battle state (area number, battle ID, ally type, boss and moving flags) is
 * set from outside through setters and read back by the battle manager calls here.
 */
using System;
using UnityEngine;

//===============================================================================
// 몬스터 캐릭터 클래스
//===============================================================================
public class GkCharMonster : GkCharBase
{
	/// <summary>
	/// Monster record from game data. It stays null until CompleteCharInfo finds one, and while
	/// null every getter below returns 0 or the base name color.
	/// </summary>
	protected CHAR_MONSTERINFO m_pkMonsterInfo = null;

	/// <summary>
	/// Half-width of the wander area. It stays 0 unless SetMoveCenterPos gets an area over 40;
	/// offsets use it divided by 2.5, so with 0 the monster targets the center itself.
	/// </summary>
	private float fMoveAreaSize = 0;
	/// <summary>
	/// Absolute Time.time of the next idle wander; any value below 1 means none is scheduled yet.
	/// </summary>
	private float fMoveWaitingTime = 0;

	private bool bBattleStart = false;
	private bool bBattleBoss = false;
	/// <summary>
	/// True while a boss walks toward its battle room; UpdateCharAction then checks for arrival
	/// instead of wandering.
	/// </summary>
	private bool bBattleAreaMoving = false;
	private int nBattleAreaNum = 0;
	private int nBattleID = 0;
	/// <summary>
	/// Seconds left in the target notice that SetChangeTarget starts.
	/// </summary>
	private float fTargetNoticeTime = 0;
	/// <summary>
	/// Countdown to the next fade toggle while the notice runs, reloaded to 0.5 seconds.
	/// </summary>
	private float fNoticeFaceTime = 0;
	private bool bNoticeFadeStatus = false;

	private Vector3 kRandomMoveCenter = Vector3.zero;
	private GAME.eBattleCharType eAllyType = GAME.eBattleCharType.ENEMY;
	/// <summary>
	/// Remaining random moves SetRandomMove may issue; each issued move decrements it and at 0 or
	/// below nothing happens.
	/// </summary>
	private Int32 nRandMoveCount = 1;

	//-----------------------------------------------------------------------------
	public GkCharMonster()
	{
	}

	//-----------------------------------------------------------------------------
	public override void Init()
	{
		// Base reset runs first so the kind type and monster fields set below are not overwritten.
		base.Init();

		m_eCharKindType = GAME.eCharKindType.CKT_MONSTER;

		m_pkMonsterInfo = null;

		kRandomMoveCenter = Vector3.zero;

		fMoveAreaSize = 0;

		fMoveWaitingTime = 0;

		bBattleStart = false;
		bBattleBoss = false;
		bBattleAreaMoving = false;
		nBattleAreaNum = 0;
		nBattleID = 0;

		eAllyType = GAME.eBattleCharType.ENEMY;

		fTargetNoticeTime = 0;
		fNoticeFaceTime = 0;
		bNoticeFadeStatus = false;

		nRandMoveCount = 1;
	}

	//-----------------------------------------------------------------------------
	public CHAR_MONSTERINFO GetMonsterInfo()
	{
		return m_pkMonsterInfo;
	}

	//-----------------------------------------------------------------------------
	public int GetTakeExp()			// 처치했을 때 주는 경험치
	{
		if (m_pkMonsterInfo == null) {
			return 0;
		}

		return m_pkMonsterInfo.TAKEEXP;
	}

	//-----------------------------------------------------------------------------
	public int GetNeedSoul()
	{
		if (m_pkMonsterInfo == null) {
			return 0;
		}
		return m_pkMonsterInfo.NEEDSOUL;
	}

	//-----------------------------------------------------------------------------
	public int GetMonGrade()
	{
		if (m_pkMonsterInfo == null) {
			return 0;
		}
		return m_pkMonsterInfo.MONGRADE;
	}

	//-----------------------------------------------------------------------------
	public int GetReviveChar()
	{
		if (m_pkMonsterInfo == null) {
			return 0;
		}

		return m_pkMonsterInfo.REVIVECHAR;
	}

	//-----------------------------------------------------------------------------
	public override string GetNameColor()
	{
		if (m_pkMonsterInfo == null) {
			return base.GetNameColor();
		}
		return m_pkMonsterInfo.NAMECOLOR;
	}

	//-----------------------------------------------------------------------------
	public override void Update()
	{
		base.Update();

		// In dungeons a unique of 120001 or more is treated as an offset to a user's unique, e.g.
		// 120005 maps to 4; if no GkCharUser has that unique, the monster dies. This check runs
		// every frame.
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON) && GetCharUnique() >= 120001)
			{
				int charUnique = GetCharUnique() - 120001;
				GkCharUser pkCharUser = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(charUnique) as GkCharUser;
				if (pkCharUser == null)
				{
					GoToDieAction();
				}
			}


	}

	//-----------------------------------------------------------------------------
	public override void CompleteCharInfo()
	{
		if (m_pkCharKindInfo == null) {
			return;
		}

		// Without a matching record the stats are left untouched.
		m_pkMonsterInfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(m_pkCharKindInfo.NAMEKEY);
		if (m_pkMonsterInfo != null)
		{
			int nRandValue = 0;
			int nATValue = 0;
			if (m_pkMonsterInfo.MONGRADE > 0)
			{
				// The int overload excludes the max, so the roll is 0..MONGRADE inclusive and
				// serves as a percent bonus. Grade 0 keeps a roll of 0 and nATValue 0.
				nRandValue = UnityEngine.Random.Range(0, m_pkMonsterInfo.MONGRADE+1);
				nATValue = 0xffffff;		// 금색으로 표시
			}

			// Evaluated left to right with integer division, then doubled: MAXHP 1000 and roll 3
			// give 3000/100 = 30, so 60 extra HP; MAXHP 40 and roll 2 give 80/100 = 0.
			int addHP = (m_pkMonsterInfo.MAXHP * nRandValue/100) * 2;
			int addMP = (m_pkMonsterInfo.MAXMP * nRandValue/100) * 2;

			// Level and EXP come from the monster record, not from the kind info.
			m_kStatInfo.m_nLevel = m_pkMonsterInfo.BASELEVEL;
			m_kStatInfo.m_nEXP = m_pkMonsterInfo.TAKEEXP;


			SetStatInfo(m_pkMonsterInfo.TAKEEXP, m_pkCharKindInfo.BASESTR, m_pkCharKindInfo.BASEDEX, m_pkCharKindInfo.BASEPHY, m_pkCharKindInfo.BASEINT, m_pkCharKindInfo.BASELUC,
				m_pkMonsterInfo.MAXHP, m_pkMonsterInfo.MAXMP, addHP, addMP, nATValue);
		}

	}

	//-----------------------------------------------------------------------------
	protected override void OnComplete3DChar()
	{
		// Without a root object no effect, position reset or animation is applied.
		GameObject pkRootObj = m_k3DChar.GetRootGameObject();
		if (pkRootObj == null) {
			return;
		}

		// 전투에 참여시키기 위해 player char id와 동맹 정보를 알려준다
		if (GkScene.IsBattleScene()) {
			m_k3DChar.SetEventBattleID(nBattleID);
			m_k3DChar.SetEventBattleAlly(eAllyType);
		}

		if (!GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON)) {
			// Outside dungeons the model root is snapped to its parent's origin.
			pkRootObj.transform.localPosition = Vector3.zero;
		}

		// 몬스터 등급에 따라서 이펙트 등급을 표시
		GAME.eEffectType effectgrade = GAME.eEffectType.EFFECT_FAKESHADOW;
		int grade = GetMonGrade();
		if (grade > 0) {
			// Grades map onto consecutive effect values starting at EFFECT_CHARGRADE1 (grade 1 gives it,
			// grade 2 the next value, and so on). This relies on the enum order. Grade 0 keeps
			// EFFECT_FAKESHADOW.
			effectgrade = (GAME.eEffectType)((int)GAME.eEffectType.EFFECT_CHARGRADE1 + grade - 1);
		}

		// Effect size scales with the character's X bound, e.g. a bound of 3.6 gives 2.
		float effectsize = GetCharBoundX() / 1.8f;

		float elynormalscale = 1.0f;
		Vector3 effectposition = m_k3DChar.GetBottomPosition();
		// Bottom height is divided by the character scale and then raised 0.05.
		effectposition.y /= m_k3DChar.GetCharScale();
		effectposition = effectposition + (Vector3.up * 0.05f);
		// Battle scenes shrink the grade effect to 0.6. Dungeons use 0.5 and flatten the height,
		// e.g. y 1.0 becomes 0.95 then 0.38.
		if (GkScene.IsBattleScene()) {
			elynormalscale = 0.6f;
		}
		else if (GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON)) {
			effectposition = effectposition + (Vector3.down * 0.05f);
			effectposition.y *= 0.4f;
			elynormalscale = 0.5f;
		}

		UnityEngine.GameObject pkEffectObj = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(effectgrade, pkRootObj, effectposition, effectsize * elynormalscale);
		if (pkEffectObj != null) {
			if (GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON)) {
				// Dungeon grade effects are tilted 12 degrees about the X axis.
				pkEffectObj.transform.Rotate(Vector3.right, 12f);
			}
		}

		// 전장에서 보스 몬스터일 경우 외곽 지역에서 중앙으로 오라는 효과
		if (GkScene.IsBattleScene()) {
			// Above HARD difficulty, enemy monsters with grade above 0 get an extra buff effect at
			// the same spot.
			if (GkBattleManager.Difficulty > (int)GAME.eBattleType.HARD) {
				if (eAllyType == GAME.eBattleCharType.ENEMY && grade > 0) {
					TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_05, pkRootObj, effectposition, effectsize);
				}
			}

			// Bosses get the boss effect only when their area's room exists and is in RAID mode.
			if (bBattleBoss == true) {
				GkBattleRoom pkRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(nBattleAreaNum);
				if (pkRoom != null)
				{
					if (pkRoom.GetRoomMode() == GAME.eBattleRoomMode.RAID)
					{
						TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BOSSFX, pkRootObj, effectposition, effectsize);
					}
				}	
			}
		}

		SetAnimation(GAME.eCharAniType.Stay1);
	}

	//-----------------------------------------------------------------------------
	protected override void OnReadyToAction()
	{
		base.OnReadyToAction();

		// 머리띠 정보 갱신
		m_k3DChar.SetNamePanelInfo(GetCharVocation(), GetCharName(), GetCharLevel(), GetCharCountryCode(), GetNameColor());

		// 움직임 활성화
		if (IsCharATB(GAME.eCharATB.LISTATB_BATTLE_ROYAL_ITEM)) {
			// These monsters are placed at a spawn spot instead of wandering; SetRandomMove
			// refuses them anyway.
			SetSpawnPos(kRandomMoveCenter);
		}
		else {
			SetRandomMove();
		}

		CapsuleCollider pkCollider = m_k3DChar.GetPickingCollider();
		if (pkCollider != null) {
			// As a trigger the picking collider reports overlaps without physically blocking other
			// characters.
			pkCollider.isTrigger = true;
		}

		SetBuffEffect();
	}

	//-----------------------------------------------------------------------------
	public void SetBuffEffect()
	{
		if (!IsReadyCharAction()) {
			return;
		}

		if(GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON)) 
		{
			// Uniques at or below 120001 are skipped here.
			if (GetCharUnique() <= 120001)
				return;

			int charUnique = GetCharUnique() - 120001;
		
			GkCharUser pkCharUser = TSingleton<GkCharManager>.Instance.GetCharByCharUnique(charUnique) as GkCharUser;
			if (pkCharUser == null) 
				return;

			var pkBuffList = pkCharUser.GetBuffList();
			if (pkBuffList == null) {
				return;
			}

			int skillid = 0;
			SKILL_INFO pkSkillInfo = null;
			// Each buff with a positive skill ID and known skill info attaches the effect for its
			// skill's damage type; entries that fail either check are skipped.
			foreach (GkCharBuffInfo pkBuff in pkBuffList) {
				skillid = pkBuff.GetSkillID();
				if (skillid <= 0) {
					continue;
				}
				pkSkillInfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
				if (pkSkillInfo == null) {
					continue;
				}
				AttachBuffEffect((GAME.eBattleDamageType)pkSkillInfo.DAMAGETYPE);
			}
		}
	}


	//-----------------------------------------------------------------------------
	public void AttachBuffEffect(GAME.eBattleDamageType dmgtype)
	{
		// Six damage types map to an effect on the model root with zero offset and scale 1; any
		// other type attaches nothing.
		switch (dmgtype)
		{
			case GAME.eBattleDamageType.DMGTYPE_OVERMIND:
			{
				GameObject pkCharObj = Get3DChar().GetRootGameObject();
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_OVERMIND, pkCharObj, Vector3.zero, 1f);
			}
				break;
			case GAME.eBattleDamageType.DMGTYPE_PROTECT:
			{
				GameObject pkCharObj = Get3DChar().GetRootGameObject();
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_PROTECT, pkCharObj, Vector3.zero, 1f);
			}
				break;
			case GAME.eBattleDamageType.BUFF_AVOID_UP:
			{
				GameObject pkCharObj = Get3DChar().GetRootGameObject();
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_13, pkCharObj, Vector3.zero, 1f);
			}
				break;
			case GAME.eBattleDamageType.BUFF_ATTACKSPEED_UP:
			{
				GameObject pkCharObj = Get3DChar().GetRootGameObject();
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_14, pkCharObj, Vector3.zero, 1f);
			}
				break;
			case GAME.eBattleDamageType.BUFF_CRITICAL_UP:
			{
				GameObject pkCharObj = Get3DChar().GetRootGameObject();
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_15, pkCharObj, Vector3.zero, 1f);
			}
				break;
			case GAME.eBattleDamageType.BUFF_HITSUCCESS_UP:
			{
				GameObject pkCharObj = Get3DChar().GetRootGameObject();
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(GAME.eEffectType.EFFECT_BUFF_16, pkCharObj, Vector3.zero, 1f);
			}
			break;
		}
	}

	//-----------------------------------------------------------------------------
	protected override void UpdateCharAction()
	{
		// An inactive model skips the base update and all logic below.
		if (!m_k3DChar.Is3DCharActive()) {
			return;
		}

		base.UpdateCharAction();

		if (bBattleBoss && bBattleAreaMoving) {
			// 보스 전투참여에 의한 움직임
			if (m_kCharMove.IsAreaMoving() == false)
			{
				// Once the area move has finished, the battle starts unconditionally.
				GoToBattle();
			}
			else if (m_kCharMove.IsNextMove() == false) {
				// Between moves, battle starts only when the room holds enemies of this ally type
				// and the monster is either within a third of the map size of the room center (map
				// 60 gives 20 units) or under 10 units from its target.
				int enemycount = 0;
				float checkdistance = 10;
				GkBattleRoom pkBattleRoom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(nBattleAreaNum);
				if (pkBattleRoom != null) {
					enemycount = pkBattleRoom.GetEnemyCharCount(eAllyType);
					if (enemycount > 0) {
						// 전투룸까지 근접해서 오면 전투시작
						if (Vector3.Distance(GetCharPos(), pkBattleRoom.GetCenterPos()) < pkBattleRoom.GetMapSize()/3) {
							GoToBattle();
						}
						// 적에게 근접하면 전투시작
						else if (m_kCharMove.GetTargetDistance() < checkdistance) {
							GoToBattle();
						}
					}
				}
			}
		}
		else if (!bBattleStart && !m_kCharMove.IsMoving()) {
			// Two-phase timer: an unset time schedules a wander 5 to 15 seconds ahead, and
			// reaching it wanders and clears the schedule.
			if (fMoveWaitingTime < 1.0f) {
				fMoveWaitingTime = Time.time + UnityEngine.Random.Range(5f, 15f);
			}
			else if (fMoveWaitingTime <= Time.time) {
				SetRandomMove();
				fMoveWaitingTime = 0;
			}
		}

		// 몬스터 전투 표시
		if (fTargetNoticeTime > 0) {
			// Over the 3-second notice the model fade flips every 0.5 seconds; the fade timer is
			// not advanced once the notice ends.
			fTargetNoticeTime -= Time.deltaTime;
			// 공격대상 표시
			if (fNoticeFaceTime > 0) {
				fNoticeFaceTime -= Time.deltaTime;
				if (fNoticeFaceTime <= 0) {
					m_k3DChar.OnStartFade(bNoticeFadeStatus);
					fNoticeFaceTime = 0.5f;
					bNoticeFadeStatus = !bNoticeFadeStatus;
				}
			}
		}
	}

	//-----------------------------------------------------------------------------
	protected override void DieCharAction()
	{
		base.DieCharAction();
	}

	//-----------------------------------------------------------------------------
	public void SetMoveCenterPos(Vector3 center, float areasize)
	{
		kRandomMoveCenter = center;
		// Areas of 40 or less keep the previous size. Area 60 gives 28, so offsets span plus or
		// minus 11.2.
		if (areasize > 40f) {
			fMoveAreaSize = (areasize / 2f) - 2f;
		}
	}

	//-----------------------------------------------------------------------------
	public void SetSpawnPos(Vector3 center)
	{
		// Only battle scenes reposition; the spawn lands in a square of half-width
		// fMoveAreaSize/2.5 and keeps the center's height.
		if (!GkScene.IsBattleScene()) {
			return;
		}

		float areasize = fMoveAreaSize / 2.5f;
		float px = center.x + UnityEngine.Random.Range(-areasize, areasize);
		float py = center.y;
		float pz = center.z + UnityEngine.Random.Range(-areasize, areasize);
		SetCharPos(px, py, pz);
	}

	//-----------------------------------------------------------------------------
	public void SetRandMoveCount(Int32 addmovecount)
	{
		nRandMoveCount = addmovecount;
	}

	//-----------------------------------------------------------------------------
	public void SetRandomMove()
	{
		if (nRandMoveCount <= 0) {
			return;
		}

		if (IsCharATB(GAME.eCharATB.LISTATB_BATTLE_ROYAL_ITEM)) {
			// 죽는 로직으로 되어있어 이동을 안 시킨다.
			return;
		}

		Vector3 charpos = GetCharPos();

		// 타겟을 지정해서 이동하고자 하는 경우에는 타겟을 향하여 이동
		if (!GkScene.IsBattleScene() && m_kCharMove.GetTargetChar() != null) {
			MoveChar(charpos.x + 1f, charpos.y, charpos.z + 1f);
			return;
		}

		// 배틀존일 경우 움직임은 배틀존내에서 수행
		float areasize = fMoveAreaSize / 2.5f;

		Vector3 movepos = charpos;
		// Only x and z are randomized; height stays the current one.
		movepos.x = kRandomMoveCenter.x + UnityEngine.Random.Range(-areasize, areasize);
		movepos.z = kRandomMoveCenter.z + UnityEngine.Random.Range(-areasize, areasize);
		if (GkScene.IsBattleScene()) {
			// In battle the move goes through the battle character for nBattleID and is reported
			// with SendAICharPos; if none exists nothing moves, yet the count still drops.
			GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(nBattleID);
			if (pkBattleChar != null) {
				pkBattleChar.MoveChar(movepos.x, movepos.y, movepos.z);
				pkBattleChar.SendAICharPos(movepos, 0);
			}
		} else {
			MoveChar(movepos.x, movepos.y, movepos.z);
		}

		--nRandMoveCount;
	}

	//-----------------------------------------------------------------------------
	public void SetBattleStart(bool bStart)
	{
		bBattleStart = bStart;
	}

	//-----------------------------------------------------------------------------
	public void SetBattleBoss(bool bBoss)
	{
		bBattleBoss = bBoss;
	}

	//-----------------------------------------------------------------------------
	public void SetBattleMoving(bool bMoving)
	{
		bBattleAreaMoving = bMoving;
	}

	//-----------------------------------------------------------------------------
	public bool ISBattleMoving()
	{
		return bBattleAreaMoving;
	}

	//-----------------------------------------------------------------------------
	public void SetBattleAreaNum(int areanum)
	{
		nBattleAreaNum = areanum;
	}

	//-----------------------------------------------------------------------------
	public int GetBattleAreaNum()
	{
		return nBattleAreaNum;
	}

	//-----------------------------------------------------------------------------
	public void SetBattleID(int battleid)
	{
		nBattleID = battleid;
	}

	//-----------------------------------------------------------------------------
	public void SetAllyType(GAME.eBattleCharType allytype)
	{
		eAllyType = allytype;
	}

	//-----------------------------------------------------------------------------
	public void SetMonsterChangedHP(int maxhp)
	{
		// Max is raised first, then current HP is set to the same value, so the monster ends at
		// full health.
		m_kStatInfo.SetMaxHP(maxhp);
		SetChangeHP(maxhp);
	}

	//-----------------------------------------------------------------------------
	public void SetMonsterChangedMP(int maxmp)
	{
		m_kStatInfo.SetMaxMP(maxmp);
		SetChangeMP(maxmp);
	}

	//-----------------------------------------------------------------------------
	public void GoToBattle()
	{
		// Movement stops and the speed boost resets before the battle manager starts the battle
		// for this ID and area.
		m_kCharMove.MoveStop(true, true);
		m_kCharMove.SetIncreaseSpeed(0);
		TSingleton<GkBattleManager>.Instance.StartBattle(nBattleID, nBattleAreaNum);
		SetBattleMoving(false);

		GkMapAreaInfo pkMapAreaInfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfo(nBattleAreaNum);
		if (pkMapAreaInfo != null) {
			Vector3 movecenter = pkMapAreaInfo.GetCenterPos();
			// Passing the current size back re-halves it only if it is still over 40, e.g. 100
			// becomes 48 then 22.
			SetMoveCenterPos(movecenter, fMoveAreaSize);
		}
	}

	//-----------------------------------------------------------------------------
	public void SetChangeTarget()
	{
		if (!GkScene.IsBattleScene()) {
			return;
		}

		// The client-wide flag allows one pending target notice at a time; this class sets it but
		// never clears it.
		if (!TSingleton<GameClient>.Instance.IsEventOnChar()) {
			TSingleton<GkBattleManager>.Instance.SetReserveBattleTarget(nBattleID);
			fTargetNoticeTime = 3f;
			fNoticeFaceTime = 0.5f;
			bNoticeFadeStatus = true;
			TSingleton<GameClient>.Instance.SetEventOnChar(true);
		}
	}

	//-----------------------------------------------------------------------------
	public override void MouseEvent_Down()
	{
		// Clicks landing on UI are ignored so they don't select the monster.
		if (TSingleton<PrivaRa.GkUIManager>.Instance.IsPointerOverUIObject()) {
			return;
		}

		// 전투 설정
		SetChangeTarget();
	}

	//-----------------------------------------------------------------------------
	public override void TriggerEvent_Enter(int id)
	{
		// 적이 나에게 다가 왔을 때
		// 충돌이벤트가 발생될 시점에 접근하는 경우는 끼어들어서 전투가 될 수 있기 때문에 무시한다(자연스럽지 않다)
		if (bBattleStart) {
			return;
		}

		GkCharBase pkChar = TSingleton<GkCharManager>.Instance.GetChar(id);
		if (pkChar == null) {
			return;
		}

		// While acting and not itself boss-moving, an idle monster that touches this one is pushed
		// 5 units further along the line between them: this at the origin and the other at (3,0,4)
		// sends it to (6,0,8).
		if (UpdateStep == GkCharBase.eCharActionStep.CHARACTION) {
			if (!bBattleAreaMoving)
			{
				GkCharMonster pkMonster = pkChar as GkCharMonster;
				if (pkMonster != null) {
					// 아직 배틀지역으로 이동하지 않은 몬스터라면 움직이지 않은 몬스터를 이동시킨다
					if (!pkMonster.ISBattleMoving()) {
						Vector3 movepos = pkMonster.GetCharPos() - GetCharPos();
						movepos.Normalize();
						movepos = pkMonster.GetCharPos() + (movepos * 5f);
						pkMonster.MoveChar(movepos.x, movepos.y, movepos.z);

						if (GkScene.IsBattleScene()) {
							GkBattleChar pkBattleChar = TSingleton<GkBattleManager>.Instance.GetBattleChar(nBattleID);
							if (pkBattleChar != null) {
								// The position report uses this monster's battle ID with the other
								// monster's new target.
								pkBattleChar.SendAICharPos(movepos, 0);
							}
						}
					}
				}
			}
		}
		// 적이 죽어있는데 다가 왔다
		else if (pkChar.GetCharKindType() == GAME.eCharKindType.CKT_USER &&
				UpdateStep == GkCharBase.eCharActionStep.DIEACTION) {
			// A user touching a dead monster resets its death timer to 0.
			m_fDeadTime = 0;
		}
	}

	//-----------------------------------------------------------------------------
	// 몬스터가 가지고 있는 필드아이템 설정
	public bool GetRandomDropItem(ref int itemunique, ref int itemnum, float randomvalue)
	{
		if (!IsValidChar()) {
			return false;
		}
		if (m_pkMonsterInfo == null) {
			return false;
		}

		if (m_pkMonsterInfo.RDROPITEM <= 0) {
			return false;
		}

		// Values below 0.2 never drop, whatever the rate.
		if (randomvalue < 0.2f)
		{
			return false;
		}

		// The value is scaled to 0..10000 and drops when it plus RDROPRATE exceeds 10000: 0.95
		// gives 9500, so rate 600 drops and rate 500 does not.
		int nRange = (int)(randomvalue * 10000.0f);
		if (nRange + m_pkMonsterInfo.RDROPRATE <= 10000)
		{
			return false;
		}

		itemunique = m_pkMonsterInfo.RDROPITEM;
		// Count is 1..RDROPNUM inclusive; on any false return both refs keep their values.
		itemnum = UnityEngine.Random.Range(1, m_pkMonsterInfo.RDROPNUM + 1);
		return true;
	}
}
