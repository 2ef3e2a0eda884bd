/*
 * Shared data for store options. An option counts as unlocked when it has no store id, or when
 * that id is found in any of three product collections held by the GM settings.
 */
using System;
using System.Linq;
using UnityEngine;

public class OptionBase
{
	public int Id;

	public string StoreId;

	public string PreviewImagePath;

	public string TexturePath;

	public string Name;

	public virtual string TextureKey { get; set; }

	public bool IsUnlocked()
	{
		// The checks short-circuit, so an empty StoreId returns true without reading the settings.
		return string.IsNullOrEmpty(this.StoreId) || GM.instance.Settings.UnlockedProducts.Contains(this.StoreId) || GM.instance.Settings.PurchasedProducts.Contains(this.StoreId) || GM.instance.Settings.CloudUnlockedProducts.Contains(this.StoreId);
	}
}
