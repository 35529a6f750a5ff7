// Stand-in for the Leadbolt AppTracker Android plugin: a module asked for is cached; a loaded one shows, and a frame later its video is watched to the end and it closes.
using System;
using UnityEngine;

public class AppTrackerAndroid : MonoBehaviour {
  public static Action<string> onModuleCachedEvent, onModuleClosedEvent, onModuleLoadedEvent;
  public static Action<string, string, bool> onModuleFailedEvent;
  public static Action<bool> onMediaFinishedEvent;

  public static void startSession(string appKey) { }
  public static void loadModuleToCache(string placement) { raise(onModuleCachedEvent, placement); }

  public static void loadModule(string placement) {
    raise(onModuleLoadedEvent, placement);
    AdStandIn.Later(() => {
      if (placement == "video" && onMediaFinishedEvent != null) onMediaFinishedEvent(true);
      raise(onModuleClosedEvent, placement);
    });
  }

  static void raise(Action<string> e, string placement) { if (e != null) e(placement); }
}
