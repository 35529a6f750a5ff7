using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame;
using Views;

/// <summary>
/// Holds the screens and shows one at a time: the screen left is DeInit'ed and disabled.
/// </summary>
public class ScreenManager {
	readonly List<BaseScreen> screens = new List<BaseScreen>();
	public BaseScreen currentScreen;

	public ScreenManager(dfControl root) {
		root.SizeChanged += (control, size) => {
			foreach (var s in screens) {
				s.PositionContainer();
				s.SizeChanged();
			}
		};
	}

	public void AddScreen(BaseScreen screen) {
		screens.Add(screen);
		screen.Disable();
	}

	public T GetScreen<T>() where T : BaseScreen {
		return screens.OfType<T>().First();
	}

	/// <summary>
	/// For a screen the caller has already set up.
	/// </summary>
	public void ShowScreen(BaseScreen screen) {
		if (screen != currentScreen) Leave();
		Show(screen);
	}

	/// <summary>
	/// The current screen is left before init sets up the screen it returns.
	/// </summary>
	public void ShowScreen(Func<BaseScreen> init) {
		Leave();
		Show(init());
	}

	void Leave() {
		if (currentScreen == null) return;
		currentScreen.DeInit();
		currentScreen.Disable();
		currentScreen = null;
	}

	void Show(BaseScreen screen) {
		currentScreen = screen;
		screen.Enable();
		screen.PositionContainer();
		screen.LogView();
	}

	public void Update() {
		if (currentScreen == null) return;
		if (LORVARELGame.ESCPressed) currentScreen.ExecuteBackClick();
		currentScreen.Update();
	}

	public void FixedUpdate() {
		if (currentScreen != null) currentScreen.FixedUpdate();
	}
}
