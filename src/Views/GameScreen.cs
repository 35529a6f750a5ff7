/*
 * Runs one level's play screen. It builds the powerup bar and creates a Game for the chosen world
 * and level. Each frame it eases the progress bar toward the value Game reports through
 * SetProgress and declares a win when the bar is full and no cats remain. It calls game.Update
 * only while no win, tutorial, pending restart or gift animation is holding play. Init must run
 * before Update, because Update and most click handlers use the Game it creates. For world 2
 * levels 1 and 2, a guided gift tutorial walks the player through forceUseGiftState, which the
 * bolt, power and shop clicks advance in a fixed order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LORVARELGame = com.beltelor.LORVARELGame.LORVARELGame;

namespace Views {
	public class GameScreen: BaseScreen {
		dfProgressBar progress;
		
		dfControl catEyes;
		
		/// <summary>
		/// Target the bar is eased toward in Update; the shown progress.Value trails it.
		/// </summary>
		float progressTargetValue;
		
		Game game;
		
		bool paused = false;
		bool won = false;
		bool tut = false;
		bool gift = false;
		/// <summary>
		/// True during the guided gift tutorial; while set, pausing is refused and power, bolt and
		/// shop clicks are filtered by step.
		/// </summary>
		bool forceUseGift = false;
		/// <summary>
		/// Tutorial step: 1 waits for the bolt, 2 waits for the first power panel, 3 lets the bolt
		/// close the bar, 4 waits for the chest, and 5 follows the chest click.
		/// </summary>
		int forceUseGiftState = 0;
		
		/// <summary>
		/// Set by WrongMove; Update clears it and reinitialises the game once a second has passed
		/// since restartingBegin.
		/// </summary>
		bool restarting = false;
		float restartingBegin = 0;
		
		int world;
		int level;

		System.Action onBack;
		
		dfControl pauseScreen;
		dfControl winScreen;
		dfControl tutorialScreen;
		dfControl giftScreen;
		dfSprite tutorialScreenSprite;
		dfSprite muteControl;
		dfControl background;

		/// <summary>
		/// Holds the seven panels, not their icons. Indices 0 to 5 map to Stats.PowerupNames and
		/// index 6 is the shop chest.
		/// </summary>
		List<dfControl> powerSprites = new List<dfControl>();

		TimeInterval interval = new TimeInterval(-1000);
		
		System.Action onNextLevel;
		
		bool powersVisible = false;
		
		dfControl powers;
		
		public GameScreen(): base("GameScreen") {
			BackClick = LocalBackClick;

			catEyes = container.Find("Cat Eyes");
			progress = container.Find<dfProgressBar>("Progress Bar");
			
			pauseScreen = container.Find<dfControl>("Pause Screen");
			winScreen = container.Find<dfControl>("Win Screen");
			giftScreen = container.Find<dfControl>("Gift Screen");
			tutorialScreen = container.Find<dfControl>("Tutorial Screen");
			tutorialScreenSprite = tutorialScreen.Find<dfSprite>("Sprite");

			tutorialScreenSprite.Click += (dfControl control, dfMouseEventArgs @event) => TutClicked();

			background = container.Find("Background");

			background.Opacity = 0;
		
			container.Find<dfControl>("Pause").Click += (dfControl control, dfMouseEventArgs @event) => pauseClick();
			container.Find<dfControl>("Power").Click += (dfControl control, dfMouseEventArgs @event) => BoltClick();
			pauseScreen.Find<dfControl>("Resume").Click += (dfControl control, dfMouseEventArgs @event) => resumeClick();
			pauseScreen.Find<dfControl>("Restart").Click += (dfControl control, dfMouseEventArgs @event) => restartClick();
		
			muteControl = pauseScreen.Find<dfSprite>("Sound");

			muteControl.Click += (dfControl control, dfMouseEventArgs @event) => muteClick();

			pauseScreen.Find<dfControl>("Menu").Click += (dfControl control, dfMouseEventArgs @event) => {
				// The menu can be pressed while paused at timeScale 0, so the pause is ended (time
				// restored, modal popped) before leaving.
				resumeClick();
				onBack();
			};
		
			winScreen.Find("Next").Click += (dfControl control, dfMouseEventArgs @event) => {
				RemoveWinScreen();
				onNextLevel();
			};
		
			winScreen.Find("Restart").Click += (dfControl control, dfMouseEventArgs @event) => {
				RemoveWinScreen();
				restartClick();
			};
		
			winScreen.Find("Menu").Click += (dfControl control, dfMouseEventArgs @event) => {
				RemoveWinScreen();
				onBack();
			};

			powers = container.Find("Powers");
			
			// The first six panels get a powerup icon, a count label and a PowerClick handler; the
			// seventh gets the chest icon that opens the shop.
			for (int i = 0; i < 7; i++) {
				dfPanel panel = powers.Find<dfPanel>("Panel "+(i+1));
				dfSprite icon = panel.AddControl<dfSprite>();
				icon.Atlas = panel.Atlas;
				panel.IsInteractive = false;
				// The index is stored in the name so the shared click lambda can parse it back for
				// PowerClick.
				icon.name = ""+i;
				var resize = icon.gameObject.AddComponent<DfHoverResize>();
				
				icon.Pivot = dfPivotPoint.MiddleCenter;
				if (i!=6) {
					icon.SpriteName = Stats.PowerupNames[i];
					icon.Click += (dfControl control, dfMouseEventArgs @event) => PowerClick(int.Parse(control.name));

					dfControl poweupLabel = ResourceLoader.Instantiate("Views/PowerupLabel", null).GetComponent<dfControl>();
					panel.AddControl(poweupLabel);
					poweupLabel.ZOrder = 1;
					poweupLabel.OnSizeChanged();
					
					resize.audioName = string.Empty;
				} else {
					icon.SpriteName = "chest";
					icon.Size *= 1.2f;
					icon.Click += (dfControl control, dfMouseEventArgs @event) => ShopClick();
				}
				// Icons are scaled against a 200-wide reference panel, so in a panel 100 wide an
				// icon ends at half its size.
				icon.Size *= panel.Width/200f;
				icon.Anchor = dfAnchorStyle.CenterHorizontal | dfAnchorStyle.CenterVertical;
				icon.Anchor = dfAnchorStyle.Top | dfAnchorStyle.Bottom | dfAnchorStyle.Left | dfAnchorStyle.Right | dfAnchorStyle.Proportional;
				
				powerSprites.Add(panel);
			}
		}

		/// <summary>
		/// In the guided tutorial, only a click on index 0 at step 2 gets through, and it advances
		/// to step 3. Otherwise a power starts only when the bar is open, a count above zero is
		/// owned and game.StartPower accepts it. On success the count is decremented and saved, and
		/// the bar is closed through BoltClick.
		/// </summary>
		private void PowerClick(int index) {
			if (forceUseGift) {
				if (forceUseGiftState == 2 && index == 0) {
					forceUseGiftState++;
				}
				else return;
			}
			if (!powersVisible) return;
			var power = Stats.PowerupNames[index];
			if (stats.powerups[power] > 0)
			{
				if (game.StartPower(power))
				{
					Sounds.PlaySound("button clicks/elastic_hair_band_drop_on_table_w2");
					LORVARELGame.instance.analytics.Event("Use powerup", power, nameSuffix);
					stats.powerups[power]--;
					stats.SaveState();
					RefreshPowers();
					BoltClick();
				}
			}
		}
		
		private void ShopClick() {
			if (forceUseGift) {
				if (forceUseGiftState == 4) {
					forceUseGiftState++;
				}
				else return;
			}
			root.StartCoroutine(ShopCoroutine());
		}
		
		/// <summary>
		/// Disables this screen and the main camera, shows the shop and routes back presses to it,
		/// then yields each frame until the shop's close callback sets shopClosed. Afterwards it
		/// restores this screen and its back handler and refreshes the counts, which the shop may
		/// have changed.
		/// </summary>
		IEnumerator ShopCoroutine() {
			var shopClosed = false;
			var shopScreen = Main.sm.GetScreen<ShopScreen>();
			Disable();
			shopScreen.Enable();
			shopScreen.PositionContainer();
			Main.camera.enabled = false;
			shopClosed = false;
			shopScreen.Init(() => shopClosed = true, 0, forceUseGift);
			BackClick = shopScreen.BackClick;
			while (!shopClosed) {
				yield return null;
			}
			Main.camera.enabled = true;
			shopScreen.Disable();
			shopScreen.DeInit();
			Enable();
			BackClick = LocalBackClick;
			RefreshPowers();
		}
		
		/// <summary>
		/// Toggles the power bar. In the guided tutorial, step 1 advances to step 2, step 3 passes
		/// through, and every other step ignores the click.
		/// </summary>
		void BoltClick() {
			if (forceUseGift) {
				if (forceUseGiftState == 1) {
					forceUseGiftState++;
				}
				else if (forceUseGiftState != 3) return;
			}
			
			game.RemoveFinger();
			if (!powersVisible) {
				powersVisible = true;
				
				Go.killAllTweensWithTarget(powers);
				var first = powers.Find("Panel 1");
				var bolt = container.Find("Power");
				// Moving powers to boltCenterX - firstCenterX puts Panel 1's centre x on the
				// bolt's centre x. For example, with Panel 1 centred at 60 and the bolt at 40,
				// powers moves to -20.
				float firstCenterX = first.Position.x+first.Width/2;
				float boltCenterX = bolt.Position.x+bolt.Width/2;
				Go.to(powers, 0.3f, new GoTweenConfig().vector3Prop("Position", new Vector3(boltCenterX-firstCenterX, powers.Position.y, powers.Position.z), false).setEaseType(GoEaseType.CubicIn));
			}
			else {
				PowersHide();
			}
		}
		
		void PowersHide() {
			powersVisible = false;
			
			Go.killAllTweensWithTarget(powers);
			// Hidden means shifted left by the bar's own width.
			Go.to(powers, 0.3f, new GoTweenConfig().vector3Prop("Position", new Vector3(-powers.Width, powers.Position.y, powers.Position.z), false).setEaseType(GoEaseType.CubicIn));
		}
		
		public override void SizeChanged() {
			if (!powersVisible) {
				// A resize while hidden puts the bar 1.2 widths to the left, so it stays out of
				// view at the new width.
				powers.Position = new Vector3(-powers.Width*1.2f, powers.Position.y, powers.Position.z);
			}
		}
		
		private void TutClicked() {
			Go.to(background, 0.5f, new GoTweenConfig().floatProp("Opacity", 0));
			tutorialScreen.gameObject.SetActive(false);
			tut = false;
		}
		
		private void RemoveWinScreen() {
			won = false;
			Time.timeScale = 1f;
			winScreen.enabled = false;
		}

		/// <summary>
		/// Reset runs first to clear flags and overlays left from a previous level. The Game must
		/// exist before gifts start, because GiftCoroutine attaches the finger to game.polygon.
		/// </summary>
		public GameScreen Init(System.Action onBack, int world, int level, System.Action nextLevel) {
			Enable();

			Reset();
			
			this.world = world;
			this.level = level;
			this.onBack = onBack;
			this.onNextLevel = nextLevel;
			
			restarting = false;
			paused = false;
			won = false;
			tut = false;
			
			game = new Game(this, world, level);
			
			string tutName = Stats.GetTutorialName(world, level);
			// A non-empty tutorial name shows that sprite over a dimmed background. The tut flag
			// then keeps game.Update from running until TutClicked dismisses it.
			if (tutName != "") {
				tut = true;
				tutorialScreen.gameObject.SetActive(true);
				tutorialScreenSprite.SpriteName = tutName;
				container.OnSizeChanged();
				background.Opacity = 0.8f;
			}
			
			nameSuffix = world + "-" + level;
			// One GiftCoroutine is started for each entry returned for this level.
			stats.GetGiftName(world, level).each(giftData => Main.root.StartCoroutine(GiftCoroutine(giftData._1, giftData._2)));
			return this;
		}
		
		/// <summary>
		/// Setting gift holds game.Update. The gift overlay shows for two seconds, then the icon
		/// flies to Power Center and shrinks to a tenth of its size over one second. In the guided
		/// case a pointing finger, with a hole following it, is then placed over Power Center and
		/// retargeted as each step is reached: Panel 1 on level 1, or the chest on level 2, which
		/// jumps straight to step 4.
		/// </summary>
		IEnumerator GiftCoroutine(string giftName, int count) {
			forceUseGift = world == 2 && (level == 1 || level == 2);
			forceUseGiftState = 0;
			gift = true;
			
			container.Find<dfLabel>("Gift Count").Text = string.Format("x{0}", count);
			
			giftScreen.enabled = true;
			giftScreen.Opacity = 1;
			
			Main.manager.MergeMaterials = false;
			dfSprite newPowerupIcon = ResourceLoader.Instantiate("Views/Gift", null).GetComponent<dfSprite>();
			container.AddControl(newPowerupIcon);
			newPowerupIcon.SpriteName = giftName;
			newPowerupIcon.Size = newPowerupIcon.SpriteInfo.sizeInPixels;
			newPowerupIcon.OnSizeChanged();
			newPowerupIcon.zindex = 1000;
			
			yield return new WaitForSeconds(2f);
			
			Go.to(giftScreen, 1, new GoTweenConfig().floatProp("Opacity", 0));
			 
			dfControl powerCenter = container.Find("Power Center");
			Go.to(newPowerupIcon, 1, new GoTweenConfig().vector3Prop("Position", powerCenter.Position).setEaseType(GoEaseType.CubicIn));
			Go.to(newPowerupIcon.transform, 1, new GoTweenConfig().scale(0.1f).setEaseType(GoEaseType.CubicIn));
			// Outside the guided case, play resumes as soon as the icon starts flying; in the
			// guided case, gift stays set until the steps are done.
			if (!forceUseGift) gift = false;
			
			yield return new WaitForSeconds(1f);
			
			Object.Destroy(newPowerupIcon.gameObject);
			Main.manager.MergeMaterials = true;
			
			if (forceUseGift) {
				forceUseGiftState = 1;
				// The GUI layer is set on the finger and its first child so both render the same way.
				GameObject fingerObject = ResourceLoader.Instantiate("finger", game.polygon);
				fingerObject.layer = Layer.GUI;
				fingerObject.transform.GetChild(0).gameObject.layer = Layer.GUI;
				fingerObject.transform.localScale *= 0.15f;
				fingerObject.transform.Rotate(Vector3.forward, 50);
				fingerObject.GetComponentInChildren<Animator>().Play("Point");
				var followTarget = fingerObject.AddComponent<FollowTarget>();
				followTarget.target = container.Find<dfControl>("Power Center").gameObject;
				var holeObject = ResourceLoader.Instantiate("hole", null);
				holeObject.AddComponent<FollowTarget>().target = fingerObject;

				while (forceUseGiftState == 1) {
					yield return null;
				}
				
				if (level == 1) {
					followTarget.target = container.Find<dfControl>("Panel 1").gameObject;
					while (forceUseGiftState == 2) {
						yield return null;
					}
				}
				else if (level == 2) {
					followTarget.target = container.Find<dfControl>("Panel 7").gameObject;
					forceUseGiftState = 4;
					while (forceUseGiftState == 4) {
						yield return null;
					}
				}
				
				Object.Destroy(fingerObject);
				Object.Destroy(holeObject);
				
				forceUseGift = false;
				fingerObject = null;
				followTarget = null;
			}
			gift = false;
		}
		
		public void Reset() {
			won = false;
			paused = false;
			tut = false;
			
			powersVisible = false;
			
			gift = false;
			forceUseGift = false;
			
			powers.Position = new Vector3(-powers.Width, powers.Position.y, powers.Position.z); 
			
			catEyes.IsVisible = false;
			Go.killAllTweensWithTarget(background);
			background.Opacity = 0;
			// Both the shown value and the target start at ProgressCalculate(0), which is 0.12, so
			// the bar does not animate down from the previous level.
			progress.Value = ProgressCalculate(0);
			progressTargetValue = ProgressCalculate(0);
			pauseScreen.gameObject.SetActive(false);
			winScreen.enabled = false;
			giftScreen.enabled = false;
			tutorialScreen.gameObject.SetActive(false);

			updateMuteSkin();
		}
		
		/// <summary>
		/// Stops one short of the panel count, so the chest panel, which has no count, is skipped.
		/// A panel is fully opaque only when a count is owned and game.CanPower allows that power;
		/// otherwise it is dimmed to 0.4.
		/// </summary>
		public void RefreshPowers() {
			for (int i = 0; i < powerSprites.Count - 1; i++) {
				var count = stats.powerups[Stats.PowerupNames[i]];
				if (count > 0 && game.CanPower(Stats.PowerupNames[i])) {
					powerSprites[i].Opacity = 1;
				} else {
					powerSprites[i].Opacity = 0.4f;
				}
				powerSprites[i].Find<dfLabel>("Label").Text = count.ToString();
			}
		}

		void updateMuteSkin() {
			muteControl.SpriteName = stats.muted ? "no_sound_button" : "sound_button";
		}

		void muteClick() {
			stats.muted = !stats.muted;
			stats.SaveState();
			updateMuteSkin();
		}

		void restartClick() {
			resumeClick();
			game.Clear();
			game.Init();
		}
		
		/// <summary>
		/// Back does nothing after a win. Otherwise it dismisses the tutorial first, then ends a
		/// pause, and pauses only when neither applies.
		/// </summary>
		void LocalBackClick() {
			if (won) return;
			if (tut) TutClicked();
			else if (paused) resumeClick();
			else pauseClick();
		}
		
		void resumeClick() {
			// The paused guard keeps PopModal paired with the PushModal done in pauseClick.
			if (!paused) return;
			paused = false;
			dfGUIManager.PopModal();
			pauseScreen.gameObject.SetActive(false);
			
			Time.timeScale = 1f;
		}
		
		public void pauseClick() {
			// Pausing is refused during the guided tutorial. timeScale 0 freezes time-based motion
			// until resumeClick sets it back to 1.
			if (forceUseGift) return;
			if (paused) return;
			game.RemoveFinger();
			paused = true;
			
			Time.timeScale = 0f;
			pauseScreen.gameObject.SetActive(true);
			container.OnSizeChanged();
			AspectRatioResizer.RecalculateRecursive(pauseScreen.gameObject);
			dfGUIManager.PushModal(pauseScreen);
		}
		
		public void SetProgress(float portion) {
			progressTargetValue = ProgressCalculate(portion);
		}

		/// <summary>
		/// Maps a portion linearly onto bar values starting at 0.12: a portion of 0 gives 0.12 and
		/// 0.7 gives 0.87. That is the value Update treats as a win once no cats remain.
		/// </summary>
		private float ProgressCalculate(float portion) {
			return (0.87f - 0.12f) * portion / 0.7f + 0.12f;
		}
		
		private void Win() {
			// The won guard stops Update from repeating the win every frame while the bar stays
			// full. The interstitial delay drops to zero when sound is muted.
			if (won) return;
			won = true;
			game.RemoveFinger();

			Sounds.PlaySound("win loose/wind_chimes_2");
			float delay = Stats.interstitialDelay;
			if (stats.muted) delay = 0;
			Main.root.StartCoroutine(InterstitialCoroutine(delay));

			int stars;
			int maxCoins;
			int maxSlices;
			stats.LevelComplete(world, level, game.cuts, out stars, out maxSlices, out maxCoins);

			winScreen.enabled = true;
			AspectRatioResizer.RecalculateRecursive(winScreen.gameObject);

			winScreen.Find<dfLabel>("Coins").Text = maxCoins.ToString();
			winScreen.Find<dfLabel>("Slice count").Text = game.cuts.ToString();
			
			dfLabel maxSlicesLabel = winScreen.Find<dfLabel>("Max Slices");
			
			// With 3 stars the slice target is hidden. Otherwise the label reads "For 3 stars: 1
			// Slice" when maxSlices is 1 and adds an s for any other count.
			if (stars == 3) {
				maxSlicesLabel.enabled = false;
			} else {
				maxSlicesLabel.enabled = true;
				maxSlicesLabel.Text = string.Format("For 3 stars: {0} Slice{1}", maxSlices, maxSlices == 1 ? "" : "s"); 
			}
			
			// Unearned stars are dimmed to 0.1 and earned ones get sparks. For example, with 2
			// stars only Star 3 is dimmed.
			for (int i = 1; i <= 3; i++) {
				var star = winScreen.Find("Star " + i);
				if (stars < i) {
					star.Opacity = 0.1f;
				} else {
					star.Opacity = 1f;
					var sparks = ResourceLoader.Instantiate("Sparks", star.gameObject);
					sparks.transform.localPosition = Vector3.zero;
				}
			}
				
			background.Opacity = 0;
			Go.to(background, 0.5f, new GoTweenConfig().floatProp("Opacity", 0.8f));
		}

		/// <summary>
		/// Waits for the delay, then shows the rating prompt; its callback requests an interstitial
		/// only when stats.adFree is false.
		/// </summary>
		IEnumerator InterstitialCoroutine(float delay) {
			yield return new WaitForSeconds(delay);
			RateMyApp.showRate(() => {
				if (!stats.adFree) {
					LORVARELGame.instance.ads.onSuccess(ads => ads.showInterstitial());
				}
			});
		}
		
		public override void Update() {
			// Lerp with deltaTime*10 closes a share of the gap each frame; at 100 frames per
			// second that share is 0.1. The 0.0001 threshold stops the easing once the bar is
			// close enough.
			if (Mathf.Abs(progressTargetValue - progress.Value) > 0.0001) {
				progress.Value = Mathf.Lerp(progress.Value, progressTargetValue, Time.deltaTime*10);
			}

			catEyes.IsVisible = game.catsLeft != 0;

			if (progress.Value >= 0.87 && game.catsLeft == 0) {
				Win();
			}
			if (!won && !tut && !restarting && !gift) game.Update();
			
			if (restarting && Time.time-restartingBegin >= 1f) {
				restarting = false;
				game.Clear();
				game.Init();
			}

			// Power panel states are refreshed on a 0.1 interval rather than every frame.
			if (interval.ExecuteIfPassed(0.1f)) {
				RefreshPowers();
			}
		}

		public override void DeInit() {
			game.Clear();
		}
		
		/// <summary>
		/// Instead of restarting at once, this schedules a restart for one second later. Update
		/// performs it and holds game.Update in the meantime.
		/// </summary>
		public void WrongMove() {
			game.RemoveFinger();
			restartingBegin = Time.time;
			restarting = true;
		}
	}
}
