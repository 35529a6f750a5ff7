using UnityEngine;

/// <summary>
/// Keeps this object at the target's position, after the target has moved in its frame.
/// </summary>
public class FollowTarget : MonoBehaviour {
	public GameObject target;

	void LateUpdate() {
		if (target) transform.position = target.transform.position;
	}
}
