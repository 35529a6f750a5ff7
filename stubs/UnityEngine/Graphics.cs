// Stand-in for the Unity engine: Mesh, MeshFilter, Renderer, MeshRenderer, Material, Texture, Animator, ParticleSystem, ParticleEmitter (state only, nothing is drawn).
namespace UnityEngine {
  public class Mesh : Object {
    Vector3[] v = new Vector3[0], n = new Vector3[0];
    int[] t = new int[0];
    // Getters hand out copies, as in Unity.
    public Vector3[] vertices { set => v = (Vector3[])value.Clone(); }
    public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
    public Vector2[] uv { set { } }
    public int[] triangles { set => t = (int[])value.Clone(); }
    public Bounds bounds;
    public void Clear() { v = new Vector3[0]; n = new Vector3[0]; t = new int[0]; }

    // Each vertex gets the normalized sum of the unit normals of the triangles that use it.
    public void RecalculateNormals() {
      var sum = new Vector3[v.Length];
      for (int i = 0; i + 2 < t.Length; i += 3) {
        var f = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).normalized;
        for (int k = 0; k < 3; k++) sum[t[i + k]] += f;
      }
      for (int i = 0; i < sum.Length; i++) sum[i].Normalize();
      n = sum;
    }

    public void RecalculateBounds() {
      bounds = new Bounds(v.Length > 0 ? v[0] : Vector3.zero, Vector3.zero);
      foreach (var p in v) bounds.Encapsulate(p);
    }
  }

  public class MeshFilter : Component {
    public Mesh mesh;
  }

  public class Renderer : Component {
    Material mat;
    // Reading material gives this renderer its own copy the first time, as in Unity.
    public Material material {
      get {
        if (mat == null || mat.owner != this) mat = new Material(mat) { owner = this };
        return mat;
      }
      set => mat = value;
    }
  }

  public class MeshRenderer : Renderer { }

  public class Material : Object {
    internal Renderer owner;
    public Color color = Color.white;
    public Texture mainTexture;
    public Material() { }
    public Material(Material source) {
      if (source == null) return;
      name = source.name; color = source.color; mainTexture = source.mainTexture;
    }
    // Any property id sets the main texture (the code sets just one).
    public void SetTexture(int id, Texture tex) => mainTexture = tex;
  }

  public class Texture : Object { }

  public class Animator : Behaviour {
    public void Play(string stateName) { }
  }

  // Emission switches and simulated time are recorded; no particles exist.
  public class ParticleEmitter : Component {
    public bool emit = true;
  }

  public class ParticleSystem : Component {
    public bool enableEmission = true;
    public float simulatedTime;
    public void Simulate(float t, bool withChildren = true, bool restart = true) => simulatedTime = restart ? t : simulatedTime + t;
  }
}
