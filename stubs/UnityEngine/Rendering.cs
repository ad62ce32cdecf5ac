// Stand-in for Unity's UnityEngine API (rendering): a plain engine stand-in, not Unity. Cameras, screen,
// renderers, materials, meshes, lights and texts keep their data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }


    /// <summary>A camera: projection from its transform, field of view and the screen size. Draws nothing.</summary>
    public sealed class Camera : Behaviour
    {
        float aspectOverride = -1f;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Live<Camera>.All)
                    if (c.InScene && c.isActiveAndEnabled && c.CompareTag("MainCamera"))
                        return c;
                return null;
            }
        }

        public float aspect
        {
            get
            {
                if (aspectOverride > 0f)
                    return aspectOverride;
                float h = Screen.height * rect.height;
                return h <= 0f ? 1f : Screen.width * rect.width / h;
            }
            set { aspectOverride = value; }
        }

        bool InScene { get { return !destroyed && gameObject != null && !gameObject.isPrefab && !gameObject.pending; } }

        internal override void OnAddedInternal() { Live<Camera>.All.Add(this); }

        internal override void OnCopied(Component source) { Live<Camera>.All.Add(this); }

        internal override void OnDestroyedInternal() { Live<Camera>.All.Remove(this); }

        // Camera space: x right, y up, z forward from the camera, without the transform's scale.
        Vector3 ToCameraSpace(Vector3 world)
        {
            return Quaternion.Inverse(transform.rotation) * (world - transform.position);
        }

        Vector2 HalfExtents(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = ToCameraSpace(position);
            Vector2 half = HalfExtents(orthographic ? 1f : local.z);
            return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float vx = (position.x / Screen.width - rect.x) / rect.width;
            float vy = (position.y / Screen.height - rect.y) / rect.height;
            Vector2 half = HalfExtents(1f);
            float x = (vx - 0.5f) * 2f * half.x;
            float y = (vy - 0.5f) * 2f * half.y;
            Quaternion rot = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + rot * new Vector3(x, y, nearClipPlane), rot * Vector3.forward);
            Vector3 dir = new Vector3(x, y, 1f);
            return new Ray(transform.position + rot * (dir * nearClipPlane), rot * dir);
        }
    }

    public static class Screen
    {
        static int w = 1280;
        static int h = 720;

        static Screen()
        {
            World.Reset += () =>
            {
                w = 1280;
                h = 720;
                fullScreen = true;
                lockCursor = false;
            };
        }

        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen { get; set; } = true;

        public static bool lockCursor
        {
            get { return Cursor.lockState == CursorLockMode.Locked; }
            set
            {
                Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None;
                Cursor.visible = !value;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The new size applies at once in this stub, while Unity applies a resolution change
            // only after the current frame finishes.
            w = width;
            h = height;
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        static Cursor()
        {
            World.Reset += () =>
            {
                visible = true;
                lockState = CursorLockMode.None;
            };
        }

        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        static int level = 3;

        static QualitySettings()
        {
            World.Reset += () =>
            {
                level = 3;
                antiAliasing = 0;
                vSyncCount = 1;
            };
        }

        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() { return level; }
    }

    public static class RenderSettings
    {
        static RenderSettings()
        {
            World.Reset += () =>
            {
                ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
                skybox = null;
            };
        }

        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox { get; set; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader() { }

        /// <summary>Every name is found: the same Shader object is returned for the same name.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            // Any non-null name gets a shader in this stub, made on first request and cached in
            // the static dictionary, unlike Unity, where a name that matches no shader gives null.
            if (!shaders.TryGetValue(name, out Shader s))
                shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>A material: a shader and named colour, float and texture properties.</summary>
    public class Material : Object
    {
        [Serializable]
        sealed class Property
        {
            public string name;
            public Color color;
            public float number;
            public Texture texture;
            public Vector2 offset;
            public Vector2 scale = new Vector2(1f, 1f);
        }

        List<Property> properties = new List<Property>();
        internal Renderer owner;

        public Shader shader { get; set; }

        Material() { }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            CopyPropertiesFromMaterial(source);
        }

        Property Find(string propertyName)
        {
            foreach (Property p in properties)
                if (p.name == propertyName)
                    return p;
            return null;
        }

        Property Get(string propertyName)
        {
            Property p = Find(propertyName);
            if (p == null)
            {
                p = new Property { name = propertyName, color = propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f) };
                properties.Add(p);
            }
            return p;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public bool HasProperty(string propertyName)
        {
            // "_Color" and "_MainTex" are always reported as present in this stub, whatever the
            // shader, unlike Unity, where the answer depends on the material's shader.
            return propertyName == "_Color" || propertyName == "_MainTex" || Find(propertyName) != null;
        }

        public Color GetColor(string propertyName)
        {
            Property p = Find(propertyName);
            if (p != null)
                return p.color;
            return propertyName == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string propertyName, Color value) { Get(propertyName).color = value; }

        public float GetFloat(string propertyName)
        {
            Property p = Find(propertyName);
            return p == null ? 0f : p.number;
        }

        public void SetFloat(string propertyName, float value) { Get(propertyName).number = value; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Property p = Find(propertyName);
            return p == null ? Vector2.zero : p.offset;
        }

        public void SetTextureOffset(string propertyName, Vector2 value) { Get(propertyName).offset = value; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            properties = new List<Property>();
            foreach (Property p in mat.properties)
                properties.Add(new Property { name = p.name, color = p.color, number = p.number, texture = p.texture, offset = p.offset, scale = p.scale });
        }
    }

    public class Texture : Object
    {
        protected Texture() { }

        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        int texWidth;
        int texHeight;

        Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mipmap arguments are ignored in this stub, unlike Unity, where they set
        /// how the texture is stored and whether it gets mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            texWidth = width;
            texHeight = height;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public override int width { get { return texWidth; } set { throw new InvalidOperationException("Texture2D width is read-only."); } }
        public override int height { get { return texHeight; } set { throw new InvalidOperationException("Texture2D height is read-only."); } }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < texWidth && y < texHeight)
                pixels[y * texWidth + x] = color;
        }

        /// <summary>
        /// Apply does nothing in this stub, while Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
    }

    /// <summary>Mesh data only: vertices, triangles, normals, uv and bounds.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] vertexData = new Vector3[0];
        int[] triangleData = new int[0];
        Vector3[] normalData = new Vector3[0];
        Vector2[] uvData = new Vector2[0];
        internal MeshFilter owner;

        public Mesh() { }

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])vertexData.Clone(); }
            set
            {
                vertexData = value == null ? new Vector3[0] : (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        public int[] triangles
        {
            get { return (int[])triangleData.Clone(); }
            set
            {
                triangleData = value == null ? new int[0] : (int[])value.Clone();
                RecalculateBounds();
            }
        }

        public void RecalculateBounds()
        {
            if (vertexData.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var b = new Bounds(vertexData[0], Vector3.zero);
            foreach (Vector3 v in vertexData)
                b.Encapsulate(v);
            bounds = b;
        }

        internal Mesh Copy()
        {
            return new Mesh
            {
                name = name + " Instance",
                vertexData = (Vector3[])vertexData.Clone(),
                triangleData = (int[])triangleData.Clone(),
                normalData = (Vector3[])normalData.Clone(),
                uvData = (Vector2[])uvData.Clone(),
                bounds = bounds,
            };
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh meshData;

        public Mesh sharedMesh { get { return meshData; } set { meshData = value; } }

        /// <summary>The filter's own copy of its shared mesh, made on first use.</summary>
        public Mesh mesh
        {
            get
            {
                if (meshData != null && meshData.owner != this)
                {
                    meshData = meshData.Copy();
                    meshData.owner = this;
                }
                return meshData;
            }
            set { meshData = value; }
        }
    }

    /// <summary>Base of the renderers: enabled flag, shared materials and per-renderer material instances, world bounds.</summary>
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool enabledSelf = true;

        public bool enabled { get { return enabledSelf; } set { enabledSelf = value; } }

        Material Instance(int index)
        {
            Material m = shared[index];
            if (m != null && m.owner != this)
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                m.owner = this;
                shared[index] = m;
            }
            return m;
        }

        public Material sharedMaterial
        {
            get { return shared.Length == 0 ? null : shared[0]; }
            set
            {
                if (shared.Length == 0)
                    shared = new Material[1];
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use (as Unity does).</summary>
        public Material material
        {
            get { return shared.Length == 0 ? null : Instance(0); }
            set { sharedMaterial = value; }
        }

        /// <summary>Copies of this renderer's own material instances, one per slot.</summary>
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                    Instance(i);
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                if (filter != null && filter.sharedMesh != null)
                    return filter.sharedMesh.bounds;
                return new Bounds(Vector3.zero, Vector3.one);
            }
        }

        /// <summary>World axis-aligned box of the mesh bounds (a unit cube when there is no mesh).</summary>
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 min = local.min, max = local.max;
                var b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }

        internal override Bounds LocalBounds
        {
            get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
        }
    }

    /// <summary>A line through its positions; width and colour data only.</summary>
    public sealed class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            points[index] = position;
        }
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public sealed class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
    }

    /// <summary>Legacy screen text; its transform position is in viewport coordinates.</summary>
    public sealed class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit copies nothing in this stub, while Unity draws the source texture into the
        /// destination render texture.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
    }
}
