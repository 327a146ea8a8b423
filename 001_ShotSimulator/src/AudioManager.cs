/*
 * Hands out sound clips by category and builds short-lived sound objects. GetRandomSound maps a
 * category to one of the inspector-filled clip pools and picks a random clip from it. Both
 * InstantiateTemprorarySound overloads use it: they clone an empty GameObject, add an AudioSource,
 * play the chosen clip only when UserSettings.ins.openEffect is true, and can schedule removal
 * through GamingManager.DelayDestroy. The three getters return the single music, life-loss and
 * game-over clips.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] FruitSmashSounds; // fruit smashing sounds
    [SerializeField]
    private AudioClip[] BombExplodeSounds; // bomb explosion sounds
    [SerializeField]
    private AudioClip[] ArrowFiringSounds;
    [SerializeField]
    private AudioClip[] CannonFiringSounds;
    [SerializeField]
    private AudioClip[] GunSounds;
    [SerializeField]
    private AudioClip LooseLifeSound;
    [SerializeField]
    private AudioClip BackgroundMusic;
    [SerializeField]
    private AudioClip GameOverSound;


    /**
     * @brief returns a random sound related with the event category specified by the input param
     */
    public AudioClip GetRandomSound(SoundCategory cat)
    {
        // The switch picks the pool, then Random.Range(0, Length) indexes it; its integer upper
        // bound is exclusive, so a pool of 3 clips yields index 0, 1 or 2.
        AudioClip[] ac_array;
        // first get the list of objects, e.g. the pool
        switch (cat)
        {
            case SoundCategory.FruitSmash:
                {
                    ac_array = FruitSmashSounds;
                    break;
                }
            case SoundCategory.BombExplode:
                {
                    ac_array = BombExplodeSounds;
                    break;
                }
            case SoundCategory.ArrowFire:
                {
                    ac_array = ArrowFiringSounds;
                    break;
                }
            case SoundCategory.CannonFire:
                {
                    ac_array = CannonFiringSounds;
                    break;
                }
            case SoundCategory.GunFire:
                {
                    ac_array = GunSounds;
                    break;
                }


            // Any category without a pool of its own, such as None, returns null here.
            default:
                return null;

        }

        // then returns the result
        return ac_array[UnityEngine.Random.Range(0, ac_array.Length)];


    }

    public GameObject InstantiateTemprorarySound(SoundCategory cat, Transform parent, float delay_dstroy_s = 0)
    {
        // The empty origin is cloned under the parent so the sound object becomes its child;
        // origin is destroyed below, so only the clone stays in the scene.
        GameObject origin = new GameObject();
        GameObject go = GameObject.Instantiate(origin, parent);
        AudioSource audioSource = go.AddComponent<AudioSource>();
        // With SoundCategory.None the AudioSource gets no clip and plays nothing, but the object
        // is still created and returned.
        if (cat != SoundCategory.None)
        {

            AudioClip clip = this.GetRandomSound(cat);
            audioSource.clip = clip;
            // play sounds only when the userSetting say YES
            if (UserSettings.ins.openEffect == true)
            {
                audioSource.Play();
            }
        }
            
        // With the default delay of 0, or a negative one, nothing is scheduled and the caller must
        // destroy the returned object.
        if (delay_dstroy_s > 0)
        {
            GamingManager.DelayDestroy(this, go, delay_dstroy_s);
        }
        GameObject.Destroy(origin);
        return go;
    }

    public GameObject InstantiateTemprorarySound(SoundCategory cat, Vector3 position, float delay_dstroy_s = 0)
    {
        GameObject origin = new GameObject();
        // Same steps as the overload above, but the clone has no parent and sits at a world
        // position with identity rotation.
        GameObject go = GameObject.Instantiate(origin, position, Quaternion.identity);
        AudioSource audioSource = go.AddComponent<AudioSource>();
        if (cat != SoundCategory.None)
        {

            AudioClip clip = this.GetRandomSound(cat);
            audioSource.clip = clip;
            // play sounds only when the userSetting say YES
            if (UserSettings.ins.openEffect == true)
            {
                audioSource.Play();
            }
        }
        if (delay_dstroy_s > 0)
        {
            GamingManager.DelayDestroy(this, go, delay_dstroy_s);
        }
        GameObject.Destroy(origin);
        return go;
    }

    public AudioClip GetBackgroundMusic()
    {
        return this.BackgroundMusic;
    }

    public AudioClip GetLooseLifeSound()
    {
        return this.LooseLifeSound;
    }
    public AudioClip GetGameOverSound()
    {
        return this.GameOverSound;
    }


}
