/*
 * Shows a damage number that faces the camera and plays its animation when SetDamageText is
 * called; SetClose hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using SPPacket;
using ObvaTec;

public class HitCount : MonoBehaviour
{
    public Text     pkDamage;

    private Animator    pkDamageAnimator    = null;
    private Camera  _target;

    /// <summary>
    /// Start hides the label, so SetDamageText takes effect only after Start has run; a call made
    /// before that is undone.
    /// </summary>
    private void Start()
    {
        pkDamageAnimator = gameObject.GetComponent<Animator>();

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
    }

    public void SetDamageText(string damage, Color textcolor)
    {
        gameObject.SetActive(true);

        if (pkDamage != null)
        {
            pkDamage.text = damage;
            // A zero duration with useAlpha set applies the colour at once, alpha included.
            pkDamage.CrossFadeColor(textcolor, 0f, false, true);
        }

        if (pkDamageAnimator != null)
            pkDamageAnimator.Play("HitCount");
    }

    public void SetClose()
    {
        gameObject.SetActive(false);
    }

    private void FindCameraTarget()
    {
        _target = Camera.main;
    }

    private void FaceToCamera()
    {
        transform.LookAt(transform.position + _target.transform.rotation * Vector3.forward,
            _target.transform.rotation * Vector3.up);
    }
}
