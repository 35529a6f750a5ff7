using UnityEngine;

/// <summary>
/// Tells, in game time, when an interval has passed since the last time it did (or since start).
/// </summary>
public class TimeInterval {
	float last, min, max, next;

	public TimeInterval(float start, float min = 0, float max = 0) {
		last = start;
		this.min = min;
		this.max = max;
		next = Random.Range(min, max);
	}

	/// <summary>
	/// Waits a random time between min and max, drawn anew after each time it passes.
	/// </summary>
	public bool ExecuteIfPassed() {
		if (!ExecuteIfPassed(next)) return false;
		next = Random.Range(min, max);
		return true;
	}

	public bool ExecuteIfPassed(float interval) {
		if (Time.time - last < interval) return false;
		last = Time.time;
		return true;
	}
}
