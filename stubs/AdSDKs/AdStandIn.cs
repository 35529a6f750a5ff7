// Stand-in helper shared by the ad SDK stand-ins: a hidden behaviour that delivers an SDK callback on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

class AdStandIn : MonoBehaviour {
  static AdStandIn runner;
  static List<Action> queue = new List<Action>();

  // Runs a on the next frame (as a device SDK's message reaches the game later).
  public static void Later(Action a) {
    if (!runner) {
      var go = new GameObject("AdSDK stand-in");
      DontDestroyOnLoad(go);
      runner = go.AddComponent<AdStandIn>();
    }
    queue.Add(a);
  }

  void Update() {
    var now = queue;
    queue = new List<Action>();
    foreach (var a in now) a();
  }
}
