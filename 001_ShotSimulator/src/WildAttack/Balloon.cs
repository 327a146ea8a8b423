/*
 * Runs a pooled balloon prop: OnEnable reads its config and picks a drift vector, Update floats it
 * upward until the "balloonDead" height, and a hit in PropTrigger adds score or restores HP and
 * shows a FlotagePool popup. Both exits end in DestorySelf, which plays the pop once, hides the
 * mesh, then deactivates the object and clears hasTriggered so the pool can reuse it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Serialization;
using WildAttack;
using System.Collections.Generic;

namespace WildAttack
{
    public class Balloon: StageProperty
    {
        private Vector3 randomVe3;
        private bool played;

        private bool hasTriggered;

        // Use this for initialization
        void OnEnable()
        {
            propType = StagePropertyType.Balloon;
            propData = Singleton<StagePropertyModule>.GetInstance().GetData((int)propType);
            audioSource = GetComponent<AudioSource>();
            audioSource.volume = 0.5f;

            // Random.Range with int arguments excludes the max, so x and z are each -1, 0 or 1 and
            // y is fixed at 2, e.g. (1, 2, -1).
            randomVe3 = new Vector3(UnityEngine.Random.Range(-1, 2), 2, UnityEngine.Random.Range(-1, 2));
            played = false;
            particle = transform.Find("balloon_trigger");
        }

        // Update is called once per frame
        void Update()
        {
            if (transform.position.y < Singleton<GameModule>.GetInstance().GetData("balloonDead"))
            {
                if (played)
                    return;
                transform.Translate(randomVe3 * Time.deltaTime * 1, Space.World);
            }
            else
            {
                // Reaching the height limit pops the balloon without the hit sound, since
                // isShooted stays false.
                StartCoroutine(DestorySelf());
            }
        }

        public override void PropTrigger(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            // Blocks a repeat hit until DestorySelf clears the flag after its delay.
            if (hasTriggered)
            {
                return;
            }

            hasTriggered = true;
            
            GameMananger GMS = Singleton<GameMananger>.GetInstance();
            GameObject flotagePanel = Singleton<FlotagePool>.GetInstance().GetGameObject();
            flotagePanel.SetActive(true);
            Vector2 pos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up * 10);
            int num = propData.score;
            string rgb;
            string word;
            FlotageTypeEnum flotageEnum = FlotageTypeEnum.Vertical;
            // At full HP the prop value is added as score, otherwise it is passed to AddHp; the
            // popup shows the same number either way with a matching colour and unit.
            if (GMS.HP == GMS.HPMax)
            {
                GMS.AddScore(propData.score, playerTypeEnum);
                rgb = Singleton<GameModule>.GetInstance().GetRGB("scoreRGB");
                word = Singleton<StringModule>.GetInstance().GetData("scoreUnit");
            }
            else
            {
                GMS.AddHp(propData.score);
                rgb = Singleton<GameModule>.GetInstance().GetRGB("RenewRGB");
                word = Singleton<StringModule>.GetInstance().GetData("hpUnit");
            }
            flotagePanel.GetComponent<Flotage>().Init(pos, num, rgb, word, flotageEnum);
            StartCoroutine(DestorySelf(true));
        }

        public override void ResetProp()
        {
        }

        private bool IsCameraVisible()
        {
            // The bounds are strict, so a point one unit below the balloon lying exactly on a
            // viewport edge counts as not visible.
            Vector3 screenPos = Camera.main.WorldToViewportPoint(new Vector3(transform.position.x, transform.position.y - 1, transform.position.z));
            if (screenPos.x > 0 && screenPos.x < 1 && screenPos.y > 0 && screenPos.y < 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private IEnumerator DestorySelf(bool isShooted=false)
        {
            // played keeps the sound and particle to one play per enable even if this coroutine is
            // started again.
            if (!played)
            {
                if (isShooted)
                {
                    audioSource.clip =
                        Resources.Load<AudioClip>("Voice/StageProperty/Balloon_Trigger");
                    if (UserSettings.ins.openEffect)
                    {
                        audioSource.Play();
                    }
                }

                particle.GetComponentInChildren<ParticleSystem>().Play();
                played = true;
            }
            gameObject.GetComponent<MeshRenderer>().enabled = false;
            yield return new WaitForSeconds(1.5f);
            // Re-enabled before deactivating so the mesh shows when the pool enables this object
            // again.
            gameObject.GetComponent<MeshRenderer>().enabled = true;
            gameObject.SetActive(false);

            hasTriggered = false;
        }
    }
}
