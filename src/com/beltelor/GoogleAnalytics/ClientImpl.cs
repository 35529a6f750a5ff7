/*
 * Builds form-encoded measurement-protocol bodies: a fixed prefix made once in the constructor,
 * joined with one hit's own fields by "&", then posted as UTF-8 bytes.
 */
using System;
using System.Text;
using UnityEngine;

namespace com.beltelor.GoogleAnalytics {
  /// <summary>
  /// Sends each call as a Google Analytics measurement-protocol hit. A hit is fire and forget: one
  /// that fails (e.g. no network) is dropped.
  /// </summary>
  public class ClientImpl : Client {
    const string URL = "http://www.google-analytics.com/collect";
    /// <summary>
    /// Protocol version, tracking id, client id and app name and version, already escaped; every
    /// hit body starts with it.
    /// </summary>
    readonly string common;

    public static string randomClientId => Guid.NewGuid().ToString();

    public ClientImpl(string trackingId, string clientId, string applicationName, string applicationVersion) {
      common = "v=1&tid=" + esc(trackingId) + "&cid=" + esc(clientId) +
        "&an=" + esc(applicationName) + "&av=" + esc(applicationVersion);
    }

    /// <summary>
    /// A null label or screen leaves its field out of the body rather than sending it empty.
    /// </summary>
    public void Event(string category, string action, string label = null, string screen = null) =>
      send("t=event&ec=" + esc(category) + "&ea=" + esc(action) +
        (label == null ? "" : "&el=" + esc(label)) + (screen == null ? "" : "&cd=" + esc(screen)));
    public void AppView(string screenName) => send("t=screenview&cd=" + esc(screenName));
    public void SessionStart() => send("t=event&ec=session&ea=start&sc=start");
    public void SessionEnd() => send("t=event&ec=session&ea=end&sc=end");

    /// <summary>
    /// A body makes WWW send a POST; the WWW object is not kept, so no answer is read.
    /// </summary>
    void send(string hit) => new WWW(URL, Encoding.UTF8.GetBytes(common + "&" + hit), null);

    /// <summary>
    /// Null becomes an empty value, and "&amp;" or "=" are percent-encoded ("a&amp;b" gives
    /// "a%26b"), so a value cannot add fields.
    /// </summary>
    static string esc(string s) => Uri.EscapeDataString(s ?? "");
  }
}
