using System;
using System.Linq;
using System.Reflection;
using UI.ToolTips;
using UI.ToolTips.Buildings;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Tests
{
    /// <summary>
    /// UI pieces for the army and castle view tests, wired as the scene's inspector would: a view
    /// object is made inactive, its component added, the named reference fields filled with new
    /// child elements of the field's type, then activated, so its Awake sees them.
    /// </summary>
    internal static class ViewSetup
    {
        public static GameObject Ui(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.SetActive(active);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }

            return go;
        }

        public static T View<T>(Transform parent, params string[] refs) where T : Component => View<T>(parent, true, refs);

        public static T View<T>(Transform parent, bool active, params string[] refs) where T : Component
        {
            var go = Ui(typeof(T).Name, parent, false);
            var view = go.AddComponent<T>();
            Wire(view, refs);
            go.SetActive(active);
            return view;
        }

        /// <summary>An army panel's creature slot with its icon, background and count.</summary>
        public static CreatureSlotView Slot(Transform parent) => View<CreatureSlotView>(parent, "icon", "background", "creaturesCount", "creaturesCountBackground");

        /// <summary>A template under an inactive holder, cloned by the view with Instantiate.</summary>
        public static T Prefab<T>(params string[] refs) where T : Component
        {
            var holder = GameObject.Find("UiPrefabs") ?? Ui("UiPrefabs", null, false);
            return View<T>(holder.transform, refs);
        }

        public static void Wire(Component view, params string[] refs)
        {
            foreach (var name in refs)
            {
                var type = FieldType(view, name);
                var child = Ui(name, view.transform);
                object value = type == typeof(GameObject) ? child
                    : type == typeof(Transform) || type == typeof(RectTransform) ? child.transform
                    : child.AddComponent(type);
                TestWorld.Set(view, name, value);
            }
        }

        public static PointerEventData Pointer(GameObject drag = null, int clicks = 1,
            PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            return new PointerEventData(EventSystem.current) { pointerDrag = drag, clickCount = clicks, button = button };
        }

        /// <summary>Drags one UI element onto another, with the handler calls the EventSystem makes.</summary>
        public static void DragOnto<TFrom, TTo>(TFrom from, TTo to)
            where TFrom : Component, IBeginDragHandler, IDragHandler, IEndDragHandler
            where TTo : Component, IDropHandler
        {
            var data = Pointer(from.gameObject);
            from.OnBeginDrag(data);
            from.OnDrag(data);
            to.OnDrop(data);
            from.OnEndDrag(data);
        }

        /// <summary>The scene's tooltip canvas (found by name) holding one wired tooltip of each kind.</summary>
        public static ToolTipManager Tooltips(params Type[] kinds)
        {
            var go = new GameObject("ToolTipCanvas", typeof(RectTransform));
            go.SetActive(false);
            var canvas = (RectTransform)go.transform;
            canvas.sizeDelta = new Vector2(1920, 1080);
            canvas.position = new Vector3(960, 540, 0);
            var manager = go.AddComponent<ToolTipManager>();
            var prefabs = new GameObject("TooltipPrefabs");
            prefabs.SetActive(false);
            manager.toolTips = kinds.Select(kind =>
            {
                var tip = (ToolTip)new GameObject(kind.Name, typeof(RectTransform)).AddComponent(kind);
                tip.transform.SetParent(canvas);
                tip.canvasRectTransform = canvas;
                if (tip is CastleOnMapTooltip)
                {
                    TestWorld.Set(tip, "creatureSlotViews", Enumerable.Range(0, 7).Select(_ => Slot(tip.transform)).ToList());
                }

                return Park(TestWorld.Fill(tip), prefabs.transform);
            }).ToList();
            go.SetActive(true);
            return manager;
        }

        /// <summary>Moves the templates a view clones (its "...Prefab" fields) out of the scene, as prefab assets are.</summary>
        private static T Park<T>(T view, Transform holder) where T : Component
        {
            for (Type type = view.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(view) is Component part && part != null && part.transform.parent == view.transform)
                    {
                        if (field.Name.EndsWith("refab"))
                        {
                            part.transform.SetParent(holder);
                        }
                        else if (part is MonoBehaviour)
                        {
                            Park(part, holder);
                        }
                    }
                }
            }

            return view;
        }

        private static Type FieldType(object target, string field)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (info != null)
                {
                    return info.FieldType;
                }
            }

            throw new MissingFieldException(target.GetType().Name, field);
        }
    }
}
