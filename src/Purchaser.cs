/*
 * Wraps Unity IAP for the store. The static controller and extension provider are shared by every
 * Purchaser, so the store is initialized once and later instances reuse it. Products from
 * ProductService are registered with their store IDs. OnInitialized syncs already-owned products
 * into GM settings, and ProcessPurchase records new purchases, including associated products.
 * Results reach the UI through the PurchaseSuccess, PurchaseFailed and PurchasesRestored events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Id is the product definition id. ErrorMessage and ErrorReason are set only by OnPurchaseFailed.
/// </summary>
public class PurchaserEventArgs : EventArgs {
  public string Id;
  public string ErrorMessage;
  public PurchaseFailureReason ErrorReason;
}

public class Purchaser : MonoBehaviour, IStoreListener {
  public Text Status;
  public ProductService Service { get; private set; }
  public event EventHandler<PurchaserEventArgs> PurchaseSuccess;
  public event EventHandler<PurchaserEventArgs> PurchaseFailed;
  public event EventHandler<PurchaserEventArgs> PurchasesRestored;
  /// <summary>
  /// Null until OnInitialized runs. IsInitialized, BuyProductID, RestorePurchases and GetProduct
  /// depend on it being set.
  /// </summary>
  static IStoreController m_StoreController;
  static IExtensionProvider m_StoreExtensionProvider;

  void Start() {
    Service = new ProductService();

    if (m_StoreController == null) {
      InitializePurchasing();
    }
  }

  public void InitializePurchasing() {
    if (IsInitialized()) {
      return;
    }

    var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
    // Each product is registered under its own id, its type and its per-store IDs.
    var products = Service.GetProductsWithStoreDefinitions();

    foreach (var product in products) {
      builder.AddProduct(product.Id, product.Type, product.IDs);
    }

    // Initialization is asynchronous; the outcome arrives in OnInitialized or OnInitializeFailed.
    UnityPurchasing.Initialize(this, builder);
  }

  private bool IsInitialized() {
    return m_StoreController != null && m_StoreExtensionProvider != null;
  }

  public void BuyProductID(string productId) {
    try {
      if (IsInitialized()) {
        Product product = m_StoreController.products.WithID(productId);
        // A product that already has a receipt raises PurchaseSuccess straight away, without
        // charging again.
        if (product != null && product.hasReceipt) {
          if (PurchaseSuccess != null) {
            PurchaseSuccess(this, new PurchaserEventArgs { Id = product.definition.id });
          }
        }
        else if (product != null && product.availableToPurchase) {
          Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
          // The result comes back later through ProcessPurchase or OnPurchaseFailed.
          m_StoreController.InitiatePurchase(product);
        }
        else {
          Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
        }
      }
      else {
        Debug.Log("BuyProductID FAIL. Not initialized.");
      }
    }
    catch (Exception e) {
      Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
    }
  }

  public void RestorePurchases() {
    if (!IsInitialized()) {
      Debug.Log("RestorePurchases FAIL. Not initialized.");
      return;
    }

    // Restore runs only on iPhone and macOS players; other platforms just log.
    if (Application.platform == RuntimePlatform.IPhonePlayer ||
        Application.platform == RuntimePlatform.OSXPlayer) {
      Debug.Log("RestorePurchases started ...");
      var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
      // PurchasesRestored fires whatever the result is; restored products themselves arrive
      // through ProcessPurchase.
      apple.RestoreTransactions((bool result) => {
        if (PurchasesRestored != null) {
          PurchasesRestored(this, new PurchaserEventArgs());
        }

        Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
      });
    }
    else {
      Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
    }
  }

  public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
    Debug.Log("OnInitialized: PASS");
    m_StoreController = controller;
    m_StoreExtensionProvider = extensions;

    // The owned-product sync into settings and the status text run only when a Status text is
    // assigned.
    if (Status != null) {
      var products = m_StoreController.products.all.ToList();
      var purchasedProducts = products.Where(p => p.hasReceipt).ToList();
      var purchasedProductsIds = purchasedProducts.Select(p => p.definition.id).ToList();
      var productsDefinition = new List<string>();
      // Each owned product adds its own id and any associated product ids, so a pack unlocks its
      // contents.
      var myProducts = Service.GetProductsByIdList(purchasedProductsIds);
      foreach (var prod in myProducts) {
        if (prod.AssociatedProducts != null) {
          productsDefinition.AddRange(prod.AssociatedProducts);
        }

        productsDefinition.Add(prod.Id);
      }

      GM.instance.Settings.LoadPurchasedProducts(productsDefinition);
      Debug.Log("Purchases Synchronized.");

      var allIds = string.Join(",", products.Select(p => p.definition.id).ToArray());
      Status.text = "Initialized. Loaded: " + products.Count.ToString() + " products.\n" + allIds;
    }
  }

  public void OnInitializeFailed(InitializationFailureReason error) {
    Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    if (Status != null) {
      Status.text = "OnInitializeFailed InitializationFailureReason:" + error;
    }
  }

  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
    Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
    var product = Service.GetProductsById(args.purchasedProduct.definition.id).FirstOrDefault();

    if (product != null) {
      var mustSave = GM.instance.Settings.SavePurchasedProduct(product.Id);
      if (product.AssociatedProducts != null && product.AssociatedProducts.Count > 0) {
        foreach (var associated in product.AssociatedProducts) {
          // The save call comes before || so it runs for every associated product even after
          // mustSave is true. The cloud save then happens once if anything changed.
          mustSave = GM.instance.Settings.SavePurchasedProduct(associated) || mustSave;
        }
      }

      if (mustSave) {
        CloudSavedGameManager.Save();
      }
    }

    if (PurchaseSuccess != null) {
      PurchaseSuccess(this, new PurchaserEventArgs { Id = args.purchasedProduct.definition.id });
    }

    // Complete tells the store the purchase is finished, so it is not delivered again.
    return PurchaseProcessingResult.Complete;
  }

  public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
    if (PurchaseFailed != null) {
      PurchaseFailed(this, new PurchaserEventArgs {
        Id = product.definition.id,
        ErrorMessage = failureReason.ToString(),
        ErrorReason = failureReason
      });
    }

    Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
          product.definition.storeSpecificId, failureReason));
  }

  public Product GetProduct(string id) {
    if (m_StoreController == null) {
      return null;
    }
    else {
      // Returns null both before initialization and when no product has that definition id.
      return m_StoreController.products.all.ToList().Where(p => p.definition.id == id).FirstOrDefault();
    }
  }

  public ProductCollection GetProductsList() {
    return m_StoreController.products;
  }

  /// <summary>
  /// Same as BuyProductID.
  /// </summary>
  public void BuyProduct(string id) {
    BuyProductID(id);
  }
}
