// Stands in for the store's billing service. It answers unpaid: every purchase fails and restore
// finds nothing. Only test code may set Paid; then a purchase succeeds, and restore reports the
// non-consumable products bought while paid (kept in Owned).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class Store
    {
        public static bool Paid;

        public static readonly HashSet<string> Owned = new HashSet<string>();

        public static void Purchase(string product_id, bool consumable, Action<bool> on_result)
        {
            if (Paid && !consumable)
            {
                Owned.Add(product_id);
            }
            Debug.Log("Store: purchase of " + product_id + (Paid ? " paid" : " failed (unpaid)"));
            on_result(Paid);
        }

        public static void Restore(Action<string> on_restored)
        {
            Debug.Log("Store: restore found " + (Paid ? Owned.Count : 0) + " product(s)");
            if (Paid)
            {
                foreach (string product_id in Owned)
                {
                    on_restored(product_id);
                }
            }
        }
    }
}
