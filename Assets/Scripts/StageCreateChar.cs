/*
 * Runs the character-creation screen: shows a 3D preview of the chosen race and vocation, checks
 * the typed name and sends the create request to the server. The UI calls SetCreateSelection, then
 * ChangeCharModel, which builds the model and starts an idle animation, a slide-in under CharPos,
 * equipment and a voice greeting. Update finishes the UI setup first, then runs the slide-in, the
 * idle-animation timer and the delayed stage change. SetRaceShape reads szSelectRace, so the
 * selection must be set before the model is built. Leave destroys the preview and gives the audio
 * listener back.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using PrivaRa;
using RenbeRia;
using BradaRen;
using SPPacket;
using ObvaTec;
using GAME;

public class StageCreateChar : GkStage
{
	Camera mainCamera = null;
	GameObject CreateCharUI = null;
	GameObject CharPos = null;
	GameObject SelectedChar = null;
	bool bSetUILanguage = false;
	bool bNewChar = false;

	string szSelectRace = string.Empty;
	string szSelectVocation = string.Empty;
	float fAniBlendTime = 0.0f;
	float fChangeStageTime = 0.0f;

	Vector3 kCharRotationPos = Vector3.zero;

	/// <summary>
	/// Idle clips: stayani is the usual pick and randani the occasional one.
	/// </summary>
	string stayani = "stay1";
	string randani = "stay2";

	/// <summary>
	/// Names that are rejected when the lowercased input equals one of these exactly.
	/// </summary>
	string[] szNoNameSame = { "null", "empty", "stagemaster", "gamemaster", "undefined" };
	/// <summary>
	/// Words that are rejected anywhere inside the lowercased input, because Contains is used, so a
	/// longer name holding one of them also fails.
	/// </summary>
	string[] szNoNameInclude = { "fuck", "asshole", "shit", "bitch", "hell", "cock", "damn" };
	

	protected override void Init()
	{
		bSetUILanguage = false;
		bNewChar = false;
		fAniBlendTime = 0.0f;
		fChangeStageTime = 0.0f;
		kCharRotationPos = Vector3.zero;
	}
	protected override void Release()
	{
	}

	public override void Enter()
	{
		Init();

		CreateCharUI = GameObject.Find("CreateCharUI");
		ShowCharPos(false);

		StageActionReady();
	}

	public override void Leave()
	{
        DeleteSelectedChar();

		TSingleton<GkSoundManager>.Instance.ReturnAudioListener();
		Release();
	}

	public override void StageActionReady()
	{
		base.StageActionReady();

		TSingleton<GkUIManager>.Instance.CleanTutorial();
		TSingleton<GkUIManager>.Instance.ShowLoadingPage(false);
	}

	/// <summary>
	/// The first calls only finish the UI setup and return. Later calls run three independent
	/// timers: the model slide-in, the idle-animation pick and the stage change.
	/// </summary>
	public override void Update()
	{
		if (!bSetUILanguage)
		{
			// The UI object may not exist on the first frames, so the lookup is retried each frame
			// until it is found.
			if (CreateCharUI == null)
			{
				CreateCharUI = GameObject.Find("CreateCharUI");
				return ;
			}

			TSingleton<GkUIManager>.Instance.SetLanguageText(CreateCharUI);

			if (TSingleton<GameClient>.Instance.IsWideScreen())
			{
				TSingleton<GameClient>.Instance.CheckUIResolution(CreateCharUI);

				GameObject obj = GameObject.Find("TreeOfLife");
				if (obj != null)
				{
					// Widens the object by 30% of its own x scale, so an x scale of 1.0 becomes
					// 1.3.
					obj.transform.localScale += Vector3.right * obj.transform.localScale.x * 0.3f;
				}
			}

			bSetUILanguage = true;
			return ;
		}


		if (bNewChar)
		{
			// Char Pos 앞으로 전진
			Vector3 vec = CharPos.transform.localPosition;
			// Eases z toward 0 by a fraction of the gap each frame. It snaps to 0 once it is
			// within 0.02, so the slide ends instead of creeping forever.
			vec.z = Mathf.Lerp(vec.z, 0.0f, Time.deltaTime * 2.0f);
			if (vec.z > -0.02f)
			{
				vec.z = 0.0f;
				bNewChar = false;
			}

			CharPos.transform.localPosition = vec;
		}

		if (fAniBlendTime > 0.01f)
		{
			fAniBlendTime -= Time.deltaTime;
			// Once fewer than 0.2 s of the clip remain, the next idle clip is chosen: randani
			// about 20% of the time, otherwise stayani. The timer is then cleared, so this pick
			// happens once per SetCharAni call.
			if (fAniBlendTime < 0.2f)
			{
				if (UnityEngine.Random.value > 0.8f)
				{
					SetCharAni(SelectedChar, randani);
				}
				else
				{
					SetCharAni(SelectedChar, stayani);
				}

				fAniBlendTime = 0.0f;
			}
		}


		// The countdown runs only while positive, so the stage move fires once, on the frame it
		// crosses zero.
		if (fChangeStageTime > 0.0f)
		{
			fChangeStageTime -= Time.deltaTime;
			if (fChangeStageTime <= 0.0f)
			{
				TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_TREE_OF_LIFE);
			}
		}
			
	}

	/// <summary>
	/// Caches the main camera, turns off MSAA and moves the audio listener onto it. Leave hands the
	/// listener back.
	/// </summary>
	void FindMainCamera()
	{
		if (mainCamera != null)
			return;

		mainCamera = Camera.main;
		mainCamera.allowMSAA = false;

		TSingleton<GkSoundManager>.Instance.ChangeAudioListener(mainCamera.gameObject);
	}

	void FindCharPos()
	{
		if (CharPos != null)
			return;

		CharPos = GameObject.Find("PlayerChar");
	}

    /// <summary>
    /// DestroyImmediate is used, as the existing note says, so the old model is gone before the
    /// next race's model is copied in.
    /// </summary>
    void DeleteSelectedChar()
    {
        if (SelectedChar != null)
        {
			// 2016-10-12 : DestroyImmediate로 변경. 종족별 캐릭이 레퍼런스이기때문에 그대로 존재하면 다음 캐릭선색시에 캐릭이 깨져보임.
			UnityEngine.Object.DestroyImmediate(SelectedChar, false);
            SelectedChar = null;
        }
    }

	public void ShowCharPos(bool bShow)
	{
		FindCharPos();

		if (CharPos != null)
		{
			CharPos.SetActive(bShow);
		}
	}

	public void SetCreateSelection(string race, string voc)
	{
		szSelectRace = race;
		szSelectVocation = voc;
	}

    public string GetSelectRaceName() { return szSelectRace; }
    public string GetSelectVocationName() { return szSelectVocation; }

    /// <summary>
    /// Builds "RACE_" plus the upper-cased name and compares it with the names of race enum values
    /// 0 to 4. It returns the matching index plus one, or 0 if none match. A match on value 2
    /// returns 3.
    /// </summary>
    public int GetSelectedKind(string racename)
	{
		racename = "race_" + racename;
		racename = racename.ToUpper();

		string findname = string.Empty;
		for (int i = 0; i < 5; i++)
		{
			findname = ((GAME.eCharRaceType)i).ToString();
			if (findname.ToUpper().Equals(racename))
			{
				return i + 1;
			}
		}

		return 0;
	}

	/// <summary>
	/// Loops and cross-fades to the clip, then stores the clip's length in fAniBlendTime so Update
	/// knows when to choose the next idle clip.
	/// </summary>
	void SetCharAni(GameObject pkChar, string aniname)
	{
		if (pkChar == null)
			return;
		
		Animation ani = pkChar.GetComponent<Animation>();
		if (ani != null)
		{
			ani.wrapMode = WrapMode.Loop;
			ani.CrossFade(aniname);

			AnimationClip clip = ani.GetClip(aniname);
			if (clip != null)
			{
				fAniBlendTime = clip.length;
			}
		}
	}

	/// <summary>
	/// Each call replaces the current preview. It returns early if the kind data or the bundle copy
	/// is missing.
	/// </summary>
	public void ChangeCharModel(int charkind)
	{
        // 기본적으로 현재 캐릭터를 삭제해야됨.
        DeleteSelectedChar();
		FindMainCamera();
		ShowCharPos(true);

		CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetGameDataInfo(GkBaseData.eGameDataType.eGDT_CHAR_KINDINFO, charkind.ToString()) as CHAR_KINDINFO;
		if (kindinfo == null)
			return;
		string bundlename = kindinfo.BUNDLE;

		GameObject selChar = TSingleton<GkBundleManager>.Instance.CopyRaceCharFromRoot(bundlename, null);
		if (selChar == null)
			return;

		int racetype = (int)GAME.CharDefine.ConvertCharRace( kindinfo.CHARRACE );

		// The model faces the camera before it is parented under CharPos.
		selChar.transform.LookAt(mainCamera.transform.position);
		selChar.transform.parent = CharPos.transform;

        Rigidbody pRigidBody = selChar.GetComponent<Rigidbody>();
        if (pRigidBody != null)
        {
			pRigidBody.isKinematic = false;
        }

        selChar.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        // The preview scale is 4.4 times the table scale, so CHARSCALE 1.0 gives 4.4.
        float charscale = 4.4f * kindinfo.CHARSCALE ;
        selChar.transform.localScale = Vector3.one * charscale;

		ChangeEquipItem(racetype, selChar);
		selChar.SetActive(true);
		SetCharAni(selChar, stayani);

		SPUtil.SetShaderPropertyColor(selChar, "_Color", SPUtil.GetColorFromName("bright"));

		SelectedChar = selChar;

		// Grade 0 shows the first-level body parts for the race stored by SetCreateSelection.
		SetRaceShape(0);

		// 앞으로 전진.
		CharPos.transform.localPosition += Vector3.forward * CharPos.transform.localPosition.z ;

		TSingleton<GkSoundManager>.Instance.PlayVoiceSound((eCharRaceType)racetype, "GREETING");

		bNewChar = true;
	}

	/// <summary>
	/// Grade 0 uses LV1OBJECT and 1 uses LV2OBJECT; any other value, negative ones included, uses
	/// LV3OBJECT. The list holds the names of the mesh objects to keep visible.
	/// </summary>
	public void SetRaceShape(int vocgrade)
	{
		if (SelectedChar == null)
			return;

		CHAR_RACEINFO raceinfo = TSingleton<GkGameDataManager>.Instance.GetCharRaceInfo(szSelectRace);
		if (raceinfo == null)
			return;

		string visibleitems = string.Empty;
		if (vocgrade == 0)
		{
			visibleitems = raceinfo.LV1OBJECT;
		}
		else if (vocgrade == 1)
		{
			visibleitems = raceinfo.LV2OBJECT;
		}
		else
		{
			visibleitems = raceinfo.LV3OBJECT;
		}

		// A list shorter than two characters is treated as empty, and the current visibility is
		// left as it is.
		if (visibleitems.Length < 2)
			return;

		string[] finditems = visibleitems.Split(CharDefine.RewardSeperator, StringSplitOptions.RemoveEmptyEntries);

		bool bactive = false;

		// Inactive renderers are included, so parts hidden by an earlier grade can be shown again.
		// Every part not named in the list is hidden.
		SkinnedMeshRenderer[] skinmeshrenders = SelectedChar.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		for (int i = 0; i < skinmeshrenders.Length; i++ )
		{
			bactive = false;

			for (int j = 0; j < finditems.Length ; j++ )
			{
				if (skinmeshrenders[i].gameObject.name == finditems[j])
				{
					bactive = true;
					break;
				}
			}

			skinmeshrenders[i].gameObject.SetActive(bactive);
		}
	}
	void ChangeEquipItem(int race, GameObject pkModelRoot)
	{
		CharDummyPosition charDummy = pkModelRoot.GetComponent<CharDummyPosition>();
		if (charDummy == null)
		{
			return;
		}

		int equipIndex = 0;
		// Picks the item-table index for each race. A race outside 0 to 4 leaves the index at 0.
		switch (race)
		{
			case 0: equipIndex = 623; break;
			case 1: equipIndex = 628; break;
			case 2: equipIndex = 633; break;
			case 3: equipIndex = 638; break;
			case 4: equipIndex = 643; break;
		}

		ITEM_INFO iteminfo = TSingleton<GkGameDataManager>.Instance.GetItemInfo(equipIndex.ToString());
		if (iteminfo != null)
		{
			GameObject wpnWeapon = TSingleton<GkBundleManager>.Instance.LoadWeapon(iteminfo.BUNDLENAME);
			if (wpnWeapon != null)
			{
				XftWeapon.XWeaponTrail weaponTrail = wpnWeapon.GetComponentInChildren<XftWeapon.XWeaponTrail>();
				if (weaponTrail != null)
				{
					// NUMPARAM1 of 2 gives a shorter, coarser trail (4 frames, granularity 20)
					// than other values (6 and 30).
					if (iteminfo.NUMPARAM1 == 2)
					{
						weaponTrail.MaxFrame = 4;
						weaponTrail.Granularity = 20;
					}
					else
					{
						weaponTrail.MaxFrame = 6;
						weaponTrail.Granularity = 30;
					}
				}

				Vector3 weaponPos = Vector3.zero;
				// Races 0 and 2 lower the weapon by half or a quarter of BUNDLESCALE. With
				// BUNDLESCALE 2 that is 1.0 or 0.5 units; other races keep it at the origin.
				switch (race)
				{
					case 0: weaponPos = Vector3.down * (iteminfo.BUNDLESCALE / 2.0f); break;
					case 2: weaponPos = Vector3.down * (iteminfo.BUNDLESCALE / 4.0f); break;
				}

				Transform putWeapon = charDummy.GetDummyBack1();
				if (putWeapon != null)
				{
					// Existing children are removed first, so weapons from an earlier preview
					// don't pile up.
					SPUtil.DeleteChildAll(putWeapon);
					wpnWeapon.transform.SetParent(putWeapon, false);
					wpnWeapon.transform.localPosition = weaponPos;
					wpnWeapon.transform.localScale = Vector3.one * iteminfo.BUNDLESCALE;
				}

				Transform putWeapon2 = charDummy.GetDummyBack2();
				if (putWeapon2 != null)
				{
					SPUtil.DeleteChildAll(putWeapon2);
					// The loaded weapon goes to the second back mount only when the first mount is
					// missing. Otherwise a clone is made for it.
					if (putWeapon == null)
					{
						wpnWeapon.transform.SetParent(putWeapon2, false);
						wpnWeapon.transform.localPosition = weaponPos;
						wpnWeapon.transform.localScale = Vector3.one * iteminfo.BUNDLESCALE;
					}
					else
					{
						GameObject wpnWeapon2 = UnityEngine.Object.Instantiate<GameObject>(wpnWeapon, putWeapon2);
						wpnWeapon.transform.localPosition = weaponPos;
						wpnWeapon2.transform.localScale = Vector3.one * iteminfo.BUNDLESCALE;
					}
				}
			}
		}
	}

	/// <summary>
	/// The outputs are zeroed first, so a false return leaves all five at 0. Each stat is the race
	/// base plus the vocation bonus: a base of 10 plus a bonus of 3 gives 13.
	/// </summary>
	public bool GetCharStat(ref float STR, ref float DEX, ref float PHY, ref float INT, ref float LUC)
	{
		int racekind = GetSelectedKind(GetSelectRaceName());
		string vocationname = GetSelectVocationName();

		STR = 0;
		DEX = 0;
		PHY = 0;
		INT = 0;
		LUC = 0;


		CHAR_KINDINFO kindinfo = TSingleton<GkGameDataManager>.Instance.GetCharKindInfo(racekind.ToString());
		if (kindinfo == null)
			return false;


		CHAR_VOCATIONINFO vocinfo = TSingleton<GkGameDataManager>.Instance.GetCharVocationInfo(vocationname);
		if (vocinfo == null)
			return false;

		STR = kindinfo.BASESTR + vocinfo.ADDSTR;
		DEX = kindinfo.BASEDEX + vocinfo.ADDDEX;
		PHY = kindinfo.BASEPHY + vocinfo.ADDPHY;
		INT = kindinfo.BASEINT + vocinfo.ADDINT;
		LUC = kindinfo.BASELUC + vocinfo.ADDLUC;

		return true;
	}

	/// <summary>
	/// Returns true for a name that must be rejected: an empty one, one equal to a reserved word,
	/// or one containing a blocked word, all compared in lower case.
	/// </summary>
	bool CheckNotAllowedName(string cname)
	{
		if (cname.Length == 0)
			return true;


		foreach (string cmpstr in szNoNameSame)
		{
			if (cname.ToLower().Equals(cmpstr) == true)
			{
				return true;
			}
		}

		foreach (string cmpstr in szNoNameInclude)
		{
			if (cname.ToLower().Contains(cmpstr) == true)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns false without a message for an unknown race, and with a message for a rejected or
	/// wrongly sized name. True only means the request was sent.
	/// </summary>
	public bool SendCreateChar(string inputname, string race, string vocation)
	{
		int racekind = GetSelectedKind(race);
		if (racekind <= 0)
		{
			return false;
		}

		// The word checks run on the raw input, before the characters are stripped below.
		if (CheckNotAllowedName(inputname))
		{
			string msg = "Wrong name. Change the name." ;
			TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg, eUIButtonEvent.UIBTNEVENT_CLOSE);
			return false;
		}

		// Remove Not Alphabet or Number
		string cname = Regex.Replace(inputname, @"[^a-zA-Z0-9!@#$%^&*]", "", RegexOptions.Singleline);

		// Length is checked after stripping, so "ab cd" becomes "abcd" and passes at 4 characters.
		// "abc" fails, and so does anything over 12 characters.
		if (cname == null || cname.Length < 4 || cname.Length > 12)
		{
			string msg = TSingleton<GkTextManager>.Instance.GetTextFromUI("namealert");
			TSingleton<GkUIManager>.Instance.ShowMessageBoxDlg(msg, eUIButtonEvent.UIBTNEVENT_CLOSE);
			return false;
		}


		SOCKET_CHAR_CREATE_REQ req = new SOCKET_CHAR_CREATE_REQ();
		req.memid = TSingleton<GameClient>.Instance.MemberID;
		req.charname = cname;
		req.race = race;
		req.vocation = vocation;
		// 초기 접속 장면에 따라서 초보자 캐릭터를 몇 개 생성하도록 했으므로 그 동안만 이렇게 구분
		req.vocindex = (int)GAME.CharDefine.ConvertBaseVocation(vocation);
		req.charkind = racekind;
		req.country = TSingleton<GameClient>.Instance.CountryCode;
		TSingleton<GameProtocol>.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_CHAR_CREATE_REQ, req);

		return true;
	}

	/// <summary>
	/// Update moves to the tree-of-life stage 3 seconds after this call.
	/// </summary>
	public void SetChangeStageTime()
	{
		fChangeStageTime = 3.0f;
	}

	/// <summary>
	/// Stores where the drag starts: the mouse in the editor and the first touch elsewhere.
	/// DragCharRotation measures from this point.
	/// </summary>
	public void StartCharRotation()
	{
		if (GkPlatform.IsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				kCharRotationPos = Input.mousePosition;
			}
		}
		else
		{
			Touch inputFinger = Input.GetTouch(0);
			kCharRotationPos = inputFinger.position;
		}
	}

	public void DragCharRotation()
	{
		if (SelectedChar == null)
			return;

		Vector3 inputPos = Vector3.zero;
		if (GkPlatform.IsEditor)
		{
			if (Input.GetMouseButton(0))
			{
				inputPos = Input.mousePosition;
			}
		}
		else
		{
			Touch inputFinger = Input.GetTouch(0);
			inputPos = inputFinger.position;
		}

		// Turns the model 1 degree about the up axis for every 5 pixels of horizontal drag. A
		// 50-pixel drag to the right gives -10 degrees. The stored point then moves on, so each
		// frame adds only its own delta.
		SelectedChar.transform.Rotate( Vector3.up * ((kCharRotationPos.x - inputPos.x)/5.0f) );
		kCharRotationPos = inputPos;
	}
}
