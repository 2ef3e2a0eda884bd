/*
 * Fades a menu item by changing only the alpha of the first Text on it or its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonTextOnlyMenuItemAlpha  : MenuItemAlphaBase {
	
	public override void SetAlpha(float alpha) {
        Text text = base.gameObject.GetComponentInChildren<Text>();
        text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
	}
}
