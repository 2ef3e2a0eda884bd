/*
 * MessageBox that reads GM.instance.Tutorials and loads its icons from the Tutorials resource
 * folder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBox : MessageBox
{
    protected override string IconRoot
    {
        get
        {
            return "Tutorials";
        }
    }

    public override Queue<Message> Messages()
    {
        return GM.instance.Tutorials;
    }
}
