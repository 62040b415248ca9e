/*
 * Shows job or contract entries in the shared activity form and resolves the player's choice.
 * OnInit styles the form once, and OnOpen fills it from userData. A StarFindCompanyInfo yields a
 * single artist-signing entry. Any other value must be a title-to-jobs pair, which is kept in the
 * data field so ChooseJob can reuse the title. Job choices check requirements and grant the job.
 * Star company clicks may roll a chance of acceptance, then offer one contract option per level
 * the player can sign.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using UI = Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Rendering;
using UnityEngine.U2D;
using UnityEngine.UI;
using static Wingjoy.Framework.Runtime.CoreMain;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using Object = UnityEngine.Object;
namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class TalentMarketChoosePositionPanel : GeneralActivityUIForm        
    {
        /// <summary>
        /// Job Key => Jobs Value
        /// </summary>
        private KeyValuePair<string,List<FindJobInfo>> data;
        
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            ShowTip(iconAtlas.GetSprite("Img_ChoosePositonTipIcon"), Loc.GS("[TalentMarketPanel.ChoosePosition]"));
            // Moves the tip label's parent down 30 units.
            m_TipLabelTextMeshProUGUI.rectTransform.parent.localPosition += new Vector3(0, -30, 0);
            
            Transform.Find("Root/ScrollBg").GetComponent<Image>().sprite = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas").GetSprite("TalentMarket_Background2");
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ClearScrollAndCache();
            
            if (userData is StarFindCompanyInfo companyInfo)
            {
                m_TitleLabelTextMeshProUGUI.text = companyInfo.Name;

                var button = Object.Instantiate(TalentMarketJobItem, m_ScrollScrollRect.content).GetComponent<Button>();
                button.transform.Find("PositionTitle").GetComponent<TextMeshProUGUI>().text = "签约艺人";
                // Big companies scale both ends of the range by 1.25: 8000 becomes 10000, and
                // 15350000 becomes 19187500.
                var minSalary = Mathf.CeilToInt(8000 * (companyInfo.IsBigCompany ? 1.25f : 1f));
                var maxSalary = Mathf.CeilToInt(15350000 * (companyInfo.IsBigCompany ? 1.25f : 1f));
                button.transform.Find("MajorRequest").gameObject.SetActive(false);
                button.transform.Find("Salary").GetComponent<TextMeshProUGUI>().text = CustomHelper.MoneyFormat(minSalary) + "元-" +CustomHelper.MoneyFormat(maxSalary) + "元";
                button.transform.Find("Company").GetComponent<TextMeshProUGUI>().text = companyInfo.Name;
                var icon = button.transform.Find("WorkCard/JobIcon").GetComponent<Image>();
                CustomHelper.LoadSprite(DatabaseSet.GetDatabase<StarCareerDatabase>().Icon, icon, null, null, default, this).Forget();
                CustomHelper.AddListenerWithAudio(button, () => OnStarCompanyClick(companyInfo));
                
                return;
            }
            // Any userData that is neither a StarFindCompanyInfo nor this pair type throws
            // InvalidCastException here.
            data = (KeyValuePair<string, List<FindJobInfo>>)userData;
            m_TitleLabelTextMeshProUGUI.text = data.Key;
            LoadJobs();
        }
        
        private void LoadJobs()
        {
            foreach (var position in data.Value)
            {
                LoadTalentMarketJob(position, job =>
                {
                    ChooseJob(job);
                }, false);
            }
        }
        private void ChooseJob(FindJobInfo jobInfo)
        {
            // On failure only a dialog and a history entry are added, and this panel stays open so
            // another job can be picked.
            if (Job.IsJobRequirementReached(SelfPlayer,jobInfo.Job,jobInfo.Career))
            {
                PlayerGetJobEvent(SelfPlayer,jobInfo.Career.GUID,jobInfo.Job.Id,jobInfo.Company,jobInfo.Salary);
                DialogFactory.Dialog().SetTitle(data.Key).AddText(
                    String.Format(
                        Loc.GS("[TalentMarketPanel.FindJobSuccessFormat]"), jobInfo.Company, jobInfo.Job.Name,$"{CustomHelper.MoneyFormat(jobInfo.Salary)}")).Show();
                
                //更新历史记录
                CurrentLife.HistoryRecordAdd(
                    String.Format(
                        Loc.GS("[TalentMarketPanel.FindJobSucHistoryFormat]"), jobInfo.Company, jobInfo.Job.Name,
                        $"{CustomHelper.MoneyFormat(jobInfo.Salary)}")
                );

                CoreHotFix.UI.SendUIMessage("RefreshIdentityButton",null);   //刷新主页指数
                // Every open UI is closed before the main canvas is reopened, so the player lands
                // back on the main screen after taking the job.
                CoreHotFix.UI.CloseAll();
                CoreHotFix.UI.Open<MainCanvasPanel>(UI.OpenMode.TopSwitch);
            }
            else
            {
                DialogFactory.Dialog().SetTitle(data.Key).AddText(
                    String.Format(
                        Loc.GS("[TalentMarketPanel.FindJobFailFormat]"), jobInfo.Company, jobInfo.Job.Name)).Show();
                //更新历史记录
                CurrentLife.HistoryRecordAdd(
                    string.Format(Loc.GS("[TalentMarketPanel.FindJobFailHistoryFormat]"),
                    jobInfo.Company, jobInfo.Job.Name)
                );
            }

           
        }
        
        private void OnStarCompanyClick(StarFindCompanyInfo companyInfo)
        {
            // Companies that are not big accept at once; only big companies go through the roll
            // below.
            var flag = true;
            if (companyInfo.IsBigCompany)
            {
                flag = false;
                var companyGuid = companyInfo.GetCompanyGUID();
                // The TrySignBigCompany_ marker is set only after a contract is actually signed
                // (see the option callback below), so this blocks a repeat attempt once the player
                // has signed with this company.
                if (CurrentLife.IsBehaviorTriggered("TrySignBigCompany_" + companyGuid) && (bool) CustomHelper.DebugClose)
                {
                    DialogFactory.Dialog().SetTitle(companyInfo.Name)
                        .AddText($"今年尝试过跟{companyInfo.Name}签约了，换一家公司吧")
                        .Show();
                    return;
                }

                var player = SelfPlayer;
                var looks = 30;
                // Looks bonus is 2.5*Looks-180 clamped to [-30, 20]: Looks 72 gives 0, 80 gives
                // 20, 60 gives -30.
                var bonus1 = Mathf.Max(Mathf.Min(2.5f * player.Looks.Value - 180, 20), -30);
                // Heat of 700 or more adds 20, and less adds 0; Age 35 or more below subtracts 20.
                var bonus2 = Mathf.Min(Mathf.Floor((float) player.StarCore.Heat.Value / 700), 1) * 20;
                var bonus3 = -Mathf.Min(Mathf.Floor((float) player.Age.Value / 35), 1) * 20;
                var bonus4 = 0;
                if (player.SingAbility.Value > 41 || player.DanceAbility.Value > 41 || player.ActAbility.Value > 41 || player.VarietyAbility.Value > 41)
                {
                    bonus4 = 10;
                }
                var bonus5 = 0;
                if (player.IsArtMajor)
                {
                    bonus5 = 5;
                }
                var bonus6 = 0;
                if (player.LifeUniversity != null && player.LifeUniversity.Level == EnumUniversityLevel.Art)
                {
                    bonus6 = 20;
                }
                
                // The chance passed in is 30 plus the bonuses, truncated to int, at most 105.
                // Example: Looks 80, Heat 1000, Age 20 and no other bonus gives 30+20+20+0 = 70.
                if (CustomHelper.SatisfyProbility(looks + (int) (bonus1 + bonus2 + bonus3 + bonus4 + bonus5 + bonus6))  || !(bool) CustomHelper.DebugClose)
                {
                    flag = true;
                }

                // The first result for a company GUID is stored and reused, so clicking again
                // rolls anew but the stored outcome wins, and a refusal cannot be retried away.
                var cacheResult = CurrentLife.GetTriggerBehaviorUserData($"BigCompanyContractResult_{companyInfo.GetCompanyGUID()}");
                if (cacheResult != null)
                {
                    flag = (bool) cacheResult;
                }
                else
                {
                    CurrentLife.TriggerBehavior($"BigCompanyContractResult_{companyInfo.GetCompanyGUID()}", flag);
                }
            }
            
            if (!flag)//失败就报错
            {
                DialogFactory.Dialog().SetTitle(companyInfo.Name).AddText($"签约失败, {companyInfo.Name}拒绝了你！").Show();
                return;
            }

            // An empty list means no contract level is offered, so only a failure dialog is shown.
            var contractLvs = SelfPlayer.SupplyContract();
            if (contractLvs.Count == 0)
            {
                DialogFactory.Dialog().SetTitle(companyInfo.Name).AddText($"签约失败,{companyInfo.Name}没有合适的合同可签").Show();
            }
            else
            {
                var dialogObject = DialogFactory.Dialog(EnumDialogType.Game,EnumDialogStyle.Game_SignContract).SetTitle("签订合同")
                    .AddContracts(SelfPlayer,companyInfo,contractLvs);
                foreach (var contractLv in contractLvs)
                {
                    // One option per available contract level; choosing one signs that level,
                    // refreshes the home indices, marks big companies as tried, and returns to the
                    // main canvas.
                    dialogObject.AddOption($"我已知情，签订{SelfPlayer.GetContractLvDesc(contractLv)}",() =>
                    {
                        SignContract(SelfPlayer,companyInfo,contractLv);
                        CoreHotFix.UI.SendUIMessage("RefreshIdentityButton",null);  //刷新主页指数
                        if (companyInfo.IsBigCompany)
                        {
                            CurrentLife.TriggerBehavior("TrySignBigCompany_" + companyInfo.GetCompanyGUID());
                        }
                        CoreHotFix.UI.CloseAll();
                        CoreHotFix.UI.Open<MainCanvasPanel>(UI.OpenMode.TopSwitch);
                    });
                }
                // The final option has no callback and only dismisses the dialog without signing.
                dialogObject.AddOption(Constant.LocStr.LetMeThink).Show();
            }
        }
        
    }
}
