// Stand-in for the Unity engine: Application, RuntimePlatform, PlayerPrefs, WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {
  public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

  public static class Application {
    public static RuntimePlatform platform => StandIn.platform;
    /// <summary>
    /// Fixed false here, while Unity gives true inside the editor.
    /// </summary>
    public static bool isEditor => false;
    public static string streamingAssetsPath => StandIn.streamingAssetsPath;
    /// <summary>
    /// Only records and prints the URL; nothing is opened, unlike Unity, which hands it to the
    /// system.
    /// </summary>
    public static void OpenURL(string url) { StandIn.openedUrls.Add(url); Console.WriteLine("OpenURL: " + url); }
    /// <summary>
    /// The process keeps running: this sets a flag, sends OnApplicationQuit and saves the prefs,
    /// while Unity ends the player.
    /// </summary>
    public static void Quit() { StandIn.quit = true; MonoBehaviour.Broadcast("OnApplicationQuit", null, false); PlayerPrefs.Save(); }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);
    public static event LogCallback logMessageReceived;
    internal static void Log(string text, string stack, LogType type) => logMessageReceived?.Invoke(text, stack, type);
  }

  // Kept in one JSON file under StandIn.dataPath, written by Save (and when the app quits).
  public static class PlayerPrefs {
    static Dictionary<string, string[]> prefs; // key -> [kind i/s, value]
    static string loadedFrom;
    static string FilePath => Path.Combine(StandIn.dataPath, "PlayerPrefs.json");
    static Dictionary<string, string[]> P {
      get {
        if (prefs == null || loadedFrom != FilePath) {
          loadedFrom = FilePath;
          prefs = System.IO.File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(FilePath)) : new Dictionary<string, string[]>();
        }
        return prefs;
      }
    }
    static void Set(string key, string kind, string value) { P[key] = new[] { kind, value }; }
    static string Get(string key, string kind) => P.TryGetValue(key, out var v) && v[0] == kind ? v[1] : null;
    public static void SetInt(string key, int value) => Set(key, "i", value.ToString(CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Set(key, "s", value);
    public static int GetInt(string key, int defaultValue = 0) { var v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
    public static string GetString(string key, string defaultValue = "") => Get(key, "s") ?? defaultValue;
    public static bool HasKey(string key) => P.ContainsKey(key);
    public static void Save() {
      Directory.CreateDirectory(StandIn.dataPath);
      System.IO.File.WriteAllText(FilePath, JsonSerializer.Serialize(P));
    }
  }

  // Done on the first StandIn.Frame after it is made: file:// reads the file, http(s) to this
  // machine is fetched for real, any other host fails at once (no network).
  public class WWW : IDisposable {
    internal static readonly List<WWW> pending = new List<WWW>();
    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    Task<HttpResponseMessage> request;
    public string url { get; }
    public bool isDone { get; private set; }
    public string error { get; private set; }
    public byte[] bytes { get; private set; } = new byte[0];
    public string text => Encoding.UTF8.GetString(bytes);
    public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>(); // keys upper-case

    public WWW(string url) : this(url, null, null) { }
    public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
      this.url = url;
      if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) { Finish("malformed URL"); return; }
      if (uri.IsFile) { pending.Add(this); return; }
      if (!uri.IsLoopback) { Finish("host unreachable (no network)"); return; }
      var msg = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
      if (postData != null) msg.Content = new ByteArrayContent(postData);
      if (headers != null) foreach (var h in headers) if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value)) msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
      request = http.SendAsync(msg);
      pending.Add(this);
    }

    void Finish(string err) { error = err; isDone = true; }

    internal void Complete() {
      try {
        if (request == null) {
          var path = new Uri(url).LocalPath; // the query string is not part of the path
          if (System.IO.File.Exists(path)) bytes = System.IO.File.ReadAllBytes(path); else error = "Couldn't open file " + path;
        } else {
          // Blocks the calling frame until the response comes (up to the 30 s timeout), while
          // Unity's WWW loads in the background over later frames.
          var r = request.Result;
          bytes = r.Content.ReadAsByteArrayAsync().Result;
          foreach (var h in r.Headers.Concat(r.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
          if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
        }
      } catch (Exception e) { error = (e.InnerException ?? e).Message; }
      isDone = true;
    }

    internal static void CompleteAll() {
      var ws = pending.ToArray();
      pending.Clear();
      foreach (var w in ws) w.Complete();
    }

    public void Dispose() { }
  }
}
