/*
 * Extension helpers that turn a collider, GameObject or transform into its hierarchy path, and a
 * Unity IAP Product into a one-line description.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace Cat.Extensions
{
    public static class BasicCatExtensions
    {
        public static string FullName(this Collider2D thisObj)
        {
            return FullName(thisObj.transform);
        }

        public static string FullName(this Collider thisObj)
        {
            return FullName(thisObj.transform);
        }

        public static string FullName(this GameObject thisObj)
        {
            return FullName(thisObj.transform);
        }

        /// <summary>
        /// Recurses up to the root, so every segment, the root included, is preceded by a slash: a
        /// child "Arm" under root "Player" gives "/Player/Arm".
        /// </summary>
        public static string FullName(this Transform thisObj)
        {
            var name = thisObj.parent != null ? FullName(thisObj.parent) : string.Empty;
            return string.Format("{0}/{1}", name, thisObj.name);
        }

        /// <summary>
        /// Reports hasReceipt under the Purchased label and puts "No Receipt" in place of a null
        /// receipt.
        /// </summary>
        public static string Details(this Product product)
        {
            return string.Format("[{0}] {1} - {2} - {3} - {4} - {5} - {6} - Purchased: {7} - {8}",
                product.definition.id,
                product.metadata.localizedTitle,
                product.metadata.localizedDescription,
                product.metadata.isoCurrencyCode,
                product.metadata.localizedPrice,
                product.metadata.localizedPriceString,
                product.availableToPurchase,
                product.hasReceipt,
                product.receipt ?? "No Receipt"
            );
        }
    }
}
