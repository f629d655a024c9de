/*
 * Swings the object endlessly between -10 and 10 degrees about local z while enabled.
 */
using UnityEngine;
using DG.Tweening;

public class AttentionSignController : MonoBehaviour
{
    private void OnEnable()
    {
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -10));
        transform.DOLocalRotate(new Vector3(0, 0, 10), 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDisable()
    {
        // Stops the endless tween, so re-enabling starts one fresh loop instead of stacking
        // another.
        DOTween.Kill(transform);
    }
}
