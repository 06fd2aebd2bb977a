// Stands in for Unity's built-in components (rendering, audio, UI, TextMesh Pro and 2D physics).
// A plain stand-in, not Unity: nothing is drawn or played, the components keep their values, and
// the 2D physics only moves bodies by their velocity and reports trigger overlaps.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name = "") { this.name = name; }
    }

    public class Material
    {
        public Vector2 mainTextureScale = Vector2.one;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[2];
        public Material material = new Material();

        public int positionCount
        {
            get => positions.Length;
            set => System.Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Stays true after Play until Stop, unlike Unity, where it turns false once a clip that
        /// does not loop has finished.
        /// </summary>
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;

        /// <summary>The body's angle in degrees, -180 to 180, as its transform holds it.</summary>
        public float rotation
        {
            get { float z = transform.rotation.eulerAngles.z; return z > 180f ? z - 360f : z; }
            set => transform.rotation = Quaternion.Euler(0, 0, value);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
        internal virtual Vector2 halfSize => Vector2.zero;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 halfSize => new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> overlaps = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>One fixed step: bodies move by their velocities; a collider that starts to
        /// overlap a trigger sends OnTriggerEnter2D to both objects.</summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Host.Objects<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy))
            {
                body.transform.position += (Vector3)(body.velocity * dt);
                if (body.angularVelocity != 0f)
                    body.rotation += body.angularVelocity * dt;
            }
            List<Collider2D> colliders = Host.Objects<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || (a.attachedRigidbody == null && b.attachedRigidbody == null))
                        continue;
                    Vector2 d = (Vector2)(a.transform.position - b.transform.position) + a.offset - b.offset;
                    // The boxes are tested axis-aligned and unscaled, ignoring the transform's
                    // rotation and scale, both of which Unity applies to a BoxCollider2D.
                    if (Mathf.Abs(d.x) >= a.halfSize.x + b.halfSize.x || Mathf.Abs(d.y) >= a.halfSize.y + b.halfSize.y)
                        continue;
                    now.Add((a, b));
                    if (overlaps.Contains((a, b)))
                        continue;
                    foreach (MonoBehaviour m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Host.Call(m, "OnTriggerEnter2D", b);
                    foreach (MonoBehaviour m in b.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Host.Call(m, "OnTriggerEnter2D", a);
                }
            }
            overlaps = now;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}

namespace TMPro
{
    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
        public int maxVisibleCharacters = 99999;

        /// <summary>Counts the characters shown, rich-text tags such as &lt;sprite=0&gt; left out.</summary>
        public TMP_TextInfo textInfo => new TMP_TextInfo { characterCount = Regex.Replace(text ?? "", "<[^>]*>", "").Length };
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
