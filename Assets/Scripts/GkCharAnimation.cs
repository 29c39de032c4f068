/*
 * Tracks which animation a character is playing and drives its playback through the parent
 * Gk3DCharBase, which owns the clips. AniTypeMap is a separate lookup from animation type to a
 * name string. Init binds the parent and its Animation component and fixes the battle mode.
 * SetAnimation remaps types for battle, skips a looping type that is already current, then
 * SetCurrentAniType asks the parent to play the clip and records the type, loop flag and clip
 * length. ProcessAnimation is called each frame with the elapsed time and sends a finished,
 * non-moving character back to the parent's idle animation.
 */
using UnityEngine;

using GAME;

public class AniTypeMap
{
	/// <summary>
	/// Indexed by (int)eCharAniType and sized END_ANITYPE, so every valid type has a slot; slots
	/// never added stay null.
	/// </summary>
	private string[] m_kAniTypeString;
	
	public AniTypeMap()
	{
		m_kAniTypeString = new string[(int)eCharAniType.END_ANITYPE];
	}
	
	public void AddAniMap(eCharAniType anitype, string aniname )
	{
		// There is no range check, so END_ANITYPE or any larger value throws
		// IndexOutOfRangeException.
		m_kAniTypeString[ (int) anitype ] = aniname;
	}
	
	public string GetAniMap(eCharAniType anitype )
	{
		return m_kAniTypeString[ (int) anitype ];
	}
}

public class GkCharAnimation
{
	// ------------------------------------------------------------------------
	// Animation
	Gk3DCharBase 		m_pkParent3DChar; 		// 부모 CharInfo
	Animation   		m_pkAnimation; 			// Nugget의 animation
	eCharAniType		m_eCurrentAniType; 		// 현재 재생중인 나긋 Animation type
	eCharAniType		m_ePrevAniType; 		// 이전 재생중인 나긋 Animation type
	bool 				m_bLoop; 				// AnimationType에 의한 Loop설정.
	/// <summary>
	/// Set to true by CheckProcessStatus once a non-looping clip has stopped, and cleared by each
	/// successful SetCurrentAniType; while it is true, ProcessAnimation skips the completion check.
	/// </summary>
	bool 				m_bProcessStatus;
	bool				m_bBattleState;			// 전투중모드인가?
	AnimationState 		m_CurrentAniState; 		// Wrap Mode설정을 위함.
	/// <summary>
	/// Seconds since the last successful SetCurrentAniType, advanced by ProcessAnimation and
	/// compared against m_fAnimationLength.
	/// </summary>
	float 				m_fAniPlayingTime; 		// 재생된 시간.
	float 				m_fAnimationLength; 	// Animation 재생 시간.
	
	public GkCharAnimation()
	{
	}
	
	public void Init( Gk3DCharBase k3DChar )
	{
		m_pkParent3DChar = k3DChar;
		// If the root object is missing, m_pkAnimation stays null and SetAnimation, StopAnimation
		// and ProcessAnimation return early from then on.
		if (k3DChar.GetRootGameObject() != null)
		{
			m_pkAnimation = k3DChar.GetRootGameObject().GetComponent<Animation>();
		}
		
		m_eCurrentAniType = eCharAniType.Stay1;
		m_ePrevAniType = eCharAniType.Stay1;
		m_bLoop = false;
		m_bBattleState = false;
		m_CurrentAniState = null;
		m_fAniPlayingTime = 0.0f;
		m_fAnimationLength = 0.0f;
		
		// The battle flag is read only here, so a character keeps the mode it had at Init.
		SetBattleState();
	}
	
	// ------------------------------------------------------------------------
	// Battle State
	private void SetBattleState()
	{
		m_bBattleState = TSingleton<GkBattleManager>.Instance.IsBattleStatus();
		
		if( m_pkParent3DChar.GetParentChar() != null &&
			m_pkParent3DChar.GetParentChar().GetCharKindType() == eCharKindType.CKT_MONSTER )
		{	// 몬스터는 전투중모드 고정.
			// Monsters get battle animations even when the battle manager reports no battle.
			m_bBattleState = true;
		}
	}
	
	// ------------------------------------------------------------------------
	// Animation 관련
	public void SetCurrentAniType( eCharAniType sourceanitype, float fBlendTime )
	{
		// Force-play types (attacks, skills, GET/WIN and DOWN) restart even when they are already
		// playing; any other type is ignored while that same type is still playing.
		if( IsForcePlayAnimation( sourceanitype ) == false )
		{
			if( m_eCurrentAniType == sourceanitype && IsPlaying() == true )
			{   //같은것은 처리하지 않음
				return;
			}
		}

		// The parent chooses and plays the clip; a null result leaves every field here unchanged.
		AnimationClip pkClipGet = m_pkParent3DChar.SetAnimation( sourceanitype, fBlendTime, IsLoopAnimation( sourceanitype ) );
		if( pkClipGet == null )
		{
			if( GkPlatform.IsEditor == true )
			{
				string kError = string.Format( "[{0}, {1}] Animation Setting failed.", m_pkParent3DChar.GetParentChar().GetCharName(), sourceanitype );
				Debug.Log( kError );
			}
			return;
		}
		
		// The loop flag follows the clip's actual wrap mode, not the IsLoopAnimation answer passed
		// in as the request.
		m_bLoop = (pkClipGet.wrapMode == WrapMode.Loop);
		
		string strKeyTemp = m_pkParent3DChar.MakeAnimationKey( sourceanitype );
		// When the clip name differs from the key for the requested type, the parent played a
		// different clip, so the type is recovered from the parent's own current-type string.
		if( pkClipGet.name.Equals( strKeyTemp ) == false )
		{
			sourceanitype = FindAniTypeByCode( m_pkParent3DChar.GetCurrentAniType() );
		}

		// The previous type is recorded only after a clip was actually obtained, so failed
		// requests do not disturb it.
		m_ePrevAniType = m_eCurrentAniType;
		m_eCurrentAniType = sourceanitype;
		
		_SetCurrentAniState( sourceanitype, pkClipGet.wrapMode );
		// Clearing this makes ProcessAnimation watch the new clip for completion.
		m_bProcessStatus = false;
		
		m_fAniPlayingTime = 0.0f;
		m_fAnimationLength = pkClipGet.length;
	}
	
	
	//현재 재생되는 AnimationType 가져오기
	public eCharAniType GetCurrentAniType()
	{
		return m_eCurrentAniType;
	}
	
	string GetCurrentAniKey()
	{
		string currenctAni = m_pkParent3DChar.MakeAnimationKey(m_eCurrentAniType);
		return currenctAni.ToLower();
	}
	
	//이전 재생되는 AnimationType 가져오기
	public eCharAniType GetPrevAniType()
	{
		return m_ePrevAniType;
	}
	
	private void _SetCurrentAniState( eCharAniType _anitype, WrapMode _wrapmode )
	{
		if( m_pkParent3DChar == null )
		{
			return;
		}
		
		GameObject pkRootObject = m_pkParent3DChar.GetRootGameObject();
		if( pkRootObject == null )
		{
			return;
		}
		
		string aniKey = m_pkParent3DChar.MakeAnimationKey( _anitype );
		// Looks up the state by key on the first Animation component in the hierarchy; the wrap
		// mode is applied only when a state was found.
		m_CurrentAniState = pkRootObject.GetComponentInChildren<Animation>()[ aniKey ];
		if( m_CurrentAniState != null )
		{
			m_CurrentAniState.wrapMode = _wrapmode;
		}
	}
	
	// ------------------------------------------------------------------------
	// Animation Control.
	// 아래 함수는 위에 함수를 호출한다.
	
	public float SetAnimation( eCharAniType anitype, bool bForceAction, bool bForceReserved, bool bBlend )
	{
		if( m_pkParent3DChar == null || m_pkAnimation == null )
		{
			// Returns the last recorded clip length, even though nothing new was played.
			return m_fAnimationLength;
		}
		
		if( m_bBattleState == true )
		{
			// Battle remapping runs before the comparison below, so Stay1 compares as BStay1 in
			// battle.
			anitype = ChangeBattleAniType( anitype );
		}
		
		if( m_eCurrentAniType == anitype && m_bLoop == true )
		{
			// Restarting the same looping clip would only reset it, so the call is skipped and the
			// current clip keeps running.
			return m_fAnimationLength;	//loop일경우 alpha blend를 할 필요가 없음
		}		
		
		// The blend time is a fixed 0.4 seconds for every target type and blend flag.
		float blendTime = GetCrossFade( anitype, bBlend );
		SetCurrentAniType( anitype, blendTime );
		
		return m_fAnimationLength;
	}
	
	public void StopAnimation()
	{
		if( m_pkParent3DChar == null || m_pkAnimation == null )
		{
			return;
		}

		// Switches to the parent's idle type with no blend and does not apply the battle remapping
		// that SetAnimation does.
		SetCurrentAniType( m_pkParent3DChar.GetIdleAnimation(), 0.0f );
	}
	
	public bool IsPlaying()
	{
		return m_pkParent3DChar.IsAniPlay();
	}
	
	// ------------------------------------------------------------------------
	// Animation Status
	
	bool IsCrossFadeProcess()
	{
		// Once the elapsed time passes the clip length, the clip is no longer in its crossfade
		// window.
		if( m_fAniPlayingTime > m_fAnimationLength )
		{
			return false;
		}
		
		float fCrossFade = GetCrossFade();
		// The window is the last GetCrossFade() seconds of the clip; for example, a 2.0 s clip
		// with a 0.5 s fade opens the window at 1.5 s.
		float fAnimationCrossFadeSet = m_fAnimationLength - fCrossFade;
		return( m_fAniPlayingTime > fAnimationCrossFadeSet );
	}
	
	// ------------------------------------------------------------------------
	// Animation Crossfade Time
	float GetCrossFade()
	{
		return 0.0f;
	}
	
	float GetCrossFade( eCharAniType eNextType, bool bBlend )
	{
		return 0.4f;
	}
	
	public bool CheckProcessStatus()
	{
		if( IsCrossFadeProcess() == true )
		{
			return true;
		}
		
		// A non-looping clip that the parent reports as stopped is complete; looping clips never
		// set the flag.
		if( m_bLoop == false && IsPlaying() == false )
		{
			m_bProcessStatus = true;
		}
		else
		{
			if( m_fAniPlayingTime > m_fAnimationLength )
			{
				// Wraps the timer for looping clips; for a 2.0 s clip, an elapsed time of 2.1 s
				// resets to 0, so each cycle is measured from zero.
				m_fAniPlayingTime = 0.0f;
			}
		}
				
		return m_bProcessStatus;
	}
	
	// ------------------------------------------------------------------------
	// Animation Process
	public void ProcessAnimation( float deltatime )
	{
		if( m_pkParent3DChar == null || m_pkAnimation == null )
		{
			return;
		}
		
		// Time is advanced before the check, so the comparison uses the elapsed time including
		// this frame.
		m_fAniPlayingTime += deltatime;
		
		if( m_bProcessStatus == false )
		{
			if( CheckProcessStatus() == false )
			{
				return;
			}
		}
		
		GkCharBase pkCharBase = m_pkParent3DChar.GetParentChar();
		if( pkCharBase != null )
		{
			// A moving character keeps its current animation, and the idle switch is retried on a
			// later frame.
			if( pkCharBase.GetCharMove().IsMoving() == true )
			{
				return;
			}
		}
		
		// Reached only when the clip is complete, so the character blends back to idle over 0.4
		// seconds.
		SetCurrentAniType( m_pkParent3DChar.GetIdleAnimation(), 0.4f );
	}
	
	// ------------------------------------------------------------------------
	// Animation Util
	public eCharAniType FindAniTypeByCode( string anitype )
	{
		eCharAniType fn;
		// A linear, case-sensitive scan over enum names; a string that matches no name leaves fn
		// at END_ANITYPE, which is then returned.
		for( fn = ( eCharAniType ) 0; fn < eCharAniType.END_ANITYPE; ++fn )
		{
			if( anitype.Equals( fn.ToString() ) == true )
			{
				break;
			}
		}
		
		return fn;
	}
	
	/// <summary>
	/// Only Stay1 and Stay2 change, both to BStay1; Run1 maps to itself, and every other type
	/// passes through unchanged.
	/// </summary>
	public eCharAniType ChangeBattleAniType( eCharAniType sourceanitype )
	{
		switch( sourceanitype )
		{
			case eCharAniType.Stay1:	sourceanitype = eCharAniType.BStay1;		break;
			
			case eCharAniType.Stay2:		sourceanitype = eCharAniType.BStay1;		break;
			
			case eCharAniType.Run1:	sourceanitype = eCharAniType.Run1;				break;
		}
		
		return sourceanitype;
	}
	
	// ------------------------------------------------------------------------

	// 일반적인 Animation'Type'을 Character의 세팅에 맞는 Animation'Type'으로 변경.
	public eCharAniType GetSafeAniType( eCharAniType sourceanitype )
	{
		// Any type that is not listed below and is not a moving type falls back to Stay1.
		eCharAniType 	anitype = eCharAniType.Stay1;
		
		switch( sourceanitype )
		{
		case eCharAniType.Skill1:
		case eCharAniType.Skill2:
		case eCharAniType.Skill3:
		case eCharAniType.kSKILL4:
		case eCharAniType.kSKILL5:
		case eCharAniType.kSKILL6:
		case eCharAniType.kSKILL7:
			anitype = eCharAniType.Attack1; break;
		
		case eCharAniType.BStay1:
			anitype = eCharAniType.Stay1;
			break;
		// Several winning and getting types collapse step by step: kC_GET2 and kC_WIN2 become
		// kC_WIN1, while kC_WIN1 itself becomes Attack1.
		case eCharAniType.kC_GET2:
			anitype = eCharAniType.kC_WIN1;
			break;
		
		case eCharAniType.kC_WIN2:
			anitype = eCharAniType.kC_WIN1;
			break;
		
		case eCharAniType.kC_WIN1:
			anitype = eCharAniType.Attack1;
			break;
			
		// None maps to the battle idle type BStay1.
		case eCharAniType.None:
			anitype = eCharAniType.BStay1;
			break;
			
		default:
			if( IsMovingAnimation( sourceanitype ) == true )
			{
				if( GkScene.IsBattleScene() == true )
				{
					anitype = eCharAniType.Run1;
				}
				else
				{
					anitype = eCharAniType.Run1;
				}
			}
			break;
		}
		
		return anitype;
	}	
	
	// 반복되는 Animation인지 확인.
	public bool IsLoopAnimation( eCharAniType sourceanitype )
	{
		switch( sourceanitype )
		{
		case eCharAniType.Stay1:
		case eCharAniType.Stay2:
		case eCharAniType.Run1:
		case eCharAniType.BStay1:
		case eCharAniType.None:
			return true;
		}
		return false;
	}
	
	// 움직이는 Animation인지 확인.
	public bool IsMovingAnimation( eCharAniType sourceanitype )
	{
		switch( sourceanitype )
		{
		case eCharAniType.Run1:
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Unlike the static checks below, this one tests the type that is currently recorded, not an
	/// argument.
	/// </summary>
	public bool IsDontMoveAnimation()
	{
		switch( m_eCurrentAniType )
		{
		case eCharAniType.kC_GET1:
		case eCharAniType.kC_GET2:
		case eCharAniType.kC_WIN1:
		case eCharAniType.kC_WIN2:
		
		case eCharAniType.kDOWN:
			return true;
		}
		return false;
	}
	
	// 대기 Animation인지 확인.
	public static bool IsIdleAnimation( eCharAniType anitype )
	{
		switch( anitype )
		{
		case eCharAniType.Stay1:
		case eCharAniType.Stay2:
		case eCharAniType.BStay1:
		case eCharAniType.None:
			return true;
		}
		return false;
	}
	
	// 전투상황 Animation인지 확인.
	public static bool IsBattleAnimation( eCharAniType anitype )
	{
		switch( anitype )
		{
		case eCharAniType.BStay1:
		case eCharAniType.Run1:
		case eCharAniType.Attack1:
		case eCharAniType.Skill1:
		case eCharAniType.Skill2:
		case eCharAniType.Skill3:
		case eCharAniType.kSKILL4:
		case eCharAniType.kSKILL5:
		case eCharAniType.kSKILL6:
		case eCharAniType.kSKILL7:
		case eCharAniType.kDOWN:
		case eCharAniType.kC_GET1:
		case eCharAniType.kC_GET2:
		case eCharAniType.kC_WIN1:
		case eCharAniType.kC_WIN2:
		case eCharAniType.None:
		
		return true;
		}

		return false;
	}
	
	// 강제로 모션 처리하는지.
	public static bool IsForcePlayAnimation( eCharAniType anitype )
	{
		switch( anitype )
		{
		case eCharAniType.Attack1:
		case eCharAniType.Skill1:
		case eCharAniType.Skill2:
		case eCharAniType.Skill3:
		case eCharAniType.kSKILL4:
		case eCharAniType.kSKILL5:
		case eCharAniType.kSKILL6:
		case eCharAniType.kSKILL7:
		
		case eCharAniType.kC_GET1:
		case eCharAniType.kC_GET2:
		case eCharAniType.kC_WIN1:
		case eCharAniType.kC_WIN2:
		
		case eCharAniType.kDOWN:
		return true;
		}
		return false;
	}
	
	// 공격 모션 확인.
	public static bool IsAttackAnimation( eCharAniType anitype )
	{
		switch( anitype )
		{
		case eCharAniType.kMAX_HIT:
		case eCharAniType.Attack1:
		case eCharAniType.Skill1:
		case eCharAniType.Skill2:
		case eCharAniType.Skill3:
		case eCharAniType.kSKILL4:
		case eCharAniType.kSKILL5:
		case eCharAniType.kSKILL6:
		case eCharAniType.kSKILL7:
		case eCharAniType.kC_GET1:
		return true;
		}
		
		return false;
	}

}
