/*
 * Flies a launched arrow under simple ballistics and resolves what it hits. Init, called by Bow
 * once the arrow is released, fixes the forward velocity and the gravity value, plays the shot
 * sound and starts a 3-second self-destroy timer. Each physics step, FixedUpdate adds
 * gravity-driven vertical speed and pitches the nose down. OnTriggerEnter either pins the arrow
 * into a Plane-layer surface or destroys it, then passes damage or a prop trigger on, tagged with
 * the shooting player.
 */
using System.Collections;
using UnityEngine;

namespace WildAttack
{
    public class Arrow : MonoBehaviour
    {
        float gravity;
        Vector3 moveSpeed;
        Vector3 gritySpeed;
        float dTime;
        Vector3 currentAngle;

        AudioSource audioSource;

        // 添加一个字段来存储射出这个弓箭的玩家类型
        private PlayerTypeEnum arrowPlayerTypeEnum;

        /// <summary>
        /// Ballistic step: the forward velocity stays fixed for the whole flight, and only the
        /// separate vertical term grows.
        /// </summary>
        void FixedUpdate()
        {
            if (isStop)
            {
                return;
            }

            // The vertical speed is recomputed from the total elapsed time, not accumulated. With
            // g = 9.8, half a second after launch it is -9.8 * 0.5 = -4.9.
            gritySpeed.y = gravity * (dTime += Time.fixedDeltaTime);
            transform.position += (moveSpeed + gritySpeed) * Time.fixedDeltaTime;
            // The ratio of falling speed to forward speed gives a pitch angle, converted from
            // radians to degrees. It is made positive so the nose only ever tilts further down.
            currentAngle.x = Mathf.Abs(Mathf.Atan(gritySpeed.y / moveSpeed.z) * 57.29578f);

            // 值为 -90 是视觉参照画面垂直于屏幕，不作处理
            if (transform.localEulerAngles.y > 260 && transform.localEulerAngles.y < 290)
            {
                // 值为 -180 极限情况下视觉参照画面水平于屏幕（完全正对着屏幕），做完全处理
                currentAngle.x /= 3;
            }

            // currentAngle.x is applied as degrees per second, scaled by the physics step. Yaw is
            // kept unchanged.
            transform.eulerAngles = new Vector3(transform.localEulerAngles.x + currentAngle.x * Time.fixedDeltaTime, transform.localEulerAngles.y, transform.eulerAngles.z);
        }

        bool isStop = false;
        void OnTriggerEnter(Collider other)
        {
            // Cancels DestroySelf, so an arrow that sticks into a Plane surface stays in the scene
            // instead of vanishing after 3 seconds.
            StopAllCoroutines();
            if (other.gameObject.layer == LayerMask.NameToLayer("Plane"))
            {
                isStop = true;
                SetTrailActive(false);
                transform.GetComponent<CapsuleCollider>().enabled = false;
                ProcessManager.GetInstance().AddStayArrow(gameObject);
                // Both materials are tinted grey to mark an arrow that has landed.
                transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].SetColor("_Color", new Color(175 / 255f, 175 / 255f, 175 / 255f, 1));
                transform.GetChild(0).GetComponent<MeshRenderer>().materials[1].SetColor("_Color", new Color(175 / 255f, 175 / 255f, 175 / 255f, 1));
                transform.localScale = new Vector3(5.0f, 5.0f, 3.0f);
                transform.Rotate(new Vector3(10f, 0f, 0f));
            }
            else
            {
                Destroy(gameObject);
            }

            if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                // A SphereCollider on the enemy counts as a head hit. Enemy uses that flag to
                // spawn 3 balloons instead of 2.
                other.GetComponentInParent<Enemy>().Hitted(1, other.GetType() == typeof(SphereCollider), arrowPlayerTypeEnum);
            }
            else if (other.gameObject.layer == LayerMask.NameToLayer("StageProperty") || other.gameObject.layer == LayerMask.NameToLayer("Barrel"))
            {
                other.GetComponent<StageProperty>().PropTrigger(arrowPlayerTypeEnum);
            }
        }

        public void Init(Vector3 rot, float speed, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            arrowPlayerTypeEnum = playerTypeEnum;
            transform.eulerAngles = rot;
            audioSource = GetComponent<AudioSource>();
            StartCoroutine(DestroySelf());
            audioSource.clip = Resources.Load<AudioClip>("Voice/Arrow/Shoot");
            if (UserSettings.ins.openEffect)
                audioSource.Play();
            // The launch velocity comes from the forward direction after rot has been applied
            // above, scaled by speed.
            moveSpeed = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, 0)) * transform.forward * speed;
            currentAngle = transform.eulerAngles;
            // The configured "g" is negated, so a positive table value pulls the arrow downward.
            gravity = -GameModule.GetInstance().GetData("g");
            SetTrailActive(true);
        }

        void SetTrailActive(bool active)
        {
            transform.Find("Trail1").gameObject.SetActive(active);
            transform.Find("Trail2").gameObject.SetActive(active);
        }

        IEnumerator DestroySelf()
        {
            yield return new WaitForSeconds(3);
            Destroy(gameObject);
        }
    }

}
