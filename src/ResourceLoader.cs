using UnityEngine;

/// <summary>
/// Live copies of prefabs under Resources.
/// </summary>
public static class ResourceLoader {
	/// <summary>
	/// With worldPositionStays false the prefab's own position, rotation and scale become local to
	/// the parent.
	/// </summary>
	public static GameObject Instantiate(string path, GameObject parent = null, bool worldPositionStays = true) {
		var go = Object.Instantiate(Resources.Load<GameObject>(path));
		if (parent != null) go.transform.SetParent(parent.transform, worldPositionStays);
		return go;
	}

	public static GameObject Instantiate(string path, Vector3 position, Quaternion rotation) {
		var go = Instantiate(path);
		go.transform.position = position;
		go.transform.rotation = rotation;
		return go;
	}
}
