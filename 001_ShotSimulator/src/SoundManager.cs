/*
 * Singleton that plays looping background music on one lazily created AudioSource and plays sound
 * effects on AudioSources added to a shared object, loading clips from Resources by path. Both
 * volumes are stored in PlayerPrefs and restored in InitManager. Each frame, Update destroys
 * effect sources that have stopped, so a handle returned by PlaySoundEffect is invalid once its
 * clip ends.
 */
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;
public class SoundManager : MonoSingleton<SoundManager>
{
    // BGM背景音乐
    private float bgmVolume = 1f;
    AudioSource bgmAudioSource;

    //音效

    List<AudioSource> soundList = new List<AudioSource>();

    private float soundEffectVolume = 1f;

    public override void InitManager()
    {
        base.InitManager();
        // Falls back to 1 when nothing is stored; the setter writes the value back to PlayerPrefs.
        SetBGMVolume(PlayerPrefs.HasKey("BGMVolume") ? PlayerPrefs.GetFloat("BGMVolume") : 1f);
        SetSoundEffectsVolume(PlayerPrefs.HasKey("SoundEffectVolume") ? PlayerPrefs.GetFloat("SoundEffectVolume") : 1f);
    }
    private void Update()
    {
        // Iterating backwards keeps the indices valid during removal. A paused source also reports
        // not playing, so it is removed.
        for (int i = soundList.Count - 1; i >= 0; i--)
        {
            if (!soundList[i].isPlaying)
            {
                Destroy(soundList[i]);
                soundList.RemoveAt(i);
            }
        }
    }
    #region BGM
    private GameObject m_SoundEffectObj;
    public void PlayBGM(string path)
    {
        if (bgmAudioSource == null)
        {
            GameObject obj = new GameObject("BGM");
            bgmAudioSource = obj.AddComponent<AudioSource>();
           
        }
        AudioClip clip = Resources.Load<AudioClip>(path);

        bgmAudioSource.loop = true;
        bgmAudioSource.clip = clip;
        bgmAudioSource.volume = bgmVolume;
        bgmAudioSource.Play();
    }
    public void PasueBGM()
    {
        if (bgmAudioSource == null)
            return;
        bgmAudioSource.Pause();
    }
    public void ContinueBGM()
    {
        if (bgmAudioSource == null)
            return;
        bgmAudioSource.UnPause();
    }
    public void StopBGM()
    {
        if (bgmAudioSource == null)
            return;
        bgmAudioSource.Stop();
    }
    public float GetBGMVolum()
    {
        return bgmVolume;
    }
    public void SetBGMVolume(float value)
    {
        bgmVolume = value;
        PlayerPrefs.SetFloat("BGMVolume", value);
        if (bgmAudioSource == null)
            return;
        bgmAudioSource.volume = bgmVolume;

    }
    #endregion

    #region 音效
    public AudioSource PlaySoundEffect(string path, bool isLoop)
    {
        if (m_SoundEffectObj == null)
        {
            m_SoundEffectObj = new GameObject("SoundEffect");
        }
        AudioClip audioClip = Resources.Load<AudioClip>(path);

        // Each effect gets its own AudioSource on the same SoundEffect object, so several effects
        // can overlap.
        AudioSource audioSource = m_SoundEffectObj.AddComponent<AudioSource>();
        audioSource.clip = audioClip;
        audioSource.volume = soundEffectVolume;
        audioSource.loop = isLoop;
        audioSource.Play();
        soundList.Add(audioSource);
        return audioSource;
    }
    public void StopSoundEffect(AudioSource source)
    {
        // Only sources that are still tracked are stopped; a source already removed by Update or
        // by an earlier call is ignored.
        if (soundList.Contains(source))
        {
            soundList.Remove(source);
            source.Stop();
            Destroy(source);
        }
    }
    public void SetSoundEffectsVolume(float value)
    {
        soundEffectVolume = value;
        PlayerPrefs.SetFloat("SoundEffectVolume", value);
        // Effects that are already playing change volume at once; the BGM volume stays separate.
        for (int i = 0; i < soundList.Count; i++)
        {
            soundList[i].volume = value;
        }
    }
    public float GetSoundEffectsVolume()
    {
        return soundEffectVolume;
    }
    #endregion
}
