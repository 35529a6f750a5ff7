/*
 * Base for UI screens: each instance loads a panel prefab from Resources under "Views/", adds it
 * to the shared root, sizes it to the root, and routes its optional Back control through
 * ExecuteBackClick. Enable toggles banner ads and LogView reports a readable screen name to
 * analytics. DialogBox and CustomDialogBox go through PushDialogBox, which opens a dialog at once
 * if none is active and otherwise queues it. A queued dialog opens when the active one closes
 * through dialogNo or its Yes handler. dialogActive, cantCancel and dialogNoInternal describe only
 * the most recently opened dialog.
 */
using UnityEngine;
using System.Collections;
using Views;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Concurrent;

namespace Views {
	public abstract class BaseScreen
	{
		public string containerName;
		public Action BackClick = null;
		public dfControl root;
		protected string nameSuffix;
		protected Stats stats;
		private Queue<Action> dialogBoxQueue = new Queue<Action>();
		
		protected BaseScreen(string containerName) {
			this.containerName = containerName;
			stats = ModelLocator.GetModelInstance<Stats>();
			root = Main.root;
			
			// The prefab must carry a dfPanel; it joins root before PositionContainer reads root's
			// size.
			_container = GameObject.Instantiate(Resources.Load<GameObject>("Views/" + containerName)).GetComponent<dfPanel>();
			root.AddControl(container);
			PositionContainer();
			
			var back = container.Find<dfControl>("Back");
			if (back != null) back.Click += (dfControl, args) => ExecuteBackClick();
		}

		private readonly dfPanel _container;
		public dfPanel container {
			get { return _container; }
		}

		public void PositionContainer() {
			container.RelativePosition = Vector2.zero;
			container.Size = new Vector2(root.Width, root.Height);
		}
		
		public void LogView() {
			var viewName = containerName;
			viewName = viewName.Replace("Screen", "");
			// For example, "HighScoreScreen" becomes "HighScore", then " High Score", then "High
			// Score" after trimming.
			viewName = Regex.Replace(viewName, "([A-Z]+)", " $1").Trim();
			if (nameSuffix != null) viewName += " " + nameSuffix;
			LORVARELGame.instance.analytics.AppView(viewName);
		}
		
		public virtual void Update() {}
		public virtual void FixedUpdate() {}
		public virtual void DeInit() {}

        public virtual void SizeChanged() {
        }

		public void Disable() {
			container.gameObject.SetActive(false);
		}
		
		public void Enable() {
			container.gameObject.SetActive(true);
			LORVARELGame.instance.ads.onSuccess(ads => {
				// Reduces to adFree or StartScreen or ShopScreen: the banner is hidden on those
				// and shown everywhere else.
				if (!(!stats.adFree && containerName != "StartScreen") || containerName == "ShopScreen") {
					ads.hideBanner();
				} else {
					ads.showBanner();
				}
			});
		}
		
		public void ExecuteBackClick() {
			if (dialogActive) {
				// With a dialog open, back acts like No unless the dialog was opened with
				// cantCancel; with no dialog, BackClick must be assigned.
				if (!cantCancel) dialogNo();
			} else BackClick();
		}

		//Dialog Box vars
		private bool cantCancel;
		private bool dialogActive;
		public Action dialogNoInternal;

		public void dialogNo()
		{
			if (dialogActive)
			{
				// Closes the current dialog and runs its onNo, then opens the next queued dialog,
				// if any.
				dialogNoInternal();
				if (dialogBoxQueue.Count > 0) {
				    dialogBoxQueue.Dequeue()();
				}
			}
		}
			
	    public void DialogBox(string text, Action onYes = null, Action onNo = null, string yesText = "Yes", string noText = "No", bool cantCancel = false)
		    => PushDialogBox(() => _DialogBox(text, onYes, onNo, yesText, noText, cantCancel));

	    public void _DialogBox(string text, Action onYes = null, Action onNo = null, string yesText = "Yes", string noText = "No", bool cantCancel = false) {
			this.cantCancel = cantCancel;
			var modal = GameObject.Instantiate<dfPanel>(Resources.Load<dfPanel>("Views/Dialog"));
			modal.zindex = 1000;
			root.AddControl(modal);
			modal.RelativePosition = Vector2.zero;
			modal.Size = new Vector2(root.Width, root.Height);
			modal.Find<dfLabel>("Text").Text = text;
			
			var yes = modal.Find<dfButton>("Yes");
			var no = modal.Find<dfButton>("No");
			var backgroundImage = modal.Find<dfPanel>("Background");

			yes.Text = yesText;
			no.Text = noText;
			
			// Without onYes, the Yes button gets no handler and does not close the dialog.
			if (onYes != null) yes.Click += (dfControl, args) => {
				dialogActive = false;
				GameObject.Destroy(modal.gameObject);
				onYes();
				// The next queued dialog opens, unless onYes opened one of its own.
				if (!dialogActive && dialogBoxQueue.Count > 0) dialogBoxQueue.Dequeue()();
			};
			// Overwritten by each new dialog, so dialogNo always closes the latest one.
			dialogNoInternal = () => {
				dialogActive = false;
				GameObject.Destroy(modal.gameObject);
				if (onNo != null) onNo();
			};
			
			// With cantCancel, No, background and back leave the dialog open.
			if (!cantCancel) {
				no.Click += (dfControl, args) => dialogNo();
				backgroundImage.Click += (dfControl, args) => dialogNo();
			}
			
			// Set only after the handlers are wired; PushDialogBox queues requests while this is
			// true.
			dialogActive = true;
		}

		public Future<dfPanel> CustomDialogBox(string viewName, Action onYes = null, Action onNo = null) {
		    var future = new FutureImpl<dfPanel>("CustomDialogBox");
		    PushDialogBox(() => _CustomDialogBox(future, viewName, onYes, onNo));
		    return future;
		}

        private void _CustomDialogBox(FutureImpl<dfPanel> future, string viewName, Action onYes = null, Action onNo = null) {
            cantCancel = false;
            var modal = GameObject.Instantiate<dfPanel>(Resources.Load<dfPanel>("Views/" + viewName));
            modal.zindex = 1000;
            // Custom dialogs go on Main.rootOverlay, but take root's size; Yes, No and Background
            // are each optional here.
            Main.rootOverlay.AddControl(modal);
            modal.RelativePosition = Vector2.zero;
            modal.Size = new Vector2(root.Width, root.Height);

            var yes = modal.Find<dfButton>("Yes");
            var no = modal.Find<dfButton>("No");
            var backgroundImage = modal.Find("Background");

            if (yes != null)
            {
                if (onYes != null) yes.Click += (control, @event) =>
                {
                    dialogActive = false;
                    GameObject.Destroy(modal.gameObject);
                    onYes();
                    if (!dialogActive && dialogBoxQueue.Count > 0) dialogBoxQueue.Dequeue()();
                };
            }

            dialogNoInternal = () => {
                dialogActive = false;
                GameObject.Destroy(modal.gameObject);
                if (onNo != null) onNo();
            };

            if (no != null) {
                no.Click += (dfControl, args) => dialogNo();
            }

            if (backgroundImage != null)
            {
                backgroundImage.Click += (dfControl, args) => dialogNo();
            }

            dialogActive = true;
            // For a queued request this completes only once the dialog actually opens, so callers
            // get the live panel to fill in.
            future.completeSuccess(modal);
        }

	    private void PushDialogBox(Action create) {
	        if (dialogActive) {
	            dialogBoxQueue.Enqueue(create);
	        }
	        else {
	            create();
	        }
	    }
	}
}
