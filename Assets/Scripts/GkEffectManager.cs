/*
 * Keeps one hidden prefab original per effect type, parented under a per-type root object that
 * sits under one top-level root, and spawns GkEffectBase clones of those originals on request.
 * Initialize must run before AddEffect, because AddEffect returns null when the type's root is
 * missing. PreloadEffect then fills the originals through GkBundleManager. Each frame, Update
 * moves following effects and queues expired ones in the delete list, and LateUpdate disposes the
 * queued ones and drops them from the live list. The battle-skill and bullet variants load their
 * original from a given bundle name on first use and add one second to the requested lifetime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RenbeRia;
using ObvaTec;
using GAME;

public class GkEffectManager : TSingleton<GkEffectManager>	
{
	/// <summary>
	/// Created in the constructor and handed to GameClient.PutOnDontDestroyRoot in Initialize, so
	/// every type root and every original below it lives under this object.
	/// </summary>
	private GameObject	m_kEffectRoot;							// 모든 이펙트 객체의 부모
	/// <summary>
	/// Indexed by (int)eEffectType. An entry stays null until CreateEffectRoot fills it; Initialize
	/// fills only the types below EFFECT_BATTLESKILL.
	/// </summary>
	private GameObject[] m_kEffectTypeRoot;						// eFfectType 별로 Root를 분류

	/// <summary>
	/// Same indexing as the type roots. Each entry is an inactive, already scaled original; live
	/// effects are Instantiate copies of it.
	/// </summary>
	private GameObject[] m_kEffectTypeOriginal;					// 이펙트 원본
	
	/// <summary>
	/// Every live GkEffectBase made by AddEffect, AddBattleSkillEffect or AddRangeBulletEffect.
	/// Objects from SetCloneIndendentEffect are not tracked here.
	/// </summary>
	private List<GkEffectBase>	m_kEffectMakeList;				// 이펙트 목록							
	/// <summary>
	/// Effects that Update found expired or that DeleteEffect queued. LateUpdate empties it every
	/// frame it holds anything.
	/// </summary>
	private List<GkEffectBase>	m_kEffectDeleteList;			// 삭제 예정인 이펙트 목록	
	
	// constructor
	private GkEffectManager()
	{
		// build effect root
		m_kEffectRoot = new GameObject("_EffectRoot");

        // Both arrays are sized by MAX_EFFECT_NUM, so any enum value below it indexes them
        // directly.
        m_kEffectTypeRoot = new GameObject[(int)GAME.eEffectType.MAX_EFFECT_NUM];

        m_kEffectTypeOriginal = new GameObject[(int)GAME.eEffectType.MAX_EFFECT_NUM];
		
		m_kEffectMakeList = new List<GkEffectBase>();		
		m_kEffectDeleteList = new List<GkEffectBase>();		
	}
	
	// initialize
	public bool Initialize()
	{
		// 타입별 이펙트 Root 작성
		for(eEffectType kType = 0; kType < eEffectType.EFFECT_BATTLESKILL; kType++)
		{			
			// Types from EFFECT_BATTLESKILL upward get no root here; AddBattleSkillEffect creates
			// theirs on demand.
			CreateEffectRoot((int)kType);				
		}

		// 최상위 오브젝트는 항상 보이도록..
		GameClient.Instance.PutOnDontDestroyRoot(m_kEffectRoot.transform);

		// Always returns true.
		return true;
	}

	/// <summary>
	/// Builds a child of the top-level root named "Root_" plus the enum name, for example
	/// "Root_EFFECT_HIT".
	/// </summary>
	void CreateEffectRoot(int efindex)   // starbattle 에서 effect root object 생성 방식이 변경되어 함수처리로 수정함.
	{
		// The early return makes repeated calls harmless, so Initialize and AddBattleSkillEffect
		// can both call it without making duplicate roots.
		if(m_kEffectTypeRoot[efindex] != null)
			return;

		m_kEffectTypeRoot[efindex] = new GameObject("Root_" + ((GAME.eEffectType)efindex).ToString());
		if(m_kEffectTypeRoot[efindex] != null)
		{
			m_kEffectTypeRoot[efindex].transform.parent = m_kEffectRoot.transform;				
		}
	}

	// update
	public void Update()
	{
		// effect update
		if(m_kEffectMakeList.Count > 0)
		{
			// An effect whose clone failed keeps IsSetData false and a lifetime of 0.
			// IsFinishedLifeTime is then true once Time.time is above 0, so the effect is queued
			// for deletion on its first pass.
			foreach(var pkBase in m_kEffectMakeList)
			{
				if(pkBase != null)
				{
					if(pkBase.IsSetData())
					{
                        pkBase.Update();
					}

					// An expired effect is hidden at once but stays in the live list until
					// LateUpdate disposes it.
					if(pkBase.IsFinishedLifeTime())
					{
						pkBase.HideEffectObject();
						m_kEffectDeleteList.Add(pkBase);
					}
				}
			}
		}
	}

	public void LateUpdate()
	{
		// 종료된 이펙트 삭제
		if(m_kEffectDeleteList.Count > 0)
		{
			foreach(var pkBase in m_kEffectDeleteList)
			{
				// The lifetime is checked again here. After DeleteEffect sets it to 0 in this
				// frame, Time.time minus lifetime is exactly 0, so the effect is skipped here and
				// removed from the queue by Clear. On the next frame Update finds it expired and
				// queues it again, and only then is it disposed.
				if(pkBase != null && pkBase.IsFinishedLifeTime())
				{	
					pkBase.HideEffectObject();
                    // Dispose destroys the cloned GameObject and resets the wrapper. Removing the
                    // wrapper from the live list ends its per-frame updates.
                    pkBase.Dispose();

                    m_kEffectMakeList.Remove(pkBase);
				}
			}
			// Entries that were not disposed fall out of the queue here but stay in the live list.
			m_kEffectDeleteList.Clear();
		}		
	}
	
	// 초기 이펙트 프리로드
    public void PreloadEffect()
    {
		// Each call fills one original slot. LoadEffect returns false for a type that is already
		// loaded, and for a type that has no scale case and lies outside the battle-skill range.
		LoadEffect(GAME.eEffectType.EFFECT_GENERATE1, "generate");	
		LoadEffect(GAME.eEffectType.EFFECT_GENERATE2, "generate2");	
		LoadEffect(GAME.eEffectType.EFFECT_CRYSTALSOUL, "crystalsoul");	
		LoadEffect(GAME.eEffectType.EFFECT_COLLECT, "collect");	
		LoadEffect(GAME.eEffectType.EFFECT_TARGETING, "targeting");
		
		// hiteffect
		LoadEffect(GAME.eEffectType.EFFECT_SLASH, "slasheffect");	
		LoadEffect(GAME.eEffectType.EFFECT_HIT, "hiteffect");	
		LoadEffect(GAME.eEffectType.EFFECT_FIREHIT, "firehit");	
		LoadEffect(GAME.eEffectType.EFFECT_LIGHTHIT, "lightninghit");	
		LoadEffect(GAME.eEffectType.EFFECT_POISONHIT, "poisonhit");	
		LoadEffect(GAME.eEffectType.EFFECT_EVILHIT, "evilhit");	
		LoadEffect(GAME.eEffectType.EFFECT_MAGICHIT, "magichit");	
		LoadEffect(GAME.eEffectType.EFFECT_BLOODHIT, "bloodhit");	
		LoadEffect(GAME.eEffectType.EFFECT_BLACKHIT, "blackhit");	
		LoadEffect(GAME.eEffectType.EFFECT_PURPLEHIT, "purplehit");	
		LoadEffect(GAME.eEffectType.EFFECT_STAGEHIT, "stagehit");
		
		// 안개, 먼지
		LoadEffect(GAME.eEffectType.EFFECT_SIMPLESMOKE, "simplesmoke");	
		LoadEffect(GAME.eEffectType.EFFECT_WHITESMOKE, "whitesmoke");	
		LoadEffect(GAME.eEffectType.EFFECT_BLACKSMOKE, "blacksmoke");		
		
		// 보상 표시
		LoadEffect(GAME.eEffectType.EFFECT_DROPGOLD, "dropgold");			
		LoadEffect(GAME.eEffectType.EFFECT_DROPMANA, "dropmana");		
		LoadEffect(GAME.eEffectType.EFFECT_LEVELUP, "levelup");		
		
		// 이동 마크
		LoadEffect(GAME.eEffectType.EFFECT_MOVEMARK, "movemark");				
		
		// 이동체
		LoadEffect(GAME.eEffectType.EFFECT_FAKESHADOW, "fakeshadow");	
		
		// 차지 손 이펙트
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE1, "chargrade1");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE2, "chargrade2");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE3, "chargrade3");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE4, "chargrade4");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE5, "chargrade5");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE6, "chargrade6");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE7, "chargrade7");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE8, "chargrade8");
		LoadEffect(GAME.eEffectType.EFFECT_CHARGRADE9, "chargrade9");
		
		// Boss 등장 이펙트
		LoadEffect(GAME.eEffectType.EFFECT_BOSSFX, "bossfx");		
		
		// Stage 이펙트
		LoadEffect(GAME.eEffectType.EFFECT_RISINGATTACK, "rising1");
		LoadEffect(GAME.eEffectType.EFFECT_RISINGDEFENSE, "rising2");
		
		// 특화 스킬
		LoadEffect(GAME.eEffectType.EFFECT_DASHMELEE, "dashmelee");
		LoadEffect(GAME.eEffectType.EFFECT_HEALAREA, "healarea");
		LoadEffect(GAME.eEffectType.EFFECT_TRAPAREA, "traparea");
		LoadEffect(GAME.eEffectType.EFFECT_HEALINGSTAGE, "stagerecovery");
		LoadEffect(GAME.eEffectType.EFFECT_ENHANCEEFFECT, "enhanceeffect");
		LoadEffect(GAME.eEffectType.EFFECT_SCREENCRAFT, "screencraft");
		
		// 원거리 스킬
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW11, "bulletarrow11");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW12, "bulletarrow12");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW13, "bulletarrow13");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW21, "bulletarrow21");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW22, "bulletarrow22");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW23, "bulletarrow23");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW31, "bulletarrow31");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW32, "bulletarrow32");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW33, "bulletarrow33");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW41, "bulletarrow41");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW42, "bulletarrow42");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_ARROW43, "bulletarrow43");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC11, "bulletmagic11");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC12, "bulletmagic12");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC21, "bulletmagic21");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC22, "bulletmagic22");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC31, "bulletmagic31");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC32, "bulletmagic32");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC41, "bulletmagic41");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC42, "bulletmagic42");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC51, "bulletmagic51");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC52, "bulletmagic52");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC61, "bulletmagic61");
		LoadEffect(GAME.eEffectType.EFFECT_BULLET_MAGIC62, "bulletmagic62");
				
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_SLEEP, "buffsleep");							// 수면
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_POISON, "buffpoison");							// 중독
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_DARK, "buffdark");							    // 실명
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_FREEZE, "bufffreeze");		                    // 냉각
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_FEAR, "bufffear");				                // 공포
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_WEAKEN, "buffweaken");			                // 약화
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_FAINT, "bufffaint");			                // 혼절
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_CURE, "buffcure");				                // 치료
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_RECOVER, "buffrecovery");						// 화력 
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_PROTECT, "buffprotect");					// 보호 
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_STONEBODY, "stonebody");						// 석화
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_OVERMIND, "overmind");						// 오버마인드
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_INVISIBLE, "invisible");						// 투명화.
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_REFLECT, "reflect");						// 반사
		LoadEffect(GAME.eEffectType.EFFECT_BUFF_HOLYSPIRIT, "holyspirit");						// 수호천사
    }
	
    /// <summary>
    /// Returns true only when a new original was loaded. It returns false if the slot is already
    /// filled, the type is not handled, or the bundle returns null. The scale multiplies the
    /// original's localScale once, so every clone inherits it. For example, a TARGETING original at
    /// scale 1 becomes 3.2, and ChangeScale(2) on a clone makes that clone 6.4.
    /// </summary>
    private bool LoadEffect(GAME.eEffectType loadtype, string effectname)
    {
        int efindex = (int)loadtype;          
        // Without this guard a second load would replace the stored original with a new one.
        if (m_kEffectTypeOriginal[efindex] != null)
            return false;

		float effectscale = 1.0f;
		bool bNeedChangeLayer = false;
		
		// 타입별 이펙트 로딩
		switch(loadtype)
		{
            // Effect 추가시 여기에 scale을 설정
            case GAME.eEffectType.EFFECT_GENERATE1:			effectscale = 1.5f;	break;
			case GAME.eEffectType.EFFECT_GENERATE2:		effectscale = 1.5f;	break;
			case GAME.eEffectType.EFFECT_CRYSTALSOUL:		effectscale = 2.5f;	break;
			case GAME.eEffectType.EFFECT_COLLECT:			effectscale = 2.6f;	break;
			case GAME.eEffectType.EFFECT_TARGETING:		effectscale = 3.2f;	break;
			
			// These nine hit types fall through to the shared scale of 2.0.
			case GAME.eEffectType.EFFECT_HIT:				
			case GAME.eEffectType.EFFECT_FIREHIT:			
			case GAME.eEffectType.EFFECT_LIGHTHIT:	
			case GAME.eEffectType.EFFECT_POISONHIT: 
			case GAME.eEffectType.EFFECT_EVILHIT: 
			case GAME.eEffectType.EFFECT_MAGICHIT: 
			case GAME.eEffectType.EFFECT_BLOODHIT: 
			case GAME.eEffectType.EFFECT_BLACKHIT:
			case GAME.eEffectType.EFFECT_PURPLEHIT: 		effectscale = 2.0f;	break;
			case GAME.eEffectType.EFFECT_STAGEHIT:			effectscale = 2.6f;	break;
			case GAME.eEffectType.EFFECT_SLASH:			effectscale = 2.5f;	break;
					
			
			// 안개, 먼지
			case GAME.eEffectType.EFFECT_SIMPLESMOKE:		effectscale = 1.4f;	break;
			case GAME.eEffectType.EFFECT_WHITESMOKE:		effectscale = 1.2f;	break;	
			case GAME.eEffectType.EFFECT_BLACKSMOKE:		effectscale = 1.0f;	break;			
				
			// 보상 표시
			case GAME.eEffectType.EFFECT_DROPGOLD:			effectscale = 2.0f;	break;
			case GAME.eEffectType.EFFECT_DROPMANA:			effectscale = 1.0f;	break;
			case GAME.eEffectType.EFFECT_LEVELUP:			effectscale = 1.3f;	break;
					
			// 이동 마크
			case GAME.eEffectType.EFFECT_MOVEMARK:			effectscale = 1.0f;	break;
					
			// 이동체
			case GAME.eEffectType.EFFECT_FAKESHADOW:		effectscale = 4.0f;	break;
					
			// 차지 손 이펙트
			case GAME.eEffectType.EFFECT_CHARGRADE1: effectscale = 0.7f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE2: effectscale = 0.72f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE3: effectscale = 0.74f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE4: effectscale = 0.76f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE5: effectscale = 0.77f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE6: effectscale = 0.78f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE7: effectscale = 0.79f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE8: effectscale = 0.81f;	break;
			case GAME.eEffectType.EFFECT_CHARGRADE9: effectscale = 0.82f;	break;
					
			// Boss 등장 이펙트
			case GAME.eEffectType.EFFECT_BOSSFX:				effectscale = 1.0f;	break;
					
			// Stage 이펙트
			case eEffectType.EFFECT_RISINGATTACK:				effectscale = 2.0f;	break;
			case eEffectType.EFFECT_RISINGDEFENSE:				effectscale = 2.0f;	break;
			
			// 특화 스킬
			case eEffectType.EFFECT_DASHMELEE:				effectscale = 1.2f;	break;
			case eEffectType.EFFECT_HEALAREA:				effectscale = 1.8f;	break;
			case eEffectType.EFFECT_TRAPAREA:				effectscale = 2.6f;	break;
			case eEffectType.EFFECT_HEALINGSTAGE:			effectscale = 1.6f;	break;
			case eEffectType.EFFECT_ENHANCEEFFECT:			effectscale = 1.8f;	break;
		    case eEffectType.EFFECT_SCREENCRAFT:			effectscale = 1.8f;	break;

            // 원거리 스킬
            case eEffectType.EFFECT_BULLET_ARROW11:		effectscale = 0.4f;	break;
			case eEffectType.EFFECT_BULLET_ARROW12:		effectscale = 0.44f;	break;
			case eEffectType.EFFECT_BULLET_ARROW13:		effectscale = 0.48f;	break;
			case eEffectType.EFFECT_BULLET_ARROW21:		effectscale = 0.52f;	break;
			case eEffectType.EFFECT_BULLET_ARROW22:		effectscale = 0.56f;	break;
			case eEffectType.EFFECT_BULLET_ARROW23:		effectscale = 0.6f;	break;
			case eEffectType.EFFECT_BULLET_ARROW31:		effectscale = 0.64f;	break;
			case eEffectType.EFFECT_BULLET_ARROW32:		effectscale = 0.68f;	break;
			case eEffectType.EFFECT_BULLET_ARROW33:		effectscale = 0.72f;	break;
			case eEffectType.EFFECT_BULLET_ARROW41:		effectscale = 0.76f;	break;
			case eEffectType.EFFECT_BULLET_ARROW42:		effectscale = 0.8f;	break;
			case eEffectType.EFFECT_BULLET_ARROW43:		effectscale = 0.84f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC11:		effectscale = 1.5f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC12:		effectscale = 1.5f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC21:		effectscale = 1.6f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC22:		effectscale = 1.6f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC31:		effectscale = 1.7f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC32:		effectscale = 1.7f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC41:		effectscale = 1.8f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC42:		effectscale = 1.8f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC51:		effectscale = 1.9f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC52:		effectscale = 1.9f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC61:		effectscale = 2.0f;	break;
			case eEffectType.EFFECT_BULLET_MAGIC62:		effectscale = 2.0f;	break;
						
			// 상태 이상 효과
			case eEffectType.EFFECT_BUFF_SLEEP:		
			case eEffectType.EFFECT_BUFF_POISON:		
			case eEffectType.EFFECT_BUFF_DARK:						
			case eEffectType.EFFECT_BUFF_FREEZE:		
			case eEffectType.EFFECT_BUFF_FEAR:		
			case eEffectType.EFFECT_BUFF_WEAKEN:		
			case eEffectType.EFFECT_BUFF_FAINT:		
			case eEffectType.EFFECT_BUFF_CURE:		
			case eEffectType.EFFECT_BUFF_RECOVER:	
			case eEffectType.EFFECT_BUFF_PROTECT:		effectscale = 1.5f;	break;										// 수면 공포 약화 혼절 화력	보호막
			
			// 2010. 09. 13 CBT 4 추가
			case eEffectType.EFFECT_BUFF_STONEBODY:				effectscale = 1.4f;	break;
			case eEffectType.EFFECT_BUFF_OVERMIND:				effectscale = 1.8f;	break;
			case eEffectType.EFFECT_BUFF_INVISIBLE:				effectscale = 1.5f;	break;
			
			// CBT5 추가 
			case eEffectType.EFFECT_BUFF_REFLECT:               effectscale = 1.2f; break;
			case eEffectType.EFFECT_BUFF_HOLYSPIRIT:			effectscale = 1.6f; break;
			
			default:
				// Battle-skill types keep the default scale of 1.0. Any other type without a case
				// returns false and loads nothing.
				if((int)loadtype >= (int)GAME.eEffectType.EFFECT_BATTLESKILL && (int)loadtype <= (int)GAME.eEffectType.EFFECT_BATTLESKILL_END)
				{
					
				}
				else
					return false;
				break;
		}
		
		// The returned object is used directly as the original; it is never cloned at this step.
		m_kEffectTypeOriginal[efindex] = GkBundleManager.Instance.LoadEffect(effectname);
		if(m_kEffectTypeOriginal[efindex] != null)
		{
			if(bNeedChangeLayer == true)
			{
				// 큐브 전용 이펙트(원근법 반대)니까, UI layer로 변경
				ObvaTec.SPUtil._SetLayerRecursively(UnityEngine.LayerMask.NameToLayer("UI"), m_kEffectTypeOriginal[efindex].transform);
			}
			//효과missing현상 해결을 위해 아래 로직과 같이 이펙트의 각 루트를 만들어놓고 다른 경로에 이펙트를 달아주도록 수정
			m_kEffectTypeOriginal[efindex].transform.parent = m_kEffectTypeRoot[efindex].transform;
			// The scale is applied to the original, not the clones, so GkEffectBase never has to
			// know the per-type scale.
			m_kEffectTypeOriginal[efindex].transform.localScale *= effectscale;
			// The original stays inactive; GkEffectBase activates each clone after instantiating
			// it.
			m_kEffectTypeOriginal[efindex].SetActive(false);
			return true;
		}
		
		return false;
	}
	
	// 해당 타입의 이펙트 원본을 반환
    private GameObject GetOriginalEffect(GAME.eEffectType etype)
	{
        int efindex = (int)etype;        
		
		// Returns null for an index out of range, and the slot itself is null for any type not yet
		// loaded.
		if(efindex < 0 || efindex >= m_kEffectTypeOriginal.Length)
			return null;
				
		return m_kEffectTypeOriginal[efindex];
	}

	// Effect Update
	public GkEffectBase AddEffect(GAME.eEffectType etype, Vector3 pos)
	{
		// No lazy loading happens here. The type needs a root from Initialize and an original from
		// PreloadEffect, or the call returns null.
		int efindex = (int)etype;				
		if (efindex < 0 || efindex >= m_kEffectTypeRoot.Length)
			return null;

		if (m_kEffectTypeRoot[efindex] == null)
			return null;
			
		GameObject original = GetOriginalEffect(etype);	// 복제할 원본
		if(original == null)
		{
			return null;
		}		
					
		// 이펙트 생성
		GkEffectBase pkBase = new GkEffectBase();
		// SetEffect clones the original at the world position pos under the type root, with the
		// default 4-second lifetime set by GkEffectBase.
		pkBase.SetEffect(etype, pos, m_kEffectTypeRoot[efindex], original);
		m_kEffectMakeList.Add(pkBase);
		
		return pkBase;
	}	
	
	// Effect Update(기존 객체를 복사 - Transform 상속안함)
	public GameObject SetCloneIndendentEffect(GAME.eEffectType etype, GameObject pkRoot, Vector3 localpos, float localscale)
	{
		GameObject original = GetOriginalEffect(etype);	// 복제할 원본
		if(original == null || pkRoot == null)
		{
			return null;
		}	
					
		GameObject pkEffect = GameObject.Instantiate(original) as GameObject;

		if(pkEffect != null)
		{			
			pkEffect.transform.parent = pkRoot.transform;
			pkEffect.transform.localPosition = localpos;
			pkEffect.transform.localScale *= localscale;
			pkEffect.SetActive(true);
		}
	
		return pkEffect;
	}	

	// Effect Update(사용할 스킬 번들에서 Effect 사용하도록..)
	public GameObject AddBattleSkillEffect(GAME.eEffectType etype, Vector3 pos, string bundlename, float lifetime, float scale)
	{
		// Unlike AddEffect, this method creates a missing root and loads a missing original from
		// bundlename. It returns the GameObject rather than the wrapper, so callers cannot pass
		// the result to DeleteEffect.
		int efindex = (int)etype;				
		if (efindex < 0 || efindex >= m_kEffectTypeRoot.Length)
			return null;

		if (m_kEffectTypeRoot[efindex] == null)
        {
            // The second null check below covers a root that still could not be made.
            CreateEffectRoot(efindex);
			if (m_kEffectTypeRoot[efindex] == null)
				return null;
		}
			
		GameObject original = GetOriginalEffect(etype);	// 복제할 원본
		if(original == null)
		{
			// 원본이 없으면 로딩
			if(LoadEffect(etype, bundlename) == false)
				return null;
			
			// 복제 원본의 핸들 가져오기
			original = GetOriginalEffect(etype);
			if(original == null)
			{
				return null;
			}
		}		
		
		// 이펙트 생성
		GkEffectBase pkBase = new GkEffectBase();
		pkBase.SetEffect(etype, pos, m_kEffectTypeRoot[efindex], original);

		// The lifetime is counted from now plus one extra second. For example, lifetime 2.5 gives
		// an expiry 3.5 seconds after this call. This replaces the 4-second default set in
		// SetEffect.
		pkBase.SetLifeTime( lifetime + 1.0f);						// 1초 추가
		// ChangeScale does nothing for 1.0. Otherwise it multiplies on top of the per-type scale
		// already on the original.
		pkBase.ChangeScale(scale);		
		m_kEffectMakeList.Add(pkBase);
		
		return pkBase.GetEffectObject();
	}
	
	// Effect Update(스킬 번들에 포함되지 않고 게임에 포함되어있는 Effect 사용하도록..)
	public GameObject AddRangeBulletEffect(GAME.eEffectType etype, Vector3 pos, string bundlename, float lifetime, float scale)
	{
		// Same as AddBattleSkillEffect, except that a missing type root is not created: the call
		// returns null instead.
		int efindex = (int)etype;				
		if (efindex < 0 || efindex >= m_kEffectTypeRoot.Length)
			return null;

		if (m_kEffectTypeRoot[efindex] == null)
			return null;
			
		GameObject original = GetOriginalEffect(etype);	// 복제할 원본
		if(original == null)
		{
			// 원본이 없으면 로딩
			if(LoadEffect(etype, bundlename) == false)
				return null;
			
			// 복제 원본의 핸들 가져오기
			original = GetOriginalEffect(etype);
			if(original == null)
			{
				return null;
			}
		}		
		
		// 이펙트 생성
		GkEffectBase pkBase = new GkEffectBase();
		pkBase.SetEffect(etype, pos, m_kEffectTypeRoot[efindex], original);

		// The same extra second is added to the lifetime as in the battle-skill path.
		pkBase.SetLifeTime( lifetime + 1.0f);						// 1초 추가
		pkBase.ChangeScale(scale);		
		m_kEffectMakeList.Add(pkBase);
		
		return pkBase.GetEffectObject();
	}

	// 이펙트 강제 삭제(외부에서 강제 삭제 시그널이 왔을 때)
	public void DeleteEffect(GkEffectBase effectbase)
	{
		// Wrappers not in the live list, including ones already disposed and removed, are ignored.
		if(m_kEffectMakeList.Contains(effectbase) == false)
			return;
		
		// The Contains check keeps a wrapper from being queued twice in the same frame.
		if(m_kEffectDeleteList.Contains(effectbase) == false)
		{
			// Setting the lifetime to 0 makes the expiry equal to the current Time.time.
			// IsFinishedLifeTime only turns true on a later frame, which is why disposal happens
			// one frame after this call.
			effectbase.SetLifeTime(0.0f);
			effectbase.HideEffectObject();
			m_kEffectDeleteList.Add(effectbase);
		}
	}
}
