/*
 * Keeps a single analytics object alive across scene loads and sends Unity Analytics custom events
 * for game start and store opening.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsManager : MonoBehaviour
{
    public static AnalyticsManager instance = null;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A later copy, such as one made when a scene reloads, destroys itself so only the
            // first instance stays.
            Destroy(this.gameObject);
        }
    }

    public void RegisterGameStart(string eventName)
    {
        Analytics.CustomEvent(eventName, null);
    }

    public void RegisterStoreOpen(string sourceName)
    {
        Analytics.CustomEvent("OpenStore", new Dictionary<string, object>
        {
          { "source", sourceName },
        });
    }
}
