/*
 * Base component with an empty SetAlpha, which menu fades call for each item.
 */
using UnityEngine;

public class MenuItemAlphaBase : MonoBehaviour
{
    public MenuItemAlphaBase() : base()
    {
        
    }

    public virtual void SetAlpha(float value)
    {
    }
}
