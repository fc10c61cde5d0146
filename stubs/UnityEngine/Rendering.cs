// Stand-in for Unity's mesh, texture and effect types (Mesh, MeshFilter, MeshRenderer, Material,
// MeshCollider, Texture2D, ParticleSystem, TextMesh). Nothing is drawn: they hold what the scripts
// set, so the host can read it back; the renderer itself is not rebuilt.
using System;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Vector2[] m_Uv4 = new Vector2[0];
        int[] m_Triangles = new int[0];

        // As in Unity, each getter hands out a copy of what was set.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv4 { get { return (Vector2[])m_Uv4.Clone(); } set { m_Uv4 = (Vector2[])value.Clone(); } }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set
            {
                foreach (int i in value)
                    if (i < 0 || i >= m_Vertices.Length)
                        throw new ArgumentException("Mesh.triangles is referencing out of bounds vertices.");
                m_Triangles = (int[])value.Clone();
            }
        }

        public int vertexCount { get { return m_Vertices.Length; } }

        /// <summary>Each vertex gets the normalized sum of the face normals (Cross(v1 - v0, v2 - v0)) of its triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int t = 0; t + 2 < m_Triangles.Length; t += 3)
            {
                int a = m_Triangles[t], b = m_Triangles[t + 1], c = m_Triangles[t + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]).normalized;
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            m_Normals = n;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Texture : Object { }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class MeshRenderer : Component
    {
        Material m_Material;

        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }
    }

    public class MeshCollider : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Texture2D : Texture
    {
        readonly Color[] m_Pixels;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public void SetPixel(int x, int y, Color color) { m_Pixels[y * width + x] = color; }
        public Color GetPixel(int x, int y) { return m_Pixels[y * width + x]; }
        public void Apply() { }
    }

    /// <summary>A particle effect: it only knows whether it is playing.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }
}
