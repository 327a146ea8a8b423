/*
 * Runs a turret prop that, once its cooldown is done, shoots one dart at each enemy in turn.
 * PropTrigger plays a hit sound, loads config, starts ShootEnemys and sets the cooldown; the
 * coroutine sets currEnemyIndex and allowRotate, which Update reads to turn paocheTrans toward the
 * target or back to rest. Outside a level (CurrLevel 0 or below) Update keeps the cooldown at 1 so
 * the turret cannot fire, and ResetProp stops the coroutine and clears the aim state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public class Turret: StageProperty
    {
        private int currEnemyIndex = -1;
        private Coroutine shootRoutine;
        private Transform paocheTrans;
        private bool allowRotate;

        // Use this for initialization
        void Start()
        {
            propType = StagePropertyType.Turret;
            cdLimit = 0;
            allowRotate = false;
            currEnemyIndex = -1;
            gameObject.layer = LayerMask.NameToLayer("StageProperty");
            anim = GetComponent<Animator>();
            paocheTrans = transform.Find("pao_che_ani");
        }

        // Update is called once per frame
        void Update()
        {
            // Zeroes the x and z angles each frame so paocheTrans only turns around the vertical
            // axis.
            paocheTrans.localEulerAngles = new Vector3(0, paocheTrans.localEulerAngles.y, 0);
            if (Singleton<ProcessManager>.GetInstance().CurrLevel <= 0)
            {
                cdLimit = 1;
            }

            if (cdLimit > 0)
            {
                cdLimit -= Time.deltaTime;
            }

            if (!allowRotate)
            {
                // With no target, eases back to its rest rotation, covering 10 * deltaTime of the
                // remaining turn each frame.
                paocheTrans.localRotation = Quaternion.Lerp(paocheTrans.localRotation,
                    Quaternion.Euler(Vector3.zero), 10 * Time.deltaTime);
            }
            else if (currEnemyIndex >= 0 &&
                     currEnemyIndex < Singleton<EnemyManager>.GetInstance().enemyList.Count)
            {
                // This indexes enemyList live, so it only aims while the list still holds
                // currEnemyIndex.
                paocheTrans.rotation = Quaternion.Slerp(paocheTrans.rotation, Quaternion.LookRotation(
                    new Vector3(Singleton<EnemyManager>.GetInstance().enemyList[currEnemyIndex].transform.position.x -
                                paocheTrans.position.x,
                        0, Singleton<EnemyManager>.GetInstance().enemyList[currEnemyIndex].transform.position.z -
                           paocheTrans.position.z)), 5 * Time.deltaTime);
            }

            // isAlive mirrors readiness, so the animator shows the turret as ready only when
            // cdLimit is 0 or below.
            anim.SetBool("isAlive", cdLimit <= 0);
        }

        public override void PropTrigger(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            if (cdLimit <= 0)
            {
                // A separate object plays the hit sound at the turret's position.
                GameObject audioObj = new GameObject();
                audioObj.transform.position = transform.position;
                audioObj.AddComponent<AudioSource>().clip =
                    Resources.Load<AudioClip>("Voice/Arrow/Hit");
                if (UserSettings.ins.openEffect)
                {
                    audioObj.GetComponent<AudioSource>().Play();
                }

                propData = Singleton<StagePropertyModule>.GetInstance().GetData((int)propType);

                allowRotate = true;

                shootRoutine = StartCoroutine(ShootEnemys(Singleton<EnemyManager>.GetInstance().enemyList));

                cdLimit = propData.cd;
            }
        }

        private IEnumerator ShootEnemys(List<Enemy> enemyList)
        {
            // Walks the list from the end, so with 3 enemies it aims at indices 2, 1, 0; each
            // takes 0.8 s of aiming and 0.8 s after firing, about 4.8 s in all.
            for (var i = enemyList.Count - 1; i >= 0; i--)
            {
                // The list can shrink between steps, so an index past the end is skipped.
                if (i >= enemyList.Count)
                {
                    continue;
                }

                Enemy target = enemyList[i];
                currEnemyIndex = i;
                allowRotate = true;
                yield return new WaitForSeconds(.8f);
                allowRotate = false;
                // The target is looked up again after the wait because its index may have changed,
                // and it is skipped if it is no longer in the list.
                currEnemyIndex = enemyList.IndexOf(target);
                if (currEnemyIndex < 0)
                {
                    continue;
                }

                paocheTrans.GetComponent<Animator>().SetTrigger("attack");
                paocheTrans.GetComponentInChildren<ParticleSystem>().Play();
                if (UserSettings.ins.openEffect)
                {
                    paocheTrans.GetComponent<AudioSource>().Play();
                }

                GameObject dart =
                    GameObject.Instantiate(Resources.Load<GameObject>("StageProperty/dart"),
                        paocheTrans.Find("Bone007/Bone001/gua_dian"));
                dart.transform.localPosition = Vector3.zero;
                dart.transform.localScale = Vector3.one;
                // The dart receives the refreshed index, not the one used while aiming.
                dart.GetComponent<Dart>().Init(propData, currEnemyIndex);
                yield return new WaitForSeconds(.8f);
            }

            allowRotate = false;
        }

        public override void ResetProp()
        {
            if (shootRoutine != null)
            {
                StopCoroutine(shootRoutine);
                shootRoutine = null;
            }

            cdLimit = 0;
            allowRotate = false;
            currEnemyIndex = -1;
        }
    }
}
