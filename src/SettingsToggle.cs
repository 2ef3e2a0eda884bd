/*
 * Binds a UI Toggle to one of two audio settings chosen by Key; any other Key leaves the toggle
 * unbound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsToggle : MonoBehaviour
{
    public string Key;

    void Start()
    {
        // Copies the stored setting into the toggle on start.
        if(Key == "Music")
            gameObject.GetComponent<Toggle>().isOn = GM.instance.Settings.IsMusicEnabled;
        if(Key == "SoundEffects")
            gameObject.GetComponent<Toggle>().isOn = GM.instance.Settings.AreSoundEffectsEnabled;
    }
    void Update()
    {
    }

    public void OnValueChanged()
    {
        // Reads the toggle's current state and stores it in the setting chosen by Key.
        var isOn = gameObject.GetComponent<Toggle>().isOn;
        if(Key == "Music")
            GM.instance.Settings.IsMusicEnabled = isOn;
        if(Key == "SoundEffects")
            GM.instance.Settings.AreSoundEffectsEnabled = isOn;
    }
}
