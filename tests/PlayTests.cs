using System;
using System.Globalization;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests {
  /// <summary>A level played, won, paused; power-ups; gifts. Each as a player reaches it.</summary>
  public class PlayTests : PlayerTest {
    static Mouse[] Mice { get { return UnityEngine.Object.FindObjectsOfType<Mouse>(); } }
    static Game game { get { return Mice[0].game; } }
    static Vector2[] Slab { get { return game.polygon.GetComponent<EdgeCollider2D>().points; } }
    static float Progress { get { return ((dfProgressBar)Host.Find("Progress Bar")).Value; } }
    static string Text(string path) { return ((dfLabel)Host.Find(path)).Text; }
    static bool Shown(string path) { return Host.Find(path) != null; }

    static void StartLevel(int world, int level) {
      Host.Tap("Play");
      Host.Tap("Scroll Panel/" + world);
      if (screen == "StoryScreen") Host.Tap("Back");
      Assert.True(Host.Tap("Levels panel/" + level));
      Assert.Equal("GameScreen", screen);
    }

    static void DebugSettings(params string[] buttons) {
      Host.Tap("Logo");
      try { foreach (var b in buttons) Host.Gui(b); } finally { Settings.GUI_SETTINGS = false; }
    }

    // Swipes across the slab to cut off a strip on the side of the mouse with the most room: at least
    // 1 unit from the mouse (it walks 1 unit a second and a swipe takes half a second), at most 26% of
    // the start area, so 1-1 takes three or four cuts.
    static void CutStrip() {
      var p = Slab;
      var m = (Vector2)Mice[0].transform.localPosition;
      Vector2 min = new Vector2(p.Min(v => v.x), p.Min(v => v.y)), max = new Vector2(p.Max(v => v.x), p.Max(v => v.y));
      float[] room = { m.x - min.x, max.x - m.x, m.y - min.y, max.y - m.y };
      int side = Array.IndexOf(room, room.Max());
      bool vertical = side < 2;
      float depth = Mathf.Min(room[side] - 1f, 0.26f * game.startArea / (vertical ? max.y - min.y : max.x - min.x));
      float c = side == 0 ? min.x + depth : side == 1 ? max.x - depth : side == 2 ? min.y + depth : max.y - depth;
      Vector2 a = vertical ? new Vector2(c, min.y - 0.8f) : new Vector2(min.x - 0.8f, c);
      Vector2 b = vertical ? new Vector2(c, max.y + 0.8f) : new Vector2(max.x + 0.8f, c);
      Host.Swipe(ToScreen(a), ToScreen(b));
      Host.Wait(1); // the piece flies off, then the bar moves
    }

    static Vector2 ToScreen(Vector2 slab) {
      return Camera.main.WorldToScreenPoint(game.polygon.transform.TransformPoint(slab));
    }

    // A tapped mouse turns, with a squeak.
    static void TapMouse() {
      var at = ToScreen(Mice[0].transform.localPosition);
      Host.Swipe(at, at);
    }

    static int CutUntilWon() {
      for (int i = 0; i < 6 && !Shown("Win Screen/Next"); i++) CutStrip();
      Assert.True(Shown("Win Screen/Next"));
      return game.cuts;
    }

    [Fact]
    public void Level11IsWonBySwipes() {
      StartLevel(1, 1);
      AudioSource.StandInLog.Clear();
      Assert.Equal(5, Slab.Length); // the 1-1 rectangle of levels.svg, closed
      Assert.Equal(0.12f, Progress, 3);
      for (int cuts = 1; !Shown("Win Screen/Next"); cuts++) {
        Assert.True(cuts <= 6, "not won after 6 cuts");
        float area = game.curArea, bar = Progress;
        CutStrip();
        Assert.Equal(cuts, game.cuts);
        Assert.True(game.curArea < area);
        Assert.True(Progress > bar);
        Assert.True(game.ContainsPoint(Mice[0].transform.localPosition));
      }
      Assert.True(game.curArea < 0.3f * game.startArea);
      Assert.Equal(game.cuts.ToString(), Text("Win Screen/Slice count"));
      Assert.Contains("woosh_2", AudioSource.StandInLog);
    }

    [Fact]
    public void AWinShowsStarsAndCoinsIsSavedAndNextPlaysLevel2() {
      StartLevel(1, 1);
      AudioSource.StandInLog.Clear();
      int cuts = CutUntilWon();
      Assert.InRange(cuts, 3, 4); // two stars: 1-1 gives three for 2 slices
      Assert.Contains("wind_chimes_2", AudioSource.StandInLog);
      Assert.Equal(new[] { 1f, 1f, 0.1f }, new[] { 1, 2, 3 }.Select(i => Host.Find("Win Screen/Star " + i).Opacity));
      Assert.Equal("20", Text("Win Screen/Coins"));
      Assert.Equal("For 3 stars: 2 Slices", Text("Win Screen/Max Slices"));
      Assert.True(Shown("Win Screen/Restart") && Shown("Win Screen/Menu"));

      var saved = new Stats(); // read back from the saved prefs
      Assert.Equal(cuts, saved.GetLevelData(1, 1));
      Assert.Equal(2, saved.GetLevelStars(1, 1));
      Assert.Equal(0, saved.GetLevelData(1, 2));
      Assert.Equal(20, saved.coins);

      // After the delay the first win asks no rating (every fifth does) and goes on to the ad.
      Host.Wait(Stats.interstitialDelay);
      Assert.Equal(1, PlayerPrefs.GetInt("rate.calls"));
      Assert.DoesNotContain(Host.Shown(), c => c.name.StartsWith("Dialog"));

      // 1-2's outline mixes absolute and relative points and has decimals, read the same under a
      // decimal comma.
      var culture = CultureInfo.CurrentCulture;
      var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
      comma.NumberFormat.NumberDecimalSeparator = ",";
      comma.NumberFormat.NumberGroupSeparator = ".";
      try {
        CultureInfo.CurrentCulture = comma;
        Assert.True(Host.Tap("Win Screen/Next"));
      } finally { CultureInfo.CurrentCulture = culture; }
      Assert.False(Shown("Win Screen/Next"));
      Assert.Equal(6, Slab.Length); // the 1-2 pentagon
      float w = Slab.Max(v => v.x) - Slab.Min(v => v.x), h = Slab.Max(v => v.y) - Slab.Min(v => v.y);
      Assert.Equal((520 * 560 + 520 * 200 / 2f) / (520 * 760), game.startArea / (w * h), 3);
      Assert.True(game.ContainsPoint(Mice[0].transform.localPosition));
      Assert.Equal(0, game.cuts);
      Assert.Equal("Slice the Cheese!!!", Main.overlayText.Text);
      Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseStopsTimeAndResumesRestartsMutesAndGoesToTheMenu() {
      StartLevel(1, 1);
      CutStrip();
      Assert.Equal(1, game.cuts);
      AudioSource.StandInLog.Clear();
      TapMouse();
      Assert.Contains("mouse_squeak", AudioSource.StandInLog);

      Assert.True(Host.Tap("Pause"));
      Assert.True(Shown("Pause Screen/Resume"));
      Assert.Equal(0f, Time.timeScale);
      Vector2 at = Mice[0].transform.localPosition;
      Host.Wait(1);
      Assert.Equal(at, (Vector2)Mice[0].transform.localPosition);

      Assert.True(Host.Tap("Pause Screen/Sound"));
      Assert.Equal("no_sound_button", ((dfSprite)Host.Find("Pause Screen/Sound")).SpriteName);
      Assert.True(new Stats().muted);
      Assert.True(Host.Tap("Pause Screen/Resume"));
      Assert.False(Shown("Pause Screen/Resume"));
      Assert.Equal(1f, Time.timeScale);
      Host.Wait(0.5f);
      Assert.NotEqual(at, (Vector2)Mice[0].transform.localPosition);
      // Muted, a tapped mouse turns without its squeak.
      AudioSource.StandInLog.Clear();
      TapMouse();
      Assert.DoesNotContain("mouse_squeak", AudioSource.StandInLog);

      Host.Back();
      Assert.True(Shown("Pause Screen/Resume"));
      Assert.Equal(0f, Time.timeScale);
      Host.Back();
      Assert.False(Shown("Pause Screen/Resume"));
      Assert.Equal(1f, Time.timeScale);

      Host.Tap("Pause");
      Assert.True(Host.Tap("Pause Screen/Restart"));
      Assert.False(Shown("Pause Screen/Resume"));
      Assert.Equal(0, game.cuts);
      Assert.Equal(5, Slab.Length);
      Assert.Equal(game.startArea, game.curArea);

      Host.Tap("Pause");
      Assert.True(Host.Tap("Pause Screen/Menu"));
      Assert.Equal("LevelSelectScreen", screen);
      Assert.Equal(1f, Time.timeScale);
      Assert.True(Host.Tap("Levels panel/1"));
      Assert.Equal("GameScreen", screen);
    }

    // Opens the bar, taps the power; true when one of its stock was spent.
    static bool UsePower(int i) {
      var name = Stats.PowerupNames[i];
      int stock = stats.powerups[name];
      Assert.True(Host.Tap("Power"));
      Assert.True(Host.Find("Powers").Position.x >= 0); // the bar slid in
      Assert.True(Host.Tap("Panel " + (i + 1) + "/" + i));
      if (stats.powerups[name] == stock) return false;
      Assert.Equal(stock - 1, stats.powerups[name]);
      Assert.Equal(stock - 1, new Stats().powerups[name]);
      Assert.True(Host.Find("Powers").Position.x < 0); // closed after use
      return true;
    }

    [Fact]
    public void EachPowerUpSpendsOneOnlyWhenTheGameTakesIt() {
      DebugSettings("Unlock all", "10000 coins");
      for (int i = 1; i <= 6; i++) stats.buyPowerup(i); // as bought in the shop
      stats.buyPowerup(3);
      stats.buyPowerup(1);
      stats.SaveState();

      StartLevel(1, 7); // two mice
      Assert.Equal(2, Mice.Length);
      Assert.True(UsePower(2)); // send_mouse_out
      Host.Wait(0.5f);
      Assert.Single(Mice);
      Assert.False(UsePower(2)); // one mouse left: refused, stock kept
      Assert.Equal(1, stats.powerups["send_mouse_out"]);
      Host.Tap("Power"); // closes the bar

      Assert.True(UsePower(0)); // slow_time
      Assert.Equal(0.5f, Mice[0].speedScale);
      Assert.True(UsePower(3)); // change_size
      Assert.True(UsePower(4)); // mouse_bait
      Assert.NotNull(game.mouseToy);
      Host.Wait(3);
      Assert.True(UsePower(1)); // slow_time_extra
      Assert.Equal(0.2f, Mice[0].speedScale);
      // A restart ends the slowdown, so slow time can be used again at once.
      Host.Tap("Pause");
      Host.Tap("Pause Screen/Restart");
      Assert.True(UsePower(0));

      Host.Tap("Pause");
      Host.Tap("Pause Screen/Menu");
      Host.Tap("Back");
      Host.Tap("Scroll Panel/3");
      Assert.True(Host.Tap("Levels panel/1")); // a mouse and a cat
      Host.Tap("Tutorial Screen/Sprite");
      Host.Wait(3); // the level's gift flies to the bolt
      Assert.True(UsePower(5)); // cat_bait
      Assert.NotNull(game.catToy);
    }

    // The guide's finger (the hole follows the finger).
    static string Pointed() {
      var f = UnityEngine.Object.FindObjectsOfType<FollowTarget>().Where(t => t.name.StartsWith("finger")).ToArray();
      return f.Length == 0 ? null : f.Single().target.name;
    }

    static int Holes() { return UnityEngine.Object.FindObjectsOfType<FollowTarget>().Count(t => t.name.StartsWith("hole")); }

    [Fact]
    public void GuidedGiftsOn21And22() {
      DebugSettings("Unlock all");
      StartLevel(2, 1);
      Assert.Equal("x3", Text("Gift Screen/Gift Count"));
      Assert.Equal(3, stats.powerups["slow_time"]);
      Host.Tap("Tutorial Screen/Sprite");
      Host.Wait(3); // the gift flies to the bolt
      Assert.Equal("Power Center", Pointed());
      Host.Tap("Pause"); // held by the guide
      Assert.False(Shown("Pause Screen/Resume"));
      Host.Tap("Power");
      Assert.Equal("Panel 1", Pointed());
      Assert.True(Host.Tap("Panel 1/0"));
      Assert.Equal(2, stats.powerups["slow_time"]);
      Assert.Equal(0.5f, Mice[0].speedScale);
      Assert.True(Host.Find("Powers").Position.x < 0);
      Assert.Null(Pointed());
      Assert.Equal(0, Holes());
      Host.Tap("Pause"); // the guide is over
      Assert.True(Shown("Pause Screen/Resume"));
      Host.Tap("Pause Screen/Menu");

      Assert.True(Host.Tap("Levels panel/2"));
      Assert.Equal("x" + Stats.PowerupPrices[0], Text("Gift Count"));
      Assert.Equal(Stats.PowerupPrices[0], stats.coins);
      Host.Wait(3);
      Host.Tap("Power");
      Assert.Equal("Panel 7", Pointed());
      Assert.True(Host.Tap("Panel 7/6"));
      Assert.Equal(stats.coins.ToString(), Text("Current coins"));
      Host.Tap("Back"); // held until the guided purchase
      Assert.True(Shown("Current coins"));
      AudioSource.StandInLog.Clear();
      Assert.True(Host.Tap("Scroll Panel/1"));
      Assert.Equal(0, stats.coins);
      Assert.Equal(3, stats.powerups["slow_time"]);
      Assert.Contains("c", AudioSource.StandInLog); // the coins sound
      Assert.True(Host.Tap("Back"));
      Assert.False(Shown("Current coins"));
      Assert.Equal(0, Holes());
      Assert.True(Shown("Pause") && Main.camera.enabled);
      Assert.Equal("GameScreen", screen);
    }
  }
}
