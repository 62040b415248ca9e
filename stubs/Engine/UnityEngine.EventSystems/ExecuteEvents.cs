// Stand-in for UnityEngine.EventSystems.ExecuteEvents: sends a UI event to the handler components of a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, e) => h.OnPointerEnter(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, e) => h.OnPointerExit(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, e) => h.OnPointerDown(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, e) => h.OnPointerUp(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, e) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, e) => h.OnBeginDrag(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, e) => h.OnDrag(ValidateEventData<PointerEventData>(e));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, e) => h.OnEndDrag(ValidateEventData<PointerEventData>(e));
        public static EventFunction<ISelectHandler> selectHandler { get; } = (h, e) => h.OnSelect(e);
        /// <summary>
        /// Unlike Unity's ExecuteEvents, this stub defines no scroll, submit, drop, move, cancel or
        /// update-selected functions, even though IScrollHandler and ISubmitHandler exist here.
        /// </summary>
        public static EventFunction<IDeselectHandler> deselectHandler { get; } = (h, e) => h.OnDeselect(e);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            if (data is T t)
                return t;
            throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");
        }

        // Calls functor on each active handler of type T on target; an exception in one is logged, as in Unity.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = GetHandlers<T>(target);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Sends the event to target or, failing a handler there, to the nearest parent that has one.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                    return t.gameObject;
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => GetHandlers<T>(go).Count > 0;

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                    return t.gameObject;
            }
            return null;
        }

        // Components on go that implement T and are enabled in an active hierarchy (components that
        // aren't Behaviours always count). Never adds components, even on a placeholder.
        private static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var result = new List<T>();
            if (go == null || !go.activeInHierarchy)
                return result;
            foreach (var component in go.GetComponents<Component>())
            {
                if (component is T handler && (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                    result.Add(handler);
            }
            return result;
        }
    }
}
