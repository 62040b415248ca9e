// Stand-in engine helper (not Unity API): the finger of the console player, a tap on a UI object sent as Unity's input module would.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class SimulatedPointer
    {
        /// <summary>
        /// Taps target: pointer enter, down, up, click, exit, each sent up the hierarchy like Unity's
        /// touch input module. Returns true when a click handler took the tap. Whether a Button or Toggle
        /// acts is its own business (it ignores the click when inactive or not interactable).
        /// </summary>
        public static bool Tap(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            var eventSystem = EventSystem.current;
            var data = new PointerEventData(eventSystem)
            {
                button = PointerEventData.InputButton.Left,
                eligibleForClick = true,
                clickCount = 1,
                clickTime = Time.unscaledTime,
                pointerCurrentRaycast = new RaycastResult { gameObject = target },
            };
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;

            // Enter: every object from target up to the root.
            var entered = new List<GameObject>();
            for (var t = target.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                entered.Add(t.gameObject);
            }
            data.pointerEnter = target;
            data.hovered.AddRange(entered);

            // Press: a selection elsewhere is dropped first, as Unity does.
            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
            if (eventSystem != null && selectHandler != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, data);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (pressed == null)
                pressed = clickHandler;
            data.pointerPress = pressed;
            data.rawPointerPress = target;
            data.pointerClick = clickHandler;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);

            // Release: up to the pressed object, click when it is also the click handler.
            bool clicked = false;
            if (data.pointerPress != null)
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.pointerPress != null && data.pointerPress == clickHandler && data.eligibleForClick)
                clicked = ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.pointerDrag = null;

            // The finger lifts: exit from every object it entered.
            foreach (var go in entered)
            {
                if (go != null)
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            }
            data.pointerEnter = null;
            data.hovered.Clear();
            return clicked;
        }
    }
}
