// Stand-in for the Unity engine: components that draw or sound keep their values; nothing is drawn
// or played.
using System;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        Material _material;
        public Material material
        {
            get => _material ??= new Material(Shader.Find("Sprites/Default"));
            set => _material = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public SpriteDrawMode drawMode;
        public Vector2 size = Vector2.one;

        /// <summary>World bounds: the sprite's pixel size / pixels per unit (or size when sliced), times scale.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 s = drawMode == SpriteDrawMode.Simple
                    ? (sprite == null ? Vector2.zero : new Vector2(sprite.rect.width, sprite.rect.height) / sprite.pixelsPerUnit)
                    : size;
                Vector3 l = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * l.x), Math.Abs(s.y * l.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1, endWidth = 1;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true, loop;
        public int numCapVertices, numCornerVertices;
        Vector3[] points = new Vector3[0];

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i];
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>The clip of the last one-shot effect.</summary>
        public AudioClip lastOneShot { get; private set; }
        /// <summary>
        /// Once set, isPlaying stays true here, where Unity clears it when a clip that does not
        /// loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c) => lastOneShot = c;
    }

    public class Canvas : Behaviour { }

    public class CanvasRenderer : Component { }
}
