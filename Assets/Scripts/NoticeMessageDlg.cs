/*
 * Shows a one-line notice banner that slides down into view and, on confirmation, runs a follow-up
 * action chosen by the caller. SetText stores the text and action and starts a slide of one dialog
 * height downward. Update eases the position toward the target each frame and, once it is within a
 * unit, applies the pending visibility. OnClickConfirm snaps the banner up, runs the stored action
 * and hides it at once, while OnClickClose animates it up and lets Update hide it at the end.
 * Start must run first, since it captures the resting position and height that every target is
 * derived from.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PrivaRa;

//-- Server
using SERVER_PACKET = SPPacket;
using SERVER_PACKET_ID = SPPacket.PID.eSOCKET_PacketID;

//-- Define
using eUIDialogID = PrivaRa.eUIDialogID;

public class NoticeMessageDlg : PrivaRa.UIBaseDialog
{
    /// <summary>
    /// Action run by OnClickConfirm; NONE and unlisted values do nothing there.
    /// </summary>
    public enum eNoticeActionType
    {
        NONE = 0,

        NOTICEACTION_MAPCLEARINFO,      //-- 맵 클리어 리포트 창 출력
        NOTICEACTION_VILLAGE,           //-- 마을로 이동
        NOTICEACTION_DUNGEON,           //-- 던전으로 이동
        NOTICEACTION_BATTLEVS           //-- 대결 맵 입장 요청
    }

    public Text pkNoticeMessage;

    //-- 내부 변수들.
    bool bStartAnimation = false;
    /// <summary>
    /// Working position that Update eases and UpdateDialogPos writes to the RectTransform.
    /// </summary>
    Vector2 vUpdatedPos = Vector2.zero;

    eNoticeActionType NoticeAction = eNoticeActionType.NONE;

    RectTransform pkRectTransform;
    float fHeightDlg = 0;
    float fOriginPosY = 0;
    float fTargetPosY = 0;

    /// <summary>
    /// Visibility that Update applies when a slide finishes; it also gates both click handlers so
    /// they act only while the notice is showing.
    /// </summary>
    bool bShowMode = false;

    //-- Function
    private void Start()
    {
        //-- 출력 위치가.. 항상 같은 곳이니까.. 여기다 위치 세팅해두어도 무방...
        SetDialog(eUIDialogID.UID_NOTICEMESSAGE_DLG);
        GkUIManager.Instance.RegistGlobalUI(gameObject);

        pkRectTransform = gameObject.GetComponent<RectTransform>();
        if (pkRectTransform != null)
        {
            fHeightDlg = pkRectTransform.rect.height;
            vUpdatedPos = pkRectTransform.anchoredPosition;
            fOriginPosY = vUpdatedPos.y;
            fTargetPosY = vUpdatedPos.y;
            UpdateDialogPos();
        }

        SetShowAni(false);

        bShowMode = false;
        SetShow(bShowMode);
    }

    protected override void Update()
    {
        base.Update();

        if (!bStartAnimation)
            return;

        // Moves a fixed share of the remaining gap each frame: at about 60 fps the factor is near
        // 0.083, so roughly 8% of the distance is covered per frame.
        vUpdatedPos.y = Mathf.Lerp(vUpdatedPos.y, fTargetPosY, Time.deltaTime * 5.0f);
        // The lerp never lands exactly on its target, so it snaps once it is under one unit away
        // and ends the animation.
        if (Mathf.Abs(fTargetPosY - vUpdatedPos.y) < 1.0f)
        {
            vUpdatedPos.y = fTargetPosY;
            bStartAnimation = false;

            SetShow(bShowMode);
        }

        UpdateDialogPos();
    }

    //-- Global Notice Message Function
    public void SetText(string info, eNoticeActionType actiontype)
    {
        if (pkNoticeMessage != null)
        {
            pkNoticeMessage.text = info;
            NoticeAction = actiontype;
            // With a height of 100 and a resting Y of 0, the banner eases to -100, one full height
            // below its resting position.
            fTargetPosY = fOriginPosY - fHeightDlg;

            bStartAnimation = true;
            bShowMode = true;

            SetShow(true);
        }
    }

    void UpdateDialogPos()
    {
        // Throws if Start found no RectTransform, because pkRectTransform then stays null.
        pkRectTransform.anchoredPosition = vUpdatedPos;
    }

    public void OnClickConfirm()
    {
        if (!bShowMode)
            return;

        //-- 끔
        fTargetPosY = fOriginPosY + fHeightDlg;
        // Jumps straight to the raised position instead of animating, so the action below starts
        // with the banner already out of view.
        vUpdatedPos.y = fTargetPosY;

        bStartAnimation = false;
        UpdateDialogPos();

        switch (NoticeAction)
        {
            case eNoticeActionType.NOTICEACTION_MAPCLEARINFO:
                {
                    MapClearDlg pkMapClearDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_MAPCLEAR_DLG) as MapClearDlg;
                    if (pkMapClearDlg != null)
                    {
                        int mapindex = GkMapManager.Instance.GetTargetMapIndex();
                        pkMapClearDlg.SetMapInfo(mapindex);
                    }
                }
                break;

            case eNoticeActionType.NOTICEACTION_VILLAGE:
                StageManager.Instance.MoveStage(GkScene.SceneType.SCENE_VILLAGE);
                break;

            case eNoticeActionType.NOTICEACTION_DUNGEON:
                StageManager.Instance.MoveStage(GkScene.SceneType.SCENE_DUNGEON);

                //-- Menu 효과음 : dungeon move
                GkSoundManager.Instance.MakeSound(SPSound.eAudioType.SFX, "SFX_WARP");
                break;

            case eNoticeActionType.NOTICEACTION_BATTLEVS:
                // The map enter key request is sent only when this check passes; otherwise the
                // notice just closes.
                bool bval = GkMapManager.Instance.CheckEnterBattleMap(0);
                if (bval)
                {
                    SERVER_PACKET.SOCKET_MAPENTER_KEY_REQ packat = new SERVER_PACKET.SOCKET_MAPENTER_KEY_REQ();
                    packat.mapindex = GkMapManager.Instance.GetTargetMapIndex();
                    packat.ratio = 1;

                    GameProtocol.Instance.SendPacket(SERVER_PACKET_ID.SOCKET_MAPENTER_KEY_REQ, packat);
                }
              
                break;

            default:
                break;
        }

        bShowMode = false;
        SetShow(bShowMode);
    }

    public void OnClickClose()
    {
        if (!bShowMode)
            return;

        //-- 위로 올림
        fTargetPosY = fOriginPosY + fHeightDlg;

        // Starts the slide up; Update calls SetShow(false) when it ends, because bShowMode is
        // already false.
        bStartAnimation = true;
        bShowMode = false;

        switch (NoticeAction)
        {
            case eNoticeActionType.NOTICEACTION_MAPCLEARINFO:
                break;

            // Declining a stage move brings back the movement controls if they are hidden.
            case eNoticeActionType.NOTICEACTION_VILLAGE:
            case eNoticeActionType.NOTICEACTION_DUNGEON:
                MoveControlDlg pkMoveControlDlg = GkUIManager.Instance.GetDialog(eUIDialogID.UID_MOVECONTROL_DLG) as MoveControlDlg;
                if (pkMoveControlDlg != null && pkMoveControlDlg.IsShow() == false)
                {
                    pkMoveControlDlg.SetShow(true);
                }
                break;
        }
    }
}
