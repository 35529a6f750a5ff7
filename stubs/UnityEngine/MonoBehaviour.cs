// Stand-in for the Unity engine: MonoBehaviour (messages by reflection) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class MonoBehaviour : Behaviour {
    internal bool awoken, started, running;

    internal void ResetState() { awoken = started = running = false; }

    // Awake once the object is first active; OnEnable/OnDisable as enabled-and-active changes.
    internal void Sync() {
      var go = gameObject;
      if (go.asset || destroyed) return;
      if (go.live && !awoken) { awoken = true; Send("Awake"); }
      bool r = awoken && enabled && go.live && !destroyed;
      if (r != running) { running = r; Send(r ? "OnEnable" : "OnDisable"); }
    }

    internal void Teardown() {
      if (running) { running = false; Send("OnDisable"); }
      if (awoken) Send("OnDestroy");
      StopAllCoroutines();
    }

    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    static MethodInfo Method(Type t, string name) {
      if (methods.TryGetValue((t, name), out var m)) return m;
      for (var k = t; m == null && k != typeof(MonoBehaviour); k = k.BaseType)
        m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
      return methods[(t, name)] = m;
    }

    // Exceptions a message throws are logged and the frame goes on, as in Unity.
    internal void Send(string name, object arg = null) {
      var m = Method(GetType(), name);
      if (m == null) return;
      try { m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
      catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }

    // Sends a message to every running script; frame messages (start) call a due Start first.
    internal static void Broadcast(string message, object arg = null, bool start = true) {
      foreach (var g in GameObject.scene.ToArray())
        foreach (var c in g.components.ToArray())
          if (c is MonoBehaviour b && b.running) {
            if (!b.started && start) { b.started = true; b.Send("Start"); if (!b.running) continue; }
            b.Send(message, arg);
          }
    }

    public Coroutine StartCoroutine(IEnumerator routine) {
      if (!gameObject.live) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
      var c = new Coroutine { owner = this };
      c.stack.Push(routine);
      Coroutine.all.Add(c);
      c.Step();
      return c;
    }
    public void StopAllCoroutines() { foreach (var c in Coroutine.all) if (ReferenceEquals(c.owner, this)) c.done = true; }
  }

  public class YieldInstruction { }
  public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
  public sealed class WaitForFixedUpdate : YieldInstruction { }

  public sealed class Coroutine : YieldInstruction {
    internal static readonly List<Coroutine> all = new List<Coroutine>();
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    object wait; // null (next frame), double (resume at scaled time), WaitForFixedUpdate, Coroutine or WWW
    int frame;

    // Runs until the next yield; a yielded IEnumerator runs nested at once.
    internal void Step() {
      while (!done) {
        var e = stack.Peek();
        bool more;
        try { more = e.MoveNext(); } catch (Exception ex) { Debug.LogException(ex); done = true; return; }
        if (!more) { stack.Pop(); if (stack.Count == 0) done = true; continue; }
        var y = e.Current;
        if (y is IEnumerator n) { stack.Push(n); continue; }
        wait = y is WaitForSeconds w ? Time.now + w.seconds : y;
        frame = Time.frameCount;
        return;
      }
    }

    // A new scene restarts the clock: a kept coroutine's wait is moved along with it.
    internal void Rebase(double now) { if (wait is double at) wait = at - now; frame = -1; }

    bool Ready(bool fixedStep) {
      if (done || owner.destroyed) return false;
      if (wait is WaitForFixedUpdate) return fixedStep;
      if (fixedStep || frame == Time.frameCount) return false; // resumes on a later frame
      return wait switch { double at => Time.now >= at - 1e-6, Coroutine c => c.done, WWW w => w.isDone, _ => true };
    }

    // Resumes each coroutine whose wait is over (the ones started during this pass wait for the next).
    internal static void Run(bool fixedStep) {
      foreach (var c in all.ToArray()) if (c.Ready(fixedStep)) c.Step();
      all.RemoveAll(c => c.done);
    }
  }
}
