/*
 * Runs one monster from spawn to death. Init reads its stats from the monster and weapon tables,
 * places it, and plays a born animation with its colliders off. FixedUpdate walks it along a list
 * of XZ waypoints snapped to the ground. Trigger contacts with WayPoint-layer objects either start
 * a jump or switch it to a new route group. Once the route is used up it stands and triggers
 * attack animations at the weapon's cooldown. Hitted strips armor pieces until hp reaches zero;
 * Dead then plays a death animation, and CheckAnimState resets and deactivates the object when
 * that animation ends. OnEnable must run before Init, which it does because EnemyManager activates
 * the object first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace WildAttack
{
    public class Enemy : MonoBehaviour
    {
        /// <summary>
        /// Found by name on each enable. Within 15 units of it the rigidbody turns kinematic.
        /// </summary>
        Transform finalPos;

        Animator enemyAnim;
        float speed;
        int score;
        /// <summary>
        /// Starts equal to monsterId, so monster 3 has 3 hp and carries 2 armor pieces.
        /// </summary>
        int hp;
        int monsterId;
        int weaponId;
        bool arriveTarget;
        int atk;
        float attackIntervalTime;

        /// <summary>
        /// 装甲容器
        /// </summary>
        Transform armorTrans;

        /// <summary>
        /// 动画状态显示物容器
        /// </summary>
        Transform animTrans;

        /// <summary>
        /// 装甲栈
        /// </summary>
        Stack<GameObject> ArmorStack;

        /// <summary>
        /// 动画状态栈
        /// </summary>
        Stack<GameObject> AnimStack;

        /// <summary>
        /// Route points as (x, z) pairs: the Vector2's y holds world z.
        /// </summary>
        List<Vector2> wayList;
        int nextWayIndex = 0;

        AudioSource audioSource;

        int spawnGroupId;
        /// <summary>
        /// Resets per-activation state, since the same object can be re-enabled for a new spawn.
        /// </summary>
        void OnEnable()
        {
            finalPos = GameObject.Find("finalPos").transform;
            HpBarRoot = GameObject.Find("HpBarRoot").transform;
            enemyAnim = GetComponent<Animator>();
            arriveTarget = false;
            nextWayIndex = 0;
            isJumping = false;
            wayList = new List<Vector2>();
            audioSource = GetComponent<AudioSource>();
        }

        Transform HpBarRoot;//生成飘字的位置
        bool isDead = false;
        Vector3 deadPos;
        private void Update()
        {
            CheckAnimState();

            if (Vector3.Distance(transform.position, finalPos.position) < 15.0f)
            {
                GetComponent<Rigidbody>().isKinematic = true;
            }

            if (arriveTarget && !isDead)
            {
                // With no active level the monster neither attacks nor moves.
                if (ProcessManager.GetInstance().CurrLevel <= 0)
                    return;

                enemyAnim.SetBool("run1", false);
                enemyAnim.SetBool("run2", false);

                // attackIntervalTime is 0 after Init, so the first attack fires as soon as the
                // monster arrives. Later attacks wait the weapon's cd.
                if (attackIntervalTime > 0)
                {
                    attackIntervalTime -= Time.deltaTime;
                }
                else
                {
                    PlayAttackAnim();
                    attackIntervalTime = WeaponModule.GetInstance().GetData(weaponId).cd;
                }
            }
        }

        /// <summary>
        /// 奔跑状态下会在该方法中移动
        /// </summary>
        private void FixedUpdate()
        {
            if (isBorn)
                return;

            if (isDead)
                return;

            if (ProcessManager.GetInstance().CurrLevel <= 0)
                return;

            // A weapon-3 monster below 3 hp switches to the run2 animation.
            if (weaponId == 3 && hp < 3)
            {
                enemyAnim.SetBool("run2", true);
            }
            else
            {
                enemyAnim.SetBool("run1", true);
            }

            if (nextWayIndex >= wayList.Count)
            {
                arriveTarget = true;
                return;
            }

            // Within 1.5 units on the ground plane the next point is taken. This step does not
            // move; movement resumes on the next step.
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), wayList[nextWayIndex]) < 1.5f)
            {
                nextWayIndex++;
                return;
            }

            Vector3 target = new Vector3(wayList[nextWayIndex].x, transform.position.y, wayList[nextWayIndex].y);
            RaycastHit hit;
            // Casts down from 10 units above the target onto the Plane layer so the monster
            // follows terrain height. If nothing is hit, the current height is kept.
            if (Physics.Raycast(new Ray(new Vector3(wayList[nextWayIndex].x, transform.position.y + 10, wayList[nextWayIndex].y), -transform.up), out hit, 100.0f, 1 << LayerMask.NameToLayer("Plane")))
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Plane"))
                {
                    target = new Vector3(wayList[nextWayIndex].x, hit.point.y, wayList[nextWayIndex].y);
                }
            }

            MoveTowards(target);
        }
        bool isJumping;
        GameObject jumpTarget;
        /// <summary>
        /// Jump markers are named jumpPoint_&lt;path&gt;_&lt;1|2&gt;. Touching "jumpPoint_2_1"
        /// starts a jump toward "jumpPoint_2_2", and touching the _2 marker ends it.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            //判断碰到跳跃点
            if (other.gameObject.layer != LayerMask.NameToLayer("WayPoint"))
                return;

            if (other.gameObject.name.Contains("jumpPoint"))
            {
                string pathNum = other.gameObject.name.Split('_')[1];
                if (other.gameObject.name.Split('_')[2] == "1")
                {
                    //登陆起点判断防止重复执行
                    if (isJumping)
                        return;

                    isJumping = true;
                    jumpTarget = GameObject.Find("jumpPoint_" + pathNum + "_2");
                    // The integer Random.Range(1, 3) gives 1 or 2, picking jump1 or jump2.
                    enemyAnim.SetTrigger("jump" + Random.Range(1, 3).ToString());
                }
                else if (other.gameObject.name.Split('_')[2] == "2")
                {
                    isJumping = false;
                }

                return;
            }

            // Other waypoints are matched to EnemyManager's objects by position. Index i leads to
            // route group i + 1, so wayPoint2 sends the monster to group 3, and an unmatched
            // trigger gives group 0.
            int nextGroupID = 0;
            for (int i = 0; i < EnemyManager.GetInstance().GetWayPoints().Length; i++)
            {
                if (Vector3.Distance(other.transform.position, EnemyManager.GetInstance().GetWayPoints()[i].transform.position) < 1.0f)
                {
                    nextGroupID = i + 1;
                    break;
                }
            }
            SetNewWayPoint(nextGroupID);
        }

        /// <summary>
        /// 出生动画不为枪出现的标识
        /// </summary>
        bool isBorn = true;

        public void Init(int monsterId, int weaponId, int spawnGroupId)
        {
            //出生动画，禁止碰撞体检测
            {
                isBorn = true;
                transform.GetComponentInChildren<SphereCollider>().enabled = false;
                transform.GetComponentInChildren<CapsuleCollider>().enabled = false;
                transform.GetComponent<Rigidbody>().isKinematic = true;
            }

            isDead = false;
            this.monsterId = monsterId;
            hp = this.monsterId;
            this.weaponId = weaponId;
            this.spawnGroupId = spawnGroupId;
            MonsterData m_data = MonsterModule.GetInstance().GetData(this.monsterId);
            speed = m_data.speed;
            score = m_data.num;

            WeaponData weaponData = WeaponModule.GetInstance().GetData(weaponId);
            atk = weaponData.atk;

            attackIntervalTime = 0;

            //根据组重置出生位置
            if (spawnGroupId <= 0)
            {
                Vector2 v2 = GameModule.GetInstance().GetDoubleParams("startMonsterXZ");
                transform.localPosition = new Vector3(v2.x, 10, v2.y);
                RaycastHit hit;
                if (Physics.Raycast(new Ray(new Vector3(transform.position.x, 30f, transform.position.z), -transform.up), out hit, 100.0f, 1 << LayerMask.NameToLayer("Plane")))
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Plane"))
                    {
                        transform.position = new Vector3(transform.position.x, hit.point.y, transform.position.z);
                    }
                }

                transform.LookAt(Camera.main.transform);
                enemyAnim.SetBool("flag", true);
            }
            else
            {
                transform.localPosition = EnemyManager.GetInstance().GetWayPoints()[spawnGroupId - 1].transform.position;
            }

            enemyAnim.SetTrigger("born");

            // Uses hp - 1 children of both ArmorTrans and AnimTrans (indexes 0 to hp - 2). Armor
            // pieces are shown, and break-animation objects are hidden until hit.
            if (hp > 1)
            {
                ArmorStack = new Stack<GameObject>();
                armorTrans = transform.Find("ArmorTrans");
                for (int i = 0; i < hp - 1; i++)
                {
                    GameObject armorObj = armorTrans.GetChild(i).gameObject;
                    armorObj.SetActive(true);
                    ArmorStack.Push(armorObj);
                }

                AnimStack = new Stack<GameObject>();
                animTrans = transform.Find("AnimTrans");
                for (int i = 0; i < hp - 1; i++)
                {
                    GameObject animObj = animTrans.GetChild(i).gameObject;
                    animObj.transform.GetComponentInChildren<Animator>().SetBool("dead", false);
                    animObj.SetActive(false);
                    AnimStack.Push(animObj);
                }
            }
        }

        /// <summary>
        /// 检测一次性动画状态
        /// </summary>
        void CheckAnimState()
        {
            //开始动画的到时候重新开启碰撞体检测
            AnimatorStateInfo info = enemyAnim.GetCurrentAnimatorStateInfo(0);

            // Once the born animation is 90% done, movement is allowed and the colliders are
            // turned back on.
            if (info.normalizedTime > 0.9 && info.IsName("Born"))
            {
                isBorn = false;
                transform.GetComponentInChildren<SphereCollider>().enabled = true;
                transform.GetComponentInChildren<CapsuleCollider>().enabled = true;
                transform.GetComponent<Rigidbody>().isKinematic = false;
            }

            if (info.IsName("Dead1") || info.IsName("Dead2"))
            {
                // Pins the body in place during the death animation. At 90% it resets and
                // deactivates.
                transform.position = deadPos;

                if (info.normalizedTime > 0.9)
                {
                    ResetEnemy();
                    gameObject.SetActive(false);
                }
            }
            else
            {
                // Only static monsters (spawnGroupId 0 or below) play voice lines. Clips 1 to 4
                // are chosen, and the next one comes after a random delay within
                // "monsterATKVoiceTime".
                if (voiceTime <= 0 && spawnGroupId <= 0)
                {
                    // 动物说话
                    audioSource.clip = Resources.Load<AudioClip>(string.Format("Voice/Enemy/joke_{0}", Random.Range(1, 5)));
                    if (UserSettings.ins.openEffect)
                        audioSource.Play();

                    Vector2 voiceTimeSpace = GameModule.GetInstance().GetDoubleParams("monsterATKVoiceTime");
                    voiceTime = Random.Range(voiceTimeSpace.x, voiceTimeSpace.y);
                }
                else
                {
                    voiceTime -= Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// 怪物收到伤害
        /// </summary>
        public void Hitted(int damage, bool isHead, PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            // Hits on an already dead monster are ignored.
            if (hp <= 0)
                return;

            hp -= damage;

            if (hp <= 0)
            {

                if (damage == 1)
                {
                    audioSource.clip = Resources.Load<AudioClip>("Voice/Enemy/Hitted");
                    if (UserSettings.ins.openEffect)
                        audioSource.Play();
                }

                Dead(playerTypeEnum);
                CreateBalloon(transform.position, isHead);
            }
            else
            {
                if (hp < 3 && weaponId == 3)
                {
                    enemyAnim.SetBool("run1", false);
                    enemyAnim.SetBool("run2", true);
                }

                // Each point of damage removes one armor piece from the top of the stack and hides
                // it.
                for (int i = 0; i < damage; i++)
                {
                    if (ArmorStack.Peek())
                    {
                        GameObject g = ArmorStack.Pop();
                        g.SetActive(false);
                    }
                }

                GameObject armorObj = null;

                // Matching break animations play for one second each. Only the last one popped
                // plays its sound, and only for single-point damage.
                for (int i = 0; i < damage; i++)
                {
                    if (AnimStack.Peek())
                    {
                        armorObj = AnimStack.Pop();
                        StartCoroutine(DestroyArmor(armorObj));
                    }
                }

                if (damage == 1 && armorObj != null && UserSettings.ins.openEffect)
                    armorObj.GetComponent<AudioSource>().Play();
            }
        }

        /// <summary>
        /// The isDead guard keeps the death trigger and the score from repeating. Only
        /// route-spawned monsters award score to the given player.
        /// </summary>
        void Dead(PlayerTypeEnum playerTypeEnum = PlayerTypeEnum.First)
        {
            if (!isDead)
            {
                deadPos = transform.position;
                enemyAnim.SetTrigger("dead" + Random.Range(1, 3).ToString());

                transform.GetComponentInChildren<SphereCollider>().enabled = false;
                transform.GetComponentInChildren<CapsuleCollider>().enabled = false;

                isDead = true;

                if (spawnGroupId > 0)
                {
                    GameMananger.GetInstance().AddScore(score, playerTypeEnum);
                }
            }
        }

        IEnumerator DestroyArmor(GameObject armor)
        {
            armor.SetActive(true);
            armor.GetComponentInChildren<Animator>().SetBool("dead", true);
            yield return new WaitForSeconds(1.0f);
            armor.GetComponentInChildren<Animator>().SetBool("dead", false);
            armor.SetActive(false);
        }

        /// <summary>
        /// Hides every armor child, plus as many animation children as the stack holds. It also
        /// unregisters from EnemyManager and reports the death to ProcessManager.
        /// </summary>
        public void ResetEnemy()
        {

            if (ArmorStack != null && ArmorStack.Count > 0)
            {
                for (int i = 0; i < armorTrans.childCount; i++)
                {
                    armorTrans.GetChild(i).gameObject.SetActive(false);
                }
                ArmorStack.Clear();
            }

            if (AnimStack != null && AnimStack.Count > 0)
            {
                for (int i = 0; i < AnimStack.Count; i++)
                {
                    if (animTrans.GetChild(i).GetComponentInChildren<Animator>())
                    {
                        animTrans.GetChild(i).GetComponentInChildren<Animator>().SetBool("dead", false);
                    }
                    animTrans.GetChild(i).gameObject.SetActive(false);
                }
                AnimStack.Clear();
            }

            speed = 0;
            GetComponent<Rigidbody>().isKinematic = false;

            EnemyManager.GetInstance().enemyList.Remove(this);

            ProcessManager.GetInstance().EnemyDead();
        }

        void CreateBalloon(Vector3 pos, bool isHead)
        {
            // A head hit gives 3 balloons, otherwise 2. Each is offset by -i in x and z and raised
            // by 2, so the third sits at (x-2, y+2, z-2).
            int num = isHead ? 3 : 2;
            for (int i = 0; i < num; i++)
            {
                GameObject obj = BalloonPool.GetInstance().GetRedBalloon();
                //生成气球的位置（对应怪物的位置）偏移+2
                obj.transform.position = new Vector3(pos.x - i, pos.y + 2, pos.z - i);
                obj.SetActive(true);
            }
        }

        void PlayAttackAnim()
        {
            // The trigger name follows the weapon, e.g. "attack3".
            enemyAnim.SetTrigger("attack" + weaponId);
        }

        /// <summary>
        /// Does nothing after game over. Otherwise it subtracts atk from the player's hp and shows
        /// -atk as floating text above HpBarRoot.
        /// </summary>
        public void Attack()
        {
            if (GameMananger.GetInstance().isOver == true)
                return;

            audioSource.clip = Resources.Load<AudioClip>("Voice/Enemy/Attack");
            if (UserSettings.ins.openEffect)
                audioSource.Play();

            GameMananger.GetInstance().SubHp(atk);
            GameObject obj = FlotagePool.GetInstance().GetGameObject();
            obj.SetActive(true);
            obj.GetComponent<Flotage>().Init((Vector2)Camera.main.WorldToScreenPoint(HpBarRoot.position + Vector3.up * 5), -atk, GameModule.GetInstance().GetRGB("BloodLossRGB"), StringModule.GetInstance().GetData("hpUnit"), FlotageTypeEnum.Fixed);
        }

        float voiceTime = 0;

        void MoveTowards(Vector3 target)
        {
            // After 20% of a jump animation, movement is replaced by interpolation toward 2 units
            // above the landing marker, at a rate of half the base speed.
            if (isJumping)
            {
                if (enemyAnim.GetCurrentAnimatorStateInfo(0).IsName("Jump1") || enemyAnim.GetCurrentAnimatorStateInfo(0).IsName("Jump2"))
                {
                    if (enemyAnim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.2f)
                    {
                        transform.position = Vector3.Lerp(transform.position, jumpTarget.transform.position + Vector3.up * 2, MonsterModule.GetInstance().GetData(monsterId).speed / 2 * Time.deltaTime);
                        return;
                    }
                }
            }

            transform.LookAt(target);
            // Called from FixedUpdate, so Time.deltaTime here equals the fixed step.
            transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed);
            // Keeps only the y and w quaternion components, dropping the pitch that LookAt adds on
            // uneven ground.
            transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
        }

        /// <summary>
        /// Scales the base speed from the table, e.g. base 4 with multiple 0.5 gives 2. ResetSpeed
        /// restores the base value.
        /// </summary>
        public void SetSpeed(float multiple)
        {
            speed = MonsterModule.GetInstance().GetData(monsterId).speed * multiple;
            if (UserSettings.ins.openEffect)
                transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/body/slow").GetComponentInChildren<ParticleSystem>().Play();
        }

        public void ResetSpeed()
        {
            speed = MonsterModule.GetInstance().GetData(monsterId).speed;
            transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/body/slow").GetComponentInChildren<ParticleSystem>().Stop();
        }

        /// <summary>
        /// Picks one route in the group by weight. The returned id is used as 1-based, so an id of
        /// 1 selects the first route.
        /// </summary>
        public void SetNewWayPoint(int nextGroupID)
        {
            arriveTarget = false;
            nextWayIndex = 0;
            List<WayPointData> wayPointDataList = WayPointModule.GetInstance().GetDataByGroup(nextGroupID);
            List<int> weightList = new List<int>();
            foreach (var data in wayPointDataList)
            {
                weightList.Add(data.weight);
            }

            wayList = wayPointDataList[WeightRandomUtils.GetInstance().GetRandomId(weightList) - 1].wayPoint;
        }
    }
}
