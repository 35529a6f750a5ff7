/*
 * Shop screen that lists powerups bought with coins, then cash coin packs, then a free-coins
 * button that plays an incentivized ad. The constructor builds every button once and names each by
 * its 1-based position so click handlers can recover the index. Init refreshes counts, prices and
 * ad labels each time the screen opens. Store purchases and finished ads add coins, save, and call
 * Init(null, -1) to redraw and spark the big coin, while forceBuy runs a guided tutorial tracked
 * by forceBuyState.
 */
using System.Collections;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Views {
public class ShopScreen : BaseScreen {
  /// <summary>
  /// Appended after the powerup icons; all but the last map to COIN_PACKS by position, and the last
  /// becomes the free-coins button.
  /// </summary>
  public static string[] ShopIcons = {
    "coin_1000", "coin_3000", "coin_10000",
    "chest",
    "story_button_big",
  };

  dfScrollPanel panel;
  dfControl freeCoinsButton;
  System.Action onBack;
  int freeCoinsReward = 300;
  bool makingPurchase = false;
  bool forceBuy = false;
  /// <summary>
  /// Tutorial step: 1 waits for powerup 1 to be tapped, 2 waits for Back, 3 means done.
  /// </summary>
  int forceBuyState = 0;
  AdNetwork incentivizedAdNetwork;
  TimeInterval incentivizedCheckInterval;

  public ShopScreen() : base("ShopScreen") {
    panel = container.Find<dfScrollPanel>("Scroll Panel");
    var icons = Stats.PowerupNames.ToList();
    icons.AddRange(ShopIcons);

    BackClick = LocalBackClick;

    for (int i = 1; i <= icons.Count; i++) {
      var control = ResourceLoader.Instantiate("Views/ShopButton").GetComponent<dfControl>();
      control.name = i.ToString();
      panel.AddControl(control);
      control.ZOrder = i;

      var icon = control.Find<dfSprite>("Icon");

      icon.SpriteName = icons[i - 1];
      icon.Size = icon.SpriteInfo.sizeInPixels;

      // These arrays are indexed across every button, so they need one entry per powerup and per
      // shop icon.
      control.Find<dfLabel>("Title").Text = Stats.PowerupTitles[i - 1];
      control.Find<dfLabel>("Description").Text = Stats.PowerupDescriptions[i - 1];

      if (i > Stats.PowerupNames.Length) {
        Object.Destroy(control.Find("Ammount").gameObject);
        Object.Destroy(control.Find("Coin Sprite").gameObject);

        control.Find<dfLabel>("Price").enabled = false;

        if (i == icons.Count) {
          control.Find<dfLabel>("Buy").Text = "FREE";
          control.Find("Ads").enabled = false;
          control.Click += (control2, mouse) => FreeCoins();
          freeCoinsButton = control;
        }
        else {
          // Maps the button to a COIN_PACKS index: with N powerups, button N+1 gives id 0 and N+2
          // gives id 1.
          control.Click += (control2, mouse) => OnBuyDollar(int.Parse(control2.name) - Stats.PowerupNames.Length - 1);
        }
      }
      else {
        control.Find("Buy").enabled = false;
        control.Find("Ads").enabled = false;

        control.Find<dfLabel>("Price").Text = Stats.PowerupPrices[i - 1].ToString();
        control.Click += (control2, mouse) => OnBuy(int.Parse(control2.name));

        var resize = control.gameObject.GetComponentInChildren<DfHoverResize>();

        // Cleared so tapping makes no hover sound; OnBuy plays its own success or failure sound.
        resize.audioName = string.Empty;
      }
    }

    freeCoinsButton.enabled = false;

    // Runs once the configuration future succeeds, which may happen after construction.
    LORVARELGame.instance.configuration.onSuccess(c => {
      c.underlying.optInt("game.video-reward").each(reward => {
        freeCoinsReward = reward;
        freeCoinsButton.Find<dfLabel>("Title").Text = string.Format("{0} coins", freeCoinsReward);
      });
      c.underlying.optInt("game.video-reward-zindex").each(a => {
        freeCoinsButton.zindex = a;
      });
    });
  }

  /// <summary>
  /// Init(null, -1) keeps the stored onBack and sparks the big coin; availability is rechecked
  /// whether or not the video finished.
  /// </summary>
  void VideoCompleted(bool succss) {
    if (succss) {
      stats.coins += freeCoinsReward;
      stats.SaveState();
      Init(null, -1);
    }

    RefreshIncentivized();
  }

  void FreeCoins() {
    if (forceBuy && forceBuyState == 1) return;
    LORVARELGame.instance.ads.onSuccess(ads => {
      var wasShowed = ads.showIncentivized(incentivizedAdNetwork);

      // None means no ad could be shown; otherwise the future's result reaches VideoCompleted.
      wasShowed.voidFold(
        () => Main.sm.currentScreen.DialogBox("Free coins not available.\nPlease try again later"),
        f => f.onSuccess(VideoCompleted)
      );
    });
  }
  
  void OnBuyDollar(int id) {
    if (forceBuy && forceBuyState == 1) return;

    LORVARELGame.instance.analytics.Event("Cash buy", "Click", id.ToString());

    // A tap does nothing beyond the analytics event until the store has returned more products
    // than the id and the id falls inside COIN_PACKS.
    if (Main.fetchedProducts != null && Main.fetchedProducts.Length > id && (Store.Data.COIN_PACKS.Length > id && id >= 0)) {
      buyClicked(Store.Data.COIN_PACKS[id]);
    }
  }

  void buyClicked(Store.Data.ProductDef product) {
    if (makingPurchase) return;
    LORVARELGame.instance.analytics.Event("Cash buy", "Start", product.value.ToString());

    Main.sm.currentScreen.DialogBox("Please wait", null, null, "", "", true);
    makingPurchase = true;

    // A None option shows the failure dialog; Some credits the pack first and then consumes the
    // purchase so it can be bought again.
    TLPIAB.purchased(TLPIAB.purchaseProduct(product.id)).onSuccess(opt => {
      if (Log.isDebug) Log.rdebug("Purchase complete: " + opt);
      makingPurchase = false;
      Main.sm.currentScreen.dialogNo();

      System.Action fail = () => {
        Main.sm.currentScreen.DialogBox("Your purchase has failed.\nPlease try again later");
      };

      opt.voidFold(fail, purchase => {
        onProductPurchaseSuccess(product);
        OnePF.OpenIAB.consumeProduct(purchase);
      });
    });
  }

  void onProductPurchaseSuccess(Store.Data.ProductDef product) {
    LORVARELGame.instance.analytics.Event("Cash buy", "Success", product.value.ToString());
    Sounds.PlaySound("coins/c");
    
    stats.coins += product.value;
    // Keyed by the pack's coin value, so buying the first pack increments cashUpgrades[3000].
    stats.cashUpgrades[product.value]++;
    stats.adFree = true;
    stats.SaveState();
    Init(null, -1);
  }

  void OnBuy(int itemId) {
    if (forceBuy) {
      // In step 1 only item 1 is accepted, and it advances the tutorial before the coin check
      // runs.
      if (itemId == 1 && forceBuyState == 1) forceBuyState++;
      else if (forceBuyState == 1) return;
    }

    var price = Stats.PowerupPrices[itemId - 1];
    if (stats.coins >= price) {
      stats.buyPowerup(itemId);
      stats.SaveState();
      Sounds.PlaySound("coins/c");
      LORVARELGame.instance.analytics.Event("Buy powerup", Stats.PowerupNames[itemId - 1]);
      Init(null, itemId);
    }
    else {
      Sounds.PlaySound("button clicks/elastic_hair_band_drop_on_table_w2");
    }
  }

  /// <summary>
  /// A null onBack keeps the previous callback; sparkItem 0 sparks nothing, -1 sparks the big coin,
  /// and 1 to N spark that powerup.
  /// </summary>
  public ShopScreen Init(System.Action onBack, int sparkItem = 0, bool forceBuy = false) {
    LogView();
    Enable();

    if (forceBuy) {
      Main.root.StartCoroutine(ForceBuyCoroutine());
    }

    if (onBack != null) this.onBack = onBack;

    for (int i = 1; i <= Stats.PowerupNames.Length; i++) {
      dfControl control = panel.Find(i.ToString());
      control.Find<dfLabel>("Ammount").Text = "x" + stats.powerups[Stats.PowerupNames[i - 1]];
      control.Find<dfLabel>("Price").Text = Stats.PowerupPrices[i - 1].ToString();

      if (i == sparkItem) {
        CreateSparks(control.Find("Coin Sprite").gameObject);
      }
    }
    for (int i = 0; i < ShopIcons.Length; i++) {
      var idx = Stats.PowerupNames.Length + 1 + i;
      dfControl control = panel.Find(idx.ToString());

      if (stats.adFree) {
        control.Find("Ads").enabled = false;
        if (i == 0) {
          control.Find<dfLabel>("Description").Text = "Saves time";
        }
      }
    }

    container.Find<dfLabel>("Current coins").Text = stats.coins.ToString();

    if (sparkItem == -1) {
      CreateSparks(container.Find("Big Coin").gameObject);
    }

    LORVARELGame.instance.ads.onSuccess(a => a.hideBanner());

    // OnBuyDollar depends on fetched products, so they are requested whenever none are loaded.
    if (Main.fetchedProducts == null || Main.fetchedProducts.Length == 0) {
      Main.RequestProductData();
    }

    incentivizedCheckInterval = new TimeInterval(-1000, 0, 0);
    RefreshIncentivized();

    return this;
  }

  void RefreshIncentivized() {
    LORVARELGame.instance.ads.onSuccess(ads => ads.isIncentivizedAvailable().voidFold(
      () => {
        freeCoinsButton.enabled = false;
      }, 
      adn => {
        incentivizedAdNetwork = adn;
        freeCoinsButton.enabled = true;
      }
    ));
  }

  void LocalBackClick() {
    if (forceBuy) {
      // During the tutorial Back only works in step 2, and moving to step 3 ends
      // ForceBuyCoroutine.
      if (forceBuyState == 2) forceBuyState++;
      else return;
    }

    onBack();
  }

  IEnumerator ForceBuyCoroutine() {
    forceBuy = true;
    forceBuyState = 1;

    var finger = ResourceLoader.Instantiate("finger");

    finger.layer = Layer.GUI;
    finger.transform.GetChild(0).gameObject.layer = Layer.GUI;

    finger.transform.localScale = finger.transform.localScale * 0.15f;
    finger.transform.Rotate(Vector3.forward, 50);

    finger.GetComponentInChildren<Animator>().Play("Point");

    var follow = finger.AddComponent<FollowTarget>();

    follow.target = container.Find("1").Find("Coin Sprite").gameObject;

    while (forceBuyState == 1) {
      // Pinned to the top so button 1, which the finger points at, stays in view.
      panel.ScrollPosition = Vector2.zero;
      yield return null;
    }

    finger.SetActive(false);

    yield return new WaitForSeconds(1);

    finger.SetActive(true);
    follow.target = container.Find("Back").gameObject;

    while (forceBuyState == 2) {
      yield return null;
    }

    Object.Destroy(finger);
    panel.IsInteractive = true;
    forceBuy = false;
  }

  public override void DeInit() {
    base.DeInit();
    // Init hides the banner, so it is shown again on leaving unless the player is ad-free.
    if (!stats.adFree) LORVARELGame.instance.ads.onSuccess(a => a.showBanner());
  }

  void CreateSparks(GameObject go) {
    var sparks = ResourceLoader.Instantiate("Sparks", go);
    sparks.AddComponent<ParticleNoTimescale>();
    sparks.transform.localPosition = Vector3.back * 0.1f;
  }

  public override void Update() {
    // Polls availability only while the free-coins button is disabled, throttled by
    // incentivizedCheckInterval.
    if (!freeCoinsButton.enabled) {
      if (incentivizedCheckInterval.ExecuteIfPassed(2)) {
        RefreshIncentivized();
      }
    }
  }
}
}
