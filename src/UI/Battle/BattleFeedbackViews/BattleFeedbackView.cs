/*
 * Singleton result screen for a finished battle. Show stores the result and close callback, and
 * fills both unit panels and the lost unit's items at once. After delayShow seconds it activates
 * the screen and plays the winner's clip. Close writes unit changes back, clears the spawned
 * items, hides the screen, ends the battle in GameManager and finally calls the stored callback.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.Battle;
using Game.World.Items.Artifacts;
using MEC;
using UI.World.Items.Artifacts;
using UnityEngine;

namespace UI.Battle.BattleFeedbackViews
{
	public class BattleFeedbackView : MonoBehaviourSingleton<BattleFeedbackView>
	{
		[SerializeField]
		private float delayShow = 1;
		[SerializeField]
		private BattleFeedbackUnitView attackerUnitView;
		[SerializeField]
		private BattleFeedbackUnitView defenderUnitView;
		[SerializeField]
		private ArtifactDisplayItem _artifactDisplayItemPrefab;
		[SerializeField]
		private Transform itemsTransform;
		[SerializeField]
		private Transform itemsTitleTransform;
		[SerializeField]
		private AudioClip attackerWinAudioClip;
		[SerializeField]
		private AudioClip defenderWinAudioClip;

		private AudioSource _audioSource;

		private BattleResult _battleResult;
		private System.Action _onCloseAction;
		
		/// <summary>
		/// Starts hidden; the object becomes visible only in _Show.
		/// </summary>
		private void Awake()
		{
			_audioSource = GetComponent<AudioSource>();
			gameObject.SetActive(false);
		}

		public void Show(BattleResult battleResult, System.Action onCloseAction)
		{
			_onCloseAction = onCloseAction;
			
			_battleResult = battleResult;
			
			attackerUnitView.Init(battleResult.Attacker);
			defenderUnitView.Init(battleResult.Defender);
			SetItems();

			// Because the coroutine runs through Timing rather than on this object, the delay
			// proceeds while the object is still inactive.
			Timing.RunCoroutine(_Show(battleResult));
		}
		
		private IEnumerator<float> _Show(BattleResult battleResult)
		{
			yield return Timing.WaitForSeconds(delayShow);

			gameObject.SetActive(true);

			if (battleResult.Attacker.Won)
			{
				_audioSource.PlayOneShot(attackerWinAudioClip);
			}
			else
			{
				_audioSource.PlayOneShot(defenderWinAudioClip);
			}
		}

		/// <summary>
		/// Stops any win clip when the screen is hidden, for example by Close.
		/// </summary>
		private void OnDisable()
		{
			if (_audioSource != null)
			{
				_audioSource.Stop();
			}
		}

		private void SetItems()
		{
			// The items title is hidden when the lost unit has no items; one display item is
			// spawned under itemsTransform for each item.
			var items = _battleResult.LostUnit.GetAllItems();
			if ((items == null || items.Any() == false) && itemsTitleTransform != null)
			{
				itemsTitleTransform.gameObject.SetActive(false);
			}
			else
			{
				itemsTitleTransform.gameObject.SetActive(true);
			}
			foreach (var artifactData in items)
			{
				var prefab = Instantiate(_artifactDisplayItemPrefab, itemsTransform);
				prefab.Init(artifactData);
			}
		}

		private void ClearItems()
		{
			var items = itemsTransform.GetComponentsInChildren<ArtifactDisplayItem>();
			foreach (var item in items)
			{
				Destroy(item.gameObject);
			}
		}

		public void Close()
		{
			_battleResult.UpdateUnits();
			ClearItems();
			
			gameObject.SetActive(false);
			
			GameManager.Instance.EndBattle();
			_onCloseAction?.Invoke();
		}
	}
}
