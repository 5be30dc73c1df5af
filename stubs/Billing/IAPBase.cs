// Stand-in for the Elvitec billing bridge (Elvitec server and market SDKs, not shipped): a product list
// built in code and market purchases that answer unpaid.
using System.Collections;
using UnityEngine;

public class IAPPID
{
    public string PID;
    public float Price;         // Won: ShopMenu2 finds a product by this
    public float DollarPrice;
    public uint Count;          // gold in the pack

    public IAPPID(string pid, float price, float dollarPrice, uint count)
    {
        PID = pid; Price = price; DollarPrice = dollarPrice; Count = count;
    }
}

public class IAPBase
{
    public delegate void QueryMarketProcess();

    public static string SeqNo = string.Empty;
    static int _seq;

    public static IEnumerator FetchPIDsFromElvitec()
    {
        yield return null;
        ShopMenu2.Products = new IAPPID[] {
            new IAPPID("GOLD1000", 1000, 0.99f, 1000),
            new IAPPID("GOLD3500", 3000, 2.99f, 3500),
            new IAPPID("GOLD6000", 5000, 4.99f, 6000),
            new IAPPID("GOLD13000", 10000, 9.99f, 13000),
            new IAPPID("GOLD40000", 30000, 29.99f, 40000) };
        SeqNo = (++_seq).ToString();
    }

    // A new sequence number for the purchase, then the market is asked (process).
    public static IEnumerator PurchaseItemFromElvitecToMarket(MonoBehaviour caller, QueryMarketProcess process)
    {
        yield return null;
        SeqNo = (++_seq).ToString();
        process();
    }

    protected static void Purchase(string market, uint gold)
    {
        Debug.Log(market + ": purchase of " + gold + " gold cancelled, unpaid (SeqNo " + SeqNo + ")");
    }
}
