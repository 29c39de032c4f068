/*
 * Holds one tutorial step: help text key, highlight rectangle, target scene, parent dialog, edge
 * flag and next step name. SetTutoData fills the text and rectangle, scaling the position on wide
 * screens.
 */
using UnityEngine;
using GAME;
using PrivaRa;

public class GkTutorialInfo
{
    public string szHelpTextKey;
    public Rect kRect;
    public GkScene.SceneType eStageType;
    public eUIDialogID eParentDlg;
    public bool bBottomEdge;
    /// <summary>
    /// Fixed at construction and read through isHasHelpArea.
    /// </summary>
    bool bHasHelpArea;
    public string szNextStep;

    public GkTutorialInfo(bool hasarea)
    {
        szHelpTextKey = string.Empty;
        kRect = new Rect();
        eParentDlg = eUIDialogID.UID_INIT;
        bBottomEdge = false;
        bHasHelpArea = hasarea;
        szNextStep = string.Empty;
    }

    public void SetTutoData(string msg, float x, float y, float w, float h)
    {
        szHelpTextKey = msg;

        // Only x and y are scaled, by GetScreenRate() × 720 / 1280, while width and height stay as
        // passed. For example, a rate of 2.0 gives 1.125, which moves x = 100 to 112.5.
        if (TSingleton<GameClient>.Instance.IsWideScreen())
        {
            float screen_rate = (TSingleton<GameClient>.Instance.GetScreenRate() * 720f) / (1280f);
            x = x * screen_rate;
            y = y * screen_rate;
        }

        kRect.x = x;
        kRect.y = y;
        kRect.width = w;
        kRect.height = h;
    }

    public bool isHasHelpArea()
    {
        return bHasHelpArea;
    }
}
