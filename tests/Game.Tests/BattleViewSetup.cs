using System.Collections.Generic;
using System.Linq;
using Game.Battle.UI;
using Game.World.Cameras;
using Host;
using TMPro;
using UI.Battle;
using UI.Battle.BattleFeedbackViews;
using UI.Battle.Queue;
using UI.TauntMessages;
using UI.World.Items.Artifacts;
using UI.World.QuickBattle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>
    /// The battle screens as the scene's canvas holds them, wired with the references their
    /// prefabs set, and the World scene built around them ("BattleWorld"): the views exist before
    /// the managers wake, as in the scene file, since BattleManager.Awake looks up the result view.
    /// </summary>
    public static class BattleViewSetup
    {
        public const string Scene = "BattleWorld";

        /// <summary>Loads the World scene with the battle views, the event system and the queue and log under BattleUI.</summary>
        public static void LoadBattleWorld()
        {
            SceneManager.RegisterScene(Scene, () =>
            {
                var canvas = new GameObject("BattleViews");
                canvas.AddComponent<EventSystem>();
                FeedbackView(canvas.transform);
                QuickBattleView(canvas.transform);
                TauntView(canvas.transform);
                BuildingStartBattleView(canvas.transform);
                WorldScene.Build();
                // A person's turn focuses the camera on their hero.
                var cameraCollider = new GameObject("CameraCollider").AddComponent<BoxCollider2D>();
                cameraCollider.size = new Vector2(40, 40);
                cameraCollider.enabled = false;
                GameObject.Find("WorldCamera").AddComponent<CameraMovement>();
                var battleUi = BattleUI.Instance.transform;
                var queue = Child<BattleQueueView>(battleUi, "Queue");
                queue.current = QueueItem(queue.transform);
                queue.queueItems = Enumerable.Range(0, 8).Select(_ => QueueItem(queue.transform)).ToList();
                Set(Child<CombatLogView>(battleUi, "CombatLog"), "logsTransform", new GameObject("Logs").transform);
            });
            SceneManager.LoadScene(Scene);
        }

        public static T Child<T>(Transform parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        public static void Set(object target, string field, object value) => TestWorld.Set(target, field, value);

        public static T Get<T>(object target, string field) => TestWorld.Get<T>(target, field);

        private static QueueItemView QueueItem(Transform parent)
        {
            var item = Child<QueueItemView>(parent, "QueueItem");
            item.icon = Child<Image>(item.transform, "Icon");
            item.bgImage = item.gameObject.AddComponent<Image>();
            item.roundText = Child<TextMeshProUGUI>(item.transform, "Round");
            item.unitsCountText = Child<TextMeshProUGUI>(item.transform, "Count");
            return item;
        }

        /// <summary>One side's panel: icon, names, win marker, XP widgets and seven lost-creature cells.</summary>
        public static BattleFeedbackUnitView UnitView(Transform parent, string name)
        {
            var view = Child<BattleFeedbackUnitView>(parent, name);
            foreach (var field in new[] { "unitName", "playerName", "xpProgress", "xpGained" })
            {
                Set(view, field, Child<TextMeshProUGUI>(view.transform, field));
            }

            Set(view, "unitIcon", Child<Image>(view.transform, "unitIcon"));
            Set(view, "xpFill", Child<Image>(view.transform, "xpFill"));
            Set(view, "winFeedbackTransform", new GameObject("Win").transform);
            Get<Transform>(view, "winFeedbackTransform").SetParent(view.transform);
            var cells = new List<BattleFeedbackUnitLostCreatureView>();
            for (var i = 0; i < 7; i++)
            {
                var cell = Child<BattleFeedbackUnitLostCreatureView>(view.transform, "Lost" + i);
                cell.image = Child<Image>(cell.transform, "Image");
                cell.bgImage = cell.gameObject.AddComponent<Image>();
                cell.lostText = Child<TextMeshProUGUI>(cell.transform, "Text");
                cells.Add(cell);
            }

            Set(view, "battleFeedbackUnitLostCreatureViews", cells);
            return view;
        }

        private static ArtifactDisplayItem ItemPrefab(Transform parent)
        {
            var prefab = Child<ArtifactDisplayItem>(parent, "ArtifactDisplayItem");
            Set(prefab, "icon", prefab.gameObject.AddComponent<Image>());
            prefab.gameObject.SetActive(false);
            return prefab;
        }

        private static void ResultParts(Component view)
        {
            Set(view, "attackerUnitView", UnitView(view.transform, "Attacker"));
            Set(view, "defenderUnitView", UnitView(view.transform, "Defender"));
            Set(view, "itemsTransform", Child<RectTransform>(view.transform, "Items"));
            Set(view, "itemsTitleTransform", Child<RectTransform>(view.transform, "ItemsTitle"));
            Set(view, "_artifactDisplayItemPrefab", ItemPrefab(view.transform));
        }

        private static void FeedbackView(Transform parent)
        {
            var go = new GameObject("BattleFeedbackView");
            go.transform.SetParent(parent);
            go.AddComponent<AudioSource>();
            ResultParts(go.AddComponent<BattleFeedbackView>());
        }

        private static void QuickBattleView(Transform parent)
        {
            var view = Child<QuickBattleView>(parent, "QuickBattleView");
            ResultParts(view);
            Set(view, "simulatingTransform", Child<RectTransform>(view.transform, "Simulating"));
            Set(view, "logTransform", Child<RectTransform>(view.transform, "Log"));
        }

        private static void TauntView(Transform parent)
        {
            var view = Child<TauntMessageStartBattleView>(parent, "TauntView");
            Set(view, "attackerImage", Child<Image>(view.transform, "AttackerImage"));
            Set(view, "defenderImage", Child<Image>(view.transform, "DefenderImage"));
            Set(view, "dialog", Child<TextMeshProUGUI>(view.transform, "Dialog"));
            Set(view, "unitName", Child<TextMeshProUGUI>(view.transform, "UnitName"));
            Set(view, "scrollSpeed", 0.02f);
            Set(view, "nextMsgDelay", 0.5f);
            view.nextBtn = Child<Button>(view.transform, "Next");
            view.gameObject.SetActive(false);
        }

        private static void BuildingStartBattleView(Transform parent)
        {
            var view = Child<BuildingStartBattleView>(parent, "BuildingStartBattleView");
            Set(view, "text", Child<TextMeshProUGUI>(view.transform, "Text"));
            view.gameObject.SetActive(false);
        }
    }
}
