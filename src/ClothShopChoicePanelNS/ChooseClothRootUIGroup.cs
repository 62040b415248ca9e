/*
 * Builds the clothing shop's style chooser and its rotating advert strip for the gender and life
 * stage held by the parent panel. OnInit loads the prefabs and picks how many advert slots to use,
 * and that count stays fixed for the life of the group. Each OnOpen rebuilds the content in a set
 * order: LoadClothItem clears both containers and the advert list, LoadClothShopAd fills the list
 * again, and LoadAdData binds cloth data to the new adverts. PlayTheClothAd then loops over the
 * slots until OnClose cancels the token and clears isPlayAd. Picking an item hands its
 * ClothYearData to the parent's DressRootUIGroup and closes this group.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCloth;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityExtension;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.Abstract;


namespace HotFixUIForm.ClothShopChoicePanelNS
{
    public class ChooseClothRootUIGroup : UIGroupBase
    {
        [SerializeField]
        private ClothShopChoicePanel m_Parent;
        
        
        [SerializeField]
        private RectTransform m_ChooseClothContentRectTransform;
        
        
        [SerializeField]
        private RectTransform m_AdRootContentRectTransform;
        
        
        [SerializeField]
        private RectTransform m_AdBtnRootRectTransform;
        

        
        /// <summary>
        /// Set from OnOpen's userData. Searched by GetClothVersionIcon for non-body items by
        /// ModelIndex and Version.
        /// </summary>
        private List<LifeClothBase> clothData;
        /// <summary>
        /// Body skin entries for the parent's gender and life stage. Used when an item's ModelIndex
        /// is negative.
        /// </summary>
        private List<LifeBodyCloth> bodyClothData;
        private static string YearData = "ClothShopAdYearData";
        private GameObject clothItem;
        public List<ClothYearData> clothYearDatas;
        /// <summary>
        /// Cloth entries shown in the adverts, taken from every gender and stage. Built only while
        /// empty, so the first open's choice and order are reused on later opens.
        /// </summary>
        public List<ClothYearData> clothYearSpcialDatas;
        /// <summary>
        /// Up to four advert prefabs loaded in OnInit. LoadClothShopAd instantiates the first
        /// clothAdCount of them.
        /// </summary>
        public List<GameObject> clothShopAdItems;
        /// <summary>
        /// Live advert instances under the advert content. Index i matches button AdBtn{i+1} and
        /// entry i of clothYearSpcialDatas.
        /// </summary>
        public List<GameObject> loadClothShopAdItems;
        
        /// <summary>
        /// Chosen once in OnInit. It must stay at or below 4, because only four advert prefabs and
        /// buttons AdBtn1 to AdBtn4 exist.
        /// </summary>
        private int clothAdCount;
        private bool isPlayAd;
        private CancellationTokenSource procedureMCts;
        
        public override void InstallField()
        {
            base.InstallField();

            this.m_ChooseClothContentRectTransform = Transform.Find("ChooseCloth/Viewport/ChooseClothContent").GetComponent<RectTransform>();
            
            this.m_AdRootContentRectTransform = Transform.Find("AdRoot/AdScroll/Viewport/AdRootContent").GetComponent<RectTransform>();
            
            this.m_AdBtnRootRectTransform = Transform.Find("AdRoot/AdBtnRoot").GetComponent<RectTransform>();
            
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
        
        public virtual void BindParent(ClothShopChoicePanel parent)
        {
            this.m_Parent = parent;
        }
        
        /// <summary>
        /// Resolved from the CatLib container on every access, not cached.
        /// </summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            clothItem = DatabaseSet.GetAsset<GameObject>("ClothItem");
            clothShopAdItems = new List<GameObject>();
            loadClothShopAdItems = new List<GameObject>();
            clothYearSpcialDatas = new List<ClothYearData>();
            for (int i = 0; i < 4; i++)
            {
                clothShopAdItems.Add(DatabaseSet.GetAsset<GameObject>($"ClothShopAdItem{i+1}"));
                
            }
            // Chosen here rather than in OnOpen, so each open of this group shows the same number
            // of advert slots.
            clothAdCount = FixedRandom.Range(3, 4, false);
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            this.clothData = (List<LifeClothBase>)userData;

            // Keeps only the items for the parent's current gender and stage, leaving out None and
            // Skirt time types. Because of this, LoadClothItem never shows a tag for those two
            // types.
            clothYearDatas = CurrentLife.ClothShopDatas[m_Parent.clothGender][m_Parent.lifeStage]
                .FindAll(o => o.TimeType != EnumClothTimeType.None && o.TimeType != EnumClothTimeType.Skirt);
            
            // Uses the ordering that ClothYearData itself defines.
            clothYearDatas.Sort();
            bodyClothData = this.m_Parent.clothGender == EnumGender.Female
                ? DatabaseSet.GetDatabase<ClothDatabase>().FemaleBodySkinResources[this.m_Parent.lifeStage]
                : DatabaseSet.GetDatabase<ClothDatabase>().MaleBodySkinResources[this.m_Parent.lifeStage];
            // Must run before LoadClothShopAd, because it clears loadClothShopAdItems and both
            // containers. LoadAdData in turn needs the adverts that LoadClothShopAd creates.
            LoadClothItem();
            OnReturnBtn();
            SetPanelTitleName();
            LoadClothShopAd();
            LoadAdData();
            
            isPlayAd = true;
            // A new token source for each open. StopAllAsyncTasks cancels the previous one on
            // close.
            procedureMCts = new CancellationTokenSource();
            PlayTheClothAd(procedureMCts.Token).Forget();
            
            // The tip shows when the player is browsing clothes for a life stage or gender that is
            // not their own.
            this.Transform.Find("TipsBg").gameObject.SetActive(LifePlayer.SelfPlayer.LifeStage != m_Parent.lifeStage || LifePlayer.SelfPlayer.Gender != this.m_Parent.clothGender);

        }
        
        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Shows the parent shop root again on every close, whether the close came from an item
            // click or from the return button.
            this.m_Parent.m_ClothShopRootRectTransform.gameObject.SetActive(true);
            StopAllAsyncTasks();
        }
        
        private void LoadClothItem()
        {


            loadClothShopAdItems.Clear();
            
            // Removes the item cards and the advert instances from the previous open, so nothing
            // stacks up across opens.
            this.m_ChooseClothContentRectTransform.ClearChilds();
            this.m_AdRootContentRectTransform.ClearChilds();
            for (int i = 0; i < clothYearDatas.Count; i++)
            {
                GameObject instiniateObj = UnityEngine.Object.Instantiate(clothItem, m_ChooseClothContentRectTransform);

                Image image = instiniateObj.transform.Find("Root/Icon").GetComponent<Image>();
                
                // The icon is loaded at 200×200. If no sprite reference is found, the icon load is
                // skipped.
                GetClothVersionIcon(clothYearDatas[i])?.LoadSprite(image, new Vector2(200,200), null, default, this.m_Parent);
                TextMeshProUGUI tag1 = instiniateObj.transform.Find("Root/Price/PriceLable").GetComponent<TextMeshProUGUI>();


                instiniateObj.transform.Find("Root/NameLable").GetComponent<TextMeshProUGUI>().text = clothYearDatas[i].ClothName;
                tag1.text = clothYearDatas[i].Price.MoneyFormat<int>() + Constant.LocStr.Yuan;
                

                // Tag2 marks NewsPaper, Tag3 marks SecondHandAppliance and Tag1 marks Other. The
                // other types show no tag.
                switch (clothYearDatas[i].TimeType)
                {
                    case EnumClothTimeType.NewsPaper:
                        instiniateObj.transform.Find("Root/TagRoot/Tag2").gameObject.SetActive(true);
                        break;
                    case EnumClothTimeType.SecondHandAppliance:
                        instiniateObj.transform.Find("Root/TagRoot/Tag3").gameObject.SetActive(true);
                        break;
                    
                    case EnumClothTimeType.Other:
                        instiniateObj.transform.Find("Root/TagRoot/Tag1").gameObject.SetActive(true);
                        break;
                    case EnumClothTimeType.HotTrend:
                        break;
                    case EnumClothTimeType.None:
                        break;
                    case EnumClothTimeType.Skirt:
                        break;
                }



                // Copies the loop index so each button's closure keeps its own item. The shared
                // loop variable would hold clothYearDatas.Count by the time of a click.
                int idx = i;
                instiniateObj.transform.Find("Root").GetComponent<Button>().AddListenerWithAudio(()=>
                {
                    // The dress group is opened with the chosen entry before this group closes.
                    // OnClose then shows the shop root again.
                    m_Parent.m_DressRootUIGroup.Open(clothYearDatas[idx]);
                    this.Close();
                });
                
            }
            
            
            
        }
        
        public void OnReturnBtn()
        {
            // Clears the parent's return handlers first, so reopening this group does not stack
            // extra listeners on the shared button.
            m_Parent.m_ReturnButton.onClick.RemoveAllListeners();
            m_Parent.m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                this.Close();
                m_Parent.m_ClothShopRootRectTransform.gameObject.SetActive(true);
                // Hands control back to the parent's own return handling after this group has
                // closed.
                m_Parent.OnReturnBtn();
            });
        }

        private void SetPanelTitleName()
        {
            string title = string.Empty;
            // Each life stage has its own localized title. For None the title is left empty.
            switch (m_Parent.lifeStage)
            {
                case EnumLifeStage.Childhood:
                    title = CoreMain.Loc.GS("[ChooseClothRootUIGroup.ChildhoodT]");
                    break;
                case EnumLifeStage.Youth:
                    title = CoreMain.Loc.GS("[ChooseClothRootUIGroup.YouthT]");
                    break;
                case EnumLifeStage.MiddleAge:
                    title = CoreMain.Loc.GS("[ChooseClothRootUIGroup.MiddleAgeT]");
                    break;
                case EnumLifeStage.OldAge:
                    title = CoreMain.Loc.GS("[ChooseClothRootUIGroup.OldAgeT]");
                    break;
                case EnumLifeStage.None:
                    break;
            }

            m_Parent.m_TitleLabelTextMeshProUGUI.text = title;
        }


        /// <summary>
        /// 可以成为上下架的动画显示
        /// </summary>
        /// <param name="cancellation"></param>
        /// <returns></returns>
        private async UniTask PlayTheClothAd(CancellationToken cancellation)
        {
            // Each pass over the slots reuses the adverts already loaded by LoadClothShopAd, so
            // loadClothShopAdItems does not grow while the panel is open. It is only cleared by
            // LoadClothItem.
            while (isPlayAd)
            {
                // Visits the slots in order, 0, 1, … clothAdCount−1, then starts again. The first
                // wait shows slot 0 again, because LoadClothShopAd already displayed it.
                for (int i = 0; i < clothAdCount; i++)
                {

                    // Checked before each wait, so a close between slots stops the rotation
                    // without showing another advert.
                    if (!isPlayAd)
                    {
                        break;
                    }
                    // Waits a random 2 to 5 seconds measured in scaled delta time. Cancelling the
                    // token ends this wait, and with it the loop.
                    await UniTask.Delay(TimeSpan.FromSeconds(FixedRandom.Range(2,5,true)),DelayType.DeltaTime,PlayerLoopTiming.Update, cancellation);
                    var btnGo = m_AdBtnRootRectTransform.Find($"AdBtn{i+1}").gameObject;
                    btnGo.SetActive(true);



                    
                    // Only one Sign marker is lit at a time: every used button's marker is
                    // cleared, then the current one is set.
                    for (int j = 0; j < clothAdCount; j++)
                    {
                        m_AdBtnRootRectTransform.Find($"AdBtn{j+1}").Find("Sign").gameObject.SetActive(false);
                    }

                    
                    btnGo.transform.Find("Sign").gameObject.SetActive(true);
                    for (int j = 0; j < loadClothShopAdItems.Count; j++)
                    {
                        loadClothShopAdItems[j].SetActive(false);
                    }

                    // Safe to index by i, because LoadClothShopAd adds exactly clothAdCount
                    // instances.
                    loadClothShopAdItems[i].SetActive(true);
                    
                }
                

            }
        }

        /// <summary>
        /// 加载新衣广告界面系统
        /// </summary>
        private void LoadClothShopAd()
        {
            // Hides all four buttons and clears their markers and click handlers, so with three
            // slots AdBtn4 stays hidden.
            ResetAllBtn();
            // The prefab list goes through CustomHelper.RealRandomList before the first
            // clothAdCount entries are used.
            CustomHelper.RealRandomList(clothShopAdItems);

            for (int i = 0; i < clothAdCount; i++)
            {
                m_AdBtnRootRectTransform.Find($"AdBtn{i+1}").gameObject.SetActive(true);
                // Instances start hidden. Only slot 0 is shown below, together with the marker on
                // AdBtn1.
                var newItem = UnityEngine.Object.Instantiate(this.clothShopAdItems[i],m_AdRootContentRectTransform);
                newItem.gameObject.SetActive(false);
                loadClothShopAdItems.Add(newItem);
            }
            loadClothShopAdItems[0].SetActive(true);
            m_AdBtnRootRectTransform.Find("AdBtn1").Find("Sign").gameObject.SetActive(true);
            
        }
        
        /// <summary>
        /// 加载新衣广告界面数据
        /// </summary>
        private void LoadAdData()
        {
            if (clothYearSpcialDatas.Count == 0)
            {
                //获取不同性别，不同阶段，不同类型的年份衣服
                foreach (var genderList in CurrentLife.ClothShopDatas)
                {
                    foreach (var lifeStageList in genderList.Value)
                    {
                        // Collects every NewsPaper, SecondHandAppliance and Other entry from this
                        // stage list.
                        for (int i = 0; i < lifeStageList.Value.Count; i++)
                        {
                            if (lifeStageList.Value[i].TimeType == EnumClothTimeType.NewsPaper|| lifeStageList.Value[i].TimeType == EnumClothTimeType.SecondHandAppliance|| lifeStageList.Value[i].TimeType == EnumClothTimeType.Other)
                            {
                                //活动优先取默认和绝版的
                                clothYearSpcialDatas.Add(lifeStageList.Value[i]);

                            }
                            
                        }
                        
                        // The shortfall is counted against the running total across all lists.
                        // Once earlier lists have filled the slots, later lists add only those
                        // three types.
                        if (clothYearSpcialDatas.Count<this.loadClothShopAdItems.Count)
                        {
                            //如果不足，才取其他普通的衣服
                            int addCount = this.loadClothShopAdItems.Count - clothYearSpcialDatas.Count;
                            for (int i = 0; i < lifeStageList.Value.Count; i++)
                            {
                                if (lifeStageList.Value[i].TimeType ==EnumClothTimeType.HotTrend||lifeStageList.Value[i].TimeType ==EnumClothTimeType.Skirt||lifeStageList.Value[i].TimeType ==EnumClothTimeType.None)
                                {
                                    clothYearSpcialDatas.Add(lifeStageList.Value[i]);
                                    addCount--;
                                    if (addCount==0)
                                    {
                                        break;
                                    }
                                }
                                    
                            }
                        }
                        
                    }
                }
                
                // CustomHelper.RealRandomList is applied once here, so the order is set when the
                // list is built and then reused.
                CustomHelper.RealRandomList(clothYearSpcialDatas);
                
            }
            
            
            

            // Binds entry i to advert i. This needs at least as many collected entries as advert
            // instances.
            for (int i = 0; i < this.loadClothShopAdItems.Count; i++)
            {
                loadClothShopAdItems[i].transform.Find("AdNameTitleLable").GetComponent<TextMeshProUGUI>().text = GetEnumClothTimeTypeName(clothYearSpcialDatas[i].TimeType);
                // Formats the entry's price into the localized series-price template.
                loadClothShopAdItems[i].transform.Find("AdNameDesLable").GetComponent<TextMeshProUGUI>().text = string.Format(CoreMain.Loc.GS("[ClothShopChoicePanel.ClothSeriesPrice]"),clothYearSpcialDatas[i].Price.MoneyFormat<int>());
                loadClothShopAdItems[i].transform.Find("AdNameLable").GetComponent<TextMeshProUGUI>().text = clothYearSpcialDatas[i].ClothName;
                Image bg = loadClothShopAdItems[i].transform.Find("IconMask/AdIcon").GetComponent<Image>();
                // Ad icons are looked up through the entry's own gender and stage, because they
                // may differ from the parent's, and are loaded at 300×300.
                GetAdClothVersionIcon(clothYearSpcialDatas[i])?.LoadSprite(bg, new Vector2(300,300), null, default, this.m_Parent);
            }
            
            
        }
        
        /// <summary>
        /// 获取衣服活动类型
        /// </summary>
        /// <param name="enumClothTimeType"></param>
        /// <returns></returns>
        private string GetEnumClothTimeTypeName(EnumClothTimeType enumClothTimeType)
        {
            // SecondHandAppliance maps to the NewSell text and Other to DiscountSell. Every other
            // type, including unknown values, maps to HotSell.
            switch (enumClothTimeType)
            {
                case EnumClothTimeType.HotTrend:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.HotSellT]");
                case EnumClothTimeType.NewsPaper:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.HotSellT]");
                case EnumClothTimeType.SecondHandAppliance:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.NewSellT]");
                case EnumClothTimeType.None:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.HotSellT]");
                case EnumClothTimeType.Other:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.DiscountSellT]");
                case EnumClothTimeType.Skirt:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.HotSellT]");
                default:
                    return CoreMain.Loc.GS("[ChooseClothRootUIGroup.HotSellT]");
            }
        }
        
        /// <summary>
        /// 复位所有按钮
        /// </summary>
        private void ResetAllBtn()
        {
            // Covers AdBtn1 to AdBtn4, the same names used by LoadClothShopAd and PlayTheClothAd.
            for (int i = 1; i < 5; i++)
            {
                var btnGo = m_AdBtnRootRectTransform.Find($"AdBtn{i}").gameObject;
                btnGo.SetActive(false);
                btnGo.transform.Find("Sign").gameObject.SetActive(false);
                btnGo.GetComponent<Button>().onClick.RemoveAllListeners();
            }
        }
        
        
        private AssetReferenceSprite GetClothVersionIcon(ClothYearData yearData)
        {

            // A negative ModelIndex marks a body skin item, which is matched only by Version
            // within the current gender and stage.
            if (yearData.ModelIndex<0)
            {

                return bodyClothData.Find(b => b.Version == yearData.Version).VersionIcon;

            }


            // Other items are matched on both ModelIndex and Version in the opened cloth list,
            // then read as LifeJacket for their icon.
            return ((LifeJacket)clothData.Find(c => c.ModelIndex == yearData.ModelIndex && c.Version==yearData.Version))
                .VersionIcon;

        }

        private AssetReferenceSprite GetAdClothVersionIcon(ClothYearData yearData)
        {
            // Reads from the cloth database directly rather than from clothData, since advert
            // entries can belong to any gender and stage.
            ClothDatabase db = DatabaseSet.GetDatabase<ClothDatabase>();
            if (yearData.ModelIndex<0)
            {
                
                return (yearData.Gender == EnumGender.Female?db.FemaleBodySkinResources:db.MaleBodySkinResources)[yearData.LifeStage].Find(b => b.Version == yearData.Version).VersionIcon;

            }

            return ((LifeJacket)(yearData.Gender == EnumGender.Female?db.FemaleJacketResources:db.MaleJacketResources)[yearData.LifeStage]
                    .Find(c => c.ModelIndex == yearData.ModelIndex && c.Version==yearData.Version))
                .VersionIcon;
        }

        
        private void StopAllAsyncTasks()
        {
            // Cancelling ends any pending delay. Clearing isPlayAd stops both loops in
            // PlayTheClothAd.
            procedureMCts.SafeCancel();
            isPlayAd = false;
        }
        
        
    }
}
