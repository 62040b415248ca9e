/*
 * Lifecycle overrides that only defer to the base class, plus BindParent, which stores the owning
 * ProfessionPanel that the button handlers use for refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace HotFixUIForm.ProfessionPanelNS
{
    public partial class BtnAreaUIGroup
    {
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        /// <summary>
        /// Overwrites any serialized m_Parent value.
        /// </summary>
        public virtual void BindParent(ProfessionPanel parent)
        {
            m_Parent = parent;
        }
    }
}
