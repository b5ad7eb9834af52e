// Stand-in for UnityEngine: Renderer family, MeshFilter and Mesh (geometry and materials held, nothing drawn)
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool _enabled = true;
        Material[] _shared = new Material[0];

        public bool enabled { get { return _enabled; } set { _enabled = value; } }

        public Material sharedMaterial
        {
            get { return _shared.Length > 0 ? _shared[0] : null; }
            set
            {
                var m = _shared.Length > 0 ? (Material[])_shared.Clone() : new Material[1];
                m[0] = value;
                _shared = m;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])_shared.Clone(); }
            set { _shared = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // A material handed out by material/materials is this renderer's own copy, made on first use.
        public Material material
        {
            get
            {
                if (_shared.Length == 0) _shared = new[] { new Material((Shader)null) };
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                var r = new Material[_shared.Length];
                for (int i = 0; i < r.Length; i++) r[i] = Instance(i);
                return r;
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int i)
        {
            Material m = _shared[i];
            if (m == null || m.owner == this) return m;
            var copy = new Material(m) { owner = this };
            copy.name = m.name + " (Instance)";
            var s = (Material[])_shared.Clone();
            s[i] = copy;
            _shared = s;
            return copy;
        }

        public Bounds bounds
        {
            get
            {
                MeshFilter mf = GetComponent<MeshFilter>();
                // With no MeshFilter mesh, as on a LineRenderer or TrailRenderer, this stub gives
                // a zero-size box at the transform's position, whereas Unity's bounds for those
                // cover the drawn line or trail.
                Bounds local = mf != null && mf.sharedMesh != null ? mf.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                Vector3 c = local.center, e = local.extents;
                var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> _positions = new List<Vector3> { Vector3.zero, Vector3.zero };
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount { get { return _positions.Count; } }

        public void SetVertexCount(int count)
        {
            while (_positions.Count > count) _positions.RemoveAt(_positions.Count - 1);
            while (_positions.Count < count) _positions.Add(Vector3.zero);
        }
        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) { return _positions[index]; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class MeshFilter : Component
    {
        Mesh _shared;
        bool _instanced;

        public Mesh sharedMesh
        {
            get { return _shared; }
            set { _shared = value; _instanced = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (_shared == null) { _shared = new Mesh(); _instanced = true; }
                if (!_instanced) { _shared = Instantiate(_shared); _instanced = true; }
                return _shared;
            }
            set { sharedMesh = value; }
        }
    }

    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];
        int[] _triangles = new int[0];

        public Bounds bounds { get; set; }
        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public int vertexCount { get { return _vertices.Length; } }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (Vector3 v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[_vertices.Length];
            for (int i = 0; i + 2 < _triangles.Length; i += 3)
            {
                int a = _triangles[i], b = _triangles[i + 1], c = _triangles[i + 2];
                Vector3 f = Vector3.Cross(_vertices[b] - _vertices[a], _vertices[c] - _vertices[a]);
                n[a] += f; n[b] += f; n[c] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            _normals = n;
        }
    }
}
