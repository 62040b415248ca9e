/*
 * Lets the player pick which relatives, family members and friends join them at a chosen movie,
 * then charges for the tickets and applies the outing's effects. Each time it opens, OnOpen
 * receives the movie, empties the chosen list shared with the parent CinemaPanel, and builds one
 * clickable item per candidate from the parent's three candidate lists. Clicking an item moves it
 * between its section grid and the chosen grid, and updates the shown cost and whether the confirm
 * button is enabled. Confirming checks money, charges price × (chosen + 1), records the bill and
 * triggers favorability, preference-unlock and achievement updates. Closing recycles every model
 * camera the items set up.
 */
using System;
using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeMarket;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Button = UnityEngine.UI.Button;

namespace HotFixUIForm.CinemaPanelNS
{
    public class ChoosePeopleUIGroup : UIGroupBase
    {
        #region XILUtils自动生成代码，请勿手动编辑
        [SerializeField] private CinemaPanel m_Parent;
        [SerializeField] private UnityEngine.UI.Image m_ChoosePeopleRootImage;
        [SerializeField] private TMPro.TextMeshProUGUI m_tpReqTextMeshProUGUI;
        [SerializeField] private TMPro.TextMeshProUGUI m_tpCostMoneyTextMeshProUGUI;
        [SerializeField] private RectTransform m_ChoosedTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_ChoosedRootGridLayoutGroup;
        [SerializeField] private GridLayoutGroup m_FamilyMembersRootGridLayoutGroup;
        [SerializeField] private RectTransform m_FamilyMembersTitleRectTransform;
        [SerializeField] private RectTransform m_RelativesTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_RelativesRootGridLayoutGroup;
        [SerializeField] private RectTransform m_FriendsTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_FriendsRootGridLayoutGroup;
        [SerializeField] private UnityEngine.UI.Button m_ConfirmPeopleButton;
        private UnityEngine.UI.Button m_CanclePeopleButton;

        /// <summary>
        /// Looks up every widget by hierarchy path, so renaming or moving a node in the prefab
        /// breaks the lookup. m_CanclePeopleButton is not serialized and is only set here, and
        /// OnInit needs it to be assigned.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoosePeopleRootImage =
                Transform.Find("ChoosePeopleRoot").GetComponent<UnityEngine.UI.Image>();
            m_tpReqTextMeshProUGUI =
                Transform.Find("ChoosePeopleRoot/GuestTitle/tpReq").GetComponent<TMPro.TextMeshProUGUI>();
            m_tpCostMoneyTextMeshProUGUI =
                Transform.Find("ChoosePeopleRoot/GuestTitle/tpCostMoney").GetComponent<TMPro.TextMeshProUGUI>();
            m_ChoosedTitleRectTransform =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedTitle")
                    .GetComponent<RectTransform>();
            m_ChoosedRootGridLayoutGroup =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedRoot")
                    .GetComponent<GridLayoutGroup>();
            m_FamilyMembersRootGridLayoutGroup = Transform
                .Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersRoot")
                .GetComponent<GridLayoutGroup>();
            m_FamilyMembersTitleRectTransform =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersTitle")
                    .GetComponent<RectTransform>();
            m_RelativesTitleRectTransform =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesTitle")
                    .GetComponent<RectTransform>();
            m_RelativesRootGridLayoutGroup =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesRoot")
                    .GetComponent<GridLayoutGroup>();
            m_FriendsTitleRectTransform =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsTitle")
                    .GetComponent<RectTransform>();
            m_FriendsRootGridLayoutGroup =
                Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsRoot")
                    .GetComponent<GridLayoutGroup>();
            m_ConfirmPeopleButton =
                Transform.Find("ChoosePeopleRoot/ConfirmPeople").GetComponent<UnityEngine.UI.Button>();
            m_CanclePeopleButton =
                Transform.Find("ChoosePeopleRoot/CanclePeople").GetComponent<UnityEngine.UI.Button>();
        }

        /// <summary>
        /// These lifecycle overrides only forward to the base class.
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

        public virtual void BindParent(CinemaPanel parent)
        {
            m_Parent = parent;
        }
        #endregion

        #region 这是脚本自动生成的代码
        /// <summary>
        /// The three appellation groups below are read once in OnInit. GetRoot uses them to send a
        /// deselected item back to the right section.
        /// </summary>
        private FamilyDatabase familyDatabase;
        private List<EnumAppellation> relativesAppelation;
        private List<EnumAppellation> familyMemberAppelation;
        private List<EnumAppellation> friendAppelation;
        private Action recycleCamCallback;
        /// <summary>
        /// Ticket total shared by UpdateCost, the confirm handler and RefreshConfirmBtn. It counts
        /// the self player as one seat.
        /// </summary>
        private int costMoney;
        private TMPro.TextMeshProUGUI btnName;
        /// <summary>
        /// Set from OnOpen's userData; every cost and tag lookup reads it.
        /// </summary>
        private Movie movieData;
        
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            familyDatabase = DatabaseSet.GetDatabase<FamilyDatabase>();
            relativesAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Relative);
            familyMemberAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.FamilyMember);
            friendAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Friend);
            //初始化按钮
            m_CanclePeopleButton.AddListenerWithAudio(() =>
            {
                Close();
                UpdateCost();
            }, false);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // A direct cast, so opening with anything other than a Movie throws
            // InvalidCastException.
            movieData = (Movie)userData;
            // The chosen list is emptied before UpdateCost runs, so the first cost shown is for
            // one seat only. For a region price of 50 it shows 50.
            ClearAll();
            UpdateCost();
            m_Parent.RefreshPlayersData();
            m_tpReqTextMeshProUGUI.text = CoreMain.Loc.GS("[WatchCinema.Wacth]")+movieData.Name;
            //初始化按钮
            m_ConfirmPeopleButton.onClick.RemoveAllListeners();
            m_ConfirmPeopleButton.AddListenerWithAudio(() =>
            {
                Close();
                UpdateCost();
                // The price is recomputed here. For example, a price of 50 with 2 chosen players
                // gives 50 × 3 = 150. If that is more than the player's money, only the shortage
                // dialog is shown and nothing is charged.
                costMoney = (int)movieData.MoviePrice.GetRegionPrice()* (m_Parent.ChoosedPlayers.Count+1);
                if (costMoney>LifePlayer.SelfPlayer.Money.Value)
                {
                    DialogFactory.Dialog(EnumDialogType.One, EnumDialogStyle.Normal, EnumActivitiesType.Cinema, EnumAnimType.Happy).SetTitle(m_Parent.WatchCinemaTitle).AddText(CoreMain.Loc.GS("[WatchCinema.MoneyNotEnough]")).Show();
                    return;
                }
                string tempString = string.Empty;
                m_tpReqTextMeshProUGUI.text = CoreMain.Loc.GS("[WatchCinema.Wacth]")+movieData.Name;
                var dialog = DialogFactory.Dialog(EnumDialogType.One, EnumDialogStyle.Normal, EnumActivitiesType.Cinema,EnumAnimType.Happy)
                    .SetTitle(m_Parent.WatchCinemaTitle);
                for (int i = 0; i < m_Parent.ChoosedPlayers.Count; i++)
                {
                    // Each name gets a trailing comma. The count checks below pick one format for
                    // going alone and another for going with named guests.
                    tempString += m_Parent.ChoosedPlayers[i].FullName + ",";
                }

                if (m_Parent.ChoosedPlayers.Count==0)
                {
                    tempString = string.Format(CoreMain.Loc.GS("[ChoosePeopleUIGroup.OneWatchMovieT]"), movieData.Name);
                }
                else
                {
                    tempString = string.Format(CoreMain.Loc.GS("[WatchCinema.WatchedDesC]"), tempString, movieData.Name);
                }
                
                dialog.AddText(tempString);
                //修改自身幸福度事件,检测电影幸福度
                if (!m_Parent.MakeCinemaDoubleHappiness(dialog))
                {
                    dialog.Show();
                }
                var CostMoney = costMoney;
                // The money change and the bill entry use the same negated total, so the balance
                // and the bill record stay in step.
                LifePlayer.SelfPlayer.MoneyModifyEvent(-CostMoney);
                Life.CurrentLife.RecordBill(EnumBillEntry.WatchMovie, -CostMoney);
                //触发看电影行为
                Life.CurrentLife.TriggerBehavior("MovieBtn"+movieData.Name);
                MakeInfluence();
                UnlockPreference();
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.WatchMovieEvent, 1);
            }, false);
            // Items are built after ClearAll, so isChoosed in GenerateInviteItem is false for
            // every item on a fresh open.
            LoadCanChoose();
            RefreshConfirmBtn();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            recycleCamCallback?.Invoke();
            recycleCamCallback = null;
        }

        //刷新确认按钮的状态
        private void RefreshConfirmBtn()
        {
            // Compares against the current costMoney, so callers run UpdateCost first.
            m_ConfirmPeopleButton.interactable = LifePlayer.SelfPlayer.Money.Value >= costMoney;
        }

        //清除所有选中的玩家
        private void ClearAll()
        {
            //清空已选的人
            CustomHelper.ClearChilds(m_ChoosedRootGridLayoutGroup.transform);
            //清空其他人
            CustomHelper.ClearChilds(m_FamilyMembersRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_RelativesRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FriendsRootGridLayoutGroup.transform);
            m_Parent.ChoosedPlayers.Clear();
        }

        //加载可以选择的人
        private void LoadCanChoose()
        {
            // GenerateInviteItem is async, so an item's model, name and click handler may be
            // filled in after this loop returns.
            foreach (var lifePlayer in m_Parent.CanChooseRelatives)
            {
                GenerateInviteItem(lifePlayer, m_RelativesRootGridLayoutGroup.transform);
            }

            foreach (var lifePlayer in m_Parent.CanChooseFamilyMembers)
            {
                GenerateInviteItem(lifePlayer, m_FamilyMembersRootGridLayoutGroup.transform);
            }

            foreach (var lifePlayer in m_Parent.CanChooseFriends)
            {
                GenerateInviteItem(lifePlayer, m_FriendsRootGridLayoutGroup.transform);
            }
        }
        private void UpdateCost()
        {
            // Price × seats, where seats = chosen guests + 1 for the self player. The result is
            // cast to int before it is formatted for display.
            costMoney = (int)movieData.MoviePrice.GetRegionPrice()* (m_Parent.ChoosedPlayers.Count+1);
            m_tpCostMoneyTextMeshProUGUI.text =
                string.Format(CoreMain.Loc.GS("[WatchCinema.Cost]"), CustomHelper.MoneyFormat(costMoney));
        }

        private void AddPlayer(LifePlayer player, Transform target)
        {
            Debug.Log("添加玩家" + player.FullName);
            // Reparenting the item moves it into the chosen grid. The list is then updated and the
            // cost and button state are refreshed.
            target.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            m_Parent.ChoosedPlayers.Add(player);
            UpdateCost();
            RefreshConfirmBtn();
        }

        private void RemovePlayer(LifePlayer player, Transform target)
        {
            Debug.Log("移除玩家" + player.FullName);
            // GetRoot returns the item to the section that matches the player's appellation.
            // List.Remove drops only the first matching entry.
            target.SetParent(GetRoot(player));
            m_Parent.ChoosedPlayers.Remove(player);
            UpdateCost();
            RefreshConfirmBtn();
        }

        private Transform GetRoot(LifePlayer player)
        {
            // The groups are checked in order: relatives, family members, friends. The first group
            // that contains the appellation decides the section. If none contains it, an exception
            // is thrown.
            if (relativesAppelation.Contains(player.Appellation))
                return m_RelativesRootGridLayoutGroup.transform;
            if (familyMemberAppelation.Contains(player.Appellation))
                return m_FamilyMembersRootGridLayoutGroup.transform;
            if (friendAppelation.Contains(player.Appellation))
                return m_FriendsRootGridLayoutGroup.transform;

            throw new Exception($"亲属家属朋友的关系模组不包含{player.Appellation}");
        }

        //生成玩家item
        private async void GenerateInviteItem(LifePlayer player, Transform root)
        {
            // The item is created in its section right away. The rest of its setup waits for the
            // player's UI model to load.
            var ins = Instantiate(m_Parent.invitePeopleItem, root).transform;
            var modelData=await ModelFactory.GetUIModel(player);
            // Renders the player's model into the item's RawImage. The matching RecycleCamera call
            // is added to recycleCamCallback, and OnClose runs all of them together.
            modelData.SetCameraRT(EnumPlayerModelCamera.Default, ins.Find("RawImage").GetComponent<RawImage>());
            // Husband and Wife items show the "Checked" child. This does not add them to
            // ChoosedPlayers.
            if (player.Appellation == EnumAppellation.Husband || player.Appellation == EnumAppellation.Wife)
                ins.Find("Checked").gameObject.SetActive(true);
            recycleCamCallback += () => { modelData.RecycleCamera(EnumPlayerModelCamera.Default); };
            ins.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text = player.FullName;

            var unChecked = ins.Find("UnChecked").gameObject;
            var isChoosed = m_Parent.ChoosedPlayers.Contains(player);
            // The visible "UnChecked" child marks an item as not chosen. This is read again on
            // every click to decide the toggle direction.
            unChecked.gameObject.SetActive(!isChoosed);
            if (isChoosed)
                ins.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            var btn = ins.GetComponent<UnityEngine.UI.Button>();
            btn.onClick.RemoveAllListeners();
            btn.AddListenerWithAudio(() =>
            {
                // If "UnChecked" is hidden, the item is chosen, so check is true. "UnChecked" is
                // then shown and the player is removed. Otherwise the player is added.
                var check = !ins.Find("UnChecked").gameObject.activeSelf;
                unChecked.SetActive(check);
                if (check)
                    RemovePlayer(player, ins);
                else
                    AddPlayer(player, ins);
            }, false);
        }
        private void MakeInfluence()
        {
            //影响力
            m_Parent.ChoosedPlayers.ForEach(x =>
            {
                // Applies a "Favorability" change to each invited player. The chosen list is kept
                // after confirming, so this and UnlockPreference both see it.
                LifeEventHelper.ModifyPropertyValueEvent(x, "Favorability",15,15,-1,-1);
            });
        }
        //解锁偏好
        private void UnlockPreference()
        {
            if (m_Parent.ChoosedPlayers == null || movieData==null)
            {
                return;
            }
            //已邀请的玩家偏好上的tag可以解锁
            var choosendPlayers = m_Parent.ChoosedPlayers;
            for (var i = 0; i < choosendPlayers.Count; i++)
            {
                if (choosendPlayers[i]!=null)
                {
                    // A preference is unlocked only for a movie tag that is in the self player's
                    // preferences list for that invited player. Null players and null tags are
                    // skipped.
                    var prefenrenceslist = LifePlayer.SelfPlayer.GetPreferencesList(choosendPlayers[i]);
                    for (int j = 0; j < movieData.MovieTags.Count; j++)
                    {
                        if (movieData.MovieTags[j] != null)
                        {
                            if (prefenrenceslist.Contains(movieData.MovieTags[j]))
                            {
                                LifeEventHelper.PreferenceUnlockModifyEvent(
                                    choosendPlayers[i],
                                    movieData.MovieTags[j],
                                    true);
                            }
                        }
                    }
                }
            }
        }

        
        
        #endregion
    }
}
