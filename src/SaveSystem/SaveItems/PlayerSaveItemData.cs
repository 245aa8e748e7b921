/*
 * Records one player's settings, resource amounts, fog-of-war map, quest progress and order, and
 * writes them back onto an existing Player. The nested save classes follow the runtime structure:
 * an inventory holds resource values, and a quest container holds quests, which hold tasks, which
 * hold objectives. Each level has its own Save and Load. On load, quests and tasks are matched by
 * id, while objectives are rebuilt by finding their target world object by Guid. Loading ends by
 * calling Init on every LoseCondition under the player, after the rest of the state is in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FoW;
using Game;
using Game.World;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.LoseConditions;
using Game.World.Quests;
using Game.World.Quests.QuestTasks;
using Game.World.Quests.QuestTasks.QuestTaskObjectives;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class PlayerSaveItemData : SaveItemData
    {
        public int team;
        public bool isAi;
        public bool disabled;
        public Color tintColor;
        public ResourceInventorySaveData resourceInventorySaveData;
        public byte[] fogValuesTotal;
        public QuestContainerSaveData questContainerSaveData;
        public int order;

        public void Save(SaveItem saveItem, Player player)
        {
            Save(saveItem, player.gameObject);

            isAi = player.playerData.isAi;
            disabled = player.playerData.disabled;
            tintColor = player.playerData.tintColor;
            team = player.playerData.team;

            resourceInventorySaveData = new ResourceInventorySaveData();
            resourceInventorySaveData.Save(player.ResourceInventory);

            var fogOfWarTeam = player.GetComponent<FogOfWarTeam>();
            if (fogOfWarTeam != null)
            {
                // The array is sized to the fog team's current buffer before GetTotalFogValues
                // fills it by ref. A player without a FogOfWarTeam leaves fogValuesTotal null.
                fogValuesTotal = new byte[fogOfWarTeam.fogValuesTotal.Length];
                fogOfWarTeam.GetTotalFogValues(ref fogValuesTotal);
            }
            
            questContainerSaveData = new QuestContainerSaveData();
            questContainerSaveData.Save(player.questContainer);

            order = player.order;
        }

        public void Load(Player player, List<BaseWorldObject> worldObjects)
        {
            // Restores id, position and active state before the player-specific fields.
            Load(player.gameObject);

            player.playerData.isAi = isAi;
            player.playerData.disabled = disabled;
            player.playerData.tintColor = tintColor;

            resourceInventorySaveData.Load(player.ResourceInventory);

            var fogOfWarTeam = player.GetComponent<FogOfWarTeam>();
            if (fogOfWarTeam != null)
            {
                // Fog data that is null, because the player had no fog component when saved,
                // leaves the current fog untouched.
                if (fogValuesTotal != null)
                {
                    fogOfWarTeam.SetTotalFogValues(fogValuesTotal);
                }
            }

            // A save with no quest data leaves the player's quests as they are.
            questContainerSaveData?.Load(player.questContainer, worldObjects);
            
            // Runs last so each LoseCondition initialises against the restored resources, quests
            // and flags.
            var loseConditions = player.GetComponentsInChildren<LoseCondition>();
            if (loseConditions != null)
            {
                foreach (var loseCondition in loseConditions)
                {
                    loseCondition.Init();
                }
            }
        }
    }

    [Serializable]
    public class ResourceInventorySaveData
    {
        public List<ResourceValueSaveData> resourceValueSaveData;

        public void Save(ResourceInventory resourceInventory)
        {
            // The list is created before the null check, so a missing inventory is saved as an
            // empty list rather than null.
            resourceValueSaveData = new List<ResourceValueSaveData>();
            
            if (resourceInventory == null)
            {
                return;
            }

            foreach (var resourceValue in resourceInventory.resourceValues)
            {
                // Values without resourceData are skipped because the saved type is read from it.
                if (resourceValue.resourceData == null)
                {
                    continue;
                }

                resourceValueSaveData.Add(new ResourceValueSaveData
                {
                    resourceType = resourceValue.resourceData.resourceType,
                    value = resourceValue.value
                });
            }
        }

        public void Load(ResourceInventory resourceInventory)
        {
            // An empty or missing list returns before Clear. For example, a player saved with no
            // inventory keeps its current resources on load.
            if (resourceValueSaveData == null || resourceValueSaveData.Any() == false || resourceInventory == null)
            {
                return;
            }

            // Clears the inventory and then sets each saved value. The resourceData is looked up
            // by type in GameObjectManager, and a type with no match gets null resourceData.
            resourceInventory.Clear();

            foreach (var valueSaveData in resourceValueSaveData)
            {
                resourceInventory.Set(new ResourceValue
                {
                    isTradeRate = false,
                    resourceData = GameObjectManager.Instance.resourceData.FirstOrDefault(x => x.resourceType == valueSaveData.resourceType),
                    value = valueSaveData.value
                });
            }
        }
    }

    [Serializable]
    public class ResourceValueSaveData
    {
        public ResourceType resourceType;
        public float value;
    }

    [Serializable]
    public class QuestContainerSaveData
    {
        public List<QuestSaveData> questSaveData;
        public void Save(QuestContainer questContainer)
        {
            // One QuestSaveData is made per quest, in container order.
            questSaveData = questContainer.quests.Select(x =>
            {
                var questSaveData = new QuestSaveData();
                questSaveData.Save(x);
                return questSaveData;
            }).ToList();
        }

        public void Load(QuestContainer questContainer, List<BaseWorldObject> worldObjects)
        {
            // Each saved entry goes to the first quest with the same id. Saved quests missing from
            // the container are skipped, and two entries with the same id both load onto that
            // quest in turn.
            foreach (var saveData in questSaveData)
            {
                var quest = questContainer.quests.FirstOrDefault(x=>x.id==saveData.id);
                if (quest != null)
                {
                    saveData.Load(quest, worldObjects);       
                }
            }
        }
    }

    [Serializable]
    public class QuestSaveData
    {
        public int id;
        public QuestStatus questStatus;
        public List<QuestTaskSaveData> questTasks;

        public void Save(Quest quest)
        {
            id = quest.id;
            questStatus = quest.QuestStatus;
            questTasks = quest.questTasks.Select(x =>
            {
                var questTaskSaveData = new QuestTaskSaveData();
                questTaskSaveData.Save(x);
                return questTaskSaveData;
            }).ToList();
        }

        public void Load(Quest quest, List<BaseWorldObject> worldObjects)
        {
            // The quest status is restored before its tasks are.
            quest.Load(questStatus);

            // The loop runs over the runtime tasks, so a task with no saved entry keeps its
            // current state.
            foreach (var questTask in quest.questTasks)
            {
                var saveData = questTasks.FirstOrDefault(x=>x.id==questTask.id);
                saveData?.Load(questTask, worldObjects);
            }
        }
    }

    [Serializable]
    public class QuestTaskSaveData
    {
        public int id;
        public QuestTaskStatus questTaskStatus;
        public List<QuestTaskObjectiveSaveData> questTaskObjectiveSaveData;
        
        public void Save(QuestTask questTask)
        {
            id = questTask.id;
            questTaskStatus = questTask.QuestTaskStatus;
            questTaskObjectiveSaveData = questTask.questTaskObjectives.Select(x =>
            {
                var saveData = new QuestTaskObjectiveSaveData();
                saveData.Save(x);
                return saveData;
            }).ToList();
        }

        public void Load(QuestTask questTask, List<BaseWorldObject> worldObjects)
        {
            questTask.QuestTaskStatus = questTaskStatus;
            // The old objective components are destroyed at once, not deferred. This way the
            // GetComponent call in the objective Load cannot hand back a stale component from the
            // same target.
            foreach (var item in questTask.questTaskObjectives)
            {
                UnityEngine.Object.DestroyImmediate(item);
            }
            questTask.questTaskObjectives = new global::System.Collections.Generic.List<QuestTaskObjective>();
            
            foreach (var objectiveSaveData in questTaskObjectiveSaveData)
            {
                // Objectives whose target is not found come back null and are dropped, so the list
                // can be shorter than the saved one.
                var questTaskObjective = objectiveSaveData.Load(questTask, worldObjects);
                if (questTaskObjective != null)
                {
                    questTask.questTaskObjectives.Add(questTaskObjective);
                }
            }
        }
    }

    [Serializable]
    public class QuestTaskObjectiveSaveData
    {
        public int id;
        [SerializeField] public Guid targetId;
        public QuestTaskObjectiveType questTaskObjectiveType;

        public void Save(QuestTaskObjective questTaskObjective)
        {
            // The saved id is the id of the owning QuestTask, not of the objective itself.
            id = questTaskObjective.QuestTask.id;
            questTaskObjectiveType = questTaskObjective.QuestTaskObjectiveType;
            
            if (questTaskObjective.target != null)
            {
                // The target's BaseWorldObject Id is the key that Load later uses to find it in
                // the world-object list.
                var worldObject = questTaskObjective.target.GetComponent<BaseWorldObject>();
                targetId = worldObject.Id;
            }
            else
            {
                // An objective with no target is stored as the empty Guid.
                targetId = new Guid();
            }
        }

        public QuestTaskObjective Load(QuestTask questTask, List<BaseWorldObject> worldObjects)
        {
            // Linear search by Id; if no world object matches, the method returns null and the
            // objective is dropped.
            var obj = worldObjects.FirstOrDefault(x => x.Id == targetId);
            if (obj != null)
            {
                // An objective component already on the target is reused; a new one is added only
                // when none exists.
                var objective = obj.GetComponent<QuestTaskObjective>();
                if (objective == null)
                {
                    // questTaskObjectiveType is written by Save from the objective's component type.
                    switch (questTaskObjectiveType)
                    {
                        case QuestTaskObjectiveType.CaptureBuilding:
                            objective = obj.gameObject.AddComponent<CaptureBuildingObjective>();
                            break;
                        case QuestTaskObjectiveType.CollectItem:
                            objective = obj.gameObject.AddComponent<CollectItemObjective>();
                            break;
                        case QuestTaskObjectiveType.KillUnit:
                            objective = obj.gameObject.AddComponent<KillUnitTaskObjective>();
                            break;
                        default:
                            // An unknown objective type throws, which stops loading of the rest of
                            // this task's objectives.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                if (objective != null)
                {
                    // Init binds the objective to its task and to the target's GameObject.
                    objective.Init(questTask, obj.gameObject);
                }

                return objective;
            }

            return null;
        }
    }
}
