/*
 * Shows the level grid for one world. The constructor creates one button per level once, and each
 * Init restyles those same buttons for the given world: background, stars and locked look. Init
 * also sets the table texture and the music. A click reports the world and level through the
 * callback passed to Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Views {
	public class LevelSelectScreen : BaseScreen
	{
		List<dfControl> buttons = new List<dfControl>();
		Action<int, int> onLevelSelect;
		int world;
		dfControl story;
		Action storyClick;

		public LevelSelectScreen() :base("LevelSelectScreen")
		{
			dfControl container = this.container.Find<dfControl>("Levels panel");

			story = this.container.Find("Story");
			story.Click += (dfControl control, dfMouseEventArgs @event) => storyClick();

			for (int i = 1; i <= Stats.LEVELS; i++)
			{
				dfControl button;

				button = ResourceLoader.Instantiate("Views/LevelButton", null).GetComponent<dfControl>();
				// The level number is kept in the button name so the shared click handler can
				// parse it back.
				button.name = i.ToString();
				container.AddControl(button);
				button.ZOrder = i;
				button.Find<dfLabel>("Text").Text = i.ToString();
				button.Click += (dfControl control, dfMouseEventArgs @event) => {
					// Opacity doubles as the lock: Init sets locked levels to 0.3, so only
					// unlocked buttons at 1 pass this check.
					if (control.Opacity > 0.9f) onLevelSelect(world, int.Parse(control.name));
				};
				buttons.Add(button);
			}
		}

		public void Init(Action onBack, Action onStory, int world, Action<int, int> onLevelSelect)
		{
			BackClick = onBack;
			storyClick = onStory;
			// The story button is enabled only for world 1.
			story.enabled = world == 1;
			this.world = world;
			this.onLevelSelect = onLevelSelect;
			Main.backgroundTable.GetComponent<Renderer>().material.SetTexture(0, Resources.Load<Texture>("Textures/table_" + Stats.TableColor(world)));
			for (int i = 1; i <= Stats.LEVELS; i++)
			{
				dfControl button;

				button = buttons[i - 1];
				
				button.Find<dfSprite>("Background").SpriteName = "world" + world; 
				
				int value = stats.GetLevelData(world, i);
				int starValue = stats.GetLevelStars(world, i);
				if (Settings.BEST_SCORES) button.Find<dfLabel>("Text").Text = stats.GetLevelData(world, i).ToString();
				
				for (int j = 1; j <= 3; j++) {
					dfControl star = button.Find<dfControl>("Star " + j);
					star.enabled = j <= starValue;
				}
				// A level data value of -1 marks the level as locked.
				button.Opacity = value == -1 ? 0.3f : 1;
			}
			
			// Worlds up to 3 share one background track, and later worlds use another.
			if (world <= 3) {
				Sounds.PlayInBackground("main music/1/Monkeys Spinning Monkeys", 0.7f);
			} else {
				Sounds.PlayInBackground("main music/2/Sneaky Snitch", 0.7f);
			}
			
			nameSuffix = world.ToString();
		}
	}
}
