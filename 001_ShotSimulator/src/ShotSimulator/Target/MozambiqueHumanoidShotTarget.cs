/*
 * Makes a humanoid accept hits only in a set sequence. Each hit must match the part type at the
 * current position in m_NeedOrder and come from a part not hit before. Otherwise it is flagged as
 * a false hit and ignored. Accepted hits deal the same damage as the base class, turn the part red
 * and advance the sequence. A target destroyed with no health left spawns an effect and scatters
 * debris.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.Target{
    public class MozambiqueHumanoidShotTarget : HumanoidShotTarget
    {
        /// <summary>
        /// Lists the expected part types in order, and a type may repeat. For example, [Body, Body,
        /// Head] needs two different body parts before the head.
        /// </summary>
        public List<HumanoidPartType> m_NeedOrder = new List<HumanoidPartType>();
        public List<HumanoidPartShotTarget> hitParts = new List<HumanoidPartShotTarget>();

        private int next_MozambiqueIndex = 0;

        public int currentHitIndex = 0;

        /// <summary>
        /// Set by every rejected hit and cleared by every accepted one, so it describes only the
        /// latest hit.
        /// </summary>
        public bool isCurFalseHit = false;

        public GameObject brokenFragment;

        public void InitMozambiqueHumanoidShotTarget()
        {
            next_MozambiqueIndex = 0;
            currentHitIndex = 0;
            hitParts.Clear();  
            gameObject.transform.LookAt(Camera.main.transform);
        }

        public override void CauseHumanoidPartReduceHP(HumanoidPartShotTarget part)
        {
            // Both checks are needed. The type check enforces the sequence, and the instance check
            // stops one part from filling two equal steps.
            if(m_NeedOrder[next_MozambiqueIndex] == part.PartType && !hitParts.Contains(part))
            {
                hitParts.Add(part);
                var type = part.PartType;
                switch (type)
                {
                    case HumanoidPartType.Head:
                        Health = 0;
                        break;
                    case HumanoidPartType.Body:
                        Health -= 1;
                        break;
                    default:
                        break;
                }

                part.SetColor(Color.red);
                m_CauseHumanoidPartReduceHPOrder.Add(part.PartType);
                // Records the step just met before advancing, so after the first accepted hit
                // currentHitIndex is 0 and the next index is 1.
                currentHitIndex = next_MozambiqueIndex;
                next_MozambiqueIndex++;
                isCurFalseHit = false;
            }
            else
            {
                isCurFalseHit = true;
            }
          
        }   

        // 用于新的图标显示
        private void SetCurrentView()
        {
            if (next_MozambiqueIndex < m_HumanoidParts.Count)
            {
                var orderTxt = m_HumanoidParts[next_MozambiqueIndex].transform.Find("Canvas/OrderText").GetComponent<Text>();
                orderTxt.gameObject.SetActive(true);

                // Shown numbers are one-based: index 0 displays 1.
                orderTxt.text = (next_MozambiqueIndex + 1).ToString();
            }
        }

        void OnDestroy()
        {
            // Only a target destroyed at zero or negative health breaks apart.
            if (Health <= 0)
            {
                // 播放特效
                var pos = this.transform.position + new Vector3(0, 2, 0);
                var handle = GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/BrokenEffect"),pos, Quaternion.identity);
                handle.transform.localScale = Vector3.one * 2;
                
                SpawnDebris();
            }
        }

        void SpawnDebris()
        {
            // Detaching first makes the fragment a root object outside this target's hierarchy.
            brokenFragment.transform.SetParent(null);
            brokenFragment.SetActive(true);
            foreach(Transform child in brokenFragment.transform)
            {
                GameObject debris = child.gameObject;
                Vector3 spawnPos = transform.position + Random.insideUnitSphere * 0.5f;
                Quaternion spawnRot = Random.rotation;
                debris.transform.position = spawnPos;
                debris.transform.rotation = spawnRot;

                Rigidbody rigidbody = debris.GetComponent<Rigidbody>();
                if (rigidbody == null)
                {
                    rigidbody = debris.AddComponent<Rigidbody>();
                }

                // The vertical part is drawn from 0.5 to 1 before normalising, so each push has an
                // upward part. For example, (1, 0.5, 0) normalises to about (0.89, 0.45, 0), and a
                // magnitude of 10 gives an impulse near (8.9, 4.5, 0).
                Vector3 force = new Vector3(
                    Random.Range(-1f, 1f),
                    Random.Range(0.5f, 1f),
                    Random.Range(-1f, 1f)
                ).normalized;

                float forceMagnitude = Random.Range(5f,15f);

                rigidbody.AddForce(force * forceMagnitude, ForceMode.Impulse);
                rigidbody.AddTorque(Random.insideUnitSphere * 50, ForceMode.Impulse);
                
            }
            // Destroying the fragment root half a second later also removes its debris children.
            Destroy(brokenFragment,0.5f);
        }
        
    }
}
