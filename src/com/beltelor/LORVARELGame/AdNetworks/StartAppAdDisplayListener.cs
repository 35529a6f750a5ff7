/*
 * Adapts three Act callbacks to StartApp's AdDisplayListener interface; each interface method
 * calls its matching delegate without a null check, so all three must be non-null.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
    public struct StartAppAdDisplayListener : StartApp.StartAppWrapper.AdDisplayListener {
        readonly Act onAdHidden, onAdDisplayed, onAdClicked;

        public StartAppAdDisplayListener(Act onAdHidden, Act onAdDisplayed, Act onAdClicked) {
            this.onAdHidden = onAdHidden;
            this.onAdDisplayed = onAdDisplayed;
            this.onAdClicked = onAdClicked;
        }

        public void adHidden() { onAdHidden(); }
        public void adDisplayed() { onAdDisplayed(); }
        public void adClicked() { onAdClicked(); }
    }
}
