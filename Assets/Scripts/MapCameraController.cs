/*
 * Drives the map camera from LateUpdate at a fixed rotation, placing it fDistance behind a look-at
 * point and easing it toward that spot. Each frame it first eases fDistance toward fTargetDistance
 * while bControlPos is set. It then runs one mode: a patrol to a set point, a short horizontal
 * shake, or normal follow. Callers feed it state through the setters: a Transform target, the area
 * center, the enemy position, and battle flags. These flags switch follow from a raised look-at
 * point to zone-based distances and an enemy-weighted aim. With no Transform target, follow keeps
 * the last look-at point.
 */
using UnityEngine;

public class MapCameraController : MonoBehaviour
{
	private Transform _target;
	private Vector3 _targetpos;
	private Vector3 _position;
	private Vector3 _lookatpos;
	private Quaternion _rotation;
	private Camera _camera;
	private Animator _animator;

	public float fDistance;
	public float fTargetHeight = 6.0f;
	private float fStartDistance = 100.0f;
	private float fTargetDistance = 30.0f;
	private float fCameraMoveSpeed = 3.0f;
	private Vector3 _areacenterpos;

	private bool bBattleStatus;
	private bool bBattleStarted;
	private bool bControlPos;
	private bool bLookatLerp;

	private Vector3 _enemypos;

	private bool bWaveMode;
	private bool bWaveLeft;
	private float fAddDistance;
	private float fWaveStartX;
	private float fWaveDistance;
	private float fWaveTime;

	private bool bPatrol;
	private float fPatrolWaitTime;

	private float fFocusBaseDistance;
	private float fPeaceUpDistance;
	private float fPeaceDownDistance;
	private float fBattleUpDistance;
	private float fBattleDownDistance;

	private float fEnemyDistRate;
	private float fMyDistRate;


	/// <summary>
	/// Resets every mode flag and zoom value. Outside battle the camera starts 500 units away with
	/// fTargetDistance 30, so LateUpdate visibly zooms in. _rotation is assigned only here, and all
	/// position math uses it.
	/// </summary>
	void Init()
	{
		_target = null;

		// camera rotation
		if (!GkScene.IsBattleScene())
		{
			_rotation = Quaternion.Euler(45f, -33f, 0f);
		}
		else
		{
			_rotation = Quaternion.Euler(34f, 0f, 0f);
		}

		_camera = GetComponent<Camera>();
		_animator = null;
		bBattleStatus = false;
		bBattleStarted = false;
		bControlPos = true;
		bLookatLerp = false;

		bWaveMode = false;
		bWaveLeft = false;
		fStartDistance = 500.0f;
		fTargetDistance = 30.0f;
		fAddDistance = 0.0f;
		fWaveStartX = 0.0f;
		fWaveDistance = 0.0f;
		fWaveTime = 0.0f;

		fDistance = fStartDistance;
		fTargetHeight = 6.0f;

		bPatrol = false;
		fPatrolWaitTime = 0.0f;

		fFocusBaseDistance = 0.0f;
		fPeaceUpDistance = 0.0f;
		fPeaceDownDistance = 0.0f;
		fBattleUpDistance = 0.0f;
		fBattleDownDistance = 0.0f;

		fEnemyDistRate = 0.0f;
		fMyDistRate = 0.0f;

		transform.rotation = _rotation;
	}

	void Start()
	{
		Init();

		if (GkScene.IsBattleScene())
		{
			fStartDistance = 100.0f;
			fTargetDistance = 32.0f;
			fDistance = fStartDistance;
			fTargetHeight = 8.0f;

			// Orthographic 카메라는 2D 게임에서나 사용하는 카메라다. 3D게임에선 쓰면 안되는 녀석.. 
			if (_camera != null)
			{
				_camera.fieldOfView = 42.0f;
				_camera.orthographic = false;
			}
			
			fAddDistance = 2.0f;
			// Extra distance added to every battle target distance. It is 2 for PVP and 5
			// otherwise, then shifted by half the map area's excess over 50. For example, area 60
			// outside PVP gives 5 + 5 = 10, and area 40 gives 5 - 5 = 0.
			if (GkBattleManager.BattleMode != GAME.eBattleMode.BATTLEMODE_PVP)
			{
				fAddDistance = 5.0f;
			}

			int nMapArea = TSingleton<GkMapManager>.Instance.GetCurrentMapAreaSize();
			if(nMapArea > 0)
			{
				fAddDistance += (nMapArea - 50.0f) / 2.0f;
			}
		}

		_camera.renderingPath = RenderingPath.Forward;
	}

	void LateUpdate()
	{
		// The ease runs only while bControlPos is set. Within 1 unit it snaps and stops;
		// CameraWork re-arms it when the battle target distance moves more than 1 away.
		if (bControlPos)
		{
			fDistance = Mathf.Lerp(fDistance, fTargetDistance, Time.deltaTime * fCameraMoveSpeed);

			if (System.Math.Abs(fDistance - fTargetDistance) < 1.0f)
			{
				fDistance = fTargetDistance;
				bControlPos = false;
			}
		}

		// Patrol takes priority over the shake. Either one replaces CameraWork for that frame, so
		// the camera stops following while they run.
		if(!bPatrol)
		{
			if (!bWaveMode)
			{
				CameraWork();
			}
			else
			{
				WaveControl();
			}
		}
		else
		{
			CameraPatrol();
		}
	}

	/// <summary>
	/// Reads pkTarget.position at once, so pkTarget must not be null. With bRange true the focus
	/// base is 24 instead of 26, and the battle distances are 40/38 instead of 38/36. Aim weighting
	/// resets to 70% enemy.
	/// </summary>
	public void SetCameraTarget(Transform pkTarget, bool bRange)
	{
		_target = pkTarget;
		_lookatpos = _target.position;

		if(!bRange)
		{
			fFocusBaseDistance = 26.0f;
			fPeaceUpDistance = 32.0f;
			fPeaceDownDistance = 30.0f;
			fBattleUpDistance = 38.0f;
			fBattleDownDistance = 36.0f;
		}
		else
		{
			fFocusBaseDistance = 24.0f;
			fPeaceUpDistance = 32.0f;
			fPeaceDownDistance = 30.0f;
			fBattleUpDistance = 40.0f;
			fBattleDownDistance = 38.0f;
		}

		SetTargetDistRate(false);
	}

	public void SetTargetDistRate(bool toMe)
	{
		if (!toMe)
		{
			fEnemyDistRate = 0.7f;
			fMyDistRate = 0.3f; // 에너미 70 플레이어30 비율로 카메라 위치잡자
		}
		else
		{
			fEnemyDistRate = 0.3f;
			fMyDistRate = 0.7f; // 에너미 30 플레이어70 비율로 카메라 위치잡자
		}
	}

	/// <summary>
	/// Jumps fDistance straight in by the focus base, e.g. 30 - 26 = 4 with the default target. It
	/// does not set bControlPos, so the ease back out runs only if that flag is already on or
	/// CameraWork sets it.
	/// </summary>
	public void SetFocusMode()
	{
		fDistance = (fTargetDistance - fFocusBaseDistance);
	}

	/// <summary>
	/// Starts a 1.2 second horizontal shake around the current x at 30 units per second (3 × 10).
	/// Each reversal shrinks the 0.6 swing by 0.03. The first leg goes in whatever direction
	/// bWaveLeft was left at.
	/// </summary>
	public void SetWaveMode()
	{
		fWaveStartX = transform.position.x;
		fWaveDistance = 0.6f;
		fWaveTime = 1.2f;
		bWaveMode = true;
	}

	/// <summary>
	/// Patrol uses _targetpos as its goal, so a later SetCameraTarget(x, y, z) moves that goal.
	/// </summary>
	public void SetPatrolPos(Vector3 pos)
	{
		_targetpos = pos;
		bPatrol = true;
		fPatrolWaitTime = 1.0f;
	}

	public bool IsControlPos()
	{
		return bControlPos;
	}

	void CameraWork()
	{
		float fDelta = Time.deltaTime * fCameraMoveSpeed;
		if (_target != null)
		{
			_targetpos = _target.position;
			if (bBattleStatus)
			{
				if(!bBattleStarted)
				{
					// 전투 대기중일 경우 조준대상이 아군/적군 구역에 따라 거리 변경
					if (_targetpos.z > _areacenterpos.z - 1.0f)
					{
						fTargetDistance = fPeaceUpDistance;
					}
					else
					{
						fTargetDistance = fPeaceDownDistance;
					}

					// After a battle ends, bLookatLerp makes the aim glide back to the target
					// instead of jumping, until it is within 1 unit.
					if (!bLookatLerp)
					{
						_lookatpos = _targetpos;
					}
					else
					{
						_lookatpos = Vector3.Lerp(_lookatpos, _targetpos, fDelta);
						if (Vector3.Distance(_lookatpos, _targetpos) < 1.0f)
						{
							bLookatLerp = false;
						}
					}
				}
				else
				{
					// During battle the aim eases toward a weighted point between enemy and
					// target. With 0.7/0.3, enemy (10, 0, 20) and target (0, 0, 0) give (7, 0,
					// 14). Only the distance depends on which side of the area center the enemy
					// is.
					if (_enemypos.z > _areacenterpos.z - 1.0f)
					{
						fTargetDistance = fBattleUpDistance;
						_lookatpos = Vector3.Lerp(_lookatpos, (_enemypos * fEnemyDistRate) + (_targetpos * fMyDistRate), fDelta);
					}
					else
					{
						fTargetDistance = fBattleDownDistance;
						_lookatpos = Vector3.Lerp(_lookatpos, (_enemypos * fEnemyDistRate) + (_targetpos * fMyDistRate), fDelta);
					}
				}

				// fTargetDistance was reassigned from the table earlier this frame, so adding
				// fAddDistance here does not accumulate.
				fTargetDistance += fAddDistance;
				if (System.Math.Abs(fDistance - fTargetDistance) > 1.0f)
				{
					bControlPos = true;
				}
			}
			else
			{
				// Outside battle the aim snaps to a point fTargetHeight above the target, with no
				// smoothing.
				_targetpos.y += fTargetHeight;
				_lookatpos = _targetpos;
			}
		}

		//position
		_position = _lookatpos - _rotation * Vector3.forward * fDistance;
		// Moves 4.5 × deltaTime of the way to the goal each frame (3 × 1.5), so the camera trails
		// it.
		transform.position = Vector3.Lerp(transform.position, _position, fDelta * 1.5f);
	}

	void CameraPatrol()
	{ 
		float fDelta = Time.deltaTime * fCameraMoveSpeed;
		_lookatpos = _targetpos;
		
		_position = _lookatpos - _rotation * Vector3.forward * fDistance;
		transform.position = Vector3.Lerp(transform.position, _position, fDelta * 1.5f);

		// The 1 second wait counts down only while the camera is within 0.1 of the goal. When it
		// runs out, the move control dialog is told the patrol finished and normal modes resume.
		if (Vector3.Distance(transform.position, _position) < 0.1f)
		{
			fPatrolWaitTime -= Time.deltaTime;
			if (fPatrolWaitTime < 0.0f)
			{
				MoveControlDlg kDlg = TSingleton<PrivaRa.GkUIManager>.Instance.GetDialog(PrivaRa.eUIDialogID.UID_MOVECONTROL_DLG)
												as MoveControlDlg;
				if(kDlg != null)
				{
					kDlg.FinishPatrol();
				}
				bPatrol = false;
				fPatrolWaitTime = 0.0f;
			}
		}
	}

	void WaveControl()
	{
		// The shake ends on time alone, leaving the camera wherever the last step put it;
		// CameraWork then eases it back.
		fWaveTime -= Time.deltaTime;
		if (fWaveTime <= 0.0f)
		{
			bWaveMode = false;
			return;
		}

		if (bWaveLeft)
		{
			transform.position += Vector3.left * Time.deltaTime * fCameraMoveSpeed * 10.0f;
			if (fWaveStartX - transform.position.x > fWaveDistance)
			{
				fWaveDistance -= 0.03f;
				bWaveLeft = false;
			}
		}
		else
		{
			transform.position += Vector3.right * Time.deltaTime * fCameraMoveSpeed * 10.0f;
			if (transform.position.x - fWaveStartX > fWaveDistance)
			{
				fWaveDistance -= 0.03f;
				bWaveLeft = true;
			}
		}
	}

	public void SetBattleCamera(bool status)
	{
		// 전투중일 경우 조준대상은 전투대상을 우선한다. 
		bBattleStatus = status;
		// The Animator is added only on the first switch into battle, and PlayAnimation does
		// nothing until it exists.
		if(bBattleStatus && _animator == null)
		{
			// Launch Cameara Anim
			_animator = gameObject.AddComponent<Animator>();
			if(_animator != null)
			{
				_animator.runtimeAnimatorController = Resources.Load("Animations/CameraAnimation") as RuntimeAnimatorController;
				_animator.StopPlayback();
			}
		}
	}

	public void SetBattleStarted(bool bStart)
	{
		// Only a true-to-false change arms the glide back to the target.
		if(bBattleStarted && !bStart)
		{
			bLookatLerp = true;
		}
		bBattleStarted = bStart;
	}

	/// <summary>
	/// Writes only _targetpos. CameraWork overwrites it each frame while a Transform target exists,
	/// and CameraPatrol reads it as its goal.
	/// </summary>
	public void SetCameraTarget(float x, float y, float z)
	{
		_targetpos.x = x;
		_targetpos.y = y;
		_targetpos.z = z;
	}

	public void SetAreaCenterPos(Vector3 center)
	{
		// Battle aim and zone checks use the center until SetEnemyPos is called.
		_areacenterpos = center;
		SetEnemyPos(center);
	}

	public void SetEnemyPos(Vector3 pos)
	{
		_enemypos = pos;
	}

	public void PlayAnimation(string aniname)
	{
		if (_animator == null)
		{
			return;
		}
		_animator.Play(aniname, 0, 0.0f);
	}
}
