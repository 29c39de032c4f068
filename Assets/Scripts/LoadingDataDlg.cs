/*
 * Spinning loading indicator: every 0.1 seconds Update turns the dialog's transform by another −30
 * degrees around Z, and the dialog starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using GAME;
using PrivaRa;

public class LoadingDataDlg : UIBaseDialog
{
    private Vector3                 curRot = Vector3.zero;

    private float                   fUpdateTimer = 0.1f;

    private void Start()
    {
        SetDialog(eUIDialogID.UID_LOADINGDATA_DLG);

        curRot = Vector3.zero;
        SetShowAni(false);
        SetShow(false);
    }

    /// <summary>
    /// base.Update is not called here, so the only per-frame work is the rotation step.
    /// </summary>
    protected override void Update()
    {
        fUpdateTimer -= Time.deltaTime;
        if (fUpdateTimer <= 0)
        {
            curRot.z -= 30;
            // Wrapping keeps the angle between −360 and 0; for example, −360 stays, and −390
            // becomes −30.
            if (curRot.z < -360)
            {
                curRot.z += 360;
            }
            this.transform.localRotation = Quaternion.Euler(curRot);
            fUpdateTimer = 0.1f;
        }
    }

    public void OnClickLoadingClose()
    {
        SetShow(false);
    }
}
