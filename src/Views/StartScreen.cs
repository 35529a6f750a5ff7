/*
 * Title screen whose constructor wires the Play, Shop, mute and link buttons once, while Init
 * supplies the onPlay, onShop and back callbacks those handlers call.
 */
using com.beltelor.LORVARELGame;
using UnityEngine;

namespace Views {
public class StartScreen : BaseScreen {
  System.Action onPlay;
  System.Action onShop;

  dfSprite muteControl;

  public StartScreen() : base("StartScreen") {
    muteControl = container.Find<dfSprite>("Sound");

    muteControl.Click += (control, mouse) => muteClick();
    container.Find<dfControl>("Play").Click += (contorl, mouse) => onPlay();
    container.Find("Shop").Click += (contorl, mouse) => onShop();

    // Hides a button until the configuration future succeeds, then attaches its click action with
    // the loaded config and shows it.
    System.Act<string, System.Act<LORVARELConfig>> setupButton = (name, act) => {
      var btn = container.Find(name);
      btn.IsVisible = false;
      LORVARELGame.instance.configuration.onSuccess(cfg => {
        btn.Click += (contorl, mouse) => act(cfg);
        btn.IsVisible = true;
      });
    };

    // A click opens the configured link only if one is present.
    setupButton("More Games", _ => _.links.moreGames.each(OpenUrl));
    setupButton("Rate", _ => _.links.rate.each(OpenUrl));

    // Toggles the settings GUI only when Settings.CAN_SETTINGS allows it.
    container.Find("Logo").Click += (control, mouse) => {
      if (Settings.CAN_SETTINGS)
        Settings.GUI_SETTINGS = !Settings.GUI_SETTINGS;
    };
  }

  void OpenUrl(string url) {
    LORVARELGame.instance.analytics.Event("External URL", url);
    Application.OpenURL(url);
  }

  public void Init(System.Action onPlay, System.Action onBack, System.Action onShop) {
    BackClick = onBack;
    this.onPlay = onPlay;
    this.onShop = onShop;
    Enable();
    container.Find("Back2").gameObject.GetComponent<dfTweenFloat>().Play();
    updateMuteSkin();
  }

  void updateMuteSkin() {
    // The skin follows the saved muted flag, so it is reapplied on every Init and on every toggle.
    muteControl.SpriteName = stats.muted ? "no_sound_button" : "sound_button";
  }

  void muteClick() {
    stats.muted = !stats.muted;
    stats.SaveState();
    updateMuteSkin();
  }

  public override void DeInit() {
    // Leaving this screen always closes the settings GUI.
    Settings.GUI_SETTINGS = false;
  }
}
}
