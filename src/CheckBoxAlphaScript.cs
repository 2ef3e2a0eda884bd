/*
 * Fades a menu item as a whole by giving every Image and Text on the object and its descendants
 * the same alpha, while keeping each one's RGB. By these calls' defaults, inactive children are
 * skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckBoxAlphaScript : MenuItemAlphaBase {

    public override void SetAlpha(float alpha) {
        Image[] images = base.gameObject.GetComponentsInChildren<Image>();
        if (images != null) {
            foreach (var item in images) {                
                item.color = new Color(item.color.r, item.color.g, item.color.b, alpha);
            }
        }
        Text[] texts = base.gameObject.GetComponentsInChildren<Text>();
        if (texts != null) {
            foreach (var item in texts) {
                item.color = new Color(item.color.r, item.color.g, item.color.b, alpha);
            }
        }
    }
}
