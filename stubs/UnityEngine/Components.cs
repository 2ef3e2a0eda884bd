// Stand-in for the Unity engine: built-in components (Camera, Rigidbody, ConstantForce, colliders, renderers, audio),
// Physics with no world, Material and Mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // Simple top-down map: the camera looks straight down on the x/z plane. The screen centre is under the camera;
        // half the screen height spans orthographicSize world units (perspective: distance * tan(fov / 2), with the
        // distance taken from point.z). Screen right/up are world x/z turned by the camera's yaw; y = camera y - point.z.
        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            float half = orthographic ? orthographicSize : point.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float unit = half / (Screen.height * 0.5f);
            var offset = new Vector3((point.x - Screen.width * 0.5f) * unit, 0f, (point.y - Screen.height * 0.5f) * unit);
            Vector3 p = transform.position;
            return new Vector3(p.x, p.y - point.z, p.z) + Quaternion.Euler(0f, transform.eulerAngles.y, 0f) * offset;
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public bool isKinematic;
        public bool useGravity = true;

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void MovePosition(Vector3 p) => transform.position = p;
    }

    public sealed class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public sealed class BoxCollider : Collider
    {
    }

    public sealed class SphereCollider : Collider
    {
    }

    public sealed class CapsuleCollider : Collider
    {
    }

    // Stand-in: the host builds one for OnCollisionEnter messages (new Collision(otherObject)).
    public class Collision
    {
        public Collision(GameObject other)
        {
            gameObject = other;
        }

        public GameObject gameObject { get; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; }
    }

    // No physics world: a ray hits nothing.
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            return false;
        }
    }

    // A renderer's own material (Renderer.material): its textures by property name.
    public sealed class Material : Object
    {
        readonly Dictionary<string, Texture> textures;
        internal readonly Renderer owner;

        // A new material for that renderer, with the textures of source if there is one.
        internal Material(Renderer owner, Material source)
        {
            this.owner = owner;
            textures = source == null ? new Dictionary<string, Texture>() : new Dictionary<string, Texture>(source.textures);
        }

        public Texture mainTexture => textures.TryGetValue("_MainTex", out Texture t) ? t : null;

        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
    }

    public class Renderer : Component
    {
        Material instance;

        // Like Unity, each renderer has its own material: one that Instantiate copied from another renderer is
        // copied again on first use.
        public Material material
        {
            get
            {
                if (instance == null || instance.owner != this)
                {
                    instance = new Material(this, instance);
                }
                return instance;
            }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class Mesh : Object
    {
        public int blendShapeCount { get; set; }
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;

        // Nothing is drawn here, so the weight changes nothing.
        public void SetBlendShapeWeight(int index, float value)
        {
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    // No sound: keeps what is playing. A clip with a length and no loop stops after that many (unscaled) seconds.
    public sealed class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        public AudioClip clip;
        public bool loop;
        public float pitch = 1f;

        public bool isPlaying => playing && (loop || clip == null || clip.length <= 0f || Time.unscaledTime - startedAt < clip.length);

        // Stand-in only: the clip last given to PlayOneShot.
        public AudioClip LastOneShot { get; private set; }

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => LastOneShot = oneShot;
    }
}
