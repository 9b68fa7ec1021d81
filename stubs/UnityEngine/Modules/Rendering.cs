// Stand-in for Unity's UnityEngine (rendering): Renderer, MeshRenderer, Material, Texture, Texture2D, Sprite.
// Nothing is drawn; these hold what scripts set and read (material colour, sprites, enabled).
using System;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material()
        {
        }

        /// <summary>A copy of `source` (name and colour).</summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private bool m_Enabled = true;
        [NonSerialized] private Material m_Instance;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        /// <summary>This renderer's own material: the shared one is copied the first time it is asked for.</summary>
        public Material material
        {
            get
            {
                if (m_Instance == null || !ReferenceEquals(m_Instance, m_Material))
                {
                    Material source = m_Material;
                    m_Instance = source != null ? new Material(source) : new Material { name = "Default-Material" };
                    m_Instance.name += " (Instance)";
                    m_Material = m_Instance;
                }
                return m_Instance;
            }
            set => m_Material = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        /// <summary>A sprite showing `rect` of `texture`; the pivot is given in 0..1 of the rect, as in Unity.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                name = texture != null ? texture.name : "",
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }
    }
}
