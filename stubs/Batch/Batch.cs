// Stand-in for the Batch push and unlock SDK: keeps what it is given; an offer reaches the Unlock events only through Batch.StandIn.Deliver.
using System;
using System.Collections.Generic;

namespace Batch {
  public class Resource {
    public readonly string Reference, BundleReference;
    public readonly int Quantity;

    public Resource(string reference, int quantity, string bundleReference = null) {
      Reference = reference; Quantity = quantity; BundleReference = bundleReference;
    }
  }

  public class Offer {
    public readonly string Reference;
    public readonly List<Resource> Resources;
    public readonly Dictionary<string, string> AdditionalParameters;

    public Offer(string reference, List<Resource> resources = null, Dictionary<string, string> additionalParameters = null) {
      Reference = reference;
      Resources = resources ?? new List<Resource>();
      AdditionalParameters = additionalParameters ?? new Dictionary<string, string>();
    }

    public bool HasBundles() => false;
    public bool HasFeatures() => false;
    public bool HasResources() => Resources.Count > 0;
  }

  public class PushModule {
    public string GCMSenderID;
    public void RegisterForRemoteNotifications() { }
    public void DismissNotifications() { }
  }

  public class UnlockModule {
    public event Action<Offer> RedeemAutomaticOffer;
    public event Action<string, Offer> RedeemURLSuccess;
    internal void Redeem(Offer offer) => RedeemAutomaticOffer?.Invoke(offer);
  }

  public class BatchPlugin {
    public readonly PushModule Push = new PushModule();
    public readonly UnlockModule Unlock = new UnlockModule();

    /// <summary>
    /// Only records this plugin for StandIn.Deliver: the key is ignored and no Batch service is
    /// reached, so an offer arrives only when a test delivers one.
    /// </summary>
    public void StartPlugin(string apiKey) {
      StandIn.started.Add(this);
    }
  }

  public static class StandIn {
    internal static readonly List<BatchPlugin> started = new List<BatchPlugin>();

    // Raises RedeemAutomaticOffer on every started plugin, as when Batch unlocks an offer.
    public static void Deliver(Offer offer) {
      foreach (var p in started.ToArray()) p.Unlock.Redeem(offer);
    }
  }
}
