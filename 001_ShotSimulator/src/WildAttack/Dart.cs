/*
 * Homing projectile: Init assigns an enemy by list index, Update steers toward a point 5 units
 * above it at 500 units per second, and an Enemy-layer hit damages the assigned target with the
 * stage's atk before the dart destroys itself.
 */
using System.Collections;
using UnityEngine;

namespace WildAttack
{
	public class Dart : MonoBehaviour
	{
		private Enemy target;

		private AudioSource audioSource;

		private StagePropertyData data;

		private void Start()
		{
			audioSource = GetComponent<AudioSource>();
		}

		private void Update()
		{
			if (!(target == null))
			{
				base.transform.LookAt(target.transform.position + Vector3.up * 5f);
				base.transform.position = Vector3.MoveTowards(base.transform.position, target.transform.position + Vector3.up * 5f, 500f * Time.deltaTime);
			}
		}

		private void OnTriggerEnter(Collider other)
		{
			if (!(other.gameObject.layer != LayerMask.NameToLayer("Enemy")))
			{
				base.transform.GetComponent<Collider>().enabled = false;
				if (UserSettings.ins.openEffect)
				{
					audioSource.Play();
				}
				StartCoroutine(DestroySelf());
			}
		}

		public void Init(StagePropertyData data, int index)
		{
			base.transform.localPosition = Vector3.zero;
			this.data = data;
			target = Singleton<EnemyManager>.GetInstance().enemyList[index];
		}

		private IEnumerator DestroySelf()
		{
			// Damage goes to the target assigned in Init, which need not be the collider that was
			// hit.
			target.Hitted(data.atk, false, PlayerTypeEnum.First);
			GetComponent<CapsuleCollider>().enabled = false;
			transform.Find("fei_biao").gameObject.SetActive(false);
			// Waiting one second before Destroy keeps this object's AudioSource alive while the
			// hit sound plays.
			yield return new WaitForSeconds(1f);
			Object.Destroy(gameObject);
		}
	}
}
