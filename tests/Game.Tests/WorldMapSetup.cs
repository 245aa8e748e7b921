using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings;
using Game.World.GameManagers;
using Game.World.Interactables;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The host's World scene with the first player made human (so no computer turn runs while a
    /// test acts), and map buildings placed as the scene file would hold them.
    /// </summary>
    public abstract class WorldMapSetup : EngineTest
    {
        protected Player Human;
        protected Player Computer;
        protected Unit HumanHero;
        protected Unit ComputerHero;
        protected ResourceData Gold;

        /// <summary>A free map spot near the human's castle, where tests place buildings.</summary>
        protected static readonly Vector3 Spot = new Vector3(-5, -4, 0);

        protected WorldMapSetup()
        {
            LoadWorldScene();
            Human = GameManager.Instance.players[0];
            Computer = GameManager.Instance.players[1];
            Human.playerData.isAi = false;
            HumanHero = Human.GetUnits().Single();
            ComputerHero = Computer.GetUnits().Single();
            Gold = SceneGold;
            EngineLoop.RunFrame();
        }

        /// <summary>The player's stock is only this much gold.</summary>
        protected void SetGold(Player player, float amount)
        {
            player.ResourceInventory.Clear();
            player.ResourceInventory.Add(new ResourceValue(amount, Gold));
        }

        /// <summary>
        /// A map building at position: made inactive with its map-object parts, filled by setup,
        /// then woken; one frame runs its Start. It gets an empty garrison, so it opens without a
        /// fight.
        /// </summary>
        protected T Place<T>(Vector3 position, Action<T> setup = null) where T : Building
        {
            var building = TestWorld.MapObject<T>(typeof(T).Name, position);
            building.buildingData = TestWorld.Data<BuildingData>(typeof(T).Name);
            building.buildingData.buildingName = typeof(T).Name;
            building.buildingData.description = "Got {experience}{level}{mana}";
            building.buildingData.emptyDescription = "Empty";
            building.startingUnits = new List<UnitData> { TestWorld.Data<UnitData>("Nobody") };
            building.startingUnits[0].prefab = GameData.Instance.buildingBaseUnitPrefab;

            setup?.Invoke(building);
            building.gameObject.SetActive(true);
            EngineLoop.RunFrame();
            return building;
        }

        /// <summary>A hero steps onto a map object (one frame), then the mouse-up message clicks it.</summary>
        protected static void Click(Unit hero, Component target)
        {
            hero.transform.position = target.transform.position;
            EngineLoop.RunFrame();
            target.GetComponent<Interactable>().OnMouseUp();
        }

        /// <summary>Runs a computer's coroutine entry to its end, frame by frame.</summary>
        protected static void RunToEnd(IEnumerator<float> routine, int maxFrames = 3000)
        {
            var handle = MEC.Timing.RunCoroutine(routine);
            Xunit.Assert.True(RunUntil(() => !handle.IsRunning, maxFrames));
        }
    }
}
