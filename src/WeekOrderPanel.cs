/*
 * Shows week-order reward tiers split into unlocked and locked lists, together with the player's
 * diamond count. OnInit loads the item prefab, binds Return to close the form, builds both lists,
 * and subscribes to the week-order change message so any change rebuilds them. OnDispose removes
 * that subscription. OnOpen only refreshes the diamond text.
 */
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeWeekOrder;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Constant = SecondLife.Definition.ConstantVariable.Constant;
using SecondLife.Game.LifeDatabase;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Helper;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "WeekOrderPanel")]
    public class WeekOrderPanel : UIFormBase
    {
        #region InstallField

        private GameObject _weekOrderItem;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            _weekOrderItem = DatabaseSet.GetAsset<GameObject>("WeekOrderItem");
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.onClick.AddListener(() =>
            {
                CoreHotFix.UI.Close(this);
            });
            LoadItems();
            // This registers after the first build. The handler stays subscribed until OnDispose
            // rather than OnClose, so rebuilds also happen while the form is closed.
            CustomHelper.LifeEventDispatcherRegiter(Constant.UIMsg.WeekOrderChange, OnWeekOrderChanged);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshDiamond();
        }

        public override void OnDispose()
        {
            // Unsubscribes before the base dispose so the handler does not outlive the form.
            CustomHelper.LifeEventRemoveListener(Constant.UIMsg.WeekOrderChange, OnWeekOrderChanged);
            base.OnDispose();
        }

        private void RefreshDiamond()
        {
            m_DiamondNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(CatLib.App.Make<AchivementTaskCenter>().DiamondNum);
        }

        private void LoadItems()
        {
            RefreshDiamond();

            int weekOrder = Life.CurrentLife.CurrentWeekOrder;
            // The heading shows weekOrder + 1 in Chinese numerals, with a prefix chosen by whether
            // weekOrder is zero. For example, weekOrder 2 shows the number 3.
            m_NowTextMeshProUGUI.text = (weekOrder == 0 ? "即将完成" : "当前目标") + "  " + $"<size=50><b>{CustomHelper.ArabToChinese(weekOrder+1)}周目</b></size>";

            // Both roots are emptied first, so each rebuild replaces the items instead of adding
            // duplicates.
            CustomHelper.ClearChilds(m_UnlockRootRectTransform);
            CustomHelper.ClearChilds(m_lockRootRectTransform);

            foreach (var item in DatabaseSet.GetDatabase<WeekOrderUnlockDatabase>().UnlockInfos)
            {
                // A tier unlocks once its requirement is at most the current order. With weekOrder
                // 2, a tier needing 2 is unlocked and one needing 3 is locked.
                bool isUnlock = item.WeekOrderNeed <= weekOrder;
                var go = GameObject.Instantiate(_weekOrderItem, isUnlock ? m_UnlockRootRectTransform : m_lockRootRectTransform).transform;
                var title = go.Find("Title").GetComponent<TextMeshProUGUI>();
                var icon = go.Find("Icon").GetComponent<Image>();
                title.text = CustomHelper.ArabToChinese(item.WeekOrderNeed) + "周目奖励";
                // The sprite loads asynchronously and Forget discards the task, so the icon may
                // appear after LoadItems returns. Unlocked tiers use UnlockIcon and locked ones
                // use Icon.
                CustomHelper.LoadSprite(isUnlock ? item.UnlockIcon : item.Icon, icon, new Vector2(815, 297)).Forget();
                // The Lock and Unlock children are always set to opposite visibility.
                go.Find("Icon/Lock").gameObject.SetActive(!isUnlock);
                go.Find("Icon/Unlock").gameObject.SetActive(isUnlock);
                go.Find("Icon/Desc").GetComponent<TextMeshProUGUI>().text = item.Desc;
            }
        }

        private void OnWeekOrderChanged(object sender, System.EventArgs args)
        {
            LoadItems();
        }

        /// <summary>
        /// Binds controls by fixed paths, including the "DiamindRoot" spelling. A path that does
        /// not match makes GetComponent throw on null.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_NowTextMeshProUGUI = Transform.Find("Explain/Now").GetComponent<TextMeshProUGUI>();
            m_ScrollScrollRect = Transform.Find("Scroll").GetComponent<ScrollRect>();
            m_UnlockRootRectTransform = Transform.Find("Scroll/Viewport/Content/UnlockRoot").GetComponent<RectTransform>();
            m_lockRootRectTransform = Transform.Find("Scroll/Viewport/Content/lockRoot").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_DiamondNumTextMeshProUGUI = Transform.Find("DiamindRoot/DiamondNum").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// This and the next three overrides only call the base, because this form has no
        /// sub-groups.
        /// </summary>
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

        #endregion InstallField

        #region InstallPropertyInjection
        [SerializeField]
        private TextMeshProUGUI m_NowTextMeshProUGUI;
        [SerializeField]
        private ScrollRect m_ScrollScrollRect;
        [SerializeField]
        private RectTransform m_UnlockRootRectTransform;
        [SerializeField]
        private RectTransform m_lockRootRectTransform;
        [SerializeField]
        private Button m_ReturnButton;
        [SerializeField]
        private TextMeshProUGUI m_DiamondNumTextMeshProUGUI;
        #endregion InstallPropertyInjection
    }
}
