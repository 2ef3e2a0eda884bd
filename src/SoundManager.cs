using UnityEngine;

/// <summary>
/// Persistent singleton playing the match sound effects through one AudioSource: the crowd chant
/// and the spinning coin loop on it as its clip, the others are one-shots over them. Nothing
/// plays while sound effects are off in the settings, and a loop stops when they are turned off.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance = null;

    public AudioSource EffectsSource;
    public AudioClip WhistleLong;
    public AudioClip WhistleShort;
    public AudioClip CrowdChant;
    public AudioClip CoinToss;
    public AudioClip CoinDrop;
    public AudioClip Spring;
    public AudioClip FootballKick;
    public AudioClip MissedChance;

    // A spring force or a squared ball speed at or above these plays at full volume.
    public float MaxSpringForce = 2000f;
    public float MaxKickSpeedSquared = 400f;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (!SoundsEnabled && EffectsSource.isPlaying)
        {
            EffectsSource.Stop();
        }
    }

    bool SoundsEnabled
    {
        get { return GM.instance.Settings.AreSoundEffectsEnabled; }
    }

    public void PlayWhistleLong()
    {
        PlayOnce(WhistleLong, 1f);
    }

    public void PlayWhistleShort()
    {
        PlayOnce(WhistleShort, 1f);
    }

    public void PlayCrowdChant()
    {
        PlayLoop(CrowdChant);
    }

    public void StopCrowdChant()
    {
        StopLoop(CrowdChant);
    }

    public void PlayCoinTossSound()
    {
        PlayLoop(CoinToss);
    }

    public void StopCoinTossSound()
    {
        StopLoop(CoinToss);
    }

    public void PlayCoinDropSound()
    {
        PlayOnce(CoinDrop, 1f);
    }

    /// <summary>
    /// Louder the harder the released player was pulled.
    /// </summary>
    public void PlaySpringSound(float forceMagnitude)
    {
        PlayOnce(Spring, Mathf.Clamp01(forceMagnitude / MaxSpringForce));
    }

    /// <summary>
    /// Louder the faster the ball goes (the caller passes its squared speed).
    /// </summary>
    public void PlayFootballKickSound(float sqrSpeed)
    {
        PlayOnce(FootballKick, Mathf.Clamp01(sqrSpeed / MaxKickSpeedSquared));
    }

    public void PlayMissedChanceSound()
    {
        PlayOnce(MissedChance, 1f);
    }

    void PlayOnce(AudioClip clip, float volume)
    {
        if (SoundsEnabled && volume > 0f)
        {
            EffectsSource.PlayOneShot(clip, volume);
        }
    }

    void PlayLoop(AudioClip clip)
    {
        if (SoundsEnabled)
        {
            EffectsSource.clip = clip;
            EffectsSource.loop = true;
            EffectsSource.Play();
        }
    }

    void StopLoop(AudioClip clip)
    {
        if (EffectsSource.clip == clip)
        {
            EffectsSource.Stop();
        }
    }
}
