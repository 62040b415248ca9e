// Stand-in for UnityEngine.UI.Selectable: the interactable base of Button, Toggle, Slider and the other controls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition
        {
            None,
            ColorTint,
            SpriteSwap,
            Animation
        }

        private Transition m_Transition = Transition.ColorTint;
        private Graphic m_TargetGraphic;
        private bool m_Interactable = true;

        public Transition transition
        {
            get => m_Transition;
            set => m_Transition = value;
        }

        public Image image
        {
            get => m_TargetGraphic as Image;
            set => m_TargetGraphic = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value)
                    return;
                m_Interactable = value;
                var eventSystem = EventSystem.existing;
                if (!m_Interactable && eventSystem != null && eventSystem.currentSelectedGameObject == gameObject)
                    eventSystem.SetSelectedGameObject(null);
            }
        }

        // Like Unity: the own flag and every CanvasGroup above (up to one that ignores its parents).
        public virtual bool IsInteractable() => m_Interactable && ParentGroupsAllowInteraction();

        private bool ParentGroupsAllowInteraction()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        stop = true;
                }
                if (stop)
                    break;
            }
            return true;
        }

        public virtual void Select()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null || eventSystem.alreadySelecting)
                return;
            eventSystem.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            // There is no navigation check here; Unity selects on pointer down only when the
            // navigation mode is not None.
            if (IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        // Nothing is drawn, so the pointer and selection states change no tint.
        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
