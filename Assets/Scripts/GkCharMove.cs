/*
 * Tracks one character's movement on the client and passes it to the character's 3D model. It
 * handles point moves through MoveTo, keyboard, mouse and touch-drag steering, following another
 * character, and a two-leg queued move. m_vCurrentPos is refreshed from the model's root object,
 * and arrival is judged by ground-plane distance in CheckDistance. While any steering flag is set,
 * the point-move arrival logic in SetCurrentPosInfo is skipped; MoveStop clears those flags.
 * Positions go to the server through SendCharMovePacketForKeyBoardMove, at most once per second
 * unless forced, and speed reaches the model only after Set3DChar, being held as a reserve until
 * then.
 */
using UnityEngine;

public class GkCharMove
{
	private GkCharBase m_pkChar;
	/// <summary>
	/// Character being followed or chased, set by SetTargetChar and cleared by MoveStop; while it
	/// is set, GetTargetDistance measures to it instead of to m_vTargetPos.
	/// </summary>
	private GkCharBase m_pkTargetChar;
	/// <summary>
	/// Client ID cached by the last successful lookup in GetFollowChar; while it is 0 the cached
	/// path is skipped.
	/// </summary>
	private int m_nFollowCharClientID;
	private Gk3DCharBase m_pk3DChar;

	/// <summary>
	/// True when no point move is in progress; IsMoving returns its negation.
	/// </summary>
	private bool m_bArrived;
	private bool m_bFastMove;
	/// <summary>
	/// True while m_vNextPos holds a queued second leg that ChangeNextMove promotes once the first
	/// leg arrives.
	/// </summary>
	private bool m_bNextMove;
	private bool m_bJoyStickMove;
	private bool m_bKeyboardMove;
	private bool m_bMouseMove;
	private bool m_bTargetMove;


	/// <summary>
	/// Bonus added on top of m_fCharSpeed when speed is pushed to the model: 5 during MoveToFast,
	/// back to 0 on arrival or stop.
	/// </summary>
	private float m_fIncreaseCharSpeed;
	/// <summary>
	/// Floor applied by SetSpeed, and where the speed is parked while no model exists.
	/// </summary>
	private float m_fReservedSpeed;

	/// <summary>
	/// Time.time after which SetCurrentPosInfo may run ProcessByTargetChar again.
	/// </summary>
	private float m_fCheckTargetMoveTimer;
	/// <summary>
	/// Time.time of the last position packet sent, used to limit unforced sends to one per second.
	/// </summary>
	private float m_fKeyMovePacketSendTimer;
	
	/// <summary>
	/// Leader model position when a follow point was last computed; ProcessByTargetChar recomputes
	/// only after the leader has moved more than 20 units from here.
	/// </summary>
	private Vector3 m_vFollowCharLastPos = Vector3.zero;
	private Vector3 m_vCurrentPos = Vector3.zero;
	private Vector3 m_vLastPos = Vector3.zero;
	private Vector3 m_vTargetPos = Vector3.zero;
	private Vector3 m_vNextPos = Vector3.zero;
	private float m_fCharSpeed = 1.0f;


	/// <summary>
	/// Scratch vectors reused by CheckDistance so no new vectors are built per call.
	/// </summary>
	private Vector2 m_vCheckFrom = Vector2.zero;
	private Vector2 m_vCheckTo = Vector2.zero;

	/// <summary>
	/// Binds the owning character and resets to arrived and idle, with speed 1, no bonus and no
	/// reserve floor.
	/// </summary>
	public void Init( GkCharBase pkChar )
	{
		m_pkChar = pkChar;
		m_pkTargetChar = null;

		m_vCurrentPos = new Vector3( 0, 0, 0 );
		m_vLastPos = new Vector3( 0, 0, 0 );
		m_vTargetPos = new Vector3( 0, 0, 0 );
		m_vNextPos = new Vector3( 0, 0, 0 );

		m_bArrived = true;
		m_bNextMove = false;
		m_bJoyStickMove = false;
		m_bKeyboardMove = false;
		m_bMouseMove = false;		
		m_bTargetMove = false;
		m_fCharSpeed = 1.0f;
		m_fIncreaseCharSpeed = 0.0f;

		m_fReservedSpeed = 0.0f;

		m_fCheckTargetMoveTimer = 0.0f;
		m_fKeyMovePacketSendTimer = 0.0f;
	}

	/// <summary>
	/// Called once the model exists. It caches the model, then reapplies the speed so the reserve
	/// held while the model was absent now reaches it. In the dungeon scene, non-user characters
	/// face the area center; in any other scene speed is raised to at least 10. A faster followed
	/// target lifts this character's speed to match.
	/// </summary>
	public void Set3DChar()
	{
		// 3D 세팅이 끝났다.

		m_pk3DChar = m_pkChar.Get3DChar();

		// 속도 세팅 필요하다		
		SetSpeed( m_pkChar.GetCharSpeed() );

		if( GkScene.IsCurScene( GkScene.SceneType.SCENE_DUNGEON ) )
		{
			GameObject oChar = m_pk3DChar.GetRootGameObject();
			if( oChar != null && m_pkChar.GetCharKindType() != GAME.eCharKindType.CKT_USER )
			{
				// NPC, MONSTER
				Vector3 vAreaPos = TSingleton<GkMapManager>.Instance.GetAreaCenterPos();
				m_pkChar.SetLookAt( vAreaPos.x, vAreaPos.y, vAreaPos.z );
			}
		}
		else
		{
			//NPC, MONSTER, FTUSER
			SetSpeed( 10.0f );			
		}		

		if( m_pkTargetChar != null && 
			m_pkTargetChar.GetCharMove() != null &&
			m_pkTargetChar.GetCharMove().GetSpeed() > GetSpeed() )
		{
			SetSpeed( m_pkTargetChar.GetCharMove().GetSpeed() );
		}

	}

	/// <summary>
	/// Distance on the ground plane: y is dropped and only x and z are compared, so height never
	/// delays arrival. Example: (0,5,0) to (3,0,4) gives 5.
	/// </summary>
	float CheckDistance( Vector3 vFrom, Vector3 vTo   )
	{
		m_vCheckFrom.x = vFrom.x;
		m_vCheckFrom.y = vFrom.z;

		m_vCheckTo.x = vTo.x;
		m_vCheckTo.y = vTo.z;

		return Vector2.Distance(m_vCheckFrom, m_vCheckTo);
	}

	public void SetCharPos( GameObject pkChar )
	{
		m_vCurrentPos = pkChar.transform.position;
	}

	public void SetCharPos( float x, float y, float z )
	{
		m_vCurrentPos.x = x;
		m_vCurrentPos.y = y;
		m_vCurrentPos.z = z;
	}

	public Vector3 GetCharPos()
	{
		return m_vCurrentPos;
	}

	public void SetTargetPos( float x, float y, float z )
    {
		m_vTargetPos.x = x;
		m_vTargetPos.y = y;
		m_vTargetPos.z = z;
    }

	public Vector3 GetTargetPos()
    {
		return m_vTargetPos;
    }

	/// <summary>
	/// Queues a second leg. A point with both x and z at or below zero is ignored, leaving any
	/// earlier queued leg in place.
	/// </summary>
	public void SetNextPos( float x, float y, float z)
	{
		if( x <=0 && z <= 0 )
		{
			return;
		}

		m_vNextPos.x = x;
		m_vNextPos.y = y;
		m_vNextPos.z = z;

		m_bNextMove = true;
	}

	/// <summary>
	/// Makes the queued leg the current target and turns the model toward it; SetCurrentPosInfo
	/// calls this when the first leg ends.
	/// </summary>
	private void ChangeNextMove()
	{ 
		if( ! IsNextMove() )
		{
			return;
		}

		SetTargetPos( m_vNextPos.x, m_vNextPos.y, m_vNextPos.z );

		m_vNextPos = Vector3.zero;
		m_bNextMove = false;
		m_bArrived = false;		

		if( m_pk3DChar != null )
		{			
			m_pk3DChar.SetLookAt( m_vTargetPos.x, m_vTargetPos.y, m_vTargetPos.z, true );
			m_pk3DChar.ChangeMoveTarget( m_vTargetPos.x, m_vTargetPos.y, m_vTargetPos.z  );			
		}
	}
	
	/// <summary>
	/// On a device build (mobile and not the editor), only joystick steering counts; elsewhere,
	/// keyboard or mouse steering does.
	/// </summary>
	public bool IsKeyboardOrMouseMove()
	{
		if( GkPlatform.IsMobile && ! GkPlatform.IsEditor )
		{
			return IsJoystickMove();
		}

		if( m_bKeyboardMove || m_bMouseMove )
		{
			return true;
		}

		return false;
	}

	public bool IsJoystickMove()
	{
		return m_bJoyStickMove;
	}

	/// <summary>
	/// Null is ignored. The target point snaps to the character's position, and the first follow
	/// check in SetCurrentPosInfo is delayed 2 seconds.
	/// </summary>
	public void SetTargetChar(GkCharBase pkChar )
	{
		if( pkChar == null)
		{
			return;
		}

		m_pkTargetChar = pkChar;
		m_vTargetPos = m_pkTargetChar.GetCharPos();

		m_fCheckTargetMoveTimer = Time.time + 2.0f;
	}

	public GkCharBase GetTargetChar()
	{
		return m_pkTargetChar;
	}

	public bool IsFastMoving()
	{
		return m_bFastMove;
	}

	public bool IsMoving()
	{
		return !m_bArrived;
	}

	public bool IsNextMove()
	{
		return m_bNextMove;
	}

	/// <summary>
	/// True while a leg is queued or a move is in progress.
	/// </summary>
	public bool IsAreaMoving()
	{
		if( m_bNextMove )
		{
			return true;
		}

		return IsMoving();
	}

	public bool IsTargetMove()
	{
		return m_bTargetMove;
	}

	public void SetReserveSpeed(float fSpeed )
	{
		m_fReservedSpeed = fSpeed;
	}

	/// <summary>
	/// Reapplies the current base speed so the new bonus reaches the model immediately.
	/// </summary>
	public void SetIncreaseSpeed( float fSpeed )
	{
		m_fIncreaseCharSpeed = fSpeed;
		SetSpeed( m_fCharSpeed );
	}

	/// <summary>
	/// The stored speed never drops below the reserve. With a model, speed plus bonus is pushed to
	/// it; without one, the result becomes the new reserve. Example: reserve 3, SetSpeed(2) stores
	/// 3, and with bonus 5 the model gets 8.
	/// </summary>
	public void SetSpeed( float fSpeed )
	{
		m_fCharSpeed = Mathf.Max( m_fReservedSpeed, fSpeed );

		if( m_pk3DChar != null )
		{
			m_pk3DChar.SetSpeed( GetCurrentSpeed() );
		}
		else
		{
			SetReserveSpeed( m_fCharSpeed );
		}
	}

	public float GetSpeed()
	{		
		return m_fCharSpeed;
	}

	private float GetCurrentSpeed()
	{		
		return GetSpeed() + m_fIncreaseCharSpeed;
	}

	/// <summary>
	/// The target is stored even when false is returned, which happens only when the model is
	/// missing, not created or inactive. A move starts when a leg is queued or the target differs
	/// from the current position in x or z; an already-occupied point returns true without starting
	/// anything.
	/// </summary>
	public bool MoveTo( float x, float y, float z )
	{

		SetTargetPos( x, y, z );

		if( m_pk3DChar == null)
		{
			return false;
		}

		if( m_pk3DChar.IsCreated() == false || m_pk3DChar.Is3DCharActive() == false )
		{
			return false;
		}		
		
		if( m_bNextMove || m_vCurrentPos.x != m_vTargetPos.x || m_vCurrentPos.z != m_vTargetPos.z )
		{
			MoveStart();		
		}
		else
		{
			return true;
		}		
		
		return true;
	}
	
	/// <summary>
	/// Adds a speed bonus of 5 and marks the move as fast; SetCurrentPosInfo removes both on
	/// arrival.
	/// </summary>
	public bool MoveToFast( float x, float y, float z )
	{
		SetIncreaseSpeed( 5.0f );

		m_bFastMove = true;

		return MoveTo( x, y, z );
	}


	/// <summary>
	/// The second leg is queued first, so MoveTo sees m_bNextMove and starts even if already
	/// standing on the first point; the second leg begins once within 10 units of the first.
	/// </summary>
	public bool MoveBattleArea( float tx, float ty, float tz, float nx, float ny, float nz )
	{
		SetNextPos( nx, ny, nz );
		return MoveToFast( tx, ty, tz );
	}

	public void MoveToByJoystick( RaycastHit _rayCastHit )
	{
    	Vector3 vTargetPos = _rayCastHit.point;
		// Joystick mode is set only if MoveTo accepted the move, so a missing or inactive model
		// leaves the mode off.
		if( MoveTo( vTargetPos.x, vTargetPos.y, vTargetPos.z ) )
		{
			m_bJoyStickMove = true;
		}
	}

	/// <summary>
	/// Marks the move as in progress and hands the target to the model; the footstep sound plays
	/// only for the main user.
	/// </summary>
	private void MoveStart()
	{		
		m_bArrived = false;

        if (m_pk3DChar != null)
        {
            m_pk3DChar.SetLookAt(m_vTargetPos.x, m_vTargetPos.y, m_vTargetPos.z, false);
            m_pk3DChar.MoveTo(m_vTargetPos.x, m_vTargetPos.y, m_vTargetPos.z);
        }

		if( m_pkChar.GetID() == (long)GAME.eClientID.MAIN_USER )
		{
			TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX , "SFX_FOOTSTEP" );
		}
	}

	/// <summary>
	/// Clears every move mode, the followed character, the speed bonus and the queued leg. The
	/// model's position is read back only when the character is ready to act, and the main user's
	/// final position is sent at once, bypassing the 1-second limit.
	/// </summary>
	public void MoveStop(bool bSetAni,bool bOptionMove)
	{
		if( m_pkChar == null)
		{
			return;
		}

		if( m_pk3DChar == null )
		{
			return;
		}

		if( m_pk3DChar.GetRootGameObject() == null )
		{
			return;
		}

		// Position is read back from the model only when the character can act; otherwise the last
		// known position is kept.
		if( m_pkChar.IsReadyCharAction() )
		{			
			SetCharPos( m_pk3DChar.GetRootGameObject() );
			m_pk3DChar.MoveStop( bSetAni );
		}

		// m_bTargetMove and m_vTargetPos are not touched here.
		m_bArrived = true;
		m_bNextMove = false;
		m_bKeyboardMove = false;
		m_bMouseMove = false;
		m_bJoyStickMove = false;
		m_bFastMove = false;

		// Removes the bonus and pushes the base speed back to the model.
		SetIncreaseSpeed( 0.0f );
		m_pkTargetChar = null;

		if( m_pkChar.GetID() == (long)GAME.eClientID.MAIN_USER )
		{
			SendCharMovePacketForKeyBoardMove( true );
			TSingleton<GkSoundManager>.Instance.StopSound( SPSound.eAudioType.SFX, "SFX_FOOTSTEP" );
		}
	}

	/// <summary>
	/// Measures on the ground plane to the followed character when one is set, otherwise to the
	/// point target.
	/// </summary>
	public float GetTargetDistance()
	{
		if( m_pkTargetChar != null )
		{
			return CheckDistance( m_vCurrentPos, m_pkTargetChar.GetCharPos() );
		}

		return CheckDistance( m_vCurrentPos, m_vTargetPos );
	}

	/// <summary>
	/// Per-frame update that returns false when there is no character or model, or when the
	/// character has arrived and is not being steered. During keyboard, mouse or joystick steering
	/// it only refreshes the position from the model. Otherwise a followed target is rechecked
	/// every 1.5 seconds, and once the model stops moving to its target, the distance decides
	/// whether the move has arrived.
	/// </summary>
	public bool SetCurrentPosInfo()
	{
		if (m_pkChar == null)
		{
			return false;
		}

		if (m_pk3DChar == null)
		{
			return false;
		}

		if( ! m_bKeyboardMove && ! m_bMouseMove && ! IsJoystickMove() )
		{
			if( m_pkTargetChar != null &&
	            Time.time - m_fCheckTargetMoveTimer > 0.0f)
			{
				ProcessByTargetChar();		
				// The timer restarts after each check; the first check comes 2 seconds after
				// SetTargetChar.
				m_fCheckTargetMoveTimer = Time.time + 1.5f;	
			}

			// 멈췄다.
			if ( m_bArrived == true)
			{
				return false;
			}

			// 이동중
			if ( ! m_pk3DChar.IsMoveToTarget() )
			{	
				// The arrival radius is 1 unit, widened to 10 when a second leg is queued.
				// Example: stopping 7 units away promotes a queued leg, but with no queued leg the
				// character is not yet counted as arrived.
				float arrivedDistance = 1.0f;
				if( m_bNextMove )
				{
					arrivedDistance = 10.0f;
				}

				float fTargetDistance = CheckDistance(m_vCurrentPos, m_vTargetPos);
				if (fTargetDistance <= arrivedDistance )
				{
					if( m_bNextMove )
					{
						ChangeNextMove();
					}
					else
					{
						// The target snaps to the actual stop point, so a later MoveTo to the same
						// spot is seen as needing no move.
						SetTargetPos(m_vCurrentPos.x, m_vCurrentPos.y, m_vCurrentPos.z );

						m_bArrived = true;
						// A zero timer keeps the next unforced packet from being held back.
						m_fKeyMovePacketSendTimer = 0.0f;

						if( m_pkChar.GetID() == (long)GAME.eClientID.MAIN_USER )
						{
							TSingleton<GkSoundManager>.Instance.StopSound( SPSound.eAudioType.SFX, "SFX_FOOTSTEP" );
						}

						if( m_bFastMove )
						{
							m_bFastMove = false;
							SetIncreaseSpeed( 0.0f );
						}

						// A chase leg just ended; ProcessTargetMoveing decides whether to chase
						// again or leave chase mode.
						if( m_bTargetMove )
						{
							ProcessTargetMoveing();
						}
					}
				}
			}
		}

		SetCharPos( m_pk3DChar.GetRootGameObject() );
		
		return true;
	}

	/// <summary>
	/// True when the followed character is more than four times this character's X bound away on
	/// the ground plane; a bound of 0.5 gives a threshold of 2. Always false during joystick
	/// steering or with no target.
	/// </summary>
	public bool CheckTargetPositionChanged()
	{
		if( m_bJoyStickMove )
		{
			return false;
		}

		if( m_pkTargetChar == null )
		{
			return false;
		}

		float targetDistance = CheckDistance( m_vCurrentPos, m_pkTargetChar.GetCharPos() );
		if( targetDistance > m_pkChar.GetCharBoundX() * 4 )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Main user only. If the leader's model is more than 10 units away (full 3D distance), the
	/// target becomes a point 11 units behind the leader's facing; only the target is stored, and
	/// no move is started here. Within range, the position is sent when it has moved at least 1
	/// unit since the last packet. Without a leader model, its position is requested through
	/// RequestFollowCharPos.
	/// </summary>
	public void MoveToFollowChar()
	{
		if( m_pkChar.GetID() == (long)GAME.eClientID.MAIN_USER )
		{
			// 내가 주체다

			GkCharUser pkMe = (GkCharUser)m_pkChar;
			if( m_pkTargetChar != null )
			{
				GameObject oTargetChar = m_pkTargetChar.Get3DChar().GetRootGameObject();
				if( oTargetChar )
				{
					// 전투로비는 대장을 따라간다- 좌표가 체크된다

					Vector3 vCharPos = oTargetChar.transform.position;

					float fAreaRange = 10.0f; // Area Range
					float fDistance = Vector3.Distance( m_vCurrentPos, vCharPos );	
					if( fDistance > fAreaRange )
					{
						// WayPoint 계산을 해서 이동해야한다.
						m_vFollowCharLastPos = vCharPos;
						float fDistLimit = fAreaRange + 1; // 최대 영역 계산- 대장 보다 조금 멀어질수 있다.
						Vector3 vPos = vCharPos + ( fDistLimit * ( oTargetChar.transform.forward * -1 ) );
						if(  vPos != Vector3.zero )
						{
							SetTargetPos( vPos.x, vPos.y, vPos.z );
						}
					}
					else
					{
						// 리더로 멈춰
						float fFromDistance = CheckDistance( m_vLastPos, m_vCurrentPos);
						float fMovePacketLimit = 1.0f;
						if( fFromDistance >= fMovePacketLimit )
						{
							SendCharMovePacketForKeyBoardMove( true );
						}
					}
				}
				else 
				{
					pkMe.RequestFollowCharPos( m_pkTargetChar.GetCharUnique() );
				}
			}
		}
	}

	/// <summary>
	/// For the main user, once the leader's model has moved more than 20 units from the last
	/// computed point, a target twice this character's X bound behind the leader is stored and
	/// chasing is skipped for this call. Every other case goes on to ProcessTargetMoveing.
	/// </summary>
	public void ProcessByTargetChar()
	{
		if( m_pkChar.GetID() == (long)GAME.eClientID.MAIN_USER && m_pkTargetChar != null )
		{
			// 내가 주체다
			GameObject oTargetChar = m_pkTargetChar.Get3DChar().GetRootGameObject();
			if( oTargetChar )
			{
				Vector3 vCharPos = oTargetChar.transform.position;
				float fDistance = Vector3.Distance( m_vFollowCharLastPos, vCharPos );
				if( fDistance > 20.0f )
				{
					m_vFollowCharLastPos = vCharPos;
					float fDistLimit = m_pkChar.GetCharBoundX() * 2;  // 최대 영역	
					Vector3 vPos = vCharPos + ( fDistLimit * ( oTargetChar.transform.forward * -1 ) );
					if(  vPos != Vector3.zero )
					{
						SetTargetPos( vPos.x, vPos.y, vPos.z );
					}
					return;
				}
			}			
		}

		ProcessTargetMoveing();
	}

	/// <summary>
	/// When the target is beyond the chase threshold, moves to a point three X bounds short of it
	/// along the line from here and enters chase mode. Example: a target 10 units away with bound 1
	/// sends the character 7 units along the line. Chase mode ends only after arrival, with the
	/// target back in range.
	/// </summary>
	private void ProcessTargetMoveing()
	{
		// 이미 움직인얘 한해서 계속 쫓아간다.
		// 이미 다가간 상태에서 상대가 움직이면 거리체크 지속적인 체크가 필요하다
		if( CheckTargetPositionChanged() )
		{
			// 추적모드
			Vector3 vTargetPos = m_pkTargetChar.GetCharPos();
			Vector3 vDir = vTargetPos - m_vCurrentPos;
			vDir.Normalize();
			vTargetPos -= (vDir * m_pkChar.GetCharBoundX() * 3 );
			MoveTo( vTargetPos.x, vTargetPos.y, vTargetPos.z );
			m_bTargetMove = true;
		}
		else
		{
			if( m_bArrived )
			{
				// 상대 이동으로 이동했던 것을 다시 종료하자
				m_bTargetMove = false;
			}
		}
	}

	/// <summary>
	/// Returns false when the send is held back (unforced and within 1 second of the last send) or
	/// when the current position is exactly zero. On success it records the time and m_vLastPos,
	/// which MoveToFollowChar uses to measure distance moved. It also shows the whole-number
	/// position as X, Y, H taken from x, z, y in the system info dialog, if that dialog exists.
	/// </summary>
	public bool SendCharMovePacketForKeyBoardMove( bool bForce )
	{
		// 1초 한번씩 전송한다.
		// 패킷 급증을 막는다.
		if( ! bForce )
		{
			if( Time.time - m_fKeyMovePacketSendTimer <= 1.0f )
			{
				return false;
			}
		}

		Vector3 vCurrentPos = m_vCurrentPos; 
		if( m_vCurrentPos == Vector3.zero )
		{
			Debug.Log( "KEYBOARD MOVE POS WRONG : " + m_vLastPos.ToString() + " " + m_vCurrentPos.ToString() );
			return false;
		}

		SPPacket.SOCKET_CHAR_MOVEPOS_REQ pkMove = new SPPacket.SOCKET_CHAR_MOVEPOS_REQ ();
		pkMove.c = m_pkChar.GetCharUnique();
		pkMove.m = TSingleton<GkMapManager>.Instance.GetCurrentMapIndex();
		pkMove.x = vCurrentPos.x;
		pkMove.y = vCurrentPos.y;
		pkMove.z = vCurrentPos.z;
		TSingleton<GameProtocol>.Instance.SendPacket( SPPacket.PID.eSOCKET_PacketID.SOCKET_CHAR_MOVEPOS_REQ, pkMove );

		// 시간체크
		m_fKeyMovePacketSendTimer = Time.time;

		m_vLastPos.x = vCurrentPos.x;
		m_vLastPos.y = vCurrentPos.y;
		m_vLastPos.z = vCurrentPos.z;

		SystemInfoDlg pkSystemInfo = TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog( PrivaRa.eUIDialogID.UID_SYSTEMINFO_DLG ) as SystemInfoDlg;
		if( pkSystemInfo != null )
		{
			string szPos = string.Format( "X:{0},Y:{1},H:{2}", (int)m_vLastPos.x, (int)m_vLastPos.z, (int)m_vLastPos.y );
			pkSystemInfo.SetText( szPos );
		}

		return true;
	}

	/// <summary>
	/// Moves to vTo unless a steering mode is active; vFrom and vDir are not used.
	/// </summary>
	public void SendCharMovePacket( Vector3 vFrom, Vector3 vTo, Vector3 vDir )
	{
		if( m_pkChar != null && ! m_bKeyboardMove && ! m_bMouseMove && ! IsJoystickMove() )
		{
			MoveTo( vTo.x, vTo.y, vTo.z );
		}
	}

	/// <summary>
	/// Per-frame keyboard steering. Raw axes are combined with the camera's flattened forward and
	/// right vectors, so "up" always means away from the camera on the ground. The direction goes
	/// to the model, the position is refreshed and a rate-limited packet is sent; keyboard mode
	/// then replaces mouse mode.
	/// </summary>
	public void KeyboardMove()
	{
		if( m_pkChar == null || m_pkChar.IsReadyCharAction() == false )
		{
			return;
		}

		if( m_pkChar.IsMovableAnimation() == false )
		{
			return;
		}

		if( m_pk3DChar == null )
		{
			return;
		}

		// 카메라의 정면을 기준으로 한다.
		Transform camTransform = Camera.main.transform;

		// Forward vector relative to the camera along the x-z plane	
		Vector3 vCamVector = camTransform.TransformDirection(Vector3.forward);
		vCamVector.y = 0;
		vCamVector = vCamVector.normalized;
		// Right vector relative to the camera
		// Always orthogonal to the forward vector
		Vector3 vCamRight = new Vector3(vCamVector.z, 0, -vCamVector.x);

		float vertical = Input.GetAxisRaw("Vertical");
		float horizontal = Input.GetAxisRaw("Horizontal");

		// Target direction relative to the camera
		Vector3 vTargetDir = horizontal * vCamRight + vertical * vCamVector;
        Vector3 vMoveDir = Vector3.zero;
		if( vTargetDir != Vector3.zero )
        {
            float constRotateSpeed = 0.3f;
            // 0.017453292 converts 0.3 degrees into radians for RotateTowards' angle step, and the
            // result is normalized so only its direction reaches the model.
            vMoveDir = Vector3.RotateTowards(vMoveDir, vTargetDir, constRotateSpeed * 0.017453292f * Time.deltaTime, 1.0f );
            vMoveDir = vMoveDir.normalized;
        }

        // No input gives a zero direction, so nothing is moved or sent.
        if( vMoveDir == Vector3.zero )
        {
            return;
        }
		
		m_pk3DChar.KeyboardMove( vMoveDir, true );
        SetCharPos( m_pk3DChar.GetRootGameObject() );
        SendCharMovePacketForKeyBoardMove( false );
		
		m_bArrived = false;
		m_bKeyboardMove = true;
		m_bMouseMove = false;
	}

	/// <summary>
	/// Mouse steering always heads along the camera's flattened forward. It is ignored while
	/// keyboard steering is active, and it sets mouse mode.
	/// </summary>
	public void MouseMove()
	{
		if( m_bKeyboardMove )
		{
			return;
		}

		if( m_pkChar == null || m_pkChar.IsReadyCharAction() == false )
		{
			return;
		}

		if( m_pkChar.IsMovableAnimation() == false )
		{
			return;
		}

		if( m_pk3DChar == null )
		{
			return;
		}

		GameObject oChar = m_pk3DChar.GetRootGameObject();
        if (oChar == null)
        {
            return;
        }

		// 카메라의 정면을 기준으로 한다.
		Transform camTransform = Camera.main.transform;

		Vector3 vCamVector = camTransform.TransformDirection(Vector3.forward);
		vCamVector.y = 0;
		vCamVector = vCamVector.normalized;
		Vector3 vTargetDir = vCamVector;		
        Vector3 vMoveDir = Vector3.zero;
		if( vTargetDir != Vector3.zero )
        {
            float constRotateSpeed = 0.3f;
            vMoveDir = Vector3.RotateTowards(vMoveDir, vTargetDir, constRotateSpeed * 0.017453292f * Time.deltaTime, 1.0f );
            vMoveDir = vMoveDir.normalized;
        }

        if( vMoveDir == Vector3.zero )
        {
            return;
        }
		
		m_pk3DChar.KeyboardMove( vMoveDir, true );
        SetCharPos( m_pk3DChar.GetRootGameObject() );
        SendCharMovePacketForKeyBoardMove( false );
			
		m_bArrived = false;
		m_bKeyboardMove = false;
		m_bMouseMove = true;
	}

	/// <summary>
	/// At the start of a touch it refreshes the position, sends a rate-limited packet and enters
	/// joystick mode. At the end it runs a full MoveStop without an animation change. The animation
	/// is set in both cases.
	/// </summary>
	public void SetTabMoveInfoForMobile( bool bStart, GAME.eCharAniType anitype )
	{
		if( m_pk3DChar == null )
		{
			return;
		}

		if( bStart )
		{			
			GameObject oChar = m_pk3DChar.GetRootGameObject();
			SetCharPos( oChar );
			SendCharMovePacketForKeyBoardMove( false );
			
			m_bArrived = false;
			m_bKeyboardMove = false;
			m_bMouseMove = false;
			m_bJoyStickMove = true;
		}
		else
		{
			MoveStop( false, false );
		}

		m_pk3DChar.SetAnimation( anitype );
	}

	/// <summary>
	/// Follows the same path as MouseMove: camera-forward steering that sets mouse mode, not
	/// joystick mode.
	/// </summary>
	public void MobileTabDragMove()
	{
		if( m_bKeyboardMove )
		{
			return;
		}

		if( m_pkChar == null || m_pkChar.IsReadyCharAction() == false )
		{
			return;
		}

		if( m_pkChar.IsMovableAnimation() == false )
		{
			return;
		}

		if( m_pk3DChar == null )
		{
			return;
		}

		GameObject oChar = m_pk3DChar.GetRootGameObject();
        if (oChar == null)
        {
            return;
        }

		// 카메라의 정면을 기준으로 한다.
		Transform camTransform = Camera.main.transform;

		Vector3 vCamVector = camTransform.TransformDirection(Vector3.forward);
		vCamVector.y = 0;
		vCamVector = vCamVector.normalized;
		Vector3 vTargetDir = vCamVector;		
        Vector3 vMoveDir = Vector3.zero;
		if( vTargetDir != Vector3.zero )
        {
            float constRotateSpeed = 0.3f;
            vMoveDir = Vector3.RotateTowards(vMoveDir, vTargetDir, constRotateSpeed * 0.017453292f * Time.deltaTime, 1.0f );
            vMoveDir = vMoveDir.normalized;
        }

        if( vMoveDir == Vector3.zero )
        {
            return;
        }
		
		m_pk3DChar.KeyboardMove( vMoveDir, true );
        SetCharPos( m_pk3DChar.GetRootGameObject() );
        SendCharMovePacketForKeyBoardMove( false );
		
		m_bArrived = false;
		m_bKeyboardMove = false;
		m_bMouseMove = true;
	}

	/// <summary>
	/// The drag vector's x and y act as horizontal and vertical input relative to the camera, as in
	/// KeyboardMove, and vToDir is normalized in place for the caller. Footsteps play only when a
	/// packet actually went out, so at most once per second.
	/// </summary>
	public void MobileTabDragMoveToDirection( ref Vector3 vToDir )
	{
		if( m_bKeyboardMove )
		{
			return;
		}

		if( m_pkChar == null || m_pkChar.IsReadyCharAction() == false )
		{
			return;
		}

		if( m_pkChar.IsMovableAnimation() == false )
		{
			return;
		}

		if( m_pk3DChar == null )
		{
			return;
		}

		GameObject oChar = m_pk3DChar.GetRootGameObject();
        if (oChar == null)
        {
            return;
        }

		// 카메라의 정면을 기준으로 한다.
		Transform camTransform = Camera.main.transform;

		Vector3 vCamVector = camTransform.TransformDirection(Vector3.forward);
		vCamVector.y = 0;
		vCamVector = vCamVector.normalized;
		// Right vector relative to the camera
		// Always orthogonal to the forward vector
		Vector3 vCamRight = new Vector3(vCamVector.z, 0, -vCamVector.x);

		vToDir = vToDir.normalized;
		float vertical = vToDir.y;
		float horizontal = vToDir.x;

		// Target direction relative to the camera
		Vector3 vTargetDir = horizontal * vCamRight + vertical * vCamVector;
        Vector3 vMoveDir = Vector3.zero;
		if( vTargetDir != Vector3.zero )
        {
            float constRotateSpeed = 0.3f;
            vMoveDir = Vector3.RotateTowards(vMoveDir, vTargetDir, constRotateSpeed * 0.017453292f * Time.deltaTime, 1.0f );
            vMoveDir = vMoveDir.normalized;
        }

        if( vMoveDir == Vector3.zero )
        {
            return;
        }
		
		m_pk3DChar.KeyboardMove( vMoveDir, true );
        SetCharPos( m_pk3DChar.GetRootGameObject() );
        bool bMove = SendCharMovePacketForKeyBoardMove( false );
		
		m_bArrived = false;
		m_bKeyboardMove = false;
		m_bMouseMove = true;

		if( bMove )
		{
			if( m_pkChar.GetID() == (long)GAME.eClientID.MAIN_USER )
			{
				TSingleton<GkSoundManager>.Instance.MakeSound( SPSound.eAudioType.SFX , "SFX_FOOTSTEP" );
			}
		}
	}

	/// <summary>
	/// Resolves a character by character ID. It tries the cached client ID first and checks that it
	/// still maps to that ID, then falls back to a full search whose result refreshes the cache.
	/// IDs of zero or below give null.
	/// </summary>
	private GkCharBase GetFollowChar( long nCharID )
	{
		if( nCharID <= 0 )
		{
			return null;
		}

		GkCharBase pkFollowChar = null;
		if( m_nFollowCharClientID > 0 )
		{
			// 이전에 구해놨다.
			pkFollowChar = TSingleton<GkCharManager>.Instance.GetChar( m_nFollowCharClientID ); 
			if( pkFollowChar != null && 
				pkFollowChar.GetCharID() == nCharID )
			{
				return pkFollowChar;
			}
		}

		pkFollowChar = TSingleton<GkCharManager>.Instance.GetCharByCharID( nCharID );		
		if( pkFollowChar != null )
		{
			m_nFollowCharClientID = pkFollowChar.GetID();
		}

		return pkFollowChar;
	}
}
