using System.Diagnostics;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Logger;
using Views;
using Debug = UnityEngine.Debug;

public class Main : UnityEngine.MonoBehaviour {
	static public dfPanel root;
	static public dfPanel rootOverlay;
	static public UnityEngine.GameObject backgroundTable;

	Stats stats;

	static public ScreenManager sm;

	static public UnityEngine.Camera camera;

	static public dfGUIManager manager;
	static public dfLabel overlayText;
	static public TLPIAB.SKUWithPurchase[] fetchedProducts = null;

	void Awake() {
		if (!LORVARELGame.initialized) {
			LORVARELGame.setup(new Config.BatchCfg.SetupCallbacks(
				batch => {
					batch.Push.GCMSenderID = "YOUR_GCM_SENDER_ID";
					batch.Unlock.RedeemAutomaticOffer += (offer) => { ASync.NextFrame(() => BatchRedeemAutomaticOffer(offer)); };
					batch.Unlock.RedeemURLSuccess += (code, offer) => { ASync.NextFrame(() => BatchRedeemAutomaticOffer(offer)); };
				},
				batch => {
					batch.Push.RegisterForRemoteNotifications();
					batch.Push.DismissNotifications();
				}
			));
		}
		var g = LORVARELGame.instance;

		RateMyApp.init();
	}

	void Start() {
		UnityEngine.Input.simulateMouseWithTouches = true;
		camera = UnityEngine.GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>();

		for (int i = 1; i < 10; i++) {
			var go = UnityEngine.GameObject.Find("Testing Root " + i);
			if (go != null) { UnityEngine.Object.Destroy(go); }
		}

		manager = UnityEngine.GameObject.Find("UI Root").GetComponent<dfGUIManager>();
		overlayText = UnityEngine.GameObject.Find("UI Overlay").GetComponentInChildren<dfLabel>();
		overlayText.gameObject.SetActive(false);
		root = manager.gameObject.GetComponentInChildren<dfPanel>();
		root.SizeChanged += (dfControl control, UnityEngine.Vector2 value) => RescaleTable();
		rootOverlay = UnityEngine.GameObject.Find("UI Overlay").GetComponentInChildren<dfPanel>();
		backgroundTable = UnityEngine.GameObject.Find("Table");
		RescaleTable();
		Load();

		ToStart();
	}

	void OnGUI() {
		LORVARELGame.OnGUI();
		if (Settings.GUI_SETTINGS) {
			int pos = 0;
			System.Func<UnityEngine.Rect> rectFunc = () => new UnityEngine.Rect(0, pos++ * 75, 150, 50);

			if (UnityEngine.GUI.Button(rectFunc(), "Seed " + (Settings.SEED ? "ON" : "OFF"))) {
				Settings.SEED = !Settings.SEED;
			}
			if (UnityEngine.GUI.Button(rectFunc(), "Jumper control " + (Settings.JUMPER_CONTROL ? "ON" : "OFF"))) {
				Settings.JUMPER_CONTROL = !Settings.JUMPER_CONTROL;
			}
			if (UnityEngine.GUI.Button(rectFunc(), "Others control " + (Settings.OTHERS_CONTROL ? "ON" : "OFF"))) {
				Settings.OTHERS_CONTROL = !Settings.OTHERS_CONTROL;
			}
			if (UnityEngine.GUI.Button(rectFunc(), "Best scores " + (Settings.BEST_SCORES ? "ON" : "OFF"))) {
				Settings.BEST_SCORES = !Settings.BEST_SCORES;
			}
			if (UnityEngine.GUI.Button(rectFunc(), "Always gift " + (Settings.ALWAYS_GIFT ? "ON" : "OFF"))) {
				Settings.ALWAYS_GIFT = !Settings.ALWAYS_GIFT;
			}
			if (UnityEngine.GUI.Button(rectFunc(), "Unlock all")) {
				stats.UnlockAll();
			}
			if(UnityEngine.GUI.Button(rectFunc(), "Unlock first levels")) {
				stats.UnlockFirst();
			}
			if(UnityEngine.GUI.Button(rectFunc(), "Clear data")) {
				stats.Clear();
			}
			if(UnityEngine.GUI.Button(rectFunc(), "10000 coins")) {
				stats.coins += 10000;
				stats.SaveState();
			}
		}
	}

	static void RescaleTable() {
		var r = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height / (9f / 16f); // current ratio
		r = UnityEngine.Mathf.Max(1f, r);

		backgroundTable.transform.localScale = new UnityEngine.Vector3(7.49f * r, 13.31f * r, 1);
	}

	void Load() {
		stats = ModelLocator.GetModelInstance<Stats>();
		LevelReader lr = ModelLocator.GetModelInstance<LevelReader>();

		sm = new ScreenManager(root);
		sm.AddScreen(new GameScreen());
		sm.AddScreen(new LevelSelectScreen());
		sm.AddScreen(new WorldSelectScreen());
		sm.AddScreen(new StartScreen());
		sm.AddScreen(new StoryScreen());
		sm.AddScreen(new ShopScreen());
		sm.AddScreen(new ExitScreen());
		Helpers.GUIConfig(root);

		var g = LORVARELGame.instance;
		g.configuration.onSuccess(
			cfg => {
				var opt = cfg.underlying.optBool("game.seed");
				opt.each(b => Settings.SEED = b);
				opt = cfg.underlying.optBool("game.jumper-control");
				opt.each(b => Settings.JUMPER_CONTROL = b);
				opt = cfg.underlying.optBool("game.others-control");
				opt.each(b => Settings.OTHERS_CONTROL = b);
				opt = cfg.underlying.optBool("game.adfree");
				opt.each(b => { if (b) {
					stats.adFree = true;
					stats.usedMoney = true;
					stats.SaveState();
				}});
			}
		);

		TLPIAB.init(GeneratedBuildInfo.androidPublicKey, null);
		
		TLPIAB.billingSupported.onSuccess((supported) => { if(supported) RequestProductData(); });

#if !JP		
		Sounds.PlayInBackground("main music/1/Monkeys Spinning Monkeys", 0.7f);
#endif
	}

	void BatchRedeemAutomaticOffer(Batch.Offer offer) {
		UnityEngine.Debug.Log("BatchRedeemAutomaticOffer - offer : " + offer.Reference);
		UnityEngine.Debug.Log("HasBundles: " + offer.HasBundles());
		UnityEngine.Debug.Log("HasFeatures: " + offer.HasFeatures());
		UnityEngine.Debug.Log("HasResources: " + offer.HasResources());

		foreach (Batch.Resource resource in offer.Resources) {
			UnityEngine.Debug.Log(resource.Reference + " " + resource.Quantity + " " + resource.BundleReference);
		}

#region batch testing
		LORVARELGame.instance.analytics.Event("Batch", "offer.Reference", offer.Reference);

		foreach (Batch.Resource resource in offer.Resources) {
			LORVARELGame.instance.analytics.Event("Batch", "Resource", resource.Reference + " " + resource.Quantity + " " + resource.BundleReference);

			if (resource.Reference == "APPGRATIS_ALL_ITEMS") {
				AppgratisPopup(resource.Quantity);
			} else if (resource.Reference == "ALL_ITEMS") {
				if ( offer.AdditionalParameters.ContainsKey("Text") ) {
					var dialogText = offer.AdditionalParameters["Text"];
					AllItemsPopup(resource.Quantity, dialogText);
				} else {
					AllItemsPopup(resource.Quantity, "no", false);
				}
			} else {
				var resourceName = resource.Reference.ToLower();
				var fitName = Stats.PowerupNames.FirstOrDefault( a => a == resourceName );
				if (fitName != null || resourceName == "coins") {
					if (offer.AdditionalParameters.ContainsKey("Text")) {
						var dialogText = offer.AdditionalParameters["Text"];
						OneItemPopup(resourceName, resource.Quantity, dialogText);
					} else {
						OneItemPopup(resourceName, resource.Quantity, "no", false);
					}
				}
			}
		}
#endregion
	}


	void AppgratisPopup(int quantity) {
		foreach (var pName in Stats.PowerupNames) {
			stats.powerups[pName] += quantity;
		}
		stats.SaveState();

		var pc = sm.currentScreen.CustomDialogBox("BatchGiftAllItems");
		pc.onSuccess(panel => {
			panel.Find<dfLabel>("Text").Text = string.Format("Congrats, you unlocked All Items x{0} thanks to AppGratis!", quantity);
		});
	}

	void AllItemsPopup(int quantity, string text, bool showPopup = true) {
		foreach (var pName in Stats.PowerupNames) {
			stats.powerups[pName] += quantity;
		}
		stats.SaveState();
		if ( showPopup ) {
			var pc = sm.currentScreen.CustomDialogBox("BatchGiftAllItems");
			pc.onSuccess(panel => { panel.Find<dfLabel>("Text").Text = text;});
		}
	}

	void OneItemPopup(string name, int quantity, string text, bool showPopup = true) {
		string spriteName;
		if ( name == "coins" ) {
			stats.coins += quantity;
			spriteName = "coin_1000";
		} else {
			stats.powerups[name] += quantity;
			spriteName = name;
		}
		stats.SaveState();

		if ( showPopup ) {
			var pc = sm.currentScreen.CustomDialogBox("BatchGiftOneItem");
			pc.onSuccess(panel => {
				panel.Find<dfLabel>( "Text" ).Text = text;
				panel.Find<dfLabel>("Ammount").Text = "x" + quantity;
				var sprite = panel.Find<dfSprite>( "Icon" );
				sprite.SpriteName = spriteName;
				sprite.Size = sprite.SpriteInfo.sizeInPixels;
			});
		}
	}

	public static void RequestProductData() {
		TLPIAB.querySKUs(Store.Data.ALL_PACKS.Select(pd => pd.id).ToArray()).onSuccess(list => {
			Log.rdebug("Fetched !!!!!!!!!!!!!");
			fetchedProducts = list.ToArray();
		});
	}

	void ToStart() {
		camera.enabled = false;
		StartScreen ss = sm.GetScreen<StartScreen>();
		ss.Init(ToWorldSelect, ToExit, ToShop);
		sm.ShowScreen(ss);
	}

	void ToExit() {
		camera.enabled = false;
		ExitScreen es = sm.GetScreen<ExitScreen>();
		es.Init(UnityEngine.Application.Quit, ToStart);
		sm.ShowScreen(es);
	}

	void ToShop() {
		camera.enabled = false;
		ShopScreen ss = sm.GetScreen<ShopScreen>();
		sm.ShowScreen(() => ss.Init(ToStart));
	}

	void ToWorldSelect() {
		camera.enabled = false;
		WorldSelectScreen wss = sm.GetScreen<WorldSelectScreen>();
		wss.Init(ToStart, ToLevelSelect);
		sm.ShowScreen(wss);
	}

	int world = 1;

	void ToLevelSelect(int world) {
		camera.enabled = true;
		if (world == 1 && !stats.seenStory)
			ToStory();
		else {
			if (stats.GetWorldStars(world) == -1) {
				ShowUnlockWorld(world);
			} else {
				this.world = world;
				LevelSelectScreen lss = sm.GetScreen<LevelSelectScreen>();
				lss.Init(ToWorldSelect, ToStory, world, ToGame);
				sm.ShowScreen(lss);
			}
		}
	}

	void ShowUnlockWorld(int world) {
		LORVARELGame.instance.analytics.Event("World buy", "Need more stars", world.ToString());
		var dialogText = string.Format("You need {0} stars to unlock world {1}.", Stats.NeedStars[world - 1], world);
		sm.currentScreen.CustomDialogBox("DialogWithRestore", () => BuyWorld(world), null).onSuccess(dialog => {
			dialog.Find<dfLabel>("Text").Text = dialogText;
			var showRestore = false;
			var restore = dialog.Find<dfButton>("Restore");
			if (showRestore) {
				restore.Click += (control, @event) => {
					LORVARELGame.instance.analytics.Event("World buy", "Clicked restore", world.ToString());
					OnePF.OpenIAB.restoreTransactions();
					sm.currentScreen.ExecuteBackClick();
				};
				var background = dialog.Find("Darken");
				background.Height = background.Height * 1.2f;
			} else {
				restore.enabled = false;
			}
		});
	}

	void restorePurchase(string name) {
		int world = int.Parse( name.Substring( name.Length - 1 ) );
		LORVARELGame.instance.analytics.Event("World buy", "Restored", world.ToString());
		stats.SetLevelData(world, 1, 0);
		stats.SaveState();
		ToWorldSelect();
	}

	void ToStory() {
		camera.enabled = false;
		sm.ShowScreen(() => sm.GetScreen<StoryScreen>().Init(() => { stats.seenStory = true; stats.SaveState(); ToLevelSelect(1); }));
	}

	void ToGame(int world, int level) {
		camera.enabled = true;
		GameScreen gs = sm.GetScreen<GameScreen>();
		sm.ShowScreen(() => gs.Init(() => ToLevelSelect(world), world, level, () => NextLevel(world, level)));
	}

	void NextLevel(int world, int level) {
		level++;

		if (level <= Stats.LEVELS) {
			GameScreen gs = sm.GetScreen<GameScreen>();
			gs.DeInit();
			gs.Init(() => ToLevelSelect(world), world, level, () => NextLevel(world, level));
			gs.LogView();
		} else {
			ToWorldSelect();
		}
	}

	void Update() {
		if (UnityEngine.Input.GetMouseButtonDown(0)) {
		}

		sm.Update();
	}

	void FixedUpdate() {
		sm.FixedUpdate();
	}

	void BuyWorld(int world) { //main billing logic
		LORVARELGame.instance.analytics.Event("World buy", "Buy click", world.ToString());
		if (fetchedProducts != null) {
			buyClicked( Store.Data.WORLD_PACKS[world - 2] );
		}
	}

	bool makingPurchase = false;
	void buyClicked(Store.Data.ProductDef product) {
		if (makingPurchase) return;
		LORVARELGame.instance.analytics.Event("World buy", "Buy start", product.value.ToString());
		sm.currentScreen.DialogBox("Please wait", null, null, "", "");
		makingPurchase = true;
		TLPIAB.purchased(TLPIAB.purchaseProduct(product.id)).onSuccess(opt => {
			makingPurchase = false;
			sm.currentScreen.dialogNo();
			opt.voidFold(
				() => { sm.currentScreen.DialogBox("Your purchase has failed.\nPlease try again later", null, null, "", "Back", false); },
				purchase => { onProductPurchaseSuccess(product); }
			);
		});
	}

	void onProductPurchaseSuccess(Store.Data.ProductDef product) {
		LORVARELGame.instance.analytics.Event("World buy", "Buy success", product.value.ToString());
		Sounds.PlaySound("coins/c");
		var world = product.value;
		stats.SetLevelData(world, 1, 0);
		stats.SaveState();
		ToWorldSelect();
	}
}
