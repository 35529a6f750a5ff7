using UnityEngine;

/// <summary>
/// On a view control: keeps the width to height ratio it was made with; its height follows its
/// width when recalculated.
/// </summary>
public class AspectRatioResizer : MonoBehaviour {
	float ratio;

	void Awake() {
		var c = GetComponent<dfControl>();
		if (c != null && c.Height > 0) ratio = c.Width / c.Height;
	}

	public static void RecalculateRecursive(GameObject go) {
		foreach (var r in go.GetComponentsInChildren<AspectRatioResizer>()) {
			var c = r.GetComponent<dfControl>();
			if (c != null && r.ratio > 0) c.Height = c.Width / r.ratio;
		}
	}
}
