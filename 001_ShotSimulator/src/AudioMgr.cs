using UnityEngine;

/// <summary>
/// The app's sound effects (clips under Resources "Audios/"). Nothing plays while the effect
/// switch (UserSettings.openEffect) is off; background music is left to each game.
/// </summary>
public class AudioMgr : MonoBehaviour
{
    public static AudioMgr ins;

    /// <summary>
    /// Set when a game scene is reloaded for another round; GameMgr then plays the start voice
    /// again and clears it.
    /// </summary>
    public static bool bNeedPlayStartAudio = false;

    private AudioSource _audioSource;

    public static void Init()
    {
        if (ins)
        {
            return;
        }
        GameObject go = new GameObject(nameof(AudioMgr));
        ins = go.AddComponent<AudioMgr>();
        ins._audioSource = go.AddComponent<AudioSource>();
        DontDestroyOnLoad(go);
    }

    /// <summary>
    /// The AudioSource of target, added on first use, so a sound plays where its object is.
    /// </summary>
    public static AudioSource GetAudioSource(GameObject target)
    {
        AudioSource audioSource = target.GetComponent<AudioSource>();
        if (!audioSource)
        {
            audioSource = target.AddComponent<AudioSource>();
        }
        return audioSource;
    }

    /// <summary>
    /// Plays the clip at Resources path on audioSource, which it replaces the clip of; with no
    /// source the clip plays on AudioMgr's own source, over whatever it is playing.
    /// </summary>
    public void Play(string path, AudioSource audioSource)
    {
        if (!UserSettings.ins.openEffect)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (audioSource)
        {
            audioSource.clip = clip;
            audioSource.Play();
        }
        else
        {
            _audioSource.PlayOneShot(clip);
        }
    }

    public void PlayBtn()
    {
        Play("Audios/btn", null);
    }

    public void PlayShoot(AudioSource audioSource)
    {
        Play("Audios/shoot", audioSource);
    }

    public void PlayGunShoot(AudioSource audioSource)
    {
        Play("Audios/gun_shoot", audioSource);
    }

    public void PlayHit(AudioSource audioSource)
    {
        Play("Audios/hit", audioSource);
    }

    public void PlayArrowEnter()
    {
        Play("Audios/arrow_enter", null);
    }

    /// <summary>
    /// The crowd after a shot: a cheer for a good one, a sigh otherwise.
    /// </summary>
    public void PlayCheer(bool good)
    {
        Play(good ? "Audios/cheer" : "Audios/sigh", null);
    }

    public void PlayWin()
    {
        Play("Audios/win", null);
    }

    /// <summary>
    /// The gun's chamber was loaded.
    /// </summary>
    public void PlayBeLoaded()
    {
        Play("Audios/be_loaded", null);
    }

    /// <summary>
    /// An animal's sound, e.g. "wolf_die", played on the animal's own source.
    /// </summary>
    public void PlayAnimalEffect(string name, AudioSource audioSource)
    {
        Play("Audios/Animal/" + name, audioSource);
    }

    /// <summary>
    /// The start voice of the game GameMgr.gameType names.
    /// </summary>
    public void PlayStartAudioByGameType()
    {
        Play("Audios/GameStart/" + GameMgr.gameType, null);
    }
}
