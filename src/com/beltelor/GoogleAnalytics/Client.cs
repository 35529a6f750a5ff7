/*
 * Declares the analytics calls a client makes (events, screen views, session start and end) and an
 * implementation whose every method ignores its call and returns at once.
 */
namespace com.beltelor.GoogleAnalytics {
  /// <summary>A custom dimension of the hits (marker).</summary>
  public interface IDimension { }

  public interface Client {
    void Event(string category, string action, string label = null, string screen = null);
    void AppView(string screenName);
    void SessionStart();
    void SessionEnd();
  }

  public class ClientNoOpImpl : Client {
    public void Event(string category, string action, string label = null, string screen = null) { }
    public void AppView(string screenName) { }
    public void SessionStart() { }
    public void SessionEnd() { }
  }
}
