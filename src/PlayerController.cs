using UnityEngine;

/// <summary>
/// The player's hoop. A drag sideways moves it along z within the throw range, -2.5 to 2.5.
/// </summary>
public class PlayerController : MonoBehaviour {
    // World units the hoop moves for a drag across the whole screen width.
    private const float DRAG_RANGE = 10.0f;

    public Camera cam;
    public GameObject hoop;
    public GameObject net;
    [HideInInspector]
    public bool reversedControls;

    private bool dragging;
    private float lastPointerX;

    void Update () {
        if (!Input.GetMouseButton(0)) {
            dragging = false;
            return;
        }
        if (dragging) {
            float move = (Input.mousePosition.x - lastPointerX) / Screen.width * DRAG_RANGE;
            Vector3 position = transform.position;
            position.z = Mathf.Clamp(position.z + (reversedControls ? -move : move), -2.5f, 2.5f);
            transform.position = position;
        }
        dragging = true;
        lastPointerX = Input.mousePosition.x;
    }

    /// <summary>
    /// The net's cloth collides with the ball in play.
    /// </summary>
    public void RegisterNetCollider (SphereCollider ballCollider) {
        net.GetComponent<Cloth>().sphereColliders = new ClothSphereColliderPair[] { new ClothSphereColliderPair(ballCollider) };
    }

    public void PutAside (float z) {
        Vector3 position = transform.position;
        position.z = z;
        transform.position = position;
    }

    public void Reset () {
        PutAside(0.0f);
        reversedControls = false;
    }
}
