// Stand-in for the input devices and Unity's event system: the host sets the mouse position, and moves,
// presses and releases the pointer on objects. UI objects get the EventSystems pointer events, world objects
// (no RectTransform, no pointer handler) get OnMouseEnter/Down/Up/UpAsButton/Exit messages.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        private static GameObject _uiHover;
        private static GameObject _worldHover;
        private static GameObject _uiPress;
        private static GameObject _worldPress;

        public static void SetMousePosition(Vector2 position) => Input.mousePosition = position;

        /// <summary>The mouse wheel turns by delta in the next frame (the frame's end clears it).</summary>
        public static void Wheel(float delta) => Input.mouseScrollDelta = new Vector2(0f, delta);

        /// <summary>
        /// The pointer moves onto target (null: onto nothing). Exit goes to the objects it left and enter to the
        /// ones it entered, as in Unity; it stays over a UI object until it moves again. A world target leaves the
        /// UI under the pointer as it is (the UI covers the world, as the editor's scroll zone does).
        /// </summary>
        public static void Hover(GameObject target)
        {
            target = Hit(target);
            if (target != null && !IsUi(target))
            {
                SetWorldHover(target);
                return;
            }

            SetWorldHover(null);
            SetUiHover(target);
        }

        /// <summary>The pointer moves onto target and the left button goes down there; it stays held until PointerUp.</summary>
        public static void PointerDown(GameObject target)
        {
            target = Hit(target);
            Hover(target);
            Input.SetMouseButton(0, true);
            if (target == null)
                return;
            if (IsUi(target))
            {
                _uiPress = Execute<IPointerDownHandler>(target, h => h.OnPointerDown(EventData())) ?? HandlerObject<IPointerClickHandler>(target);
            }
            else
            {
                _worldPress = target;
                target.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The pointer moves onto target and the left button is released: up goes to the pressed object, and click
        /// (OnMouseUpAsButton for a world object) too when it is released over the object it was pressed on.
        /// </summary>
        public static void PointerUp(GameObject target)
        {
            target = Hit(target);
            Hover(target);
            Input.SetMouseButton(0, false);
            GameObject uiPress = _uiPress, worldPress = _worldPress;
            _uiPress = _worldPress = null;
            if (uiPress != null)
            {
                Send<IPointerUpHandler>(uiPress, h => h.OnPointerUp(EventData()));
                if (HandlerObject<IPointerClickHandler>(target) == uiPress)
                    Send<IPointerClickHandler>(uiPress, h => h.OnPointerClick(EventData()));
            }
            if (worldPress != null && worldPress.activeInHierarchy)
            {
                worldPress.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
                if (worldPress == target)
                    worldPress.SendMessage("OnMouseUpAsButton", null, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>No buttons, keys, wheel or hovered objects; the mouse at the origin (for a fresh start).</summary>
        public static void ResetInput()
        {
            _uiHover = _worldHover = _uiPress = _worldPress = null;
            Input.Reset();
        }

        /// <summary>An inactive object cannot be under the pointer.</summary>
        private static GameObject Hit(GameObject target) => target != null && target.activeInHierarchy ? target : null;

        private static bool IsUi(GameObject target) =>
            target.transform is RectTransform || HandlerObject<IEventSystemHandler>(target) != null;

        private static PointerEventData EventData() =>
            new PointerEventData { button = PointerEventData.InputButton.Left };

        private static void SetWorldHover(GameObject target)
        {
            if (target == _worldHover)
                return;

            if (_worldHover != null && _worldHover.activeInHierarchy)
                _worldHover.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
            _worldHover = target;
            if (target != null && target.activeInHierarchy)
                target.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
        }

        private static void SetUiHover(GameObject target)
        {
            if (target == _uiHover)
                return;

            var left = Chain(_uiHover);
            var entered = Chain(target);
            _uiHover = target;
            foreach (var go in left)
            {
                if (!entered.Contains(go))
                    Send<IPointerExitHandler>(go, h => h.OnPointerExit(EventData()));
            }
            foreach (var go in entered)
            {
                if (!left.Contains(go))
                    Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(EventData()));
            }
        }

        /// <summary>The object and its parents, leaf first.</summary>
        private static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            return chain;
        }

        /// <summary>The handler components of go that receive events: active in the hierarchy and enabled.</summary>
        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            var handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return handlers;

            foreach (var component in go.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    handlers.Add(handler);
            }
            return handlers;
        }

        /// <summary>The first object in go's parent chain with a handler of T.</summary>
        private static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            foreach (var candidate in Chain(go))
            {
                if (Handlers<T>(candidate).Count > 0)
                    return candidate;
            }
            return null;
        }

        /// <summary>Sends the event to every handler on go.</summary>
        private static void Send<T>(GameObject go, Action<T> call) where T : class
        {
            foreach (var handler in Handlers<T>(go))
                call(handler);
        }

        /// <summary>Sends the event to the first object in target's parent chain that handles it; returns that object.</summary>
        private static GameObject Execute<T>(GameObject target, Action<T> call) where T : class
        {
            var go = HandlerObject<T>(target);
            if (go != null)
                Send(go, call);
            return go;
        }
    }
}
