// Stand-in for the Unity engine: Camera (orthographic only).
namespace UnityEngine {
  public class Camera : Behaviour {
    public float orthographicSize = 5, nearClipPlane = 0.3f;
    public float aspect => (float)Screen.width / Screen.height;

    // The enabled camera on an active object tagged "MainCamera" or named "Main Camera".
    public static Camera main {
      get {
        foreach (var c in FindObjectsOfType<Camera>()) if (c.enabled && (c.CompareTag("MainCamera") || c.gameObject.name == "Main Camera")) return c;
        return null;
      }
    }

    // Screen pixels (origin bottom-left) to world; z is the distance along the view direction.
    public Vector3 ScreenToWorldPoint(Vector3 p) {
      float h = orthographicSize * 2, w = h * aspect;
      var local = new Vector3((p.x / Screen.width - 0.5f) * w, (p.y / Screen.height - 0.5f) * h, p.z);
      return transform.position + transform.rotation * local;
    }

    public Vector3 WorldToScreenPoint(Vector3 p) {
      float h = orthographicSize * 2, w = h * aspect;
      var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
      return new Vector3((l.x / w + 0.5f) * Screen.width, (l.y / h + 0.5f) * Screen.height, l.z);
    }

    public Ray ScreenPointToRay(Vector3 p) {
      p.z = nearClipPlane;
      return new Ray(ScreenToWorldPoint(p), transform.rotation * Vector3.forward);
    }
  }
}
