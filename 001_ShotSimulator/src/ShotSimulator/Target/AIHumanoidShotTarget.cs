/*
 * A NavMesh-driven humanoid target. It wanders between cover points and random points inside a
 * boundary box, and it switches between standing and crouching animations on a repeating timer. It
 * breaks into physics debris when it is destroyed with no health left. InitHide,
 * InitBoundaryPosition, SetCrouchTimeProportion and SetSpeed feed it before Start runs, because
 * Start at once picks a stance and a destination from those values. Update then picks a new
 * destination whenever the agent gets within 0.5 units of its goal on the ground plane.
 * StartAIBehaviorState, SetPause and OnDestroy all share the stance timer handle.
 */
using System.Collections.Generic;
using ShotSimulator.Tool;
using UnityEngine;

namespace ShotSimulator.Target
{
    public class AIHumanoidShotTarget : HumanoidShotTarget
    {
        /// <summary>
        /// Holds the last stance applied. It starts at the enum's default value, so if the first
        /// random pick equals that default, no animation trigger is sent.
        /// </summary>
        AIBehaviorState current_BehaviorState;//当前的动作状态
        [SerializeField]
        private UnityEngine.AI.NavMeshAgent m_NavMeshAgent;
        /// <summary>
        /// The destination last given to the agent; Update measures the horizontal distance to it
        /// to decide when to pick the next one.
        /// </summary>
        [SerializeField]
        private Vector3 current_TargetPos;

        /// <summary>
        /// Once SetCurrentTargetPos sets this to true, nothing sets it back to false, so from then
        /// on every destination is a random boundary point and the cover list is no longer read.
        /// </summary>
        private bool toBoundary = false;

        /// <summary>
        /// 掩体的位置
        /// </summary>
        private List<Vector3> m_HidePositions;

        /// <summary>
        /// 靶子朝向掩体的概率(0-1)
        /// </summary>
        private float m_HideProbability;

        /// <summary>
        /// 边界点最大位置
        /// </summary>
        private Vector3 maxBoundaryPos;

        /// <summary>
        /// Lower corner of the wander box; only x and z are read, each drawn between this and
        /// maxBoundaryPos.
        /// </summary>
        private Vector3 minBoundaryPos;
        /// <summary>
        /// AI行为状态
        /// </summary>
        private TimeTask m_AIBehaviorStateChangeTimer;
        /// <summary>
        /// Probability, from 0 to 1, that each stance roll picks crouching; it is read on every
        /// roll, including the first one in Start.
        /// </summary>
        private float m_CrouchTimeProportion;

        public Animator m_Animator;
        /// <summary>
        /// Holds the debris pieces as children; SpawnDebris detaches it, switches it on and throws
        /// each child.
        /// </summary>
        public GameObject brokenFragment;//破碎碎片
        /// <summary>
        /// Its GameObject is switched on, and m_ShieldObj switched off, at the moment the first
        /// point of health is lost.
        /// </summary>
        public Animator m_ShieldAnimator;//生命动画
        public GameObject m_ShieldObj;//生命对象

        private void Start()
        {
            // IsRunning goes true first so Update starts working; the stance roll then creates the
            // timer handle that SetPause and OnDestroy use later.
            IsRunning = true;
            StartAIBehaviorState();//开始切换动作状态
            // Picks the first destination, so the hide positions or the boundary must already be
            // set.
            SetCurrentTargetPos();
        }
        /// <summary>
        /// 初始化藏身的位置
        /// </summary>
        /// <param name="hidePositions"></param>
        /// <param name="hideProbability"></param>
        public void InitHide(List<Vector3> hidePositions, float hideProbability)
        {
            // The caller's list is kept as the same instance, so later changes to it change which
            // cover points are chosen; it needs at least one point whenever the cover branch is
            // taken.
            m_HidePositions = hidePositions;
            // A roll against this decides cover or boundary; with 0.3, each roll has about a 70%
            // chance of switching to boundary mode.
            m_HideProbability = hideProbability;
        }
        /// <summary>
        /// 设置边界点（运动范围）
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void InitBoundaryPosition(Vector3 min, Vector3 max)
        {
            // Only x and z of both corners are used; the y of boundary targets is fixed at -2.
            minBoundaryPos = min;
            maxBoundaryPos = max;
        }

        public void SetCrouchTimeProportion(float crouchTimeProportion) 
        {
            m_CrouchTimeProportion = crouchTimeProportion;
        }
        public void SetSpeed(float speed)
        {
            // Writes straight to the agent, so the new speed applies to the path it is already
            // following.
            m_NavMeshAgent.speed = speed;
        }
        private void Update()
        {
            // A paused target skips both the base update and the choice of a new destination.
            if(!IsRunning)
            {
                return;
            }
            base.Update();
            // Compares on the x-z plane only, so the -2 height of boundary points does not block
            // arrival; an agent at (3, 0, 4) with target (3.3, -2, 4.4) is exactly 0.5 away and
            // picks a new goal.
            if (Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(current_TargetPos.x, current_TargetPos.z)) <= 0.5f)
            {
                SetCurrentTargetPos();
            }
        }

        #region 随机隐藏区/边界区
        private void SetCurrentTargetPos()
        {
            // Switches the agent back on if it was disabled, since SetDestination needs an active
            // agent.
            if (!m_NavMeshAgent.enabled)
            {
                m_NavMeshAgent.enabled = true;
            }
            // The hide-probability roll happens only while still in cover mode.
            if (!toBoundary)
            {
                // A passing roll keeps cover mode; a failing roll switches to boundary mode for
                // good.
                toBoundary = ExtraTool.IsProbabolityInclusive(m_HideProbability) ? false : true;
            }
            if (toBoundary)
            {
                // Each axis is drawn on its own between the two corners; with corners at x and z
                // of -5 and 5, any point in that square can come out.
                float randomX = UnityEngine.Random.Range(minBoundaryPos.x, maxBoundaryPos.x);
                float randomZ = UnityEngine.Random.Range(minBoundaryPos.z, maxBoundaryPos.z);
                current_TargetPos = new Vector3(randomX, -2, randomZ);
            }
            else
            {
                // Integer Random.Range leaves out its upper bound, so the index runs from 0 to
                // Count - 1.
                current_TargetPos = m_HidePositions[UnityEngine.Random.Range(0, m_HidePositions.Count)];
            }

            // The agent plans its own path; Update detects arrival later.
            m_NavMeshAgent.SetDestination(current_TargetPos);
        }
        #endregion
        /// <summary>
        /// 启动动作状态
        /// </summary>
        private void StartAIBehaviorState()
        {
            // Rolls the stance on each call; with a proportion of 0.3, about three rolls in ten
            // pick crouching.
            AIBehaviorState targetBehaviorState = ExtraTool.IsProbabolityInclusive(m_CrouchTimeProportion) ? //按下蹲时间占比的概率
            AIBehaviorState.Crouch : AIBehaviorState.Stand;//切换到下蹲，否则切换到站立
            // Triggers fire only on a real change, so the same pick twice in a row leaves the
            // animator alone.
            if (current_BehaviorState != targetBehaviorState)//切换状态
            {
                current_BehaviorState = targetBehaviorState;
                SwitchAIBehaviorState(current_BehaviorState);
            }
            // Queues the next roll through TimerSystem with the arguments 5 and 1. The callback
            // calls this method again, which queues another task and stores the newest handle
            // here, so the chain runs until OnDestroy removes it.
            m_AIBehaviorStateChangeTimer = TimerSystem.GetInstance().AddTimeTask(() =>
            {
                StartAIBehaviorState();
            }, 5, 1);
        }
        /// <summary>
        /// 切换动作状态
        /// </summary>
        /// <param name="state"></param>
        private void SwitchAIBehaviorState(AIBehaviorState state)
        {
            switch (state)
            {
                case AIBehaviorState.Stand:
                    // "idle" and "squat" must match trigger names in the Animator controller; any
                    // other enum value does nothing.
                    m_Animator.SetTrigger("idle");
                    break;
                case AIBehaviorState.Crouch:
                    m_Animator.SetTrigger("squat");
                    break;
            }
        }

        /// <summary>
        /// 击中
        /// </summary>
        /// <param name="part"></param>
        public override void CauseHumanoidPartReduceHP(HumanoidPartShotTarget part)
        {
            base.CauseHumanoidPartReduceHP(part);
            // True only when exactly one point is gone, for example max 3 and health 2; later hits
            // leave the shield objects as they are.
            if (m_MaxHealth - Health == 1)//当失去1点生命时
            {
                m_ShieldAnimator.gameObject.SetActive(true);
                m_ShieldObj.SetActive(false);
            }
        }
        /// <summary>
        /// 死亡
        /// </summary>
        private void OnDestroy()
        {
            // The timer is removed first so no further stance rolls run for this target.
            TimerSystem.GetInstance().RemoveTimeTask(m_AIBehaviorStateChangeTimer);
            // Only a target destroyed at zero health or below breaks apart; destruction for any
            // other reason shows no effect.
            if(Health<=0)
            {
                // Resources.Load takes a path relative to a Resources folder.
                GameObject prefab = Resources.Load<GameObject>("Prefabs/" + "BrokenEffect");//破碎特效
                // The effect appears half a unit above the target's origin, at twice its normal
                // scale.
                Instantiate(prefab, transform.position + new Vector3(0f, .5f, 0f), Quaternion.identity).transform.localScale = Vector3.one * 2;
                SpawnDebris();
            }
        }
        /// <summary>
        /// 产生碎片
        /// </summary>
        private void SpawnDebris()//破碎成豆腐块。从中心向外爆炸掉落
        {
            // Detached so the fragments are no longer children of this target while it is being
            // destroyed.
            brokenFragment.transform.SetParent(null);//先解绑再
            brokenFragment.SetActive(true);
            foreach (Transform child in brokenFragment.transform)
            {
                GameObject debris = child.gameObject;
                // 随机设置碎片的初始位置
                Vector3 randomPosition = transform.position + Random.insideUnitSphere * 0.5f;
                // Each piece starts within a 0.5-unit sphere around the target, with a random
                // orientation.
                Quaternion randomRotation = Random.rotation;

                debris.transform.position = randomPosition;
                debris.transform.rotation = randomRotation;

                // 给碎片添加刚体
                Rigidbody rb = debris.GetComponent<Rigidbody>();
                // A piece that already has a Rigidbody keeps it, so settings on the prefab are
                // used.
                if (rb == null)
                {
                    rb = debris.AddComponent<Rigidbody>();
                }

                // 赋予随机力和扭矩使其向外炸开
                Vector3 explosionForce = new Vector3(Random.Range(-1f, 1f), Random.Range(0.5f, 1f), Random.Range(-1f, 1f)).normalized;
                // The direction above has a y of 0.5 to 1 before normalising, so every piece flies
                // upward and outward; the impulse is scaled by 5 to 15.
                float forceMagnitude = Random.Range(5f, 15f);
                rb.AddForce(explosionForce * forceMagnitude, ForceMode.Impulse);
                // Adds a random spin whose impulse has a magnitude of up to 50.
                rb.AddTorque(Random.insideUnitSphere * 50f, ForceMode.Impulse);
            }
            // The parent and all its pieces are removed half a second later.
            Destroy(brokenFragment, 0.5f);
        }

        public void SetPause(bool pause)
        {
            // Must be called after Start, which creates the timer handle. Pausing stops Update,
            // the stance timer and the agent's movement together, and passing false resumes all
            // three.
            IsRunning = !pause;
            m_AIBehaviorStateChangeTimer.pause = pause;
            m_NavMeshAgent.isStopped = pause;
        }
    }
}
