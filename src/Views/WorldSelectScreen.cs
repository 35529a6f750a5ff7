/*
 * World selection screen. The constructor creates one button per world, named by its world number,
 * and a click passes that number to the callback given to Init. Init redraws each button from the
 * saved stars, where a negative count marks a locked world that shows its star requirement instead
 * of its score.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Views {
public class WorldSelectScreen : BaseScreen {
  System.Action<int> onWorldlSelect;

  /// <summary>
  /// Both lists are indexed by world number minus one.
  /// </summary>
  List<dfControl> worlds = new List<dfControl>();
  List<GameObject> fires = new List<GameObject>();

  public WorldSelectScreen () : base ("WorldSelectScreen") {
    var panel = container.Find<dfControl>("Scroll Panel");

    for (int i = 1; i <= Stats.WORLDS; i++) {
      var control = ResourceLoader.Instantiate("Views/WorldButton").GetComponent<dfControl>();
      control.name = i.ToString();
      panel.AddControl(control);
      control.ZOrder = i;

      control.Click += (control2, mouse) => onWorldlSelect(int.Parse(control2.name));
      worlds.Add(control);
      fires.Add(control.Find<dfControl>("Fire").gameObject);

      control.Find<dfLabel>("Need Stars").Text = Stats.NeedStars[i - 1].ToString();
    }
  }

  public void Init(System.Action onBack, System.Action<int> onWorldlSelect) {
    BackClick = onBack;
    var tot = stats.TotalStars();

    this.onWorldlSelect = onWorldlSelect;
    for (int i = 1; i <= Stats.WORLDS; i ++ ){
      var control = worlds[i - 1];
      var stars = stats.GetWorldStars(i);

      var back = control.Find<dfSprite>("Background");
      var fire = fires[i - 1];

      // Unlocked worlds get the normal background, the star count and the fire effect; locked ones
      // get the locked background and the number of stars needed.
      if (stars >= 0){
        back.SpriteName = "world_select" + i;
        control.Find("Stars").enabled = true;
        control.Find("Need Stars").enabled = false;
        fire.gameObject.SetActive(true);
      }
      else {
        back.SpriteName = "world_select" + i + " - locked";
        control.Find("Stars").enabled = false;
        control.Find("Need Stars").enabled = true;
        fire.gameObject.SetActive(false);
      }
      var totStars = stats.GetWorldStars(i);

      // 45 is the fixed maximum shown for every world.
      control.Find<dfLabel>("Stars").Text = totStars + "/45";
      control.Find<dfLabel>("Need Stars").Text = Stats.NeedStars[i - 1].ToString();
    }

    container.Find<dfLabel>("Total Stars").Text = "Total: " + tot;
  }
}
}
