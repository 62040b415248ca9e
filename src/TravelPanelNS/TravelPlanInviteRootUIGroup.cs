/*
 * Drives the travel invitation step. It receives the chosen scenic area, lodging, transport and
 * day count, and lists the relatives, family members and friends who may join. It shows a portrait
 * slot for each guest passed to ShowChoosedPeople and keeps a running trip cost on screen.
 * Distance and per-unit prices are rolled on the first open and then reused by every cost refresh,
 * which counts the player plus each chosen guest who is not a Son as payers. Confirming may first
 * offer an ad draw for a free trip, then deducts the money, records the bill, applies the area,
 * lodging and transport results and adds favorability to each guest before releasing the travel
 * panel. Portrait cameras bound to slots are paired with recycle actions kept in
 * PlayerRecyCleCamDic.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyEventSource.Runtime.API;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.HotFix;
using TMPro;
using Wingjoy.Framework.Runtime;
using CatLib;
using SecondLife.Model3D;
namespace HotFixUIForm.TravelPanelNS
{
    /// <summary>
    /// 发起邀请界面UIGroup
    /// </summary>
    public class TravelPlanInviteRootUIGroup : UIGroupBase
    {
        /// <summary>
        /// Maps each guest whose portrait is shown to the action that recycles that model's
        /// EnumUI01 camera. Hiding a slot invokes and removes the entry, while RefreshPlayersData
        /// and ClearAll drop entries without invoking them.
        /// </summary>
        public Dictionary<LifePlayer, Action> PlayerRecyCleCamDic = new Dictionary<LifePlayer, Action>();

        /// <summary>
        /// 风景点信息数据
        /// </summary>
        private ScenicArea scenicAreaData;

        /// <summary>
        /// 住宿成本数据
        /// </summary>
        private TraveAccommodationCost traveAccommodationCost;

        /// <summary>
        /// 旅行天数
        /// </summary>  
        private int days;
        /// <summary>
        /// 交通成本
        /// </summary>
        private TraveTrafficlCost traveTrafficlCost;
        /// <summary>
        /// 已选择参加旅行的玩家
        /// </summary>
        public List<LifePlayer> ChoosedPlayers;

        /// <summary>
        /// 能选择的亲戚
        /// </summary>
        public List<LifePlayer> CanChooseRelatives;

        /// <summary>
        /// 能选择的家属
        /// </summary>
        public List<LifePlayer> CanChooseFamilyMembers;

        /// <summary>
        /// 能选择的朋友
        /// </summary>
        public List<LifePlayer> CanChooseFriends;

        /// <summary>
        /// 已选择的玩家
        /// </summary>
        private Dictionary<int, GameObject> peopleDic;

        /// <summary>
        /// 邀请联系人Item
        /// </summary>
        public GameObject invitePeopleItem;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The slot prefab is loaded once here and instantiated per guest in ShowChoosedPeople.
            invitePeopleItem = DatabaseSet.GetAsset<GameObject>("InvitePeopleItem");

            // All lists and the slot dictionary are created here, so OnOpen and ShowChoosedPeople
            // depend on OnInit having run first.
            ChoosedPlayers = new List<LifePlayer>();
            CanChooseRelatives = new List<LifePlayer>();
            CanChooseFamilyMembers = new List<LifePlayer>();
            CanChooseFriends = new List<LifePlayer>();
            peopleDic = new Dictionary<int, GameObject>();

            // Existing listeners are removed before adding, so a repeated OnInit does not stack
            // duplicate handlers.
            m_CancleBtnButton.onClick.RemoveAllListeners();
            //关闭界面
            m_CancleBtnButton.AddListenerWithAudio(() =>
            {
                Close();
                // Cancel returns to the plan group and drops the current guest choice.
                m_Parent.m_TravelPlanRootUIGroup.Open();
                ChoosedPlayers.Clear();
            });

            m_GoBtnButton.onClick.RemoveAllListeners();

            //去旅行
            m_GoBtnButton.AddListenerWithAudio(GotoTravel);



        }
        
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // userData must be a List<object> holding, in this order, the ScenicArea, the
            // TraveAccommodationCost, the TraveTrafficlCost and the day count as a boxed int. A
            // shorter list or other types throw here.
            List<object> frameObjectList = userData as List<object>;
            scenicAreaData = (ScenicArea)frameObjectList[0];
            traveAccommodationCost = (TraveAccommodationCost)frameObjectList[1];
            traveTrafficlCost = (TraveTrafficlCost)frameObjectList[2];
            days = (int)frameObjectList[3];

            // Unit prices and distance are rolled only on the first open. Later opens reuse them
            // with whatever area, lodging and transport arrive in userData.
            if (isFristIn == true)
            {
                // GetUnitCost fills trafficCost and accommodationCost, and GetPos fills pos. Both
                // must run before RefreshCost, which multiplies them.
                GetUnitCost();
                GetPos();
                isFristIn = false;
            }
            //刷新费用
            RefreshCost();
            //刷新联系人数据
            RefreshPlayersData();
            //刷新界面
            RefreshPanel();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Releases the invite group referenced by the parent after the base close.
            m_Parent.m_TravelPlanInviteRootUIGroup.Release();
        }

        /// <summary>
        /// 弹出联系人选择界面
        /// </summary>
        private void InvitePlayer()
        {
            // Opens the parent's chooser group, the same target as the add-guest button.
            m_Parent.m_ChoosePeopleUIGroup.Open();
        }

        /// <summary>
        /// 刷新名单
        /// </summary>
        private void RefreshPlayersData()
        {
            //刷新数据
            ChoosedPlayers.Clear();
            CanChooseRelatives.Clear();
            CanChooseFamilyMembers.Clear();
            CanChooseFriends.Clear();

            // Destroys every guest slot created by ShowChoosedPeople. The recycle actions are then
            // cleared without being invoked.
            foreach (var item in peopleDic)
            {
                GameObject.Destroy(item.Value);
            }
            peopleDic.Clear();
            PlayerRecyCleCamDic.Clear();

            // The cleared lists are replaced by new lists from GetAvaliablePlayers, so a reference
            // held to the old lists sees them empty.
            CanChooseRelatives = GetAvaliablePlayers(Constant.LocStr.Relative);
            CanChooseFamilyMembers = GetAvaliablePlayers(Constant.LocStr.FamilyMember);
            CanChooseFriends = SortFriends(GetAvaliablePlayers(Constant.LocStr.Friend));
        }

        /// <summary>
        /// 获取可用玩家
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        private List<LifePlayer> GetAvaliablePlayers(string moduleName)
        {
            // Resolves the appellations grouped under the module name and fetches the self
            // player's players with those appellations. It keeps only those who are not Father or
            // Mother, not dead, and in the same current area as the self player.
            List<EnumAppellation> appellations = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(moduleName);
            return LifePlayer.SelfPlayer.GetPlayers(appellations).FindAll(o => { return o.Appellation != EnumAppellation.Father && o.Appellation != EnumAppellation.Mother && !o.IsDead && LifePlayer.SelfPlayer.IsPlayerSameCurrentArea(o); });
        }

        /// <summary>
        /// 排序朋友
        /// </summary>
        /// <param name="players"></param>
        /// <returns></returns>
        private List<LifePlayer> SortFriends(List<LifePlayer> players)
        {
            // Builds the result in two passes: girlfriends and boyfriends first in input order,
            // then every other player in input order. Contains also skips any repeat of a player
            // already added. For example, [Friend A, Girlfriend B, Friend C] becomes [B, A, C].
            List<LifePlayer> temp = new List<LifePlayer>();

            foreach (var item in players)
            {
                if (item.Appellation == EnumAppellation.Girlfriend || item.Appellation == EnumAppellation.Boyfriend)
                {
                    temp.Add(item);
                }
            }
            foreach (var item in players)
            {
                if (!temp.Contains(item))
                {
                    temp.Add(item);
                }
            }

            return temp;
        }

        /// <summary>
        /// 清除
        /// </summary>
        private void ClearAll()
        {
            // Empties the choice and removes slot children, keeping only the AddInvitePeopleItem
            // child under the scroll content. peopleDic is left untouched here.
            ChoosedPlayers.Clear();
            CustomHelper.ClearChilds(m_PeopleContentRectTransform.transform);
            PlayerRecyCleCamDic.Clear();
            RectTransform tf = m_InvitePeopleRootScrollRect.content;
            CustomHelper.ClearChilds(tf, new List<string> { "AddInvitePeopleItem" });
        }

        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshPanel()
        {
            // The title is the area name followed by the localized plan suffix.
            m_TitleLableTextMeshProUGUI.text = $"{scenicAreaData.Name}" + CoreMain.Loc.GS("[Travel.Plan]");

            m_RestPlaceLableTextMeshProUGUI.text = traveAccommodationCost.Name;
            m_TransportationLableTextMeshProUGUI.text = traveTrafficlCost.Name;
            m_RestDaysLableTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[Travel.StayDays]"), days);
            // Forget discards the UniTask, so RefreshPanel returns before the icon sprites are
            // set.
            scenicAreaData.Icon.LoadSprite(m_TravelAreaIconImage, null, null, default, m_Parent).Forget();
            // The listener is reset before the add below because RefreshPanel runs on every open.
            m_AddInvitePeopleItemButton.onClick.RemoveAllListeners();
            // Shows the cost from the RefreshCost call in OnOpen in plain form, replacing any
            // spouse note that call wrote to the same label.
            m_CostLableTextMeshProUGUI.text = $"{CoreMain.Loc.GS("[Travel.Estimate]")}{CustomHelper.MoneyFormat<int>(cost)}元";
            traveTrafficlCost.Icon.LoadSprite(m_TransportationIconImage, null, null, default, m_Parent).Forget();
            traveAccommodationCost.Icon.LoadSprite(m_RestPlaceIconImage, null, null, default, m_Parent).Forget();
            m_AddInvitePeopleItemButton.AddListenerWithAudio(() =>
            {
                m_Parent.m_ChoosePeopleUIGroup.Open();
            });
        }

        /// <summary>
        /// 显示已选联系人
        /// </summary>
        /// <param name="player"></param>
        /// <param name="show"></param>
        public async void ShowChoosedPeople(LifePlayer player, bool show)
        {
            //已加载
            if (peopleDic.TryGetValue(player.ID, out GameObject target))
            {
                // For an existing slot, showing re-fetches the model and rebinds its EnumUI01
                // camera to the slot's RawImage. It registers a recycle action only if none
                // exists, then moves the slot first among its siblings.
                if (show)
                {
                    var modelData = await player.GetUIModel();
                    CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.EnumUI01, target.transform.Find("RawImage").GetComponent<RawImage>());
                    if (!PlayerRecyCleCamDic.ContainsKey(player))
                        PlayerRecyCleCamDic.Add(player, () => { modelData.RecycleCamera(EnumPlayerModelCamera.EnumUI01); });
                    target.transform.SetAsFirstSibling();
                }
                else
                {
                    // A guest hidden while the first model load is still pending has no recycle
                    // entry yet.
                    if (PlayerRecyCleCamDic.TryGetValue(player, out var recycle))
                    {
                        recycle?.Invoke();
                    }
                    PlayerRecyCleCamDic.Remove(player);
                }
                // In both branches the active state follows show, and it is set after any awaited
                // model load.
                target.gameObject.SetActive(show);
            }
            else
            {
                if (!show)
                {
                    // Hiding a player who never had a slot is treated as a caller error.
                    throw new Exception("没生成过，还去关闭显示!!");
                }
                // The item is created and added to peopleDic before the model is awaited, so a
                // call during the asynchronous wait shows or hides the slot that already exists.
                Transform ins = GameObject.Instantiate(invitePeopleItem, m_InvitePeopleRootScrollRect.content).transform;
                peopleDic.Add(player.ID, ins.gameObject);
                var modelData = await player.GetUIModel();
                CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.EnumUI01, ins.Find("RawImage").GetComponent<RawImage>());
                // Girlfriend and Boyfriend slots show the Checked marker.
                if (player.Appellation == EnumAppellation.Girlfriend || player.Appellation == EnumAppellation.Boyfriend)
                    ins.Find("Checked").gameObject.SetActive(true);
                // Unlike the Add above, this indexer assignment overwrites an existing entry
                // without throwing.
                PlayerRecyCleCamDic[player] = () => { modelData.RecycleCamera(EnumPlayerModelCamera.EnumUI01); };

                ins.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
                // The slot's button is disabled and UnChecked is hidden, so the slot is
                // display-only.
                ins.GetComponent<Button>().enabled = false;
                ins.Find("UnChecked").gameObject.SetActive(false);
                ins.SetAsFirstSibling();
            }
            // Every call recomputes the cost from the current ChoosedPlayers, after any awaited
            // model load.
            RefreshCost();
        }
        /// <summary>
        /// 路程
        /// </summary>
        public int pos;

        /// <summary>
        /// 获取位置
        /// </summary>
        private void GetPos()
        {
            // The city lookup runs before the branch, but only the cross-city branch reads it.
            LifeCityDefinition city = m_Parent.cityDatabase.FindCityDefinitionByName(scenicAreaData.CityName);
            //同城计算
            if (LifePlayer.SelfPlayer.CurrentCityName == scenicAreaData.CityName)
            {
                //在同城30~35公里
                pos = FixedRandom.Range(30, 35);
            }
            //跨城计算
            else
            {
                // The cast to int binds before the division, so the distance is truncated and then
                // integer-divided by 1000. For example, 123456.7 becomes 123456, then 123.
                pos = (int)CustomHelper.GetDistance(LifePlayer.SelfPlayer.CurrentCityDefinition.LatitudeLongitudea.x, LifePlayer.SelfPlayer.CurrentCityDefinition.LatitudeLongitudea.y, city.LatitudeLongitudea.x, city.LatitudeLongitudea.y) / 1000;
            }
            Debug.Log(string.Format("Pos{0}", pos));

        }
        /// <summary>
        /// 住宿花费
        /// </summary>
        public double accommodationCost;
        /// <summary>
        /// 交通花费
        /// </summary>
        public double trafficCost;
        /// <summary>
        /// 总花费
        /// </summary>
        public int cost;
        /// <summary>
        /// Resolved from the CatLib container on every access rather than cached.
        /// </summary>
        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        /// <summary>
        /// 获取单个花费
        /// </summary>
        private void GetUnitCost()
        {
            // Sets the per-unit traffic price by transport name. A name matching none of the three
            // leaves trafficCost at its previous value, which is 0 on a fresh instance.
            if (traveTrafficlCost.Name == "私家车")
            {
                trafficCost = FixedRandom.Range(0.4, 0.48);
            }
            else if (traveTrafficlCost.Name == "火车")
            {
                trafficCost = 1.48;
            }
            else if (traveTrafficlCost.Name == "客车")
            {
                trafficCost = 0.23;
            }

            if (traveAccommodationCost.Name == "当地住宅")
            {
                accommodationCost = 0;
            }
            else if (traveAccommodationCost.Name == "星级酒店")
            {
                // Hotel and homestay both roll a nightly price between the x and y of the
                // lodging's cost range, while "当地住宅" costs nothing.
                accommodationCost = FixedRandom.Range(traveAccommodationCost.cost.x, traveAccommodationCost.cost.y);
            }
            else if (traveAccommodationCost.Name == "民宿套房")
            {
                accommodationCost = FixedRandom.Range(traveAccommodationCost.cost.x, traveAccommodationCost.cost.y);
            }
        }

        /// <summary>
        /// 计算花费
        /// </summary>
        public void RefreshCost()
        {
            int traffCost = 0;
            int restCost = 0;
            //计算交通花费

            if (traveTrafficlCost.Name == "私家车")
            {
                // Private car is a single round trip (×2), whatever the party size.
                traffCost = (int)(trafficCost * pos * 2);
            }
            else if (traveTrafficlCost.Name == "火车")
            {
                // Train and coach charge the round trip per payer. Example: 1.48 × 100 × 2 × 3
                // payers = 888.
                traffCost = (int)(trafficCost * pos * 2 * GetNeedPayPlayer());
            }
            else if (traveTrafficlCost.Name == "客车")
            {
                traffCost = (int)(trafficCost * pos * 2 * GetNeedPayPlayer());
            }

            if (traveAccommodationCost.Name == "当地住宅")
            {
                accommodationCost = 0;
            }
            else if (traveAccommodationCost.Name == "星级酒店")
            {
                // Each hotel room holds two payers, rounded up, so 3 payers need 2 rooms. At 300
                // per night for 3 days this gives 2 × 3 × 300 = 1800. accommodationCost is
                // truncated to int before multiplying.
                restCost = (int)Math.Ceiling(GetNeedPayPlayer() / 2m) * days * (int)accommodationCost;
            }
            else if (traveAccommodationCost.Name == "民宿套房")
            {
                // Homestay is one flat nightly price for the whole party.
                restCost = (int)accommodationCost * days;
            }

            // Admission is charged per payer. Continuing the example with admission 50: 888 + 1800
            // + 150 = 2838.
            cost = traffCost + restCost + scenicAreaData.Cost * GetNeedPayPlayer();

            var temp = ChoosedPlayers.Find(o => { return o.Appellation == EnumAppellation.Wife; });
            var temp2 = ChoosedPlayers.Find(o => { return o.Appellation == EnumAppellation.Husband; });


            // A chosen Husband is checked before a Wife, and either one cuts the cost to 70%,
            // truncated, so 2838 becomes 1986. The label then names the spouse. The stored cost is
            // the reduced value, so MakeTravel charges that amount.
            if (temp2 != null)
            {

                m_CostLableTextMeshProUGUI.text = $"{CoreMain.Loc.GS("[Travel.Estimate]")}{CustomHelper.MoneyFormat<int>((int)(cost * 0.7))}元({string.Format(CoreMain.Loc.GS("[Travel.PayPartMoney]"), temp2.FullName)})";
                cost = (int)(cost * 0.7);
            }
            else if (temp != null)
            {
                m_CostLableTextMeshProUGUI.text = $"{CoreMain.Loc.GS("[Travel.Estimate]")}{CustomHelper.MoneyFormat<int>((int)(cost * 0.7))}元({string.Format(CoreMain.Loc.GS("[Travel.PayPartMoney]"), temp.FullName)})";
                cost = (int)(cost * 0.7);
            }
            else
            {
                m_CostLableTextMeshProUGUI.text = $"{CoreMain.Loc.GS("[Travel.Estimate]")}{CustomHelper.MoneyFormat<int>(cost)}元";
            }
        }

        /// <summary>
        /// 获取需要计算花费的人的个数
        /// </summary>
        /// <returns></returns>
        private int GetNeedPayPlayer()
        {
            // Starts at 1 for the self player and adds every chosen guest who is not a Son, so
            // [Wife, Son, Friend] gives 3.
            int num = 1;
            for (int i = 0; i < ChoosedPlayers.Count; i++)
            {
                if (ChoosedPlayers[i].Appellation != EnumAppellation.Son)
                    num = num + 1;
            }

            return num;
        }

        /// <summary>
        /// 去旅行
        /// </summary>
        private void GotoTravel()
        {
            //如果未触发过广告免费旅行
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.AdFreeTravel))
            {
                // Both dialog choices lead to MakeTravel. The ad option first zeroes cost for a
                // free trip, while Cancel keeps the computed cost.
                DialogFactory.Dialog(EnumDialogType.TwoOption).SetTitle(CoreMain.Loc.GS("[Travel.Titel]")).AddText("抽奖获得一次免费旅行的名额 ").AddAdOption("抽一次奖", "免费旅行", () =>
                {
                    cost = 0;
                    MakeTravel();
                }).AddOption(Constant.LocStr.Cancel, MakeTravel).Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.SFX_27_一般按钮);
            }
            else
            {
                MakeTravel();
            }


        }

        /// <summary>
        /// 产生旅行
        /// </summary>
        private async void MakeTravel()
        {
            //钱不够
            if (cost != 0 && cost > LifePlayer.SelfPlayer.Money.Value)
            {
                // When cost is nonzero and above the player's money, the trip is abandoned: a
                // notice is shown, the main canvas opened and the travel panel released a frame
                // later. Nothing is charged, and a zero cost always passes this check.
                DialogFactory.Dialog(EnumDialogType.OneOption).SetTitle(CoreMain.Loc.GS("[Travel.Titel]")).AddText(CoreMain.Loc.GS("[Travel.MoneyNotEnough]")).Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.SFX_27_一般按钮);
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);
                await UniTask.DelayFrame(1, PlayerLoopTiming.LastPostLateUpdate);
                CoreHotFix.UI.Release<TravelPanel>();
                return;

            }

            string tempStr = string.Empty;
            for (int i = 0; i < ChoosedPlayers.Count; i++)
            {
                tempStr = tempStr + ChoosedPlayers[i].FullName + ",";
            }

            // From here the trip always happens. The money change and the bill entry both use
            // -cost, so a free ad trip records zero.
            CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch);

            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.TravelKindDiff, scenicAreaData);
            // 钱数修改
            LifePlayer.SelfPlayer.MoneyModifyEvent(-cost);
            Life.CurrentLife.RecordBill(EnumBillEntry.TravelMoneyBill, -cost);

            // 影响修改
            MakeInfluence();

            //如果住了当地住宅
            if (traveAccommodationCost.Name == "当地住宅" && !Life.CurrentLife.IsBehaviorTriggered("TravelOutThisYearFree"))
            {
                // Choosing "当地住宅" records TravelOutThisYearFree with the area name, but only if it
                // has not fired yet. Every other trip, including a later local stay, triggers
                // TravelOutThisYear. MakeInfluence ran before this, so its check of
                // TravelOutThisYearFree sees only earlier trips.
                Life.CurrentLife.TriggerBehavior("TravelOutThisYearFree", scenicAreaData.Name);
            }
            else
            {
                Life.CurrentLife.TriggerBehavior("TravelOutThisYear");
            }

            // 关闭UI动画播放
            await UniTask.DelayFrame(1, PlayerLoopTiming.LastPostLateUpdate);

            CoreHotFix.UI.Release<TravelPanel>();

            // 触发旅行番外
            await App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.Travel);

            // The success dialog appears only after the travel activity events have been handled.
            DialogFactory.Dialog(EnumDialogType.OneOption).SetTitle(CoreMain.Loc.GS("[Travel.Titel]")).AddText(string.Format(CoreMain.Loc.GS("[Travel.Success]"), scenicAreaData.Name), false, true).Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.SFX_27_一般按钮);
        }

        /// <summary>
        /// 影响修改
        /// </summary>
        private void MakeInfluence()
        {
            // The multiplier depends on trip length: up to 2 days gives 1, 3 to 5 days gives 1.25,
            // and longer gives 1.5.
            double coefficient = 1;
            //倍率
            if (days <= 2)
            {
                coefficient = 1;
            }
            else if (days <= 5)
            {
                coefficient = 1.25;
            }
            else
            {
                coefficient = 1.5;
            }
            // Drops to 0.7 when an earlier trip recorded a free local stay at this same area.
            if (Life.CurrentLife.IsBehaviorTriggered("TravelOutThisYearFree") && (string)Life.CurrentLife.GetTriggerBehaviorUserData("TravelOutThisYearFree") == scenicAreaData.Name)
            {
                coefficient = 0.7;
            }

            // Each of the area, lodging and transport results is applied once when present.
            if (scenicAreaData != null && scenicAreaData.Results != null)
            {
                App.Make<Influence>().GetResult(scenicAreaData.Results);
            }

            if (traveAccommodationCost != null && traveAccommodationCost.Results != null)
            {
                App.Make<Influence>().GetResult(traveAccommodationCost.Results);
            }

            if (traveTrafficlCost != null && traveTrafficlCost.Results != null)
            {
                App.Make<Influence>().GetResult(traveTrafficlCost.Results);
            }

            if (ChoosedPlayers != null && ChoosedPlayers.Count != 0)
            {
                // cost and Count are ints, so both divisions truncate before the multiplier. Cost
                // 1986 with 3 guests gives 662, then 6, then 6 × 1.25 = 7.5, stored as 7. A free
                // trip gives 0, and the amount is capped at 25.
                int favorabilityAdd = (int)(((cost) / ChoosedPlayers.Count) / 100 * coefficient);
                if (favorabilityAdd > 25)
                {
                    favorabilityAdd = 25;
                }

                for (int i = 0; i < ChoosedPlayers.Count; i++)
                {
                    // Every chosen guest, Sons included, gets the same amount, passed as both
                    // value arguments.
                    LifeEventHelper.ModifyPropertyValueEvent(ChoosedPlayers[i], "Favorability", favorabilityAdd, favorabilityAdd);
                }
            }

        }


        #region 绑定与初始化
        /// <summary>
        /// 是否是第一次进入
        /// </summary>
        public bool isFristIn = true;
        /// <summary>
        /// Set by BindParent. OnOpen, GetPos and the button handlers all go through it, so binding
        /// must happen before the group opens.
        /// </summary>
        [SerializeField]
        private TravelPanel m_Parent;
        [SerializeField]
        private TextMeshProUGUI m_TitleLableTextMeshProUGUI;
        [SerializeField]
        private Image m_TravelAreaIconImage;
        [SerializeField]
        private Button m_GoBtnButton;
        [SerializeField]
        private Button m_CancleBtnButton;
        [SerializeField]
        private Image m_TransportationIconImage;
        [SerializeField]
        private TextMeshProUGUI m_TransportationLableTextMeshProUGUI;
        [SerializeField]
        private Image m_RestPlaceIconImage;
        [SerializeField]
        private TextMeshProUGUI m_RestPlaceLableTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_RestDaysLableTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_CostLableTextMeshProUGUI;
        /// <summary>
        /// Guest slots are instantiated under this scroll's content.
        /// </summary>
        [SerializeField]
        private ScrollRect m_InvitePeopleRootScrollRect;
        [SerializeField]
        private RectTransform m_PeopleContentRectTransform;
        [SerializeField]
        private Button m_AddInvitePeopleItemButton;

        public override void InstallField()
        {
            base.InstallField();
            // Each field is found by a fixed child path. A renamed or moved child makes Find
            // return null, and GetComponent then throws.
            m_TitleLableTextMeshProUGUI = Transform.Find("TravelPlanInvite/TitleLable").GetComponent<TextMeshProUGUI>();
            m_TravelAreaIconImage = Transform.Find("TravelPlanInvite/TravelIconBg/TravelAreaIcon").GetComponent<Image>();
            m_GoBtnButton = Transform.Find("TravelPlanInvite/GoBtn").GetComponent<Button>();
            m_CancleBtnButton = Transform.Find("TravelPlanInvite/CancleBtn").GetComponent<Button>();
            m_TransportationIconImage = Transform.Find("TravelPlanInvite/TransportationIcon").GetComponent<Image>();
            m_TransportationLableTextMeshProUGUI = Transform.Find("TravelPlanInvite/TransportationIcon/TransportationLable").GetComponent<TextMeshProUGUI>();
            m_RestPlaceIconImage = Transform.Find("TravelPlanInvite/RestPlaceIcon").GetComponent<Image>();
            m_RestPlaceLableTextMeshProUGUI = Transform.Find("TravelPlanInvite/RestPlaceIcon/RestPlaceLable").GetComponent<TextMeshProUGUI>();
            m_RestDaysLableTextMeshProUGUI = Transform.Find("TravelPlanInvite/RestDaysBg/RestDaysLable").GetComponent<TextMeshProUGUI>();
            m_CostLableTextMeshProUGUI = Transform.Find("TravelPlanInvite/CostBg/CostLable").GetComponent<TextMeshProUGUI>();
            m_InvitePeopleRootScrollRect = Transform.Find("TravelPlanInvite/InvitePeopleRoot").GetComponent<ScrollRect>();
            m_PeopleContentRectTransform = Transform.Find("TravelPlanInvite/InvitePeopleRoot/Viewport/PeopleContent").GetComponent<RectTransform>();
            m_AddInvitePeopleItemButton = Transform.Find("TravelPlanInvite/InvitePeopleRoot/Viewport/PeopleContent/AddInvitePeopleItem").GetComponent<Button>();
        }

        /// <summary>
        /// The sub-group overrides only forward to the base class.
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

        public virtual void BindParent(TravelPanel parent)
        {
            m_Parent = parent;
        }
        #endregion
    }
}
