/*
 * Fades a button by giving its own Image and the first Text on it or its children the same alpha,
 * leaving their RGB unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonTextStandardMenuItemAlpha : MenuItemAlphaBase {
    
    public override void SetAlpha(float alpha) {
        Image image = base.gameObject.GetComponent<Image>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        Text text = base.gameObject.GetComponentInChildren<Text>();
        text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
    }
}
