using com.beltelor.LORVARELGame;
using UnityEngine;

/// <summary>
/// Asks for a rating on every fifth call (a won level) until the player agrees, and only once the
/// configuration gives a rate link; yes opens it. Any call that asks nothing runs the fallback.
/// </summary>
public static class RateMyApp {
	const int EVERY = 5;
	static int calls;
	static bool rated;

	public static void init() {
		calls = PlayerPrefs.GetInt("rate.calls", 0);
		rated = PlayerPrefs.GetInt("rate.rated", 0) == 1;
	}

	public static void showRate(System.Action fallback) {
		calls++;
		PlayerPrefs.SetInt("rate.calls", calls);
		PlayerPrefs.Save();
		var link = LORVARELGame.instance.configuration.pureValue.flatMap(c => c.links.rate);
		if (rated || calls % EVERY != 0 || link.isEmpty) {
			fallback();
			return;
		}
		Main.sm.currentScreen.DialogBox("Do you like the game?\nPlease rate it!", () => {
			rated = true;
			PlayerPrefs.SetInt("rate.rated", 1);
			PlayerPrefs.Save();
			Application.OpenURL(link.get);
		}, null, "Rate", "Later");
	}
}
