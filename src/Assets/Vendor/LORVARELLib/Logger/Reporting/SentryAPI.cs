/*
 * Turns Unity errors into Sentry events: createOnError posts each as JSON over WWW, and
 * createEditorOnError only logs it. Both use message, which builds the event from the log data,
 * the app info and the extra values gathered at that moment, so each event has its own id and
 * timestamps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  /// <summary>Builds ErrorReporter.OnError handlers that send each error as a Sentry event.</summary>
  public static class SentryAPI {
    public struct ApiKeys {
      public readonly string publicKey, secretKey;
    }

    /// <summary>Where events go: the project's store URL and its keys.</summary>
    public class DSN {
      public readonly string reportingUrl;
      public readonly ApiKeys keys;
      /// <summary>
      /// Shows only the URL, so logging a DSN keeps the keys out of the log.
      /// </summary>
      public override string ToString() => "DSN(" + reportingUrl + ")";
    }

    /// <summary>Extra values added to each event, gathered when the event is made.</summary>
    public class ExtraData {
      readonly Act<Act<string, string>> fill;
      /// <summary>
      /// fill is handed a setter and calls it once for each key and value to add.
      /// </summary>
      public ExtraData(Act<Act<string, string>> fill) { this.fill = fill; }

      internal Dictionary<string, string> values() {
        var d = new Dictionary<string, string>();
        // A key set twice keeps its last value; fill runs on every call, so the values reflect the
        // moment of each event.
        fill((k, v) => d[k] = v);
        return d;
      }
    }

    /// <summary>Posts each error to reportingUrl through WWW, without waiting for the answer.</summary>
    public static ErrorReporter.OnError createOnError(
      string loggerName, string reportingUrl, ApiKeys keys, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      return (type, msg, backtrace) => {
        // Built for each error, so the auth header's timestamp is that event's time.
        var headers = new Dictionary<string, string> {
          {"Content-Type", "application/json"},
          {"X-Sentry-Auth",
            "Sentry sentry_version=5, sentry_client=LORVARELLib/1.0, " +
            $"sentry_timestamp={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}, " +
            $"sentry_key={keys.publicKey}, sentry_secret={keys.secretKey}"}
        };
        // The WWW request is started and dropped; its answer and any send failure go unread.
        new WWW(reportingUrl, Encoding.UTF8.GetBytes(message(loggerName, type, msg, backtrace, appInfo, extraData)), headers);
      };
    }

    /// <summary>In the editor an event is only logged, not sent.</summary>
    public static ErrorReporter.OnError createEditorOnError(
      string loggerName, DSN dsn, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      return (type, msg, backtrace) =>
        Debug.Log("Sentry event for " + dsn + ": " + message(loggerName, type, msg, backtrace, appInfo, extraData));
    }

    static string message(
      string loggerName, LogType type, string msg, string backtrace, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      var extra = extraData.values();
      // Set after fill, so it replaces any backtrace key that ExtraData gave.
      extra["backtrace"] = backtrace;
      // level is fatal for an uncaught exception, and error for logged errors and asserts.
      return JsonSerializer.Serialize(new Dictionary<string, object> {
        {"event_id", Guid.NewGuid().ToString("N")},
        {"timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss")},
        {"logger", loggerName},
        {"platform", "csharp"},
        {"level", type == LogType.Exception ? "fatal" : "error"},
        {"message", msg},
        {"release", appInfo.bundleVersion},
        {"tags", new Dictionary<string, string> {
          {"bundle-id", appInfo.bundleIdentifier}, {"product", appInfo.productName}, {"platform", Application.platform.ToString()}
        }},
        {"extra", extra}
      });
    }
  }
}
