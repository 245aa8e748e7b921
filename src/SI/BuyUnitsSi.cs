/*
 * Recruits a random hero while the player's unit count is below the threshold from SiSharedData.
 * If the castle entrance is empty and the defending hero has at least one creature, it swaps the
 * heroes. Returns the entrance unit, which may be null, or null when the cap has been reached.
 */
using System.Linq;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Players.Units;
using UnityEngine;

namespace SI
{
    public class BuyUnitsSi : MonoBehaviour
    {
        public Game.World.Players.Units.Unit RunSi(Game.World.Players.Player player,Game.World.Buildings.Castles.Castle castle)
        {
            if (castle == null)
            {
                return null;
            }

            // A null threshold falls back to 1 and values below 1 are raised to 1; for example, 0
            // becomes 1, so a player with no units can still recruit.
            var maxUnitsInTurn = MonoBehaviourSingleton<SiSharedData>.Instance.GetUnitTurnThreshold()?.unitsCount ?? 1;
            if (maxUnitsInTurn < 1)
            {
                maxUnitsInTurn = 1;
            }
            if (player.GetUnits(true).Count < maxUnitsInTurn)
            {
                if (castle.GetBuilding(CastleBuildingType.HeroBarracks, 1) is HeroBarracksBuilding heroBarracksBuilding)
                {
                    // Ordering by fresh Guids picks at random; an empty list passes null to
                    // Recruit.
                    heroBarracksBuilding.Recruit(heroBarracksBuilding.GetUnitsToRecruit().OrderBy(x => System.Guid.NewGuid()).FirstOrDefault());
                }

                if (castle.EntranceUnit == null)
                {
                    if (castle.DefendingUnit != null && castle.DefendingUnit.hero != null)
                    {
                        var hasAnyCreature = castle.DefendingUnit.creatures.Any(x => x != null);
                        // A defending hero without creatures is not swapped out.
                        if (hasAnyCreature)
                        {
                            castle.SwapHeroes();
                        }
                    }
                }

                return castle.EntranceUnit;
            }

            return null;
        }
    }
}
