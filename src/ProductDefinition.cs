/*
 * Describes one purchasable item: its catalogue id, per-store product ids, category, linked
 * product ids, texture key and price. GetText picks a display name by category, and IDs turns the
 * store ids into the mapping Unity IAP registers.
 */
using System;
using System.Text;
using System.Collections.Generic;

//simple data structure to be used in the "catalog"

public class ProductDefinition
{
    public string Id;
    public string PlayStore;
    public string AppStore;

    /// <summary>
    /// Ball names are split from TextureKey, packs and pitches use localized keys, and other
    /// categories fall back to Id.
    /// </summary>
    public string GetText()
    {
        switch (Category)
        {
            case ProductCategory.Ball:
                return ProcessName();
            case ProductCategory.BallPack:
                return SmartLocalization.LanguageManager.Instance.GetTextValue("Store." + Id);
            case ProductCategory.Pitch:
                return SmartLocalization.LanguageManager.Instance.GetTextValue("Pitches." + TextureKey);
            case ProductCategory.PitchPack:
                return SmartLocalization.LanguageManager.Instance.GetTextValue("Pitches." + TextureKey);
        }
        return Id;
    }

    public UnityEngine.Purchasing.ProductType Type;
    public ProductCategory Category;
    public List<string> AssociatedProducts = new List<string>();
    public string TextureKey;
    public int Price;
    /// <summary>
    /// Checks only the Play Store id; AppStore has no effect here.
    /// </summary>
    public bool CanBeBought
    {
        get
        {
            return !string.IsNullOrEmpty(PlayStore);
        }
    }

    public UnityEngine.Purchasing.IDs IDs
    {
        get
        {
            // Each non-empty store id is added under its store name; with neither set, the IDs
            // stay empty.
            var ids = new UnityEngine.Purchasing.IDs();

            if (!string.IsNullOrEmpty(PlayStore))
            {
                ids.Add(PlayStore, UnityEngine.Purchasing.GooglePlay.Name);
            }

            if (!string.IsNullOrEmpty(AppStore))
            {
                ids.Add(AppStore, UnityEngine.Purchasing.AppleAppStore.Name);
            }

            return ids;
        }
    }

    /// <summary>
    /// Defaults to price 2000 and a non-consumable type; a null associated list becomes an empty
    /// one.
    /// </summary>
    public ProductDefinition(string id, 
        ProductCategory category,
        string textureKey = null,
        int price = 2000,
        List<string> associated = null,
        UnityEngine.Purchasing.ProductType type = UnityEngine.Purchasing.ProductType.NonConsumable, 
        string playStore = null, 
        string appStore = null
        )
    {
        Id = id;
        Type = type;
        Category = category;
        AssociatedProducts = associated ?? new List<string>();
        PlayStore = playStore;
        AppStore = appStore;
        TextureKey = textureKey;
        Price = price;
    }

    /// <summary>
    /// Adds a space before each capital letter except the first, so "GoldenBall" becomes "Golden
    /// Ball". Needs a non-null TextureKey.
    /// </summary>
    string ProcessName()
    {
        var builder = new StringBuilder();
        for (int i = 0; i < TextureKey.Length; i++)
        {
            if (Char.IsUpper(TextureKey[i]) && i > 0)
            {
                builder.Append(" ");
            }
            builder.Append(TextureKey[i]);
        }

        return builder.ToString();
    }
}
