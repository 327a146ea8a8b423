/*
 * Runs a freeze prop: when its cooldown has elapsed, PropTrigger starts a 10-second effect and a
 * cooldown from config, and Update then slows every enemy, loops the hit sound and counts both
 * timers down. After the effect it stops audio and snow and restores enemy speeds, and the idle
 * "revolve" particles and the isAlive animator flag show when the prop is ready again.
 */
using UnityEngine;
using WildAttack;

namespace WildAttack
{
    public class Ice: StageProperty
    {
        private float triggerTime;

        private ParticleSystem triggerPart;

        // Use this for initialization
        void Start()
        {
            propType = StagePropertyType.Ice;
            cdLimit = 0;
            gameObject.layer = LayerMask.NameToLayer("StageProperty");
            audioSource = GetComponent<AudioSource>();
            audioSource.volume = 0.5f;
            anim = GetComponent<Animator>();
            particle = transform.Find("revolve");
            // Found by scene path, so Start needs that object to exist.
            triggerPart = GameObject.Find("finalPos/ParticleTrans/snow/eff_01").GetComponent<ParticleSystem>();
        }

        // Update is called once per frame
        void Update()
        {
            if (triggerTime > 0)
            {
                triggerTime -= Time.deltaTime;
                // Speed is set every frame, so enemies added during the effect are slowed too;
                // propData is loaded by PropTrigger before triggerTime can be positive.
                foreach (Enemy tempEnemy in Singleton<EnemyManager>.GetInstance().enemyList)
                {
                    tempEnemy.SetSpeed(Mathf.Abs(propData.moderate));
                }

                if (!audioSource.isPlaying)
                {
                    audioSource.clip =
                        Resources.Load<AudioClip>("Voice/StageProperty/Ice_Hit");
                    if (UserSettings.ins.openEffect)
                    {
                        audioSource.Play();
                    }
                }
            }
            else
            {
                // Runs every frame while idle, so speeds are reset continuously, and only when
                // CurrLevel is above 0.
                audioSource.Stop();
                triggerPart.Stop();
                if (Singleton<ProcessManager>.GetInstance().CurrLevel > 0)
                {
                    foreach (Enemy tempEnemy in Singleton<EnemyManager>.GetInstance().enemyList)
                    {
                        tempEnemy.ResetSpeed();
                    }
                }
            }

            if (cdLimit > 0)
            {
                cdLimit -= Time.deltaTime;
            }
            else
            {
                // The ready state replays the idle particles each frame; PropTrigger stops them
                // when the cooldown starts.
                for (int i = 0; i < particle.childCount; i++)
                {
                    particle.GetChild(i).GetComponent<ParticleSystem>().Play();
                }
            }

            anim.SetBool("isAlive", cdLimit <= 0);
        }

        public override void PropTrigger(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            if (cdLimit <= 0)
            {
                audioSource.clip =
                    Resources.Load<AudioClip>("Voice/StageProperty/Ice_Trigger");
                if (UserSettings.ins.openEffect)
                {
                    audioSource.Play();
                }

                propData = Singleton<StagePropertyModule>.GetInstance().GetData((int)propType);
                cdLimit = propData.cd;
                // The slow lasts a fixed 10 seconds whatever the configured cd; with cd 30, 20
                // seconds of cooldown remain after the slow ends.
                triggerTime = 10;
                triggerPart.Play();
                for (int i = 0; i < particle.childCount; i++)
                {
                    particle.GetChild(i).GetComponent<ParticleSystem>().Stop();
                }
            }
        }

        public override void ResetProp()
        {
            cdLimit = 0;
            triggerTime = 0;
            triggerPart.Stop();
            triggerPart.Clear();
            audioSource.Stop();
        }
    }
}
