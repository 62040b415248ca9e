/*
 * Caches the scene references for the people-choosing group. InstallField finds each one by its
 * path under the group's transform and keeps the component. UIGroupBase.OnInit calls InstallField
 * before InitSubUIGroup, and before the button is used in ChoosePeopleUIGroup's own OnInit. The
 * four sub-group hooks only forward to their empty base versions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;

// 自动生成代码，禁止手动修改
namespace HotFixUIForm.RestaurantOrderPanelNS
{
    public partial class ChoosePeopleUIGroup: UIGroupBase
    {
        /// <summary>
        /// InstallField does not look this one up, so it keeps its serialized value until
        /// BindParent assigns it. The other half of the class reads the candidate lists from it on
        /// open.
        /// </summary>
        [SerializeField] RestaurantOrderPanel m_Parent;
        [SerializeField] Image m_ChoosePeopleRootImage;
        [SerializeField] RectTransform m_ChoosedTitleRectTransform;
        [SerializeField] GridLayoutGroup m_ChoosedRootGridLayoutGroup;
        [SerializeField] RectTransform m_FamilyMembersTitleRectTransform;
        [SerializeField] GridLayoutGroup m_FamilyMembersRootGridLayoutGroup;
        [SerializeField] RectTransform m_RelativesTitleRectTransform;
        [SerializeField] GridLayoutGroup m_RelativesRootGridLayoutGroup;
        [SerializeField] RectTransform m_FriendsTitleRectTransform;
        [SerializeField] GridLayoutGroup m_FriendsRootGridLayoutGroup;
        [SerializeField] Button m_ConfirmPeopleButton;
        /// <summary>
        /// Each lookup chains Find and GetComponent. If a child is renamed or moved in the prefab,
        /// Find returns null and the call throws, which stops OnInit at that field.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoosePeopleRootImage = transform.Find("ChoosePeopleRoot").GetComponent<Image>();
            // Every title and grid path sits under the scroll content node, so the chosen, family,
            // relative and friend sections scroll together.
            m_ChoosedTitleRectTransform = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedTitle").GetComponent<RectTransform>();
            m_ChoosedRootGridLayoutGroup = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedRoot").GetComponent<GridLayoutGroup>();
            m_FamilyMembersTitleRectTransform = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersTitle").GetComponent<RectTransform>();
            m_FamilyMembersRootGridLayoutGroup = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersRoot").GetComponent<GridLayoutGroup>();
            m_RelativesTitleRectTransform = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesTitle").GetComponent<RectTransform>();
            m_RelativesRootGridLayoutGroup = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesRoot").GetComponent<GridLayoutGroup>();
            m_FriendsTitleRectTransform = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsTitle").GetComponent<RectTransform>();
            m_FriendsRootGridLayoutGroup = transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsRoot").GetComponent<GridLayoutGroup>();
            m_ConfirmPeopleButton = transform.Find("ChoosePeopleRoot/ConfirmPeople").GetComponent<Button>();
        }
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

    }
}
