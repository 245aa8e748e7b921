/*
 * Fills one side's panel on the battle result screen: icon, name, owner, win marker, hero
 * experience progress and one lost-creature view per creature slot.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Game.Battle;
using Game.World.Items.Artifacts;
using TMPro;
using UI.World.Items.Artifacts;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.Battle.BattleFeedbackViews
{
	public class BattleFeedbackUnitView : MonoBehaviour
	{
		[SerializeField]
		private Image unitIcon;
		[SerializeField]
		private TextMeshProUGUI unitName;
        [SerializeField]
        private TextMeshProUGUI playerName;
		[SerializeField]
		private Transform winFeedbackTransform;
		[SerializeField]
		private Image xpFill;
		[SerializeField]
		private TextMeshProUGUI xpProgress;
		[SerializeField]
		private TextMeshProUGUI xpGained;
		[SerializeField]
		private List<BattleFeedbackUnitLostCreatureView> battleFeedbackUnitLostCreatureViews;

		public void Init(BattleResultUnit battleResultUnit)
		{
			var unit = battleResultUnit.Unit;
            var xpGained = battleResultUnit.XpGained;
			// The experience widgets appear only for a winning unit that has a hero; otherwise all
			// three are hidden.
			if (battleResultUnit.Won && unit.hero != null)
			{
				var xp = unit.hero.GetExperience();
				var nextLvlXp = unit.hero.GetExperienceToNextLevel();

				xpFill.gameObject.SetActive(true);
				xpProgress.gameObject.SetActive(true);
				this.xpGained.gameObject.SetActive(true);
				// The fill is the share of experience toward the next level, also shown as an
				// "xp/next" text.
				xpFill.fillAmount = xp / nextLvlXp;
				this.xpProgress.text = $"{xp}/{nextLvlXp}";
                this.xpGained.text = $"{xpGained.ToString(CultureInfo.InvariantCulture)}";

			} else
			{
				xpFill.gameObject.SetActive(false);
				xpProgress.gameObject.SetActive(false);
				this.xpGained.gameObject.SetActive(false);
			}
            
			if (unit.hero == null)
			{
				unitIcon.sprite = unit.unitData.icon;
				unitName.text = unit.unitData.unitName.Translate();
			}
			else
			{
				unitIcon.sprite = unit.unitData.icon;
				unitName.text = unit.unitData.unitName.Translate();
			}
            // The owner name comes from the player who owns the unit's world object.
            this.playerName.text = unit.BaseWorldObject.GetOwner().playerData.name;

			winFeedbackTransform.gameObject.SetActive(battleResultUnit.Won);

			// Each creature slot gets the result entry with the matching Slot, or null when there
			// is none; the view list must hold at least as many entries as unit.creatures.
			for (var slot = 0; slot < unit.creatures.Length; slot++)
			{
				var battleResultBattleUnit = battleResultUnit.BattleUnits.FirstOrDefault(x => x.Slot == slot);
				battleFeedbackUnitLostCreatureViews[slot].Init(battleResultBattleUnit);
			}
		}
	}
}
