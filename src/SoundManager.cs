/*
 * Keeps one persistent audio object that other scripts reach through the static instance to play
 * short clips on one source and to set effects and music volume on two separate sources.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    //***Public Variables***
    public AudioSource bgAudioSource;
    public AudioSource soundsAudioSource;
    public AudioClip buttonClickClip;
    public AudioClip coinPopClip;
    public AudioClip coinPickClip;
    public AudioClip explosionClip;
    public AudioClip purchaseClip;
    public AudioClip levelCompleteClip;
    public AudioClip coinsCounting;
    public AudioClip ballHit;
    public AudioClip carHit;

    public static SoundManager instance;

    // Use this for initialization
    void Awake()
    {
        // The first SoundManager to wake becomes the shared instance, and any later copy destroys
        // its own game object.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);
    }
    public void PlayOneShotClip(AudioClip clip)
    {
        soundsAudioSource.PlayOneShot(clip);
    }

    public void SetSoundFx(float volume)
    {
        soundsAudioSource.volume = volume;
    }

    public void SetMusicFx(float volume)
    {
        bgAudioSource.volume = volume;
    }
}
