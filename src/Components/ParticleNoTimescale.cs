using UnityEngine;

/// <summary>
/// Keeps the particles below it moving in real time while the game is paused (timeScale 0).
/// </summary>
public class ParticleNoTimescale : MonoBehaviour {
	void Update() {
		if (Time.timeScale != 0) return;
		foreach (var ps in GetComponentsInChildren<ParticleSystem>()) {
			ps.Simulate(Time.unscaledDeltaTime, false, false);
		}
	}
}
