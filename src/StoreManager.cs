/*
 * Persistent singleton that links the game to Unity Purchasing and Unity Ads, and holds the adsOn
 * flag. Awake keeps the first instance across scene loads, reads adsOn from PlayerPrefs with ads
 * on by default, and initialises advertising. Start then registers every StoreEntry product with
 * Unity Purchasing. Ads are switched off when initialisation finds a receipt for adId, or when an
 * adId purchase is processed. Each time, the choice is saved to PlayerPrefs and
 * OnPurchaseSuccessful is raised for listeners such as DestroyOnAdsRemoved. The store references
 * are static, so any instance sees an initialisation that has already completed.
 */
using UnityEngine;
using System;

using UnityEngine.Advertisements;
using UnityEngine.Analytics;

using UnityEngine.Purchasing;


// Deriving from IStoreListener enables it to receive messages from Unity Purchasing.
	public class StoreManager : MonoBehaviour , IStoreListener
	{
        /// <summary>
        /// Set by the first Awake; later copies destroy themselves.
        /// </summary>
        public static StoreManager instance;

		private static IStoreController m_StoreController;          // The Unity Purchasing system.
		private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

        public bool useDebug;
        public bool debugAdsOn;
        /// <summary>
        /// True while ads should show; it is persisted under the PlayerPrefs key "ads_enabled_id",
        /// where 1 means on.
        /// </summary>
        public bool adsOn;

        public string androidAdId;
        public string iosAdId;
        /// <summary>
        /// Product ID of the remove-ads item, compared against owned and purchased products.
        /// </summary>
        public string adId;

		public StoreEntry[] storeEntries;

        /// <summary>
        /// Static event that starts as an empty lambda so it can be raised without a null check. It
        /// is raised for every processed purchase and whenever a remove-ads receipt is found.
        /// </summary>
        public static System.Action OnPurchaseSuccessful = () => { };

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
                // Detaching to the scene root is required because DontDestroyOnLoad only works on
                // root objects.
                transform.parent = null;

                // A missing key defaults to 1, so ads show until the removal is recorded.
                adsOn = PlayerPrefs.GetInt("ads_enabled_id", 1) == 1;
                DontDestroyOnLoad(gameObject);
                // Skipped when advertising is already initialised.
                if(!Advertisement.isInitialized)
                {
                    Advertisement.Initialize(androidAdId);
                }
            }
            else
            {
                // A second copy, for example one from reloading a scene that contains this object,
                // destroys itself so the first keeps the singleton.
                Destroy(gameObject);
            }
        }

        // Start is called before the first frame update
        void Start ()
		{
			// If we haven't set up the Unity Purchasing reference
			if (m_StoreController == null && instance == this)
			{
				// Begin to configure our connection to Purchasing
				InitializePurchasing();
			}
		}

        /// <summary>
        /// Returns early once both references are set; until the callback arrives, each call starts
        /// a new initialisation request.
        /// </summary>
        public void InitializePurchasing() 
		{
			// If we have already connected to Purchasing ...
			if (IsInitialized())
			{
				// ... we are done here.
				return;
			}

            // The standard module picks the store for the current platform.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            for(int i = 0; i < storeEntries.Length; i++)
            {
                Debug.Log("adding product to store: " + storeEntries[i].productId);
                // Each entry's productId is registered here, and BuyProductID and OnInitialized
                // later look products up by these same IDs.
                builder.AddProduct(storeEntries[i].productId, storeEntries[i].productType);
            }

			// This call is asynchronous; the result arrives in OnInitialized or OnInitializeFailed
			// on this object.
			UnityPurchasing.Initialize(this, builder);
		}


		/// <summary>
		/// Both references are static, so this reflects initialisation done by any instance.
		/// </summary>
		public bool IsInitialized()
		{
            // Only say we are initialized if both the Purchasing references are set.
            return m_StoreController != null && m_StoreExtensionProvider != null;
		}


		/// <summary>
		/// Called by buttons such as IAPButton. It only logs when purchasing is not initialised or
		/// the product is unknown or not available.
		/// </summary>
		public void BuyProductID(string productId)
		{
			// If Purchasing has been initialized ...
			if (IsInitialized())
			{
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID (productId);

                // If the look up found a product for this device's store and that product is ready to be sold ... 
                if (product != null && product.availableToPurchase)
                {
                    // If remove-ads is already owned, the store is skipped and ads are switched
                    // off locally, as OnInitialized does. Any other product, or remove-ads without
                    // a receipt, starts a real purchase.
                    if(product.definition.id == adId && product.hasReceipt)
                    {
                        Debug.Log("has purchased remove ads and removing them");
                        PlayerPrefs.SetInt("ads_enabled_id", 0);
                        adsOn = false;
                        // Raised synchronously here, before BuyProductID returns.
                        OnPurchaseSuccessful();
                    }
                    else
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                        m_StoreController.InitiatePurchase(product);
                    }
				}
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
			}
			// Otherwise ...
			else
			{
				// ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
				// retrying initiailization.
				Debug.Log("BuyProductID FAIL. Not initialized.");
			}
		}


		// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
		// Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
		public void RestorePurchases()
		{
			// If Purchasing has not yet been set up ...
			if (!IsInitialized())
			{
				// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
				Debug.Log("RestorePurchases FAIL. Not initialized.");
				return;
			}

			// If we are running on an Apple device ... 
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				// ... begin restoring purchases
				Debug.Log("RestorePurchases started ...");

				// Fetch the Apple store-specific subsystem.
				var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
				// Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
				// the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
				apple.RestoreTransactions((result) => {
					// The first phase of restoration. If no more responses are received on ProcessPurchase then 
					// no purchases are available to be restored.
					Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				});
			}
			// Otherwise ...
			else
			{
				// We are not running on an Apple device. No work is necessary to restore purchases.
				Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
			}
		}
			
        /// <summary>
        /// Called by Unity Purchasing after Initialize succeeds. It stores the static references
        /// and checks the remove-ads receipt, so a past purchase turns ads off even when
        /// PlayerPrefs still holds 1.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// Purchasing has succeeded initializing. Collect our Purchasing references.
			Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;

            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            // Logs each configured product's ID, receipt state and localised price.
            for (int i = 0; i < controller.products.all.Length; i++)
            {
                Debug.Log("Product: " + controller.products.all[i].definition.id + " has recipet: " + controller.products.all[i].hasReceipt  + " cost: " + controller.products.all[i].metadata.localizedPriceString);
            }

            // WithID returns null when adId is not among the configured products, hence the null
            // check below.
            var removeAdProduct = controller.products.WithID(adId);
            // If we've already purchased, don't buy again
            if (removeAdProduct != null && removeAdProduct.hasReceipt)
            {
                Debug.Log("has purchased remove ads and removing them");
                PlayerPrefs.SetInt("ads_enabled_id", 0);
                adsOn = false;
                // Listeners that already exist react here; objects created later read adsOn as
                // false in their own Start.
                OnPurchaseSuccessful();
            }
            else
            {
                Debug.Log("has not purchased remove ads");
            }
		}


		public void OnInitializeFailed(InitializationFailureReason error)
		{
			// Purchasing set-up has not succeeded. Check error for reason. 
			Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
		}


		/// <summary>
		/// Called by Unity Purchasing for each completed or restored transaction; returning
		/// Complete tells it the purchase needs no reminder at the next launch.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
            Debug.Log("Purchased thing: " + args.purchasedProduct.definition.id);

            // Ordinal comparison, so the IDs must match exactly, including case.
            if(String.Equals(args.purchasedProduct.definition.id, adId, StringComparison.Ordinal))
            {
                Analytics.CustomEvent("remove ads bought");
                PlayerPrefs.SetInt("ads_enabled_id", 0);
                adsOn = false;
            }

            // Raised for every product, not only remove-ads, so listeners check adsOn themselves,
            // as DestroyOnAdsRemoved does.
            OnPurchaseSuccessful();

            // Return a flag indicating whether this product has completely been received, or if the application needs 
            // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
            // saving purchased products to the cloud, and when that save is delayed. 
			return PurchaseProcessingResult.Complete;
        }

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
			// this reason with the user to guide their troubleshooting actions.
			Debug.LogError(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
            // The same analytics event name is sent whichever product failed.
            Analytics.CustomEvent("remove ads failed");
        }
	}

    /// <summary>
    /// Inspector row pairing a product ID with its Unity Purchasing product type;
    /// InitializePurchasing registers one product per row.
    /// </summary>
    [System.Serializable]
    public class StoreEntry
    {
        public string productId;
        /// <summary>
        /// The Unity Purchasing category, such as consumable or non-consumable, passed to
        /// AddProduct.
        /// </summary>
        public ProductType productType;
    }
