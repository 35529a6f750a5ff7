// Stand-in for the Unity engine: AudioSource, AudioClip, AudioListener (records what would be heard; no sound).
using System.Collections.Generic;

namespace UnityEngine {
  public class AudioClip : Object { }

  public class AudioListener : Behaviour {
    public static bool pause;
  }

  public class AudioSource : Behaviour {
    // Names of the clips played while audible (source not muted, volume above 0, listener not
    // paused), in order; only tests clear it.
    public static List<string> StandInLog = new List<string>();
    public AudioClip clip;
    public float volume = 1;
    public bool loop, mute;
    bool playing;
    // A clip has no length here, so a source plays on.
    public bool isPlaying => playing;

    void Log(AudioClip c, float v) {
      if (c != null && enabled && !mute && v > 0 && volume > 0 && !AudioListener.pause) StandInLog.Add(c.name);
    }
    public void Play() { playing = clip != null; Log(clip, 1); }
    public void PlayOneShot(AudioClip c, float volumeScale = 1) => Log(c, volumeScale);
  }
}
