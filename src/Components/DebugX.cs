using UnityEngine;

public static class DebugX {
	/// <summary>
	/// Draws a cross of the given size in the editor's scene view.
	/// </summary>
	public static void DrawPoint(Vector3 p, Color color, float size, float duration) {
		float h = size / 2;
		Debug.DrawLine(p + new Vector3(-h, -h), p + new Vector3(h, h), color, duration);
		Debug.DrawLine(p + new Vector3(-h, h), p + new Vector3(h, -h), color, duration);
	}
}
