/*
 * Every public entry point goes through ensure, so the hidden behaviour exists before a coroutine
 * starts or a subject is handed out. That behaviour drains the main-thread queue once a frame and
 * forwards Unity's pause and quit messages into the two subjects.
 */
using System.Collections;
using System.Threading;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Threads;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  /// <summary>
  /// Runs coroutines and delayed actions on a hidden behaviour, made on first use (and again if
  /// it was destroyed) and kept across scene loads. Its pause and quit messages feed onAppPause
  /// and onAppQuit.
  /// </summary>
  public static class ASync {
    static ASyncBehaviour _behaviour;
    internal static int mainThreadId = -1;
    static readonly Subject<bool> _onAppPause = new Subject<bool>();
    static readonly Subject<Unit> _onAppQuit = new Subject<Unit>();

    public static IObservable<bool> onAppPause { get { ensure(); return _onAppPause; } }
    public static IObservable<Unit> onAppQuit { get { ensure(); return _onAppQuit; } }

    static ASyncBehaviour ensure() {
      // Unity's overloaded bool test is false for a destroyed behaviour as well as for null, so a
      // destroyed behaviour is rebuilt here.
      if (!_behaviour) {
        // Records the thread that builds the behaviour, which Unity requires to be its main
        // thread.
        mainThreadId = Thread.CurrentThread.ManagedThreadId;
        var go = new GameObject("ASync");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _behaviour = go.AddComponent<ASyncBehaviour>();
      }
      return _behaviour;
    }

    public static Coroutine StartCoroutine(IEnumerator routine) => ensure().StartCoroutine(routine);

    public static Coroutine NextFrame(Act action) => StartCoroutine(nextFrame(action));
    static IEnumerator nextFrame(Act action) { yield return null; action(); }

    // Scaled time, like WaitForSeconds.
    public static Coroutine WithDelay(float seconds, Act action) => StartCoroutine(withDelay(seconds, action));
    static IEnumerator withDelay(float seconds, Act action) { yield return new WaitForSeconds(seconds); action(); }

    internal static Coroutine WithUnscaledDelay(float seconds, Act action) {
      return StartCoroutine(withUnscaledDelay(Time.realtimeSinceStartup + seconds, action));
    }
    /// <summary>
    /// Polls realtimeSinceStartup each frame, which ignores Time.timeScale, so the action still
    /// runs while the time scale is zero. Called at real time 10.0 with 2 seconds, it runs on the
    /// first frame at or after 12.0.
    /// </summary>
    static IEnumerator withUnscaledDelay(float until, Act action) {
      while (Time.realtimeSinceStartup < until) yield return null;
      action();
    }

    class ASyncBehaviour : MonoBehaviour {
      void Update() { OnMainThread.runQueued(); }
      void OnApplicationPause(bool paused) { _onAppPause.push(paused); }
      void OnApplicationQuit() { _onAppQuit.push(F.unit); }
    }
  }
}
