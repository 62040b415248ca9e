/*
 * Builds a travel-invite picker that lists invitable people in three category grids (relatives,
 * family members, friends) and a separate grid for those already chosen. Candidate lists, the item
 * prefab and the shared ChoosedPlayers list all live on the parent panel's
 * m_TravelPlanInviteRootUIGroup, so BindParent must run before the group opens. Each open clears
 * every grid and rebuilds one entry per candidate, each showing a rendered 3D model. Clicking an
 * entry moves it between the chosen grid and its category grid and updates the shared list, with
 * at most three people chosen. Closing releases every model camera collected while the entries
 * were built.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Button = UnityEngine.UI.Button;
using RectTransform = UnityEngine.RectTransform;

namespace HotFixUIForm.TravelPanelNS
{
    public class ChoosePeopleUIGroup : UIGroupBase
    {
        [SerializeField]private TravelPanel m_Parent;
        
        [SerializeField]private Image m_ChoosePeopleRootImage;

        [SerializeField]private RectTransform m_ChoosedTitleRectTransform;
        
        [SerializeField]private GridLayoutGroup m_ChoosedRootGridLayoutGroup;

        [SerializeField]private RectTransform m_FamilyMembersTitleRectTransform;
        
        [SerializeField]private TextMeshProUGUI m_FamilyMembersTitleLabelTextMeshProUGUI;
        
        [SerializeField]private GridLayoutGroup m_FamilyMembersRootGridLayoutGroup;

        [SerializeField]private RectTransform m_RelativesTitleRectTransform;
        
        [SerializeField]private TextMeshProUGUI m_RelativesTitleLabelTextMeshProUGUI;
        
        [SerializeField]private GridLayoutGroup m_RelativesRootGridLayoutGroup;

        [SerializeField]private RectTransform m_FriendsTitleRectTransform;
        
        [SerializeField]private TextMeshProUGUI m_FriendsTitleLabelTextMeshProUGUI;
        
        [SerializeField]private GridLayoutGroup m_FriendsRootGridLayoutGroup;

        [SerializeField]private Button m_ConfirmPeopleButton;
        #region UIWidget Define

        /// <summary>
        /// Resolves every widget by a fixed path under this group's transform, so renaming or
        /// moving a node in the prefab hierarchy breaks the matching Find call here.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_ChoosePeopleRootImage = this.Transform.Find("ChoosePeopleRoot").GetComponent<Image>();
            this.m_ChoosedTitleRectTransform = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedTitle").GetComponent<RectTransform>();
            this.m_ChoosedRootGridLayoutGroup = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedRoot").GetComponent<GridLayoutGroup>();
            this.m_FamilyMembersTitleRectTransform = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersTitle").GetComponent<RectTransform>();
            this.m_FamilyMembersTitleLabelTextMeshProUGUI = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersTitle/FamilyMembersTitleLabel").GetComponent<TextMeshProUGUI>();
            this.m_FamilyMembersRootGridLayoutGroup = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersRoot").GetComponent<GridLayoutGroup>();
            this.m_RelativesTitleRectTransform = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesTitle").GetComponent<RectTransform>();
            this.m_RelativesTitleLabelTextMeshProUGUI = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesTitle/RelativesTitleLabel").GetComponent<TextMeshProUGUI>();
            this.m_RelativesRootGridLayoutGroup = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesRoot").GetComponent<GridLayoutGroup>();
            this.m_FriendsTitleRectTransform = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsTitle").GetComponent<RectTransform>();
            this.m_FriendsTitleLabelTextMeshProUGUI = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsTitle/FriendsTitleLabel").GetComponent<TextMeshProUGUI>();
            this.m_FriendsRootGridLayoutGroup = this.Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsRoot").GetComponent<GridLayoutGroup>();
            this.m_ConfirmPeopleButton = this.Transform.Find("ChoosePeopleRoot/ConfirmPeople").GetComponent<Button>();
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
        #endregion

        FamilyDatabase familyDatabase;
        List<EnumAppellation> relativesAppelation;
        List<EnumAppellation> familyMemberAppelation;
        List<EnumAppellation> friendAppelation;

        /// <summary>
        /// Must be called before OnOpen, because loading entries and handling clicks read the
        /// parent's invite group through m_Parent.
        /// </summary>
        public virtual void BindParent(TravelPanel parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Caches the three appellation groups that GetRoot later uses to send a deselected entry
        /// back to its category grid. Existing listeners are removed before the confirm handler is
        /// added, so a second OnInit does not close and refresh twice. Confirm closes this group
        /// first, then asks the invite group to recompute the travel cost from the chosen players.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            familyDatabase = DatabaseSet.GetDatabase<FamilyDatabase>();
            relativesAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Relative);
            familyMemberAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.FamilyMember);
            friendAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Friend);
            m_ConfirmPeopleButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmPeopleButton, () =>
            {
                Close();
                m_Parent.m_TravelPlanInviteRootUIGroup.RefreshCost();
            });
        }
        
        /// <summary>
        /// Clearing before loading stops entries from the previous open from being shown twice.
        /// Entries for players already in ChoosedPlayers reappear in the chosen grid.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ClearAll();
            LoadCanChoose();
        }

        /// <summary>
        /// Runs each camera-recycle action added by GenerateInviteItem, then drops them so the next
        /// open starts with an empty chain.
        /// </summary>
        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            recycleCamCallback?.Invoke();
            recycleCamCallback = null;
        }

        private void ClearAll()
        {
            CustomHelper.ClearChilds(m_ChoosedRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FamilyMembersRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_RelativesRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FriendsRootGridLayoutGroup.transform);
        }

        /// <summary>
        /// Each category's title shows its plain label when it has candidates, or a longer "none
        /// available here" message when its list is empty.
        /// </summary>
        private void LoadCanChoose()
        {
            GenerateEntry(m_Parent.m_TravelPlanInviteRootUIGroup.CanChooseRelatives, m_RelativesRootGridLayoutGroup.transform, m_RelativesTitleLabelTextMeshProUGUI, "亲属", "亲属 当前所在地没有可邀请的亲属");
            GenerateEntry(m_Parent.m_TravelPlanInviteRootUIGroup.CanChooseFamilyMembers, m_FamilyMembersRootGridLayoutGroup.transform, m_FamilyMembersTitleLabelTextMeshProUGUI, "家属", "家属 当前所在地没有可邀请的家属");
            GenerateEntry(m_Parent.m_TravelPlanInviteRootUIGroup.CanChooseFriends, m_FriendsRootGridLayoutGroup.transform, m_FriendsTitleLabelTextMeshProUGUI, "朋友", "朋友 当前所在地没有可邀请的朋友");
        }

        /// <summary>
        /// Entries are built in list order, but GenerateInviteItem is async, so an entry finishes
        /// setting up only after its model has loaded.
        /// </summary>
        private void GenerateEntry(List<LifePlayer> players,Transform root,TextMeshProUGUI text,string str,string noStr)
        {
            text.text = players.Count > 0 ? str : noStr;
            foreach (var i in players)
            {
                GenerateInviteItem(i,root);
            }
        }

        /// <summary>
        /// Multicast delegate that gathers one camera-recycle action per generated entry. OnClose
        /// invokes it and then clears it.
        /// </summary>
        private Action recycleCamCallback;
        /// <summary>
        /// Enforces a cap of three chosen players by checking the shared list before adding. At the
        /// cap, the click handler has already hidden the UnChecked marker, so this turns it back
        /// on, shows a dialog and leaves the entry where it is. Example: with 3 players chosen, a
        /// fourth click leaves the count at 3.
        /// </summary>
        private void AddPlayer(LifePlayer player, Transform target)
        {
            Debug.Log($"添加玩家{player.FullName}");
            if (m_Parent.m_TravelPlanInviteRootUIGroup.ChoosedPlayers.Count >= 3)
            {
                target.Find("UnChecked").gameObject.SetActive(true);
                DialogFactory
                    .Dialog()
                    .SetTitle("旅行")
                    .AddText("无法邀请更多亲朋好友旅行了")
                    .AddOption(Constant.LocStr.OK)
                    .Show();
                return;
            }
            // The entry is moved to the chosen grid before the player is added to the shared list,
            // so the visual state and the list change together.
            target.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            m_Parent.m_TravelPlanInviteRootUIGroup.ShowChoosedPeople(player, true);
            m_Parent.m_TravelPlanInviteRootUIGroup.ChoosedPlayers.Add(player);
        }

        /// <summary>
        /// Moves the entry back to the category grid given by its appellation, so GetRoot throws if
        /// the player fits none of the three groups.
        /// </summary>
        private void RemovePlayer(LifePlayer player, Transform target)
        {
            Debug.Log($"移除玩家{player.FullName}");
            target.SetParent(GetRoot(player));
            m_Parent.m_TravelPlanInviteRootUIGroup.ShowChoosedPeople(player, false);
            m_Parent.m_TravelPlanInviteRootUIGroup.ChoosedPlayers.Remove(player);
        }

        /// <summary>
        /// Groups are checked in a fixed order (relatives, then family members, then friends), so
        /// an appellation that appears in more than one group goes to the first match.
        /// </summary>
        private Transform GetRoot(LifePlayer player)
        {
            if (relativesAppelation.Contains(player.Appellation))
            {
                return m_RelativesRootGridLayoutGroup.transform;
            }
            
            if (familyMemberAppelation.Contains(player.Appellation))
            {
                return m_FamilyMembersRootGridLayoutGroup.transform;
            }
            
            if (friendAppelation.Contains(player.Appellation))
            {
                return m_FriendsRootGridLayoutGroup.transform;
            }
            throw new Exception($"亲属家属朋友的关系模组不包含{player.Appellation}");
        }

        /// <summary>
        /// Instantiates the invite prefab under the category root and waits for the player's UI
        /// model before wiring the render texture. The remaining setup only runs once that await
        /// completes.
        /// </summary>
        private async void GenerateInviteItem(LifePlayer player,Transform root)
        {
            Transform ins = Instantiate(m_Parent.m_TravelPlanInviteRootUIGroup.invitePeopleItem,root).transform;
            ModelData modelData = await ModelFactory.GetUIModel(player,null);
            CustomHelper.SetCameraRT(modelData,EnumPlayerModelCamera.UI1,ins.Find("RawImage").GetComponent<RawImage>());
            if (player.Appellation == EnumAppellation.Friend||player.Appellation == EnumAppellation.BestFriend)
            {
                ins.Find("Checked").gameObject.SetActive(true);
            }
            // Each entry adds its own recycle action, so the number of cameras released on close
            // equals the number of entries that reached this line.
            recycleCamCallback += () =>
            {
                modelData.RecycleCamera(EnumPlayerModelCamera.UI1);
            };
            ins.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
            GameObject unChecked = ins.Find("UnChecked").gameObject;
            // An entry whose player is already chosen starts without the UnChecked marker and is
            // moved straight into the chosen grid, so reopening keeps earlier choices.
            bool isChoosed = m_Parent.m_TravelPlanInviteRootUIGroup.ChoosedPlayers.Contains(player);
            unChecked.gameObject.SetActive(!isChoosed);
            if (isChoosed)
            {
                ins.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            }
            Button button = ins.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(button, () =>
            {
                // The UnChecked marker doubles as the selection state: active means not chosen. c
                // is true when the entry was chosen, so the click re-shows the marker and removes
                // the player. Otherwise the marker is hidden and AddPlayer runs, which may turn
                // the marker back on if the cap is reached.
                bool c = !ins.Find("UnChecked").gameObject.activeSelf;
                unChecked.SetActive(c);
                if (c)
                {
                    RemovePlayer(player,ins);
                }
                else
                {
                    AddPlayer(player,ins);
                }
            });
        }
    }
}
