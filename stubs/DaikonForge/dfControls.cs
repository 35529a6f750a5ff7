// Stand-in for the Daikon Forge GUI: the control kinds (panel, label, button, sprite, progress bar, scroll panel), atlas and float tween.
using UnityEngine;

public class dfAtlas {
  public class ItemInfo { public string name; public Vector2 sizeInPixels; }
}

public class dfPanel : dfControl { public dfAtlas Atlas; }

public class dfScrollPanel : dfControl { public Vector2 ScrollPosition; }

public class dfLabel : dfControl { public string Text = ""; }

public class dfButton : dfControl { public string Text = ""; }

public class dfSprite : dfControl {
  public dfAtlas Atlas;
  public string SpriteName;
  // No art here: every sprite is a blank placeholder the size of the control.
  public dfAtlas.ItemInfo SpriteInfo { get { return new dfAtlas.ItemInfo { name = SpriteName, sizeInPixels = Size }; } }
}

public class dfProgressBar : dfControl {
  float value;
  public float MinValue = 0, MaxValue = 1;
  public float Value { get { return value; } set { this.value = Mathf.Clamp(value, MinValue, MaxValue); } }
}

// Animates art only, so playing it changes nothing here.
public class dfTweenFloat : MonoBehaviour {
  public void Play() { }
}
