/*
 * Fills the store's scroll list with products for the selected category and subcategory. Start
 * builds a fixed pool of list items once. The selection buttons only change indices. Update
 * compares those indices with the last shown ones, relabels the category and subcategory texts
 * through LanguageManager, and rebuilds the list from Purchaser.Service. PrepareToShow resets the
 * indices to -1 so the next frame always refreshes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using SmartLocalization;

public class ProductsHandler : MainMenuHandlers {
  private List<string> _categories = new List<string>() { "Balls", "Pitches" };
  private List<string> _subcategories = new List<string>() { "Packs", "Items" };
  private int _currentCategoryIndex;
  /// <summary>
  /// -1 never matches a valid index, so the first Update after Start or PrepareToShow always
  /// refreshes.
  /// </summary>
  private int _lastCategoryIndex = -1;
  private int _currentSubCategoryIndex;
  private int _lastSubCategoryIndex = -1;

  public GameObject ScrollView;
  public GameObject ItemTemplate;
  public Purchaser Purchaser;
  public Button RewardedAdButton;
  public Text CategoryLabel;
  public Text SubcategoryLabel;
  /// <summary>
  /// Size of the item pool built in Start; the list never shows more rows than this.
  /// </summary>
  public int MaxNumberOfItems = 30;

  private List<GameObject> _items;
  public MainMenuHandlers Caller;
  public GameObject RestoreContainer;
  public GameObject NonRestoreContainer;

  private void Start() {
    base.Start();
    _items = new List<GameObject>();
    var scroller = ScrollView.GetComponent<ScrollRect>();
    // Each item moves down by (5 + height) × i, scaled by lossyScale.y. For example, with a height
    // of 100 at scale 1, item 2 sits 210 units below item 0.
    for (var i = 0; i < MaxNumberOfItems; i++) {
      var item = Instantiate(ItemTemplate);
      item.transform.SetParent(scroller.content, false);
      var itemRT = item.GetComponent<RectTransform>();
      var offset = -(5 + itemRT.rect.height) * i * itemRT.lossyScale.y;
      itemRT.position = new Vector3(itemRT.position.x, itemRT.position.y + offset, itemRT.position.z);
      _items.Add(item);
      item.SetActive(false);
    }
  }

  public void PrepareToShow() {
    try {
      RestoreContainer.SetActive(false);
      NonRestoreContainer.SetActive(true);
      _lastCategoryIndex = -1;
      _lastSubCategoryIndex = -1;
      _currentCategoryIndex = 0;
      _currentSubCategoryIndex = 0;
      RewardedAdButton.enabled = AdsManager.instance.IsRewardedAdReady();
    }
    catch (Exception e) {
      // Any failure while preparing is written into the first item's title, so it can be seen on
      // the device.
      var item = _items[0].GetComponent<ProductItem>();
      item.Title.text = e.Message + " : " + e.StackTrace;
    }
  }

  public void RestorePurchases() {
    Purchaser.RestorePurchases();
  }

  private void CreateListOfProducts() {
    var products = Purchaser.Service.GetProductsWithCategory(GetCategory());
    var firstItemRT = _items[0].GetComponent<RectTransform>();
    // Matches the 5-unit gaps used in Start. For example, 3 items of height 100 give 2×5 + 300 =
    // 310.
    var totalHeight = (products.Count - 1) * 5 + products.Count * firstItemRT.rect.height;

    for (var i = 0; i < products.Count; i++) {
      var product = products[i];
      var item = _items[i];
      // add item in the scroll view
      var productItem = item.GetComponent<ProductItem>();
      productItem.Purchaser = Purchaser;
      productItem.SetProduct(product);
      item.SetActive(true);

      Debug.Log(product.GetText());
    }

    // Pooled items beyond the product count are hidden instead of destroyed.
    for (var i = products.Count; i < MaxNumberOfItems; i++) {
      _items[i].SetActive(false);
    }

    var scroller = ScrollView.GetComponent<ScrollRect>();
    // Each rebuild scrolls the list back to the top.
    scroller.verticalNormalizedPosition = 1;
    scroller.content.sizeDelta = new Vector2(scroller.content.sizeDelta.x, totalHeight);
  }

  /// <summary>
  /// Any category other than "Balls" maps to a pitch category.
  /// </summary>
  private ProductCategory GetCategory() {
    var category = _categories[_currentCategoryIndex];
    var subcategory = _subcategories[_currentSubCategoryIndex];

    if (category == "Balls") {
      return subcategory == "Packs" ? ProductCategory.BallPack : ProductCategory.Ball;
    }
    else {
      return subcategory == "Packs" ? ProductCategory.PitchPack : ProductCategory.Pitch;
    }
  }

  private void Update() {
    var mustRefresh = false;

    if (_lastCategoryIndex != _currentCategoryIndex) {
      _lastCategoryIndex = _currentCategoryIndex;
      var category = _categories[_currentCategoryIndex];
      CategoryLabel.text = LanguageManager.Instance.GetTextValue("Store.Category" + category);
      mustRefresh = true;
    }

    if (_lastSubCategoryIndex != _currentSubCategoryIndex) {
      _lastSubCategoryIndex = _currentSubCategoryIndex;
      var subcategory = _subcategories[_currentSubCategoryIndex];
      SubcategoryLabel.text = LanguageManager.Instance.GetTextValue("Store.SubCategory" + subcategory);
      mustRefresh = true;
    }

    if (mustRefresh) {
      CreateListOfProducts();
    }
  }

  public void NextCategory() {
    // Wraps around, so Next from the last category returns to index 0 and Previous from 0 goes to
    // the last.
    _currentCategoryIndex = _currentCategoryIndex == _categories.Count - 1 ? 0 : _currentCategoryIndex + 1;
  }

  public void PreviousCategory() {
    _currentCategoryIndex = _currentCategoryIndex == 0 ? _categories.Count - 1 : _currentCategoryIndex - 1;
  }

  public void NextSubCategory() {
    _currentSubCategoryIndex = _currentSubCategoryIndex == _subcategories.Count - 1 ? 0 : _currentSubCategoryIndex + 1;
  }

  public void PreviousSubCategory() {
    _currentSubCategoryIndex = _currentSubCategoryIndex == 0 ? _subcategories.Count - 1 : _currentSubCategoryIndex - 1;
  }
}
