/*
 * Animates a list of menu items in or out one after another, fading each through its
 * MenuItemAlphaBase component and sliding it vertically, and shows or hides the panel that holds
 * them. DisplayMenu and HideMenuAndExecuteAction both go through ToggleMainMenuElements, which
 * starts one iTween per item. Each tween calls MainMenuItemAnimationCompleted by name when it
 * ends. Only when every item has reported does the menu mark itself shown, or, when hiding,
 * restore item positions and deactivate the panel, before running the stored action once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class MainMenuHandlers : MonoBehaviour
{
    public float ManuItemAnimationDuration = 0.25f;
    public float MenuItemAnimationStagger = 0.15f;
    public float MenuItemOffsetFactor = 3f;
    public GameObject Panel;
    public List<GameObject> Items;
    /// <summary>
    /// Becomes true only after a show animation has finished on all items, so hiding is refused
    /// before that, including while the items are still animating in.
    /// </summary>
    bool _isShown = false;
    int _completedItemAnimations = 0;
    bool _shouldShow = false;
    Action _actionToBeExecutedAfterAnimationFinish;

    // Use this for initialization
    public void Start()
    {
        Panel.SetActive(false);
    }

    /// <summary>
    /// A null action leaves any previously stored action in place rather than clearing it.
    /// </summary>
    public void DisplayMenu(Action action = null)
    { 
        Panel.SetActive(true);
        if(action != null)
            _actionToBeExecutedAfterAnimationFinish = action;
        ToggleMainMenuElements(true);
    }

    public void HideMenuAndExecuteAction(Action action)
    {
        if (!_isShown)
            return;
        
        _actionToBeExecutedAfterAnimationFinish = action;
        ToggleMainMenuElements(false);
    }

    /// <summary>
    /// Items without a MenuItemAlphaBase component are skipped here, so they are only moved and
    /// never faded.
    /// </summary>
    public void ButtonAlphaToValue(GameObject button, float alpha)
    {
        var menuItem = button.GetComponent<MenuItemAlphaBase>();
        if (menuItem)
            menuItem.SetAlpha(alpha);
    }

    public void ToggleMainMenuElements(bool shouldShow)
    {
        foreach(GameObject item in Items)
        {
            // Each item is set to the start of its fade before its staggered delay begins: 0
            // before showing, 1 before hiding.
            ButtonAlphaToValue(item, shouldShow ? 0 : 1);
        }
        _completedItemAnimations = 0;
        _isShown = false;
        _shouldShow = shouldShow;

        for(int i = 0; i < Items.Count; i++)
        {
            // Showing runs items front to back and hiding runs them back to front, so the last
            // item leaves first; with stagger 0.15 and three items the delays are 0, 0.15 and 0.3
            // seconds.
            var index = shouldShow ? i : Items.Count - 1 - i;
            var currentButton = Items[index];
            var currentDelay = i * MenuItemAnimationStagger;
            var initialPosition = currentButton.transform.position;
            iTween.ValueTo(gameObject, iTween.Hash("from", shouldShow ? 0f : 1f, "to", shouldShow ? 1f : 0f, "ignoretimescale", true, "delay", currentDelay, "easetype", shouldShow ? "easeOutBack" : "easeInBack", "time", ManuItemAnimationDuration, "oncomplete", "MainMenuItemAnimationCompleted", 
            "onupdate", new Action<object>(newVal => {
                        ButtonAlphaToValue(currentButton, (float)newVal);
                        // At value 1 the item sits at the position recorded when its tween was set
                        // up, and at 0 it sits MenuItemOffsetFactor lower; with factor 3 and value
                        // 0.5 it is 1.5 below.
                        var newPosition = initialPosition.y - MenuItemOffsetFactor * (1 - (float)newVal);
                        currentButton.transform.position = new Vector3(initialPosition.x, newPosition, initialPosition.z);
                    })
                ));
        }
    }

    public void MainMenuItemAnimationCompleted()
    {
        _completedItemAnimations++;
        // Completions are counted against Items.Count, so an empty list never completes and the
        // panel and action stay pending.
        if(_completedItemAnimations == Items.Count)
        {
            if(_shouldShow)
                _isShown = true;

            else{
                for(int i = 0; i < Items.Count; i++)
                {
                    var currentButton = Items[i];
                    var initialPosition = currentButton.transform.position;
                    // A hide leaves every item MenuItemOffsetFactor below where it started, and
                    // adding the factor back restores it before the next show records its
                    // position.
                    var newPosition = initialPosition.y + MenuItemOffsetFactor;
                    currentButton.transform.position = new Vector3(initialPosition.x, newPosition, initialPosition.z);
                }
                Panel.SetActive(false);
            }
            if(_actionToBeExecutedAfterAnimationFinish != null)
            {
                _actionToBeExecutedAfterAnimationFinish();
                _actionToBeExecutedAfterAnimationFinish = null;
            }
        }
    }
}
