/*
 * Runs the company benefits window. On open it loads or generates a free list and an ad list of
 * benefits, storing each as JSON on a behavior record of the current life so reopening shows the
 * same cards. LoadBenefitsUI decides which lists become card rows and under which root.
 * GenerateItems builds either face-down clickable cards or face-up result cards, and
 * OnBenefitClick applies the chosen benefit, saves its list and flips the cards. Watching a reward
 * ad unlocks the ad list, and the window's own button is disabled while cards animate.
 */
using CatLib;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using WingjoyUtility.Runtime;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using System.Collections.Generic;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using UnityExtension;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Linq;
using Newtonsoft.Json;
using SecondLife.Data;
using UnityExtension = WingjoyUtility.Runtime.UnityExtension;

namespace HotFixUIForm.ProfessionHidenPanelNS
{
    /// <summary>
    ///公司福利面板界面子组
    /// </summary>
    public class CompanyBenefitsWindowUIGroup:UIGroupBase
    {
        /// <summary>
        /// Kept as fields so UpdateData can tell which list it was given by reference comparison;
        /// ConfirmBenefitData assigns both a new list object on every open.
        /// </summary>
        private List<CompanyBenefit> freeBenefits;
        private List<CompanyBenefit> adBenefits;
        
        private GameObject companyBenefitItem;
        
        /// <summary>
        /// Buttons built by the latest GenerateItems call, in the order of the list passed to it;
        /// OnBenefitClick pairs them with that list by index.
        /// </summary>
        private List<Button> benefitsInsList;
        
        // 控制动画
        private System.Threading.CancellationTokenSource autoCts;

        private CompanyBenefitsDatabase companyBenefitsDatabase;
        
        #region FiledBind

        //此区域自动生成，请勿手动修改！生成时间：2025-11-25 22:22:52 

        [SerializeField] private ProfessionHidenPanel m_Parent;
        
        [SerializeField] private Button m_CompanyBenefitsWindowButton;
        [SerializeField] private RectTransform m_FreeRootRectTransform;
        [SerializeField] private RectTransform m_BenefitsRootRectTransform;
        [SerializeField] private Image m_AdRefreshBenefitImage;
        [SerializeField] private Button m_AdRefreshBenefitButton;

        //此区域自动生成，请勿手动修改！生成时间：2025-11-25 22:22:52 
        #endregion

        // 安装字段
        public override void InstallField()
        {
            base.InstallField();

            // The window's root Button is the close target bound in BindBtns and is switched off
            // during card animations so a tap cannot close the window mid-flip.
            m_CompanyBenefitsWindowButton = Transform.GetComponent<Button>();
            m_FreeRootRectTransform = Transform.Find("FreeRoot").GetComponent<RectTransform>();
            m_BenefitsRootRectTransform = Transform.Find("BenefitsRoot").GetComponent<RectTransform>();
            m_AdRefreshBenefitImage = Transform.Find("AdRefreshBenefit").GetComponent<Image>();
            m_AdRefreshBenefitButton = Transform.Find("AdRefreshBenefit").GetComponent<Button>();
        }

        //界面初始化
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            
            companyBenefitItem = DatabaseSet.GetAsset<GameObject>("CompanyBenefitItem");
            companyBenefitsDatabase = DatabaseSet.GetDatabase<CompanyBenefitsDatabase>();
            benefitsInsList = new List<Button>();
            
            BindBtns();
        }

        //子页面初始化
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        // 每帧刷新
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }
        
        //打开界面
        public override void OnOpen(object userData)
        {
            // The free list is resolved first because its GUIDs become the exclusion list for a
            // newly generated ad list; LoadBenefitsUI then builds the cards from both lists.
            base.OnOpen(userData);

            #region 初始化公司福利部分
            //初始化免费公司福利列表
            ConfirmBenefitData(Constant.YearBehavior.FreeCompanyBenefits, ref freeBenefits);
            //初始化广告公司福利列表
            ConfirmBenefitData(Constant.YearBehavior.AdCompanyBenefits, ref adBenefits,freeBenefits.Select(o=>o.GUID).ToList());
            
            //初始化列表物体
            LoadBenefitsUI();
            #endregion
        }

        //子页面打开
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        //关闭界面
        public override void OnClose(object userData)
        {
            base.OnClose(userData);

            autoCts?.SafeCancel();
        }

        /// <summary>
        /// 确认岗位福利数据
        /// </summary>
        /// <param name="key"></param>
        /// <param name="list"></param>
        private void ConfirmBenefitData(string key,ref List<CompanyBenefit> list,List<string> exceptList =null)
        {
            // When the key is untriggered, three benefits are drawn (big-company flag from the
            // current job's career id, skipping exceptList GUIDs) and saved as the trigger's JSON
            // user data; otherwise that JSON is deserialized, restoring the saved Valid flags and
            // result text.
            if (!Life.CurrentLife.IsBehaviorTriggered(key))
            {
                list = companyBenefitsDatabase.GetCompanyBenefits(3,
                    DatabaseSet.CheckIsBigCompany(m_Parent.CurrentJobData.CareerId),exceptList);
                Life.CurrentLife.TriggerBehavior(key, JsonConvert.SerializeObject(list));
            }
            else
                list = JsonConvert.DeserializeObject<List<CompanyBenefit>>((string)Life.CurrentLife.GetTriggerBehaviorUserData(key));
        }
        
        
        /// <summary>
        /// 加载福利UI
        /// </summary>
        private void LoadBenefitsUI()
        {
            RefreshAdBtn();
            
            // freeValid below is true when some free benefit has Valid false, which OnBenefitClick
            // sets on the picked card. Example: free picked and ad watched puts the free results
            // in FreeRoot and ad cards in BenefitsRoot; free picked without the ad puts the free
            // results in BenefitsRoot; nothing picked puts clickable free cards there.
            bool watchedAd = Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.WatchCompanyBenefitAd);

            //免费福利是否有可用
            bool freeValid = freeBenefits.Find(o => !o.Valid)!=null;
            //免费福利和广告福利都显示在底部
            bool hasFreeRoot = false;
            
            //都可用
            if (freeValid)
            {
                //看没看过广告 看过的话自动生成在免费福利界面
                //没看过生产在广告界面
                GenerateItems(freeBenefits,watchedAd?m_FreeRootRectTransform:m_BenefitsRootRectTransform);

                // FreeRoot is shown only when free cards went there; since each GenerateItems call
                // clears benefitsInsList, after both calls it holds just the ad cards, which the
                // click handler pairs with adBenefits.
                hasFreeRoot = watchedAd;

                //看过广告
                if (watchedAd)
                    GenerateItems(adBenefits,m_BenefitsRootRectTransform);
            }
            else
            {
                //只有广告未使用
                GenerateItems(freeBenefits,m_BenefitsRootRectTransform);
            }
            //福利排版
            m_FreeRootRectTransform.gameObject.SetActive(hasFreeRoot);
        }
        
        /// <summary>
        /// 刷新广告按钮
        /// </summary>
        private void RefreshAdBtn()
        {
            // The ad button shows only when a free benefit is picked and the ad is not yet
            // watched, so it appears after the first pick and disappears once the reward is
            // granted.
            bool watchedAd = Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.WatchCompanyBenefitAd);
            bool freeValid = freeBenefits.Find(o => !o.Valid)!=null;

            bool showAdBtn = freeValid && !watchedAd;
            m_AdRefreshBenefitButton.gameObject.SetActive(showAdBtn);
            
            // After the ad is watched and an ad benefit is picked, every call sends the
            // HideCompanyRedPoint UI message and triggers the UseCompanyBenefits behavior.
            if (IsRedPointShow())
            {
                SendUIMessage(Constant.UIMsg.HideCompanyRedPoint);
                Life.CurrentLife.TriggerBehavior("UseCompanyBenefits");
            }
        }
        
        /// <summary>
        /// 是否显示红点
        /// </summary>
        /// <returns></returns>
        private bool IsRedPointShow()
        {
            if (Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.WatchCompanyBenefitAd))
            {
                return adBenefits.Find(o => !o.Valid) != null;
            }

            return false;
        }

        /// <summary>
        /// 生成福利物品
        /// </summary>
        /// <param name="targetBenefits"></param>
        /// <param name="parent"></param>
        private void GenerateItems(List<CompanyBenefit> targetBenefits,Transform parent)
        {
            // Clearing the shared list means a second call for another root drops the earlier
            // buttons from benefitsInsList while their objects stay under their own root.
            parent.ClearChilds();
            benefitsInsList.Clear();


            JobData curJob = m_Parent.CurrentJobData;
            
            //存在已经选择的福利 直接生成 不生成选择物品
            if (targetBenefits.Find(o => !o.Valid)!=null)
            {
                //福利物品生成
                int index = 0;
                // Result mode: a card in this list was already picked, so every card is built
                // face-up at 180 degrees and inert, with Selected on the picked card and Disable
                // on the rest.
                foreach (var benefit in targetBenefits)
                {
                    var ins = Instantiate(companyBenefitItem,parent).GetComponent<Button>();
                
                    benefitsInsList.Add(ins);
                
                    ins.enabled = false;;
                    var opened = ins.transform.Find("Opened");
                    ins.RectTransform().localEulerAngles = new Vector3(0,180,0);
                    
                    opened.gameObject.SetActive(true);
                    opened.Find("BenefitName").GetComponent<TextMeshProUGUI>().text = benefit.Title;
                    opened.Find("Result").GetComponent<TextMeshProUGUI>().text = benefit.ResultDesc;
                    opened.Find("Disable").gameObject.SetActive(benefit.Valid);
                    opened.Find("Selected").gameObject.SetActive(!benefit.Valid);
                    
                    index++;
                }
            
                // Cards turn from 270 to 180 degrees and end face-up; the method returns before
                // the clickable branch.
                ShowBenefits(parent,270,180).Forget();
                return;
            }
            //福利物品生成
            int indexNum = 0;
            // Choice mode: cards are face-down, numbered from 1 and labelled with the current
            // company name; the fixed Result text is replaced on click by the real result.
            foreach (var benefit in targetBenefits)
            {
                var ins = Instantiate(companyBenefitItem,parent).GetComponent<Button>();
                
                benefitsInsList.Add(ins);
                
                ins.transform.Find("CompanyName").GetComponent<TextMeshProUGUI>().text = curJob.CompanyName;
                ins.transform.Find("Index").GetComponent<TextMeshProUGUI>().text = (indexNum+1).ToString();
                indexNum++;
                
                ins.transform.Find("Opened/BenefitName").GetComponent<TextMeshProUGUI>().text = benefit.Title;
                ins.transform.Find("Opened/Result").GetComponent<TextMeshProUGUI>().text = "+5心情\n+5健康";

                // The handler receives this card, its benefit and the list object itself, so
                // siblings are found by index and UpdateData can identify the list by reference.
                ins.onClick.RemoveAllListeners();
                ins.AddListenerWithAudio(()=>OnBenefitClick(ins,benefit,targetBenefits).Forget());
            }
            ShowBenefits(parent,-90,0).Forget();
        }
        
        /// <summary>
        /// 事件-点击福利物品
        /// </summary>
        private async UniTaskVoid OnBenefitClick(Button target,CompanyBenefit benefit,List<CompanyBenefit> targetBenefits)
        {
            m_CompanyBenefitsWindowButton.enabled = false;
            
            //刷新显示结果
            for (int i = 0; i < benefitsInsList.Count; i++)
            {
                Button btn = benefitsInsList[i];
                btn.enabled = false;
                var opened = btn.transform.Find("Opened");
                // Index i pairs button and benefit because GenerateItems added buttons in list
                // order and benefitsInsList holds only this list's cards.
                var compare = targetBenefits[i];
                if (compare != benefit)
                {
                    opened.Find("Result").GetComponent<TextMeshProUGUI>().text = compare.ResultDesc;
                    opened.Find("Disable").gameObject.SetActive(true);
                    opened.Find("Selected").gameObject.SetActive(false);
                }
                else
                {
                    // Applies the benefit to the player, marks it used, reads its result text back
                    // from the player and saves the list under its behavior key so the pick
                    // survives a reopen.
                    SelfPlayer.PreRecordBenefitResult(benefit.GUID);
                    SecondLife.Data.LifePlayer.UseCompanyBenefit(SelfPlayer,benefit);
                    compare.Valid = false;
                    compare.ResultDesc = SelfPlayer.GetChooseBenefitResultDesc();
                    UpdateData(ref targetBenefits);
                    
                    var selected = target.transform.Find("Opened");
                    selected.Find("Result").GetComponent<TextMeshProUGUI>().text = compare.ResultDesc;
                    selected.Find("Disable").gameObject.SetActive(false);
                    selected.Find("Selected").gameObject.SetActive(true);
                }
            }
            
            // Re-checked after the pick: a first free pick reveals the ad button, and an ad pick
            // clears the red point.
            RefreshAdBtn();
            // The picked card flips alone and is awaited, then the two cards at indexes 0 and 1
            // flip together; awaiting the second returns the close button only after both end.
            benefitsInsList.Remove(target);
            //翻转
            await DoRotateCard(target);
            DoRotateCard(benefitsInsList[0]).Forget();
            await DoRotateCard(benefitsInsList[1]);

            m_CompanyBenefitsWindowButton.enabled = true;
        }

        private void UpdateData(ref List<CompanyBenefit> list)
        {
            // The list from a click is the same object as freeBenefits or adBenefits, so anything
            // that is not freeBenefits is saved under the ad key.
            string key = list == freeBenefits ? Constant.YearBehavior.FreeCompanyBenefits : Constant.YearBehavior.AdCompanyBenefits;
            Life.CurrentLife.TriggerBehavior(key, JsonConvert.SerializeObject(list));
        }
        
        private async UniTask DoRotateCard(Button btn)
        {
            // The card turns edge-on at 90 degrees, its Opened face is activated while unseen,
            // then it turns on to 180; 0.2 s per half, 0.4 s per card.
            await btn.transform.DORotate(new Vector3(0,90,0), 0.2f).ToUniTask();
            btn.transform.Find("Opened").gameObject.SetActive(true);
            await btn.transform.DORotate(new Vector3(0,180,0), 0.2f).ToUniTask();
        }
        
        private async UniTask ShowBenefits(Transform root, float startAngleDegree, float endAngleDegree)
        {
            await UniTask.WaitForEndOfFrame();
            
            m_CompanyBenefitsWindowButton.enabled = false;
            
            Vector3 startAngle = new Vector3(0, startAngleDegree, 0);
            Vector3 endAngle = new Vector3(0, endAngleDegree, 0);

            // All children get the start angle and are activated, then each starts its 0.2 s turn
            // after a further 100 ms, unawaited. Example: three cards start at 100, 200 and 300
            // ms; the button returns at 300 ms while the last turn runs to about 500 ms.
            for (int i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);
                child.RectTransform().localEulerAngles = startAngle;
                child.gameObject.SetActive(true);
            }

            for (int i = 0; i < root.childCount; i++)
            {
                var child = root.GetChild(i);
                await UniTask.Delay((int)(0.1f * 1000));
                child.DORotate(endAngle, 0.2f).ToUniTask().Forget();
            }

            m_CompanyBenefitsWindowButton.enabled = true;
            
        }

        //进行UI组件绑定部分
        private void BindBtns()
        {
            m_CompanyBenefitsWindowButton.onClick.RemoveAllListeners();
            m_CompanyBenefitsWindowButton.AddListenerWithAudio(() => { Close(); });
            //广告按钮
            m_AdRefreshBenefitButton.onClick.RemoveAllListeners();
            m_AdRefreshBenefitButton.onClick.            AddListener(() =>
            {
                // Reward callback marks the ad as watched and rebuilds the cards, moving free
                // results to FreeRoot, adding the ad cards and hiding the ad button.
                CustomHelper.ShowReward("公司福利", () =>
                {
                    Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.WatchCompanyBenefitAd);
                    LoadBenefitsUI();
                });
            });
        }

        //子页面关闭
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        //绑定父节点
        public virtual void BindParent(ProfessionHidenPanel parent)
        {
            // Stores the owning panel, whose CurrentJobData supplies the career id and company
            // name used above.
            m_Parent = parent;
        }
    }
}
