// Stand-in for UnityEngine.UI.Toggle: an on/off Selectable; a tap flips isOn, onValueChanged fires on each change, a ToggleGroup keeps one on.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private ToggleGroup m_Group;
        private bool m_IsOn;

        public ToggleGroup group
        {
            get
            {
                AdoptPlaceholderGroup(true);
                return m_Group;
            }
            set => SetToggleGroup(value, true);
        }

        public bool isOn
        {
            get => m_IsOn;
            set => Set(value);
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            AdoptPlaceholderGroup(false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
            if (setMemberValue)
                m_Group = newGroup;
            if (newGroup != null && IsActive())
                newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive())
                newGroup.EnsureValidState();
        }

        // Placeholders: the prefab's toggles sat in the ToggleGroup of their parent. A placeholder toggle joins the
        // ToggleGroup on its placeholder parent, one that code asks for (create) or one the parent's name calls for
        // ("ToggleGroup", "TogPlaceGroup", "TgGroup", "PlayToggleRoot", a tab bar "Tab" ...) or its own (a tab "ToggleAll");
        // the group takes in the sibling toggles too (ToggleGroup.OnEnable).
        // Objects made in code keep the group they are given, as in Unity.
        private void AdoptPlaceholderGroup(bool create)
        {
            if (m_Group != null || !gameObject.isPlaceholder)
                return;
            var parent = transform.parent;
            if (parent == null || !parent.gameObject.isPlaceholder)
                return;
            var groups = parent.GetComponents<ToggleGroup>();
            var found = groups.Length > 0 ? groups[0] : null;
            if (found == null && (create || LooksLikeToggleGroup(parent.name) || name.StartsWith("Toggle", StringComparison.Ordinal)))
                found = parent.GetComponent<ToggleGroup>();
            JoinPlaceholderGroup(found);
        }

        private static bool LooksLikeToggleGroup(string name) =>
            name != null && ((name.StartsWith("Tog", StringComparison.OrdinalIgnoreCase) || name.StartsWith("Tg", StringComparison.OrdinalIgnoreCase))
            && name.EndsWith("Group", StringComparison.OrdinalIgnoreCase) || name.EndsWith("ToggleRoot", StringComparison.Ordinal) || name == "Tab");

        internal void JoinPlaceholderGroup(ToggleGroup found)
        {
            if (m_Group == null && found != null)
                SetToggleGroup(found, true);
        }

        private void Set(bool value, bool sendCallback = true)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            // Like Unity: in a group that forbids switching off, the last toggle on stays on (and still reports it).
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }
            if (sendCallback)
                onValueChanged.Invoke(m_IsOn);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
                return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
                return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }
}
