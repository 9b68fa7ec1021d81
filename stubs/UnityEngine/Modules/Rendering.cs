// Stand-in for Unity's UnityEngine (rendering): Renderer, MeshRenderer, Material, Sprite.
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
                    m_Instance = m_Material != null ? new Material(m_Material) : new Material { name = "Default-Material" };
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

    /// <summary>An image asset; the drill's art is not shipped, so none is loaded.</summary>
    public sealed class Sprite : Object
    {
    }
}
