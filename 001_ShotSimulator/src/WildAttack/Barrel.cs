/*
 * Runs an explosive barrel prop: PropTrigger disables its collider, plays sound and particles,
 * damages every enemy within the configured radius and fires the "trigger" animation. Update hides
 * the mesh near the end of the "Boom" state, and ResetProp turns the mesh and collider back on.
 */
using UnityEngine;
using System.Collections;
using WildAttack;

namespace WildAttack
{
    public class Barrel: StageProperty
    {
        // Use this for initialization
        void Start()
        {
            propType = StagePropertyType.Barrel;
            audioSource = GetComponent<AudioSource>();
            audioSource.volume = 0.5f;
            particle = transform.Find("bomm");
            anim = GetComponent<Animator>();
        }

        // Update is called once per frame
        void Update()
        {
            // Once Boom passes 90% of its normalized time the mesh is hidden, so the barrel
            // vanishes as the blast ends.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Boom"))
            {
                if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime > .9f)
                {
                    gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
                }
            }
        }

        public override void PropTrigger(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            // Disabled first so the barrel cannot be hit again until ResetProp re-enables it.
            gameObject.GetComponent<CapsuleCollider>().enabled = false;
            if (Singleton<ProcessManager>.GetInstance().CurrLevel > 0)
            {
                Singleton<GameMananger>.GetInstance().barrelTriggerCount++;
            }
            // The clip is loaded only on the first trigger and kept afterwards.
            if (audioSource.clip == null)
            {
                audioSource.clip =
                    Resources.Load<AudioClip>("Voice/StageProperty/Barrel_Trigger");
            }

            if (UserSettings.ins.openEffect)
            {
                audioSource.Play();
            }

            for (int i = 0; i < particle.childCount; i++)
            {
                if (UserSettings.ins.openEffect)
                {
                    particle.GetChild(i).GetComponent<ParticleSystem>().Play();
                }
            }

            propData = Singleton<StagePropertyModule>.GetInstance().GetData((int)propType);
            foreach (Enemy tempEnemy in Singleton<EnemyManager>.GetInstance().enemyList)
            {
                // Distance is full 3D; with radius 5, an enemy 4.9 units away takes propData.atk
                // and one at exactly 5 does not.
                if (Vector3.Distance(transform.position, tempEnemy.transform.position) < propData.radius)
                {
                    tempEnemy.Hitted(propData.atk, false, playerTypeEnum);
                }
            }

            anim.SetTrigger("trigger");
        }

        public override void ResetProp()
        {
            if (anim.GetCurrentAnimatorStateInfo(0).IsName("Boom"))
            {
                // While still in Boom, Update may hide the mesh again, so the delayed pass
                // re-enables it after 2 seconds.
                StartCoroutine(ResetSelfWaitForAnim());
            }

            gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
            gameObject.GetComponent<CapsuleCollider>().enabled = true;
        }

        private IEnumerator ResetSelfWaitForAnim()
        {
            yield return new WaitForSeconds(2);
            gameObject.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;
            gameObject.GetComponent<CapsuleCollider>().enabled = true;
        }
    }
}
