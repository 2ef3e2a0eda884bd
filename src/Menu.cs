/*
 * Moves the game camera to the next preset camera in a list by tweening its position and rotation,
 * and resets the ball through the match manager that fits the game mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu : MonoBehaviour {

    public List<Camera> Cameras;

    int activeCameraIndex;
    public Camera gameCamera;

    public void ChangeCamera()
    {
        // Wraps to 0 after the last camera; the index starts at 0, so the first call moves to the
        // second camera.
        activeCameraIndex++;
        if (activeCameraIndex == Cameras.Count)
        {
            activeCameraIndex = 0;
        }
        Camera nextCamera = Cameras[activeCameraIndex];
        StartCoroutine(Transition(nextCamera));
    }

    public void ResetBall()
    {
        if(GM.instance.GameMode == Globals.GameMode.Multiplayer)
        {
            MatchManagerMultiplayer.instance.ResetBallPosition();
        } else
        {
            MatchManager.instance.ResetBallPosition();
        }
    }

    IEnumerator Transition(Camera targetCamera)
    {
        float t = 0f;
        Vector3 startingPos = gameCamera.transform.position;
        Quaternion startingRotation = gameCamera.transform.rotation;
        while (t < 1f)
        {
            // t grows by twice the frame time, so the move takes about half a second, and an
            // overshoot past 1 on the last frame is clamped by Lerp.
            t += Time.deltaTime * 2f;
            gameCamera.transform.position = Vector3.Lerp(startingPos, targetCamera.transform.position, t);
            gameCamera.transform.rotation = Quaternion.Lerp(startingRotation, targetCamera.transform.rotation, t);
            yield return 0;
        }

        // Projection mode and size switch only once the move has ended.
        gameCamera.orthographic = targetCamera.orthographic;
        if (gameCamera.orthographic)
        {
            gameCamera.orthographicSize = targetCamera.orthographicSize;
        }
    }
}
