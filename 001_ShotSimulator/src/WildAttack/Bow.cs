/*
 * Holds a nocked arrow on the bow and releases it. Start loads the arrow prefab and spawns the
 * first arrow, and Update keeps that arrow glued to shootPoint until it is fired. Shoot fires only
 * when the "Start" animation has nearly finished and the cooldown has run out. It then attaches an
 * Arrow component, drops its own reference, and a coroutine spawns the next arrow after
 * "shootInterval".
 */
using UnityEngine;

namespace WildAttack
{
    public class Bow : MonoBehaviour
    {
        [SerializeField]
        Transform shootPoint;
        GameObject arrowPfb;
        Animator anim;
        /// <summary>
        /// Remaining cooldown in seconds. It is set to "downTime" on each shot and counts down in
        /// Update.
        /// </summary>
        float shootSpawn;
        GameObject arrowObj;

        [Header("用户信息")]
        [SerializeField]
        PlayerTypeEnum playerTypeEnum;

        void Start()
        {
            arrowPfb = Resources.Load<GameObject>("Player/Arrow");
            anim = GetComponentInChildren<Animator>();

            CreateArrow();
        }

        void Update()
        {
            if (shootSpawn > 0)
                shootSpawn -= Time.deltaTime;

            if (arrowObj == null)
            {
                return;
            }

            arrowObj.transform.position = shootPoint.position;
            arrowObj.transform.rotation = shootPoint.rotation;
        }

        public void Shoot(float speed, Transform crossHair)
        {
            if (arrowObj == null)
            {
                return;
            }

            AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
            // A shot is accepted only once the draw animation is at least 99% complete.
            if (info.IsName("Start") && info.normalizedTime > 0.99f)
            {
                // Blocks shooting while the cooldown is still running. With downTime = 1, a call
                // 0.4 s after a shot sees shootSpawn = 0.6 and returns.
                if (shootSpawn <= GameModule.GetInstance().GetData("downTime") && shootSpawn > 0)
                    return;

                shootSpawn = GameModule.GetInstance().GetData("downTime");
                GameMananger.GetInstance().SetShootSpawn(GameModule.GetInstance().GetData("downTime"), playerTypeEnum);

                Arrow arrow = arrowObj.AddComponent<Arrow>();
                arrow.Init(crossHair.eulerAngles, speed, playerTypeEnum);

                // Releasing the reference stops Update from snapping the flying arrow back to
                // shootPoint, and makes further Shoot calls no-ops until CreateArrow runs again.
                arrowObj = null;

                StartCoroutine(CreateWaitForSeconds());
            }


        }

        /// <summary>
        /// Plays the shoot animation, then waits "shootInterval" seconds before nocking a fresh
        /// arrow.
        /// </summary>
        System.Collections.IEnumerator CreateWaitForSeconds()
        {
            anim.SetTrigger("shoot");
            yield return new WaitForSeconds(GameModule.GetInstance().GetData("shootInterval"));
            CreateArrow();
        }

        void CreateArrow()
        {
            arrowObj = Instantiate(arrowPfb);
            arrowObj.transform.position = shootPoint.position;
            arrowObj.transform.rotation = shootPoint.rotation;
        }
    }
}
