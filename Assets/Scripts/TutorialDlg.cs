/*
 * Shows one guided tutorial step at a time as a highlight box with help text over the current
 * screen, and records in PlayerPrefs which steps have been seen. RegisterTutorial fills the step
 * table, and ShowTutorialStep either displays a step or puts it in a reserved queue when its
 * scene, its parent dialog or a loading page blocks it. Update then retries that queue on a timer
 * while no step is shown. Closing a step goes through FinishTutorialStep, which marks it seen and
 * can queue a chained follow-up step. Start must run before any other method, because it creates
 * the two collections they all use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PrivaRa;

public class TutorialDlg : UIBaseDialog
{
    public Image pkHelper;
    public Image pkHelpBG;
    public Text pkHelpText;
    public Image pkHelpArea;
    public Button pkAcceptClose;

    /// <summary>
    /// RectTransform of this dialog; ShowTutorialStep moves and resizes it to frame each step's
    /// target area.
    /// </summary>
    private RectTransform pkTutorialRect;
    /// <summary>
    /// Step key to step data; the same keys are also the PlayerPrefs flags, where 1 means seen and
    /// 0 or missing means not yet shown.
    /// </summary>
    private Dictionary<string, GkTutorialInfo> kTutorialList;
    /// <summary>
    /// Step keys waiting to be shown, scanned in insertion order by PopReservedTutorial.
    /// </summary>
    private List<string> kReservedTutorial;
    /// <summary>
    /// Parent dialog of the step shown last; Update closes the tutorial once that dialog is no
    /// longer visible.
    /// </summary>
    private eUIDialogID eParentDlg;
    /// <summary>
    /// Key of the step on screen, or empty when none is showing; Update and CheckTutorial do
    /// nothing while it is set.
    /// </summary>
    private string szTutorialStepKey = string.Empty;
    /// <summary>
    /// Countdown in seconds until Update next retries the reserved queue; it is set to 3 when a
    /// step closes and reset to 6 after each retry.
    /// </summary>
    private float fDelayNext = 1.0f;

    void Start()
    {
        SetDialog(eUIDialogID.UID_TUTORIAL_DLG);

		pkTutorialRect = this.gameObject.GetComponent<RectTransform>();
        kTutorialList = new Dictionary<string, GkTutorialInfo>();
        kReservedTutorial = new List<string>();

        pkAcceptClose.onClick.AddListener(onClickCloseDialog);

		HideAllChild();
        AddCloseButton();

        SetShow(false);
    }

    /// <summary>
    /// Waits while a step is showing; otherwise, when the countdown reaches zero, it retries the
    /// queue and closes the dialog if the parent is gone or nothing could be shown. After the first
    /// run the countdown restarts at 6, so an empty or blocked queue is checked about every 6
    /// seconds.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if(szTutorialStepKey.Length > 0)
        {
            return;
        }
        if(fDelayNext > 0)
        {
            fDelayNext -= Time.deltaTime;
            if(fDelayNext <= 0)
            {
                fDelayNext = 6.0f;
                if(TSingleton<GkUIManager>.Instance.IsShowDialog(eParentDlg) == false)
                {
                    onClickCloseDialog();
                }
                if(PopReservedTutorial() == false)
                {
                    onClickCloseDialog();
                }
            }
        }
    }

    /// <summary>
    /// Builds the step table once; the Count guard makes repeated calls do nothing, so
    /// Dictionary.Add never throws on a duplicate key.
    /// </summary>
    public void RegisterTutorial()
    {
        if (kTutorialList.Count > 0)
        {
            return;
        }

        var tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut01", 680, -20, 580, 156);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_CREATE_CHAR;
        kTutorialList.Add("TUTO_CreateRace", tutorialInfo);

        // Each step gets a new GkTutorialInfo instance; reusing the variable is safe only because
        // a new object is created before each Add.
        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut02", 680, -170, 573, 250);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_CREATE_CHAR;
        kTutorialList.Add("TUTO_CreateVocation", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut03", 860, -562, 420, 155);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_TREE_OF_LIFE;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_EnterVillage", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut04", 863, -569, 417, 150);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_MAINSYSTEM_DLG;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_MainMenu", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut05", 190, -580, 700, 140);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_CHATSIMPLE_DLG;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_Chat", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut06", 177, -160, 863, 357);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_DAILYBONUS_DLG;
        kTutorialList.Add("TUTO_LoginBonus", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut07", 840, -569, 440, 150);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_MAINSYSTEM_DLG;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_BattleDie", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut08", 840, -569, 440, 150);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_MAINSYSTEM_DLG;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_GetItem", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut09", 840, -569, 440, 150);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_MAINSYSTEM_DLG;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_LevelUp", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut10", 60, -482, 1020, 230);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_DUNGEON;
        tutorialInfo.eParentDlg = eUIDialogID.UID_BATTLEAUTOSKILL_DLG;
        tutorialInfo.bBottomEdge = true;
        kTutorialList.Add("TUTO_BattleSkill", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(true);
        tutorialInfo.SetTutoData("tut11", 840, -217, 420, 160);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_DUNGEON;
        tutorialInfo.eParentDlg = eUIDialogID.UID_MOVECONTROL_DLG;
        kTutorialList.Add("TUTO_MoveControl", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut12", 200, -100, 700, 230);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        kTutorialList.Add("TUTO_Mission1", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut13", 200, -120, 722, 150);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_WORLDMAP_DLG;
        kTutorialList.Add("TUTO_Mission2", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut14", 200, -100, 840, 200);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        kTutorialList.Add("TUTO_Mission3", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut15", 200, -100, 700, 200);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_DUNGEON;
        kTutorialList.Add("TUTO_Mission4", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut16", 200, -100, 920, 160);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        kTutorialList.Add("TUTO_Mission5", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut17", 200, -100, 900, 120);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_DUNGEON;
        kTutorialList.Add("TUTO_Mission6", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut18", 200, -200, 700, 120);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        // The szNextStep chain makes FinishTutorialStep queue TUTO_Info2 and then TUTO_Info3, so
        // the three skill-info steps play in order.
        tutorialInfo.eParentDlg = eUIDialogID.UID_SKILLINFO_DLG;
        tutorialInfo.szNextStep = "TUTO_Info2";
        kTutorialList.Add("TUTO_Info1", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut19", 200, -200, 700, 120);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_SKILLINFO_DLG;
        tutorialInfo.szNextStep = "TUTO_Info3";
        kTutorialList.Add("TUTO_Info2", tutorialInfo);

        tutorialInfo = new GkTutorialInfo(false);
        tutorialInfo.SetTutoData("tut20", 200, -200, 700, 120);
        tutorialInfo.eStageType = GkScene.SceneType.SCENE_VILLAGE;
        tutorialInfo.eParentDlg = eUIDialogID.UID_SKILLINFO_DLG;
        kTutorialList.Add("TUTO_Info3", tutorialInfo);
    }

    /// <summary>
    /// Hides the box and its children, leaving the dialog open as an empty host while it waits for
    /// the next queued step.
    /// </summary>
    private void HideAllChild()
    {
        pkHelper.gameObject.SetActive(false);
		pkHelpBG.gameObject.SetActive(false);
		pkHelpText.gameObject.SetActive(false);
        pkHelpArea.gameObject.SetActive(false);
		pkAcceptClose.gameObject.SetActive(false);
	}

    /// <summary>
    /// Finishes the current step and keeps the dialog open if steps are still queued, so that
    /// Update shows the next one 3 seconds later.
    /// </summary>
    protected override void onClickCloseDialog()
    {
        FinishTutorialStep();

        // 예약된 튜토리얼이 있다면 다음 튜토리얼을 출력
        if (kReservedTutorial.Count > 0)
        {
            fDelayNext = 3.0f;
            HideAllChild();
        }
        else
        {
            // 진행중인 튜토리얼이 끝났기때문에 실체 창을 닫는다.
            base.onClickCloseDialog();
        }
    }
    
    /// <summary>
    /// Opens the empty host and starts a 3-second countdown, so Update then tries the queue; it is
    /// ignored while a step is on screen.
    /// </summary>
    public void CheckTutorial()
    {
        if (szTutorialStepKey.Length > 0)
            return;

        fDelayNext = 3.0f;
        
        HideAllChild();
        SetShow(true);
    }

    /// <summary>
    /// Resets the seen flag of every registered key to 0 so each step can show again; it does
    /// nothing if RegisterTutorial has not run.
    /// </summary>
    public void CleanTutorial()
    {
        foreach (string key in kTutorialList.Keys)
        {
            PlayerPrefs.SetInt(key, 0);
        }
    }

    /// <summary>
    /// Returns true when a step was shown or when waiting is still needed, and false only when the
    /// queue is empty or no queued step matches the current scene. Update uses false as the signal
    /// to close.
    /// </summary>
    public bool PopReservedTutorial()
    {
        if (kReservedTutorial.Count == 0)
        {
            return false;
        }
        // Loading 중에 팝업 튜토리얼을 닫으면
        // Tutorial과 Loading 창이 레이어 겹침을 발생할 수 있으므로
        if (TSingleton<GkUIManager>.Instance.IsShowLoadingPage())
        {
            return true;
        }

        // Takes the first queued step whose scene is the current one; steps for other scenes stay
        // queued in their order.
        for (int i = 0; i < kReservedTutorial.Count; i++)
        {
            var stepKey = kReservedTutorial[i];
            // The indexer throws if a queued key is not in the table; the keys in the queue are
            // ones this class accepted or the szNextStep values of registered steps.
            var pkNextInfo = kTutorialList[stepKey];

            if (GkScene.IsCurScene(pkNextInfo.eStageType) == false)
            {
                continue;
            }
            kReservedTutorial.RemoveAt(i);
            ShowTutorialStep(stepKey, true);
            return true;
        }

        return false;
    }

    /// <summary>
    /// bReserved is true when the call comes from PopReservedTutorial, which has already removed
    /// the key from the queue.
    /// </summary>
    public void ShowTutorialStep(string stepkey, Boolean bReserved)
    {
        if(pkTutorialRect == null)
        {
            // 이상상황에서 null을정리
            return;
        }
        if (kTutorialList.ContainsKey(stepkey) == false)
        {
            return;
        }
        // A stored value above 0 means this step was already shown, so it is never shown twice
        // unless CleanTutorial resets it.
        int bCheck = PlayerPrefs.GetInt(stepkey, 0);
        if(bCheck > 0)
        {
            return;
        }

        // A step already on screen is moved back into the queue and its seen flag reset to 0, so
        // that it can be shown again later instead of being lost.
        if (IsShow() && szTutorialStepKey.Length > 0)
        {
            if (kReservedTutorial.Contains(szTutorialStepKey) == false)
            {
                kReservedTutorial.Add(szTutorialStepKey);
            }
            PlayerPrefs.SetInt(szTutorialStepKey, 0);
            szTutorialStepKey = string.Empty;
        }

        GkTutorialInfo pkInfo = kTutorialList[stepkey];
        // Steps with a parent dialog appear only while that dialog is visible. Setting the sibling
        // index one above the parent draws the tutorial in front of that dialog.
        if (pkInfo.eParentDlg != eUIDialogID.UID_INIT)
        {
            UIBaseDialog pkParentDlg = TSingleton<GkUIManager>.Instance.GetDialog(pkInfo.eParentDlg);
            if (pkParentDlg != null && pkParentDlg.IsShow() == true)
            {
                transform.SetSiblingIndex(pkParentDlg.transform.GetSiblingIndex() + 1);
            }
            else
            {
                // A call that did not come from the queue re-queues the step here; a call from
                // PopReservedTutorial returns without adding it back.
                if (bReserved == false && kReservedTutorial.Contains(stepkey) == false)
                {
                    kReservedTutorial.Add(stepkey);
                }
                return;
            }
            eParentDlg = pkInfo.eParentDlg;
        }

        // During a loading page or in the wrong scene the step is queued rather than shown, and
        // Update picks it up later.
        if (TSingleton<GkUIManager>.Instance.IsShowLoadingPage() || GkScene.IsCurScene(pkInfo.eStageType) == false)
        {
            if (kReservedTutorial.Contains(stepkey) == false)
            {
                kReservedTutorial.Add(stepkey);
            }
            return;
        }

        // At a screen width of 1280 the stored position is used as is; at other widths only y is
        // adjusted. Steps without bBottomEdge scale y by the UI rate. Bottom-edge steps keep the
        // same distance from the bottom of a 720-unit tall area, for example y = -562 at rate 1.5
        // gives 720 * 1.5 = 1080 and 720 - 562 = 158, so y = 158 - 1080 = -922.
        if (Screen.width == 1280)
        {
            pkTutorialRect.anchoredPosition = new Vector2(pkInfo.kRect.x, pkInfo.kRect.y);
        }
        else
        {
            float y = pkInfo.kRect.y;
            float fRate = TSingleton<GameClient>.Instance.GetScreenUIRate();
            if (pkInfo.bBottomEdge == false)
            {
                y = y * fRate;
            }
            else
            {
                float hight = 720.0f * fRate;
                float gap = 720.0f + y;
                y = gap - hight;
            }
            pkTutorialRect.anchoredPosition = new Vector2(pkInfo.kRect.x, y);
        }
        pkTutorialRect.sizeDelta = new Vector2(pkInfo.kRect.width, pkInfo.kRect.height);

        // With a help area the helper and text use fixed heights of 80 and 60. Otherwise they take
        // the box height, and the helper moves down by a quarter of it, for example 40 for a
        // height of 160.
        if (pkInfo.isHasHelpArea())
        {
            pkHelper.rectTransform.anchoredPosition = Vector2.left * 40.0f;
            pkHelpBG.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 80.0f);
            pkHelpText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60.0f);
        }
        else
        {
            pkHelper.rectTransform.anchoredPosition = Vector2.left * 50.0f + Vector2.down * pkInfo.kRect.height / 4.0f;
            pkHelpBG.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pkInfo.kRect.height);
            pkHelpText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pkInfo.kRect.height - 4.0f);
        }
        pkHelpText.text = TSingleton<GkTextManager>.Instance.GetTextFromUI(pkInfo.szHelpTextKey);

        szTutorialStepKey = stepkey;

        pkHelper.gameObject.SetActive(true);
        pkHelpBG.gameObject.SetActive(true);
        pkHelpText.gameObject.SetActive(true);
        pkAcceptClose.gameObject.SetActive(true);

        TSingleton<GkSoundManager>.Instance.MakeSound(SPSound.eAudioType.UI, "UI_TUTORIAL");
        // The step is marked seen as soon as it appears, so it will not show again after a restart
        // even if it is never closed.
        PlayerPrefs.SetInt(szTutorialStepKey, 1);
        SetShow(true);
    }

    /// <summary>
    /// Marks the current step seen, queues its szNextStep if it has one and it is not already
    /// queued, and clears the current key so Update resumes.
    /// </summary>
    public void FinishTutorialStep()
    {
        if (szTutorialStepKey.Length == 0)
        {
            return;
        }

        PlayerPrefs.SetInt(szTutorialStepKey, 1);
        GkTutorialInfo pkInfo = kTutorialList[szTutorialStepKey];
        if (pkInfo != null && pkInfo.szNextStep.Length > 0 && kReservedTutorial.Contains(pkInfo.szNextStep) == false)
        {
            kReservedTutorial.Add(pkInfo.szNextStep);
        }

        szTutorialStepKey = string.Empty;
    }
}
