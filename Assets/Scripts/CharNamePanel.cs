/*
 * Shows a floating name plate for one character: vocation icon with a tinted background, name
 * text, national flag and a friend marker, plus three pop-out action buttons for friend request,
 * private chat and fight. SetCharNameInfo fills the plate and must run first, because it stores
 * the character ID that ShowFriendInfo and every click handler look up. Clicking the plate toggles
 * the action buttons. Update animates the buttons from the plate's centre out to the positions
 * captured in Start and, for some vocations, cycles background colours once a second and spins the
 * icon. Each action handler hides the buttons, runs its own checks and sends one request packet.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SPPacket;
using GAME;
using ObvaTec;
using SPSound;
using PrivaRa;

public class CharNamePanel : MonoBehaviour
{
    public Image        pkNationalFlag;
    public Image        pkVocationBG;
    public Image        pkVocationIcon;
    public Image        pkFriendBG;
    public Text         pkNameText;
    public Button       pkPanelButton;
    public Button       pkAddFriend;
    public Button       pkChat;
    public Button       pkFight;

    /// <summary>
    /// ID of the shown character, set by SetCharNameInfo; it stays zero until then.
    /// </summary>
    private long        nCharID = 0;
    /// <summary>
    /// The three bShow flags mean a button's pop-in animation is still running, not that the button
    /// is visible; Update clears each flag when that button's scale reaches 1.
    /// </summary>
    private bool        bShowAddFriend = false;
    private bool        bShowChat = false;
    private bool        bShowFight = false;
    /// <summary>
    /// Layout positions captured in Start; each pop-in animation moves its button from the plate's
    /// local origin back to these.
    /// </summary>
    private Vector3     kAddFriendPos;
    private Vector3     kChatPos;
    private Vector3     kFightPos;
    /// <summary>
    /// Set by ShowFriendInfo when the character is found and is not of kind CKT_USER; it sends a
    /// plate click to the NPC instead of opening the buttons.
    /// </summary>
    private bool        bNPC = false;

    /// <summary>
    /// Background colour palette for the current vocation. nMaxStyleNum is its length, and zero
    /// turns both cycling and rotation off; nStyleIndex is the next colour to fade to.
    /// </summary>
    private Color[]     kStyleColor = null;
    private int         nMaxStyleNum = 0;
    private int         nStyleIndex = 0;
    private bool        bRotateStyle = false;
    private float       fRotateDegree = 0;
    private float       fRotateSpeed = 0;
    /// <summary>
    /// Seconds until the next colour change; Update counts it down and resets it to 1.
    /// </summary>
    private float       fStyleChangeTimer = 1f;

    private void Start()
    {
        if (pkVocationBG != null)
            pkVocationBG.gameObject.SetActive(false);
        if (pkFriendBG != null)
            pkFriendBG.gameObject.SetActive(false);
        if (pkPanelButton != null)
            pkPanelButton.onClick.AddListener(OnClickPanel);
        if (pkAddFriend != null)
            pkAddFriend.onClick.AddListener(OnClickAddFriend);
        if (pkChat != null)
            pkChat.onClick.AddListener(OnClickChat);
        if (pkFight != null)
            pkFight.onClick.AddListener(OnClickFight);

        // The positions are read after the listeners are added and before HidePanelAddition hides
        // the buttons, so they hold the layout set up in the scene.
        kAddFriendPos           = pkAddFriend.transform.localPosition;
        kChatPos                = pkChat.transform.localPosition;
        kFightPos               = pkFight.transform.localPosition;

        nMaxStyleNum            = 0;
        nStyleIndex             = 0;
        bRotateStyle            = false;
        fRotateDegree           = 0;
        fRotateSpeed            = 1f;
        fStyleChangeTimer       = 1f;

        HidePanelAddition();
    }

    private void Update()
    {
        // Scale eases toward 1.01 rather than 1, because a Lerp toward 1 would only approach it;
        // overshooting lets the test below end the animation. From 0.2 at 60 fps (t about 0.33),
        // the gap to 1.01 shrinks by a third each frame: 0.2, 0.47, 0.65, 0.77 and so on. It
        // passes 1 after about eleven frames, and the scale then snaps to exactly 1.
        if (bShowAddFriend && pkAddFriend != null && pkAddFriend.IsActive())
        {
            float   fSize = Mathf.Lerp(pkAddFriend.transform.localScale.x, 1.01f, Time.deltaTime * 20);
            if (fSize > 1f)
            {
                pkAddFriend.transform.localScale = Vector3.one;
                bShowAddFriend = false;
            }
            else
                pkAddFriend.transform.localScale = Vector3.one * fSize;

            // Position eases toward the stored layout position only while the flag is set, so it
            // moves for the same frames as the scale.
            Vector3 kPos = pkAddFriend.transform.localPosition;
            pkAddFriend.transform.localPosition = Vector3.Lerp(kPos, kAddFriendPos, Time.deltaTime * 20);
        }
    
        if (bShowChat && pkChat != null && pkChat.IsActive())
        {
            float   fSize = Mathf.Lerp(pkChat.transform.localScale.x, 1.01f, Time.deltaTime * 20);
            if (fSize > 1f)
            {
                pkChat.transform.localScale = Vector3.one;
                bShowChat = false;
            }
            else
                pkChat.transform.localScale = Vector3.one * fSize;

            Vector3 kPos = pkChat.transform.localPosition;
            pkChat.transform.localPosition = Vector3.Lerp(kPos, kChatPos, Time.deltaTime * 20);
        }

        if (bShowFight && pkFight != null && pkFight.IsActive())
        {
            float fSize = Mathf.Lerp(pkFight.transform.localScale.x, 1.01f, Time.deltaTime * 20);
            if (fSize > 1f)
            {
                pkFight.transform.localScale = Vector3.one;
                bShowFight = false;
            }
            else
                pkFight.transform.localScale = Vector3.one * fSize;

            Vector3 kPos = pkFight.transform.localPosition;
            pkFight.transform.localPosition = Vector3.Lerp(kPos, kFightPos, Time.deltaTime * 20);
        }

        // Only vocations that SetVocationStyle gives a palette cycle colours, and they spin the
        // icon only if bRotateStyle is set.
        if (nMaxStyleNum > 0)
        {
            // Every second the background starts a one-second fade to the next palette colour, so
            // the fades run back to back.
            fStyleChangeTimer -= Time.deltaTime;
            if (fStyleChangeTimer < 0f)
            {
                ChangeVocationStyle();
                fStyleChangeTimer = 1f;
            }

            if (bRotateStyle)
            {
                // The angle eases toward 360, so the spin slows near the end of each turn and then
                // snaps to 0. With speed 2 at 60 fps, t is about 0.033 and the gap to 360 falls
                // below 0.1 after about 240 frames, roughly four seconds per turn.
                fRotateDegree = Mathf.Lerp(fRotateDegree, 360, Time.deltaTime * fRotateSpeed);
                if (fRotateDegree > 359.9f)
                    fRotateDegree = 0;

                // Rotating about Y turns the icon edge-on to the viewer and back, rather than
                // spinning it in the screen plane.
                pkVocationIcon.rectTransform.localRotation = Quaternion.Euler(0, fRotateDegree, 0);
            }
        }
    }

    /// <summary>
    /// Call this before ShowFriendInfo or any click, because they all look the character up by the
    /// stored ID. country must not be null, since its Length is read, and an empty country hides
    /// the flag. A vocation or country with no sprite leaves the image's current sprite in place.
    /// </summary>
    public void SetCharNameInfo(long charid, string vocation, string charname, int level, string country, string namecolor, eCharKindType cktype)
    {
        nCharID = charid;
        if (pkVocationIcon != null)
        {
            Sprite  kSprite = GkUIManager.Instance.GetSpriteIcon(vocation);
            if (kSprite != null)
                pkVocationIcon.sprite = kSprite;
        }

        SetVocationStyle(vocation);

        if (pkNameText != null)
        {
            // Player characters get two lines, the localized vocation name and then the character
            // name; every other kind shows the name alone.
            if (cktype == eCharKindType.CKT_USER)
                pkNameText.text = string.Format("{0}\r\n{1}", GkTextManager.Instance.GetTextFromSystem(vocation), charname);
            else
                pkNameText.text = string.Format("{0}", charname);                
            
            pkNameText.color = SPUtil.GetColorFromName(namecolor);
        }
        
        if (country.Length > 0)
        {
            Sprite  kSprite = GkUIManager.Instance.GetNationalFlagIcon(country);
            if (kSprite != null)
                pkNationalFlag.sprite = kSprite;
        }
        else
            pkNationalFlag.gameObject.SetActive(false);

        ShowFriendInfo();
    }

    /// <summary>
    /// true shifts the background and name text 20 units left and moves them again on every call,
    /// so call it once per plate. false does nothing and does not move them back.
    /// </summary>
    public void ShowNameBG(bool bShow)
    {
        if (bShow)
        {
            pkVocationBG.rectTransform.anchoredPosition += Vector2.left * 20f;
            pkNameText.rectTransform.anchoredPosition   += Vector2.left * 20f;
        }
    }

    /// <summary>
    /// Maps the base vocation to a palette of two to four colours; only Summoner and KARMA also
    /// switch rotation on, at speeds 1.5 and 2. Nothing here resets bRotateStyle, fRotateSpeed or
    /// nStyleIndex, so they keep values from earlier calls. ChangeVocationStyle wraps nStyleIndex,
    /// so a shorter palette is still indexed in range. With no background image the method returns
    /// before any field changes.
    /// </summary>
    private void SetVocationStyle(string voc)
    {
        if (pkVocationBG == null)
            return;

        eCharBaseVocation   kVoc = CharDefine.ConvertBaseVocation(voc);
        switch (kVoc)
        {
            case eCharBaseVocation.VOC_DARK:
                nMaxStyleNum    = 2;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.white;
                kStyleColor[1]  = Color.gray;
                break;

            case eCharBaseVocation.VOC_POISON:
                nMaxStyleNum    = 2;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.gray;
                kStyleColor[1]  = Color.red;
                break;

            case eCharBaseVocation.VOC_GRAVITY:
                nMaxStyleNum    = 2;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.white;
                kStyleColor[1]  = Color.yellow;
                break;

            case eCharBaseVocation.VOC_TELEKINESIS:
                nMaxStyleNum    = 3;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.white;
                kStyleColor[1]  = Color.green;
                kStyleColor[2]  = Color.yellow;
                break;

            case eCharBaseVocation.VOC_LIGHTNING:
                nMaxStyleNum    = 3;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.white;
                kStyleColor[1]  = Color.red;
                kStyleColor[2]  = Color.blue;
                break;

            case eCharBaseVocation.VOC_CHARM:
                nMaxStyleNum    = 3;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.white;
                kStyleColor[1]  = SPUtil.GetColorFromName("purple");
                kStyleColor[2]  = Color.yellow;
                break;

            case eCharBaseVocation.VOC_DOWSING:
                nMaxStyleNum    = 3;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.white;
                kStyleColor[1]  = SPUtil.GetColorFromName("orange");
                kStyleColor[2]  = Color.blue;
                fRotateSpeed    = 1f;
                break;

            case eCharBaseVocation.VOC_Summoner:
                nMaxStyleNum    = 3;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.blue;
                kStyleColor[1]  = SPUtil.GetColorFromName("gold");
                kStyleColor[2]  = SPUtil.GetColorFromName("sienna");
                bRotateStyle    = true;
                fRotateSpeed    = 1.5f;
                break;

            case eCharBaseVocation.VOC_KARMA:
                nMaxStyleNum    = 4;
                kStyleColor     = new Color[nMaxStyleNum];
                kStyleColor[0]  = Color.black;
                kStyleColor[1]  = Color.yellow;
                kStyleColor[2]  = Color.blue;
                kStyleColor[3]  = Color.red;
                bRotateStyle    = true;
                fRotateSpeed    = 2f;
                break;

            // Vocations without a palette get a fixed gray background and nMaxStyleNum 0, which
            // stops cycling and rotation in Update.
            default:
                nMaxStyleNum    = 0;
                break;
        }

        if (nMaxStyleNum == 0)
            pkVocationBG.color = Color.gray;

        // The background is shown for every vocation, including the gray default.
        pkVocationBG.gameObject.SetActive(true);
    }

    /// <summary>
    /// The index is wrapped before use and then post-incremented, so with three colours the fades
    /// go 0, 1, 2, 0, 1. The one-second fade matches the timer interval in Update. It follows
    /// scaled time, and useAlpha false keeps the image's alpha.
    /// </summary>
    private void ChangeVocationStyle()
    {
        if (nMaxStyleNum == 0)
            return;

        if (nStyleIndex >= nMaxStyleNum)
            nStyleIndex = 0;

        pkVocationBG.CrossFadeColor(kStyleColor[nStyleIndex++], 1f, false, false);
    }

    /// <summary>
    /// For a friend, this shows the friend marker and shifts the Fight button 40 units left; that
    /// shift adds up on each call while the character stays a friend.
    /// </summary>
    public void ShowFriendInfo()
    {
        if (GkCharManager.Instance.GetFriendInfo(nCharID) != null)
        {
            if (pkFriendBG != null)
                pkFriendBG.gameObject.SetActive(true);
        
            if (pkFight != null)
            {
                RectTransform   kRectTransform = pkFight.GetComponent<RectTransform>();
                if (kRectTransform != null)
                    kRectTransform.anchoredPosition += Vector2.left * 40f;
            }
        }
        else if (pkFriendBG != null)
            pkFriendBG.gameObject.SetActive(false);

        // The plate button is hidden and disabled when the character is not found, is of kind
        // CHAR_USER_FRIEND, or is the local player, which removes the way to open the action
        // buttons. Otherwise bNPC records whether the character is anything other than CKT_USER;
        // in the hide case bNPC keeps its previous value.
        GkCharBase      kCharBase = GkCharManager.Instance.GetCharByCharID(nCharID);
        if (kCharBase == null 
            || kCharBase.GetCharKindType() == eCharKindType.CHAR_USER_FRIEND 
            || GameClient.Instance.CharID == nCharID)
            SetActiveAddFriend(false);
        else
            bNPC = kCharBase.GetCharKindType() == eCharKindType.CKT_USER ? false : true;
    }

    /// <summary>
    /// Toggles the plate button itself, both its clickability and its visibility; pkAddFriend is
    /// not touched.
    /// </summary>
    private void SetActiveAddFriend(bool bPossible)
    {
        if (pkPanelButton != null)
        {
            pkPanelButton.interactable = bPossible;
            pkPanelButton.gameObject.SetActive(bPossible);
        }
    }

    /// <summary>
    /// A plate click works as a toggle. NPCs pass the click to their own handler. Otherwise, if any
    /// action button is showing, all three are hidden and nothing else happens; if none is showing,
    /// they are opened.
    /// </summary>
    private void OnClickPanel()
    {
        if (bNPC)
        {
            GkCharNPC kCharBase = GkCharManager.Instance.GetCharByCharID(nCharID) as GkCharNPC;
            if (kCharBase != null)
                kCharBase.OnClickNamePanel();
            return;
        }

        bool    bFlag = false;
        if (pkAddFriend.IsActive())
        {
            HidePanelAddition();
            bFlag = true;
        }
        else if (pkChat.IsActive())
        {
            HidePanelAddition();
            bFlag = true;
        }
        else if (pkFight.IsActive())
        {
            HidePanelAddition();
            bFlag = true;
        }

        if (bFlag)
            return;        

        // The friend button opens only when CheckFriendAdd allows it, while chat and fight always
        // open. Each button starts at the plate's local origin at one fifth of its current scale
        // (0.2 from a scale of 1), and Update grows it and moves it out.
        if (GkCharManager.Instance.CheckFriendAdd(nCharID))
        {
            if (pkAddFriend != null)
            {
                pkAddFriend.transform.localPosition = Vector3.zero;
                pkAddFriend.transform.localScale    *= 0.2f;
                pkAddFriend.gameObject.SetActive(true);
            }
            bShowAddFriend = true;
        }

        if (pkChat != null)
        {
            pkChat.transform.localPosition = Vector3.zero;
            pkChat.transform.localScale = pkChat.transform.localScale * 0.2f;
            pkChat.gameObject.SetActive(true);
        }
        bShowChat   = true;

        if (pkFight != null)
        {
            pkFight.transform.localPosition = Vector3.zero;
            pkFight.transform.localScale    = pkFight.transform.localScale * 0.2f;
            pkFight.gameObject.SetActive(true);
        }
        bShowFight  = true;

        // The click sound plays only on opening, not on the hide path or for NPCs.
        GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_BTNCLICK");
    }

    /// <summary>
    /// Clearing the flags together with hiding stops Update from moving the buttons; scale and
    /// position stay as they were until the next open resets them.
    /// </summary>
    private void HidePanelAddition()
    {
        if (pkAddFriend != null)
            pkAddFriend.gameObject.SetActive(false);
        bShowAddFriend = false;
        if (pkChat != null)
            pkChat.gameObject.SetActive(false);
        bShowChat = false;
        if (pkFight != null)
            pkFight.gameObject.SetActive(false);
        bShowFight = false;
    }

    /// <summary>
    /// The sound plays before the checks, so every click gets feedback. CheckFriendAdd is asked
    /// again here, and the request needs a user character, whose unique value, not the ID, goes
    /// into the packet.
    /// </summary>
    private void OnClickAddFriend()
    {
        HidePanelAddition();
        GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_BTNCLICK");

        if (GkCharManager.Instance.CheckFriendAdd(nCharID) == false)
            return;

        GkCharUser      kCharUser = GkCharManager.Instance.GetCharByCharID(nCharID) as GkCharUser;
        if (kCharUser == null)
            return;

        SOCKET_FRIEND_ACCEPT_REQ    kRequest = new SOCKET_FRIEND_ACCEPT_REQ();
        kRequest.tounique   = kCharUser.GetCharUnique();
        GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_FRIEND_ACCEPT_REQ, kRequest);
    }

    private void OnClickChat()
    {
        HidePanelAddition();
        GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_BTNCLICK");

        // Only one private chat can be open: if the dialog is already showing, a notice appears
        // and no request is sent.
        PrivateChatDlg      kDialog = GkUIManager.Instance.GetDialog<PrivateChatDlg>(eUIDialogID.UID_PRIVATECHAT_DLG);
        if (kDialog != null && kDialog.IsShow())
        {
            string  kFailText = GkTextManager.Instance.GetTextFromUI("chatfail1");
            GkUIManager.Instance.SetGeneralNotice(kFailText);
            return;
        }

        GkCharUser      kCharUser = GkCharManager.Instance.GetCharByCharID(nCharID) as GkCharUser;
        if (kCharUser == null)
            return;

        SOCKET_CHATJOIN_REQ     kRequest = new SOCKET_CHATJOIN_REQ();
        kRequest.charunique  = kCharUser.GetCharUnique();
        GameProtocol.Instance.SendMessage(SPPacket.PID.eSOCKET_PacketID.SOCKET_CHATJOIN_REQ, kRequest);
    }

    private void OnClickFight()
    {
        HidePanelAddition();
        GkSoundManager.Instance.MakeSound(eAudioType.UI, "UI_BTNCLICK");

        // The checks run in this order, and the first failure shows its notice and stops: own
        // fight level, daily count, target is a user, target fight level, vocation grade gap. The
        // numbers passed to string.Format only fill the message placeholders.
        GkCharUser      kMyChar = GkCharManager.Instance.GetMyChar();
        if (kMyChar.GetFightLevelBase() <= 0)
        {
            string  kFailText = string.Format(GkTextManager.Instance.GetTextFromUI("fightlevel1"), 10);
            GkUIManager.Instance.SetGeneralNotice(kFailText);
            return;
        }

        // Remaining fights are 20 minus today's count: a count of 19 leaves 1 and passes, while 20
        // or more blocks.
        int     nFightCount = GameClient.Instance.GetDailyMissionData(eDailyMission.DAYMISSION_FIGHTUSER);
        int     nFightCountDaily = 20 - nFightCount;
        if (nFightCountDaily <= 0)
        {
            string  kFailText = string.Format(GkTextManager.Instance.GetTextFromUI("fightlimit"), 20);
            GkUIManager.Instance.SetGeneralNotice(kFailText);
            return;
        }

        GkCharUser      kCharUser = GkCharManager.Instance.GetCharByCharID(nCharID) as GkCharUser;
        if (kCharUser == null)
            return;

        if (kCharUser.GetFightLevelBase() <= 0)
        {
            string  kFailText = string.Format(GkTextManager.Instance.GetTextFromUI("fightlevel2"), 10);
            GkUIManager.Instance.SetGeneralNotice(kFailText);
            return;
        }        

        // The grades may differ by at most 2 either way: 5 against 3 passes, and 6 against 3 is
        // blocked.
        if (Math.Abs(kMyChar.GetVocGrade() - kCharUser.GetVocGrade()) > 2)
        {
            string  kFailText = string.Format(GkTextManager.Instance.GetTextFromUI("fightvoc"), 2);
            GkUIManager.Instance.SetGeneralNotice(kFailText);
            return;
        }

        // Sends the target's unique value in a fee request; no fight starts in this method.
        SOCKET_FIGHT_TOTALFEE_REQ   kRequest = new SOCKET_FIGHT_TOTALFEE_REQ();
        kRequest.charunique = kCharUser.GetCharUnique();
        GameProtocol.Instance.SendPacket(PID.eSOCKET_PacketID.SOCKET_FIGHT_TOTALFEE_REQ, kRequest);
    }
}
