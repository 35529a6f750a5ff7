/*
 * Drives the menus the way a player would. It taps GUI controls by path through Host, then reads
 * labels, sprite names, the current screen and stats. Saved state is checked by building a new
 * Stats that reads the prefs back. Debug settings open by tapping the logo, and GUI_SETTINGS is
 * reset in a finally. Later tests cover batch offers, the dialog queue, remote config, a refused
 * no-ads purchase and library helpers: MaxBy, SyncOtherThreadOp with a thread-backed worker, SetX
 * and OnMouseDownForwarder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Vendor.LORVARELLib.Components.Forwarders;
using Assets.Vendor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELGame;
using Example;
using MoreLinq;
using UnityEngine;
using Xunit;

namespace Tests {
  public class MenuTests : PlayerTest {
    static string Text(string path) { return ((dfLabel) Host.Find(path)).Text; }
    static string Sprite(string path) { return ((dfSprite) Host.Find(path)).SpriteName; }
    /// <summary>
    /// Passes when any label now shown has exactly this text.
    /// </summary>
    static void AssertDialog(string text) { Assert.Contains(text, Host.Shown().OfType<dfLabel>().Select(l => l.Text)); }

    [Fact]
    public void StartScreen_SoundSaved_LinksOpen_LogoTogglesSettings() {
      Assert.Equal("StartScreen", screen);
      // The sound toggle saves at once, so a new Stats already sees the change.
      Assert.True(Host.Tap("Sound"));
      Assert.Equal("no_sound_button", Sprite("Sound"));
      Assert.True(new Stats().muted); // read back from the saved prefs
      Host.Tap("Sound");
      Assert.Equal("sound_button", Sprite("Sound"));
      Assert.False(new Stats().muted);

      Host.Tap("More Games");
      Host.Tap("Rate");
      // StandIn records the URLs it is asked to open, in order.
      Assert.Equal(new[] { "https://example.com/more-games", "https://example.com/rate" }, StandIn.openedUrls);

      // The first logo tap shows the debug buttons and the second hides them. The finally clears
      // GUI_SETTINGS even when an assert fails.
      try {
        Host.Tap("Logo");
        Assert.Contains("Unlock all", StandIn.guiButtons);
        Host.Tap("Logo");
        Assert.Empty(StandIn.guiButtons);
      } finally { Settings.GUI_SETTINGS = false; }
    }

    [Fact]
    public void DebugSettings_UnlockAll_OpensEveryWorld() {
      Host.Tap("Logo");
      Host.Gui("Unlock all");
      Host.Tap("Play");
      for (var w = 1; w <= 6; w++) {
        Assert.Equal("world_select" + w, Sprite("Scroll Panel/" + w + "/Background"));
        // Each world shows 0 of 45 stars, 15 levels × 3, and even 6-15 is open at 0.
        Assert.Equal("0/45", Text("Scroll Panel/" + w + "/Stars"));
      }
      Assert.Equal(0, stats.GetLevelData(6, 15));
    }

    [Fact]
    public void WorldSelect_StarsAndLocks_LockedWorldPurchaseRefused() {
      // Nine levels of world 1 won with 3 stars each: 27 stars open world 2 (25 needed).
      for (var l = 1; l <= 9; l++) stats.LevelComplete(1, l, 2, out _, out _, out _);
      Host.Tap("Play");
      // 9 × 3 = 27 of world 1's 45.
      Assert.Equal("27/45", Text("Scroll Panel/1/Stars"));
      Assert.Equal("world_select2", Sprite("Scroll Panel/2/Background"));
      Assert.Equal("0/45", Text("Scroll Panel/2/Stars"));
      Assert.Equal("world_select3 - locked", Sprite("Scroll Panel/3/Background"));
      // A locked world shows the stars it needs in place of its star count.
      Assert.Equal("55", Text("Scroll Panel/3/Need Stars"));
      Assert.Null(Host.Find("Scroll Panel/3/Stars"));
      Assert.Equal("Total: 27", Text("Total Stars"));

      Host.Tap("Scroll Panel/3");
      AssertDialog("You need 55 stars to unlock world 3.");
      // Buying a locked world goes through billing, which refuses here, so world 3 stays at -1.
      Host.Tap("Yes");
      AssertDialog("Your purchase has failed.\nPlease try again later");
      Assert.Equal(-1, stats.GetWorldStars(3));
    }

    [Fact]
    public void StoryFirstTime_ThenLevelSelect() {
      Host.Tap("Play");
      // The first visit to world 1 shows the story. Back goes on to level select and saves
      // seenStory.
      Host.Tap("Scroll Panel/1");
      Assert.Equal("StoryScreen", screen);
      Assert.Equal("story_1", Sprite("Display"));
      Host.Tap("Back");
      Assert.Equal("LevelSelectScreen", screen);
      Assert.True(new Stats().seenStory); // saved
      Assert.Equal(15, Enumerable.Range(1, 15).Count(l => Text("Levels panel/" + l + "/Text") == l.ToString()));
      // Level 2 is still locked, so the tap leaves the screen unchanged.
      Host.Tap("Levels panel/2");
      Assert.Equal("LevelSelectScreen", screen);
      Host.Tap("Levels panel/1");
      Assert.Equal("GameScreen", screen);
    }

    [Fact]
    public void Shop_BuysPowerupOnlyWithEnoughCoins() {
      Host.Tap("Shop");
      AudioSource.StandInLog.Clear();
      // With no coins the tap only plays its sound and buys nothing.
      Host.Tap("Scroll Panel/1");
      Assert.Equal(new[] { "elastic_hair_band_drop_on_table_w2" }, AudioSource.StandInLog);
      Assert.Equal("x0", Text("Scroll Panel/1/Ammount"));
      Assert.Equal(0, stats.powerups["slow_time"]);

      Host.Back();
      Host.Tap("Logo");
      Host.Gui("10000 coins");
      Host.Tap("Shop");
      Assert.Equal("10000", Text("Current coins"));
      Host.Tap("Scroll Panel/1");
      // slow_time costs 100 here: 10000 − 100 = 9900.
      Assert.Equal(9900, stats.coins);
      Assert.Equal(1, stats.powerups["slow_time"]);
      Assert.Equal("x1", Text("Scroll Panel/1/Ammount"));
      Assert.Equal("9900", Text("Current coins"));
    }

    [Fact]
    public void Shop_CoinPackRefused_VideoGivesConfiguredCoins() {
      Host.Tap("Shop");
      // Coin packs go through billing, which refuses them.
      Host.Tap("Scroll Panel/7");
      AssertDialog("Your purchase has failed.\nPlease try again later");
      Assert.Equal(0, stats.coins);
      Host.Back();

      // game.video-reward is 25, 20 in the override for country "--" (no geocoding here).
      Assert.Equal("20 coins", Text("Scroll Panel/11/Title"));
      // The video reward is credited at once.
      Host.Tap("Scroll Panel/11");
      Assert.Equal(20, stats.coins);
      Assert.Equal("20", Text("Current coins"));
    }

    [Fact]
    public void Exit_BackKeyOnStart_BackReturns_YesQuits() {
      // Back on the start screen opens Exit, and Back there returns. Yes on Exit quits.
      Host.Back();
      Assert.Equal("ExitScreen", screen);
      Host.Back();
      Assert.Equal("StartScreen", screen);
      Host.Back();
      Host.Tap("Yes");
      Assert.True(StandIn.quit);
    }

    [Fact]
    public void BatchOffers_GrantItems_ShowPopups() {
      // Traced: SEND_MOUSE_OUT × 2 plus ALL_ITEMS × 3 gives send_mouse_out 5 and every other
      // power-up 3.
      Batch.StandIn.Deliver(new Batch.Offer("one", new List<Batch.Resource> { new Batch.Resource("SEND_MOUSE_OUT", 2) },
        new Dictionary<string, string> { { "Text", "Two mice out" } }));
      Batch.StandIn.Deliver(new Batch.Offer("all", new List<Batch.Resource> { new Batch.Resource("ALL_ITEMS", 3) },
        new Dictionary<string, string> { { "Text", "All for you" } }));
      Host.Wait(0.5f);
      Assert.Equal(5, stats.powerups["send_mouse_out"]);
      Assert.All(Stats.PowerupNames.Where(p => p != "send_mouse_out"), p => Assert.Equal(3, stats.powerups[p]));
      Assert.Equal("Two mice out", Text("BatchGiftOneItem(Clone)/Text"));
      Assert.Equal("x2", Text("BatchGiftOneItem(Clone)/Ammount"));
      Assert.Equal("send_mouse_out", Sprite("BatchGiftOneItem(Clone)/Icon"));
      // The second popup waits for the first to close.
      Assert.Null(Host.Find("BatchGiftAllItems(Clone)/Text"));
      // Closing the first popup shows the second.
      Host.Back();
      Assert.Equal("All for you", Text("BatchGiftAllItems(Clone)/Text"));
      Host.Back();

      // A dialog closed with Yes, custom or plain, opens the one queued behind it.
      var yes = 0;
      global::Main.sm.currentScreen.CustomDialogBox("DialogWithRestore", () => yes++);
      global::Main.sm.currentScreen.DialogBox("Do you like the game?", () => yes++);
      var last = global::Main.sm.currentScreen.CustomDialogBox("BatchGiftAllItems");
      // Yes on the first dialog runs its callback and shows the next one. The second Yes completes
      // the third dialog's future, and yes counts both callbacks.
      Host.Tap("Yes");
      AssertDialog("Do you like the game?");
      Host.Tap("Yes");
      Assert.True(last.pureValue.isDefined);
      Assert.Equal(2, yes);
    }

    [Fact]
    public void RemoteConfig_GameSeedTakesEffect() {
      // config.json has "game.seed": false, the code's default is true.
      var seed = Settings.SEED;
      // SEED is saved and restored so rebuilding the host leaves no trace for other tests.
      try {
        Settings.SEED = true;
        // Rebuilding reloads the config, which turns SEED off.
        Host.Build(StandIn.dataPath);
        Assert.False(Settings.SEED);
        Assert.Equal(Screen.width - 200 - 20, global::Main.root.Find("Rate").RelativePosition.x); // game.GUI: Rate 20 from the right
      } finally { Settings.SEED = seed; }
    }

    [Fact]
    public void NoAdsPurchase_RefusedByBilling_AdsStayOn() {
      var game = LORVARELGame.instance;
      // purchaseNoAds returns true when it starts the purchase. After billing refuses, ads stay
      // on.
      Assert.True(game.purchaseNoAds("StartScreen"));
      Host.Wait(1);
      Assert.True(game.adsShown);
    }

    class Worker : OtherThreadExecutor<int> {
      public Exception error;
      public int value = 42, delayMs;
      public void execute(Act<int> onSuccess, Act<Exception> onError) {
        // The fields are copied to locals before the thread starts, so later changes to the worker
        // do not affect a thread already running.
        var (error, value, delayMs) = (this.error, this.value, this.delayMs);
        new Thread(() => { Thread.Sleep(delayMs); if (error != null) onError(error); else onSuccess(value); }).Start();
      }
    }

    [Fact]
    public void LibraryCalls() {
      Assert.Equal("ccc", MoreEnumerable.MaxBy(new[] { "a", "ccc", "bb", "ddd" }, s => s.Length));

      // The default worker answers 42.
      Assert.Equal(42, new SyncOtherThreadOp<int>(new Worker()).execute());
      var worker = new Worker { error = new InvalidOperationException() };
      // A limit of 400 is exceeded by the 500 ms delay below and not by the 250 ms one.
      var op = new SyncOtherThreadOp<int>(worker, 400);
      Assert.Throws<InvalidOperationException>(() => op.execute());
      worker.error = null;
      Assert.Equal(42, op.execute());
      // A call that outlasts its timeout fails, and its late answer doesn't end the next call.
      worker.value = 1; worker.delayMs = 500;
      Assert.Throws<TimeoutException>(() => op.execute());
      // The late 1 from the timed-out call arrives while this call waits, yet the call still
      // returns 42.
      worker.value = 42; worker.delayMs = 250;
      Assert.Equal(42, op.execute());

      // Taps fail while disabled. enable, given the token from disable, brings the controls back.
      var off = DFGuiUtil.disable();
      Assert.False(Host.Tap("Play"));
      DFGuiUtil.enable(off);
      Assert.NotNull(Host.Find("Play"));

      var parent = new GameObject("parent");
      parent.transform.position = new Vector3(1, 2, 3);
      var child = new GameObject("child");
      child.transform.SetParent(parent.transform, false);
      // SetX sets the world x. With the parent at x 1, the local x is −3.
      child.transform.SetX(-2);
      Assert.Equal(new Vector3(-2, 2, 3), child.transform.position);
      Assert.Equal(-3, child.transform.localPosition.x);

      // A press over a collider reaches the forwarder's subscribers.
      global::Main.camera.enabled = true;
      var target = new GameObject("target");
      target.AddComponent<CircleCollider2D>();
      var pressed = 0;
      target.AddComponent<OnMouseDownForwarder>().onMouseDown.subscribe(_ => pressed++);
      StandIn.pointer = Camera.main.WorldToScreenPoint(Vector3.zero);
      StandIn.pointerDown = true;
      StandIn.Frame();
      StandIn.pointerDown = false;
      StandIn.Frame();
      Assert.Equal(1, pressed);
    }
  }
}
