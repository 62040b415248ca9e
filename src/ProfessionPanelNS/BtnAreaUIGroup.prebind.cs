/*
 * Binds each button and label field of BtnAreaUIGroup by looking up a fixed child path under this
 * group's Transform; renaming or moving a child in the hierarchy makes Find return null and the
 * GetComponent call throw.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace HotFixUIForm.ProfessionPanelNS
{
    public partial class BtnAreaUIGroup
    {
        public override void InstallField()
        {
            base.InstallField();
            m_UpSalaryButton = Transform.Find("UpSalary").GetComponent<Button>();
            m_UpSalaryLabelTextMeshProUGUI = Transform.Find("UpSalary/UpSalaryLabel").GetComponent<TextMeshProUGUI>();
            m_UpPositionButton = Transform.Find("UpPosition").GetComponent<Button>();
            m_UpPositionLabelTextMeshProUGUI = Transform.Find("UpPosition/UpPositionLabel").GetComponent<TextMeshProUGUI>();
            m_QuitJobButton = Transform.Find("QuitJob").GetComponent<Button>();
            m_QuitJobLabelTextMeshProUGUI = Transform.Find("QuitJob/QuitJobLabel").GetComponent<TextMeshProUGUI>();
        }
    }
}
