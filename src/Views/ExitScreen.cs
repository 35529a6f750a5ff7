/*
 * Screen whose Yes control runs the action given to Init, with back routed to Init's onBack.
 */
using UnityEngine;
using System;

namespace Views {
	public class ExitScreen : BaseScreen {

		private Action onYes;
		private dfSprite muteControl;

		public ExitScreen() : base("ExitScreen") {
			container.Find("Yes").Click += (control, @event) => onYes();
		}

		public void Init(Action onYes, Action onBack) {
			BackClick = onBack;
			this.onYes = onYes;
		}
	}
}
