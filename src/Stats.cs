using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

/// <summary>
/// The player's progress, saved through PlayerPrefs, and the game's fixed tables. A level's data
/// is -1 while locked, 0 while open and not won, else the fewest slices that won it.
/// </summary>
public class Stats {
	public const int WORLDS = 6, LEVELS = 15;

	public static readonly string[] PowerupNames = {
		"slow_time", "slow_time_extra", "send_mouse_out", "change_size", "mouse_bait", "cat_bait"
	};
	// The power-ups, then the shop's other items (ShopScreen.ShopIcons): the coin packs of
	// Store.Data.COIN_PACKS and the free coins of a video.
	public static readonly string[] PowerupTitles = {
		"Slow Time", "Slower Time", "Mouse Out", "Shrink", "Mouse Bait", "Cat Bait",
		"3000 coins", "11000 coins", "30000 coins", "100000 coins", "300 coins"
	};
	public static readonly string[] PowerupDescriptions = {
		"Mice walk slowly for 5 s", "Mice crawl for 10 s", "A mouse leaves the cheese", "Mice shrink for 6 s",
		"Mice run to a toy for 8 s", "Cats run to a toy for 8 s",
		"No more ads", "No more ads", "No more ads", "No more ads", "Watch a video"
	};
	public static readonly int[] PowerupPrices = { 100, 200, 250, 150, 150, 200 };
	// Total stars that unlock each world.
	public static readonly int[] NeedStars = { 0, 25, 55, 90, 130, 175 };
	// Seconds from a win to the rating prompt or the ad.
	public static float interstitialDelay = 2f;

	static readonly string[] cheeseColors = { "yellow", "orange", "white" };
	static readonly string[] tableColors = { "green", "blue", "red" };
	static readonly Color[] outlineColors = { new Color(0.8f, 0.55f, 0.1f), new Color(0.75f, 0.35f, 0.05f), new Color(0.7f, 0.7f, 0.6f) };

	public static string CheeseColor(int world) { return cheeseColors[(world - 1) % 3]; }
	public static Color OutlineColor(int world) { return outlineColors[(world - 1) % 3]; }
	public static string TableColor(int world) { return tableColors[(world - 1) % 3]; }

	/// <summary>
	/// The first level of each world after the first explains that world's new thing; "" is none.
	/// </summary>
	public static string GetTutorialName(int world, int level) {
		return world > 1 && level == 1 ? "tutorial" + world : "";
	}

	/// <summary>
	/// Three stars for at most this many slices: 2 on levels 1-5, 3 on 6-10, 4 on 11-15.
	/// </summary>
	public static int ThreeStarSlices(int world, int level) { return 2 + (level - 1) / 5; }

	// Two stars for up to two slices more, else one.
	static int Stars(int world, int level, int slices) {
		int max = ThreeStarSlices(world, level);
		return slices <= max ? 3 : slices <= max + 2 ? 2 : 1;
	}

	public int coins;
	public bool muted, adFree, usedMoney, seenStory;
	public Dictionary<string, int> powerups = new Dictionary<string, int>();
	// Coin packs bought, by their coin value.
	public Dictionary<int, int> cashUpgrades = new Dictionary<int, int>();
	int[,] levels = new int[WORLDS, LEVELS];
	string gifts; // "W-L," for each gift given

	public Stats() {
		Reset();
		Sync(false);
	}

	void Reset() {
		coins = 0;
		muted = adFree = usedMoney = seenStory = false;
		foreach (var p in PowerupNames) powerups[p] = 0;
		foreach (var pack in Store.Data.COIN_PACKS) cashUpgrades[pack.value] = 0;
		for (int w = 0; w < WORLDS; w++)
			for (int l = 0; l < LEVELS; l++) levels[w, l] = w == 0 && l == 0 ? 0 : -1;
		gifts = "";
	}

	// Reads (keeping a missing key's value) or writes every saved value.
	void Sync(bool save) {
		Int("coins", ref coins, save);
		Bool("muted", ref muted, save);
		Bool("adFree", ref adFree, save);
		Bool("usedMoney", ref usedMoney, save);
		Bool("seenStory", ref seenStory, save);
		foreach (var p in PowerupNames) { int v = powerups[p]; Int("powerup." + p, ref v, save); powerups[p] = v; }
		foreach (var pack in Store.Data.COIN_PACKS) { int v = cashUpgrades[pack.value]; Int("cash." + pack.value, ref v, save); cashUpgrades[pack.value] = v; }
		// Every level's data in one comma-separated value, world by world.
		string all = string.Join(",", levels.Cast<int>());
		Str("levels", ref all, save);
		var data = all.Split(',');
		for (int i = 0; i < data.Length && i < levels.Length; i++) levels[i / LEVELS, i % LEVELS] = int.Parse(data[i]);
		Str("gifts", ref gifts, save);
	}

	static void Str(string key, ref string v, bool save) {
		if (save) PlayerPrefs.SetString(key, v);
		else v = PlayerPrefs.GetString(key, v);
	}

	static void Int(string key, ref int v, bool save) {
		if (save) PlayerPrefs.SetInt(key, v);
		else v = PlayerPrefs.GetInt(key, v);
	}

	static void Bool(string key, ref bool v, bool save) {
		int i = v ? 1 : 0;
		Int(key, ref i, save);
		v = i == 1;
	}

	public void SaveState() {
		Sync(true);
		PlayerPrefs.Save();
	}

	public void Clear() {
		Reset();
		SaveState();
	}

	public int GetLevelData(int world, int level) { return levels[world - 1, level - 1]; }

	public void SetLevelData(int world, int level, int value) { levels[world - 1, level - 1] = value; }

	public int GetLevelStars(int world, int level) {
		int slices = GetLevelData(world, level);
		return slices <= 0 ? 0 : Stars(world, level, slices);
	}

	/// <summary>
	/// -1 for a locked world (its first level locked).
	/// </summary>
	public int GetWorldStars(int world) {
		if (GetLevelData(world, 1) == -1) return -1;
		int stars = 0;
		for (int l = 1; l <= LEVELS; l++) stars += GetLevelStars(world, l);
		return stars;
	}

	public int TotalStars() {
		int stars = 0;
		for (int w = 1; w <= WORLDS; w++) stars += Mathf.Max(0, GetWorldStars(w));
		return stars;
	}

	/// <summary>
	/// Records a win: the best slice count, the next level and every world whose stars are
	/// reached unlocked, 10 coins a star; saved.
	/// </summary>
	public void LevelComplete(int world, int level, int slices, out int stars, out int maxSlices, out int coinsWon) {
		maxSlices = ThreeStarSlices(world, level);
		stars = Stars(world, level, slices);
		int best = GetLevelData(world, level);
		if (best <= 0 || slices < best) SetLevelData(world, level, slices);
		if (level < LEVELS && GetLevelData(world, level + 1) == -1) SetLevelData(world, level + 1, 0);
		int total = TotalStars();
		for (int w = 2; w <= WORLDS; w++) {
			if (GetLevelData(w, 1) == -1 && total >= NeedStars[w - 1]) SetLevelData(w, 1, 0);
		}
		coinsWon = stars * 10;
		coins += coinsWon;
		SaveState();
	}

	public void UnlockAll() {
		for (int w = 1; w <= WORLDS; w++)
			for (int l = 1; l <= LEVELS; l++)
				if (GetLevelData(w, l) == -1) SetLevelData(w, l, 0);
		SaveState();
	}

	public void UnlockFirst() {
		for (int w = 1; w <= WORLDS; w++)
			if (GetLevelData(w, 1) == -1) SetLevelData(w, 1, 0);
		SaveState();
	}

	/// <summary>
	/// itemId counts from 1, as the shop does. Refused (false) without enough coins.
	/// </summary>
	public bool buyPowerup(int itemId) {
		int price = PowerupPrices[itemId - 1];
		if (coins < price) return false;
		coins -= price;
		powerups[PowerupNames[itemId - 1]]++;
		return true;
	}

	/// <summary>
	/// Grants the level's gift, once (every time with Settings.ALWAYS_GIFT), and gives its sprite
	/// name and count. 2-1 gives the first power-up, 2-2 the coins to buy one in the shop, the first
	/// level of each later world three of another power-up.
	/// </summary>
	public Option<Tpl<string, int>> GetGiftName(int world, int level) {
		string name;
		int count = 3;
		if (world == 2 && level == 1) name = PowerupNames[0];
		else if (world == 2 && level == 2) { name = "coin_1000"; count = PowerupPrices[0]; }
		else if (world > 2 && level == 1) name = PowerupNames[world - 2];
		else return F.none<Tpl<string, int>>();
		string key = world + "-" + level + ",";
		if (gifts.Contains(key) && !Settings.ALWAYS_GIFT) return F.none<Tpl<string, int>>();
		if (!gifts.Contains(key)) gifts += key;
		if (name == "coin_1000") coins += count;
		else powerups[name] += count;
		SaveState();
		return F.some(F.t(name, count));
	}
}
