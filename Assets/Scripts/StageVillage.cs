/*
 * Runs a village scene. Update loads the char base and the map for the chosen village, readies the
 * stage, attaches the camera, and does one-time login work after the loading page is hidden. Each
 * step returns early until its flag is set, so a failed step is retried next frame. Enter resets
 * the flags and sends a postal check. StageActionReady sends the login packet with the reserved
 * position, and Leave sends a logout packet with HP and MP and saves the character's position.
 */
using RenbeRia;
using SPPacket;
using UnityEngine;

public class StageVillage : GkStage
{
    private GameObject _CharBase;

    private bool bLoadMap;
    private bool bSetCamera;
    private bool bLoadStageInfo;
    private bool bCheckLoginBonus;

    protected override void Init()
    {
        this.bLoadMap = false;
        this.bSetCamera = false;
        this.bLoadStageInfo = false;
        this.bCheckLoginBonus = false;
    }

    protected override void Release()
    {
    }

    public override void Enter()
    {
        this.Init();
        // Entering clears the crazy mode gauge, sends a postal check carrying the last post ID,
        // and resets battle difficulty to 1.
        GkBattleManager.Instance.SetCrazyModeGage(0);
        SOCKET_POSTAL_CHECK_REQ req = new SOCKET_POSTAL_CHECK_REQ();
        req.postid = GkCharManager.Instance.GetLastPostID();
        GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_POSTAL_CHECK_REQ, req);
        GkBattleManager.Difficulty = 1;
    }

    public override void Leave()
    {
        // Logout and position saving happen only when the user character exists; the audio
        // listener is handed back either way.
        GkCharUser myChar = GkCharManager.Instance.GetMyChar();
        if (myChar != null)
        {
            SOCKET_USER_LOGOUT_REQ logout = new SOCKET_USER_LOGOUT_REQ();
            logout.charunique = myChar.GetCharUnique();
            logout.charhp = myChar.GetHP();
            logout.charmp = myChar.GetMP();
            GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_USER_LOGOUT_REQ, logout);

            GkMapManager.Instance.SaveLastVillagePos(myChar.GetCharPos());
        }

        GkSoundManager.Instance.ReturnAudioListener();
        this.Release();
    }

    public override void StageActionReady()
    {
        // Does nothing until the map manager reports that loading is complete; Update keeps
        // calling it while bStageAction stays unset.
        if (GkMapManager.Instance.IsLoadCompleted() == false)
            return;

        base.StageActionReady();
        MainSystemDlg mainSystemDlg = PrivaRa.GkUIManager.Instance.GetMainSystemDlg();
        if (mainSystemDlg != null)
            mainSystemDlg.ChangeMenuVillageButton();

        {
            PrivaRa.GkUIManager.Instance.ShowDialog(PrivaRa.eUIDialogID.UID_MAINMENU_DLG);
        }

        PrivaRa.GkUIManager.Instance.ShowLoadingPage(false);
        PrivaRa.GkUIManager.Instance.SetTutorial("TUTO_Mission1");
        PrivaRa.GkUIManager.Instance.SetTutorial("TUTO_MainMenu");

        GkCharBase charBase = GkCharManager.Instance.GetChar(1);
        if (charBase != null)
        {
            // The login packet carries the reserved position, the current map index and the
            // village name.
            Vector3 v = charBase.GetReservedPos();
            SOCKET_USER_LOGIN_REQ login = new SOCKET_USER_LOGIN_REQ();
            login.charunique = charBase.GetCharUnique();
            login.mapindex = GkMapManager.Instance.GetCurrentMapIndex();
            login.posx = v.x;
            login.posy = v.y;
            login.posz = v.z;

            login.village = GameClient.Instance.Village;
            GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_USER_LOGIN_REQ, login);

            // The village enter notice is sent once per client, guarded by the client's notice
            // flag.
            if (GameClient.Instance.IsNoticeEnterVillage() == false)
            {
                PrivaRa.GkUIManager.Instance.SendChatPacket(TelviNex.eChatMsgMode.NOTICE, charBase.GetCharName());
                GameClient.Instance.SetNoticeEnterVillage(true);
            }

            // Movement speed increase is zeroed and the character is stopped before the HP and MP
            // increments are applied.
            charBase.GetCharMove().SetIncreaseSpeed(0.0f);
            charBase.GetCharMove().MoveStop(false, false);
            charBase.SetIncHP(10);
            charBase.SetIncMP(5);
        }
        GkItemManager.Instance.SendBattleUseItem();
    }

    private bool LoadStageInfo()
    {
        if (this._CharBase == null)
            this._CharBase = GameObject.Find("_CharBase");
        if (this._CharBase == null)
            return false;

        // 플레이어 케릭터 셋
        GkCharManager.Instance.SetCharBaseObject(this._CharBase);

        // 맵 셋
        int mapIdx = 2;
        // Village names select map indices: east 2, west 3, south 4, north 5. Any other value
        // keeps the default 2, the same as east.
        switch (GameClient.Instance.Village)
        {
            case "east":
                mapIdx = 2;
                break;
            case "west":
                mapIdx = 3;
                break;
            case "south":
                mapIdx = 4;
                break;
            case "north":
                mapIdx = 5;
                break; 
        }
        GkMapManager.Instance.SetTargetMapIndex(mapIdx);
        // A failed map load returns false, so Update calls this method again next frame with
        // _CharBase already cached.
        this.bLoadMap = GkMapManager.Instance.LoadMapInfo();
        if (!this.bLoadMap)
            return false;

        MainSystemDlg mainSystemDlg = PrivaRa.GkUIManager.Instance.GetMainSystemDlg();
        if (mainSystemDlg != null)
            mainSystemDlg.SetMainSystemInfo();

        StageManager.Instance.SetStageStable(true);
        return true;
    }

    public override void Update()
    {
        if (!this.bLoadStageInfo)
        {
            this.bLoadStageInfo = LoadStageInfo();
            if (!this.bLoadStageInfo)
                return;
        }

        // bStageAction is checked again after the call because StageActionReady returns early
        // while the map is still loading.
        if (!this.bStageAction)
        {
            StageActionReady();
            if (!this.bStageAction)
                return;
        }

        if (!this.bSetCamera)
        {
            SetCameraController();
            if (!this.bSetCamera)
                return;
        }

        // Runs once, and only after the loading page is no longer shown.
        if (!this.bCheckLoginBonus && PrivaRa.GkUIManager.Instance.IsShowLoadingPage() == false)
        {
            GameClient.Instance.CheckLoginBonus();
            this.bCheckLoginBonus = true;
            PrivaRa.GkUIManager.Instance.CheckTutorial();

            // Random.value lies between 0 and 1, so the real-time notice request is sent on about
            // half of the entries. It carries the stored LastRealTimeNotice value, or "0" when
            // none is saved.
            if (Random.value < 0.5f)
            {
                SOCKET_REALTIMENOTICE_REQ req = new SOCKET_REALTIMENOTICE_REQ();
                req.charunique = GameClient.Instance.CharUnique;
                req.lasttime = PlayerPrefs.GetString("LastRealTimeNotice", "0");
                GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_REALTIMENOTICE_REQ, req);
            }

            GkCharUser myChar = GkCharManager.Instance.GetMyChar();
            // The new ranker request is sent only for characters of level 10 or more while the top
            // ranker event flag is unset.
            if ((myChar != null) && (myChar.GetCharLevel() >= 10) && (GameClient.Instance.IsNewTopRankerEvent() == false))
            {
                SOCKET_MAP_RANKERNEW_REQ req = new SOCKET_MAP_RANKERNEW_REQ();
                GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_MAP_RANKERNEW_REQ, req);
            }
        }
    }

    private void SetCameraController()
    {
        GkCharUser myChar = GkCharManager.Instance.GetMyChar();
        if (myChar == null)
            return;
        // Waits until the character is in action status and its root object exists; each early
        // return leaves bSetCamera false, so Update retries.
        if (myChar.IsCharActionStatus() == false)
            return;

        GameObject rootObj = myChar.Get3DChar().GetRootGameObject();
        if (rootObj == null)
            return;

        MapCameraController cameraController = GkMapManager.Instance.GetCameraController();
        if (cameraController != null)
        {
            cameraController.SetCameraTarget(rootObj.transform, false);
            cameraController.SetBattleCamera(false);

            Vector3 v = cameraController.transform.position;
            // Turns the character to face the camera's position.
            myChar.SetLookAt(v.x, v.y, v.z);

            GkMapBase map = GkMapManager.Instance.GetCurrentMapInfo();
            if (map != null)
                GkSoundManager.Instance.MakeSound(SPSound.eAudioType.BGM, map.GetSoundKey());
            // Set only when a camera controller exists; the map BGM starts in the same call.
            this.bSetCamera = true;
        }
    }
}
