/*
 * Wraps the Unity GameObject that draws one game character for a parent GkCharBase. SetBaseLoad
 * loads the model from the bundle manager and scales and layers it by kind and scene;
 * AttachControllers then adds a CharacterController, dummy points, a name panel or HP bar and a
 * hit collider. SetParentChar must come before SetBaseLoad, and the owner drives Update,
 * FixedUpdate and LateUpdate each frame; all three do nothing until the model is created, shown
 * and active. Update turns toward a look target, steps a target move, lerps a shader colour for
 * fades and advances animation; FixedUpdate applies gravity; LateUpdate copies the position to the
 * parent and keeps only yaw.
 */
using UnityEngine;
using ObvaTec;
using RenbeRia;

public class Gk3DCharBase
{
	// UnityEngine management
	//
	protected GameObject	m_kRootGameObj;
	
	// 현 Character 오브젝트의 캐릭터 컨트롤러
	protected CharacterController		m_pkCharController;
	
	/// <summary>
	/// Component on the root that supplies attachment points and the picking collider; while it is
	/// null every position getter returns Vector3.zero and the weapon getters return null.
	/// </summary>
	protected CharDummyPosition			m_pkDummyPosition;
	
	/// <summary>
	/// Created only in battle scenes, so outside battle every HP bar setter below does nothing.
	/// </summary>
	protected HPBarControl				m_pkHPBarControl;
	
	/// <summary>
	/// Created only outside battle, login and character-create scenes.
	/// </summary>
	protected CharNamePanel				m_pkCharNamePanel;
	
	/// <summary>
	/// Taken from the root object itself with GetComponent, while m_bHasAnimation is set from
	/// GetComponentInChildren, so an Animation found only on a child sets the flag but leaves this
	/// null.
	/// </summary>
	protected Animation					m_pkAniControl;
	
	protected GkCharBase				m_pkChar;

	protected GkCharAnimation			m_kCharAnimation;
	
	/// <summary>
	/// GetSpeed returns this plus m_fIncreaseSpeed, which is 1.0 only for user characters in the
	/// tree-of-life scene and 0 otherwise.
	/// </summary>
	protected float						m_fCharSpeed;
	protected float						m_fIncreaseSpeed;
	
	// values
	protected Vector3					m_vTargetPos		= Vector3.zero;
	/// <summary>
	/// MoveProcess writes only x and z, so y keeps its last value; it stays zero unless
	/// KeyboardMove has stored a direction with height.
	/// </summary>
	protected Vector3					m_vNewVelocity		= Vector3.zero;
	/// <summary>
	/// Passed straight to Move on each fixed step while not grounded, so it is a fixed downward
	/// displacement of 9.8 units per step, not an acceleration.
	/// </summary>
	protected Vector3					m_vGravity			= Vector3.zero;
	
	protected Vector3					m_vLookAt			= Vector3.zero;
	/// <summary>
	/// Rotation that Update slerps toward while m_bLookAtSlerp is set.
	/// </summary>
	protected Quaternion				m_kLookTargetRot	= Quaternion.identity;
	
	protected Vector3					m_vNewPos			= Vector3.zero;
	
	/// <summary>
	/// Ground-plane points: x holds world x and y holds world z.
	/// </summary>
	protected Vector2					m_vMoveFromPos		= Vector2.zero;
	protected Vector2					m_vMoveToPos		= Vector2.zero;
	
	// animation
	protected float						fAnimationSpeed = 1.0f;
	protected bool						m_bMoveToTarget;
	protected bool						m_bLookAtSlerp;
	
	// state
	protected bool						m_bCreated;
	protected bool						m_bHidden;
	
	protected bool						m_bGrounded;
	
	/// <summary>
	/// One-shot bonus added to clip speed; the clip overload of SetAnimation uses it once and
	/// resets it to zero.
	/// </summary>
	protected float						fIncreaseAnimationSpeed = 0f;

	protected bool						m_bHasAnimation = false;
	
	protected string					m_szCurrentAniType;

	protected bool						m_bFading;
	/// <summary>
	/// True fades toward m_kFadeColor, false fades back to m_kOriginColor.
	/// </summary>
	protected bool						m_bFadeInState = true;
	
	/// <summary>
	/// Shader colour property that is read for the origin colour and written on each fade frame.
	/// </summary>
	private string						RIM_MAIN = "_Color";

	/// <summary>
	/// Read from the first material of the first SkinnedMeshRenderer; stays white when
	/// AttachControllers returns before that point.
	/// </summary>
	private Color						m_kOriginColor;
	private Color						m_kFadeColor;
	/// <summary>
	/// Current fade colour, carried between frames so each Lerp continues from the last one.
	/// </summary>
	private Color						m_kTempColor;
	
	/// <summary>
	/// The animation helper is built before Init because Init passes this object to it.
	/// </summary>
	public Gk3DCharBase()
	{
		m_kOriginColor = Color.white;
		m_kFadeColor = SPUtil.NewHSV(128, 128, 255, 255);
		m_kTempColor = Color.white;
		
		m_kCharAnimation = new GkCharAnimation();
		
		Init();
	}
	
	/// <summary>
	/// Resets flags and gravity but leaves the root object and its components in place.
	/// </summary>
	public void Init()
	{
		m_vGravity.x = 0.0f;
		m_vGravity.y = -9.8f;
		m_vGravity.z = 0.0f;
		
		m_bCreated = false;
		m_bHidden = false;
		m_bGrounded = false;
		
		m_kCharAnimation.Init(this);
		
		m_bHasAnimation = false;
	}
	
	public void Destroy()
	{
		GameObject.DestroyImmediate(m_kRootGameObj);
		m_kRootGameObj = null;
	}
	
	public void SetParentChar(GkCharBase pkChar)
	{
		m_pkChar = pkChar;
	}
	
	public GkCharBase GetParentChar()
	{
		return m_pkChar;
	}
	
	public bool IsCreated()
	{
		return m_bCreated;
	}
	
	/// <summary>
	/// The flag is stored even with no root object, so Is3DCharActive still reports false once a
	/// model loads later.
	/// </summary>
	public void SetHiddenChar(bool bHide)
	{
		m_bHidden = bHide;
		
		if (m_kRootGameObj != null)
		{
			m_kRootGameObj.SetActive(!m_bHidden);
		}
	}
	
	public bool IsHiddenChar()
	{
		return m_bHidden;
	}
	
	/// <summary>
	/// All four checks must pass; Update, FixedUpdate, LateUpdate, KeyboardMove and GetCharScale
	/// depend on this result.
	/// </summary>
	public bool Is3DCharActive()
	{
		if (m_kRootGameObj == null)
		{
			return false;
		}
		if (m_kRootGameObj.activeInHierarchy == false)
		{
			return false;
		}
		if (m_bHidden == true)
		{
			return false;
		}

		return IsCreated();
	}
	
	/// <summary>
	/// Changes only the GameObject, not m_bHidden, so a hidden character made active here still
	/// reports inactive.
	/// </summary>
	public void Set3DCharActive(bool bActive)
	{
		if (m_kRootGameObj != null)
		{
			m_kRootGameObj.SetActive(bActive);
		}
	}
	
	public bool IsMoveToTarget()
	{
		return m_bMoveToTarget;
	}
	
	public void SetRootGameObject(GameObject goSet)
	{
		m_kRootGameObj = goSet;
	}
	
	// 해당 오브젝트를 리턴한다.
	public GameObject GetRootGameObject()
	{
		return m_kRootGameObj;
	}
	
	public CharacterController GetCharController()
	{
		return m_pkCharController;
	}
	
	// 해당 모델 Pick Collider
	public CapsuleCollider GetPickingCollider()
	{
		if (m_pkDummyPosition == null)
		{
			return null;
		}
		
		return m_pkDummyPosition.GetPickCollider();
	}

	/// <summary>
	/// Outside battle the back attachment point is returned, in battle the weapon point.
	/// </summary>
	public Transform GetWeaponDummy1()
	{
		if (m_pkDummyPosition == null)
		{
			return null;
		}

		if (!GkScene.IsBattleScene()) {
			return m_pkDummyPosition.GetDummyBack1();
		}

		return m_pkDummyPosition.GetDummyWeapon1();
	}
	
	public Transform GetWeaponDummy2()
	{
		if (m_pkDummyPosition == null)
		{
			return null;
		}

		if (!GkScene.IsBattleScene()) {
			return m_pkDummyPosition.GetDummyBack2();
		}

		return m_pkDummyPosition.GetDummyWeapon2();
	}

	public Vector3 GetHeadPosition()
	{
		if (m_pkDummyPosition == null)
		{
			return Vector3.zero;
		}
		
		return m_pkDummyPosition.GetHeadPos();
	}
	
	public Vector3 GetCenterPosition()
	{
		if (m_pkDummyPosition == null)
		{
			return Vector3.zero;
		}
		
		return m_pkDummyPosition.GetCenterPos();
	}
	
	public Vector3 GetBottomPosition()
	{
		if (m_pkDummyPosition == null)
		{
			return Vector3.zero;
		}
		
		return m_pkDummyPosition.GetBottomPos();
	}
	
	/// <summary>
	/// Midpoint of centre and head: centre (0,1,0) and head (0,2,0) give (0,1.5,0); with no dummy
	/// both are zero, so zero is returned.
	/// </summary>
	public Vector3 GetHighPosition()
	{
		return ((GetCenterPosition() + GetHeadPosition()) / 2.0f);
	}
	
	public Vector3 GetLowPosition()
	{
		return ((GetCenterPosition() + GetBottomPosition()) / 2.0f);
	}
	
	public Vector3 GetNamePosition()
	{
		if (m_pkDummyPosition == null)
		{
			return Vector3.zero;
		}
		
		return m_pkDummyPosition.GetNamePos();
	}

	public Vector3 GetShotPosition()
	{
		if (m_pkDummyPosition == null)
		{
			return Vector3.zero;
		}
		
		return m_pkDummyPosition.GetShotPos();
	}

	public Vector3 GetBulletPosition()
	{
		if (m_pkDummyPosition == null)
		{
			return Vector3.zero;
		}
		
		return m_pkDummyPosition.GetBulletPos();
	}
	
	/// <summary>
	/// Reads only the x component of localScale, and returns 1.0 while the character is inactive.
	/// </summary>
	public float GetCharScale()
	{
		if (Is3DCharActive() == false)
		{
			return 1.0f;
		}
		return m_kRootGameObj.transform.localScale.x;
	}
	
	/// <summary>
	/// Scale times collider height: scale 3.4 and height 2 give 6.8; without a collider only the
	/// scale is returned.
	/// </summary>
	public float WorldBaseScale()
	{
		CapsuleCollider pkCollider = GetPickingCollider();
		if (pkCollider == null)
		{
			return GetCharScale();
		}
		
		return (GetCharScale() * pkCollider.height);
	}
	
	/// <summary>
	/// Distance of the capsule bottom below the local origin: height 2 and centre y 0.5 give 1 -
	/// 0.5 = 0.5, bottom at -0.5.
	/// </summary>
	public float CapsuleDiff()
	{
		CapsuleCollider pkCollider = GetPickingCollider();
		if (pkCollider == null)
		{
			return 0.0f;
		}
		
		return (pkCollider.height / 2.0f) - pkCollider.center.y;
	}
	
	/// <summary>
	/// Returns false when inactive so the caller knows nothing ran; otherwise runs rotation, target
	/// move, fade and animation in that order.
	/// </summary>
	public bool Update()
	{
		if (Is3DCharActive() == false)
		{
			return false;
		}

		if (m_bLookAtSlerp == true)
		{
			Quaternion fromt = m_kRootGameObj.transform.rotation;
			// Factor deltaTime*12 is about 0.2 per frame at 60 fps, so each frame covers roughly a
			// fifth of the remaining angle.
			Quaternion fromto = Quaternion.Slerp(fromt, m_kLookTargetRot, (Time.deltaTime * 12.0f));
			// Absolute value because q and -q are the same rotation and their dot is negative.
			float dot = Mathf.Abs(Quaternion.Dot(fromto, m_kLookTargetRot));
			
			// Snapping near the target ends the slerp; otherwise it would keep shrinking steps
			// without reaching the exact rotation.
			if (dot > 0.99f)
			{
				fromto = m_kLookTargetRot;
				m_bLookAtSlerp = false;
			}
			
			m_kRootGameObj.transform.rotation = fromto;
		}

		if (m_bMoveToTarget == true)
		{
			MoveProcess();
		}

		if (m_bFading)
		{
			if (m_bFadeInState)
			{
				FadeInProcess();
			}
			else
			{
				FadeOutProcess();
			}
		}		
		
		// Do Animation process
		if (m_bHasAnimation)
		{
			// Uses the parent's delta time rather than Time.deltaTime, so m_pkChar must be set
			// whenever a model has animation.
			m_kCharAnimation.ProcessAnimation(m_pkChar.GetCharDeltaTime());
		}
		
		return true;
	}
	
	public void FixedUpdate()
	{
		if (Is3DCharActive() == false)
		{
			return;
		}
		
		// Runs in the physics step so gravity is applied at a fixed rate.
		CheckForGrounded();
	}

	public void LateUpdate()
	{
		if (Is3DCharActive() == false)
		{
			return;
		}

		// Runs after all moves of the frame so the parent sees the final position.
		m_pkChar.SetCharPos(m_kRootGameObj.transform.position);
		
		// Keeps only yaw, removing any tilt left by LookRotation on a direction with height.
		Quaternion quat = Quaternion.Euler(0.0f, m_kRootGameObj.transform.rotation.eulerAngles.y, 0.0f);
		m_kRootGameObj.transform.rotation = quat;
	}
	
	private void CheckForGrounded()
	{
		if (m_kRootGameObj == null)
		{
			return;
		}
		if (m_kRootGameObj.activeInHierarchy == false)
		{
			return;
		}
		if (m_pkCharController == null)
		{
			return;
		}
		
		// isGrounded reflects the controller's last Move call.
		m_bGrounded = m_pkCharController.isGrounded;
		if (m_bGrounded == false)
		{
			// 중력을 적용함.
			m_pkCharController.Move(m_vGravity);
			
			// Puts the character back at height 200: at y = -120 the added offset is 320, giving
			// 200.
			if (m_kRootGameObj.transform.position.y < -100.0f)
			{
				// 월드 밖으로 나가버림.... 급한 상황에서 대처하기 위하여!!!
				m_kRootGameObj.transform.position += (200.0f - m_kRootGameObj.transform.position.y) * Vector3.up;
			}
		}
	}
	
	/// <summary>
	/// Loads nothing when the parent character or its kind info is missing; pkParent must be
	/// non-null once a model is created.
	/// </summary>
	public void SetBaseLoad(string charname, GameObject pkParent)
	{
		if (m_pkChar == null)
		{
			return;
		}
		
		CHAR_KINDINFO pkKindInfo = m_pkChar.GetCharKindInfo();
		if (pkKindInfo != null)
		{
			float charscale = pkKindInfo.CHARSCALE;
			
			// Load 3D Model
			if (pkKindInfo.IsATB((long)XNCHAR_ATB.XNCHAR_ATB_IS_AVATAR))
			{
				// The current root, possibly null, is handed to the bundle manager and replaced by
				// the object it returns.
				m_kRootGameObj = TSingleton<GkBundleManager>.Instance.CreateCharUser(pkKindInfo.CHARKIND, m_kRootGameObj);
				
				// Avatar scale multipliers: battle 2.4, character creation 1.8, elsewhere 3.4;
				// CHARSCALE 1.0 in a town gives 3.4.
				if (GkScene.IsBattleScene() == true)
				{
					charscale *= 2.4f;
				}
				else if (GkScene.IsCurScene(GkScene.SceneType.SCENE_CREATE_CHAR))
				{
					charscale *= 1.8f;
				}
				else
				{
					charscale *= 3.4f;
				}

				if (m_kRootGameObj != null)
				{
					// Layers: 8 for avatars, 9 for monsters, 10 for other non-avatar kinds.
					m_kRootGameObj.layer = 8;
				}
				
				switch(m_pkChar.GetRaceType())
				{
				case GAME.eCharRaceType.RACE_HUMAN:
					fAnimationSpeed = 1.0f;
					break;
				case GAME.eCharRaceType.DEVIL:
					if (GkScene.IsBattleScene() == true)
					{
						fAnimationSpeed = 1.2f;
					}
					else
					{
						fAnimationSpeed = 1.2f;
					}
					break;
				case GAME.eCharRaceType.AGEL:
					fAnimationSpeed = 1.0f;
					break;
				case GAME.eCharRaceType.ANIMAL:
					if (GkScene.IsBattleScene() == true)
					{
						fAnimationSpeed = 2.0f;
					}
					else
					{
						fAnimationSpeed = 1.2f;
					}
					break;
				case GAME.eCharRaceType.GOD:
					if (GkScene.IsBattleScene() == true)
					{
						fAnimationSpeed = 1.3f;
					}
					else
					{
						fAnimationSpeed = 1.5f;
					}
					break;
				}
			}
			else
			{
				// Kind types not listed keep folder "char" and their base scale.
				string strPathFolder = "char";
				
				switch(m_pkChar.GetCharKindType())
				{
				case GAME.eCharKindType.CKT_NPC:
					strPathFolder = "npc";
					
					charscale *= 3.4f;
					break;
				case GAME.eCharKindType.CKT_OBJECT:
					strPathFolder = "object";

					if (GkScene.IsBattleScene() == false)
					{
						charscale *= 1.8f;
					}
					
					// Object and monster kinds replace the fade tint set in the constructor.
					m_kFadeColor = SPUtil.NewHSV(128, 255, 128, 255);
					
					break;
				case GAME.eCharKindType.CKT_MONSTER:
					strPathFolder = "monster";
					m_kFadeColor = SPUtil.NewHSV(255, 128, 128, 255);
					break;
				}
				
				m_kRootGameObj = TSingleton<GkBundleManager>.Instance.CreateChar(pkKindInfo.CHARKIND, m_kRootGameObj, strPathFolder);
				
				if (m_kRootGameObj != null && strPathFolder == "monster")
				{
					m_kRootGameObj.layer = 9;
				}
				else if (m_kRootGameObj != null)
				{
					m_kRootGameObj.layer = 10;
				}
			}

			if (m_kRootGameObj != null)
			{
				m_kRootGameObj.name = charname + "_" + m_pkChar.GetID();
				m_kRootGameObj.transform.parent = pkParent.transform;
				// Multiplies the prefab's own scale rather than replacing it.
				m_kRootGameObj.transform.localScale *= charscale;
				
				OnFinishLoadProcess();
			}
		}
	}
	
	/// <summary>
	/// Order matters: components are attached before activation, animation is initialised after,
	/// and m_bCreated is set last so SetAnimation stops passing the first-play flag.
	/// </summary>
	protected void OnFinishLoadProcess()
	{
		Animation pkAni = m_kRootGameObj.GetComponentInChildren<Animation>();
		if (pkAni != null)
		{
			// 한개의 애니메이션이라도 있으면..
			m_bHasAnimation = true;
		}
		
		AttachControllers();
		
		m_kRootGameObj.SetActive(true);
		
		InitAnimation();
		
		// 완료
		m_bCreated = true;
		
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_TREE_OF_LIFE))
		{
			if (m_pkChar.GetCharKindType() == GAME.eCharKindType.CKT_USER)
			{
				m_fIncreaseSpeed = 1.0f;
			}
			else
			{
				m_fIncreaseSpeed = 0.0f;
			}
			
			fIncreaseAnimationSpeed = 0.0f;
		}
		else
		{
			m_fIncreaseSpeed = 0.0f;
			fIncreaseAnimationSpeed = 0.0f;
		}
	}
	
	private void AttachControllers()
	{
		// The Rigidbody is removed so physics does not move the body alongside the
		// CharacterController; Destroy takes effect at the end of the frame.
		var pkRigidbody = m_kRootGameObj.GetComponent<Rigidbody>();
		if (pkRigidbody != null)
		{
			// Rigidbody 컴포넌트는 제거한다.
			GameObject.Destroy(pkRigidbody);
		}
		
		// Read after SetBaseLoad multiplied the scale, so this is the final scale.
		float charscale = m_kRootGameObj.transform.localScale.x;
		
		m_pkDummyPosition = m_kRootGameObj.GetComponent<CharDummyPosition>();
		if (m_pkDummyPosition == null)
		{
			m_pkDummyPosition = m_kRootGameObj.AddComponent<CharDummyPosition>();
			if (m_pkDummyPosition == null)
			{
				return;
			}
		}

		m_pkDummyPosition.SetCharDummyPos(2.0f);
		
		// Without a picking collider the method returns here, leaving no CharacterController,
		// event handler, name panel, HP bar or origin colour.
		CapsuleCollider collider = GetPickingCollider();
		if (collider == null)
		{
			Debug.LogWarning(" !! Missing Collider = " + m_kRootGameObj.name);
			return;
		}
		
		collider.isTrigger = false;
		// The picking capsule is widened by 20% in place.
		collider.radius = collider.radius * 1.2f;
		
		// The controller fills the lower half of the capsule: centre y 1 and height 2 give bottom
		// 0, height 1 and centre y 0.5.
		float _bottomOfCap = collider.center.y - collider.height/2;
		float _height = collider.height * 0.5f;
		Vector3 _center = collider.center;
		_center.y = _bottomOfCap + _height/2;
		
		m_pkCharController = m_kRootGameObj.AddComponent<CharacterController>();
		
		// 0.4 of the widened radius, which is 0.48 of the original.
		m_pkCharController.radius = collider.radius * 0.4f;
		m_pkCharController.height = _height;
		
		m_pkCharController.center = _center;
		m_pkCharController.slopeLimit = 45f;	// 45도 경사로까지 이동 허용.
		// Step offset is 90% of controller height, further reduced below scale 1: height 1 at
		// scale 0.5 gives 0.45.
		m_pkCharController.stepOffset = m_pkCharController.height * 0.9f;
		
		if (charscale < 1.0f)	
		{
			m_pkCharController.stepOffset *= charscale;
		}

		// 충돌 EVENT 처리
		CharEvent pkCharEvent = m_kRootGameObj.AddComponent<CharEvent>();
		// GetParentChar must be non-null here, because its ID is read on the next line.
		pkCharEvent.CharInput = GetParentChar();
		pkCharEvent.CharClientID = GetParentChar().GetID();
		
		m_pkAniControl = m_kRootGameObj.GetComponent<Animation>();
		
		// Login and character creation skip name panel, HP bar, hit collider and origin colour
		// capture.
		if (GkScene.IsCurScene(GkScene.SceneType.SCENE_LOGIN) || GkScene.IsCurScene(GkScene.SceneType.SCENE_CREATE_CHAR))
		{
			return;
		}

		if (!GkScene.IsBattleScene()) {
			// The name panel is parented under the root and placed at the name dummy point in
			// local space.
			GameObject pkNameGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/NamePanel") as GameObject);
			if (pkNameGO != null)
			{
				m_pkCharNamePanel = pkNameGO.GetComponent<CharNamePanel>();
				
				pkNameGO.transform.parent = m_kRootGameObj.transform;
				
				pkNameGO.transform.localPosition = GetNamePosition();
			}
		}
		else
		{
			GameObject pkHpBarGO = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/HPBar") as GameObject);
			if (pkHpBarGO != null)
			{
				m_pkHPBarControl = pkHpBarGO.GetComponent<HPBarControl>();
				if (m_pkHPBarControl != null)
				{
					m_pkHPBarControl.SetCharClientID(m_pkChar.GetID());
				}
				
				pkHpBarGO.transform.parent = m_kRootGameObj.transform;
				
				pkHpBarGO.transform.localPosition = GetNamePosition();
			}
			
			// Only users and monsters get a hit collider: a child copy of the picking capsule at
			// 0.8 of its widened radius, which SetEventBattleID and SetEventBattleAlly look up.
			if (m_pkChar.GetCharKindType() == GAME.eCharKindType.CKT_USER || m_pkChar.GetCharKindType() == GAME.eCharKindType.CKT_MONSTER) {
				GameObject pkHitCol = new GameObject("HitCollider");
				if (pkHitCol != null) {
					pkHitCol.AddComponent<HitCollider>();

                	CapsuleCollider capColl = pkHitCol.AddComponent<CapsuleCollider>();
                	capColl.center = collider.center;
                	capColl.direction = collider.direction;
                	capColl.height = collider.height;
                	capColl.radius = collider.radius * 0.8f;

                	pkHitCol.transform.parent = m_kRootGameObj.transform;
                	pkHitCol.transform.localPosition = Vector3.zero;
                	pkHitCol.transform.localScale = Vector3.one;
                }			
			}
		}

		// 해당 캐릭터 모델의 원래 색상을 저장함.
		SkinnedMeshRenderer renderer = m_kRootGameObj.GetComponentInChildren<SkinnedMeshRenderer>();
		
		if (renderer != null)
		{
			// Only the first material is read; the loop breaks after one.
			foreach (Material mat in renderer.materials)
			{
				m_kOriginColor = mat.GetColor(RIM_MAIN);
				break;
			}
		}
	}

	public void SetEventBattleID(int battleid)
	{
		// Searches children, so this does nothing for characters without a hit collider.
		HitCollider hit_col = m_kRootGameObj.GetComponentInChildren<HitCollider>();
		if (hit_col == null) {
			return;
		}

		hit_col.BattleCharID = battleid;
	}

	public void SetEventBattleAlly(GAME.eBattleCharType battleally)
	{
		HitCollider hit_col = m_kRootGameObj.GetComponentInChildren<HitCollider>();
		if (hit_col == null) {
			return;
		}

		hit_col.BattleCharAlly = battleally;
	}

	/// <summary>
	/// Sets the transform directly, bypassing CharacterController collision.
	/// </summary>
	public void SetPosition(float x, float y, float z)
	{
		if (m_kRootGameObj == null)
		{
			return;
		}
		
		m_vNewPos.x = x;
		m_vNewPos.y = y;
		m_vNewPos.z = z;
		
		m_kRootGameObj.transform.position = m_vNewPos;
	}

	public Vector3 GetPosition()
	{
		if (m_kRootGameObj == null)
		{
			return Vector3.zero;
		}

		return m_kRootGameObj.transform.position;
	}

	public void SetNamePanelInfo(string vocation, string charname, int level, string country, string namecolor)
	{
		if (m_pkCharNamePanel != null)
		{
			m_pkCharNamePanel.SetCharNameInfo(
				m_pkChar.GetCharID(),
				vocation,
				charname, 
				level, 
				country,
				namecolor,
				m_pkChar.GetCharKindType());
		}
	}

	public void ShowNameBG(bool bShow) {
		if (m_pkCharNamePanel != null)
		{
			m_pkCharNamePanel.ShowNameBG(bShow);
		}
	}

	public void SetFriendInfo() {
		if (m_pkCharNamePanel != null)
		{
			m_pkCharNamePanel.ShowFriendInfo();
		}
	}

	public void SetBattleAllyInfo(GAME.eBattleCharType allytype, string countrycode, string name) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.SetBattleAllyInfo(allytype, countrycode, name);
		}
	}

	public void SetHPBarControl(bool bActive) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.SetHPControl(bActive);
		}
	}

	public void SetCharHPBar(int maxhp, int curhp, int maxmp, int curmp, int randgrade, string charname, int level, string namecolor) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.SetCharHPMP(maxhp, curhp, maxmp, curmp, randgrade, charname, level, namecolor);
		}
	}

	public void SetChangeHP(int curhp) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.ChangeHP(curhp);
		}
	}

	public void SetChangeMP(int curmp) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.ChangeMP(curmp);
		}
	}

	public void SetDamageStatus(GAME.eBattleDamageType status, float lifetime) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.SetDamageStatus(status);

			// Buff time is sent only for positive lifetimes.
			if (lifetime > 0) {
				m_pkHPBarControl.SetBuffTime(lifetime);
			}
		}
	}
	// 특정 캐릭터의 순수한 스킬 이펙트 찍기
	public void SetSkillStatus(string skillname) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.SkillStatus(skillname);
		}
	}
	// 기절
	public void SetSturnTime(float stime, bool debuff) {
		if (m_pkHPBarControl != null) {
			m_pkHPBarControl.SetSturnTime(stime, debuff);
		}
	}

	public void SetSpeed(float fSpeed)
	{
		m_fCharSpeed = fSpeed;
	}

	public float GetSpeed()
	{
		return m_fCharSpeed + m_fIncreaseSpeed;
	}

	// The method of moving to the target declaration
	public virtual void MoveTo(float x, float y, float z)
	{
		// 해당 목표로 이동 하는 에니메이션을 재생함.
		MoveTo (x, y, z, GetMoveAnimation ());
	}

	/// <summary>
	/// Sets the move animation, then the target; MoveProcess starts on the next Update.
	/// </summary>
	public virtual void MoveTo(float x, float y, float z, GAME.eCharAniType anitype)
	{
		SetAnimation(anitype);
		
		ChangeMoveTarget(x, y, z);
	}
	
	// 타겟으로 이동하는 방식을 채택하는 경우 이동 방향을 변경 (단 이동이 시작된 후에 적용 됨)
	public void ChangeMoveTarget(float x, float y, float z)
	{
		// Can change the destination while a move runs; a zero target is still accepted and only
		// logged.
		m_vTargetPos.x = x;
		m_vTargetPos.y = y;
		m_vTargetPos.z = z;
		
		if (m_bMoveToTarget == false)
		{
			// 꼭 필요~!!
			m_bMoveToTarget = true;
		}

		if (x == 0 && y == 0 && z == 0) {
			Debug.LogWarning(" !!! Warnning !!! Char move target position is zero. ");
		}
	}

	// 현재 이동을 멈춤.
	public void MoveStop(bool bSetAni)
	{
		ReachedDestProcess(bSetAni);
	}
	
	/// <summary>
	/// Adds topos as an offset to the current position instead of moving to it.
	/// </summary>
	public void MovePos(Vector3 topos)
	{
		// 즉시 이동함.
		m_kRootGameObj.transform.position += topos;
	}

	/// <summary>
	/// Works in the ground plane only; the target's y is ignored and height comes from gravity.
	/// </summary>
	private void MoveProcess()
	{
		if (m_pkCharController == null)
		{
			Debug.LogWarning("not found character controller.");
			return;
		}
		
		m_vMoveFromPos.x = m_kRootGameObj.transform.position.x;
		m_vMoveFromPos.y = m_kRootGameObj.transform.position.z;
		
		m_vMoveToPos.x = m_vTargetPos.x;
		m_vMoveToPos.y = m_vTargetPos.z;
		
		float fDistance = Vector2.Distance(m_vMoveFromPos, m_vMoveToPos);
		// Stops within 0.1 units to end the move before the next step passes the target.
		if (fDistance < 0.1f)	// 0.1
		{
			// 캐릭터 위치 점프 문제로...
			// 현재 위치에서 멈추도록 처리 한다. 
			ReachedDestProcess(true);
		}
		else
		{
			Vector2 vDir = (m_vMoveToPos - m_vMoveFromPos);
			// Normalised only beyond 1 unit, so the last unit slows down: speed 5 and dt 0.02 give
			// 0.1 per frame far away, 0.05 at 0.5 away.
			if (vDir.magnitude > 1.0f)
			{
				vDir.Normalize();
			}
			
			Vector2 vMove = vDir * (Time.deltaTime * GetSpeed());
			
			m_vNewVelocity.x = vMove.x;
			m_vNewVelocity.z = vMove.y;
			
			CollisionFlags flg = m_pkCharController.Move(m_vNewVelocity);
			
			// 충돌 발생시 캐릭터가 진동이 발생하는 증상 을 판단하여
			// 캐릭터를 멈추는 조건에 충족 여부 판단
			SafeStopProcess(flg);
			
			SetAnimation(GetMoveAnimation());
		}
	}
	
	// 충돌이 발생한 경우에 안전하게 멈춤...
	// 해당 경우에 멈추지 않으면 캐릭터가 진동 하는 증상들이 발생을함...
	protected void SafeStopProcess(CollisionFlags flg)
	{
		// Compares for equality, so a combined value such as Sides with Below does not trigger the
		// stop.
		if (flg == CollisionFlags.Sides ||
			flg == CollisionFlags.Above)
		{
			if (m_pkChar != null)
			{
				// 배틀씬에서 캐릭터의 진동을 보기 개선 - 캐릭터가 이동 중이지 않는경우의 처리 함.
				if (m_pkChar.GetCharMove().IsMoving() == false)
				{
					ReachedDestProcess(true);
				}
			}
		}
	}

	/// <summary>
	/// Clears the move flag; with bSetAni the idle animation is also requested.
	/// </summary>
	protected virtual void ReachedDestProcess(bool bSetAni)
	{
		if (bSetAni == true)
		{
			// 몬스터가 Idle 상태를 유지하지 못하는 현상이 있어서..
			// 해당 게임로직에서 MonsterChar Update 계속 함수에서 애니메이션 처리를 하고 있음.
			// 결국 멈춰야 할 때 멈추지 않는 문제 때문에 처리하기로 함(20131204)
			SetAnimation(GetIdleAnimation());
		}
			
		m_bMoveToTarget = false;
	}

	/// <summary>
	/// Moves directly along toDir without touching m_bMoveToTarget, so a running target move also
	/// continues in Update.
	/// </summary>
	public void KeyboardMove(Vector3 toDir, bool bSmoothTurn)
	{
		if (Is3DCharActive() == false)
		{
			return;
		}
		
		float deltaTime = Time.deltaTime;
		
		if (bSmoothTurn == true)
		{
			Quaternion newRot = Quaternion.LookRotation(toDir);
			Quaternion rot = Quaternion.Slerp(m_kRootGameObj.transform.rotation, newRot, (deltaTime * 10));
				
			m_kRootGameObj.transform.rotation = rot;
		}
		else
		{
			m_kRootGameObj.transform.rotation = Quaternion.LookRotation(toDir);
		}
		
		// toDir is not normalised here, so its length scales the distance moved.
		float fMoveLenth = Time.deltaTime * GetSpeed();
		m_vNewVelocity = toDir * fMoveLenth;
			
		// The controller is missing when AttachControllers returned before the controller setup,
		// and the move is skipped then.
		if (m_pkCharController != null)
		{
			m_pkCharController.Move(m_vNewVelocity);
		}

		SetAnimation(GetMoveAnimation());
	}

	/// <summary>
	/// Runs again after loading so the helper sees the new model.
	/// </summary>
	private void InitAnimation()
	{
		m_szCurrentAniType = "None";
		
		m_kCharAnimation.Init(this);
	}
	
	public void SetCurrentAniType(string anitype)
	{
		m_szCurrentAniType = anitype;
	}
	
	public string GetCurrentAniType()
	{
		return m_szCurrentAniType;
	}
	
	public GAME.eCharAniType GetAnimationCurrentType()
	{
		return m_kCharAnimation.GetCurrentAniType();
	}
	
	// 현 재 해당 3D Character Animation을 재생 하고 있는지 확인 하는 함수
	public virtual bool IsAniPlay()
	{
		if (m_kRootGameObj == null)
		{
			return false;
		}

		if (m_pkAniControl == null)
		{
			return false;
		}
		
		return m_pkAniControl.isPlaying;
	}
	
	public virtual GAME.eCharAniType GetIdleAnimation()
	{
		if (GkScene.IsBattleScene() == true)
		{
			// Tired below 20% of max HP: max 250 gives a threshold of 250*20/100 = 50.
			if (m_pkChar != null && m_pkChar.GetHP() <= m_pkChar.GetMaxHP() * 20 / 100) {
				return GAME.eCharAniType.Tired1;
			}

			return GAME.eCharAniType.BStay1;
		}
		
		return GAME.eCharAniType.Stay1;
	}

	public virtual GAME.eCharAniType GetMoveAnimation()
	{
		if (GkScene.IsBattleScene() == true)
		{
			// 배틀씬 에서는 배틀이동 RUN_B 에니메이션을 재생.
			// RUN -> RUN_B로 변경함.
			return GAME.eCharAniType.BRun1;
		}
		
		return GAME.eCharAniType.Run1;
	}
	

	public bool IsHaveAnimation(GAME.eCharAniType anitype)
	{
		if (m_kRootGameObj == null)
		{
			return false;
		}

		if (m_pkAniControl == null)
		{
			return false;
		}
		
		// Clip key is the lowercase enum name, e.g. BRun1 becomes "brun1".
		string animation_key = MakeAnimationKey(anitype);
		return (m_pkAniControl.GetClip(animation_key) != null);
	}
	
	public AnimationClip GetAnimationClip(GAME.eCharAniType anitype)
	{
		if (m_kRootGameObj == null)
		{
			return null;
		}
		
		if (m_pkAniControl == null)
		{
			return null;
		}
		
		// Records the requested type even when no clip exists for it.
		SetCurrentAniType(anitype.ToString());
		
		string animation_key = MakeAnimationKey(anitype);
		return m_pkAniControl.GetClip(animation_key);
	}
	
	protected AnimationClip GetSafeAnimationClip(GAME.eCharAniType targetani)
	{
		if (m_pkAniControl == null)
		{
			return null;
		}
		
		if (m_kCharAnimation == null)
		{
			return null;
		}
		
		// Asks the helper for a replacement type; if no clip exists for it, the component's
		// default clip is used.
		GAME.eCharAniType cur_anitype = m_kCharAnimation.GetSafeAniType(targetani);
		AnimationClip ani_clip = GetAnimationClip(cur_anitype);
		if (ani_clip == null)
		{
			cur_anitype = m_kCharAnimation.GetSafeAniType(targetani);
			ani_clip = GetAnimationClip(cur_anitype);
			if (ani_clip == null)
			{
				// 현재 재생되는 에니메이션을 반환함...(기본 자세)
				ani_clip = m_pkAniControl.clip;
			}
		}

		// The recorded type is the replacement name even when the default clip ends up playing.
		SetCurrentAniType(cur_anitype.ToString());
		
		return ani_clip;
	}
	
	public float GetBlendTime(string SourceAni, string TargetAni)
	{
	    return 0.4f;
	}

	public void SetIncreaseAnimationSpeed(float incspeed)
	{
		fIncreaseAnimationSpeed = incspeed;
	}
	
	public float SetAnimation(GAME.eCharAniType anitype)
	{
		return SetAnimation(anitype, true, true);
	}
	
	public float SetAnimation(GAME.eCharAniType anitype, bool bForceAction, bool bBlend)
	{
		// bFirst stays true until OnFinishLoadProcess sets m_bCreated.
		bool bFirst = true;
		
		// 3D Model 초기화 완료 된 후에...
		if (m_bCreated == true)
		{
			bFirst = false;
		}
		
		// An idle or move animation that is already current is skipped and returns 0, so
		// MoveProcess calling this every frame does not restart the run.
		if (anitype == GetIdleAnimation() || anitype == GetMoveAnimation())
		{
			if (anitype == m_kCharAnimation.GetCurrentAniType())
			{
				return 0;
			}	
		}
		
		float ret_key_time = m_kCharAnimation.SetAnimation(anitype, bForceAction, bFirst, bBlend);
		// 애니메이션 속도 변경으로 인한 시간 재설정...
		return (ret_key_time / fAnimationSpeed);
	}
	
	public string MakeAnimationKey(GAME.eCharAniType anitype)
	{
		return anitype.ToString().ToLower();
	}

	public AnimationClip SetAnimation(GAME.eCharAniType targetani, float fBlendTime, bool bForceLoop)
	{
		if (m_pkAniControl == null)
		{
			return null;
		}
		
		AnimationClip anim = GetAnimationClip(targetani);
		if (anim == null)
		{
			anim = GetSafeAnimationClip(targetani);
			if (anim == null)
			{
				return null;
			}
		}
		
		string anim_name = anim.name;
		
		// Forced types play at once without a crossfade.
		if (GkCharAnimation.IsForcePlayAnimation(targetani) == true)
		{
			fBlendTime = 0.0f;
		}
		
		if (fBlendTime != 0.0f)
		{
			m_pkAniControl.CrossFade(anim_name, fBlendTime);
		}
		else
		{
			// Everything is stopped before Play so the new clip starts from the beginning.
			if (m_pkAniControl.isPlaying)
			{
				m_pkAniControl.Stop();
			}
			
			bool bPlay = m_pkAniControl.Play(anim_name); // PlayMode.StopSameLayer
			if (bPlay == false)
			{
				Debug.LogWarning("pkAnimation.Play failed =====> " + anim_name);
			}
		}
		
		if (bForceLoop)
		{
			anim.wrapMode = WrapMode.Loop;
		}
		else
		{
			anim.wrapMode = WrapMode.Once;
		}
		
		AnimationState state = m_pkAniControl[anim_name];
		if (state != null)
		{
			// Speed 1.2 plus a bonus of 0.3 plays at 1.5 for this clip only; the bonus is then
			// cleared.
			state.speed = fAnimationSpeed + fIncreaseAnimationSpeed;
			
			fIncreaseAnimationSpeed = 0.0f;
		}

		return anim;
	}
	
	public bool IsMovableAnimation()
	{
		return m_kCharAnimation.IsDontMoveAnimation() == false;
	}

	public void OnStartFade(bool bFadeIn)
	{
		// No fading in battle, and the current fade state is left as it is.
		if (GkScene.IsBattleScene() == true)
		{
			return;
		}
	
		// A missing root or parent ID 1 cancels any running fade.
		if (m_kRootGameObj == null || m_pkChar.GetID() == 1)
		{
			m_bFading = false;
			return;
		}
		
		m_bFading = true;
		
		m_bFadeInState = bFadeIn;
	}

	private void FadeInProcess()
	{
		// Moves 4*dt of the gap each frame and ends once r, g and b are each within 0.1, snapping
		// to the target; alpha is forced to 1 meanwhile.
		m_kTempColor = Color.Lerp(m_kTempColor, m_kFadeColor, Time.deltaTime * 4.0f);
		
		Color sub_color = m_kFadeColor - m_kTempColor;
		if (Mathf.Abs(sub_color.r) < 0.1f && Mathf.Abs(sub_color.g) < 0.1f && Mathf.Abs(sub_color.b) < 0.1f)
		{
			m_kTempColor = m_kFadeColor;
			m_bFading = false;
		}
		else
		{
			m_kTempColor.a = 1.0f;
		}

		SPUtil.SetShaderPropertyColor(m_kRootGameObj, RIM_MAIN, m_kTempColor);
	}

	private void FadeOutProcess()
	{
		// Same stepping as FadeInProcess, toward the origin colour.
		m_kTempColor = Color.Lerp(m_kTempColor, m_kOriginColor, Time.deltaTime * 4.0f);
		
		Color sub_color = m_kOriginColor - m_kTempColor;
		if (Mathf.Abs(sub_color.r) < 0.1f && Mathf.Abs(sub_color.g) < 0.1f && Mathf.Abs(sub_color.b) < 0.1f)
		{
			m_kTempColor = m_kOriginColor;
			m_bFading = false;
		}
		else
		{
			m_kTempColor.a = 1.0f;
		}

		SPUtil.SetShaderPropertyColor(m_kRootGameObj, RIM_MAIN, m_kTempColor);
	}

	public void SetLookAt(float x, float y, float z, bool bInterpolation)
	{
		if (m_kRootGameObj == null)
		{
			return;
		}

		// y축은 현재 Character 오브젝트의 위치로 처리한다.
		m_vLookAt.x = x;
		// Height is taken from the character itself so the look rotation is yaw only.
		m_vLookAt.y = m_kRootGameObj.transform.position.y;
		m_vLookAt.z = z;
		
		Vector3 lookDir = m_vLookAt - m_kRootGameObj.transform.position;
		// Looking at its own position leaves the rotation state unchanged.
		if (lookDir == Vector3.zero)
		{
			return;
		}
		
		m_kLookTargetRot = Quaternion.LookRotation(lookDir);
		
		// With interpolation Update slerps toward the target; without it the rotation is set here
		// at once.
		m_bLookAtSlerp = bInterpolation;
		
		if (bInterpolation == false)
		{
			m_kRootGameObj.transform.rotation = m_kLookTargetRot;
		}
	}
}
