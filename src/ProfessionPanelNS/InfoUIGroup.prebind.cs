/*
 * Resolves InfoUIGroup's text, button and image fields from fixed child paths under this group's
 * Transform, all below the PropertyRooot node; a path that no longer matches the hierarchy makes
 * Find return null and the GetComponent call throw.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace HotFixUIForm.ProfessionPanelNS
{
    public partial class InfoUIGroup
    {
        public override void InstallField()
        {
            base.InstallField();
            m_HonorThisYearLabelTextMeshProUGUI = Transform.Find("PropertyRooot/Honor/LabelRoot/HonorThisYearLabel").GetComponent<TextMeshProUGUI>();
            m_PhoneIconButton = Transform.Find("PropertyRooot/Honor/PhoneIcon").GetComponent<Button>();
            m_RedPointImage = Transform.Find("PropertyRooot/Honor/RedPoint").GetComponent<Image>();
            m_PropertyDescTextMeshProUGUI = Transform.Find("PropertyRooot/PropertyDesc").GetComponent<TextMeshProUGUI>();
            m_SalaryTextMeshProUGUI = Transform.Find("PropertyRooot/Salary").GetComponent<TextMeshProUGUI>();
            m_PerceptionImage = Transform.Find("PropertyRooot/FillBg/Perception").GetComponent<Image>();
        }
    }
}
