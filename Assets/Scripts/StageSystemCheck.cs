/*
 * Runs the startup sequence before login as a per-frame state machine: maintenance check, patch
 * version check, patch download, game data load, then server selection and connection, and finally
 * a move to the login scene. Enter resets all fields and registers the data tables, and Update
 * dispatches on eCurrentStep each frame. ChangeSystemStep is the one place that moves between
 * steps; it starts the work each step polls, sets a status text and a fixed progress value, and
 * pushes both to the load UI. Maintenance, version mismatch, load errors and connection timeouts
 * show an alert and park the machine in WAIT. With local bundles, CopyGameDataToPatch copies game
 * data from the bundle root into the game data folder.
 */
using System;
using System.Collections;
using System.IO;
using RalviLia;
using BradaRen;
using TelviNex;

public class StageSystemCheck : GkStage
{
    //==================================================
    // System Variables
    //==================================================
    String szChannelDomain      = string.Empty;
    /// <summary>
    /// Together with szChannelDomain, this holds the last used channel, restored from PlayerPrefs
    /// in Enter and passed to GetAvailableServer; both are cleared when the saved server ID is out
    /// of range.
    /// </summary>
    String szChannelVillage     = string.Empty;
    /// <summary>
    /// Filled through ref by GetAvailableServer, cleared on entering CHECK_SERVERINFO, then used to
    /// connect and saved to PlayerPrefs on success.
    /// </summary>
    String szServerDomain       = string.Empty;
    String szServerVillage      = string.Empty;
    //==================================================
    // Patching Variables
    //==================================================
    SystemStep eCurrentStep = SystemStep.INIT;

    /// <summary>
    /// Status text set per step in ChangeSystemStep and pushed to the load UI at the end of every
    /// step change.
    /// </summary>
    String strSystemStatus  = String.Empty;
    /// <summary>
    /// Progress fraction shown by the load UI; each step sets a fixed base in ChangeSystemStep,
    /// from 0.02 at the maintenance check up to 1 at FINISH, and Update nudges it forward while a
    /// step waits.
    /// </summary>
    float  fSystemProcessRate = 0f;
    /// <summary>
    /// Number of patch files, re-read from the patch manager on every download poll.
    /// </summary>
    int    nPatchTargetCount = 0;

    /// <summary>
    /// Supplied from outside through SetSystemVersion and SetSystemLoad; Update stays in INIT until
    /// both are set, because nearly every step and ChangeSystemStep call into them.
    /// </summary>
    SystemVersion pkSystemVersion = null;
    SystemLoad pkSystemLoad = null;

    /// <summary>
    /// Time.time stamp set when a server step or FINISH is entered; the 20 second retry, the 60
    /// second server info limit and the two second fade are measured against it.
    /// </summary>
    float fMoveStageTimer = 0f;
    /// <summary>
    /// Stamped only when READY_SERVERLIST hands over to CHECK_SERVERINFO, so returns from
    /// CHECK_SERVERCONNECT to CHECK_SERVERINFO do not restart it.
    /// </summary>
    float fConnectStartTimer = 0f;
    //==================================================
    // Game Data Variables
    //==================================================
    GkDataLoadManager kDataLoadManager = null;

    //==================================================
    // ServerList Variables 
    //==================================================

    int nServerListCount = 0;
    /// <summary>
    /// Chosen server, restored from "LastServerID"; 0 means no server chosen. nServerListCount
    /// above counts server list retries in READY_SERVERLIST and stops them after two.
    /// </summary>
    int nServerID       = 0;

    //==================================================
    // Update Check Variables 
    //==================================================
    float fSkipCheckTime = 0f;

    //==================================================
    // Game Data (PC mode) Variables 
    //==================================================
    string[] szGameDataList = new string[]{
        "/gdtinfo/cashshopinfo.gab",
        "/gdtinfo/cashshopinfo.gab.manifest",
        "/gdtinfo/charbuffinfo.gab",
        "/gdtinfo/charbuffinfo.gab.manifest",
        "/gdtinfo/charexpinfo.gab",
        "/gdtinfo/charexpinfo.gab.manifest",
        "/gdtinfo/charkindinfo.gab",
        "/gdtinfo/charkindinfo.gab.manifest",
        "/gdtinfo/charmonsterinfo.gab",
        "/gdtinfo/charmonsterinfo.gab.manifest",
        "/gdtinfo/charposinfo.gab",
        "/gdtinfo/charposinfo.gab.manifest",
        "/gdtinfo/charraceinfo.gab",
        "/gdtinfo/charraceinfo.gab.manifest",
        "/gdtinfo/charvocationinfo.gab",
        "/gdtinfo/charvocationinfo.gab.manifest",
        "/gdtinfo/dailybonusinfo.gab",
        "/gdtinfo/dailybonusinfo.gab.manifest",
        "/gdtinfo/gdtinfo",
        "/gdtinfo/gdtinfo.manifest",
        "/gdtinfo/itemcraftinfo.gab",
        "/gdtinfo/itemcraftinfo.gab.manifest",
        "/gdtinfo/itemdropinfo.gab",
        "/gdtinfo/itemdropinfo.gab.manifest",
        "/gdtinfo/iteminfo.gab",
        "/gdtinfo/iteminfo.gab.manifest",
        "/gdtinfo/mapareainfo.gab",
        "/gdtinfo/mapareainfo.gab.manifest",
        "/gdtinfo/mapinfo.gab",
        "/gdtinfo/mapinfo.gab.manifest",
        "/gdtinfo/nationalinfo.gab",
        "/gdtinfo/nationalinfo.gab.manifest",
        "/gdtinfo/skillinfo.gab",
        "/gdtinfo/skillinfo.gab.manifest",
        "/gdtinfo/soundinfo.gab",
        "/gdtinfo/soundinfo.gab.manifest",
        "/gdtinfo/textchar.gab",
        "/gdtinfo/textchar.gab.manifest",
        "/gdtinfo/textitem.gab",
        "/gdtinfo/textitem.gab.manifest",
        "/gdtinfo/textmap.gab",
        "/gdtinfo/textmap.gab.manifest",
        "/gdtinfo/textsystem.gab",
        "/gdtinfo/textsystem.gab.manifest",
        "/gdtinfo/textui.gab",
        "/gdtinfo/textui.gab.manifest",
        "/gdtinfo/gdtinfo.gab"
    };
    //==================================================
    // Implements
    //==================================================
    protected override void Init()
    {
        // Called from Enter, so nothing from an earlier visit to this stage carries over; the UI
        // references are cleared too and must be supplied again.
        eCurrentStep = SystemStep.INIT;

        strSystemStatus  = "Initialize system.";
        fSystemProcessRate = 0f;
        nPatchTargetCount = 0;

        pkSystemVersion = null;
        pkSystemLoad = null;

        fMoveStageTimer = 0f;

        // A new manager is made on every entry and disposed in Release, so RegistGameDataTable in
        // Enter must run after this.
        kDataLoadManager = new GkDataLoadManager();
        nServerListCount = 0;
    }

    /// <summary>
    /// After this kDataLoadManager is null, so any step that loads tables would fail until Enter
    /// runs again.
    /// </summary>
    protected override void Release()
    {
        kDataLoadManager.Dispose();
        kDataLoadManager = null;
    }

    public override void Enter()
    {
        Init();

        // The default of 0 means no previous choice and makes CHECK_SERVERLIST show the server
        // list.
        nServerID = UnityEngine.PlayerPrefs.GetInt("LastServerID", 0);
        szChannelDomain = UnityEngine.PlayerPrefs.GetString("LastChannelIP", string.Empty);
        szChannelVillage = UnityEngine.PlayerPrefs.GetString("LastChannelVillage", string.Empty);

        TSingleton<GkSoundManager>.Instance.SetStopAllSound();

        // Tables are only registered here; they load when GAMEDATA_LOAD is entered.
        RegistGameDataTable();

        TSingleton<StageManager>.Instance.SetStageStable(true);
    }

    public override void Leave()
    {
        Release();
    }

    public override void Update()
    {
        switch (eCurrentStep)
        {
            case SystemStep.INIT: 
                {
                    // Until both UI objects arrive, the stage idles here every frame.
                    if (null == pkSystemVersion || null == pkSystemLoad)
                        break;

                    if (TSingleton<GameClient>.Instance.IsWideScreen()) {
                        UnityEngine.GameObject _testProcessWindow = UnityEngine.GameObject.Find("SystemCheckUI");
                        TSingleton<GameClient>.Instance.CheckUIResolution(_testProcessWindow);
                    }

                    TSingleton<GkPatchManager>.Instance.InitPatchList();

                    pkSystemVersion.SetAppInfo();

                    // Entering MAINTENANCE_CHECK starts the patch info request that this step and
                    // PATCHINFO_CHECK read.
                    ChangeSystemStep(SystemStep.MAINTENANCE_CHECK);
                }
                break;

            case SystemStep.MAINTENANCE_CHECK:
                {
                    bool isPrepared = TSingleton<GkSystemInformation>.Instance.IsPreparedSystemInfo();

                    // System information not prepared is final for this stage: the alert is shown
                    // and WAIT keeps it idle.
                    if (false == isPrepared)
                    {
                        string sErrorText = "System loading Error !!" + "\r\n\r\n" + "Please try again later.";
                        pkSystemVersion.ShowAlert(sErrorText);
                        ChangeSystemStep(SystemStep.WAIT);
                    }
                    else
                    {
                        // 2015.09.29 maintenance
                        eMAINTENANCE_STATUS ret = TSingleton<GkPatchManager>.Instance.GetMaintenance();
                        // NOT_LOADING means the patch info has not arrived yet, so the same step
                        // runs again next frame.
                        if (ret == eMAINTENANCE_STATUS.NOT_LOADING)
                            break;

                        bool isPreTest = TSingleton<GkSystemInformation>.Instance.IsPreTestMode();
                        // Pre-test mode ignores an active maintenance flag and goes on to the
                        // version check.
                        if(isPreTest == false && ret == eMAINTENANCE_STATUS.STATUS_ON){
                            pkSystemVersion.ShowMaintenance(TSingleton<GkPatchManager>.Instance.GetMaintenanceTime());
                            ChangeSystemStep(SystemStep.WAIT);
                        }else{
                            ChangeSystemStep(SystemStep.PATCHINFO_CHECK);
                        }
                    }
                }   break;

            case SystemStep.PATCHINFO_CHECK:
                {
                    // COMPLETED skips the patch list: game data is copied where applicable, the
                    // new patch info is saved with true, and a one second delay is armed for
                    // GAMEDATA_CHECK. Any status other than COMPLETED or NOTMATCH_APPVER goes on
                    // to the patch list.
                    ePATCHINFO_STATUS ret = TSingleton<GkPatchManager>.Instance.GetPatchInfo();

                    if (ret == ePATCHINFO_STATUS.COMPLETED)
                    {
                        CopyGameDataToPatch();

                        TSingleton<GkPatchManager>.Instance.SaveNewPatchInfo(true);

                        fSkipCheckTime = 1f;
                        ChangeSystemStep(SystemStep.GAMEDATA_CHECK);
                    }
                    else if (ret == ePATCHINFO_STATUS.NOTMATCH_APPVER)
                    {
                        string tempText = TSingleton<GkTextManager>.Instance.GetTextFromUI("updateapp");
                        // The localized "updateapp" text is a format string whose {0} receives the
                        // app version from the patch manager.
                        string sErrorText = string.Format(tempText, TSingleton<GkPatchManager>.Instance.GetAppVersion());
                        pkSystemVersion.ShowAlert(sErrorText);
                        ChangeSystemStep(SystemStep.WAIT);
                    }
                    else
                    {
                        ChangeSystemStep(SystemStep.PATCHLIST_CHECK);
                    }
                }
                break;

            case SystemStep.PATCHLIST_CHECK:
                {
                    ePATCHINFO_STEP nPatchStatus = TSingleton<GkPatchManager>.Instance.GetPatchStep();
                    // The wait indicator shows only while the patch step is unfinished and bundles
                    // are not local.
                    if (nPatchStatus == ePATCHINFO_STEP.FINISH || GkPlatform.IsBundleLocal) {
                        pkSystemLoad.ShowPleaseWait(false);
                    }else{
                        pkSystemLoad.ShowPleaseWait(true);
                    }

                    // Local bundles already at the latest patched version need no download: data
                    // is copied, patch info saved, and GAMEDATA_CHECK follows without arming
                    // fSkipCheckTime here.
                    if( GkPlatform.IsBundleLocal && TSingleton<GkPatchManager>.Instance.IsLatestPatchedVersion() )
                    {
                        CopyGameDataToPatch();

                        TSingleton<GkPatchManager>.Instance.SaveNewPatchInfo(false);

                        ChangeSystemStep(SystemStep.GAMEDATA_CHECK);
                    }
                    else
                    {
                        ChangeSystemStep(SystemStep.PATCHDATA_DOWNLOAD);
                    }
                }
                break;

            case SystemStep.PATCHDATA_DOWNLOAD:
                {
                    // fSkipCheckTime throttles polling, so the patch manager is asked about the
                    // download at most once per half second of frame time.
                    fSkipCheckTime -= UnityEngine.Time.deltaTime;
                    if (fSkipCheckTime > 0f) 
                        break;
                    fSkipCheckTime = 0.5f;

                    ePATCHDOWNLOAD_STATUS ret = TSingleton<GkPatchManager>.Instance.DownloadPatchData();

                    // RETRY and SUCCESS both end this poll and wait for the next; RETRY shows a
                    // synchronization alert, SUCCESS hides it. Other statuses fall through to
                    // progress reporting.
                    if (ret == ePATCHDOWNLOAD_STATUS.DOWN_RETRY || ret == ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS)
                    {
                        if (ret == ePATCHDOWNLOAD_STATUS.DOWN_RETRY)
                        {
                            string sErrorText = "Please wait until the synchronization with the server is completed.";
                            pkSystemVersion.ShowAlert(sErrorText);
                        }
                        else
                            pkSystemVersion.HideAlert();
                    }
                    else
                    {
                        pkSystemVersion.HideAlert();

                        nPatchTargetCount = TSingleton<GkPatchManager>.Instance.GetPatchCount();
                        if (nPatchTargetCount > 0)
                        {
                            int nTargetIndex = TSingleton<GkPatchManager>.Instance.CompletedDownloadCount();
                            float fDownloadRate = TSingleton<GkPatchManager>.Instance.GetDownloadProcessRate();
                            if (nPatchTargetCount > nTargetIndex)
                            {
                                if(!GkPlatform.IsBundleLocal){
                                    // Downloads fill the band from 0.1 to 0.92: finished files
                                    // share 0.82 evenly and the current file adds its share times
                                    // its own rate. Example: 10 files, 3 done, current at 50%:
                                    // 3/10 × 0.82 = 0.246, plus 0.1 + 1/10 × 0.82 × 0.5 = 0.141,
                                    // giving 0.387.
                                    float fSpecificRate = (1f / nPatchTargetCount) * 0.82f * fDownloadRate;
                                    fSystemProcessRate = (nTargetIndex / (float)nPatchTargetCount) * 0.82f;
                                    fSystemProcessRate += (0.1f + fSpecificRate);

                                    pkSystemLoad.SetSystemProcessRate(fSystemProcessRate);

                                    string sDownloadingFile = TSingleton<GkPatchManager>.Instance.GetCurrentDownloadFileName();
                                    // An empty name means no file is in transfer yet, which is
                                    // shown as a comparison phase.
                                    if (sDownloadingFile.Length > 0)
                                    {
                                        sDownloadingFile = Path.GetFileNameWithoutExtension(sDownloadingFile);
                                        // Shows the name without extension, the file's own percent
                                        // and the overall percent, truncated to integers: with the
                                        // numbers above, "(50%) / (38%)".
                                        string sText = string.Format("{0} data ({1}%) / ({2}%)", sDownloadingFile, (int)(fDownloadRate * 100), (int)(fSystemProcessRate * 100));
                                        pkSystemLoad.ResetDownload(sText);
                                    }
                                    else
                                    {
                                        pkSystemLoad.ResetDownload("Data comparing..");
                                    }
                                }else{
                                    fSystemProcessRate ++;
                                }
                                pkSystemVersion.HideAlert();
                                // While files remain, the step stays here and the next poll
                                // follows in half a second.
                                break;
                            }
                            else
                            {
                                // With every file counted as done, the download is polled once
                                // more in the same frame; RETRY or SUCCESS still keep the step
                                // waiting.
                                ret = TSingleton<GkPatchManager>.Instance.DownloadPatchData();
                                if (ret == ePATCHDOWNLOAD_STATUS.DOWN_RETRY || ret == ePATCHDOWNLOAD_STATUS.DOWN_SUCCESS)
                                {
                                    if (ret == ePATCHDOWNLOAD_STATUS.DOWN_RETRY)
                                    {
                                        string sErrorText = "Please wait until the synchronization with the server is completed..";
                                        pkSystemVersion.ShowAlert(sErrorText);
                                    }
                                    else
                                        pkSystemVersion.HideAlert();
                                    break;
                                }
                                pkSystemVersion.HideAlert();
                            }
                        }

                        // Only when the patch manager reports FINISH is the new patch info saved
                        // with false and GAMEDATA_CHECK entered after a one second delay.
                        if (TSingleton<GkPatchManager>.Instance.GetPatchStep() == ePATCHINFO_STEP.FINISH)
                        {
                            TSingleton<GkPatchManager>.Instance.SaveNewPatchInfo(false);

                            pkSystemLoad.ShowPleaseWait(false);

                            fSkipCheckTime = 1f;
                            ChangeSystemStep(SystemStep.GAMEDATA_CHECK);
                        }
                    }
                }   break;

            case SystemStep.GAMEDATA_CHECK:
                {
                    // Counts down the delay armed by PATCHINFO_CHECK or PATCHDATA_DOWNLOAD before
                    // the data check runs.
                    fSkipCheckTime -= UnityEngine.Time.deltaTime;
                    if (fSkipCheckTime > 0f) 
                        break;

                    // Unless local bundles are already at the latest patched version, all listed
                    // patch files are checked; a failed check returns to PATCHLIST_CHECK, which
                    // requests the list again and goes back through the download path.
                    if( false == GkPlatform.IsBundleLocal || false == TSingleton<GkPatchManager>.Instance.IsLatestPatchedVersion() ) {

                        bool result = TSingleton<GkPatchManager>.Instance.CheckAllPatchList();
                        if(false == result){
                            ChangeSystemStep(SystemStep.PATCHLIST_CHECK);
                            break;
                        }
                    }

                    // Game Data Check
                    if (!TSingleton<GameClient>.Instance.GetGameDataLoadCompleted())
                    {
                        // An open language selection is hidden first, and the move to
                        // GAMEDATA_LOAD waits for a later frame.
                        if (pkSystemVersion.IsShowLangSet()) {
                            pkSystemVersion.HideLangSet();
                            break;
                        }

                        ChangeSystemStep(SystemStep.GAMEDATA_LOAD);
                    }
                    else
                    {
                        // Data loaded on an earlier pass skips the table load; only the text
                        // tables are reloaded when the language must change.
                        if (TSingleton<GameClient>.Instance.IsNeedChangeLanguage()) {
                            ReloadTextData();
                        }

                        ChangeSystemStep(SystemStep.CHECK_SERVERLIST);
                    }
                }
                break;

            case SystemStep.GAMEDATA_LOAD:
                {
                    // While tables load, progress rises by 0.0001 per frame from 0.84 but stops at
                    // 0.9, the value CHECK_SERVERLIST sets next.
                    if (!IsLoadGameData())
                    {
                        if (fSystemProcessRate < 0.9f) {
                            fSystemProcessRate = fSystemProcessRate + 0.0001f;
                        }
                        pkSystemLoad.SetSystemProcessRate(fSystemProcessRate);
                    }
                    else
                    {
                        // A finished load can still have failed, which is final; otherwise map
                        // groups and item info are built from the loaded tables before the server
                        // list is checked.
                        if (CheckLoadFail())
                        {
                            string sErrorText = "GameData loading Error !!" + "\r\n\r\n" + "Please try again later.";
                            pkSystemVersion.ShowAlert(sErrorText);
                            ChangeSystemStep(SystemStep.WAIT);
                        }
                        else
                        {
                            TSingleton<GkMapManager>.Instance.SetGroupMapInfo();
                            TSingleton<GkItemManager>.Instance.SetItemInfoData();

                            // Resets the retry counter used in READY_SERVERLIST.
                            nServerListCount = 0;
                            ChangeSystemStep(SystemStep.CHECK_SERVERLIST);
                        }
                    }
                }   break;

            case SystemStep.CHECK_SERVERLIST:
                {
                    string sServerList = TSingleton<GkPatchManager>.Instance.GetServerList();

                    // The list is requested when this step is entered; while it is empty the
                    // method returns and polls again next frame.
                    if (sServerList.Length == 0) 
                        return;

                    pkSystemVersion.SetServerList(sServerList);

                    // A saved server ID is kept only within 1 to GetMaxServerID; otherwise the
                    // saved channel is dropped and the list is shown for a manual choice. A first
                    // launch has ID 0 and always sees the list.
                    if( nServerID > 0 && nServerID <= pkSystemVersion.GetMaxServerID() ) {
                        pkSystemVersion.SetServerID(nServerID);
                    }else{
                        nServerID = 0;
                        szChannelDomain = string.Empty;
                        szChannelVillage = string.Empty;
                        pkSystemVersion.ShowServerList();
                    }

                    ChangeSystemStep(SystemStep.READY_SERVERLIST);
                }   break;

            case SystemStep.READY_SERVERLIST:
                {
                    // With no servers reported, the list is requested again after 20 seconds in
                    // this step, at most twice; after that the stage stays here.
                    if (TSingleton<GkPatchManager>.Instance.GetServerNum() == 0)
                    {
                        if (UnityEngine.Time.time - fMoveStageTimer > 20f && nServerListCount < 2)
                        {
                            ChangeSystemStep(SystemStep.CHECK_SERVERLIST);
                            nServerListCount++;
                        }
                    }
                    else
                    {
                        nServerID = pkSystemVersion.GetSelectedServerID();
                        // 0 means no server has been chosen yet, either restored through
                        // SetServerID or picked from the list, so the step waits.
                        if (nServerID == 0)
                            break;

                        fConnectStartTimer = UnityEngine.Time.time;
                        ChangeSystemStep(SystemStep.CHECK_SERVERINFO);
                    }
                }   break;

            case SystemStep.CHECK_SERVERINFO:
                {
                    // Server info is prepared after InitServerConnectAll runs on entry; after 60
                    // seconds in this step without it, the "serverconnfail" text is shown and the
                    // stage stops.
                    if (false == TSingleton<GameProtocol>.Instance.IsPreparedServerInfo()) {
                        if (UnityEngine.Time.time - fMoveStageTimer > 60f) {
                            string szFailedServer = TSingleton<GkTextManager>.Instance.GetTextFromUI("serverconnfail");
                            pkSystemVersion.ShowAlert(szFailedServer);
                            ChangeSystemStep(SystemStep.WAIT);
                        }

                        return;
                    }

                    // Resolves the server ID and saved channel into a domain and village; failure
                    // shows the "serverbusy" text and ends in WAIT.
                    bool bRet = TSingleton<GameClient>.Instance.GetAvailableServer(nServerID, szChannelDomain, szChannelVillage, ref szServerDomain, ref szServerVillage);
                    if (!bRet)
                    {
                        string sServerBusyMessage = TSingleton<GkTextManager>.Instance.GetTextFromUI("serverbusy");
                        sServerBusyMessage += "\r\nVisit website.\r\nhttp://support.example";
                        pkSystemVersion.ShowAlert(sServerBusyMessage);
                        ChangeSystemStep(SystemStep.WAIT);
                    }
                    else
                    {
                        ChangeSystemStep(SystemStep.CHECK_SERVERCONNECT);
                    }
                }   break;

            case SystemStep.CHECK_SERVERCONNECT:
                {
                    // Checked before the connection state, so the timeout wins even on the frame a
                    // connection becomes usable.
                    if (UnityEngine.Time.time - fConnectStartTimer > 60f) {
                        string sMessageConnectFail = "Server not responding. Please try again.";
                        pkSystemVersion.ShowAlert(sMessageConnectFail);
                        ChangeSystemStep(SystemStep.WAIT);
                    }
                    else if (!TSingleton<GameProtocol>.Instance.IsEnableServerConnection())
                    {
                        fSystemProcessRate += 0.0001f;
                        pkSystemLoad.SetSystemProcessRate(fSystemProcessRate);

                        // After 20 seconds without a usable connection, the stage goes back to
                        // CHECK_SERVERINFO. That resets the server connections and the step timer,
                        // while the 60 second alert above counts from the first attempt.
                        if (UnityEngine.Time.time - fMoveStageTimer > 20f) {
                            ChangeSystemStep(SystemStep.CHECK_SERVERINFO);
                        }
                    }
                    else
                    {
                        // The connection is usable; a null ServerInfo for the domain leaves the
                        // step polling.
                        ServerInfo nServerInfo = TSingleton<GameClient>.Instance.GetServerInfo(szServerDomain);
                        if (null == nServerInfo)
                            break;

                        // Server and channel IDs come from the looked-up info, while the village
                        // comes from GetAvailableServer.
                        TSingleton<GameClient>.Instance.ServerID = nServerInfo.sid;
                        TSingleton<GameClient>.Instance.ChannelID = nServerInfo.cid;

                        TSingleton<GameClient>.Instance.Village = szServerVillage;

                        // The chosen server and channel are saved so a reconnect and the next launch
                        // connect to them again without the server list.
                        UnityEngine.PlayerPrefs.SetInt("LastServerID", nServerInfo.sid);
                        UnityEngine.PlayerPrefs.SetString("LastChannelIP", szServerDomain);
                        UnityEngine.PlayerPrefs.SetString("LastChannelVillage", szServerVillage);

                        ChangeSystemStep(SystemStep.FINISH);
                    }
                }   break;

            case SystemStep.FINISH:
                {
                    // Until the load UI reports its download complete, the rate keeps being raised
                    // and pushed each frame.
                    if (!pkSystemLoad.IsCompletedDownload())
                    {
                        fSystemProcessRate += 0.001f;
                        pkSystemLoad.SetSystemProcessRate(fSystemProcessRate);
                    }
                    else if (UnityEngine.Time.time - fMoveStageTimer < 2f)
                    {
                        float fVolume = pkSystemLoad.GetAudioVolume();
                        fVolume = UnityEngine.Mathf.Lerp(fVolume, 0.01f, UnityEngine.Time.deltaTime * 5f);

                        pkSystemLoad.SetAudioVolume(fVolume);
                    }
                    else
                    {
                        // Reached once the UI is complete and two seconds have passed since FINISH
                        // was entered.
                        TSingleton<StageManager>.Instance.MoveStage(GkScene.SceneType.SCENE_LOGIN);
                    }
                }   break;

            // Nothing in this class leaves WAIT except Enter, which restarts at INIT.
            case SystemStep.WAIT: break;

            default: break;
        }
    }

    //==================================================
    // Internal Functions
    //==================================================
    void ChangeSystemStep(SystemStep nextstep)
    {
        // The step is set first, then its entry work runs once: starting the request Update will
        // poll, a fixed status and progress value, and for server steps a fresh fMoveStageTimer.
        // Steps without a case here still republish the current status and rate.
        eCurrentStep = nextstep;
        switch(eCurrentStep)
        {
            case SystemStep.MAINTENANCE_CHECK:
                {
                    // Starts the patch info request whose maintenance and version results the next
                    // two steps read.
                    TSingleton<GkPatchManager>.Instance.DownloadPatchInfo();

                    strSystemStatus = "Checking maintenance..";
                    fSystemProcessRate = 0.02f;
                }   break;

            case SystemStep.PATCHINFO_CHECK:
                {
                    strSystemStatus = "Checking game version..";
                    fSystemProcessRate = 0.04f;
                }   break;

            case SystemStep.PATCHLIST_CHECK:
                {
                    // Also re-entered from GAMEDATA_CHECK when the check fails, so the patch list
                    // is fetched again each time.
                    TSingleton<GkPatchManager>.Instance.DownloadPatchList();

                    if( GkPlatform.IsBundleLocal )
                    {
                        strSystemStatus = "Synchronizing..";
                    }
                    else
                    {
                        strSystemStatus = "Preparing data files..";
                    }

                    fSystemProcessRate = 0.06f;
                }   break;

            case SystemStep.PATCHDATA_DOWNLOAD:
                {
                    // Prepares the transfer that Update then polls with DownloadPatchData.
                    TSingleton<GkPatchManager>.Instance.PrepareDownload();

                    fSystemProcessRate = 0.08f;
                    pkSystemLoad.ResetDownload("Checking Server Data.");
                }   break;

            case SystemStep.GAMEDATA_CHECK:
                {
                    TSingleton<GkPatchManager>.Instance.LoadLocalPatchList();

                    // Language
                    int nLanguage = UnityEngine.PlayerPrefs.GetInt("GOpLanguage", 0);
                    // The language saved under "GOpLanguage", 0 by default, is applied before any
                    // text table loads.
                    TSingleton<GkTextManager>.Instance.SetLanguageType((eLANGUAGE_TYPE)nLanguage);

                    strSystemStatus = "Loading game data..";
                    fSystemProcessRate = 0.82f;
                    pkSystemLoad.ResetDownload("Checking Game Data.");
                }   break;

            case SystemStep.GAMEDATA_LOAD:
                {
                    // Starts loading all registered tables; LoadGameDataTable does nothing if the
                    // manager already reports completion.
                    LoadGameDataTable();

                    strSystemStatus = "Loading game data..";
                    fSystemProcessRate = 0.84f;
                    pkSystemLoad.ResetDownload("Please wait until completed.");
                }   break;

            case SystemStep.CHECK_SERVERLIST:
                {
                    TSingleton<GkPatchManager>.Instance.DownloadServerList();

                    strSystemStatus = "Checking Server List.";
                    fSystemProcessRate = 0.90f;
                    // Every server step resets fMoveStageTimer on entry, so the 20 second limit in
                    // Update is measured per step; the 60 second alert counts from the first attempt.
                    fMoveStageTimer = UnityEngine.Time.time;
                }   break;

            case SystemStep.READY_SERVERLIST:
                {
                    strSystemStatus = "Preparing server connection.";
                    fSystemProcessRate = 0.92f;
                    fMoveStageTimer = UnityEngine.Time.time;
                }   break;

            case SystemStep.CHECK_SERVERINFO:
                {
                    // Marks game data as loaded, so a later pass through GAMEDATA_CHECK skips the
                    // table load.
                    TSingleton<GameClient>.Instance.SetGameDataLoadCompleted(true);

                    TSingleton<GameProtocol>.Instance.InitServerConnectAll(true);

                    strSystemStatus = "Checking server information..";
                    fSystemProcessRate = 0.94f;
                    pkSystemLoad.ResetDownload("Getting to server info.");

                    // Cleared so that only the result of GetAvailableServer in this step feeds the
                    // connect step.
                    szServerDomain = string.Empty;
                    szServerVillage = string.Empty;

                    fMoveStageTimer = UnityEngine.Time.time;
                }   break;

            case SystemStep.CHECK_SERVERCONNECT:
                {
                    // The connection to the resolved domain starts here; Update only polls
                    // IsEnableServerConnection.
                    TSingleton<GameProtocol>.Instance.SetConnectInfo(szServerDomain, true);

                    strSystemStatus = "Checking server connection..";
                    fSystemProcessRate = 0.96f;
                    pkSystemLoad.ResetDownload("Attempting to connect.");

                    fMoveStageTimer = UnityEngine.Time.time;
                }   break;

            case SystemStep.FINISH:
                {
                    // Clears the language change flag that GAMEDATA_CHECK reads.
                    TSingleton<GameClient>.Instance.SetNeedChangeLanguage(false);

                    strSystemStatus = "Wait for completion.";
                    fSystemProcessRate = 1f;

                    // Starts the two second window for the audio fade in Update.
                    fMoveStageTimer = UnityEngine.Time.time;
                }   break;

            case SystemStep.WAIT:
                {
                    strSystemStatus = "Wait for completion.";
                    fSystemProcessRate = 1f;
                }   break;
        }

        // Every step change, WAIT included, pushes status and rate to the load UI, so pkSystemLoad
        // must already be set; the null check in the INIT step ensures this for changes made from
        // Update.
        pkSystemLoad.SetSystemStatus(strSystemStatus);
        pkSystemLoad.SetSystemProcessRate(fSystemProcessRate);

        UnityEngine.Debug.LogWarning("StageSystemCheck Step : " + eCurrentStep.ToString());
    }

    public void SetSystemVersion(SystemVersion systemVersion)
    {
        // Init in Enter sets this reference and pkSystemLoad to null, so a value set before Enter
        // is lost.
        pkSystemVersion = systemVersion;
    }

    public void SetSystemLoad(SystemLoad systemLoad)
    {
        pkSystemLoad = systemLoad;
    }

    public void SetAlertText(string alert)
    {
        // Lets other code stop the sequence with a message: it shows the alert and parks the stage
        // in WAIT, and needs both UI references set.
        pkSystemVersion.ShowAlert(alert);
        ChangeSystemStep(SystemStep.WAIT);
    }

    // Game Data
    void RegistGameDataTable()
    {
        // Registers eighteen typed tables and five text tables keyed by text type and file name;
        // nothing loads until GAMEDATA_LOAD.
        kDataLoadManager.AddLoadInfo<TableCharRaceInfo>();
        kDataLoadManager.AddLoadInfo<TableCharVocationInfo>();
        kDataLoadManager.AddLoadInfo<TableCharKindInfo>();
        kDataLoadManager.AddLoadInfo<TableCharMonsterInfo>();
        kDataLoadManager.AddLoadInfo<TableCharExpInfo>();
        kDataLoadManager.AddLoadInfo<TableCharPosInfo>();
        kDataLoadManager.AddLoadInfo<TableCharBuffInfo>();
        kDataLoadManager.AddLoadInfo<TableSkillInfo>();
        kDataLoadManager.AddLoadInfo<TableMapInfo>();
        kDataLoadManager.AddLoadInfo<TableMapAreaInfo>();
        kDataLoadManager.AddLoadInfo<TableNationalInfo>();
        kDataLoadManager.AddLoadInfo<TableItemInfo>();
        kDataLoadManager.AddLoadInfo<TableItemDropInfo>();
        kDataLoadManager.AddLoadInfo<TableItemCraftInfo>();
        kDataLoadManager.AddLoadInfo<TableDailyBonusInfo>();
        kDataLoadManager.AddLoadInfo<TableCashShopInfo>();
        kDataLoadManager.AddLoadInfo<TableSoundInfo>();
        kDataLoadManager.AddLoadInfo<TableBattleWave>();

        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_CHAR, "textchar");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_ITEM, "textitem");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_UI, "textui");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_MAP, "textmap");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_SYSTEM, "textsystem");
    }

    void LoadGameDataTable()
    {
        // Skips a second load once the manager reports completion; otherwise SetDailyMissionInfo
        // is called right after the load is started.
        if (IsLoadGameData())
            return;

        kDataLoadManager.LoadGameData();

        TSingleton<GameClient>.Instance.SetDailyMissionInfo();
    }

    void ReloadTextData()
    {
        // Existing text is cleared before the five text tables are registered again and loaded,
        // replacing them with text in the language set by the GAMEDATA_CHECK entry.
        TSingleton<GkTextManager>.Instance.ClearData();

        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_CHAR, "textchar");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_ITEM, "textitem");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_UI, "textui");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_MAP, "textmap");
        kDataLoadManager.AddLoadInfo<TableTextInfo>(GkTextManager.eTextType.eTXT_SYSTEM, "textsystem");

        kDataLoadManager.LoadGameData();
    }

    bool IsLoadGameData()
    {
        return kDataLoadManager.IsLoadCompleted();
    }

    bool CheckLoadFail()
    {
        // Read only after IsLoadGameData returns true, so a failed load is told apart from one
        // still in progress.
        return kDataLoadManager.IsFailedLoad();
    }

    public IEnumerator _ClearFileLog()
    {
        // Yields once first, so the deletion runs on a later frame.
        yield return true;

        if (!GkPlatform.IsEditor)
        {
            // Outside the editor, top-level .txt files are deleted unless their full path contains
            // this prefix; month and day are not zero-padded and the test is a substring match.
            string sSavePath = string.Format("{0}/TestLog_{1}_{2}", GkPlatform.Operator.GetFileDir(), DateTime.Now.Month.ToString(), DateTime.Now.Day.ToString());
            string[] sFiles = Directory.GetFiles(GkPlatform.Operator.GetFileDir(), "*.txt", SearchOption.TopDirectoryOnly);
            foreach (string sFile in sFiles)
            {
                if (!sFile.Contains(sSavePath)) {
                    File.Delete(sFile);
                }
            }
        }

        yield return true;
    }

	// PC모드에서 패치 정보 작성
	void CopyGameDataToPatch()
	{
		// Copies only in built players with local bundles, and only when the app's patch version
		// equals the newly reported patch version.
		if (GkPlatform.IsEditor || !GkPlatform.IsBundleLocal)
            return;

        if (TSingleton<GkSystemInformation>.Instance.GetAppPatchVersion() != TSingleton<GkPatchManager>.Instance.GetNewPatchVersion())
            return;

        // PC데이터 폴더(StreamingAsset)에서 실제 데이터 폴더(AppData Locallow)로 복사
        string sBundleDataPath = TSingleton<GkSystemInformation>.Instance.GetBundleRootPath() + "gdtinfo/";
        string sDataPath = TSingleton<GkSystemInformation>.Instance.GetGameDataRootPath() + "gdtinfo/";
        // The target folder is created first, so the copies below have a directory to write into.
        if (!Directory.Exists(sDataPath)) {
            Directory.CreateDirectory(sDataPath);
        }

        // Only iOS and Android copy files; other platforms return after the folder check.
        if (GkPlatform.IsIPhone)
        {
            //iOS
            string sTarget = string.Empty;
            string sTargetPath = string.Empty;
            string sFileName = string.Empty;
            int nCount = 0;

            // On iOS the bundle folder is listed directly, and every file at its top level is
            // copied.
            string[] sDataList = Directory.GetFiles(sBundleDataPath);
			for (int i = 0; i < sDataList.Length; ++i)
			{
                // 2016.03.09 - empty directories problem fix
                sFileName = Path.GetFileName(sDataList[i]);

                sTarget = sBundleDataPath + sFileName;
                sTargetPath = sDataPath + sFileName;

                // Existing files are overwritten, so no stale copy of an older version stays.
                File.Copy(sTarget, sTargetPath, true);
                nCount++;
			}

            UnityEngine.Debug.LogWarning("iOS GameData Ready Count : " + nCount.ToString());
        }
        else if (GkPlatform.IsAndroid)
        {
            // Android
            string sTarget = string.Empty;
            string sTargetPath = string.Empty;

            string sFileName = string.Empty;
            int nCount = 0;
            bool bReadError = false;

			// Android reads bundle files through WWW instead of listing a folder, so the fixed
			// szGameDataList supplies the names, with the "/gdtinfo/" prefix stripped to get each
			// file name.
			for (int i = 0; i < szGameDataList.Length; ++i) {

            	sFileName = szGameDataList[i].Replace("/gdtinfo/", string.Empty);

                sTarget = sBundleDataPath + sFileName;
                sTargetPath = sDataPath + sFileName;

                bReadError = false;

                UnityEngine.WWW www = new UnityEngine.WWW(sTarget);
                // Loops on the calling thread until the request is done or reports an error
                // string; an error marks the file as unread.
                while (!www.isDone) {
                    if (null != www.error && www.error.Length > 0) {
                        UnityEngine.Debug.Log("WWW error (SystemCheck) : " + www.error);
                        bReadError = true;
                        break;
                    }
                }

                // Files that fail to read are skipped, so nCount only counts writes. Existing
                // files are overwritten, as on iOS.
                if (!bReadError)
                {
                    File.WriteAllBytes(sTargetPath, www.bytes);
                    nCount++;
                }
			}

            UnityEngine.Debug.LogWarning("Android GameData Ready Count : " + nCount.ToString());
        }
	}

    /// <summary>
    /// Steps in the order Update normally walks them; WAIT is the idle state that alerts end in.
    /// </summary>
    enum SystemStep
    {
        INIT = 0,
        MAINTENANCE_CHECK = 1,
        PATCHINFO_CHECK = 2,
        PATCHLIST_CHECK = 3,
        PATCHDATA_DOWNLOAD = 4,
        GAMEDATA_CHECK = 5,
        GAMEDATA_LOAD = 6,
        CHECK_SERVERLIST = 7,
        READY_SERVERLIST = 8,
        CHECK_SERVERINFO = 9,
        CHECK_SERVERCONNECT = 10,
        FINISH = 11,
        WAIT = 12,
    }
}
