// Stand-in for the Xft weapon trail, not the asset itself: it keeps whether the trail is drawn.
using UnityEngine;

namespace XftWeapon {
    public class XWeaponTrail : MonoBehaviour {
        public bool drawn;
        public void Activate() { drawn = true; }
        public void Deactivate() { drawn = false; }
    }
}
