using UnityEngine;

/// <summary>
/// Sound effects and looping music through AudioSources on a hidden object made on first use.
/// Nothing is heard while stats.muted, checked every frame.
/// </summary>
public class Sounds : MonoBehaviour {
	static Sounds instance;
	AudioSource effects, music;
	string musicPath;
	Stats stats;

	static Sounds Get() {
		if (!instance) {
			var go = new GameObject("Sounds");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<Sounds>();
		}
		return instance;
	}

	void Awake() {
		stats = ModelLocator.GetModelInstance<Stats>();
		effects = gameObject.AddComponent<AudioSource>();
		music = gameObject.AddComponent<AudioSource>();
		music.loop = true;
		Update();
	}

	void Update() {
		effects.mute = music.mute = stats.muted;
	}

	public static void PlaySound(string path) {
		var s = Get();
		s.Update(); // a muted source plays nothing
		s.effects.PlayOneShot(Resources.Load<AudioClip>(path));
	}

	/// <summary>
	/// The music already playing goes on; another one replaces it.
	/// </summary>
	public static void PlayInBackground(string path, float volume) {
		var s = Get();
		s.Update();
		s.music.volume = volume;
		if (s.musicPath == path && s.music.isPlaying) return;
		s.musicPath = path;
		s.music.clip = Resources.Load<AudioClip>(path);
		s.music.Play();
	}
}
