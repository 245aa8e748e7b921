/*
 * Primary action that picks an enemy castle for a hero to attack and exposes that castle's game
 * object as its target.
 */
using System;
using System.Linq;
using Game;
using Game.Actions;
using Game.World.Buildings.Castles;
using Game.World.GameManagers;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public class SiAttackEnemyCastle : SiPrimaryAction
    {
        public Castle targetCastle;

        public SiAttackEnemyCastle()
        {
            
        }

        /// <summary>
        /// Picks the target straight away; the parameterless constructor leaves it null for
        /// serialized setup.
        /// </summary>
        public SiAttackEnemyCastle(HeroUnitSI heroUnitSi)
        {
            GetBestTarget(heroUnitSi);
        }
        
        public void GetBestTarget(HeroUnitSI heroUnitSi)
        {
            // Searches the castles of every other player for the nearest one whose entrance unit
            // is absent or beatable and whose defender is beatable. Distance is 2D, from the
            // castle's interactable to the hero. The target is null when no castle qualifies.
            var castle = GameManager.Instance.players.Where(x => x != null && x.gameObject.GetInstanceID() != heroUnitSi.unit.Player.gameObject.GetInstanceID()).SelectMany(x => x.castles).Where(x => 
                (x.EntranceUnit == null || heroUnitSi.CanDefeatUnit(x.EntranceUnit)) &&
                heroUnitSi.CanDefeatUnit(x.DefendingUnit))
                .OrderBy(x => Vector2.Distance(x.BaseWorldObject.Interactable.transform.position, heroUnitSi.unit.transform.position)).FirstOrDefault();
            
            targetCastle = castle;
        }

        public override GameObject Target => targetCastle != null ? targetCastle.gameObject : null;
    }
}
