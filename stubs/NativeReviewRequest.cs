// Plain stand-in for the native store-review plug-in: the store is not reached, the request is only
// written to the log.
using UnityEngine;

public static class NativeReviewRequest {
    public static void RequestReview() {
        Debug.Log("review requested");
    }
}
