/*
 * Keeps a spawned battle-map object alive for a set number of rounds. Start subscribes to the
 * battle manager's round-end and battle-end events and plays the spawn sound. Each round end
 * counts RoundsLeft down. When it reaches zero, or when the battle ends, the object is removed:
 * through _Destroy's sound and animation if an Animator is present, otherwise directly. Cleanse
 * always ends the process by unsubscribing both handlers and destroying the GameObject.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using MEC;
using UnityEngine;
using Utils.Extensions;

namespace Testowe.Spells.Scripts
{
	/// <summary>
	/// Spawn on battle map that is living for n-rounds
	/// </summary>
	public class BattleSpawnObject : MonoBehaviour
	{
		[SerializeField] private int roundToLive;
		[SerializeField] private AudioClip spawnClip;
		[SerializeField] private AudioClip destroyClip;
		
		private static readonly int DestroyTrigger = Animator.StringToHash("OnDestroy");
		
		public int RoundsLeft { get; private set; }

		private Animator _animator;
		private AudioSource _audioSource;
		
		private void Start()
		{
			_animator = GetComponent<Animator>();
			_audioSource = GetComponent<AudioSource>();
			BattleManager.Instance.OnRoundEnd += BattleManagerTurnEnd;
			RoundsLeft = roundToLive;
			BattleManager.Instance.OnEndBattle += BattleManagerOnEndBattle;
			if (_audioSource != null && spawnClip != null)
			{
				_audioSource.PlayOneShot(spawnClip);
			}
		}

		private void BattleManagerOnEndBattle()
		{
			Timing.RunCoroutine(_Destroy());
		}

		private void OnEndBattle()
		{
			Cleanse();
		}

		private void BattleManagerTurnEnd(int round)
		{
			RoundsLeft--;
			// With roundToLive 3, the third round end brings the count to 0. A starting value of 0
			// or less goes negative and never triggers removal here.
			if (RoundsLeft == 0)
			{
				if (_animator != null)
				{
					Timing.RunCoroutine(_Destroy());
				}
				else
				{
					Cleanse();
				}
			}
		}

		private IEnumerator<float> _Destroy()
		{
			if (_audioSource != null && destroyClip != null)
			{
				_audioSource.PlayOneShot(destroyClip);
			}
			if (_animator == null)
			{
				Cleanse();
				yield break;
			}
			_animator.SetTrigger(DestroyTrigger);
			// Waits for the length of the controller's clip named "Destroy". If there is no such
			// clip, FirstOrDefault gives 0 seconds.
			float realTime = ( from e in _animator.runtimeAnimatorController.animationClips where e.name == "Destroy" select e.length ).FirstOrDefault();
			yield return Timing.WaitForSeconds(realTime);
			Cleanse();
		}
		
		private void Cleanse()
		{
			// Unsubscribing before destruction stops the manager's events from calling into a
			// destroyed object.
			BattleManager.Instance.OnRoundEnd -= BattleManagerTurnEnd;
			BattleManager.Instance.OnEndBattle -= BattleManagerOnEndBattle;
			if (gameObject != null)
			{
				Destroy(gameObject);
			}
		}
	}
}
