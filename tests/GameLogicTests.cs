using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Views;
using Xunit;

namespace Tests {
	/// <summary>
	/// Tests in the same xUnit collection never run in parallel, which matters because they share
	/// the static StandIn state and one scene.
	/// </summary>
	[Collection("Scene")]
	public class GameLogicTests {
		static string FreshDir() {
			// The "N" format gives the GUID as 32 hex digits with no dashes, so each call gets its
			// own folder and no test reads another's files.
			var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		static Stats FreshStats() {
			// The path is set before the constructor runs, so the new Stats reads from an empty
			// folder and starts with no saved state.
			StandIn.dataPath = FreshDir();
			return new Stats();
		}

		[Fact]
		public void StarsUnlockTheNextLevelAndWorlds() {
			var stats = FreshStats();
			// A fresh state shows the encoding: 0 is open but unplayed, and -1 is locked. This
			// holds for levels and worlds alike.
			Assert.Equal(0, stats.GetLevelData(1, 1));
			Assert.Equal(-1, stats.GetLevelData(1, 2));
			Assert.Equal(-1, stats.GetWorldStars(2));

			int stars, max, coins;
			// Two slices on 1-1 earn 3 stars, and max reports 2 as the slice count for three
			// stars. Coins start at 0, so the coins won equal the new total.
			stats.LevelComplete(1, 1, 2, out stars, out max, out coins);
			Assert.Equal(3, stars);
			Assert.Equal(2, max);
			Assert.Equal(coins, stats.coins);
			// Completing a level opens only the next one.
			Assert.Equal(0, stats.GetLevelData(1, 2));
			Assert.Equal(-1, stats.GetLevelData(1, 3));

			stats.LevelComplete(1, 2, 4, out stars, out max, out coins);
			Assert.Equal(2, stars);
			stats.LevelComplete(1, 3, 5, out stars, out max, out coins);
			Assert.Equal(1, stars);
			// A worse replay keeps the best slices and its stars.
			stats.LevelComplete(1, 1, 6, out stars, out max, out coins);
			Assert.Equal(1, stars);
			Assert.Equal(2, stats.GetLevelData(1, 1));
			Assert.Equal(3, stats.GetLevelStars(1, 1));
			Assert.Equal(6, stats.GetWorldStars(1));

			// World 2 opens once the total reaches its stars.
			for (int l = 2; l <= 8; l++) stats.LevelComplete(1, l, 1, out stars, out max, out coins);
			Assert.Equal(24, stats.TotalStars());
			Assert.Equal(-1, stats.GetWorldStars(2));
			// Nine slices on 1-9 still earn 1 star, which brings the total to exactly 25 =
			// NeedStars[1]. Reaching the threshold exactly opens world 2 at 0 and its first level
			// only.
			stats.LevelComplete(1, 9, 9, out stars, out max, out coins);
			Assert.Equal(1, stars);
			Assert.Equal(Stats.NeedStars[1], stats.TotalStars());
			Assert.Equal(0, stats.GetWorldStars(2));
			Assert.Equal(-1, stats.GetLevelData(2, 2));
			Assert.Equal(-1, stats.GetWorldStars(3));
		}

		[Fact]
		public void GiftsAreGivenOnceAndPayForTheGuidedPurchase() {
			var stats = FreshStats();
			// Level 1-1 carries no gift.
			Assert.True(stats.GetGiftName(1, 1).isEmpty);

			var gift = stats.GetGiftName(2, 1);
			// The 2-1 gift is the first power-up, and its count (_2) is added to the stock at
			// once. A second call gets nothing, so the gift is given once.
			Assert.Equal(Stats.PowerupNames[0], gift.get._1);
			Assert.Equal(gift.get._2, stats.powerups[Stats.PowerupNames[0]]);
			Assert.True(stats.GetGiftName(2, 1).isEmpty);
			Assert.Equal(gift.get._2, stats.powerups[Stats.PowerupNames[0]]);
			try {
				// ALWAYS_GIFT forces the gift again and doubles the stock. The finally resets it
				// so other tests see the normal rule.
				Settings.ALWAYS_GIFT = true;
				Assert.True(stats.GetGiftName(2, 1).isDefined);
				Assert.Equal(2 * gift.get._2, stats.powerups[Stats.PowerupNames[0]]);
			} finally { Settings.ALWAYS_GIFT = false; }

			// Without coins the purchase is refused and nothing changes.
			Assert.Equal(0, stats.coins);
			// buyPowerup is one-based: index 1 buys PowerupNames[0]. With 0 coins it returns false
			// and leaves coins and stock alone.
			Assert.False(stats.buyPowerup(1));
			Assert.Equal(0, stats.coins);
			Assert.Equal(2 * gift.get._2, stats.powerups[Stats.PowerupNames[0]]);

			// The 2-2 gift pays for exactly one purchase. The second buy is refused and the coins
			// left are below the price.
			Assert.True(stats.GetGiftName(2, 2).isDefined);
			Assert.True(stats.buyPowerup(1));
			Assert.Equal(2 * gift.get._2 + 1, stats.powerups[Stats.PowerupNames[0]]);
			Assert.False(stats.buyPowerup(1));
			Assert.True(stats.coins < Stats.PowerupPrices[0]);
		}

		[Fact]
		public void StateIsSavedAndReadBack() {
			var stats = FreshStats();
			stats.coins = 1234;
			stats.muted = stats.adFree = stats.seenStory = true;
			stats.powerups["cat_bait"] = 7;
			stats.cashUpgrades[Store.Data.COIN_PACKS[1].value] = 2;
			stats.SetLevelData(3, 4, 5);
			stats.GetGiftName(2, 1);
			stats.SaveState();
			// This change comes after SaveState, so the read-back below still sees 1234.
			stats.coins = 1; // not saved

			var dir = StandIn.dataPath;
			StandIn.dataPath = FreshDir();
			// Prefs follow the data path: an empty folder has no "coins" key.
			Assert.False(PlayerPrefs.HasKey("coins"));
			StandIn.dataPath = dir; // the prefs file is read again
			var read = new Stats();
			Assert.Equal(1234, read.coins);
			// usedMoney was never set, so it reads back false.
			Assert.True(read.muted && read.adFree && read.seenStory && !read.usedMoney);
			Assert.Equal(7, read.powerups["cat_bait"]);
			Assert.Equal(2, read.cashUpgrades[Store.Data.COIN_PACKS[1].value]);
			Assert.Equal(5, read.GetLevelData(3, 4));
			// The 2-1 gift taken before saving is recorded, so it is not given again.
			Assert.True(read.GetGiftName(2, 1).isEmpty);

			// Clear wipes the saved state. A later Stats starts at defaults: 0 coins, 3-4 locked,
			// and the 2-1 gift available again.
			read.Clear();
			var cleared = new Stats();
			Assert.Equal(0, cleared.coins);
			Assert.Equal(-1, cleared.GetLevelData(3, 4));
			Assert.True(cleared.GetGiftName(2, 1).isDefined);
		}

		// The level playing on the game screen from cleared stats, as a player test starts, its gift given
		// beforehand and its mice standing still.
		static Game Play(int world, int level) {
			StandIn.dataPath = FreshDir();
			// The stats are cleared in the new folder before the host is built over it.
			ModelLocator.GetModelInstance<Stats>().Clear();
			Example.Host.Build(StandIn.dataPath);
			Main.camera.enabled = true;
			ModelLocator.GetModelInstance<Stats>().GetGiftName(world, level);
			Main.sm.ShowScreen(() => Main.sm.GetScreen<GameScreen>().Init(() => { }, world, level, () => { }));
			var mice = UnityEngine.Object.FindObjectsOfType<Mouse>();
			// With speed 0 the positions read through Mice stay valid while a swipe runs over
			// several frames.
			foreach (var m in mice) m.speed = 0;
			StandIn.Frame();
			// The level must have at least one mouse, and its game field leads to the running
			// Game.
			return mice[0].game;
		}

		static Vector2[] Mice() {
			return UnityEngine.Object.FindObjectsOfType<Mouse>().Select(m => (Vector2)m.transform.localPosition).ToArray();
		}

		// The slab's bounding box: min, max.
		static Vector2[] Bounds(Game game) {
			// These are the collider's outline points in the slab's own coordinates, which are the
			// same frame Swipe and ContainsPoint use.
			var p = game.polygon.GetComponent<EdgeCollider2D>().points;
			return new[] { new Vector2(p.Min(v => v.x), p.Min(v => v.y)), new Vector2(p.Max(v => v.x), p.Max(v => v.y)) };
		}

		// A swipe over the slab, in its coordinates, then the release.
		static void Swipe(Game game, Vector2 from, Vector2 to) {
			// Maps a slab-local point to world space through the slab's transform, then to screen
			// space through the main camera.
			Func<Vector2, Vector3> screen = p => Camera.main.WorldToScreenPoint(game.polygon.transform.TransformPoint(p));
			StandIn.pointer = screen(from);
			StandIn.pointerDown = true;
			StandIn.Frame();
			// The pointer goes down on one frame, then moves over 20 frames at i/20, so the last
			// frame lands exactly on the end point. The release comes on a frame of its own.
			for (int i = 1; i <= 20; i++) {
				StandIn.pointer = screen(Vector2.Lerp(from, to, i / 20f));
				StandIn.Frame();
			}
			StandIn.pointerDown = false;
			StandIn.Frame();
		}

		static void AssertRefused(Game game) {
			// A refusal leaves the area at its start value and no mouse with a Rigidbody2D.
			Assert.Equal(game.startArea, game.curArea);
			Assert.All(UnityEngine.Object.FindObjectsOfType<Mouse>(), m => Assert.True(m.GetComponent<Rigidbody2D>() == null));
		}

		[Fact]
		public void ACutAcrossTheSlabDropsThePieceWithoutTheMouse() {
			var game = Play(1, 1);
			var b = Bounds(game);
			var mouse = Mice()[0];
			// For example, with the mouse at y 0 and the top at 4, the cut runs at y 2 and the
			// probe sits at 3, beyond the cut.
			float y = (b[1].y + mouse.y) / 2, far = (b[1].y + y) / 2;
			Assert.True(game.ContainsPoint(new Vector2((b[0].x + b[1].x) / 2, far)));

			// Starting and ending 0.8 past the sides makes the swipe cross the whole slab.
			Swipe(game, new Vector2(b[0].x - 0.8f, y), new Vector2(b[1].x + 0.8f, y));
			Assert.Equal(1, game.cuts);
			// More than 10% of the area must go. The mouse side stays, and a point just 0.2 below
			// the cut line is still inside.
			Assert.True(game.curArea < game.startArea * 0.9f);
			Assert.True(game.ContainsPoint(mouse));
			Assert.False(game.ContainsPoint(new Vector2((b[0].x + b[1].x) / 2, far)));
			Assert.True(game.ContainsPoint(new Vector2((b[0].x + b[1].x) / 2, y - 0.2f)));
		}

		[Fact]
		public void ACutAcrossAMouseIsRefused() {
			var game = Play(1, 1);
			var b = Bounds(game);
			var mouse = Mice()[0];
			// The log is cleared so any laughter found must come from this swipe.
			AudioSource.StandInLog.Clear();
			Swipe(game, new Vector2(b[0].x - 0.8f, mouse.y), new Vector2(b[1].x + 0.8f, mouse.y));
			AssertRefused(game);
			// The mice laugh, then the level starts again.
			Assert.Contains("cartoon_mouse_laughter_version_2", AudioSource.StandInLog);
			// After 1.5 seconds the level has restarted: exactly one mouse has a Rigidbody2D again
			// and cuts are back to 0.
			Example.Host.Wait(1.5f);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<Mouse>(), m => m.GetComponent<Rigidbody2D>() != null);
			Assert.Equal(0, game.cuts);
		}

		[Fact]
		public void ACutBetweenTwoMiceIsRefused() {
			var game = Play(1, 7);
			game.RemoveFinger(); // the level's hint holds cuts until it goes
			var b = Bounds(game);
			var mice = Mice();
			Assert.Equal(2, mice.Length);
			// A line midway between the two mice of 1-7 would split them, so the cut is refused.
			float y = (mice[0].y + mice[1].y) / 2;
			Swipe(game, new Vector2(b[0].x - 0.8f, y), new Vector2(b[1].x + 0.8f, y));
			AssertRefused(game);
		}

		[Fact]
		public void AnObstacleEndsTheCut() {
			var game = Play(2, 2);
			var b = Bounds(game);
			// x is the midpoint of the first two points of the first collider on the obstacle
			// layer.
			var obstacle = UnityEngine.Object.FindObjectsOfType<EdgeCollider2D>().First(e => e.gameObject.layer == Layer.OBSTACLES).points;
			float x = (obstacle[0].x + obstacle[1].x) / 2;
			// Keeping the mice more than 0.6 from x rules out a refusal caused by a mouse.
			Assert.All(Mice(), m => Assert.True(Mathf.Abs(m.x - x) > 0.6f));

			Swipe(game, new Vector2(x, b[0].y - 0.8f), new Vector2(x, b[1].y + 0.8f));
			Assert.Equal(0, game.cuts);
			Assert.Equal(game.startArea, game.curArea);
			// Unlike a refusal, every mouse keeps its Rigidbody2D.
			Assert.All(UnityEngine.Object.FindObjectsOfType<Mouse>(), m => Assert.True(m.GetComponent<Rigidbody2D>() != null));
		}
	}
}
