/*
 * Subclass that adds nothing and takes all behavior from MainMenuHandlers.
 */
using UnityEngine;

public class AboutScript : MainMenuHandlers {
}
