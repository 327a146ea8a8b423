/*
 * Plays the DuckHunter sound effects through one lazily created AudioManager: most Play methods
 * pair a fixed resource path with an optional source and forward both to AudioMgr.ins. Positional
 * sounds take a target GameObject whose source comes from AudioMgr.GetAudioSource, while the
 * game-state sounds pass no source.
 */
using UnityEngine;

namespace DuckHunter
{
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager _Instance;
        public static AudioManager Instance
        {
            get
            {
                // Unity runs Awake inside AddComponent, so the new component has already set
                // _Instance by the time the getter returns it.
                if (!_Instance)
                {
                    GameObject obj = new GameObject(nameof(AudioManager));
                    obj.AddComponent<AudioManager>();
                }

                return _Instance;
            }
        }

        private void Awake()
        {
            // The latest component to wake always takes over the static reference.
            _Instance = this;
        }

        private void OnDestroy()
        {
            // Only the current instance clears the reference, so destroying an older, replaced one
            // leaves the newer one reachable.
            if (_Instance == this)
            {
                _Instance = null;
            }
        }

        public void PlayGunShoot(GameObject target)
        {
            PlayAudio("Audios/gun_shoot", GetAudioSource(target));
        }
        
        public void PlayShoot(GameObject target)
        {
            PlayAudio("DuckHunter/Audios/Shoot", GetAudioSource(target));
        }

        public void PlayDuckHit(GameObject target)
        {
            PlayAudio("DuckHunter/Audios/DuckHit", GetAudioSource(target));
        }

        public void PlayDogTaunt(GameObject target)
        {
            PlayAudio("DuckHunter/Audios/DogTaunt", GetAudioSource(target));
        }

        public void PlayDogHappy(GameObject target)
        {
            PlayAudio("DuckHunter/Audios/DogHappy", GetAudioSource(target));
        }

        public void PlayGameStart()
        {
            PlayAudio("DuckHunter/Audios/GameStart", null);
        }

        public void PlayGameOver()
        {
            PlayAudio("DuckHunter/Audios/GameOver", null);
        }

        public void PlayGamePass()
        {
            PlayAudio("DuckHunter/Audios/GamePass", null);
        }

        public void PlayFullScore()
        {
            PlayAudio("DuckHunter/Audios/FullScore", null);
        }

        public void PlayBtn()
        {
            AudioMgr.ins.PlayBtn();
        }

        private void PlayAudio(string audioPath, AudioSource audioSource)
        {
            AudioMgr.ins.Play(audioPath, audioSource);
        }

        private AudioSource GetAudioSource(GameObject target)
        {
            // A null target returns null without asking AudioMgr, which is how the CrossHair shot
            // sounds are played.
            if (target == null)
            {
                return null;
            }

            return AudioMgr.GetAudioSource(target);
        }
    }
}
