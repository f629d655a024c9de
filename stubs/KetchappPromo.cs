// Plain stand-in for the promo/ad SDK (unioncom.ad.sdk.ad): ads are not rebuilt here, so each call
// only writes itself to the log.
using UnityEngine;

namespace unioncom.ad.sdk.ad {
    public static class KetchappPromo {
        public static void LockKetchappPromo() {
            Debug.Log("promo locked");
        }

        public static void RemoveKetchappSquare() {
            Debug.Log("promo square removed");
        }
    }
}
