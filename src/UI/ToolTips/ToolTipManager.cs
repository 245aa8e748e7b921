/*
 * Central tooltip registry and display stack. When enabled, it becomes the static instance and
 * indexes the serialized toolTips list by ToolTipType, deactivating each one. The Show methods
 * pick a tooltip by type and, where needed, project world positions to screen space. Each then
 * lets the tooltip fill and place itself and records it with SetTooltip. Tooltips with different
 * layerIndex values stack, so one can open over another, while Hide closes the top one or all of
 * them.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.GameManagers;
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.UnitSkills;
using Prefabs.Spells.Scripts;
using UnityEngine;
using Utils;

namespace UI.ToolTips
{
    public class ToolTipManager : MonoBehaviour
    {
        /// <summary>
        /// Set by OnEnable and cleared by OnDisable. When it is empty, the Instance getter searches
        /// the scene for an object named ToolTipCanvas and can still return null.
        /// </summary>
        private static ToolTipManager instance;

        /// <summary>
        /// Tooltips currently shown, with the most recent on top; only the top is compared when a
        /// new one is registered.
        /// </summary>
        private Stack<ToolTip> _currentToolTips = new Stack<ToolTip>();

        public static ToolTipManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = ObjectFinder.FindObjectInScene("ToolTipCanvas")?.GetComponent<ToolTipManager>();
                }

                return instance;
            }
            private set { instance = value; }
        }


        /// <summary>
        /// Built in GetToolTips. The indexer throws KeyNotFoundException for a type with no
        /// registered tooltip, and ShowDamageIndicator is the only method that checks first.
        /// </summary>
        private Dictionary<ToolTipType, ToolTip> _toolTips;
        public List<ToolTip> toolTips;

        private void OnEnable()
        {
            instance = this;
            GetToolTips();
        }

        private void OnDisable()
        {
            instance = null;
        }

        /// <summary>
        /// Without all, only the top tooltip is popped and hidden; with all, the whole stack is
        /// emptied. An empty stack does nothing.
        /// </summary>
        public void Hide(bool all = false)
        {
            if (!_currentToolTips.Any())
            {
                return;
            }

            _currentToolTips.Pop().Hide();

            if (!all)
            {
                return;
            }

            while (_currentToolTips.Any())
            {
                _currentToolTips.Pop().Hide();
            }
        }

        public void SetTooltip(ToolTip toolTip)
        {
            // Example: a layer-0 tooltip is showing and a layer-1 one arrives, so both stay
            // stacked. Another layer-1 tooltip then replaces the first layer-1 one, which is
            // hidden.
            if (_currentToolTips.Any())
            {
                ToolTip oldToolTip = _currentToolTips.Pop();

                if (toolTip.layerIndex == oldToolTip.layerIndex)
                {
                    // Re-showing the same tooltip must not hide it, because its Show already
                    // activated it before this call.
                    if (oldToolTip != toolTip)
                    {
                        oldToolTip.Hide();
                    }
                }
                else
                {
                    _currentToolTips.Push(oldToolTip);
                }
            }

            _currentToolTips.Push(toolTip);
        }

        private void GetToolTips()
        {
            _toolTips = new Dictionary<ToolTipType, ToolTip>();

            foreach (ToolTip toolTip in toolTips)
            {
                // Dictionary.Add throws if two tooltips report the same ToolTipType.
                _toolTips.Add(toolTip.ToolTipType, toolTip);
                // Each tooltip starts hidden until a Show call activates it.
                toolTip.gameObject.SetActive(false);
            }
        }

        public void Show(Vector3 position, string content, float height = 0)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Default];
            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        /// <summary>
        /// The Vector2 position converts implicitly to a Vector3 with z 0 when passed to the
        /// tooltip.
        /// </summary>
        public void Show(Vector2 position, string content, float height = 0)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Default];
            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        /// <summary>
        /// The position is used as given, with no camera projection.
        /// </summary>
        public void ShowArtifactData(Vector3 position, ArtifactData content, float height)
        {
            ToolTip toolTip = _toolTips[ToolTipType.ArtifactOnMap];
            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        public void ShowCreature(Vector3 position, Creature content, bool isBattleWorld, float height = 0)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Creature];

            // In battle the world position is projected through the battle camera. If there is no
            // BattleManager or battle camera, nothing is shown and the stack is unchanged.
            if (isBattleWorld)
            {
                if (BattleManager.Instance == null || BattleManager.Instance.battleCamera == null)
                {
                    return;
                }

                position = BattleManager.Instance.battleCamera.WorldToScreenPoint(position);
            }

            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        /// <summary>
        /// Same battle projection and early return as the Creature overload, here with a
        /// CreatureData item.
        /// </summary>
        public void ShowCreature(Vector3 position, CreatureData content, bool isBattleWorld, float height)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Creature];

            if (isBattleWorld)
            {
                if (BattleManager.Instance == null || BattleManager.Instance.battleCamera == null)
                {
                    return;
                }

                position = BattleManager.Instance.battleCamera.WorldToScreenPoint(position);
            }

            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        /// <summary>
        /// Uses the CreatureOnMap tooltip with the same battle projection and early return as
        /// ShowCreature.
        /// </summary>
        public void ShowCreatureOnMap(Vector3 position, Creature content, bool isBattleWorld, float height)
        {
            ToolTip toolTip = _toolTips[ToolTipType.CreatureOnMap];

            if (isBattleWorld)
            {
                if (BattleManager.Instance == null || BattleManager.Instance.battleCamera == null)
                {
                    return;
                }

                position = BattleManager.Instance.battleCamera.WorldToScreenPoint(position);
            }

            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        public void ShowDamageIndicator(Vector3 position, Creature content, bool isBattleWorld, float height = 0)
        {
            // A tooltip type absent from the registry is skipped silently here instead of
            // throwing.
            if (!_toolTips.ContainsKey(ToolTipType.DamageIndicator))
            {
                return;
            }
            
            ToolTip toolTip = _toolTips[ToolTipType.DamageIndicator];
            if (isBattleWorld)
            {
                position = BattleManager.Instance.battleCamera.WorldToScreenPoint(position);
            }

            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        public void ShowUnitOnMap(Vector3 position, Unit content)
        {
            // Only units hostile to the player whose turn it is get a tooltip.
            if (!content.IsEnemyTo(TurnManager.Instance.GetCurrentPlayer()))
            {
                return;
            }

            // Map objects are projected through Camera.main.
            position = Camera.main.WorldToScreenPoint(position);
            ToolTip toolTip = _toolTips[ToolTipType.UnitOnMap];
            toolTip.Show(position, content, 0);
            SetTooltip(toolTip);
        }

        public void ShowBuildingOnMap(Vector3 position, Building content)
        {
            position = Camera.main.WorldToScreenPoint(position);

            // Buildings with a Castle component get the castle tooltip with the Castle as the
            // item; all others get the generic building tooltip.
            Castle castle = content.GetComponent<Castle>();

            if (castle != null)
            {
                ToolTip castleToolTip = _toolTips[ToolTipType.CastleOnMap];
                castleToolTip.Show(position, castle, 0);
                SetTooltip(castleToolTip);
                return;
            }

            ToolTip toolTip = _toolTips[ToolTipType.BuildingOnMap];
            toolTip.Show(position, content, 0);
            SetTooltip(toolTip);
        }

        public void ShowBuildingInCastle(Vector3 position, CastleBuilding content, float height = 0)
        {
            ToolTip toolTip = _toolTips[ToolTipType.BuildingInCastle];
            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        public void ShowArtifactOnMap(Vector3 position, Artifact content)
        {
            // A null artifact returns. Otherwise the tooltip receives the artifact's artifactData,
            // not the Artifact itself.
            if (content == null)
            {
                return;
            }

            position = Camera.main.WorldToScreenPoint(position);
            ToolTip toolTip = _toolTips[ToolTipType.ArtifactOnMap];
            toolTip.Show(position, content.artifactData, 0);
            SetTooltip(toolTip);
        }

        public void ShowResourceOnMap(Vector3 position, Resource content)
        {
            // Both the resource and its resourceValue must exist, because the tooltip is given the
            // ResourceData that ResourceOnMapToolTip expects.
            if (content == null || content.resourceValue == null)
            {
                return;
            }

            position = Camera.main.WorldToScreenPoint(position);
            ToolTip toolTip = _toolTips[ToolTipType.ResourceOnMap];
            toolTip.Show(position, content.resourceValue.resourceData, 0);
            SetTooltip(toolTip);
        }

        public void ShowUnitSkill(Vector3 position, UnitSkill content, float width)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Skill];
            toolTip.Show(position, content, width);
            SetTooltip(toolTip);
        }

        public void ShowSpell(Vector3 position, Spell content, float height)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Spell];
            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }

        public void ShowBattleUnitSkill(Vector3 position, BattleUnitModifier content, float height)
        {
            ToolTip toolTip = _toolTips[ToolTipType.BattleUnitSkill];
            toolTip.Show(position, content, height);
            SetTooltip(toolTip);
        }
        
        public void ShowStatistics(Vector3 position, StatisticsValue statisticsValue, float height)
        {
            ToolTip toolTip = _toolTips[ToolTipType.Statistics];
            toolTip.Show(position, statisticsValue, height);
            SetTooltip(toolTip);
        }
    }
}
