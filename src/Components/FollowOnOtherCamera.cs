using UnityEngine;

/// <summary>
/// Keeps this object, drawn by another camera, over the spot where the main camera shows the
/// target; its own depth stays. With no other camera it follows the target's position.
/// </summary>
public class FollowOnOtherCamera : MonoBehaviour {
	public GameObject target;

	void LateUpdate() {
		if (!target) return;
		Camera main = Camera.main, other = null;
		foreach (var c in FindObjectsOfType<Camera>()) {
			if (c != main && c.enabled) other = c;
		}
		if (main == null || other == null) {
			transform.position = target.transform.position;
			return;
		}
		Vector3 screen = main.WorldToScreenPoint(target.transform.position);
		screen.z = other.WorldToScreenPoint(transform.position).z;
		transform.position = other.ScreenToWorldPoint(screen);
	}
}
