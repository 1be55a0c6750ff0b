// Plain stand-ins for the outside services the game talks to: the ads/analytics/billing SDK
// (VoodooSauce, IPurchaseDelegate, UnityEngine.Purchasing), cross-promo, the rate prompt
// (PaperPlaneTools.RateBox), the vibration device and Tapjoy. Only what src/ calls.
// Each call logs one line to standard output.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public static class VoodooSauce
{
    static bool premium;
    static IPurchaseDelegate purchaseDelegate;

    public static void ShowBanner(Action callback)
    {
        Console.WriteLine("VoodooSauce.ShowBanner");
        if (callback != null) callback();
    }

    public static void TrackCustomEvent(string eventName)
    {
        Console.WriteLine("VoodooSauce.TrackCustomEvent " + eventName);
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> fields)
    {
        List<string> parts = new List<string>();
        if (fields != null)
            foreach (KeyValuePair<string, object> pair in fields) parts.Add(pair.Key + "=" + pair.Value);
        Console.WriteLine("VoodooSauce.TrackCustomEvent " + eventName + " {" + string.Join(", ", parts) + "}");
    }

    public static void OnGameStarted()
    {
        Console.WriteLine("VoodooSauce.OnGameStarted");
    }

    public static void OnGameFinished(float score)
    {
        Console.WriteLine("VoodooSauce.OnGameFinished " + score);
    }

    /// <summary>The A/B cohort, from environment variable PLAYER_COHORT ("" when unset).</summary>
    public static string GetPlayerCohort()
    {
        string cohort = Environment.GetEnvironmentVariable("PLAYER_COHORT") ?? "";
        Console.WriteLine("VoodooSauce.GetPlayerCohort " + cohort);
        return cohort;
    }

    public static bool IsPremium()
    {
        Console.WriteLine("VoodooSauce.IsPremium " + premium);
        return premium;
    }

    public static void EnablePremium()
    {
        Console.WriteLine("VoodooSauce.EnablePremium");
        premium = true;
    }

    public static bool IsRewardedVideoAvailable()
    {
        Console.WriteLine("VoodooSauce.IsRewardedVideoAvailable");
        return true;
    }

    /// <summary>Shows at once and calls back with true (watched to the end).</summary>
    public static void ShowRewardedVideo(Action<bool> callback)
    {
        Console.WriteLine("VoodooSauce.ShowRewardedVideo");
        if (callback != null) callback(true);
    }

    public static void ShowInterstitial(Action callback)
    {
        Console.WriteLine("VoodooSauce.ShowInterstitial");
        if (callback != null) callback();
    }

    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
    {
        Console.WriteLine("VoodooSauce.RegisterPurchaseDelegate");
        VoodooSauce.purchaseDelegate = purchaseDelegate;
    }

    /// <summary>Billing answers unpaid: the registered delegate gets OnPurchaseFailure.</summary>
    public static void Purchase(string productId)
    {
        Console.WriteLine("VoodooSauce.Purchase " + productId);
        if (purchaseDelegate != null) purchaseDelegate.OnPurchaseFailure(productId, PurchaseFailureReason.PaymentDeclined);
    }

    /// <summary>Nothing was ever bought, so nothing is restored.</summary>
    public static void RestorePurchases()
    {
        Console.WriteLine("VoodooSauce.RestorePurchases");
    }
}

public interface IPurchaseDelegate
{
    void OnPurchaseComplete(string productId);
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
    void OnInitializeSuccess();
}

namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelled, Unknown }
}

public class CrossPromoManager
{
    public static readonly CrossPromoManager Instance = new CrossPromoManager();

    public void ShowCrossPromo()
    {
        Console.WriteLine("CrossPromoManager.ShowCrossPromo");
    }
}

namespace PaperPlaneTools
{
    public class RateBox
    {
        public static readonly RateBox Instance = new RateBox();

        static int checks;

        /// <summary>Prompt frequency: true on every third check.</summary>
        public bool CheckConditionsAreMet()
        {
            checks++;
            return checks % 3 == 0;
        }

        public void Show(string title, string message, string rateButton, string postponeButton)
        {
            Console.WriteLine("RateBox.Show " + title + " | " + message + " | " + rateButton + " | " + postponeButton);
        }
    }
}

public static class Vibration
{
    public static bool HasVibrator()
    {
        return true;
    }

    public static void Vibrate(long milliseconds)
    {
        Console.WriteLine("Vibration.Vibrate " + milliseconds + " ms");
    }
}

// GameManager has `using Tapjoy;` but uses nothing from it. An empty namespace is not emitted
// into the assembly, so this tiny placeholder keeps the namespace alive.
namespace Tapjoy
{
    internal static class TapjoyPlaceholder { }
}
