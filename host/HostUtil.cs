/*
 * Creates named scene objects for the builders: Obj parents a new GameObject when a parent is
 * given, and Text, Img and Btn add UI components to it.
 */
using UnityEngine;
using UnityEngine.UI;

// Small helpers the scene builders share: objects with the widgets the scripts bind.
static partial class Scenes
{
    public static GameObject Obj(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform);
        }
        return go;
    }

    public static Text Text(string name, GameObject parent, string text = "")
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Img(string name, GameObject parent)
    {
        return Obj(name, parent).AddComponent<Image>();
    }

    public static Button Btn(string name, GameObject parent, string label)
    {
        GameObject go = Obj(name, parent);
        go.AddComponent<Image>();
        // Image, Text and Button share one object, so a button's label is read from the button
        // object itself.
        go.AddComponent<Text>().text = label;
        return go.AddComponent<Button>();
    }
}
