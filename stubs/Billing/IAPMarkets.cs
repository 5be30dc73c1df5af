// Stand-in for the market billing SDKs (T store, olleh market, OZ store, Google Play, N store; not shipped):
// each gold pack is asked of IAPBase.Purchase, which answers unpaid.
using UnityEngine;
public class IAPMarket<T> : IAPBase
{
    static readonly string _market = typeof(T).Name.Substring(3);

    public static void PurchaseGold1000() { Purchase(_market, 1000); }
    public static void PurchaseGold3500() { Purchase(_market, 3500); }
    public static void PurchaseGold6000() { Purchase(_market, 6000); }
    public static void PurchaseGold13000() { Purchase(_market, 13000); }
    public static void PurchaseGold40000() { Purchase(_market, 40000); }
}

public class IAPTstore : IAPMarket<IAPTstore>
{
    // The T store licence (ARM) server is not reached from the stand-in: the check always refuses,
    // so PublisherLogo.IsArmOK stays false and the game does not go on.
    public static void ApplyARM() { Debug.Log("ARM: licence refused"); }
}

public class IAPOllehMarket : IAPMarket<IAPOllehMarket> { }
public class IAPOZStore : IAPMarket<IAPOZStore> { }
public class IAPGooglePlay : IAPMarket<IAPGooglePlay> { }
public class IAPNstore : IAPMarket<IAPNstore> { }
