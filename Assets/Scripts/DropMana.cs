/*
 * Shows a world-space number for collected mana that grows and drifts toward a battle character's
 * head while facing the camera, then removes itself on arrival. SetManaCount starts one run by
 * setting the text, a starting scale of 0.1, a target scale and the effect. Update then turns the
 * object toward the camera and calls ChangePos each frame until SetClose.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GAME;
using ObvaTec;
using PrivaRa;


public class DropMana : MonoBehaviour
{
    public Text     pkManaCount;
    private Camera  _target;

    private GkBattleChar    pkTargetChar    = null;
    private float           fMoveValocity   = 0;
    private bool            bSetData        = false;
    private float           fTargetScale    = 1f;

    private void Start()
    {
        FindCameraTarget();

        // Objects left active without a SetManaCount call are hidden here; a call made before
        // Start keeps them visible.
        if (bSetData == false)
            gameObject.SetActive(false);
    }

    private void Update()
    {
        if (gameObject.activeInHierarchy == false)
            return;

        if (_target == null)
            FindCameraTarget();
        else
            FaceToCamera();

        ChangePos();
    }

    public void SetManaCount(int count, GkBattleChar targetchar)
    {
        gameObject.SetActive(true);

        if (pkManaCount != null)
            pkManaCount.text = count.ToString();

        pkTargetChar = targetchar;

        transform.localScale = Vector3.one * 0.1f;
        TSingleton<GkEffectManager>.Instance.SetCloneIndendentEffect(eEffectType.EFFECT_DROPMANA, gameObject, Vector3.zero, 0.6f);

        // Larger counts end larger: 7 ends at 0.8, 250 at 1.0, and 5000 or more at 1.2.
        if (count < 10)
            fTargetScale = 0.8f;
        else if (count < 100)
            fTargetScale = 0.9f;
        else if (count < 1000)
            fTargetScale = 1f;
        else if (count < 5000)
            fTargetScale = 1.1f;
        else
            fTargetScale = 1.2f;

        fMoveValocity   = 0;
        bSetData        = true;
    }

    /// <summary>
    /// While growing, the object rises 0.13 per frame and steps toward the head at a speed that
    /// gains 0.02 per frame, so its motion depends on frame count. When the scale gets within 0.01
    /// of the target, the text starts a half-second fade and the scale snaps to the target, which
    /// switches to the second phase.
    /// </summary>
    public void ChangePos()
    {
        Vector3     pkTargetPosition = pkTargetChar != null ? pkTargetChar.GetHeadPosition() : transform.position;

        float   fAmount = transform.localScale.x;
        if (fAmount < fTargetScale)
        {
            fAmount = Mathf.Lerp(fAmount, fTargetScale, Time.deltaTime * 4);
            if (fTargetScale - fAmount < 0.01f)
            {
                pkManaCount.CrossFadeAlpha(0f, 0.5f, false);
                fAmount = fTargetScale;
            }
            transform.localScale = Vector3.one * fAmount;

            Vector3 kCurrentPos = transform.position;
            kCurrentPos += Vector3.up * 0.13f;

            Vector3 kDirection = pkTargetPosition - kCurrentPos;
            kDirection.Normalize();
            kCurrentPos = kCurrentPos + kDirection * fMoveValocity;
            transform.position = kCurrentPos;
            fMoveValocity += 0.02f;
        }
        else
        {
            // In the second phase the object rises 0.2 per frame and closes once within 3 units of
            // the head, or at once when there is no target.
            if (pkTargetChar == null)
            {
                SetClose();
                return;
            }

            Vector3 kCurrentPos = transform.position;
            kCurrentPos += Vector3.up * 0.2f;
            Vector3 kDirection = pkTargetPosition - kCurrentPos;
            kDirection.Normalize();
            kCurrentPos = kCurrentPos + kDirection * fMoveValocity;
            transform.position = kCurrentPos;
            fMoveValocity += 0.02f;

            if (Vector3.Distance(pkTargetPosition, kCurrentPos) < 3f)
                SetClose();
        }
    }

    private void FindCameraTarget()
    {
        _target = Camera.main;
    }

    /// <summary>
    /// Looks along the camera's forward with the camera's up, so the text stays parallel to the
    /// screen.
    /// </summary>
    private void FaceToCamera()
    {
        transform.LookAt(transform.position + _target.transform.rotation * Vector3.forward,
            _target.transform.rotation * Vector3.up);
    }

    /// <summary>
    /// Deactivating stops Update immediately; the object itself is destroyed half a second later.
    /// </summary>
    private void SetClose()
    {
        Destroy(gameObject, 0.5f);
        gameObject.SetActive(false);
    }
}
