// Stand-in for UnityEngine.UI.ToggleGroup: keeps at most one of its toggles on (and at least one unless allowSwitchOff).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        // False until code sets it, as in Unity.
        private bool m_AllowSwitchOff;
        private List<Toggle> m_Toggles = new List<Toggle>();
        private bool m_PrefabStateSet;

        public bool allowSwitchOff
        {
            get => m_AllowSwitchOff;
            set => m_AllowSwitchOff = value;
        }

        protected override void Start()
        {
            EnsureValidState();
            base.Start();
        }

        // In a placeholder the group takes in the placeholder toggles below it, as the prefab had them (see Toggle);
        // on its first enable, if the code has turned none on, its first toggle is on as in the prefab (no event).
        protected override void OnEnable()
        {
            if (gameObject.isPlaceholder)
            {
                for (int i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    if (!child.gameObject.isPlaceholder)
                        continue;
                    foreach (var toggle in child.GetComponents<Toggle>())
                        toggle.JoinPlaceholderGroup(this);
                }
                if (!m_PrefabStateSet && m_Toggles.Count != 0)
                {
                    m_PrefabStateSet = true;
                    if (!AnyTogglesOn())
                        m_Toggles[0].SetIsOnWithoutNotify(true);
                }
            }
            EnsureValidState();
            base.OnEnable();
        }

        private void ValidateToggleIsInGroup(Toggle toggle)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException($"Toggle {toggle} is not part of ToggleGroup {this}");
        }

        // Turns every other toggle of the group off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            ValidateToggleIsInGroup(toggle);
            foreach (var other in m_Toggles.ToArray())
            {
                if (other == toggle)
                    continue;
                if (sendCallback)
                    other.isOn = false;
                else
                    other.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        // Like Unity: with switch-off forbidden the first toggle is turned on, and only the first of several on stays on.
        public void EnsureValidState()
        {
            m_Toggles.RemoveAll(t => t == null);
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0)
            {
                m_Toggles[0].isOn = true;
                NotifyToggleOn(m_Toggles[0]);
            }
            var active = ActiveToggles().ToList();
            if (active.Count > 1)
            {
                var first = GetFirstActiveToggle();
                foreach (var toggle in active)
                {
                    if (toggle != first)
                        toggle.isOn = false;
                }
            }
        }

        public bool AnyTogglesOn() => m_Toggles.Find(t => t != null && t.isOn) != null;

        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.Where(t => t != null && t.isOn);

        public Toggle GetFirstActiveToggle() => ActiveToggles().FirstOrDefault();
    }
}
