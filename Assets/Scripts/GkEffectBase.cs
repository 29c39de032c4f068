using UnityEngine;
using System;

/// <summary>
/// 하나의 effect 를 관리한다. effect prefab을 받으면 복제에서 이를 컨트롤 하는 형식
/// </summary>

public class GkEffectBase :  System.IDisposable
{
	private Vector3			m_kEffectPos = Vector3.zero;	
	private bool			m_bSetData;						// 이펙트가 준비되었다!
	private float			m_fEffectLifeTime;
	private GameObject		m_kEffectObject;				// 이펙트 객체

    private GameObject m_pkFollowTarget = null;				// 이펙트가 따라갈 타겟 오브젝트
	
	// Constructor.
    public GkEffectBase()
    {
        Init();
    }

    public void Init()
    {		
		m_kEffectPos = Vector3.zero;
		m_bSetData = false;			
		m_fEffectLifeTime = 0.0f;	
		m_kEffectObject = null;

		m_pkFollowTarget = null;
    }

    // IDisposable
    public void Dispose()
    {
		if(m_kEffectObject != null)
		{
			GameObject.Destroy(m_kEffectObject);
		}

        Init();
    }

    public void Update()
    {		
		if(m_bSetData == false)
			return;
		
		// 옵저버 타입인 이펙트의 움직임
		if(m_pkFollowTarget != null)
		{
			// Runs only while m_bSetData is set, so m_kEffectObject has been created and the
			// follow copies world position each frame.
			m_kEffectObject.transform.position = m_pkFollowTarget.transform.position;
		}		
    }	

    public void SetEffect(GAME.eEffectType etype, Vector3 pos, GameObject pkRoot, GameObject pkOriginal)
    {
		// Init clears follow target and lifetime first, so reusing an instance never keeps the
		// previous effect's state.
		Init();
		
		// 원본 이펙트의 핸들만 가진 상태
		m_kEffectPos = pos;
		LoadEffect(pkRoot, pkOriginal);
    }

	public void ChangeScale(float scale)
	{
		// Multiplies the current scale, which already includes the factor the manager applied to
		// the original; a scale of 1 is skipped.
		if(m_kEffectObject != null && scale != 1.0f)
		{
			m_kEffectObject.transform.localScale *= scale;
		}
	}
	
	// 이펙트 정보 준비가 되었는지 반환
	public bool IsSetData()
	{
		return m_bSetData;
	}
	
	// 이펙트 생존 기간 초과했는지
	public bool IsFinishedLifeTime()
	{
		// Expired once Time.time passes the deadline stored by SetLifeTime; a fresh instance with
		// deadline 0 counts as expired at once.
		if(Time.time - m_fEffectLifeTime > 0.0f)
		{
			return true;
		}
		return false;
	}
	
	public GameObject GetEffectObject()
	{
		return m_kEffectObject;
	}
	
	public void HideEffectObject()
	{
		if(m_kEffectObject != null)
		{
			m_kEffectObject.SetActive(false);
		}
	}	
	
	/////////////////////////////////////////////// private
	
    private void LoadEffect(GameObject pkRoot, GameObject pkOriginal)	
	{		
		// The clone copies the original's already-scaled localScale, so per-type scale is applied
		// once at load and inherited here.
		m_kEffectObject = GameObject.Instantiate(pkOriginal);
		
		if(m_kEffectObject != null)
		{
			// 이펙트 위치 설정			
			m_kEffectObject.transform.position = m_kEffectPos;

			// 이펙트 타입에 따른 Root Transform 작성
			if(pkRoot != null)
			{
				m_kEffectObject.transform.parent = pkRoot.transform;
			}
			
			// 기본 생존시간 4초 설정
			SetLifeTime(4.0f);
			m_kEffectObject.SetActive(true);
            
			// Set only when instantiation succeeded, so Update never touches a null effect object.
			m_bSetData = true;
		}
	}

	public void SetLifeTime(float lifetime)
	{
		m_fEffectLifeTime = Time.time + lifetime;
	}
	
	public void SetFollowTarget(GameObject target)
	{
		m_pkFollowTarget = target;
	}
}
