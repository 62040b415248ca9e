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
            var data = new PointerEventData(eventSystem) { button = PointerEventData.InputButton.Left };

            // Enter: every object from target up to the root.
            var entered = new List<GameObject>();
            for (var t = target.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                entered.Add(t.gameObject);
            }

            // Press: a selection elsewhere is dropped first, as Unity does.
            var selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
            if (eventSystem != null && selectHandler != eventSystem.currentSelectedGameObject)
                eventSystem.SetSelectedGameObject(null, data);
            var pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (pressed == null)
                pressed = clickHandler;
            var dragHandler = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (dragHandler != null)
                ExecuteEvents.Execute(dragHandler, data, ExecuteEvents.initializePotentialDrag);

            // Release: up to the pressed object, click when it is also the click handler.
            bool clicked = false;
            if (pressed != null)
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == clickHandler)
                clicked = ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerClickHandler);

            // The finger lifts: exit from every object it entered.
            foreach (var go in entered)
            {
                if (go != null)
                    ExecuteEvents.Execute(go, data, ExecuteEvents.pointerExitHandler);
            }
            return clicked;
        }

        /// <summary>
        /// Drags target by delta (screen units) from the screen's middle: begin, one move, end, each sent to the
        /// drag handler up the hierarchy as Unity's input module does. Returns false when nothing there takes a drag.
        /// </summary>
        public static bool Drag(GameObject target, Vector2 delta)
        {
            var handler = target == null || !target.activeInHierarchy ? null : ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (handler == null)
                return false;
            var start = new Vector2(540, 960);
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = start };
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.beginDragHandler);
            data.position = start + delta;
            ExecuteEvents.Execute(handler, data, ExecuteEvents.dragHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerUpHandler);
            return true;
        }
    }
}
