/*
 * Lose rule tied to one hero: it finds the player's unit carrying heroData and loses the game when
 * that unit dies. While no such unit is found, Update keeps retrying Init every frame.
 */
using System.Linq;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Heroes;
using UnityEngine;

namespace Game.World.Players.LoseConditions
{
    public class HeroLoseCondition : LoseCondition
    {
        [SerializeField] Unit unit;
        public HeroData heroData;

        private void Start()
        {
            if (player == null)
            {
                player = GetComponentInParent<Player>();
            }
                Init();
        }
        private void Update()
        {
            if(unit==null)Init();
        }

        /// <summary>
        /// Keeps the current unit while its unit data still names this hero. Otherwise it
        /// unsubscribes from that unit and searches again, checking each unit's hero data id.
        /// </summary>
        public override void Init()
        {
            if (unit != null)
            {
                if (unit.unitData == null || unit.unitData.hero == null || unit.unitData.hero.id != heroData.id)
                {
                    unit.OnDeath -= UnitOnDeath;
                }
                else
                {
                    return;
                }
            }
            unit = player.GetUnits(true).Where(x => x != null && x.hero != null).
                FirstOrDefault(x => x.hero.heroData.id == heroData.id);
            if (unit != null)
                unit.OnDeath += UnitOnDeath;
        }

        private void UnitOnDeath(Unit unitDeath)
        {
            // Deaths are ignored when there is no GameManager or it reports not loaded.
            if (MonoBehaviourSingleton<GameManager>.Instance == null || !MonoBehaviourSingleton<GameManager>.Instance.IsLoaded) return;
            if (unitDeath.hero != null && heroData.id == unitDeath.hero.heroData.id)
            {
                player.Lost();
            }
        }

        public override void Check()
        {
            
        }
    }
}
