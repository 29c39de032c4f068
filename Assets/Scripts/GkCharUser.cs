/*
 * Holds a player character's currency, equipment, buffs, skills and battle shortcut lists on top
 * of GkCharBase, and drives how that character looks and moves in village, dungeon and battle
 * scenes. Buff changes go through AddBuffInfo or DelBuffInfo, which call SetMaxHPMP; that first
 * calls CalcBuffRate to re-sum every valid buff into m_nBuffRate, and the new sums then feed the
 * HP, MP and weight formulas. Cash setters only bump a counter, and Update later pushes the totals
 * to the main system dialog once for the character whose ID is 1. When the 3D model is complete,
 * OnComplete3DChar adds the stair effect and race parts. OnReadyToAction then attaches the weapon
 * and name panel, spawns the soul monster and soul friend as separate characters tracked by ID,
 * and applies the age buff and buff effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GAME;
using ObvaTec;
using PrivaRa;
using SPSound;
using RenbeRia;
using SPPacket;
using TMPro;
using XftWeapon;

public class GkCharUser : GkCharBase
{
	/// <summary>
	/// Item type from GkItemManager that SetEquipInfo(itemunique, itemrank) treats as a weapon;
	/// only items of this type are stored in the weapon slot.
	/// </summary>
	private const int		WEAPON_ITEM_TYPE = 6;
	/// <summary>
	/// Level at or above which IsMaxLevel reports true, whatever the vocation.
	/// </summary>
	private const int		CHAR_LEVEL_MAX = 127;
	/// <summary>
	/// Buff ID that SetAgeBuff uses for its buff and GetMaxWeight looks up; AddBuffInfo matches on
	/// ID, so re-adding it updates the single entry instead of stacking a new one.
	/// </summary>
	private const int		AGE_BUFF_ID = 14;
	/// <summary>
	/// Map attribute mask passed to IsMapATB; MakeSoulFriend refuses to spawn a friend on a map
	/// that has it.
	/// </summary>
	private const long		MAPATB_PVPZONE = 16384L;

	/// <summary>
	/// Currency and key counts; the setters write here and the main system dialog reads it through
	/// GetCashInfo.
	/// </summary>
	private GkCharCashInfo		m_kCashInfo;
	private GkCharEquipInfo		m_kEquipInfo;
	private List<GkCharBuffInfo> m_kBuffList;
	/// <summary>
	/// Reused scratch object that server strings and the age buff are parsed into; AddBuffInfo
	/// copies from it with Set, so the same instance can be refilled on the next entry.
	/// </summary>
	private GkCharBuffInfo		kTempBuffInfo;
	private	List<GkCharSkillInfo> m_kSkillList;
	/// <summary>
	/// Scratch object for SetSkillInfo; each valid entry is copied into a new GkCharSkillInfo
	/// before it is added, so refilling this one does not change stored skills.
	/// </summary>
	private GkCharSkillInfo		kTempSkillInfo;

	/// <summary>
	/// Item uniques in battle shortcut order; CheckBattleUseItem sets a slot to 0 instead of
	/// removing it, so positions keep their meaning.
	/// </summary>
	private	List<int>	m_kBattleItemList;
	private	List<int>	m_kBattleSkillList;

	private int				m_nOPLEVEL;

	/// <summary>
	/// Countdown in seconds, not an absolute time; Update subtracts deltaTime and sends a validity
	/// packet when it drops below zero.
	/// </summary>
	private float			m_fLifeCheckTimer;

	private bool			m_bReadyAgeBuff;
	private int				m_nPlayAge;

	private int				m_nSoulFriendID;
	private int				m_nSoulMonID;
	/// <summary>
	/// Absolute Time.time at which Update next checks whether the soul monster buff still holds.
	/// </summary>
	private float			m_fSoulCheckTimer;

	private int				m_nVSTeam1;
	private int				m_nVSTeam2;
	private int				m_nVSTeam1Time;
	private int				m_nVSTeam2Time;

	/// <summary>
	/// Number of cash changes since the last dialog refresh; Update sends the totals once and
	/// resets it to 0, so many changes in one frame cause a single refresh.
	/// </summary>
	private int				m_nCashUpdateCount;

	private bool			bBattleStart;
	private bool			bBattleBoss;
	private bool			bBattleAreaMoving;
	private	int				nBattleAreaNum;
	private int				nBattleID;
	private	eBattleCharType	eAllyType;

	/// <summary>
	/// Per-category sums of every valid buff's rates, indexed by eBuffRateType; CalcBuffRate
	/// rebuilds it from scratch each time.
	/// </summary>
	private	int[]			m_nBuffRate;

	private	bool			bActiveWeaponTrail;
	/// <summary>
	/// Absolute Time.time after which Update turns the weapon trail off.
	/// </summary>
	private	float			fWeaponTrailTimer;

	private	Light			pkSpotUserLight;

	/// <summary>
	/// Allocates the containers once; Init only clears and resets them, so it can be called again
	/// to reuse the object without new allocations.
	/// </summary>
	public GkCharUser() : base()
	{
		m_kCashInfo = new GkCharCashInfo();
		m_kEquipInfo = new GkCharEquipInfo();
		m_kBuffList = new List<GkCharBuffInfo>();
		kTempBuffInfo = new GkCharBuffInfo();
		m_kSkillList = new List<GkCharSkillInfo>();
		kTempSkillInfo = new GkCharSkillInfo();
		m_kBattleItemList = new List<int>();
		m_kBattleSkillList = new List<int>();

		m_nBuffRate = new int[(int)eBuffRateType.MAX_BUFFRATE_NUM];
	}

	public override void Init()
	{
		base.Init();
		m_kCashInfo.Init();
		m_kEquipInfo.Init();
		m_kBuffList.Clear();
		kTempBuffInfo.Init();
		m_kSkillList.Clear();
		kTempSkillInfo.Init();

		m_eCharKindType = eCharKindType.CKT_USER;
		m_nOPLEVEL = 0;
		// Starts the first validity check ten seconds after init for characters whose ID is not 1.
		m_fLifeCheckTimer = 10.0f;
		m_bReadyAgeBuff = false;
		m_nPlayAge = 0;
		m_nSoulFriendID = 0;
		m_nSoulMonID = 0;
		m_fSoulCheckTimer = 0;
		m_nVSTeam1 = 0;
		m_nVSTeam2 = 0;
		m_nVSTeam1Time = 0;
		m_nVSTeam2Time = 0;
		m_nCashUpdateCount = 0;
		bBattleStart = false;
		bBattleBoss = false;
		bBattleAreaMoving = false;
		nBattleAreaNum = 0;
		nBattleID = 0;
		eAllyType = eBattleCharType.ALLY;
		pkSpotUserLight = null;

		// Buff sums must be zero before any buff is added, otherwise max HP and MP would include
		// rates from a previous use of this object.
		CleanBuffRate();
	}

	/// <summary>
	/// Stores age plus one, so an age of 0 becomes 1 and a stored 0 can mean "no age set", which
	/// SetAgeBuff checks before adding the age buff.
	/// </summary>
	public void SetPlayAge(int age)
	{
		m_nPlayAge = age + 1;
		SetAgeBuff();
	}

	public int GetPlayAge()
	{
		return m_nPlayAge;
	}

	public void SetOPLevel(int oplv)
	{
		m_nOPLEVEL = oplv;
	}

	public int GetOPLevel()
	{
		return m_nOPLEVEL;
	}

	/// <summary>
	/// A positive OP level prefixes the shown name with "[GM]"; GetPanelNameColor uses the same
	/// test to force the name colour to black.
	/// </summary>
	public string GetPanelCharName()
	{
		string strName = GetCharName();
		if (m_nOPLEVEL > 0)
		{
			strName = "[GM]" + strName;
		}
		return strName;
	}

	public string GetPanelNameColor()
	{
		if (m_nOPLEVEL > 0)
		{
			return "black";
		}
		return GetNameColor();
	}

	/// <summary>
	/// Setting keys through SetKeyInfo also bumps m_nCashUpdateCount, so the crystal, soulstone and
	/// gold written here reach the dialog on the next Update.
	/// </summary>
	public	void	SetCashInfo(int crystal, int soulstone, int goldcoin, int key1, int key2, int key3)
	{
		m_kCashInfo.m_nCrystal    = crystal;
		m_kCashInfo.m_nSoulstone  = soulstone;
		m_kCashInfo.m_nGoldcoin   = goldcoin;

		SetKeyInfo(key1, key2, key3);
	}

	/// <summary>
	/// Returns new minus old so callers can show the change; for example 100 held and 130 passed
	/// gives +30, and a drop gives a negative value.
	/// </summary>
	public	int		SetCrystal(int crystal)
	{
		int diff = crystal - m_kCashInfo.m_nCrystal;
		m_kCashInfo.m_nCrystal    = crystal;
		m_nCashUpdateCount ++;
		return	diff;
	}

	public	int		SetSoulstone(int soulstone)
	{
		int diff = soulstone - m_kCashInfo.m_nSoulstone;
		m_kCashInfo.m_nSoulstone  = soulstone;
		m_nCashUpdateCount ++;
		return	diff;
	}

	public	int		SetGoldcoin(int goldcoin)
	{
		int diff = goldcoin - m_kCashInfo.m_nGoldcoin;
		m_kCashInfo.m_nGoldcoin   = goldcoin;
		m_nCashUpdateCount ++;
		return	diff;
	}

	public	void	SetKeyInfo(int key1, int key2, int key3)
	{
		m_kCashInfo.m_nKey1 = key1;
		m_kCashInfo.m_nKey2 = key2;
		m_kCashInfo.m_nKey3 = key3;
		m_nCashUpdateCount ++;
	}

	public	GkCharCashInfo		GetCashInfo()
	{
		return	m_kCashInfo;
	}

	public	int		GetCrystal()
	{
		return m_kCashInfo.m_nCrystal;
	}

	public	int		GetSoulstone()
	{
		return m_kCashInfo.m_nSoulstone;
	}

	public	int		GetGoldcoin()
	{
		return m_kCashInfo.m_nGoldcoin;
	}

	/// <summary>
	/// Key types 1 to 3 map to the three stored counts; any other value returns 0.
	/// </summary>
	public	int		GetKeyCount(int keytype)
	{
		if (keytype == 1)
		{
			return m_kCashInfo.m_nKey1;
		}
		else if (keytype == 2)
		{
			return m_kCashInfo.m_nKey2;
		}
		else if (keytype == 3)
		{
			return m_kCashInfo.m_nKey3;
		}
		return 0;
	}

	/// <summary>
	/// Free stat points are the level minus the points already spent above the base: base sum plus
	/// vocation bonus is the starting total. Example: base plus bonus 50, current stats 70, level
	/// 25 gives 25 - (70 - 50) = 5; the result is clamped at 0 if more were spent than the level
	/// allows.
	/// </summary>
	public	int		GetAddStatCount()
	{
		int maxstatcount = m_pkCharKindInfo.BASESTR + m_pkCharKindInfo.BASEDEX + m_pkCharKindInfo.BASEPHY + m_pkCharKindInfo.BASEINT + m_pkCharKindInfo.BASELUC;
		maxstatcount += m_pkVocationInfo.ADDSTR + m_pkVocationInfo.ADDDEX + m_pkVocationInfo.ADDPHY + m_pkVocationInfo.ADDINT + m_pkVocationInfo.ADDLUC;

		int pickstat = m_kStatInfo.m_nSTR + m_kStatInfo.m_nDEX + m_kStatInfo.m_nPHY + m_kStatInfo.m_nINT + m_kStatInfo.m_nLUC;
		return Math.Max(0, GetCharLevel() - (pickstat - maxstatcount));
	}

	public override string		GetNameColor()
	{
		return m_pkVocationInfo.NAMECOLOR;
	}

	/// <summary>
	/// Each weapon type is allowed for exactly one race (sword human, shield dragon, bow elf, axe
	/// viking, hand wizard); unknown types and race mismatches return false.
	/// </summary>
	public bool	IsPossibleEquip(int weapontype)
	{
		switch (weapontype)
		{
		case (int)eWEAPON_TYPE.SWORD:		if (GetRaceType() == eCharRaceType.RACE_HUMAN) return true; break;
		case (int)eWEAPON_TYPE.SHIELD:		if (GetRaceType() == eCharRaceType.RACE_DRAGON) return true; break;
		case (int)eWEAPON_TYPE.BOW:			if (GetRaceType() == eCharRaceType.RACE_ELF) return true; break;
		case (int)eWEAPON_TYPE.AXE:			if (GetRaceType() == eCharRaceType.RACE_VIKING) return true; break;
		case (int)eWEAPON_TYPE.HAND:		if (GetRaceType() == eCharRaceType.RACE_WIZARD) return true; break;
		}
		return false;
	}

	/// <summary>
	/// Only items of WEAPON_ITEM_TYPE are stored, in the weapon slot; ChangeEquipItem runs in every
	/// case and redraws the weapon model from whatever slot data is already held.
	/// </summary>
	public	void	SetEquipInfo(int itemunique, int itemrank)
	{
		int itemtype = GkItemManager.Instance.GetItemType(itemunique);
		if (itemtype == WEAPON_ITEM_TYPE)
		{
			SetEquipInfo((int)eCharEquipType.EQUIP_WEAPON, itemunique, itemrank);
		}
		ChangeEquipItem();
	}

	public	void	SetEquipInfo(int equiptype, int itemunique, int itemrank)
	{
		// Slot indices outside the equip type range are ignored, so nothing is written and max HP
		// and MP are not recalculated.
		if (equiptype < 0 || equiptype >= (int)eCharEquipType.MAX_EQUIPTYPE)
		{
			return;
		}
		m_kEquipInfo.m_nItemUnique[equiptype] = itemunique;
		m_kEquipInfo.m_nItemRank[equiptype] = itemrank;

		// Equipment adds flat HP and MP, so the maxima are recomputed right after any slot
		// changes.
		SetMaxHPMP();
	}

	public	GkCharEquipInfo	GetEquipInfo()
	{
		return	m_kEquipInfo;
	}

	public	int		GetMaxSTR()
	{
		return	m_pkVocationInfo.MAXSTR;
	}

	public	int		GetMaxDEX()
	{
		return	m_pkVocationInfo.MAXDEX;
	}

	public	int		GetMaxPHY()
	{
		return	m_pkVocationInfo.MAXPHY;
	}

	public	int		GetMaxINT()
	{
		return	m_pkVocationInfo.MAXINT;
	}

	public	int		GetMaxLUC()
	{
		return	m_pkVocationInfo.MAXLUC;
	}

	public override	void	SetMaxHPMP()
	{
		// Buff sums are refreshed first because the HP and MP rate terms below read m_nBuffRate.
		CalcBuffRate();

		// HP
		int maxhp = GetPHY() * 50 * 70/100;
		// Integer math multiplies before dividing, so truncation happens once per term. Example
		// with PHY 40, INT 20, LUC 10, level 30 and no extra HP: 1400 + 300 + 50 + 150 = 1900; a
		// 10% HP buff adds 190, making 2090 before equipment and the vocation cap.
		maxhp += GetINT() * 50 * 30/100;
		maxhp += GetLUC() * 50 * 10/100;
		maxhp += m_kStatInfo.m_nAddHP + GetCharLevel() * 50 / 10;
		maxhp += maxhp * GetBuffHPRate() / 100;
		maxhp += m_kEquipInfo.GetEquipAddHP();
		maxhp = Math.Min(m_pkVocationInfo.MAXHP, maxhp);
		m_kStatInfo.SetMaxHP(maxhp);
		// Lowering the maximum, for example when a buff ends, would otherwise leave current HP
		// above it, so it is cut down to the new cap.
		if (GetHP() > GetMaxHP())
		{
			SetChangeHP(GetMaxHP());
		}
		// MP
		int maxmp = GetINT() * 25 * 70/100;
		// Same shape as HP with weights swapped toward INT. With INT 20, PHY 40, LUC 10 and level
		// 30: 350 + 300 + 25 + 75 = 750.
		maxmp += GetPHY() * 25 * 30/100;
		maxmp += GetLUC() * 25 * 10/100;
		maxmp += m_kStatInfo.m_nAddMP + GetCharLevel() * 25 / 10;
		maxmp += maxmp * GetBuffMPRate() / 100;
		maxmp += m_kEquipInfo.GetEquipAddMP();
		// The race bonus is applied after buffs and equipment but before the vocation cap; for an
		// elf, 750 becomes 750 + 60 = 810.
		if (m_eRaceType == eCharRaceType.RACE_ELF)
		{
			maxmp += maxmp * 8 / 100;
		}
		else if (m_eRaceType == eCharRaceType.RACE_DRAGON)
		{
			maxmp += maxmp * 6 / 100;
		}
		else if (m_eRaceType == eCharRaceType.RACE_WIZARD)
		{
			maxmp += maxmp * 12 / 100;
		}
		maxmp = Math.Min(m_pkVocationInfo.MAXMP, maxmp);
		m_kStatInfo.SetMaxMP(maxmp);
		if (GetMP() > GetMaxMP())
		{
			SetChangeMP(GetMaxMP());
		}
	}

	public	int		GetEquipAttack()
	{
		return m_kEquipInfo.GetEquipAddAttack();
	}

	public	int		GetEquipDefense()
	{
		return m_kEquipInfo.GetEquipAddDefense();
	}

	public	int		GetEquipSkillPower()
	{
		return m_kEquipInfo.GetEquipAddSkillPower();
	}

	public	int		GetEquipMagicDefense()
	{
		return m_kEquipInfo.GetEquipAddMagicDefense();
	}

	public	int		GetEquipCriticalRate()
	{
		return m_kEquipInfo.GetEquipCriticalRate();
	}

	public	float	GetEquipAttackAddRange()
	{
		return m_kEquipInfo.GetEquipAddRange();
	}

	public	float	GetEquipAttackReduceInterval()
	{
		return m_kEquipInfo.GetEquipReduceInterval();
	}

	public	int		GetWeaponLevel()
	{
		return m_kEquipInfo.GetWeaponLevel();
	}

	public	void	RequestFollowCharPos(int charunique)
	{
		// Non-positive uniques return early; any other value also returns without doing anything
		// further.
		if (charunique <= 0) return;
	}

	public	override	void	Update()
	{
		base.Update();
		// Checks about once a second; if the soul monster buff has ended or been removed,
		// GetSoulMonsterKind returns 0 and the summoned monster is deleted at once.
		if (m_nSoulMonID > 0 && Time.time - m_fSoulCheckTimer > 0.0f)
		{
			if (GetSoulMonsterKind() <= 0)
			{
				DeleteSoulMonster(true);
			}
			m_fSoulCheckTimer = Time.time + 1.0f;
		}

		// Only the character whose ID is 1 pushes cash changes to the main system dialog; the
		// counter is reset even when the dialog is missing, so those changes are not sent later.
		if (GetID() == 1)
		{
			if (m_nCashUpdateCount > 0)
			{
				MainSystemDlg dlg = GkUIManager.Instance.GetMainSystemDlg();
				if (dlg != null)
				{
					dlg.UpdateCashInfo(GetCashInfo());
				}
				m_nCashUpdateCount = 0;
			}
		}
		else
		{
			// Other characters that are not soul friends ask the server every ten seconds whether
			// they are still valid; soul friends are skipped because SetSoulFriend gives them a
			// non-zero m_nSoulFriendID.
			if (m_nSoulFriendID == 0)
			{
				m_fLifeCheckTimer -= Time.deltaTime;
				if (m_fLifeCheckTimer < 0.0f)
				{
					SOCKET_OTHERUSER_CHECKVALID_REQ kSend = new SOCKET_OTHERUSER_CHECKVALID_REQ();
					kSend.charid = GetCharID();
					kSend.charunique = GetCharUnique();
					GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_OTHERUSER_CHECKVALID_REQ, kSend);
					m_fLifeCheckTimer = 10.0f;
				}
			}
		}

		// Ends a trail started by SetWeaponTrail once its lifetime has passed.
		if (bActiveWeaponTrail && Time.time - fWeaponTrailTimer > 0.0f)
		{
			SetWeaponTrail(false, 0);
		}
	}

	/// <summary>
	/// Runs once the 3D model exists; the battle ID and ally side are handed to the model only in
	/// battle scenes.
	/// </summary>
	protected	override	void	OnComplete3DChar()
	{
		GameObject chargo = m_k3DChar.GetRootGameObject();
		if (chargo == null) return;

		if (GkScene.IsBattleScene())
		{
			m_k3DChar.SetEventBattleID(nBattleID);
			m_k3DChar.SetEventBattleAlly(eAllyType);
		}

		chargo.transform.localPosition = Vector3.zero;

		eEffectType effecttype = eEffectType.EFFECT_FAKESHADOW;
		int grade = GetVocGrade();
		// An OP level above 1 raises the effect grade to at least DRAGON_SILVER, so such
		// characters always get a graded stair effect.
		if (GetOPLevel() > 1)
		{
			grade = Math.Max((int)eVocGradeType.DRAGON_SILVER, grade);
		}
		if (grade > (int)eVocGradeType.NORMAL)
		{
			// Stair effects are laid out in eEffectType as consecutive values from EFFECT_FAKESHADOW,
			// offset by grade.
			effecttype = (eEffectType)((int)eEffectType.EFFECT_FAKESHADOW + grade);
		}

		// Effect size follows the model's width: a bound of 0.9 gives 0.5, and in battle the 0.6
		// factor makes it 0.3.
		float scale = GetCharBoundX() / 1.8f;
		float effectscale = 1.0f;
		Vector3 pos = m_k3DChar.GetBottomPosition();
		pos += Vector3.up * 0.05f;
		if (GkScene.IsBattleScene())
		{
			effectscale = 0.6f;

			// In battle a spotlight prefab is attached to the model; its Light is kept so
			// SetSpotLightColor can tint it later.
			GameObject lightobj = GameObject.Instantiate(Resources.Load("Prefabs/UserLight") as GameObject) as GameObject;
			pkSpotUserLight = lightobj.GetComponentInChildren<Light>();
			lightobj.transform.parent = chargo.transform;
			lightobj.transform.localPosition = Vector3.zero;
			lightobj.transform.localScale *= 2.0f;
		}
		else if (GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE))
		{
			pos += Vector3.down * 0.05f;
			effectscale = 0.5f;
		}
		GameObject staireffect = TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(effecttype, chargo, pos, scale * effectscale);
		if (staireffect != null && GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE))
		{
			staireffect.transform.Rotate(Vector3.right, 12, Space.Self);
		}

		// Outside the village, characters below level 10 get an extra effect just above the name
		// position.
		if (!GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE) && GetCharLevel() < 10)
		{
			Vector3 npcpos = m_k3DChar.GetNamePosition();
			npcpos.y += 0.06f;
			TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.EFFECT_NEW, chargo, npcpos, effectscale);
		}

		SetRaceShape();

		SetAnimation(eCharAniType.Stay1);
	}

	/// <summary>
	/// Chooses the object list for the grade (NORMAL uses LV1, ENHANCE uses LV2, any other grade
	/// uses LV3). Every skinned mesh whose GameObject name is in that list is activated and every
	/// other one is deactivated, so the list names the parts that stay visible. A list shorter than
	/// two characters leaves all meshes as they are.
	/// </summary>
	private	void	SetRaceShape()
	{
		if (m_pkRaceInfo == null) return;

		GameObject chargo = m_k3DChar.GetRootGameObject();
		if (chargo == null) return;

		int grade = GetVocGrade();
		string hideparts = string.Empty;
		if (grade == (int)eVocGradeType.NORMAL)
		{
			hideparts = m_pkRaceInfo.LV1OBJECT;
		}
		else if (grade == (int)eVocGradeType.ENHANCE)
		{
			hideparts = m_pkRaceInfo.LV2OBJECT;
		}
		else
		{
			hideparts = m_pkRaceInfo.LV3OBJECT;
		}
		if (hideparts.Length < 2) return;

		// Empty pieces between separators are dropped, so doubled separators do not produce a
		// blank name.
		string[] hideobj = hideparts.Split(CharDefine.RewardSeperator, StringSplitOptions.RemoveEmptyEntries);

		bool activeobj = false;
		SkinnedMeshRenderer[] arrayobj = chargo.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < arrayobj.Length; ++i)
		{
			activeobj = false;
			for (int j = 0; j < hideobj.Length; ++j)
			{
				if (arrayobj[i].gameObject.name == hideobj[j])
				{
					activeobj = true;
					break;
				}
			}
			arrayobj[i].gameObject.SetActive(activeobj);
		}
	}

	/// <summary>
	/// Runs when the character can act: the weapon and name panel need the model ready, which
	/// IsReadyCharAction checks inside ChangeEquipItem.
	/// </summary>
	protected	override	void	OnReadyToAction()
	{
		base.OnReadyToAction();

		ChangeEquipItem();
		UpdateCharNameObject();

		// collider
		CapsuleCollider cc = m_k3DChar.GetPickingCollider();
		if (cc != null) cc.isTrigger = true;

		// Teleport effect, sound and companions appear only in the tree of life, dungeon and
		// village scenes.
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE) ||
			GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON) ||
			GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE))
		{
			// effect
			TSingleton<GkEffectManager>.Instance.AddEffect(eEffectType.EFFECT_GENERATE2, GetCharPos());
			TSingleton<GkSoundManager>.Instance.MakeSound(eAudioType.SFX, "SFX_TELEPORT");

			// The soul friend is spawned only for the character whose ID is 1 in story battle
			// mode; MakeSoulFriend adds its own dungeon and PVP checks.
			if (GetID() == 1 && GkBattleManager.BattleMode == eBattleMode.STORY)
			{
				MakeSoulFriend();
			}

			MakeSoulMonster();
		}

		// The age buff is added before SetMaxHPMP so its rates count in the maxima, and
		// SetBuffEffect runs last so its effects match the final buff sums.
		SetAgeBuff();
		SetMaxHPMP();
		SetBuffEffect();

		m_kCharMove.MoveStop(true, false);
	}

	/// <summary>
	/// Rebuilds the weapon model from the weapon slot and does nothing until the character is ready
	/// to act.
	/// </summary>
	public	void	ChangeEquipItem()
	{
		if (IsReadyCharAction() == false) return;

		int itemunique = m_kEquipInfo.GetEquipItemUnique(eCharEquipType.EQUIP_WEAPON);
		// With no weapon equipped, the race's gift weapon is shown instead.
		if (itemunique <= 0)
		{
			itemunique = m_pkRaceInfo.GIFTWEAPON;
		}

		ITEM_INFO itemdata = TSingleton<GkGameDataManager>.Instance.GetItemInfo(itemunique.ToString());
		if (itemdata != null)
		{
			GameObject go = GkBundleManager.Instance.LoadWeapon(itemdata.BUNDLENAME);
            
			if (go != null)
			{
				Vector3 disguise = Vector3.zero;

				// Outside battle, human and dragon weapons are lowered by half or a quarter of the
				// bundle scale; for a scale of 1.0 that is 0.5 or 0.25 units, and other races get
				// no offset.
				if (GkScene.IsBattleScene() == false)
				{
					switch (GetRaceType())
					{
					case eCharRaceType.RACE_HUMAN:
						disguise = Vector3.down * (itemdata.BUNDLESCALE/2);
						break;
					case eCharRaceType.RACE_DRAGON:
						disguise = Vector3.down * (itemdata.BUNDLESCALE/4);
						break;
					}
				}
				
				XWeaponTrail[] arraylist = go.GetComponentsInChildren<XWeaponTrail>();
            foreach (var item in arraylist)
{
    if (GkPlatform.IsEditor) SPUtil.SetEditorShaderConvert(item.MyMaterial);

    // Weapons whose NUMPARAM1 is 2 get a shorter, coarser trail (4 frames, granularity 20); all
    // others use 8 and 30.
    if (itemdata.NUMPARAM1 == 2) 
			{
        item.MaxFrame = 4; 
        item.Granularity = 20;
    } 
			else 
			{
        item.MaxFrame = 8;
        item.Granularity = 30;
    }
}

				Transform dummy = m_k3DChar.GetWeaponDummy1();
				if (dummy != null)
				{
					// Existing children are removed first so that calling this again replaces the
					// weapon instead of stacking another copy.
					SPUtil.DeleteChildAll(dummy);
					go.transform.SetParent(dummy, false);
					go.transform.localPosition = disguise;
					go.transform.localScale = Vector3.one * itemdata.BUNDLESCALE;
				}
				Transform dummyright = m_k3DChar.GetWeaponDummy2();
				if (dummyright != null)
				{
					SPUtil.DeleteChildAll(dummyright);
					// With only the second dummy present it takes the original object; with both
					// present it takes a clone, and the original stays on the first dummy.
					if (dummy == null)
					{
						go.transform.SetParent(dummyright, false);
						go.transform.localPosition = disguise;
						go.transform.localScale = Vector3.one * itemdata.BUNDLESCALE;
					}
					else
					{
						GameObject go2 = GameObject.Instantiate(go, dummyright) as GameObject;
						go.transform.localPosition = disguise;
						go2.transform.localScale = Vector3.one * itemdata.BUNDLESCALE;
					}
				}
				// A freshly attached weapon starts with its trail off.
				SetWeaponTrail(false, 0);
			}
		}
	}

	/// <summary>
	/// Activates or deactivates trails on both weapon dummies and records when to stop; Update
	/// turns them off once Time.time passes Time.time + lifetime. Passing false with 0 stops them
	/// at once.
	/// </summary>
	public	void	SetWeaponTrail(bool bActive, float lifetime)
	{
		bActiveWeaponTrail = bActive;
		fWeaponTrailTimer = Time.time + lifetime;

		if (bActive)
		{
			SetActiveWeaponTrail(m_k3DChar.GetWeaponDummy1());
			SetActiveWeaponTrail(m_k3DChar.GetWeaponDummy2());
		}
		else
		{
			SetDeactiveWeaponTrail(m_k3DChar.GetWeaponDummy1());
			SetDeactiveWeaponTrail(m_k3DChar.GetWeaponDummy2());
		}
	}

	private	void	SetActiveWeaponTrail(Transform dummy)
	{
		if (dummy != null)
		{
			// Passing true finds trails on inactive children too, so a weapon object that is
			// hidden still has its trail switched.
			XWeaponTrail[] weaponlist = dummy.GetComponentsInChildren<XWeaponTrail>(true);
			foreach (var item in weaponlist)
			{
				item.Activate();
			}
		}
	}

	private	void	SetDeactiveWeaponTrail(Transform dummy)
	{
		if (dummy != null)
		{
			XWeaponTrail[] weaponlist = dummy.GetComponentsInChildren<XWeaponTrail>(true);
			foreach (var item in weaponlist)
			{
				item.Deactivate();
			}
		}
	}

	/// <summary>
	/// Runs only when the character can act and the client is not in optimize mode, and only draws
	/// anything in the tree of life scene.
	/// </summary>
	private	void	SetBuffEffect()
	{
		if (IsReadyCharAction() == false) return;
		if (TSingleton<GameClient>.Instance.IsOptimize()) return;

		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE))
		{
			int skillid = 0;
			SKILL_INFO skillinfo = null;
			foreach (var item in m_kBuffList)
			{
				skillid = item.GetSkillID();
				// Buffs with no skill, or a skill missing from game data, are skipped; the others
				// get the effect for their skill's damage type.
				if (skillid <= 0) continue;

				skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
				if (skillinfo == null) continue;

				AttachBuffEffect((eBattleDamageType)skillinfo.DAMAGETYPE);
			}

			// Summed buff rates of 30 or more add a rising attack or defense effect under the
			// feet; the two checks are independent, so both can show.
			if (GetBuffAttackRate() >= 30)
			{
				Vector3 pos = m_k3DChar.GetBottomPosition();
				pos.y -= 0.2f;
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.EFFECT_RISINGATTACK, m_k3DChar.GetRootGameObject(), pos, 1.0f);
			}

			if (GetBuffDefenseRate() >= 30)
			{
				Vector3 pos = m_k3DChar.GetBottomPosition();
				pos.y -= 0.1f;
				TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.EFFECT_RISINGDEFENSE, m_k3DChar.GetRootGameObject(), pos, 1.0f);
			}
		}
	}

	/// <summary>
	/// Maps six passive damage types to their effects on the model root; any other type adds
	/// nothing.
	/// </summary>
	private void AttachBuffEffect(eBattleDamageType dmgtype)
	{
        switch (dmgtype)
        {
            case eBattleDamageType.SKILL_GIGANTIC:
                GameObject skillResource4 = Get3DChar().GetRootGameObject();
                TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.PASSIVE_SKILL_GIGANTIC, skillResource4, Vector3.zero, 1.0f);
                break;
            case eBattleDamageType.SKILL_BARRIER:
                GameObject skillResource5 = Get3DChar().GetRootGameObject();
                TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.PASSIVE_SKILL_BARRIER, skillResource5, Vector3.zero, 1.0f);
                break;
            case eBattleDamageType.SKILL_UNDERSTANDING:
                GameObject skillResource6 = Get3DChar().GetRootGameObject();
                TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.PASSIVE_SKILL_UNDERSTANDING_2, skillResource6, Vector3.zero, 1.0f);
                break;
            case eBattleDamageType.SKILL_TACTICS:
                GameObject skillResource7 = Get3DChar().GetRootGameObject();
                TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.PASSIVE_SKILL_TACTICS, skillResource7, Vector3.zero, 1.0f);
                break;
            case eBattleDamageType.SKILL_SHIELD:
                GameObject skillResource8 = Get3DChar().GetRootGameObject();
                TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.PASSIVE_SKILL_SHIELD, skillResource8, Vector3.zero, 1.0f);
                break;       
            case eBattleDamageType.SKILL_SMITE:
                GameObject skillResource9 = Get3DChar().GetRootGameObject();
                TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.PASSIVE_SKILL_SMITE, skillResource9, Vector3.zero, 1.0f);
                break;
        }
	}

	public	void	SetSpotLightColor(Color lightColor)
	{
		if (pkSpotUserLight == null) return;

		pkSpotUserLight.color = lightColor;
	}

	public	override	void	CompleteCharInfo()
	{
		if (m_pkCharKindInfo == null) return;
	}

	/// <summary>
	/// Does nothing while the model is inactive, not even the base update.
	/// </summary>
	protected	override	void	UpdateCharAction()
	{
		if (m_k3DChar.Is3DCharActive() == false)
		{
			return;
		}

		base.UpdateCharAction();

		// target moving
		if (GetID() > 1 && bBattleBoss && bBattleAreaMoving)
		{
			// Starts the battle once the area move has finished; otherwise, when no further move
			// is queued, it checks whether the room is close enough.
			if (m_kCharMove.IsAreaMoving() == false)
			{
				GoToBattle();
			}
			else if (m_kCharMove.IsNextMove() == false)
			{
				int enemycount = 0;
				float distance = 10.0f;
				GkBattleRoom battleroom = TSingleton<GkBattleManager>.Instance.GetBattleRoom(nBattleAreaNum);
				if (battleroom != null)
				{
					enemycount = battleroom.GetEnemyCharCount(eAllyType);
					if (enemycount > 0)
					{
						// With enemies present the battle starts if the character is within a
						// third of the map size of the room centre, or within 10 units of its move
						// target. Example: map size 30 gives a radius of 10.
						if (Vector3.Distance(GetCharPos(), battleroom.GetCenterPos()) < battleroom.GetMapSize() / 3.0f)
						{
							GoToBattle();
						}
						else if (m_kCharMove.GetTargetDistance() < distance)
						{
							GoToBattle();
						}
					}
				}
			}
		}
	}

	public	void	SetBattleStart(bool bStart)
	{
		bBattleStart = bStart;
	}

	public	void	SetBattleBoss(bool bBoss)
	{
		bBattleBoss = bBoss;
	}

	public	void	SetBattleMoving(bool bMoving)
	{
		bBattleAreaMoving = bMoving;
	}

	public	bool	ISBattleMoving()
	{
		return	bBattleAreaMoving;
	}

	public	void	SetBattleAreaNum(int areanum)
	{
		nBattleAreaNum = areanum;
	}

	public	int		GetBattleAreaNum()
	{
		return	nBattleAreaNum;
	}

	public	void	SetBattleID(int battleid)
	{
		nBattleID = battleid;
	}

	public	void	SetAllyType(eBattleCharType allytype)
	{
		eAllyType = allytype;
	}

	/// <summary>
	/// Stops and zeroes extra speed before the battle starts; clearing the moving flag afterwards
	/// keeps UpdateCharAction from calling this again each frame.
	/// </summary>
	public	void	GoToBattle()
	{
		m_kCharMove.MoveStop(true, true);
		m_kCharMove.SetIncreaseSpeed(0.0f);
		GkBattleManager.Instance.StartBattle(nBattleID, nBattleAreaNum);
		SetBattleMoving(false);
	}

	public	void	MoveStartToTarget(Vector3 tpos)
	{
		// Raises the marker 0.2 units so the move effect shows above the ground; the character is
		// sent to that raised point as well.
		tpos.y += 0.2f;
		TSingleton<GkEffectManager>.Instance.AddEffect(eEffectType.EFFECT_MOVEMARK, tpos);
		m_kCharMove.MoveTo(tpos.x, tpos.y, tpos.z);
	}

	/// <summary>
	/// Reports max level at level 127 or when the vocation is marked ISENHANCE, so enhance
	/// vocations count as capped at any level.
	/// </summary>
	public	bool	IsMaxLevel()
	{
		if (m_kStatInfo.m_nLevel >= CHAR_LEVEL_MAX)
		{
			return true;
		}
		if (m_pkVocationInfo != null)
		{
			if (m_pkVocationInfo.ISENHANCE == 1) return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false at max level because GetNextLevelExp gives 0 there; otherwise true when
	/// current plus gained exp reaches the next level's requirement.
	/// </summary>
	public	bool	IsLevelUpExp(long exp)
	{
		long curexp = GetCurrentExp() + exp;
		long nextexp = GetNextLevelExp();
		if (nextexp == 0) return false;
		if (curexp < nextexp) return false;
		return true;
	}

	/// <summary>
	/// Returns the change, new minus old; for example 500 held and 800 set returns 300.
	/// </summary>
	public	long	SetCurrentExp(long newexp)
	{
		long diffexp = m_kStatInfo.m_nEXP;
		m_kStatInfo.m_nEXP = newexp;
		return	newexp - diffexp;
	}

	public	long	GetCurrentExp()
	{
		return m_kStatInfo.m_nEXP;
	}

	/// <summary>
	/// Exp required for the current level, looked up in the exp table with the level as a string
	/// key; a missing entry gives 0.
	/// </summary>
	public	long	GetCurrentLevelExp()
	{
		CHAR_EXPINFO expdata = TSingleton<GkGameDataManager>.Instance.GetCharExpInfo(m_kStatInfo.m_nLevel.ToString());
		if (expdata == null)
		{
			return 0;
		}
		return expdata.NEEDEXP;
	}

	public	long	GetNextLevelExp()
	{
		if (IsMaxLevel())
		{
			return 0;
		}
		CHAR_EXPINFO expdata = TSingleton<GkGameDataManager>.Instance.GetCharExpInfo((m_kStatInfo.m_nLevel + 1).ToString());
		if (expdata == null)
		{
			return 0;
		}
		return expdata.NEEDEXP;
	}

	/// <summary>
	/// Only meaningful at max level; below it this returns 0.
	/// </summary>
	public	long	GetEnhanceExp()
	{
		if (IsMaxLevel() == false) return 0;
		return	m_pkVocationInfo.ENHANCEEXP;
	}

	/// <summary>
	/// Returns -1 below max level and 0 when the vocation names no next grade that exists in game
	/// data, so callers can tell the two apart.
	/// </summary>
	public	long	GetNextGradeExp()
	{
		if (IsMaxLevel() == false) return -1;
		CHAR_VOCATIONINFO nextvoc = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(m_pkVocationInfo.NEXTGRADE);
		if (nextvoc != null)
		{
			return nextvoc.GRADEEXP;
		}
		return 0;
	}

	/// <summary>
	/// Fraction of progress between this level's threshold and the next: level exp 1000, next 2000
	/// and current 1500 give 0.5. The result is clamped to 0.01 to 1.0, so a just-levelled bar
	/// still shows, and max level always shows full.
	/// </summary>
	public	float	GetPercentExpForNext()
	{
		if (IsMaxLevel())
		{
			return 1.0f;
		}
		else
		{
			float currentexp = (float) GetCurrentLevelExp();
			float nextexp = (float) GetNextLevelExp();
			float curExp = (float) GetCurrentExp();
			return	Mathf.Min(1.0f, Mathf.Max(0.01f, (curExp - currentexp) / (nextexp - currentexp)));
		}
	}

	public	long	GetNeedExpForNext()
	{
		return	GetNextLevelExp() - GetCurrentLevelExp();
	}

	/// <summary>
	/// Grade in the hundreds plus the level rounded down to tens: grade 2 at level 47 gives 240.
	/// </summary>
	public	int		GetFightLevelBase()
	{
		return GetVocGrade() * 100 + GetCharLevel()/10*10;
	}

	public	void	UpdateCharNameObject()
	{
		if (GkScene.IsBattleScene() == false)
		{
			m_k3DChar.SetNamePanelInfo(GetCharVocation(), GetPanelCharName(), GetCharLevel(), GetCharCountryCode(), GetPanelNameColor());
		}
		else
		{
			// In battle the HP bar is hidden for the character whose ID is 1 and on the result
			// screen; every other character shows HP, MP and name.
			if (GetID() == 1 || GkBattleManager.BattleMode == eBattleMode.RESULT)
			{
				m_k3DChar.SetHPBarControl(false);
			}
			else
			{
				m_k3DChar.SetCharHPBar(GetMaxHP(), GetHP(), GetMaxMP(), GetMP(), 0, GetPanelCharName(), GetCharLevel(), GetPanelNameColor());
			}
		}
	}

	/// <summary>
	/// Writes level, exp, HP and MP straight into the stats without recalculating max HP and MP;
	/// gold goes through SetGoldcoin, so the cash counter is bumped too.
	/// </summary>
	public	void	SetRewardResult(int charlevel, long charexp, int charhp, int charmp, int goldcoin)
	{
		m_kStatInfo.m_nLevel = charlevel;
		m_kStatInfo.m_nEXP = charexp;
		m_kStatInfo.m_nHP = charhp;
		m_kStatInfo.m_nMP = charmp;
		SetGoldcoin(goldcoin);

		MainSystemDlg dlg = GkUIManager.Instance.GetMainSystemDlg();
		if (dlg != null)
		{
			dlg.SetMyCharVocation(GetCharVocation(), GetCharLevel());
			dlg.SetMyHPBar(charhp, GetMaxHP());
			dlg.SetMyMPBar(charmp, GetMaxMP());
			dlg.SetMyExpBar(GetCurrentExp(), GetPercentExpForNext());
		}
	}

	/// <summary>
	/// Each separated entry is parsed into the scratch buff and added only if SetBuffData accepts
	/// it; entries are added on top of the current list rather than replacing it.
	/// </summary>
	public	void	SetBuffInfo(string buffinfo)
	{
		if (buffinfo == null) return;
		if (buffinfo.Length <= 0) return;

		string[] arraylist = buffinfo.Split(CharDefine.ServerInfoSeperator, StringSplitOptions.None);
		if (arraylist.Length <= 0) return;

		for (int i = 0; i < arraylist.Length; ++i)
		{
			bool bvalid = kTempBuffInfo.SetBuffData(arraylist[i]);
			if (bvalid)
			{
				AddBuffInfo(kTempBuffInfo);
			}
		}
		CalcBuffRate();
	}

	/// <summary>
	/// Replaces the list with the same object references as the source, so changes to an entry show
	/// in both lists.
	/// </summary>
	public	void	CopyBuffInfo(List<GkCharBuffInfo> bufflist)
	{
		if (bufflist == null) return;
		m_kBuffList.Clear();
		for (int i = 0; i < bufflist.Count; ++i)
		{
			m_kBuffList.Add(bufflist[i]);
		}
	}

	public	void	DelBuffInfo(int buffid)
	{
		for (int i = 0; i < m_kBuffList.Count; ++i)
		{
			if (m_kBuffList[i].m_nBuffID == buffid)
			{
				m_kBuffList.RemoveAt(i);
			}
		}
		// Recomputes buff sums and maxima so the removed buff's rates stop counting.
		SetMaxHPMP();
	}

	public	void	AddBuffInfo(GkCharBuffInfo buffinfo)
	{
		// A buff that has already expired is not stored; any entry with its ID is removed instead.
		if (buffinfo.IsExpiredTime())
		{
			DelBuffInfo(buffinfo.m_nBuffID);
			return;
		}

		bool bFind = false;
		// Every entry with the same ID is overwritten in place; only an unknown ID gets a new
		// entry, which is a copy, so the caller's object can be reused.
		foreach (var each in m_kBuffList)
		{
			if (each.m_nBuffID == buffinfo.m_nBuffID)
			{
				each.Set(buffinfo);
				bFind = true;
			}
		}
		if (bFind == false)
		{
			GkCharBuffInfo buffnew = new GkCharBuffInfo();
			buffnew.Set(buffinfo);
			m_kBuffList.Add(buffnew);
		}
		SetMaxHPMP();

		// A new soul monster buff replaces the current soul monster; a new one is spawned at once
		// only in the tree of life while the character is in action status, and the other scenes
		// spawn it in OnReadyToAction.
		if (buffinfo.GetBuffKind() == (int)eBuffKind.BUFFKIND_SOULMON)
		{
			if (m_nSoulMonID > 0)
			{
				DeleteSoulMonster(true);
			}
			if (GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE) && IsCharActionStatus())
			{
				MakeSoulMonster();
			}
		}

		// In the tree of life the buff's skill effect is added to this character and to its soul
		// monster, if one exists.
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE))
		{
			int skillid = buffinfo.GetSkillID();
			if (skillid > 0)
			{
				SKILL_INFO skillinfo = TSingleton<GkGameDataManager>.Instance.GetSkillInfo(skillid.ToString());
				if (skillinfo != null)
				{
					AttachBuffEffect((eBattleDamageType)skillinfo.DAMAGETYPE);
					if (m_nSoulMonID > 0)
					{
						GkCharMonster charsoul = TSingleton<GkCharManager>.Instance.GetChar(m_nSoulMonID) as GkCharMonster;
						if (charsoul != null)
						{
							charsoul.AttachBuffEffect((eBattleDamageType)skillinfo.DAMAGETYPE);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a buff that never expires for the stored play age, if game data maps that age to a buff
	/// type; it returns early while no age is stored or the ready flag is set.
	/// </summary>
	private	void	SetAgeBuff()
	{
		if (m_bReadyAgeBuff) return;
		if (m_nPlayAge == 0) return;

		int bufftype = TSingleton<GkGameDataManager>.Instance.GetAgeBuffType(m_nPlayAge);
		if (bufftype > 0)
		{
			kTempBuffInfo.Init();
			kTempBuffInfo.m_nBuffID = AGE_BUFF_ID;
			kTempBuffInfo.m_nBuffType = bufftype;
			kTempBuffInfo.m_nBuffParam = m_nPlayAge;
			kTempBuffInfo.m_nItemUnique = 0;
			kTempBuffInfo.m_nEndDate = (int)SPUtil.MakeForeverTime();
			AddBuffInfo(kTempBuffInfo);
		}
	}

	public	List<GkCharBuffInfo>	GetBuffList()
	{
		return m_kBuffList;
	}

	/// <summary>
	/// Lookups by type, ID, item or kind all return the first match in list order, or null.
	/// </summary>
	public	GkCharBuffInfo	GetBuffInfo(int bufftype)
	{
		foreach (var each in m_kBuffList)
		{
			if (each.m_nBuffType == bufftype)
			{
				return each;
			}
		}
		return null;
	}

	public	GkCharBuffInfo	GetBuffInfoByID(int buffid)
	{
		foreach (var each in m_kBuffList)
		{
			if (each.m_nBuffID == buffid)
			{
				return each;
			}
		}
		return null;
	}

	public	GkCharBuffInfo	FindBuffInfoByItemType(eItemType itemtype)
	{
		foreach (var each in m_kBuffList)
		{
			if (each.IsItemType(itemtype))
			{
				return each;
			}
		}
		return null;
	}

	public	GkCharBuffInfo	FindBuffInfoByItemUnique(int itemunique)
	{
		foreach (var each in m_kBuffList)
		{
			if (each.m_nItemUnique == itemunique)
			{
				return each;
			}
		}
		return null;
	}

	public	GkCharBuffInfo	FindBuffInfoByBuffKind(eBuffKind buffkind)
	{
		foreach (var each in m_kBuffList)
		{
			if (each.GetBuffKind() == (int)buffkind)
			{
				return each;
			}
		}
		return null;
	}

	public	int		GetCountBuffInfoByKind(eBuffKind buffkind)
	{
		int bufffind = 0;
		foreach (var each in m_kBuffList)
		{
			if (each.GetBuffKind() == (int)buffkind)
			{
				bufffind ++;
			}
		}
		return bufffind;
	}

	/// <summary>
	/// Fills the caller's list with one slot per buff of the kind, sorted by buff ID; the buff
	/// parameter is stored as the item unique. Returns false and leaves the list empty when there
	/// are none.
	/// </summary>
	public	bool	GetBuffInfoItemList(ref List<GkBagSlotData> itemlist, eBuffKind buffkind)
	{
		itemlist.Clear();
		foreach (var each in m_kBuffList)
		{
			if (each.GetBuffKind() != (int)buffkind) continue;

			GkBagSlotData skilldata = new GkBagSlotData();
			skilldata.nBuffID = each.m_nBuffID;
			skilldata.nBuffType = each.m_nBuffType;
			skilldata.nItemUnique = each.m_nBuffParam;
			itemlist.Add(skilldata);
		}
		if (itemlist.Count == 0)
		{
			return false;
		}
		itemlist.Sort(CompareBuffID);
		return true;
	}

	private int CompareBuffID(GkBagSlotData  a, GkBagSlotData  b)
	{
		return a.nBuffID.CompareTo(b.nBuffID);
	}

	private int CompareItemUnique(GkBagSlotData  a, GkBagSlotData  b)
	{
		return a.nItemUnique.CompareTo(b.nItemUnique);
	}

	private	void	CleanBuffRate()
	{
		for (int i = 0; i < (int)eBuffRateType.MAX_BUFFRATE_NUM; ++i)
		{
			m_nBuffRate[i] = 0;
		}
	}

	/// <summary>
	/// Sums the rates of valid buffs that have game data into each category, then refreshes the
	/// buff list dialog if it exists.
	/// </summary>
	public	void	CalcBuffRate()
	{
		CleanBuffRate();

		foreach (var each in m_kBuffList)
		{
			if (each.IsValidBuff() == false) continue;

			CHAR_BUFFINFO bufftype = each.GetBuffDataInfo();
			if (bufftype == null) continue;

			m_nBuffRate[(int)eBuffRateType.BUFFRATE_SLOT] += bufftype.ADDINVEN;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_WEIGHT] += bufftype.SAVEWEIGHT;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_HP] += bufftype.HPRATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_MP] += bufftype.MPRATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_EXP] += bufftype.EXPRATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_GOLD] += bufftype.GOLDRATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_ATTACK] += bufftype.ATTACKRATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_DEF] += bufftype.DEFENSERATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_SKILL] += bufftype.SKILLRATE;
			m_nBuffRate[(int)eBuffRateType.BUFFRATE_MDEF] += bufftype.MAGICDEFRATE;
		}

		BuffListDlg dlg = GkUIManager.Instance.GetDialog<BuffListDlg>(eUIDialogID.UID_BUFFLIST_DLG);
		if (dlg != null)
		{
			dlg.SetBuffList();
		}
	}

	/// <summary>
	/// For each valid buff tied to a skill, pushes that skill's cooldown out to the buff's end
	/// date; it only raises a cooldown and never shortens one.
	/// </summary>
	public	void	SetSkillCoolTimeByBuff()
	{
		foreach (var each in m_kBuffList)
		{
			if (each.IsValidBuff() == false) continue;

			CHAR_BUFFINFO bufftype = each.GetBuffDataInfo();
			if (bufftype == null) continue;
			if (bufftype.SKILLID == 0) continue;

			GkCharSkillInfo skillinfo = GetSkillInfo(bufftype.SKILLID);
			if (skillinfo == null) continue;

			if (skillinfo.m_nCoolTime < each.m_nEndDate)
			{
				skillinfo.m_nCoolTime = each.m_nEndDate;
			}
		}
	}

	/// <summary>
	/// Capacity is 100 plus a quarter of the vocation maximum plus 5 per level plus the stat sum,
	/// plus the weight buff sum. Example: vocation max 400, level 10, stats 60 give 310. The cap is
	/// the vocation max plus the age buff's SAVEWEIGHT.
	/// </summary>
	public	int		GetMaxWeight()
	{
		int		weightbuff = 0;
		GkCharBuffInfo addweight = GetBuffInfoByID(AGE_BUFF_ID);
		if (addweight != null)
		{
			CHAR_BUFFINFO bufftype = addweight.GetBuffDataInfo();
			if (bufftype != null)
			{
				weightbuff += bufftype.SAVEWEIGHT;
			}
		}
		int maxweight = 100 + m_pkVocationInfo.MAXWEIGHT/4 + GetCharLevel() * 5;
		maxweight += GetSTR() + GetDEX() + GetPHY() + GetINT() + GetLUC();

		return Math.Min(m_pkVocationInfo.MAXWEIGHT + weightbuff, maxweight + m_nBuffRate[(int)eBuffRateType.BUFFRATE_WEIGHT]);
	}

	public	int		GetInvenAddSlot()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_SLOT];
	}

	public	int		GetInvenSavedWeight()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_WEIGHT];
	}

	public	int		GetBuffHPRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_HP];
	}

	public	int		GetBuffMPRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_MP];
	}

	public	int		GetBuffExpRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_EXP];
	}

	public	int		GetBuffGoldRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_GOLD];
	}

	public	int		GetBuffAttackRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_ATTACK];
	}

	public	int		GetBuffDefenseRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_DEF];
	}

	public	int		GetBuffSkillRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_SKILL];
	}

	public	int		GetBuffMagicDefRate()
	{
		return m_nBuffRate[(int)eBuffRateType.BUFFRATE_MDEF];
	}

	/// <summary>
	/// Indices outside the rate table return 0 instead of throwing.
	/// </summary>
	public	int		GetBuffRate(int buffratetype)
	{
		if (buffratetype < 0 || buffratetype >= (int)eBuffRateType.MAX_BUFFRATE_NUM)
		{
			return 0;
		}
		return m_nBuffRate[buffratetype];
	}

	/// <summary>
	/// Kind of monster to summon, taken from the first soul monster buff's parameter; 0 when there
	/// is none or it is no longer valid, which Update treats as a cue to remove the monster.
	/// </summary>
	public	int		GetSoulMonsterKind()
	{
		GkCharBuffInfo soulmon = FindBuffInfoByBuffKind(eBuffKind.BUFFKIND_SOULMON);
		if (soulmon != null && soulmon.IsValidBuff())
		{
			return	soulmon.m_nBuffParam;
		}
		return 0;
	}

	public	int		GetSoulMonsterTime()
	{
		GkCharBuffInfo soulmon = FindBuffInfoByBuffKind(eBuffKind.BUFFKIND_SOULMON);
		if (soulmon != null && soulmon.IsValidBuff())
		{
			return	soulmon.m_nEndDate;
		}
		return 0;
	}

	/// <summary>
	/// Spawns the soul monster from its kind and monster data; it returns without spawning if
	/// either lookup fails.
	/// </summary>
	private	void	MakeSoulMonster()
	{
		int monsterkind = GetSoulMonsterKind();
		if (monsterkind <= 0) return;

		CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(monsterkind.ToString());
		if (kindinfo == null) return;

		CHAR_MONSTERINFO monsterinfo = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
		if (monsterinfo == null) return;

		NEW_MAKECHAR_INFO makeinfo = new NEW_MAKECHAR_INFO();
		// The monster's unique and ID are the owner's values shifted by fixed offsets, so they
		// follow from the owner's.
		makeinfo.CharUnique = 120000 + 1 + GetCharUnique();
		makeinfo.CharID = 3000 + 1 + GetCharID();
		makeinfo.CharName = GetCharName() + "_Soul";
		makeinfo.CharLevel = monsterinfo.BASELEVEL;
		makeinfo.CharKind = monsterkind;
		makeinfo.CharRace = kindinfo.CHARRACE;
		makeinfo.CharVocation = monsterinfo.VOCATION;
		makeinfo.CharCountry = GetCharCountryCode();
		// The returned ID is stored before anything else so that Update and DeleteSoulMonster can
		// find the monster.
		m_nSoulMonID = TSingleton<GkCharManager>.Instance.SetChar(makeinfo, true);

		GkCharMonster charsoul = TSingleton<GkCharManager>.Instance.GetChar(m_nSoulMonID) as GkCharMonster;
		if (charsoul != null)
		{
			Vector3 charpos = GetCharPos();
			if (GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE) == false)
			{
				// Outside the village the spawn point is offset 2 units on x and z and raised 20
				// units on y.
				charsoul.SetReservePos(charpos.x + 2.0f, charpos.y + 20.0f, charpos.z + 2.0f);
			}
			if (GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE))
			{
				charsoul.GetCharMove().SetTargetChar(this);
			}
			if (GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON))
			{
				GkMapAreaInfo mapinfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfo(GetBattleAreaNum());
				if (mapinfo != null)
				{
					string aitype = "FOLLOW";
					int summoncount = 1;
					// In dungeons the monster normally follows with one summon count; for
					// characters with ID above 1 in AI mode it gets PVP AI and a count of 0.
					if (GetID() > 1 && GkBattleManager.IsAIMode())
					{
						aitype = "PVPAI";
						summoncount = 0;
					}

					GkBattleChar charsummon = TSingleton<GkBattleManager>.Instance.PrepareBattleEnemyChar(charsoul, mapinfo.GetAreaNum(), eAllyType, true, aitype, summoncount, true);
					if (charsummon != null)
					{
						charsummon.ReduceFollwer();
						charsummon.SummonIncrease();
						charsummon.GetCharBase().GetCharMove().SetSpeed(m_kCharMove.GetSpeed());
						charsummon.SendAICharAdd(charsummon.GetCharPos(), mapinfo.GetAreaNum(), monsterkind);
					}
				}
				// Movement is limited around the owner's position using the current map's area
				// size, or 10 if there is no current map.
				int mapsize = 10;
				GkMapBase curmap = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
				if (curmap != null)
				{
					mapsize = curmap.GetAreaSize();
				}
				charsoul.SetMoveCenterPos(charpos, mapsize);
			}

			m_fSoulCheckTimer = Time.time + 1.0f;
		}
	}

	/// <summary>
	/// In battle the monster dies through its battle character; elsewhere it either plays its death
	/// action or is deleted at once. The stored ID is cleared only when the monster was found.
	/// </summary>
	public	void	DeleteSoulMonster(bool bImmediate)
	{
		GkCharMonster charsoul = TSingleton<GkCharManager>.Instance.GetChar(m_nSoulMonID) as GkCharMonster;
		if (charsoul == null)
		{
			return;
		}

		if (GkScene.IsBattleScene())
		{
			// at battle
			GkBattleChar battlesummon = TSingleton<GkBattleManager>.Instance.GetBattleCharByCharUnique(charsoul.GetCharUnique());
			if (battlesummon != null)
			{
				battlesummon.DieActionAfterHit(null);
			}
		}
		else
		{
			if (bImmediate == false)
			{
				charsoul.GoToDieAction();
			}
			else
			{
				TSingleton<GkCharManager>.Instance.DeleteChar(m_nSoulMonID);
			}
		}
		m_nSoulMonID = 0;
	}

	/// <summary>
	/// Spawns a friend character only in dungeons; on PVP-zone maps, or when the map is unknown, a
	/// notice is shown instead.
	/// </summary>
	private	void	MakeSoulFriend()
	{
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_DUNGEON) == false)
		{
			return;
		}
		GkMapBase mapbase = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (mapbase == null || mapbase.IsMapATB(MAPATB_PVPZONE))
		{
			string alonestr = GkTextManager.Instance.GetTextFromUI("alonemap");
			GkUIManager.Instance.SetGeneralNotice(alonestr);
			return;
		}

		GkCharFriendInfo frienddata = TSingleton<GkCharManager>.Instance.GetUseFriendInfo();
		if (frienddata == null) return;

		CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(frienddata.m_kMakeInfo.CharKind.ToString());
		if (kindinfo == null) return;

		m_nSoulFriendID = TSingleton<GkCharManager>.Instance.SetChar(frienddata.m_kMakeInfo, true);
		
		GkCharUser charsoul = TSingleton<GkCharManager>.Instance.GetChar(m_nSoulFriendID) as GkCharUser;
		if (charsoul != null)
		{
			// init values
			charsoul.SetEquipInfo(frienddata.m_nWeapon, 0);
			charsoul.GetStatInfo().Set(TSingleton<GkCharManager>.Instance.GetFriendStatInfo());
			string skilllist = TSingleton<GkCharManager>.Instance.GetFriendSkillList();
			string autoskill = TSingleton<GkCharManager>.Instance.GetFriendAutoSkill();

			charsoul.SetSkillInfo(skilllist);
			charsoul.SetBattleAutoSkill(autoskill);
			// Max HP and MP are recalculated after weapon, stats and skills are set, so the full
			// HP and MP fills below use the final values.
			charsoul.SetMaxHPMP();
			charsoul.SetChangeHP(charsoul.GetMaxHP());
			charsoul.SetChangeMP(charsoul.GetMaxMP());

			Vector3 charpos = GetCharPos();
			charsoul.SetReservePos(charpos.x - 2.0f, charpos.y, charpos.z - 2.0f);

			GkMapAreaInfo mapinfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfo(GetBattleAreaNum());
			if (mapinfo != null)
			{
				TSingleton<GkBattleManager>.Instance.PrepareBattleUserChar(charsoul, mapinfo.GetAreaNum(), eAllyType, true, "FOLLOW", 1);
			}
			// Marks the spawned friend as a soul friend so its Update skips the server validity
			// check.
			charsoul.SetSoulFriend(1);
		}
	}

	public	void	SetSoulFriend(int friendid)
	{
		m_nSoulFriendID = friendid;
	}

	/// <summary>
	/// A negative team value keeps the current monster kind, but both times are always overwritten.
	/// </summary>
	public	void	SetVSTeam(int team1, int time1, int team2, int time2)
	{
		if (team1 >= 0) m_nVSTeam1 = team1;
		if (team2 >= 0) m_nVSTeam2 = team2;
		m_nVSTeam1Time = time1;
		m_nVSTeam2Time = time2;
	}

	public	int		GetVSTeam1MonKind()
	{
		return m_nVSTeam1;
	}

	public	int		GetVSTeam2MonKind()
	{
		return m_nVSTeam2;
	}

	public	int		GetVSTeam1Time()
	{
		return m_nVSTeam1Time;
	}

	public	int		GetVSTeam2Time()
	{
		return m_nVSTeam2Time;
	}

	/// <summary>
	/// Valid entries are appended, so calling this twice without CopySkillInfo or Init in between
	/// adds the skills again.
	/// </summary>
	public	void	SetSkillInfo(string skillinfo)
	{
		if (skillinfo == null) return;
		if (skillinfo.Length <= 0) return;

		string[] arraylist = skillinfo.Split(CharDefine.ServerInfoSeperator, StringSplitOptions.None);
		if (arraylist.Length <= 0) return;

		for (int i = 0; i < arraylist.Length; ++i)
		{
			bool bvalid = kTempSkillInfo.SetSkillData(arraylist[i]);
			if (bvalid)
			{
				GkCharSkillInfo skilldata = new GkCharSkillInfo();
				skilldata.Set(kTempSkillInfo);
				m_kSkillList.Add(skilldata);
			}
		}
	}

	public	void	CopySkillInfo(List<GkCharSkillInfo> skilllist)
	{
		if (skilllist == null) return;
		m_kSkillList.Clear();
		for (int i = 0; i < skilllist.Count; ++i)
		{
			m_kSkillList.Add(skilllist[i]);
		}
	}

	public	GkCharSkillInfo	GetSkillInfo(int skillid)
	{
		foreach (var each in m_kSkillList)
		{
			if (each.m_nSkillID == skillid)
			{
				return each;
			}
		}
		return null;
	}

	public	List<GkCharSkillInfo>	GetSkillListInfo()
	{
		return	m_kSkillList;
	}

	public	void	UpdateSkillExp(string skillinfo)
	{
		if (skillinfo == null) return;
		if (skillinfo.Length <= 0) return;

		string[] arraylist = skillinfo.Split(CharDefine.ServerInfoSeperator, StringSplitOptions.None);
		if (arraylist.Length <= 0) return;

		for (int i = 0; i < arraylist.Length; ++i)
		{
			string[] item = arraylist[i].Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
			// Entries with fewer fields than the skill data layout, or for skills not held, are
			// skipped; the remaining fields must parse as integers or int.Parse throws.
			if (item.Length < (int)GkCharSkillInfo.eSKILLDATA.eMAX) continue;

			// slot
			int skillid = int.Parse(item[(int)GkCharSkillInfo.eSKILLDATA.SKILLID]);

			GkCharSkillInfo skilldata = GetSkillInfo(skillid);
			if (skilldata == null) continue;

			int levelup = int.Parse(item[(int)GkCharSkillInfo.eSKILLDATA.LEVEL]);
			// A level change is pushed to the auto skill dialog only while it is shown; exp is
			// updated in every case.
			if (skilldata.m_nLevel != levelup)
            {
                skilldata.m_nLevel = levelup;
                BattleAutoSkillDlg autodlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_BATTLEAUTOSKILL_DLG) as BattleAutoSkillDlg;
                if (autodlg != null && autodlg.IsShow())
                {
                    autodlg.UpdateSkillLevel(skillid, levelup);
                }
            }

			skilldata.m_nExp = int.Parse(item[(int)GkCharSkillInfo.eSKILLDATA.EXP]);
		}
	}

	public	void	SetBattleShortCut(string itemuse, string autoskill)
	{
		SetBattleItemUse(itemuse);
		SetBattleAutoSkill(autoskill);
	}

	public	void	SetBattleItemUse(string itemuse)
	{
		// An empty string keeps the current shortcut list; otherwise the list is replaced by the
		// parsed uniques, and a non-numeric field makes int.Parse throw.
		if (itemuse.Length > 0)
		{
			m_kBattleItemList.Clear();

			string[] arraylist = itemuse.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
			for (int i = 0; i < arraylist.Length; ++i)
			{
				m_kBattleItemList.Add(int.Parse(arraylist[i]));
			}
		}
	}

	public	void	SetBattleAutoSkill(string autoskill)
	{
		if (autoskill.Length > 0)
		{
			m_kBattleSkillList.Clear();

			string[] arraylist = autoskill.Split(CharDefine.ServerDataSeperator, StringSplitOptions.None);
			for (int i = 0; i < arraylist.Length; ++i)
			{
				m_kBattleSkillList.Add(int.Parse(arraylist[i]));
			}
		}
	}

	public	void	CopyBattleAutoSkill(List<int> autolist)
	{
		if (autolist == null) return;
		m_kBattleSkillList.Clear();
		for (int i = 0; i < autolist.Count; ++i)
		{
			m_kBattleSkillList.Add(autolist[i]);
		}
	}

	/// <summary>
	/// Slots for items no longer in the inventory are set to 0 instead of being removed, so the
	/// other entries keep their positions.
	/// </summary>
	public	void	CheckBattleUseItem()
	{
		// search exist
		for (int i = 0; i < m_kBattleItemList.Count; ++i)
		{
			if (GkItemManager.Instance.GetInvenItemData(m_kBattleItemList[i]) == null)
			{
				m_kBattleItemList[i] = 0;
			}
		}
	}

	public	List<int>	GetBattleUseItemList()
	{
		return	m_kBattleItemList;
	}

	public	List<int>	GetBattleAutoSkillList()
	{
		return	m_kBattleSkillList;
	}

	public	bool	IsBattleUseItem(int itemunique)
	{
		return m_kBattleItemList.Contains(itemunique);
	}

	public	bool	IsBattleAutoSkill(int skillid)
	{
		return m_kBattleSkillList.Contains(skillid);
	}

	/// <summary>
	/// Joins the entries with the first separator character, the same form SetBattleItemUse parses,
	/// so the string can be fed back; an empty list gives an empty string.
	/// </summary>
	public	string	GetBattleItemString()
	{
		string strlist = string.Empty;
		for (int i = 0; i < m_kBattleItemList.Count; ++i)
		{
			if (i > 0) strlist += CharDefine.ServerDataSeperator[0];
			strlist += m_kBattleItemList[i].ToString();
		}
		return strlist;
	}

	public	string	GetBattleSkillString()
	{
		string strlist = string.Empty;
		for (int i = 0; i < m_kBattleSkillList.Count; ++i)
		{
			if (i > 0) strlist += CharDefine.ServerDataSeperator[0];
			strlist += m_kBattleSkillList[i].ToString();
		}
		return strlist;
	}

	public	void	SetFriendNameInfo()
	{
		m_k3DChar.SetFriendInfo();
	}

	/// <summary>
	/// Level plus all five stats, times 200, times grade plus one: level 20 with stats summing to
	/// 80 at grade 1 gives 100 × 200 × 2 = 40000.
	/// </summary>
	public	int		GetPVPExpRates()
	{
		int	suval = GetCharLevel();
		suval += GetSTR() + GetDEX() + GetPHY() + GetINT() + GetLUC();
		suval *= 200;
		suval *= GetVocGrade() + 1;
		return	suval;
	}

	/// <summary>
	/// Hover fading is turned off in the village and once this character's battle has started.
	/// </summary>
	public override void MouseEvent_Enter()
	{
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE)) return;
		if (bBattleStart) return;
		m_k3DChar.OnStartFade(true);
	}

	public override void MouseEvent_Exit()
	{
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_VILLAGE)) return;
		if (bBattleStart) return;
		m_k3DChar.OnStartFade(false);
	}

	/// <summary>
	/// Reserves this character's battle as the target only when GameClient's event flag is clear,
	/// then sets the flag, so further clicks do nothing until it is cleared.
	/// </summary>
	public void SetChangeTarget()
	{
		if (GkScene.IsBattleScene() == false)
		{
			return;
		}
		if (TSingleton<GameClient>.Instance.IsEventOnChar() == false)
		{
			GkBattleManager.Instance.SetReserveBattleTarget(nBattleID);
			TSingleton<GameClient>.Instance.SetEventOnChar(true);
		}
	}

	public	override	void	MouseEvent_Down()
	{
		// Clicks that land on UI are ignored so they do not also pick this character.
		if (TSingleton<GkUIManager>.Instance.IsPointerOverUIObject()) return;
		SetChangeTarget();
	}

	/// <summary>
	/// In battle before it starts, a user or monster that touches this character and is not
	/// area-moving is pushed 5 units further along the line from this character. Example: this at
	/// the origin and the other at (1,0,0) sends it to (6,0,0); a user is stopped first.
	/// </summary>
	public override void TriggerEvent_Enter(int id)
	{
		if (GkScene.IsBattleScene() == false) return;
		if (bBattleStart) return;

		GkCharBase charbase = TSingleton<GkCharManager>.Instance.GetChar(id);
		if (charbase == null) return;
		if (charbase.GetCharKindType() == eCharKindType.CKT_USER)
		{
			GkCharUser charuser = charbase as GkCharUser;
			if (charuser != null && charuser.ISBattleMoving() == false)
			{
				charuser.GetCharMove().MoveStop(true, false);
				Vector3 pushfactor = charuser.GetCharPos() - GetCharPos();
				pushfactor.Normalize();
				pushfactor = charuser.GetCharPos() + (pushfactor * 5.0f);
				charuser.MoveChar(pushfactor.x, pushfactor.y, pushfactor.z);
			}
		}
		else if (charbase.GetCharKindType() == eCharKindType.CKT_MONSTER)
		{
			GkCharMonster wonsterchar = charbase as GkCharMonster;
			if (wonsterchar != null && wonsterchar.ISBattleMoving() == false)
			{
				Vector3 pushfactor = wonsterchar.GetCharPos() - GetCharPos();
				pushfactor.Normalize();
				pushfactor = wonsterchar.GetCharPos() + (pushfactor * 5.0f);
				wonsterchar.MoveChar(pushfactor.x, pushfactor.y, pushfactor.z);
			}
		}
		
	}
}
