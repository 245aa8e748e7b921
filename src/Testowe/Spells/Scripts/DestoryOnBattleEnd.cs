/*
 * Destroys its GameObject when the battle ends, unsubscribing first so the handler runs only once.
 */
using Game.Battle;
using UnityEngine;

namespace Testowe.Spells.Scripts
{
	public class DestoryOnBattleEnd : MonoBehaviour
	{
		private void Start()
		{
			BattleManager.Instance.OnEndBattle += InstanceOnEndBattle;
		}

		private void InstanceOnEndBattle()
		{
			BattleManager.Instance.OnEndBattle -= InstanceOnEndBattle;
			Destroy(gameObject);
		}
	}
}
