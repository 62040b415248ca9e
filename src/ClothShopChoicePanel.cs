/*
 * Runs a clothing-shop panel that picks a gender and life stage, then passes the matching clothing
 * list to a choose-cloth sub-group. OnInit loads the male and female stage-keyed lists from the
 * cloth database and wires one entrance item per stage. When OnOpen is given a LifePlayer, it
 * skips the entrance grid and opens the list for that player's gender and stage. InstallField
 * creates the choose, dress and pack sub-groups, and each lifecycle call reaches them in that same
 * order. OnClose closes them, shows the entrance grid again and clears the buy-for-player flag.
 */
using Cysharp.Threading.Tasks;
using HotFixUIForm.ClothShopChoicePanelNS;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCloth;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.Data;
using SecondLife.Game.LifeDatabase;
using UnityEngine.U2D;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Helper;
using SecondLife.API;
using Wingjoy.Framework.Runtime;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "ClothShopChoicePanel")]
    public class ClothShopChoicePanel : UIFormBase
    {
        /// <summary>
        /// Filled in OnInit. Both jacket dictionaries are read from it.
        /// </summary>
        public ClothDatabase clothDatabase;
        private static string YearData = "ClothShopPanelYearData";
        /// <summary>
        /// 预制物
        /// </summary>
        private GameObject clothShopItem;
        /// <summary>
        /// Maps each life stage to its male list. The enumeration order of this dictionary decides
        /// which numbered entrance item each stage is bound to in LoadClothShop.
        /// </summary>
        private Dictionary<EnumLifeStage, List<LifeClothBase>> maleJacketResources;
        private Dictionary<EnumLifeStage, List<LifeClothBase>> femaleJacketResources;

        /// <summary>
        /// The current selection. An entrance button or OnOpen sets it, and it is public so code
        /// holding this form can read it.
        /// </summary>
        public EnumGender clothGender;
        public EnumLifeStage lifeStage;
        /// <summary>
        /// The list most recently passed to the choose-cloth group. It is the same list object held
        /// by the jacket dictionary.
        /// </summary>
        public List<LifeClothBase> lastLifeClothBases;

        /// <summary>
        /// Set to true only when OnOpen receives a LifePlayer. OnClose resets it to false.
        /// </summary>
        public bool isBuyClothGiveBaby;
        public LifePlayer buyClothForPlayer;

        public SpriteAtlas iconAtlas;

        #region InstallField

        /// <summary>
        /// Resolves children by fixed hierarchy paths. The choose and dress roots sit under "Root",
        /// while PackRoot and Return sit at the form's top level. If a path does not match, Find
        /// returns null and the following member access throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChooseClothRootUIGroup = new ChooseClothRootUIGroup();
            m_ChooseClothRootUIGroup.BindGameObject(Transform.Find("Root/ChooseClothRoot").gameObject);
            m_ChooseClothRootUIGroup.BindParent(this);
            m_DressRootUIGroup = new DressRootUIGroup();
            m_DressRootUIGroup.BindGameObject(Transform.Find("Root/DressRoot").gameObject);
            m_DressRootUIGroup.BindParent(this);
            m_PackRootUIGroup = new PackRootUIGroup();
            m_PackRootUIGroup.BindGameObject(Transform.Find("PackRoot").gameObject);
            m_PackRootUIGroup.BindParent(this);
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ClothShopRootRectTransform = Transform.Find("Root/ClothShopRoot").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// This method and the three overrides below call the base first. They then forward the
        /// same call to the choose, dress and pack groups, so all three groups must already exist
        /// from InstallField.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_ChooseClothRootUIGroup.OnInit(userData);
            m_DressRootUIGroup.OnInit(userData);
            m_PackRootUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_ChooseClothRootUIGroup.OnUpdate();
            m_DressRootUIGroup.OnUpdate();
            m_PackRootUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_ChooseClothRootUIGroup.OnFormOpen(userData);
            m_DressRootUIGroup.OnFormOpen(userData);
            m_PackRootUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_ChooseClothRootUIGroup.Release();
            m_DressRootUIGroup.Release();
            m_PackRootUIGroup.Release();
        }

        #endregion InstallField

        #region InstallPropertyInjection
        [SerializeField]
        public ChooseClothRootUIGroup m_ChooseClothRootUIGroup;
        [SerializeField]
        public DressRootUIGroup m_DressRootUIGroup;
        [SerializeField]
        public PackRootUIGroup m_PackRootUIGroup;
        [SerializeField]
        public TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        public RectTransform m_ClothShopRootRectTransform;
        [SerializeField]
        public Button m_ReturnButton;
        #endregion InstallPropertyInjection

        #region ViewModel
        /// <summary>
        /// Re-localized on every read. OnInit and OnReturnBtn both assign it to the title label.
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[Constant.LocStr.ClothStore]");

        /// <summary>
        /// Each of these properties resolves its service from the CatLib container on every access
        /// instead of caching it.
        /// </summary>
        private WingjoyEventSource.Runtime.API.IRepository Repository => CatLib.App.Make<WingjoyEventSource.Runtime.API.IRepository>();
        private SecondLife.API.ILifeDashboard Dashboard => CatLib.App.Make<SecondLife.API.ILifeDashboard>();
        private WingjoyEventSource.Runtime.API.IFixedRandom FixedRandom => CatLib.App.Make<WingjoyEventSource.Runtime.API.IFixedRandom>();
        private WingjoyEventSource.Runtime.API.IMessageBus MessageBus => CatLib.App.Make<WingjoyEventSource.Runtime.API.IMessageBus>();
        #endregion ViewModel

        /// <summary>
        /// Order matters here. LoadClothShop iterates the jacket dictionaries assigned above, so
        /// those must be loaded before it runs.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
            clothDatabase = DatabaseSet.GetDatabase<ClothDatabase>();

            maleJacketResources = clothDatabase.MaleJacketResources;
            femaleJacketResources = clothDatabase.FemaleJacketResources;
            clothShopItem = DatabaseSet.GetAsset<GameObject>("ClothTypeEntranceItem");

            iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");

            OnReturnBtn();
            LoadClothShop();
        }

        /// <summary>
        /// Because this is async void, the form lifecycle does not wait for the fade. Any selection
        /// from userData is applied before the fade starts.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            if (userData != null)
            {
                // Userdata of any other type leaves the entrance grid showing and the flag false.
                if (userData is LifePlayer player2)
                {
                    buyClothForPlayer = player2;
                    clothGender = player2.Gender;
                    lifeStage = player2.LifeStage;
                    // The dictionary indexer throws KeyNotFoundException if the player's stage has
                    // no entry.
                    List<LifeClothBase> datas = (clothGender == EnumGender.Male) ? maleJacketResources[lifeStage] : femaleJacketResources[lifeStage];
                    lastLifeClothBases = datas;
                    // Hides the stage entrance grid while the choose-cloth group is showing.
                    // OnClose makes the grid visible again.
                    m_ClothShopRootRectTransform.gameObject.SetActive(false);
                    m_ChooseClothRootUIGroup.Open(datas);

                    isBuyClothGiveBaby = true;
                }
            }
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// Closes all three sub-groups, so the next open starts from the entrance grid unless a
        /// LifePlayer is passed again.
        /// </summary>
        public override void OnClose(object userData, System.Action closeComplete)
        {
            base.OnClose(userData, closeComplete);
            m_ChooseClothRootUIGroup.Close();
            m_DressRootUIGroup.Close();
            m_PackRootUIGroup.Close();

            m_ClothShopRootRectTransform.gameObject.SetActive(true);
            CustomHelper.ClearAssetsInPlace(this);

            isBuyClothGiveBaby = false;
        }

        /// <summary>
        /// The nth male entry binds to the existing child "ClothTypeEntranceItem{n}", counting from
        /// 1. For example, the third stage in enumeration order uses ClothTypeEntranceItem3. If the
        /// root has fewer items than stages, Find returns null and this throws.
        /// </summary>
        private void LoadClothShop()
        {
            int index = 1;
            foreach (var item in maleJacketResources)
            {
                GameObject go = m_ClothShopRootRectTransform.Find(string.Format("ClothTypeEntranceItem{0}", index)).gameObject;
                var cloth_stage_title_label = go.transform.Find("Title/TitleLable").GetComponent<TextMeshProUGUI>();
                var maleButton = go.transform.Find("MaleButton").GetComponent<Button>();
                var femaleButton = go.transform.Find("FemaleButton").GetComponent<Button>();


                List<LifeClothBase> maleData = item.Value;
                // Looked up with the male key, so the female dictionary must contain every stage
                // the male one has, or the indexer throws.
                List<LifeClothBase> femaleData = femaleJacketResources[item.Key];

                // A stage not listed below keeps whatever title text the item already has.
                switch (item.Key)
                {
                    case EnumLifeStage.Child:
                        cloth_stage_title_label.text = CoreMain.Loc.GS("[ClothShopChoicePanel.ChildhoodAT]");
                        break;
                    case EnumLifeStage.Youth:
                        cloth_stage_title_label.text = CoreMain.Loc.GS("[ClothShopChoicePanel.YouthAT]");
                        break;
                    case EnumLifeStage.MiddleAge:
                        cloth_stage_title_label.text = CoreMain.Loc.GS("[ClothShopChoicePanel.MiddleAgeAT]");
                        break;
                    case EnumLifeStage.OldAge:
                        cloth_stage_title_label.text = CoreMain.Loc.GS("[ClothShopChoicePanel.OldAgeAT]");
                        break;
                    default:
                        break;
                }

                // Existing listeners are cleared first, so if this runs again, each button still
                // holds only one handler.
                maleButton.onClick.RemoveAllListeners();
                // The lambda captures this iteration's item and maleData, so each button opens its
                // own stage's list.
                CustomHelper.AddListenerWithAudio(maleButton, () =>
                {
                    clothGender = EnumGender.Male;
                    lifeStage = item.Key;
                    lastLifeClothBases = maleData;
                    m_ClothShopRootRectTransform.gameObject.SetActive(false);
                    m_ChooseClothRootUIGroup.Open(maleData);
                });

                femaleButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(femaleButton, () =>
                {
                    clothGender = EnumGender.Female;
                    lifeStage = item.Key;
                    lastLifeClothBases = femaleData;
                    m_ClothShopRootRectTransform.gameObject.SetActive(false);

                    m_ChooseClothRootUIGroup.Open(femaleData);
                });
                index++;
            }
        }

        #region ViewEvents
        /// <summary>
        /// Restores the shop title and rebinds Return so it closes this form. OnInit calls it, and
        /// clearing listeners first prevents duplicate close handlers.
        /// </summary>
        public void OnReturnBtn()
        {
            m_TitleLabelTextMeshProUGUI.text = PanelDialogTitle;
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => CoreHotFix.UI.Close(this), GameObject);
        }
        #endregion ViewEvents
    }
}
