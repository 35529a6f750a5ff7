using UnityEngine;

/// <summary>
/// On a view control: plays audioName when the control is clicked; empty plays nothing.
/// </summary>
public class DfHoverResize : MonoBehaviour {
	public string audioName = "button clicks/click";

	void Awake() {
		var control = GetComponent<dfControl>();
		if (control != null) control.Click += (c, e) => { if (audioName != "") Sounds.PlaySound(audioName); };
	}
}
