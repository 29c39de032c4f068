/*
 * Blocks the screen behind one target dialog and closes itself when that dialog is no longer
 * shown. The mask's own dialog ID marks "no target". SetCurrentUID sets a target and shows the
 * mask, and clicking the mask closes the target unless it is the general notice.
 */
using PrivaRa;
using UnityEngine;
using UnityEngine.Events;

public class ScreenMaskDlg : UIBaseDialog
{
    private eUIDialogID eCurrentDialogID;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_SCREENMASK_DLG);
        eCurrentDialogID = eUIDialogID.UID_SCREENMASK_DLG;

        SetShowAni(false);
        SetShow(false);
    }

    protected override void Update()
    {
        if (eCurrentDialogID == eUIDialogID.UID_SCREENMASK_DLG)
        {
            return;
        }

        // A mask hidden by other code also drops its target.
        if (IsShow())
        {
            if (!GkUIManager.Instance.IsShowDialog(eCurrentDialogID))
            {
                SetMaskClose();
            }
        }
        else
        {
            SetMaskClose();
        }
    }

    public void SetCurrentUID(eUIDialogID uid)
    {
        eCurrentDialogID = uid;
        SetShow(true);
    }

    public void onClickCloseParentDialog()
    {
        if (eCurrentDialogID == eUIDialogID.UID_GENERALNOTICE_DLG)
        {
            return;
        }

        GkUIManager.Instance.CloseDialog(eCurrentDialogID);
        SetMaskClose();
    }

    private void SetMaskClose()
    {
        eCurrentDialogID = eUIDialogID.UID_SCREENMASK_DLG;

        SetShowAni(false);
        SetShow(false);
    }
}
