// Stand-in for the Unity engine's components, UI (UnityEngine.UI), events (UnityEngine.Events) and
// pointer input (UnityEngine.EventSystems): plain holders of the values the game sets, no physics,
// rendering or sound out. A sound played is written to the log.
using System.Collections.Generic;

namespace UnityEngine {
    public class Rigidbody : Component {
        public float maxAngularVelocity;
        public bool isKinematic;
        public Vector3 position;

        /// <summary>
        /// Both force calls are empty in this stub, so bodies never move, unlike Unity, which
        /// applies the force and the torque in its physics step.
        /// </summary>
        public void AddForce(Vector3 force) {
        }

        public void AddTorque(Vector3 torque) {
        }
    }

    public class Collider : Component {
    }

    public class SphereCollider : Collider {
    }

    public class Collision {
        public Collision(Collider collider, Vector3 relativeVelocity) {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
    }

    public struct ClothSphereColliderPair {
        public SphereCollider first;

        public ClothSphereColliderPair(SphereCollider first) {
            this.first = first;
        }
    }

    public class Cloth : Component {
        public ClothSphereColliderPair[] sphereColliders = new ClothSphereColliderPair[0];
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public class Texture2D : Object {
        public Texture2D(int width, int height) {
        }
    }

    public class Material : Object {
        public Texture2D mainTexture;
    }

    public class Mesh : Object {
    }

    public class MeshRenderer : Component {
        public Material sharedMaterial;
        public int sortingOrder;

        /// <summary>
        /// Reading material returns the shared material itself, unlike Unity, where it makes and
        /// returns a copy for this renderer; mesh below does the same with the shared mesh.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;

        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Component {
        public float pitch = 1;

        public void PlayOneShot(AudioClip clip, float volume) {
            Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture, "sound {0} pitch {1:0.0} volume {2}", clip.name, pitch, volume));
        }
    }

    public class Sprite : Object {
    }

    public class Canvas : Component {
        public float planeDistance = 100;
    }

    public class Camera : Component {
        public bool orthographic;
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = string.Empty;
    }

    public class Image : Component {
        public Color color = new Color(1, 1, 1);
        public Sprite sprite;
    }

    public class CanvasScaler : Component {
        public float matchWidthOrHeight;
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            listeners.Add(call);
        }

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData {
    }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }
}
