/*
 * Serializable holder for an array of unlocked product id strings.
 */
using System;
using UnityEngine;

[Serializable]
public class CloudSave
{
	public string[] unlockedProducts;
}
