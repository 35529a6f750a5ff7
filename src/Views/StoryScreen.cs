/*
 * Plays four story slides: each fades in over one second and holds until 2.5 seconds after it
 * started, then fades out over one second. A tap stops the tween and ends the current wait, which
 * skips the fade-out. After the last slide the screen returns through BackClick if it is still the
 * current screen.
 */
using System.Collections;
using UnityEngine;

namespace Views {
public class StoryScreen : BaseScreen {
  dfSprite display;
  float nextResume = 0;
  bool clickedNext = false;

  public StoryScreen () : base ("StoryScreen") {
    display = container.Find<dfSprite>("Display");
    container.Find("Display").Click += (control, mouse) => Next();
  }

  public StoryScreen Init(System.Action onBack) {
    BackClick = onBack;
    root.StartCoroutine(Animation());
    return this;
  }

  void Next() {
    Go.killAllTweensWithTarget(display);
    nextResume = 0;
    clickedNext = true;
  }

  IEnumerator Animation() {
    // The waits compare against Time.time, which does not advance while timeScale is 0.
    Time.timeScale = 1;
    display.Opacity = 0;

    for (int i = 1; i <= 4; i++) {
      display.SpriteName = "story_" + i;
      display.Opacity = 0;
      Go.to(display, 1, new GoTweenConfig().floatProp("Opacity", 1));

      nextResume = Time.time + 2.5f;

      while (Time.time < nextResume) {
        yield return null;
      }

      if (clickedNext) {
        clickedNext = false;
      }
      else {
        display.Opacity = 1;
        Go.to(display, 1, new GoTweenConfig().floatProp("Opacity", 0));

        nextResume = Time.time + 1;

        while (Time.time < nextResume) {
          yield return null;
        }
      }
    }

    if (Main.sm.currentScreen == this) BackClick();
  }
}
}
