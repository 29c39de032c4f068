// Stands in for the Xft weapon trail asset (XftWeapon.XWeaponTrail): nothing is drawn; the settings are
// kept, and Activate/Deactivate switch the trail object on and off as the asset does.
using UnityEngine;

namespace XftWeapon
{
    public class XWeaponTrail : MonoBehaviour
    {
        public int MaxFrame = 14;
        public int Granularity = 60;
        public Material MyMaterial;

        public void Activate() { gameObject.SetActive(true); }
        public void Deactivate() { gameObject.SetActive(false); }
    }
}
