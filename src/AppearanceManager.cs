/*
 * Applies the chosen pitch and ball textures at scene start: it reads the selected ids from GM,
 * swaps a "Random" choice for a random unlocked option, and loads each texture from Resources.
 */
using UnityEngine;

public class AppearanceManager : MonoBehaviour
{
    public GameObject ball;
    private GameObject _pitch;

    // Use this for initialization
    void Start()
    {
        if (this.ball == null)
        {
            this.ball = GameObject.FindGameObjectWithTag("Ball");
        }

        this._pitch = GameObject.FindGameObjectWithTag("Pitch");

        PitchOption pitch = GM.instance.Pitches.GetPitchWithId(GM.instance.PitchId);
        BallOption ball = GM.instance.Balls.GetBallWithId(GM.instance.BallId);

        // The "Random" option is replaced by a concrete unlocked pitch before its texture path is
        // read.
        if (pitch.Name == "Random")
        {
            pitch = GM.instance.Pitches.GetRandomUnlockedPitch();
        }

        Texture pitch_texture = Resources.Load<Texture>(pitch.TexturePath);

        // If nothing is loaded, the pitch keeps its current material texture.
        if (pitch_texture)
        {
            Renderer renderer = this._pitch.GetComponent<Renderer>();
            renderer.material.SetTexture("_MainTex", pitch_texture);
        }

        if (ball.Name == "Random")
        {
            ball = GM.instance.Balls.GetRandomUnlockedBall();
        }

        Texture ball_texture = Resources.Load<Texture>(ball.TexturePath);

        if (ball_texture)
        {
            Renderer renderer = this.ball.GetComponent<Renderer>();
            renderer.material.SetTexture("_MainTex", ball_texture);
        }
    }
}
