/*
 * Builds the Tree of Life scene one step per frame, then plays random idle animations and voice
 * lines for character 1. Update walks a fixed chain of bool flags: UI text, then map, then camera
 * and music, then race flag, character pose, soul monster pose and finally the character info
 * dialog. It returns after each step, so only one step runs per frame and a step that fails is
 * retried next frame. Enter clears every flag through Init, and Leave hands the audio listener
 * back. Once the chain finishes, fUserAniTimer drives the idle loop.
 */
using RenbeRia;
using SPPacket;
using UnityEngine;

public class StageTreeOfLife : GkStage
{
    /// <summary>
    /// Cached on the first successful find; finding it is the only thing that sets bLoadChar.
    /// </summary>
    private UnityEngine.Camera mainCamera;
    private GameObject TreeOfLifeUI;
    private GameObject _CharBase;
    private GameObject m_kFlagBase;

    /// <summary>
    /// Progress flags for the loading chain in Update; Init clears all of them so re-entering the
    /// stage runs the chain again.
    /// </summary>
    private bool bSetUILanguage;
    private bool bLoadMap;
    private bool bLoadChar;
    private bool bLoadFlag;

    private bool bCharAdjust;
    private bool bSoulAdjust;
    private bool bCharDisc;

    /// <summary>
    /// Seconds until the next idle animation; it stays 0 until AdjustChar sets it to 5, and while
    /// it is 0 the idle loop in Update does nothing.
    /// </summary>
    private float fUserAniTimer;

    protected override void Init()
    {
        this.bSetUILanguage = false;
        this.bLoadMap = false;
        this.bLoadChar = false;
        this.bLoadFlag = false;
        this.bCharAdjust = false;
        this.bSoulAdjust = false;
        this.bCharDisc = false;

        this.fUserAniTimer = 0;
    }

    protected override void Release()
    {
    }

    public override void Enter()
    {
        this.Init();
        GkSoundManager.Instance.DeletePreloadAudio();
    }

    public override void Leave()
    {
        // Undoes the ChangeAudioListener call made in FindMainCamera.
        GkSoundManager.Instance.ReturnAudioListener();
        this.Release();
    }

    public override void StageActionReady()
    {
        base.StageActionReady();
        MainSystemDlg mainSystemDlg = PrivaRa.GkUIManager.Instance.GetMainSystemDlg();
        if (mainSystemDlg != null)
            mainSystemDlg.ChangeMenuVillageButton();

        PrivaRa.GkUIManager.Instance.ShowLoadingPage(false);

        MapNoticeAreaDlg dialog = PrivaRa.GkUIManager.Instance.GetDialog(PrivaRa.eUIDialogID.UID_MAPNOTICEAREA_DLG) as MapNoticeAreaDlg;
        if (dialog != null)
            dialog.SetAreaName(GkTextManager.Instance.GetTextFromMap("Tree of Life"));

        GkCharBase charBase = GkCharManager.Instance.GetChar(1);
        if (charBase != null)
            GkSoundManager.Instance.PlayVoiceSound(charBase.GetRaceType(), "LOGIN");
    }

    private void FindMainCamera()
    {
        // Returns early once cached, so repeated calls from LoadMyChar keep the existing camera
        // and bLoadChar.
        if (this.mainCamera != null)
            return;

        GameObject mainCameraObj = GameObject.Find("Main Camera");
        if (mainCameraObj == null)
            return;

        this.mainCamera = mainCameraObj.GetComponent<UnityEngine.Camera>();

        this.mainCamera.allowMSAA = false;
        GkSoundManager.Instance.ChangeAudioListener(this.mainCamera.gameObject);

        // Reached only when the camera exists, so Update stays on LoadMyChar until the scene
        // camera is found.
        this.bLoadChar = true;
    }

    private bool LoadMap()
    {
        // Without the char base the map is not loaded and Update retries next frame; once found
        // the object is cached.
        if (this._CharBase == null)
            this._CharBase = GameObject.Find("_CharBase");
        if (this._CharBase == null)
            return false;

        GkCharManager.Instance.SetCharBaseObject(this._CharBase);

        GkMapManager.Instance.SetTargetMapIndex(1);
        this.bLoadMap = GkMapManager.Instance.LoadMapInfo();

        if (!this.bLoadMap)
            return false;
        // On wide screens the background and foreground are stretched along x by 30 percent of
        // their current x scale, e.g. x scale 2 becomes 2 + 2 * 0.3 = 2.6; y and z are untouched.
        if (GameClient.Instance.IsWideScreen())
        {
            GkMapBase map = GkMapManager.Instance.GetCurrentMapInfo();
            if (map != null)
            {
                GameObject root = map.GetMapRootObject();
                if (root != null)
                {
                    Transform background = ObvaTec.SPUtil.GetChild(root.transform, "Background");
                    if (background != null)
                        background.localScale += Vector3.right * background.localScale.x * 0.3f;
                    Transform foreground = ObvaTec.SPUtil.GetChild(root.transform, "Foreground");
                    if (foreground != null)
                        foreground.localScale += Vector3.right * foreground.localScale.x * 0.3f;
                }
            }
        }
        StageManager.Instance.SetStageStable(true);

        return true;
    }

    private bool LoadFlag()
    {
        // Without the character the step is retried next frame; a missing flag bundle still counts
        // as done because true is returned.
        GkCharBase charBase = GkCharManager.Instance.GetChar(1);
        if (charBase == null)
            return false;

        string strRace = charBase.GetCharRace();
        m_kFlagBase = GkBundleManager.Instance.LoadMiscFlag(strRace, string.Empty);
        if (m_kFlagBase != null)
        {
            // Converts a screen point 30 pixels in from the bottom-left corner at depth 15.55 to
            // world space and keeps only its x, so the flag follows the left edge for any screen
            // width while height -2.8 and depth 15.55 stay fixed.
            Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(30, 30, 15.55f));
            m_kFlagBase.transform.localPosition = new Vector3(v.x, -2.8f, 15.55f);
        }

        return true;
    }

    public override void Update()
    {
        // The UI object is found in one frame and configured in a later one; every frame ends here
        // until the language text has been applied.
        if (!this.bSetUILanguage)
        {
            if (this.TreeOfLifeUI == null)
                this.TreeOfLifeUI = GameObject.Find("TreeOfLifeUI");
            else
            {
                PrivaRa.GkUIManager.Instance.SetLanguageText(this.TreeOfLifeUI);
                if (GameClient.Instance.IsWideScreen())
                    GameClient.Instance.CheckUIResolution(this.TreeOfLifeUI);
                this.bSetUILanguage = true;
            }
            return;
        }

        if (!this.bLoadMap)
        {
            // LoadMap also assigns bLoadMap itself; on success the camera and music step runs in
            // the same frame.
            this.bLoadMap = LoadMap();

            if (this.bLoadMap)
            {
                LoadMyChar();
                return;
            }
            return;
        }
        // Stays here until FindMainCamera finds the camera and sets bLoadChar.
        if (!this.bLoadChar)
        {
            LoadMyChar();
            return;
        }
        // bLoadMap is always true by this point, so this waits only on LoadFlag.
        if (this.bLoadMap && !this.bLoadFlag)
        {
            this.bLoadFlag = LoadFlag();
            return;
        }

        if (!this.bCharAdjust)
        {
            AdjustChar();
            return;
        }
        if (!this.bSoulAdjust)
        {
            AdjustSoulMonster();
            return;
        }
        if (!this.bCharDisc)
        {
            SetCharDisc();
            return;
        }

        // The idle timer only counts down while HP is above a quarter of max HP, so a character at
        // or below that keeps whatever animation it has.
        GkCharBase charBase = GkCharManager.Instance.GetChar(1);
        if (charBase != null
            && this.fUserAniTimer > 0
            && charBase.GetHP() > charBase.GetMaxHP() / 4
            )
        {
            this.fUserAniTimer -= Time.deltaTime;

            if (this.fUserAniTimer < 0)
            {
                // One draw between 5 and 15 seconds sets the next wait and also picks animation
                // and voice: 5.3 gives Stay2 with the STAY2 voice, 5.8 gives Stay2 with STAY1, 6.5
                // gives Stay2 with no voice, and 9.0 gives Stay1 with no voice.
                this.fUserAniTimer = Random.Range(5.0f, 15.0f);
                if (this.fUserAniTimer < 7.0f)
                {
                    charBase.SetAnimation(GAME.eCharAniType.Stay2);
                }
                else
                {
                    charBase.SetAnimation(GAME.eCharAniType.Stay1);
                }

                if (this.fUserAniTimer < 5.5f)
                {
                    GkSoundManager.Instance.PlayVoiceSound(charBase.GetRaceType(), "STAY2");
                }
                else if (this.fUserAniTimer < 6.0f)
                {
                    GkSoundManager.Instance.PlayVoiceSound(charBase.GetRaceType(), "STAY1");
                }
            }
        }
    }

    private void LoadMyChar()
    {
        // Called every frame until the camera is found; each call also requests the current map's
        // BGM.
        FindMainCamera();
        GkMapBase map = GkMapManager.Instance.GetCurrentMapInfo();
        if (map != null)
            GkSoundManager.Instance.MakeSound(SPSound.eAudioType.BGM, map.GetSoundKey());
    }

    private void AdjustChar()
    {
        GkCharBase charBase = GkCharManager.Instance.GetChar(1);
        if (charBase != null)
        {
            Gk3DCharBase char3d = charBase.Get3DChar();
            if (char3d != null)
            {
                GameObject charrootObj = char3d.GetRootGameObject();
                if (charrootObj != null)
                {
                    // Moves the character 3 units toward -z and tilts it 5 degrees on x. It then
                    // yaws 20 degrees for DOKKAEBI and 10 for other races, and finally tilts back
                    // 8 degrees around its own x axis.
                    charrootObj.transform.localPosition += Vector3.back * 3.0f;
                    if (charBase.GetRaceType() == GAME.eCharRaceType.DOKKAEBI)
                    {
                        charrootObj.transform.Rotate(5.0f, -20.0f, 0.0f);
                    }
                    else
                    {
                        charrootObj.transform.Rotate(5.0f, -10.0f, 0.0f);
                    }


                    charrootObj.transform.Rotate(Vector3.right, -8.0f, Space.Self);
                    // The model is shown only after it has been posed.
                    charrootObj.SetActive(true);

                    // Below a quarter of max HP the character starts in Tired1, otherwise in
                    // Stay1.
                    if (charBase.GetHP() < charBase.GetMaxHP() / 4)
                        charBase.SetAnimation(GAME.eCharAniType.Tired1);
                    else
                        charBase.SetAnimation(GAME.eCharAniType.Stay1);

                    // Marked done only once the root object exists, so a missing 3D model is
                    // retried each frame; the 5 second timer arms the idle loop in Update.
                    this.bCharAdjust = true;
                    this.fUserAniTimer = 5.0f;
                }
            }
        }
    }

    private void AdjustSoulMonster()
    {
        // A missing user character returns without setting bSoulAdjust, so the step is retried.
        GkCharUser myChar = GkCharManager.Instance.GetMyChar();
        if (myChar == null)
            return;

        int nTime = myChar.GetSoulMonsterTime();
        int nKind = myChar.GetSoulMonsterKind();
        
        CHAR_KINDINFO data = GkGameDataManager.Instance.GetCharKindInfo(nKind.ToString());
        // With no kind data or no remaining soul time there is nothing to place, and the step
        // completes at once in the else branch.
        if ((object)data != null && nTime > 0)
        {
            GameObject pos = GameObject.Find("SoulPos");
            // A missing SoulPos marker or monster leaves bSoulAdjust false, so placement is
            // retried next frame.
            if (pos == null)
                return;

            // The soul monster is looked up by the player's unique number plus 120001.
            int nCharUnique = 120001 + myChar.GetCharUnique();
            GkCharMonster charMonster = GkCharManager.Instance.GetCharByCharUnique(nCharUnique) as GkCharMonster;
            if (charMonster != null)
            {
                GameObject monsterRootObj = charMonster.Get3DChar().GetRootGameObject();
                if (monsterRootObj != null)
                {
                    // A kinematic rigidbody is not moved by physics, so the monster stays where it
                    // is placed.
                    Rigidbody rigidbody = monsterRootObj.GetComponent<UnityEngine.Rigidbody>();
                    if (rigidbody != null)
                        rigidbody.isKinematic = true;

                    // The name panel and fake shadow children are destroyed immediately so they
                    // are gone before the monster is shown.
                    Transform transformchild = ObvaTec.SPUtil.GetChild(monsterRootObj.transform, "NamePanel(Clone)");
                    if (transformchild != null)
                    {
                        GameObject.DestroyImmediate(transformchild.gameObject);
                    }

                    Transform transforms = ObvaTec.SPUtil.GetChild(monsterRootObj.transform, "fakeshadow(Clone)");
                    if (transforms != null)
                    {
                        GameObject.DestroyImmediate(transforms.gameObject);
                    }

                    // The reserved position is 10 units above the SoulPos marker.
                    charMonster.SetReservePos(pos.transform.position.x, pos.transform.position.y + 10, pos.transform.position.z);

                    monsterRootObj.transform.Rotate(5.0f, -10.0f, 0.0f);
                    monsterRootObj.transform.Rotate(UnityEngine.Vector3.right, -8.0f, Space.Self);
                    // The monster gets the same tilt as the character and is shrunk to 40 percent
                    // of its current scale.
                    monsterRootObj.transform.localScale *= 0.4f;
                    monsterRootObj.SetActive(true);
                    charMonster.SetAnimation(GAME.eCharAniType.Stay1);

                    this.bSoulAdjust = true;
                }
            }
        }
        else
        {
            this.bSoulAdjust = true;
        }
    }

    private void SetCharDisc()
    {
        // Last setup step: fills the character info dialog, then runs StageActionReady, which
        // hides the loading page and plays the LOGIN voice.
        InitCharInfoDlg infoDlg = PrivaRa.GkUIManager.Instance.GetDialog(PrivaRa.eUIDialogID.UID_INITCHARINFO_DLG) as InitCharInfoDlg;
        if (infoDlg != null)
            infoDlg.SetCharInfo();
        this.StageActionReady();

        this.bCharDisc = true;
    }
}
