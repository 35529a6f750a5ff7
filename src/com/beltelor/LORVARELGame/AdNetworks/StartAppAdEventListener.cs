/*
 * Adapts two Act callbacks to StartApp's AdEventListener interface, forwarding receive and failure
 * to the delegates given at construction.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
    public struct StartAppAdEventListener : StartApp.StartAppWrapper.AdEventListener {
        readonly Act receiveAd, failedToReceiveAd;

        public StartAppAdEventListener(Act receiveAd, Act failedToReceiveAd) {
            this.receiveAd = receiveAd;
            this.failedToReceiveAd = failedToReceiveAd;
        }
        
        public void onReceiveAd() { receiveAd(); }
        public void onFailedToReceiveAd() { failedToReceiveAd(); }
    }
}
