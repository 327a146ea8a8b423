/*
 * Drives one animated target in the duck shooting scene through a chain of coroutines. It flies in
 * a straight line until it touches a parent edge or a bottom collider, turns back, and after
 * enough touches flies off screen; once hit, it plays a hit pose, falls under gravity and reports
 * exit. Only one action coroutine runs at a time, and each ends by passing a named event to
 * OnEvent, which picks and starts the next. Per-duck settings come from config, which must be set
 * before Start, and public callbacks tell the owner about hits, falls, flying off and exit.
 */
using UnityEngine;
using DG.Tweening;
using DragonBones;

using System.Collections;
using System.Collections.Generic;
using System;

namespace DuckHunter
{
    public class Duck : MonoBehaviour
    {
        /// <summary>
        /// Filled in Start and emptied in OnDestroy, so it holds every duck that has started and
        /// has not been destroyed.
        /// </summary>
        public static List<Duck> DuckList = new List<Duck>();

        /// <summary>
        /// Names passed from the coroutines to OnEvent; they are used only inside this class.
        /// </summary>
        private static string Event_HitDead_Finish = "Event_HitDead_Finish";
        private static string Event_FallDown_Finish = "Event_FallDown_Finish";
        private static string Event_FlyTouchBound = "Event_FlyTouchBound";
        private static string Event_FlyAway = "Event_FlyAway";
        /// <summary>
        /// Component multipliers indexed by _touchBoundType: 1 (left) and 3 (right) flip x, 2
        /// (bottom) and 4 (top) flip y. Entry 0 pairs with type 0, which Fly never ends on.
        /// </summary>
        private static Vector2[] _BoundChangeVelocityDirections = {
            Vector2.one, new Vector2(-1, 1), new Vector2(1, -1),
            new Vector2(-1, 1), new Vector2(1, -1),
        };

        private RectTransform _arrowRectTransform;
        private RectTransform _parentRectTransform;
        private RectTransform _rectTransform;

        private UnityArmatureComponent _armature;

        [NonSerialized]
        public bool dead;

        public Action<Duck> onExit;
        public Action<Duck> onHitDead;
        public Action<Duck> onFallDonwStart;
        public Action<Duck> onFallDonwEnd;

        public DuckConfig config;

        /// <summary>
        /// Facing, 1 or -1; UpdateAnglesByDirection mirrors the sprite with a y rotation of -180
        /// when it is negative.
        /// </summary>
        private float _direction = 1;
        /// <summary>
        /// Heading in degrees, counter-clockwise from +x; it is overwritten from config in Start
        /// and again by each turnback.
        /// </summary>
        private float _flyAngle = 60;
        private float _flySpeed = 60;

        void Start()
        {
            DuckList.Add(this);
            // Arrow is looked up before the loop below deactivates every child except the chosen
            // animal, so PlayAnimation can show it again later.
            _arrowRectTransform = transform.Find("Arrow") as RectTransform;
            _parentRectTransform = transform.parent as RectTransform;
            _rectTransform = transform as RectTransform;


            // 获取到当前的动物
            int targetIndex = config.type - 1;
            // 遍历所有的子节点，设置 Active 
            for (int i = 0; i < _rectTransform.childCount; i++)
            {
                GameObject child = _rectTransform.GetChild(i).gameObject;
                // config.type is one-based: type 1 picks child 0, and only that child stays active
                // and supplies _armature.
                bool active = i == targetIndex;
                child.SetActive(active);
                if (active)
                {
                    _armature = child.GetComponent<UnityArmatureComponent>();
                }
            }


            _flyAngle = config.flyAngle;
            _flySpeed = config.flySpeed;
            // Only x comes from config; y starts at 0, which the edge tests treat as the bottom.
            _rectTransform.anchoredPosition = Vector2.right * config.positionX;

            // Flying is the first action; it needs _armature, the transforms and the config values
            // set above.
            StartActionCoroutine(Fly());
        }

        void OnDestroy()
        {
            DuckList.Remove(this);
        }

        void Update()
        {
        }

        private Sequence _sequenceRotateForever;
        private string _lastPlayAnimationName;
        private Coroutine _actionCoroutine;

        private void PlayAnimation(string animationName = null)
        {
            // A repeat of the last name is ignored; Fly plays its clips directly and never updates
            // this record.
            if (animationName == _lastPlayAnimationName)
            {
                return;
            }
            _lastPlayAnimationName = animationName;
            _armature.animation.Play(animationName);
            // Arrow placement below only happens with the bow; the gun just plays the
            // animation.
            if (GlobalData.MyDeviceMode != DeviceMode.Archery) return;

            // Any looping rotation left from an earlier 04 pose is stopped before the arrow is
            // placed for the new one.
            if (_sequenceRotateForever != null)
            {
                _sequenceRotateForever.Kill();
                _sequenceRotateForever = null;
            }

            // 展示位置
            if (animationName == "03")
            {
                _arrowRectTransform.gameObject.SetActive(true);
                _arrowRectTransform.localPosition = new Vector3(-20, -55);
                _arrowRectTransform.localEulerAngles = new Vector3(0, 0, 145);
            }
            else if (animationName == "04")
            {
                _arrowRectTransform.gameObject.SetActive(true);
                _arrowRectTransform.localPosition = new Vector3(0, 35);
                _arrowRectTransform.localEulerAngles = new Vector3(0, 0, 0);
                // The arrow spins about y in two 0.2 s halves and loops without end until the next
                // archery-mode PlayAnimation kills it.
                _sequenceRotateForever = DOTween.Sequence();
                _sequenceRotateForever.Append(_arrowRectTransform.DOLocalRotate(Vector3.up * 180, 0.2f));
                _sequenceRotateForever.Append(_arrowRectTransform.DOLocalRotate(Vector3.up * 360, 0.2f));
                _sequenceRotateForever.SetLoops(-1);
            }
            else if (animationName == "05")
            {
                _arrowRectTransform.gameObject.SetActive(true);
                _arrowRectTransform.localPosition = new Vector3(34, -77);
                _arrowRectTransform.localEulerAngles = new Vector3(0, 0, 232);
            }
            else
            {
                _arrowRectTransform.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sequences the actions: hit finish starts the fall, fall finish reports exit, a wall
        /// touch either turns back or flies away, and leaving the screen destroys the duck.
        /// </summary>
        private void OnEvent(string eventName)
        {
            if (eventName == Event_HitDead_Finish)
            {
                StartActionCoroutine(FallDown());
                return;
            }

            if (eventName == Event_FallDown_Finish)
            {
                onExit?.Invoke(this);
                return;
            }

            if (eventName == Event_FlyTouchBound)
            {
                // The count is bumped before this event, so with the default 4 the duck turns back
                // after touches 1 to 3 and leaves on the 4th.
                if (_touchBoundCount >= config.touchBoundCount)
                {
                    StartActionCoroutine(FlyAway());
                }
                else
                {
                    _flyAngle = CalculateTurnbackAngle();
                    StartActionCoroutine(Fly());
                }
                return;
            }

            if (eventName == Event_FlyAway)
            {
                // 飞走了
                Destroy(this.gameObject);
                // Destroy takes effect at the end of the frame, so onExit still receives a live
                // object.
                onExit?.Invoke(this);
                return;
            }
        }

        /// <summary>
        /// Keeps one action at a time. Coroutines that reach a new action through OnEvent do so as
        /// their last step, so stopping the caller from here loses nothing.
        /// </summary>
        private void StartActionCoroutine(IEnumerator routine)
        {
            StopActionCoroutine();
            _actionCoroutine = StartCoroutine(routine);
        }

        private void StopActionCoroutine()
        {
            if (_actionCoroutine != null)
            {
                StopCoroutine(_actionCoroutine);
                _actionCoroutine = null;
            }
        }

        private Vector2 CalculateFlyVelocity()
        {
            // Example: angle 60 and speed 100 give about (50, 86.6) units per second.
            Vector2 velocity = new Vector2(
                    Mathf.Cos(_flyAngle * Mathf.Deg2Rad),
                    Mathf.Sin(_flyAngle * Mathf.Deg2Rad)) * _flySpeed;
            return velocity;
        }

        /// <summary>
        /// Mirrors the velocity across the touched edge and uses the sign of the cross product's z
        /// to add or subtract 90 from the reversed heading. Example: angle 60 and speed 100 hitting
        /// the top (type 4) turns (50, 86.6) into (50, -86.6); z is negative, so the result is 60 +
        /// 180 + 90 = 330.
        /// </summary>
        private float CalculateTurnbackAngle()
        {
            Vector2 changedirection = _BoundChangeVelocityDirections[_touchBoundType];
            Vector3 fromDirection = _flyVelocity;
            Vector3 toDirection = _flyVelocity * changedirection;
            Vector3 rotateAxis = Vector3.Cross(fromDirection, toDirection);
            float turnbackAngle = _flyAngle + 180 + ((rotateAxis.z > 0) ? -1 : 1) * 90;
            return turnbackAngle;
        }

        /// <summary>
        /// Set by Fly and kept afterward; FlyAway and NotifyFlyAway reuse it.
        /// </summary>
        private Vector2 _flyVelocity;

        private IEnumerator Fly()
        {
            _flyVelocity = CalculateFlyVelocity();
            // Clip 01 plays while rising, 02 otherwise.
            if (_flyVelocity.y > 0)
            {
                _armature.animation.Play("01");
            }
            else
            {
                _armature.animation.Play("02");
            }

            // Each frame's position is computed from this start point and the elapsed time, not
            // accumulated.
            Vector2 start_ap = _rectTransform.anchoredPosition;


            UpdateTouchBoundType();
            int firstTouchBoundType = _touchBoundType;
            float t = 0;
            // Runs until the duck reaches a wall other than the one touched at the start, so a
            // duck that starts on an edge can leave it; type 0 means no wall.
            while (_touchBoundType == firstTouchBoundType || _touchBoundType == 0)
            {
                t += Time.deltaTime;
                _rectTransform.anchoredPosition = start_ap + _flyVelocity * t;
                _direction = _flyVelocity.x > 0 ? 1 : -1;
                UpdateAnglesByDirection();

                UpdateTouchBoundType();
                yield return null;
            }

            // Pulls the duck 0.1 units inside, so the next Fly does not start already past an
            // edge.
            CorrectWithinTheBound();

            _touchBoundCount++;
            OnEvent(Event_FlyTouchBound);
        }

        private int _touchBoundCount;
        private int _touchBoundType;

        /// <summary>
        /// Classifies contact in priority order: a collider under the pivot whose name starts with
        /// BottomCollider first, then the left, bottom, right and top edges. The parent is treated
        /// as spanning 0 to width and 0 to height.
        /// </summary>
        private void UpdateTouchBoundType()
        {
            Vector2 ap = _rectTransform.anchoredPosition;
            Rect rect = _rectTransform.rect;
            Rect parentRect = _parentRectTransform.rect;

            Vector2 min = ap + rect.min;
            Vector2 max = ap + rect.max;

            bool touchBottomCollider = false;
            foreach (var collider in Physics2D.OverlapPointAll(transform.position))
            {
                if (collider.name.StartsWith("BottomCollider"))
                {
                    touchBottomCollider = true;
                    break;
                }
            }

            if (touchBottomCollider)
            {
                _touchBoundType = 2;
            }
            else if (min.x <= 0)
            {
                _touchBoundType = 1;
            }
            else if (min.y <= 0)
            {
                _touchBoundType = 2;
            }
            else if (max.x >= parentRect.width)
            {
                _touchBoundType = 3;
            }
            else if (max.y >= parentRect.height)
            {
                _touchBoundType = 4;
            }
            else
            {
                _touchBoundType = 0;
            }
        }

        /// <summary>
        /// Each touched or crossed edge is handled on its own, so a corner contact corrects both
        /// axes.
        /// </summary>
        private void CorrectWithinTheBound()
        {
            Vector2 ap = _rectTransform.anchoredPosition;
            Rect rect = _rectTransform.rect;
            Rect parentRect = _parentRectTransform.rect;

            Vector2 max = ap + rect.max;
            Vector2 min = ap + rect.min;

            if (min.x <= 0)
            {
                ap.x = -rect.min.x + 0.1f;
            }

            if (min.y <= 0)
            {
                ap.y = -rect.min.y + 0.1f;
            }

            if (max.x >= parentRect.width)
            {
                ap.x = parentRect.width - rect.max.x - 0.1f;
            }

            if (max.y >= parentRect.height)
            {
                ap.y = parentRect.height - rect.max.y - 0.1f;
            }

            _rectTransform.anchoredPosition = ap;
        }

        private void UpdateAnglesByDirection()
        {
            Vector3 angles = _rectTransform.localEulerAngles;
            angles.y = _direction < 0 ? -180 : 0;
            _rectTransform.localEulerAngles = angles;
        }

        /// <summary>
        /// The hit pose lasts 0.5 s in total, and the hit sound plays 0.1 s in; the hit callback
        /// fires at once.
        /// </summary>
        private IEnumerator HitDead()
        {
            PlayAnimation("03");
            UpdateAnglesByDirection();
            onHitDead?.Invoke(this);
            yield return new WaitForSeconds(0.1f);
            AudioManager.Instance.PlayDuckHit(gameObject);
            yield return new WaitForSeconds(0.4f);
            OnEvent(Event_HitDead_Finish);
        }

        private IEnumerator FallDown()
        {
            onFallDonwStart?.Invoke(this);
            PlayAnimation("04");
            UpdateAnglesByDirection();
            Vector2 speed = Vector2.zero;
            // Falls until y reaches 0; a duck already at or below 0 finishes at once.
            while (_rectTransform.anchoredPosition.y > 0)
            {
                // Gravity is 500 units per second squared: after 1 s the duck falls at 500 units
                // per second.
                speed += Vector2.down * 500 * Time.deltaTime;
                _rectTransform.anchoredPosition += speed * Time.deltaTime;
                yield return null;
            }

            OnEvent(Event_FallDown_Finish);
            onFallDonwEnd?.Invoke(this);
        }

        public Action onStartFlyAway;

        private bool _hasFlyAway = false;

        private IEnumerator FlyAway()
        {
            // Set first, so Hit and NotifyFlyAway refuse from here on.
            _hasFlyAway = true;
            onStartFlyAway?.Invoke();
            bool intersect = true;
            // Keeps the last heading until the duck's rect no longer overlaps the parent rect
            // placed at the origin.
            while (intersect)
            {
                _rectTransform.anchoredPosition += _flyVelocity * Time.deltaTime;

                Rect targetRect = _rectTransform.rect;
                targetRect.position = _rectTransform.anchoredPosition + targetRect.min;

                Rect parentRect = _parentRectTransform.rect;
                parentRect.position = Vector2.zero;

                intersect = Intersects(targetRect, parentRect);
                yield return null;
            }
            OnEvent(Event_FlyAway);
        }

        /// <summary>
        /// Edges that only touch still count as overlap, since the test uses strict comparisons.
        /// </summary>
        private bool Intersects(Rect a, Rect b)
        {
            float aRight = a.x + a.width;
            float aLeft = a.y + a.height;
            float bRight = b.x + b.width;
            float bLeft = b.y + b.height;
            return !(aRight < b.x || bRight < a.x || aLeft < b.y || bLeft < a.y);
        }

        /// <summary>
        /// Returns true only for the first hit on a duck that has not started flying away; the hit
        /// action replaces any flight in progress.
        /// </summary>
        public bool Hit()
        {
            if (_hasFlyAway)
            {
                return false;
            }

            if (dead)
            {
                return false;
            }
            dead = true;

            StartActionCoroutine(HitDead());

            return true;
        }

        public void PlayDeadForDogHand(int direction)
        {
            // Facing is set before the 05 pose; the running action coroutine is left alone.
            _direction = direction;
            UpdateAnglesByDirection();
            PlayAnimation("05");
        }

        public void NotifyFlyAway()
        {
            if (_hasFlyAway)
            {
                return;
            }

            if (dead)
            {
                return;
            }

            // Rescales to length 1000 on the same heading: (50, 86.6) at length 100 becomes (500,
            // 866).
            _flyVelocity *= 1000 / _flyVelocity.magnitude;
            StartActionCoroutine(FlyAway());
        }
    }
}
