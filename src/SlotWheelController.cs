using UnityEngine;
using DG.Tweening;

/// <summary>
/// The prize machine's wheel, one face a result, 120 degrees apart.
/// </summary>
public class SlotWheelController : MonoBehaviour {
    /// <summary>
    /// In the order of ShopController.ItemType, which UIController.Equip casts this to.
    /// </summary>
    public enum SpinResult {BALL, HOOP, NET};

    public void Spin (SpinResult result, TweenCallback onDone) {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
        transform.DOLocalRotate(new Vector3(3 * 360.0f + 120.0f * (int) result, 0.0f, 0.0f), 2.0f, RotateMode.FastBeyond360).OnComplete(onDone);
    }
}
