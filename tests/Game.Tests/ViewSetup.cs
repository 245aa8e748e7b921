using System;
using System.Reflection;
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
