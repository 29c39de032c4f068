/*
 * Holds one map area: its grid data record, its world center, its side, its linked areas and its
 * monsters. SetAreaInfo must run first. It resets the state, computes the center from the grid
 * position, and parses the monster, object and boss kinds. MakeAreaMonster later moves the center
 * to the ground and creates up to 20 regular monsters, plus the boss now or deferred to
 * MakeBossMonster. DeleteMonster and IsSafePos then work on the tracked monster array.
 */
using System;
using GAME;
using BradaRen;
using UnityEngine;

/// <summary>
///  영역 정보 클래스
/// </summary>
public class GkMapAreaInfo
{
	//[] member variable
	MAP_AREAINFO m_pkMapAreaInfo;
	private Vector3 kCenterPos = Vector3.zero;
	private eBattleCharType eAllyCharType;	// 민병이 소속된 팀
	/// <summary>
	/// Neighbouring area numbers, indexed by eMapAreaDirType. 0 means no link.
	/// </summary>
	private int[] LINK_AREANUM;
	private int nBossKind;
	/// <summary>
	/// arMonsterKind and arMonChar are parallel 20-slot arrays. A kind of 0 leaves that slot empty,
	/// and arMonChar[i] is the monster created from arMonsterKind[i].
	/// </summary>
	private int[] arMonsterKind;
	private GkCharMonster[] arMonChar;
	/// <summary>
	/// nCurMonsterCount tracks live regular monsters and drops in DeleteMonster. nTotalCreateCount
	/// counts every creation, the boss included, and never drops.
	/// </summary>
	private int nCurMonsterCount;
	private int nTotalCreateCount;
	private int[] arObjectKind;
	private int nAreaNum;
	private int nAreaSize;
	private int nAreaDistance;
	private bool bReadyBossCreate;			// Boss up중에는 생성 지연
	/// <summary>
	/// MONSTERCHARKIND and EWSNOBJECT are lists separated by '+'.
	/// </summary>
	private string[] CharSeperator = new string[]{"+"};
	//[] constructor/destructor
	public GkMapAreaInfo()
	{
		LINK_AREANUM = new int[(int)eMapAreaDirType.MAX_AREADIR_NUM];
		arMonsterKind = new int[20];
		arMonChar = new GkCharMonster[20];
		arObjectKind = new int[(int)eMapAreaDirType.MAX_AREADIR_NUM];
	}
	
	//[] member method	
	public virtual void Init()
	{
		m_pkMapAreaInfo = null;
		kCenterPos = Vector3.zero;
		// The militia of a friendly area is on the player's side (it takes the player's country
		// below); other areas set the enemy side.
		eAllyCharType = eBattleCharType.ALLY;
		for(int i = 0; i < (int)eMapAreaDirType.MAX_AREADIR_NUM; ++i) {
			LINK_AREANUM[i] = 0;
		}
		nBossKind = 0;
		for(int i = 0; i < 20; ++i) {
			arMonsterKind[i] = 0;
			arMonChar[i] = null;
		}
		nCurMonsterCount = 0;
		nTotalCreateCount = 0;
		for(int i = 0; i < (int)eMapAreaDirType.MAX_AREADIR_NUM; ++i) {
			arObjectKind[i] = 0;
		}
		nAreaNum = 0;
		nAreaSize = 0;
		nAreaDistance = 0;
		bReadyBossCreate = false;
	}
	
	public virtual void Dispose()
	{
		Init();
	}
	
	/// <summary>
	/// Resets the area, then derives everything from the data record. MONSTERCHARKIND and
	/// EWSNOBJECT equal to "N" mean an empty list.
	/// </summary>
	public void SetAreaInfo(MAP_AREAINFO areainfo, int areasize, int distance, int areacounty)
	{
		Init();
		
		m_pkMapAreaInfo = areainfo;

		// 센터 좌표값을 계산한다.
		kCenterPos.x = (areasize/2)+((m_pkMapAreaInfo.AREAPOSX-1)*(areasize+distance));
		// Grid cells are areasize wide with gaps of distance, and rows count down in z. Example:
		// areasize 10, distance 2, AREAPOSX 3 gives x = 5 + 2*12 = 29. With areacounty 4 and
		// AREAPOSY 1, z = 5 + 3*12 = 41.
		kCenterPos.z = (areasize/2)+((areacounty-m_pkMapAreaInfo.AREAPOSY)*(areasize+distance));
		
		if(IsAreaATB((int)eMapAreaATB.ATB_FRIENDLYAREA) == false)
			eAllyCharType = eBattleCharType.ENEMY;
		
		int number = 0;
		// get monster char list
		if (m_pkMapAreaInfo.MONSTERCHARKIND != "N")
		{
			string[] charList = m_pkMapAreaInfo.MONSTERCHARKIND.Split(CharSeperator, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < charList.Length; ++i)
			{
				// An entry that fails to parse leaves 0 at its index, so that slot creates no
				// monster.
				if (int.TryParse(charList[i], out number))
				{
					arMonsterKind[i] = number;
				}
			}
		}
		// object list
		if (m_pkMapAreaInfo.EWSNOBJECT != "N")
		{
			string[] objectList = m_pkMapAreaInfo.EWSNOBJECT.Split(CharSeperator, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < objectList.Length; ++i)
			{
				if (int.TryParse(objectList[i], out number))
				{
					arObjectKind[i] = number;
				}
			}
		}
		// get boss char kind
		if(areainfo.BOSSKIND == (int)eBattleCharKind.MON_TEST_TREE1)
		{
			// These two test boss kinds stand for team kinds supplied by GameClient. Any other
			// kind is used as stored.
			nBossKind = TSingleton<GameClient>.Instance.GetVSTeamMonKind1();
		}
		else if(areainfo.BOSSKIND == (int)eBattleCharKind.MON_TEST_TREE2)
		{
			nBossKind = TSingleton<GameClient>.Instance.GetVSTeamMonKind2();
		}
		else
		{
			nBossKind = areainfo.BOSSKIND;
		}
		
		nAreaSize = areasize;
		nAreaDistance = distance;
	}
	
	public virtual void Update()
	{
	}
	
	public int GetAreaIndex()
	{
		if (m_pkMapAreaInfo == null)
			return 0;
		
		return m_pkMapAreaInfo.AREAINDEX;
	}
	public int GetMapIndex()
	{
		if (m_pkMapAreaInfo == null)
			return 0;
		return m_pkMapAreaInfo.MAPINDEX;
	}
	public int GetAreaPosX()
	{
		if (m_pkMapAreaInfo == null)
			return 0;
		return m_pkMapAreaInfo.AREAPOSX;
	}
	public int GetAreaPosY()
	{
		if (m_pkMapAreaInfo == null)
			return 0;
		return m_pkMapAreaInfo.AREAPOSY;
	}
	/// <summary>
	/// True if any bit of atb is set in AREAATB. m_pkMapAreaInfo must be set first.
	/// </summary>
	public bool IsAreaATB(long atb)
	{
		return ((m_pkMapAreaInfo.AREAATB & atb) > 0 ) ? true : false;
	}
	public Vector3 GetCenterPos()
	{
		return kCenterPos;
	}
	public int GetAreaNum()
	{
		return nAreaNum;
	}
	public int GetAreaSize()
	{
		return nAreaSize;
	}
	public int GetAreaDistance()
	{
		return nAreaDistance;
	}
	public int[] GetMonsterCharKind()
	{
		if (m_pkMapAreaInfo == null)
			return null;
		return arMonsterKind;
	}
	public int GetBossCharKind()
	{
		return nBossKind;
	}
	/// <summary>
	/// Only the four exact unit vectors map to a direction. Any other vector, or a direction whose
	/// object kind is 0, gives false.
	/// </summary>
	public bool IsHaveBlockObject(Vector2 todir)
	{
		eMapAreaDirType dirtype = eMapAreaDirType.MAX_AREADIR_NUM;
		if (todir.Equals(Vector2.right))
			dirtype = eMapAreaDirType.AREADIR_EAST;
		if (todir.Equals(Vector2.left))
			dirtype = eMapAreaDirType.AREADIR_WEST;
		if (todir.Equals(Vector2.up))
			dirtype = eMapAreaDirType.AREADIR_NORTH;
		if (todir.Equals(Vector2.down))
			dirtype = eMapAreaDirType.AREADIR_SOUTH;
		if (dirtype == eMapAreaDirType.MAX_AREADIR_NUM || arObjectKind[(int)dirtype] == 0)
		{
			return false;
		}

		return true;
	}
	public void SetLinkAreaNum(eMapAreaDirType dirtype, int areanum)
	{
		LINK_AREANUM[(int)dirtype] = areanum;
	}
	public int GetLinkAreaNum(eMapAreaDirType dirtype)
	{
		return LINK_AREANUM[(int)dirtype];
	}
	public eBattleCharType GetAllyCharType()
	{
		return eAllyCharType;
	}
	/// <summary>
	/// Must follow SetAreaInfo. Only the boss is counted in the return value, 0 or 1. Regular
	/// monsters appear in GetMonsterCount instead.
	/// </summary>
	public int MakeAreaMonster(int areasize, int areanum)
	{
		nAreaNum = areanum;
		
		// The center is replaced by a ray-cast point, which is where monsters are placed from here
		// on.
		Vector3 raypos = TSingleton<GameClient>.Instance.GetRaycastPos(kCenterPos.x, kCenterPos.z);
		kCenterPos = raypos;
		
		string countryname = GkBattleManager.BattleEnemyCountry();
		// Monsters take the enemy country, unless this area's side equals the player's side; then
		// they take the player character's country code.
		if (eAllyCharType == GkBattleManager.MyCharType)
		{
			GkCharUser user = TSingleton<GkCharManager>.Instance.GetMyChar();
			if (user != null)
			{
				countryname = user.GetCharCountryCode();
			}
		}
		
		int bosscount = 0;
		int charkind = 0;
        // Areas with ATB_NONMONMIDDLE get a boss only, with no regular monsters.
        if (!IsAreaATB((long)eMapAreaATB.ATB_NONMONMIDDLE))
        {
		    for (int i = 0; i < 20; ++i)
		    {
			    charkind = arMonsterKind[i];

                GkCharMonster charmonster = CreateDungeonChar(charkind, areasize, false, countryname);
			    if (charmonster != null)
			    {
				    arMonChar[i] = charmonster;
				    ++nCurMonsterCount;
				    ++nTotalCreateCount;
			    }
		    }		
        }
        
		// create boss
        if (!TSingleton<GkMapManager>.Instance.IsCurrentMapATB((long)(eMapLayoutATB.MATB_FRIENDLYAREA | eMapLayoutATB.MATB_CHARACTERPOSITION)) ||
            m_pkMapAreaInfo.BOSSACTION.Length < 2)
		{
            // The boss is created now unless IsCurrentMapATB is true for the combined flags and
            // BOSSACTION has at least two characters. In that case creation waits for
            // MakeBossMonster.
            GkCharMonster charmonster = CreateDungeonChar(nBossKind, areasize, true, countryname);
			if(charmonster != null)
			{
				bosscount = 1;
				++nTotalCreateCount;
			}
			bReadyBossCreate = false;
		}
		else
		{
			bReadyBossCreate = true;
		}
		return bosscount;
	}
	/// <summary>
	/// Creates a boss that MakeAreaMonster deferred. Unlike that path, it adds the boss to the
	/// current map's total and enemy counts itself. It uses the stored nAreaSize because no size is
	/// passed in.
	/// </summary>
	public void MakeBossMonster()
	{
		if (bReadyBossCreate == false)
			return;
		
		GkMapBase curmapinfo = TSingleton<GkMapManager>.Instance.GetCurrentMapInfo();
		if (curmapinfo == null)
			return;
		
		string countryname = GkBattleManager.BattleEnemyCountry();
		if (eAllyCharType == GkBattleManager.MyCharType)
		{
			GkCharUser user = TSingleton<GkCharManager>.Instance.GetMyChar();
			if (user != null)
			{
				countryname = user.GetCharCountryCode();
			}
		}

        GkCharMonster charmonster = CreateDungeonChar(nBossKind, nAreaSize, true, countryname);
		if(charmonster != null)
		{
			++nTotalCreateCount;
			// 몬스터 카운트 추가
			curmapinfo.AddMapTotalMonsterCount(1);
			curmapinfo.AddMapEnemyMonsterCount(1);
		}
	}
	/// <summary>
	/// Returns null for kind 0 or kind/monster data not found.
	/// </summary>
	private GkCharMonster CreateDungeonChar(int charkind, int areasize, bool bBoss, string country)
	{
		if (charkind == 0) {
			return null;
		}
			
		CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(charkind.ToString());
		if (kindinfo == null) {
			return null;
		}
		CHAR_MONSTERINFO charmonster = TSingleton<GkGameDataManager>.Instance.GetCharMonsterInfo(kindinfo.NAMEKEY);
		if (charmonster == null) {
			return null;
		}
		int nCreateCount = TSingleton<GkBattleManager>.Instance.GetCharCreateCount();
		NEW_MAKECHAR_INFO monsterData = new NEW_MAKECHAR_INFO();
		// Unique and ID come from the battle manager's creation count. Example: count 3 gives
		// unique 110004 and ID 2004.
		monsterData.CharUnique = 110001 + nCreateCount;
		monsterData.CharID = 2001 + nCreateCount;
		monsterData.CharName = kindinfo.NAMEKEY;
		monsterData.CharLevel = charmonster.BASELEVEL;
		monsterData.CharKind = charkind;
		monsterData.CharRace = "Monster";
		monsterData.CharVocation = charmonster.VOCATION;
		monsterData.CharCountry = country;
        int charpos = TSingleton<GkCharManager>.Instance.SetChar(monsterData, true);
        GkCharMonster monster = TSingleton<GkCharManager>.Instance.GetChar(charpos) as GkCharMonster;
		if (monster != null) {
			Vector3 centerpos = GetCenterPos();
			monster.SetReservePos(centerpos.x, centerpos.y, centerpos.z);
			monster.SetMoveCenterPos(centerpos, areasize);

            // A kind with BC_NONBOSS is never prepared as a boss, even if bBoss was requested.
            if (kindinfo.IsATB((long)eBattleCharKindATB.BC_NONBOSS))
            {
		        bBoss = false;
		    }
		
			TSingleton<GkBattleManager>.Instance.PrepareBattleEnemyChar(monster, nAreaNum, eAllyCharType, bBoss, m_pkMapAreaInfo.BOSSACTION);
		}		
		
		return monster;
	}
	public int GetMonsterCount()
	{
		return nCurMonsterCount;
	}
	public GkCharMonster GetMonster(int index)
	{
		if (index < 0 || index >= 20)
		{
			return null;
		}

		return arMonChar[index];
	}
	/// <summary>
	/// Clears the first valid tracked monster with this ID and decrements the live count. Unknown
	/// IDs change nothing.
	/// </summary>
	public void DeleteMonster(int id)
	{
		for (int i = 0; i < 20; ++i)
		{
			if (arMonChar[i] == null || arMonChar[i].IsValidChar() == false)
			{
				continue;
			}
			
			if (arMonChar[i].GetID() != id)
			{
				continue;
			}
			
			arMonChar[i] = null;
			--nCurMonsterCount;
			break;
		}
	}
	/// <summary>
	/// A position is unsafe if any valid tracked monster is within the sum of their bounds.
	/// Example: monster bound 1.5 and checkbound 0.5 give 2.0, so a monster exactly 2.0 away makes
	/// it unsafe.
	/// </summary>
	public bool IsSafePos(Vector3 checkpos, float checkbound)
	{
		for (int i = 0; i < 20; ++i)
		{
			if (arMonChar[i] == null || arMonChar[i].IsValidChar() == false)
			{
				continue;
			}
			
			Vector3 charpos = arMonChar[i].GetCharPos();
			float boundx = arMonChar[i].GetCharBoundX();
			
			if (Vector3.Distance(charpos, checkpos) <= (boundx + checkbound))
			{
				return false;
			}
		}
		return true;
	}	
}
