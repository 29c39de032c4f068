/*
 * Keeps every live character in a fixed slot table and forwards Unity's Update, FixedUpdate and
 * LateUpdate to them, skipping slot 0. AddNewChar and SetChar place characters; slot 1 is the
 * first one placed and is treated as the player's own character, which triggers its start-up
 * server requests. Other characters can be queued in two priority lists and are created at most
 * one successful character per frame, but only once a user character exists. The same singleton
 * also parses server strings into the friend list and the mailbox. The chosen battle friend is
 * kept in PlayerPrefs and its skills and stats are cached here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrivaRa;

public class GkCharManager : TSingleton<GkCharManager>
{
	/// <summary>
	/// Size of m_arChar, so valid slot indexes run 0 to 199; slot 0 is never filled or updated,
	/// which leaves 199 usable slots.
	/// </summary>
	private const Int32				MAX_CHARCOUNT = 200;

	/// <summary>
	/// Indexed by the ID passed to GkCharIDInfo in AddNewChar, so a character's GetID equals its
	/// slot; delete helpers rely on this when they pass GetID to RemoveChar.
	/// </summary>
	private GkCharBase[]			m_arChar;
	private Int32					m_nCharCount;
	/// <summary>
	/// Counts user-kind characters; ProcessGenerateChars does nothing while it is zero.
	/// </summary>
	private Int32					m_nUserCharCount;

	/// <summary>
	/// Queued make-infos for kinds with ATB bit 4 or 8; drained before m_lsSecondGeneration on each
	/// frame.
	/// </summary>
	private List<NEW_MAKECHAR_INFO>	m_lsFirstGeneration;
	private List<NEW_MAKECHAR_INFO>	m_lsSecondGeneration;
	/// <summary>
	/// Characters successfully generated in the current frame; LateUpdate resets it to zero, which
	/// caps queued creation at one per frame.
	/// </summary>
	private Int32					m_nGenerationCharCount;

	private GameObject	pkCharBaseObject;

	private List<GkCharFriendInfo>	m_kFriendList;			
	private Int32					m_nLastFriendIndex;		
	private String					m_szUseFriendSkillList;	
	private String					m_szUseFriendAutoSkill;	
	private GkCharStatInfo			m_kUseFriendStatInfo;

	private List<GkCharPostInfo>	m_kPostList;		
	private Int64					m_nLastPostID;			

	private GkCharCloneInfo			m_kFightUser;

	/// <summary>
	/// Dungeon attribute mask that ShowBattleAreaObject compares against each object.
	/// </summary>
	private Int64					nCurrentDungeonATB;
	
	/// <summary>
	/// Private, so instances are created only through the TSingleton base; counters are left to
	/// Initialize.
	/// </summary>
	private GkCharManager()
	{
		m_arChar = new GkCharBase[MAX_CHARCOUNT];

		m_lsFirstGeneration = new List<NEW_MAKECHAR_INFO>();
		m_lsSecondGeneration = new List<NEW_MAKECHAR_INFO>();

		m_kFriendList = new List<GkCharFriendInfo>();
		m_kUseFriendStatInfo = new GkCharStatInfo();

		m_kPostList = new List<GkCharPostInfo>();

		m_kFightUser = new GkCharCloneInfo();
	}

	/// <summary>
	/// Resets counters and cached friend skill strings only; the slot table, queues, friend list
	/// and post list keep their contents, so InitAll deletes characters first.
	/// </summary>
	public Boolean Initialize()
	{
		m_nCharCount = 0;
		m_nUserCharCount = 0;

		m_nGenerationCharCount = 0;

		m_nLastFriendIndex = 0;
		m_szUseFriendSkillList = string.Empty;
		m_szUseFriendAutoSkill = string.Empty;

		m_nLastPostID = 0L;

		nCurrentDungeonATB = 0L;

		return true;
	}

	public void Start()
	{
	}

	/// <summary>
	/// Queued creation runs before the loop, so a character made here is also updated in the same
	/// frame.
	/// </summary>
	public void Update()
	{
		ProcessGenerateChars();

		// Starts at 1 because slot 0 is never filled; characters whose ID is negative are skipped.
		for(Int32 i = 1; i < MAX_CHARCOUNT; ++i)
		{
			if(m_arChar[i] != null)
			{
				if(m_arChar[i].GetID() >= 0)
				{
					m_arChar[i].Update();
				}
			}
		}
	}

	public void FixedUpdate()
	{
		for(Int32 i = 1; i < MAX_CHARCOUNT; ++i)
		{
			if(m_arChar[i] != null)
			{
				if(m_arChar[i].GetID() >= 0)
				{
					m_arChar[i].FixedUpdate();
				}
			}
		}
	}

	public void LateUpdate()
	{
		for(Int32 i = 1; i < MAX_CHARCOUNT; ++i)
		{
			if(m_arChar[i] != null)
			{
				if(m_arChar[i].GetID() >= 0)
				{
					m_arChar[i].LateUpdate();
				}
			}
		}

		// Reset here, after all character updates, so the next frame's ProcessGenerateChars may
		// create one more character.
		m_nGenerationCharCount = 0;
	}

	public void SetCharBaseObject(GameObject charpos)
	{
		pkCharBaseObject = charpos;
	}

	public GameObject GetCharBaseObject()
	{
		return pkCharBaseObject;
	}

	public void InitAll()
	{
		DeleteAllChar();
		Initialize();
	}

	/// <summary>
	/// Returns the lowest free slot from 1 upward, or -1 once all 199 slots are used.
	/// </summary>
	public Int32 FindEmptyChar()
	{
		Int32 start = 1;
		for(Int32 i = start; i < MAX_CHARCOUNT; ++i)
		{
			if(m_arChar[i] == null)
			{
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// A non-positive unique never matches, so such characters are always added as new; otherwise
	/// the first character with that unique gives its slot ID.
	/// </summary>
	public Int32 FindCharIDByCharUnique( Int32 charunique )
	{
		if(charunique > 0)
		{
			foreach(GkCharBase _char in m_arChar)
			{
				if(_char == null)
				{
					continue;
				}

				if(_char.GetCharUnique() == charunique)
				{
					return _char.GetID();
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns the existing slot when the unique is already present, without creating anything; a
	/// caller must not assume a fresh character came back.
	/// </summary>
	public Int32 AddNewChar(Int32 charunique, Int64 charid, GAME.eCharKindType kindtype, Int64 eCharStatus)
	{
		Int32 ret = -1;

		ret = FindCharIDByCharUnique(charunique);
		if(ret < 0)
		{
			ret = FindEmptyChar();
			if(ret >= 0)
			{
				if(m_arChar[ret] != null)
				{
					return -1;
				}

				switch(kindtype)
				{
				case GAME.eCharKindType.CKT_USER:
					{
						m_arChar[ret] = new GkCharUser();

						// Counted before the duplicate removal below; DeleteChar decrements it for
						// a removed user, so the count stays balanced.
						m_nUserCharCount++;

						// 3D로딩전에 캐릭터를 만들면 그 전에 같은캐릭터ID로 만들어진 캐릭터를 제거한다거나 
						// 사용자 캐릭터는 대표적으로 이런 문제가 있음. 그래서 AddnewChar()안에 위치시킴.
						GkCharBase charBase = GetCharByCharID(charid);
						// Runs before SetIDInfo on the new character, so the search targets an
						// older character holding the same charid.
						if(charBase != null)
						{
							DeleteChar(charBase.GetID());
						}
					}
					break;

				case GAME.eCharKindType.CKT_MONSTER:
					{
						m_arChar[ret] = new GkCharMonster();
					}
					break;

				case GAME.eCharKindType.CKT_NPC:
					{
						m_arChar[ret] = new GkCharNPC();
					}
					break;

				case GAME.eCharKindType.CKT_OBJECT:
					{
						m_arChar[ret] = new GkCharObject();
					}
					break;

				// An unknown kind leaves the slot null and returns -1 without touching
				// m_nCharCount.
				default:
					{
						return -1;
					}
				}

				// Init precedes SetIDInfo, so the ID data set here is not wiped by initialisation.
				m_arChar[ret].Init();
				GkCharIDInfo charInfo = new GkCharIDInfo(ret, charunique, charid);
				m_arChar[ret].SetIDInfo(charInfo);
				m_nCharCount += 1;
			}
		}

		return ret;
	}

	public Int32 SetChar(NEW_MAKECHAR_INFO makecharinfo, Boolean bClone)
	{
		CHAR_KINDINFO pkEntity = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(makecharinfo.CharKind.ToString());
		if(pkEntity == null)
		{
			Debug.Log("CharKindInfo not found (CharKind = " + makecharinfo.CharKind.ToString());
			return -1;
		}

		// The checks below run in order and each match overwrites the one before, so the last one
		// wins. For example, a kind with ATB bits 2 and 8 becomes CKT_OBJECT.
		GAME.eCharKindType ekCharKindType = GAME.eCharKindType.CKT_USER;
		if(pkEntity.IsATB(1L))
		{
			ekCharKindType = GAME.eCharKindType.CKT_USER;
		}
		if(pkEntity.IsATB(4L))
		{
			ekCharKindType = GAME.eCharKindType.CKT_NPC;
		}
		if(pkEntity.IsATB(2L))
		{
			ekCharKindType = GAME.eCharKindType.CKT_MONSTER;
		}
		if(pkEntity.IsATB(8L))
		{
			ekCharKindType = GAME.eCharKindType.CKT_OBJECT;
		}

		// The status argument is passed as 0 from here.
		Int32 charpos = AddNewChar(makecharinfo.CharUnique, makecharinfo.CharID, ekCharKindType, 0);
		// Slot 1 is the first slot filled, taken as the player's own character; creating it sends
		// the mode, buff, item, friend list and map ranker requests.
		if(charpos == 1)
		{
			SPPacket.SOCKET_CHAR_OPMODE_REQ rqCharMode = new SPPacket.SOCKET_CHAR_OPMODE_REQ();
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_CHAR_OPMODE_REQ, rqCharMode);
			
			SPPacket.SOCKET_SKILLBUFFINFO_REQ skillBuff = new SPPacket.SOCKET_SKILLBUFFINFO_REQ();
			skillBuff.charunique = makecharinfo.CharUnique;
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_SKILLBUFFINFO_REQ, skillBuff);

			SPPacket.SOCKET_ITEMINFO_GET_REQ getItem = new SPPacket.SOCKET_ITEMINFO_GET_REQ();
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_ITEMINFO_GET_REQ, getItem);

			SPPacket.SOCKET_FRIEND_LIST_REQ friendList = new SPPacket.SOCKET_FRIEND_LIST_REQ();
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_FRIEND_LIST_REQ, friendList);

			SPPacket.SOCKET_MAP_RANKER_REQ mapRanker = new SPPacket.SOCKET_MAP_RANKER_REQ();
			TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_MAP_RANKER_REQ, mapRanker);
		}
		else
		{
			// Clones, such as generated characters and the fight user, skip the per-user info
			// request; only a non-clone user asks the server for full info and is flagged as
			// needing it.
			if(!bClone)
			{
				if(ekCharKindType == GAME.eCharKindType.CKT_USER)
				{
					SPPacket.SOCKET_OTHERUSER_BASICALL_REQ rqOtherUser = new SPPacket.SOCKET_OTHERUSER_BASICALL_REQ();
					rqOtherUser.charunique = makecharinfo.CharUnique;
					TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_OTHERUSER_BASICALL_REQ, rqOtherUser);

					if(m_arChar[charpos] != null)
					{
						m_arChar[charpos].SetNeedTotalInfo(true);
					}
				}
			}
		}

		// Slot 0 is never handed out, so a positive position covers both the player slot and all
		// others; a failed add returns -1 and gets no basic info.
		if(charpos > 0)
		{
			m_arChar[charpos].SetBasicInfo(makecharinfo);
			m_arChar[charpos].SetCharReady();
		}

		return charpos;
	}

	private void DelReservedCharMakeInfo(Int32 charunique)
	{
		m_lsFirstGeneration.RemoveAll(makeinfo => { return makeinfo.CharUnique == charunique; });
		m_lsSecondGeneration.RemoveAll(makeinfo => { return makeinfo.CharUnique == charunique; });
	}

	/// <summary>
	/// Any earlier queued entry with the same unique is dropped first, so only the latest make-info
	/// survives. Kinds with ATB bit 4 or 8 go to the first queue, all others to the second; an
	/// unknown kind is dropped after the old entry was removed.
	/// </summary>
	public void AddReservedCharMakeInfo(NEW_MAKECHAR_INFO makecharinfo)
	{
		DelReservedCharMakeInfo(makecharinfo.CharUnique);

		CHAR_KINDINFO pkEntity = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(makecharinfo.CharKind.ToString());
		if(pkEntity != null)
		{
			if(pkEntity.IsATB(4L) || pkEntity.IsATB(8L))
			{
				m_lsFirstGeneration.Add(makecharinfo);
			}
			else
			{
				m_lsSecondGeneration.Add(makecharinfo);
			}
		}
	}

	private void ProcessGenerateChars()
	{
		if(m_nUserCharCount <= 0)
		{
			return;
		}

		// Entries are tried in order until one succeeds; failed attempts are still counted in cnt
		// and removed. Example: entries A (no charid) and B (placed at slot 5): A fails, B
		// succeeds, both are removed, and the second loop breaks at once with cnt 0.
		if(m_nGenerationCharCount < 1)
		{
			Int32 cnt = 0;
			for(Int32 i = 0; i < m_lsFirstGeneration.Count; i++)
			{
				if(m_nGenerationCharCount >= 1)
				{
					break;
				}

				GenerateChar(m_lsFirstGeneration[i]);
				cnt++;
			}

			m_lsFirstGeneration.RemoveRange(0, cnt);

			cnt = 0;
			for(Int32 i = 0; i < m_lsSecondGeneration.Count; i++)
			{
				if(m_nGenerationCharCount >= 1)
				{
					break;
				}

				GenerateChar(m_lsSecondGeneration[i]);
				cnt++;
			}

			m_lsSecondGeneration.RemoveRange(0, cnt);
		}
	}

	/// <summary>
	/// Entries without a positive charid are rejected before SetChar. Only positions above 1 count
	/// toward the per-frame limit, so a result of 1 or -1 lets the next entry be tried.
	/// </summary>
	private Int32 GenerateChar(NEW_MAKECHAR_INFO makeinfo)
	{
		if(makeinfo.CharID <= 0L)
		{
			Debug.LogError("couldn't generate character. charid missing.");
			return -1;
		}

		Int32 charpos = SetChar(makeinfo, true);
		if(charpos > 1)
		{
			m_nGenerationCharCount++;
		}

		return charpos;
	}

	/// <summary>
	/// Slot 1 holds the player's own character; null if that slot is empty or holds a non-user.
	/// </summary>
	public GkCharUser GetMyChar()
	{
		return GetChar(1) as GkCharUser;
	}

	/// <summary>
	/// Out-of-range IDs give null instead of throwing.
	/// </summary>
	public GkCharBase GetChar(Int32 id)
	{
		if(id < 0 || id >= MAX_CHARCOUNT)
		{
			return null;
		}

		return m_arChar[id];
	}

	public GkCharBase GetCharByCharUnique(Int32 charunique)
	{
		Int32 charid = FindCharIDByCharUnique(charunique);
		if(charid < 0)
		{
			return null;
		}

		return m_arChar[charid];
	}

	/// <summary>
	/// Linear scan over all slots returning the first match, or null.
	/// </summary>
	public GkCharBase GetCharByCharID(Int64 charid)
	{
		foreach(GkCharBase _char in m_arChar)
		{
			if(_char == null)
			{
				continue;
			}

			if(_char.GetCharID() == charid)
			{
				return _char;
			}
		}

		return null;
	}

	/// <summary>
	/// The smoke effect is skipped in optimise mode; the character is removed either way.
	/// </summary>
	public void LogOutChar(Int32 charunique)
	{
		Int32 charid = FindCharIDByCharUnique(charunique);
		if(charid < 0)
		{
			return;
		}

		if(m_arChar[charid] != null && !(TSingleton<GameClient>.Instance.IsOptimize()))
		{
			TSingleton<GkEffectManager>.Instance.AddEffect(GAME.eEffectType.EFFECT_SIMPLESMOKE, m_arChar[charid].GetCharPos());
		}

		RemoveChar(charid);
	}

	/// <summary>
	/// No range check here; callers pass slot IDs or go through DeleteChar. Counters are clamped at
	/// zero, and a user's soul monster is deleted before the character itself.
	/// </summary>
	public void RemoveChar(Int32 id)
	{
		if(m_arChar[id] != null)
		{
			m_nCharCount = Math.Max(0, m_nCharCount - 1);
			if(GAME.eCharKindType.CKT_USER == m_arChar[id].GetCharKindType())
			{
				m_nUserCharCount = Math.Max(0, m_nUserCharCount - 1);
				((GkCharUser)m_arChar[id]).DeleteSoulMonster(true);
			}

			m_arChar[id].DeleteChar();
			// Nulling the slot makes it reusable by FindEmptyChar.
			m_arChar[id] = null;
		}
	}

	public void DeleteChar(Int32 id)
	{
		if(id < 0 || id >= MAX_CHARCOUNT)
		{
			return;
		}

		RemoveChar(id);
	}

	/// <summary>
	/// Nulling elements while iterating is allowed because an array's foreach does not detect
	/// element writes.
	/// </summary>
	public void DeleteAllChar()
	{
		Int32 charid = 0;
		foreach(GkCharBase _char in m_arChar)
		{
			if(_char == null)
			{
				continue;
			}

			charid = _char.GetID();
			if(charid >= 0)
			{
				RemoveChar(charid);
			}
		}
	}

	/// <summary>
	/// Only the 3D part is removed; slots and counters stay unchanged.
	/// </summary>
	public void DeleteAll3DChar()
	{
		foreach(GkCharBase _char in m_arChar)
		{
			if(_char == null)
			{
				continue;
			}

			_char.Delete3DChar();
		}
	}

	/// <summary>
	/// Keeps the character whose slot ID equals exceptid, for example 1 to keep the player's own
	/// character.
	/// </summary>
	public void DeleteAllExceptOne(Int32 exceptid)
	{
		Int32 charid = 0;
		foreach(GkCharBase _char in m_arChar)
		{
			if(_char == null)
			{
				continue;
			}

			if(_char.GetID() == exceptid)
			{
				continue;
			}

			charid = _char.GetID();
			if(charid >= 0)
			{
				RemoveChar(charid);
			}
		}
	}

	public void SetDungeonATB(Int64 mapatb)
	{
		nCurrentDungeonATB = mapatb;
	}

	/// <summary>
	/// Unhides every object-kind character regardless of area or dungeon attribute.
	/// </summary>
	public void ShowWarpGate()
	{
		foreach(GkCharBase _char in m_arChar)
		{
			if(_char == null)
			{
				continue;
			}

			if(_char.GetCharKindType() != GAME.eCharKindType.CKT_OBJECT)
			{
				continue;
			}

			_char.SetHiddenChar(false);
		}
	}

	/// <summary>
	/// Area 0 is ignored. Only hidden objects of that area whose dungeon attribute matches are
	/// raised and shown, so a second call does not raise them again. Example: y 2.0 with height 1.5
	/// becomes 3.5.
	/// </summary>
	public void ShowBattleAreaObject(Int32 areanum, Single height)
	{
		if(areanum == 0)
		{
			return;
		}

		foreach(GkCharBase _char in m_arChar)
		{
			GkCharObject objectChar = _char as GkCharObject;
			if(objectChar == null)
			{
				continue;
			}

			if(objectChar.GetBattleAreaNum() != areanum)
			{
				continue;
			}

			if(!objectChar.IsHiddenChar())
			{
				continue;
			}

			if(!objectChar.IsDungeonATB(nCurrentDungeonATB))
			{
				continue;
			}

			Vector3 _vPos = objectChar.GetCharPos();
			_vPos.y += height;

			objectChar.SetCharPos(_vPos);
			objectChar.SetHiddenChar(false);

			// A minimap portal is shown at the area's position only when both the dialog and the
			// area info exist.
			MiniMapDlg dlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_MINIMAP_DLG) as MiniMapDlg;
			if(dlg != null)
			{
				GkMapAreaInfo mapAreaInfo = TSingleton<GkMapManager>.Instance.GetMapAreaInfo(areanum);
				if(mapAreaInfo != null)
				{
					dlg.ShowPortal(mapAreaInfo.GetAreaPosX(), mapAreaInfo.GetAreaPosY(), objectChar.GetDungeonATB());
				}
			}

			// Called for each revealed object, so several matching gates can each post a notice.
			NotifyDungeonATB(objectChar.GetDungeonATB());
		}
	}

	/// <summary>
	/// 던전 히든이나, 던전 시크릿 게이트 발견시 메세지 출력
	/// </summary>
	void NotifyDungeonATB(Int64 gateatb)
	{
		// Secret is checked before hidden, so a gate with both bits shows only the secret text; a
		// gate with neither posts nothing.
		if(gateatb == 0L)
		{
			return;
		}

		String strNotify = string.Empty;
		if((gateatb & (Int64)GAME.eDungeonAttr.EDA_SECRET) > 0L)
		{
			strNotify = TSingleton<GkTextManager>.Instance.GetTextFromUI("findsecret");
		}
		else if((gateatb & (Int64)GAME.eDungeonAttr.EDA_HIDDEN) > 0L)
		{
			strNotify = TSingleton<GkTextManager>.Instance.GetTextFromUI("findhidden");
		}

		if(0 < strNotify.Length)
		{
			NotifyResultDlg notifyDlg = TSingleton<GkUIManager>.Instance.GetDialog(eUIDialogID.UID_NOTIFYRESULT_DLG) as NotifyResultDlg;
			if(notifyDlg != null)
			{
				notifyDlg.SetNotifyMessage(strNotify);
			}
		}
	}

	private void AddFriendInfo(Int64 friendid, Int64 expreward, Int64 totalexp, Int32 weapon, Int32 age, 
							   Int64 charid, Int32 charunique, String name, Int32 level, Int32 kind, 
							   String race, String voc, String country)
	{
		// An existing friend keyed by friendid is updated in place, but its age is only taken on
		// creation.
		Boolean isNew = false;
		GkCharFriendInfo friendInfo = GetFriendInfo(friendid);
		if(friendInfo == null)
		{
			friendInfo = new GkCharFriendInfo(friendid, expreward, totalexp, weapon, age);
			isNew = true;
		}
		else
		{
			friendInfo.m_nExpReward = expreward;
			friendInfo.m_nTotalExp = totalexp;
			friendInfo.m_nWeapon = weapon;
		}

		friendInfo.m_kMakeInfo.CharUnique = charunique;
		friendInfo.m_kMakeInfo.CharID = charid;

		friendInfo.m_kMakeInfo.CharName = name;
		friendInfo.m_kMakeInfo.CharLevel = level;
		friendInfo.m_kMakeInfo.CharKind = kind;
		friendInfo.m_kMakeInfo.CharRace = race;
		friendInfo.m_kMakeInfo.CharVocation = voc;
		friendInfo.m_kMakeInfo.CharCountry = country;

		// Total level adds 127 per vocation grade; example: level 30 with grade 2 gives 30 + 254 =
		// 284. An unknown vocation leaves just the level.
		friendInfo.m_nTotalLevel = level;

		CHAR_VOCATIONINFO vocationInfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(voc);
		if(vocationInfo != null)
		{
			friendInfo.m_nTotalLevel += (vocationInfo.GRADE * 127);
		}

		if(isNew)
		{
			m_kFriendList.Add(friendInfo);
		}
	}

	public Int64 SetFriendInfo(Int32 index, String finfo)
	{
		// Returns 0 for empty or short input so SetFriendList can tell it apart from a real friend
		// ID.
		if(finfo == null || finfo.Length <= 0)
		{
			return 0L;
		}

		String[] split = finfo.Split(GAME.CharDefine.ServerDataSeperator, StringSplitOptions.None);
		if(split.Length < 10)
		{
			return 0L;
		}

		if(index < 0)
		{
			index = m_nLastFriendIndex + 1;		// new charid/unique when no index.
		}

		// Local IDs come from the list index; example: index 3 gives charid 4004 and unique
		// 130004, so re-sending a list at the same positions reuses the same IDs.
		Int64 charid = 4001 + index;
		Int32 charunique = 130001 + index;

		// The first ten fields must be numeric where parsed; Parse throws on malformed text and
		// the exception leaves this method.
		Int64 friendid = Int64.Parse(split[0]);
		Int64 expreward = Int64.Parse(split[1]);
		Int64 totalexp = Int64.Parse(split[2]);
		String charname = split[3];
		String vocation = split[4];
		String country = split[5];
		Int32 charkind = Int32.Parse(split[6]);
		Int32 charlevel = Int32.Parse(split[7]);
		Int32 weapon = Int32.Parse(split[8]);
		Int32 age = Int32.Parse(split[9]);

		String race = String.Empty;
		CHAR_KINDINFO kindInfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());
		if(kindInfo != null)
		{
			race = kindInfo.CHARRACE;
		}

		AddFriendInfo(friendid, expreward, totalexp, weapon, age, charid, charunique, charname, charlevel, charkind, race, vocation, country);

		m_nLastFriendIndex = index; // remember last index for use next time without index.

		return friendid;
	}

	/// <summary>
	/// Entries are indexed by position. Friends missing from the new list are not removed, but if
	/// the saved battle friend does not appear among parsed IDs the saved choice is reset to 0.
	/// </summary>
	public void SetFriendList(String flist)
	{
		if(flist == null || flist.Length <= 0)
		{
			return;
		}

		String[] strlist = flist.Split(GAME.CharDefine.ServerInfoSeperator, StringSplitOptions.None);
		if(strlist.Length < 1)
		{
			return;
		}

		Boolean bFind = false;
		Int64 selected = GetUseFriendID();
		for(Int32 i = 0; i < strlist.Length; ++i)
		{
			if(selected == SetFriendInfo(i, strlist[i]))
			{
				bFind = true;
			}
		}

		if(false == bFind)
		{
			SetUseFriendID(0L);
		}
	}

	public Int32 GetFriendNum()
	{
		return m_kFriendList.Count;
	}

	/// <summary>
	/// Refused at 50 friends or when the ID is already listed.
	/// </summary>
	public Boolean CheckFriendAdd(Int64 friendid)
	{
		if(GetFriendNum() >= 50)
		{
			return false;
		}

		GkCharFriendInfo friendInfo = GetFriendInfo(friendid);
		if(friendInfo != null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Non-positive IDs always give null, which also makes the unset battle friend (0) resolve to
	/// no friend.
	/// </summary>
	public GkCharFriendInfo GetFriendInfo(Int64 friendid)
	{
		if(friendid <= 0L)
		{
			return null;
		}

		if(m_kFriendList.Count <= 0)
		{
			return null;
		}

		foreach(GkCharFriendInfo pkFriendInfo in m_kFriendList)
		{
			if(pkFriendInfo.m_nFriendID == friendid)
			{
				return pkFriendInfo;
			}
		}

		return null;
	}

	public List<GkCharFriendInfo> GetFriendList()
	{
		return m_kFriendList;
	}

	/// <summary>
	/// If the deleted friend was the battle friend, cached skills and stats are cleared along with
	/// the saved choice.
	/// </summary>
	public void DeleteFriend(Int64 friendid)
	{
		GkCharFriendInfo pkFriendInfo = GetFriendInfo(friendid);
		if(pkFriendInfo != null)
		{
			m_kFriendList.Remove(pkFriendInfo);
		}

		if(GetUseFriendID() == friendid)
		{
			ClearUseFriend();
			SetUseFriendID(0L);
		}
	}

	/// <summary>
	/// The choice persists in PlayerPrefs under "SaveUseFriend". Below own level 21 it is forced to
	/// "0". A changed positive ID needs a listed friend of level 21 or more, else "0" is stored; a
	/// valid one also requests that friend's skills. Setting the same ID again sends nothing.
	/// </summary>
	public void SetUseFriendID(Int64 friendid)
	{
		GkCharUser charUser = TSingleton<GkCharManager>.Instance.GetMyChar();
		if(charUser == null)
		{
			return;
		}

		if(charUser.GetCharLevel() < 21)
		{
			PlayerPrefs.SetString("SaveUseFriend", "0");
			return;
		}

		if(GetUseFriendID() != friendid)
		{
			if(0 < friendid)
			{
				GkCharFriendInfo friendChar = GetFriendInfo(friendid);
				if(friendChar == null || 21 > friendChar.m_kMakeInfo.CharLevel)
				{
					PlayerPrefs.SetString("SaveUseFriend", "0");
					return;
				}

				SPPacket.SOCKET_FRIEND_SKILL_REQ req = new SPPacket.SOCKET_FRIEND_SKILL_REQ();
				req.fid = friendid;
				TSingleton<GameProtocol>.Instance.SendPacket(SPPacket.PID.eSOCKET_PacketID.SOCKET_FRIEND_SKILL_REQ, req);
			}

			PlayerPrefs.SetString("SaveUseFriend", friendid.ToString());
		}
	}

	public Int64 GetUseFriendID()
	{
		// GetString returns an empty string when the key is missing, which maps to 0 here.
		String fid = PlayerPrefs.GetString("SaveUseFriend");

		if(fid == null || fid.Length <= 0)
		{
			return 0L;
		}

		return Int64.Parse(fid);
	}

	public GkCharFriendInfo GetUseFriendInfo()
	{
		return GetFriendInfo(GetUseFriendID());
	}

	/// <summary>
	/// Resets only the cached skill strings and stats; the saved friend ID is left to
	/// SetUseFriendID.
	/// </summary>
	public void ClearUseFriend()
	{
		SetFriendBattleSkill(string.Empty, string.Empty);
		m_kUseFriendStatInfo.Init();
	}

	public void SetFriendBattleSkill(String skillinfo, String autskill)
	{
		m_szUseFriendSkillList = skillinfo;
		m_szUseFriendAutoSkill = autskill;
	}

	public String GetFriendSkillList()
	{
		return m_szUseFriendSkillList;
	}

	public String GetFriendAutoSkill()
	{
		return m_szUseFriendAutoSkill;
	}

	public void SetFriendStatInfo(Int32 charstr, Int32 chardex, Int32 charphy, Int32 charint, Int32 charluc,
								  Int32 charhp, Int32 charmp, Int32 addhp, Int32 addmp)
	{
		// The level comes from the battle friend's make-info when one is selected; otherwise the
		// previous level stays while all other stats are replaced.
		GkCharFriendInfo friendInfo = GetUseFriendInfo();
		if(friendInfo != null)
		{
			m_kUseFriendStatInfo.m_nLevel = friendInfo.m_kMakeInfo.CharLevel;
		}

		m_kUseFriendStatInfo.m_nSTR = charstr;
		m_kUseFriendStatInfo.m_nDEX = chardex;
		m_kUseFriendStatInfo.m_nPHY = charphy;
		m_kUseFriendStatInfo.m_nINT = charint;
		m_kUseFriendStatInfo.m_nLUC = charluc;
		m_kUseFriendStatInfo.m_nHP = charhp;
		m_kUseFriendStatInfo.m_nMP = charmp;
		m_kUseFriendStatInfo.m_nAddHP = addhp;
		m_kUseFriendStatInfo.m_nAddMP = addmp;
	}

	public GkCharStatInfo GetFriendStatInfo()
	{
		return m_kUseFriendStatInfo;
	}

	public GkCharCloneInfo GetFightUser()
	{
		return m_kFightUser;
	}

	/// <summary>
	/// Placed through SetChar as a clone, then stats, equipment, buffs, skills, auto skills and age
	/// are copied from m_kFightUser; returns null when placement fails or the slot holds a
	/// non-user.
	/// </summary>
	public GkCharUser CreateFightUser()
	{
		Int32 charpos = SetChar(m_kFightUser.m_kMakeInfo, true);
		GkCharUser fightUser = TSingleton<GkCharManager>.Instance.GetChar(charpos) as GkCharUser;
		if(fightUser != null)
		{
			fightUser.GetStatInfo().SetStat(m_kFightUser.m_kStatInfo);
			fightUser.GetEquipInfo().Set(m_kFightUser.m_kEquipInfo);
			fightUser.CopyBuffInfo(m_kFightUser.m_kBuffList);
			fightUser.CopySkillInfo(m_kFightUser.m_kSkillList);
			fightUser.CopyBattleAutoSkill(m_kFightUser.m_kAutoSkillList);
			fightUser.SetPlayAge(m_kFightUser.m_nAge);
		}

		return fightUser;
	}

	private void AddPostInfo(Int64 postid, Int32 readmsg, Int32 postype, String title, String msg, 
							 Int32 item1, Int32 num1, Int32 item2, Int32 num2, Int32 item3, Int32 num3, 
							 string param, Int64 postdate, Int32 crystal)
	{
		// A post with a known ID is rewritten in place through SetPostData and its items and
		// crystal are applied again; only new posts are appended.
		Boolean isNew = false;
		GkCharPostInfo postInfo = GetPostInfo(postid);

		if(postInfo == null)
		{
			postInfo = new GkCharPostInfo();
			isNew = true;
		}

		postInfo.SetPostData(postid, readmsg, postype, title, msg, param, postdate);
		postInfo.AddItem(item1, num1);
		postInfo.AddItem(item2, num2);
		postInfo.AddItem(item3, num3);
		postInfo.AddCrystal(crystal);

		if(isNew)
		{
			m_kPostList.Add(postInfo);
		}
	}

	public void SetPostInfo(String finfo)
	{
		if(finfo == null || finfo.Length <= 0)
		{
			return;
		}

		// Needs at least 14 fields; title and message sit at the end (12 and 13) while the numeric
		// fields come first.
		String[] split = finfo.Split(GAME.CharDefine.PostalDataSeperator, StringSplitOptions.None);
		if(split.Length < 14)
		{
			return;
		}

		AddPostInfo(
			Int64.Parse(split[0]),	//POSTID
			Int32.Parse(split[1]),	//READMSG
			Int32.Parse(split[2]),	//POSTYPE
			split[12],				//Title
			split[13],				//Msg
			Int32.Parse(split[3]),	//Item1
			Int32.Parse(split[4]),	//Num1
			Int32.Parse(split[5]),	//Item2
			Int32.Parse(split[6]),	//Num2
			Int32.Parse(split[7]),	//Item3
			Int32.Parse(split[8]),	//Num3
			split[9],				//Param
			Int64.Parse(split[10]),	//POSTDATE
			Int32.Parse(split[11])	//Crystal
		);

		// Keeps the highest post ID seen, not the most recent one parsed.
		if(Int64.Parse(split[0]) > m_nLastPostID)	//POSTID
		{
			m_nLastPostID = Int64.Parse(split[0]);	//POSTID
		}
	}

	public void SetPostList(String flist)
	{
		if(flist == null || flist.Length <= 0)
		{
			return;
		}

		String[] strlist = flist.Split(GAME.CharDefine.PostalInfoSeperator, StringSplitOptions.None);
		if(strlist.Length < 1)
		{
			return;
		}

		for(Int32 i = 0; i < strlist.Length; i++)
		{
			SetPostInfo(strlist[i]);
		}

		// Runs once after the whole list so the new-mail icon reflects every parsed post.
		SetNoticeNewPostal();
	}

	/// <summary>
	/// 읽지 않은 우편이 있는지 확인 후 MainSytemDlg의 Postal버튼 아이콘을 조작
	/// </summary>
	public void SetNoticeNewPostal()
	{
		MainSystemDlg dlg = TSingleton<GkUIManager>.Instance.GetMainSystemDlg();
		if(dlg != null)
		{
			// Stops at the first unread post (m_nReadMsg 0), so the sound plays once per call;
			// nothing changes if the main dialog is missing.
			for(Int32 i = 0; i < m_kPostList.Count; ++i)
			{
				if(m_kPostList[i].m_nReadMsg == 0)
				{
					dlg.SetPostalNew(true);

					TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_TUTORIAL");
					return;
				}
			}

			dlg.SetPostalNew(false);
		}
	}

	public List<GkCharPostInfo> GetPostList()
	{
		return m_kPostList;
	}

	public GkCharPostInfo GetPostInfo(Int64 postid)
	{
		// Non-positive IDs never match, so posts with such IDs are always appended as new by
		// AddPostInfo.
		if(postid <= 0L)
		{
			return null;
		}

		if(m_kPostList.Count <= 0)
		{
			return null;
		}

		foreach(GkCharPostInfo pkPostInfo in m_kPostList)
		{
			if(pkPostInfo.m_nPostID == postid)
			{
				return pkPostInfo;
			}
		}

		return null;
	}

	public Int64 GetLastPostID()
	{
		return m_nLastPostID;
	}
}
