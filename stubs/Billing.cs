// Stand-in for the app store's billing, not a real store: every purchase answers unpaid unless a
// test's own call sets paid.
using System;
using UnityEngine;

namespace Billing
{
    public static class Store
    {
        public static bool paid;

        public static void Purchase(string sku, Action<bool> done)
        {
            Debug.Log("purchase " + sku + ": " + (paid ? "paid" : "unpaid"));
            done(paid);
        }
    }
}
