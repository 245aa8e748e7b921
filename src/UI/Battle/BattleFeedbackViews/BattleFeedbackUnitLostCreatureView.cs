/*
 * Fills one slot of a battle result panel with a creature's icon and its count of lost units. The
 * slot is reset to its empty look first, so a null result or a unit that is not a creature leaves
 * it blank.
 */
using Game.Battle;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle.BattleFeedbackViews
{
	public class BattleFeedbackUnitLostCreatureView : MonoBehaviour
	{
		public Image image;
		public Image bgImage;
		public Image bgCountImage;
		public TextMeshProUGUI lostText;
        
		public Sprite notEmptyBg;
		public Sprite emptyBg;
		
        
		public Sprite countNotEmptyBg;
		public Sprite countEmptyBg;
        
		public void Init(BattleResultBattleUnit battleResultBattleUnit)
		{
			Clear();
			// The pattern match both filters out units that are not creatures and binds the
			// creature; on any failure the method returns with the slot still cleared.
			if (battleResultBattleUnit == null || battleResultBattleUnit.BattleUnit == null || (battleResultBattleUnit.BattleUnit is not Creature creature) || creature == null)
			{
				return;
			}

			image.gameObject.SetActive(true);
			image.sprite = creature.creatureData.icon;
			bgImage.sprite = notEmptyBg;

			if (bgCountImage != null) bgCountImage.sprite = countNotEmptyBg;

			// A loss of 3 shows a red "-3"; no losses shows a green "0".
			if (battleResultBattleUnit.UnitsLost > 0)
			{
				lostText.color = Color.red;
				lostText.text = $"-{battleResultBattleUnit.UnitsLost}";
			}
			else
			{
				lostText.color = Color.green;
				lostText.text = "0";
			}
		}

		private void Clear()
		{
			bgImage.sprite = emptyBg;
			lostText.text = string.Empty;
			image.gameObject.SetActive(false);
			
			// The count background is optional, so both Init and Clear check it for null before
			// swapping its sprite.
			if (bgCountImage != null) bgCountImage.sprite = countEmptyBg;
		}
	}
}
