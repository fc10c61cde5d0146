using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace ObviNo.Monetization
{
    /// <summary>
    /// Handles Unity Purchasing for the single non-consumable premium product. The store references
    /// are static and shared by every instance; the callbacks belong to each instance.
    /// </summary>
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        // Product identifiers for all products capable of being purchased: 
        // "convenience" general identifiers for use with Purchasing, and their store-specific identifier 
        // counterparts for use with and outside of Unity Purchasing. Define store-specific identifiers 
        // also on each platform's publisher dashboard (iTunes Connect, Google Play Developer Console, etc.)

        // General product identifier for the non-consumable premium product.
        public static string kProductIDPremium = "premium";

        private static IStoreController m_StoreController;          // The Unity Purchasing system.
        private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        private InitializeRetun m_InitalizedCallBack;
        private PurchaceReturn m_PurchaceCallBack;
        private PremiumModeReturn m_PremiumCallBack;

        public delegate void InitializeRetun(bool isInitialized);
        public delegate void PremiumModeReturn();
        public delegate void PurchaceReturn(bool purchased, string comments);

        /// <summary>
        /// If already initialised, the callback runs at once with true. Otherwise it is held until
        /// OnInitialized or OnInitializeFailed reports. A second call before then replaces the held
        /// callback.
        /// </summary>
        public void InitializePurchasing(InitializeRetun callBack)
        {
            if (IsInitialized())
            {
                callBack(true);
                return;
            }
            m_InitalizedCallBack = callBack;
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct(kProductIDPremium, ProductType.NonConsumable);

            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Fires for every processed premium purchase, including ones not started through
        /// BuyPremium, such as restored transactions.
        /// </summary>
        public void RegisterPremiumCallBack(PremiumModeReturn callBack)
        {
            m_PremiumCallBack = callBack;
        }

        /// <summary>
        /// Both references are set together in OnInitialized, so a null in either means
        /// initialisation has not yet succeeded.
        /// </summary>
        private bool IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// Only one purchase may be outstanding. The callback slot acts as the busy flag and is
        /// cleared by ProcessPurchase or OnPurchaseFailed.
        /// </summary>
        public void BuyPremium(PurchaceReturn callBack)
        {
            if(m_PurchaceCallBack == null)
            {
                m_PurchaceCallBack = callBack;
                BuyProductID(kProductIDPremium);
            }
            else
            {
                // Rejected at once; the earlier callback stays registered.
                callBack(false, "Waiting for previous purchace to complete");
            }
        }


        private void BuyProductID(string productId)
        {
            // If Purchasing has been initialized ...
            if (IsInitialized())
            {
                // ... look up the Product reference with the general product identifier and the Purchasing 
                // system's products collection.
                Product product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                    // asynchronously.
                    m_StoreController.InitiatePurchase(product);
                }
                // Otherwise the product cannot be bought.
                else
                {
                }
            }
            // Otherwise Purchasing has not been initialized yet.
            else
            {
            }
        }


        /// <summary>
        /// Only Apple platforms need an explicit restore. Restored products arrive through
        /// ProcessPurchase.
        /// </summary>
        public void RestorePurchases()
        {
            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... stop restoring.
                return;
            }

            // If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                });
            }
            // Otherwise no work is necessary to restore purchases.
            else
            {
            }
        }


        //  
        // --- IStoreListener
        //

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Purchasing has succeeded initializing. Collect our Purchasing references.
            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;
            // Cleared after use so each caller hears the result once.
            if (m_InitalizedCallBack != null)
            {
                m_InitalizedCallBack(true);
                m_InitalizedCallBack = null;
            }
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded.
            if (m_InitalizedCallBack != null)
            {
                m_InitalizedCallBack(false);
                m_InitalizedCallBack = null;
            }
        }


        /// <summary>
        /// Any purchased product, known or not, completes the outstanding purchase callback with
        /// success.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            // The premium product has been purchased by this user.
            if (String.Equals(args.purchasedProduct.definition.id, kProductIDPremium, StringComparison.Ordinal))
            {
                if(m_PremiumCallBack != null)
                {
                    m_PremiumCallBack();
                }
            }
            // Or ... an unknown product has been purchased by this user.
            else
            {
            }
            // Clearing the slot lets BuyPremium accept a new purchase.
            if(m_PurchaceCallBack != null)
            {
                m_PurchaceCallBack(true, null);
                m_PurchaceCallBack = null;
            }
            // Pending leaves the transaction unconfirmed with the store. Unity Purchasing keeps it
            // open until ConfirmPendingPurchase is called for the product.
            return PurchaseProcessingResult.Pending;
        }


        /// <summary>
        /// Passes the failure reason as text and frees the slot for a new purchase.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // A product purchase attempt did not succeed.
            if (m_PurchaceCallBack != null)
            {
                m_PurchaceCallBack(false, failureReason.ToString());
                m_PurchaceCallBack = null;
            }
        }
    }
}
