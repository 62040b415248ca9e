/*
 * Lets the player pick guests for the bar order panel from three candidate lists that the parent
 * panel supplies: relatives, family members and friends. On open, every grid is cleared and one
 * item is built per candidate, each with a rendered model, a name and an UnChecked marker that is
 * hidden while the person is chosen. Clicking an item moves it between its category grid and the
 * chosen grid, and keeps the parent's ChoosedPlayers list and display in step; adding is refused
 * once one guest is chosen. BindParent must run before opening, and each item registers a camera
 * release that OnClose runs.
 */
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using SecondLife.Model3D;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static SecondLife.Data.Life;
using SecondLife.API;
using SecondLife.Data;
using TMPro;

namespace HotFixUIForm.BarOrderPanelNS
{
    /// <summary>
    /// 子组  类型：ChoosePeopleUIGroup
    /// </summary>    
    public class ChoosePeopleUIGroup : UIGroupBase
    {
        [SerializeField] private BarOrderPanel                      m_Parent;

        #region 组件变量
        [SerializeField] private RectTransform                      m_ChoosePeopleRootRectTransform;
        [SerializeField] private TextMeshProUGUI                    m_GuestTitleTextMeshProUGUI;
        [SerializeField] private RectTransform                      m_ChoosedTitleRectTransform;
        [SerializeField] private GridLayoutGroup                    m_ChoosedRootGridLayoutGroup;
        [SerializeField] private RectTransform                      m_FamilyMembersTitleRectTransform;
        [SerializeField] private GridLayoutGroup                    m_FamilyMembersRootGridLayoutGroup;
        [SerializeField] private RectTransform                      m_RelativesTitleRectTransform;
        [SerializeField] private GridLayoutGroup                    m_RelativesRootGridLayoutGroup;
        [SerializeField] private RectTransform                      m_FriendsTitleRectTransform;
        [SerializeField] private GridLayoutGroup                    m_FriendsRootGridLayoutGroup;
        [SerializeField] private Button                             m_ConfirmPeopleButton;
        #endregion

        #region 业务变量
        /// <summary>
        /// Read once in OnInit. The three appellation groups below come from it, and GetRoot uses
        /// them to decide which grid a deselected person returns to.
        /// </summary>
        private FamilyDatabase                                      familyDatabase;
        private List<EnumAppellation>                               relativesAppelation;
        private List<EnumAppellation>                               familyMemberAppelation;
        private List<EnumAppellation>                               friendAppelation;
        /// <summary>
        /// Multicast delegate that gains one camera release per generated item; OnClose invokes it
        /// and then drops it.
        /// </summary>
        private Action                                              recycleCamCallback;

        /// <summary>
        /// Localized title used by the limit dialog in AddPlayer.
        /// </summary>
        private string                                              PanelDialogTitle 
        {
            get 
            {
                return CoreMain.Loc.GS("[BookStoreCoffeeBar]");
            }
        }
        #endregion


        /// <summary>
        /// 初始化组件
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_ChoosePeopleRootRectTransform     = Transform.Find("ChoosePeopleRoot").GetComponent<RectTransform>();
            m_GuestTitleTextMeshProUGUI         = Transform.Find("ChoosePeopleRoot/GuestTitleBg/GuestTitle").GetComponent<TextMeshProUGUI>();
            m_ChoosedTitleRectTransform         = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedTitle").GetComponent<RectTransform>();
            m_ChoosedRootGridLayoutGroup        = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedRoot").GetComponent<GridLayoutGroup>();
            m_FamilyMembersTitleRectTransform   = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersTitle").GetComponent<RectTransform>();
            m_FamilyMembersRootGridLayoutGroup  = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersRoot").GetComponent<GridLayoutGroup>();
            m_RelativesTitleRectTransform       = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesTitle").GetComponent<RectTransform>();
            m_RelativesRootGridLayoutGroup      = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesRoot").GetComponent<GridLayoutGroup>();
            m_FriendsTitleRectTransform         = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsTitle").GetComponent<RectTransform>();
            m_FriendsRootGridLayoutGroup        = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsRoot").GetComponent<GridLayoutGroup>();
            m_ConfirmPeopleButton               = Transform.Find("ChoosePeopleRoot/ConfirmPeople").GetComponent<Button>();
        }

        /// <summary>
        /// 初始化动态列表子Item
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// 更新子Item界面
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        /// <summary>
        /// 打开子组
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        /// <summary>
        /// 隐藏子组
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        /// <summary>
        /// 关联Parent面板
        /// </summary>
        public virtual void BindParent(BarOrderPanel parent)
        {
            m_Parent = parent;
        }

        /// <summary>
        /// Loads the appellation groups and wires the confirm button. The button only closes the
        /// group, because each pick is written into the parent's ChoosedPlayers as soon as it is
        /// made. RemoveAllListeners keeps a repeated OnInit from stacking close handlers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            familyDatabase              = DatabaseSet.GetDatabase<FamilyDatabase>();
            relativesAppelation         = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Relative);
            familyMemberAppelation      = familyDatabase.GetAppellationGroupByName(Constant.LocStr.FamilyMember);
            friendAppelation            = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Friend);
            
            m_ConfirmPeopleButton.onClick.RemoveAllListeners();
            m_ConfirmPeopleButton.AddListenerWithAudio(()=> 
            {
                Close(null, null);
            });
        }

        /// <summary>
        /// Clearing first matters, because without it each reopen would add a second copy of every
        /// item. People already chosen are rebuilt too, and GenerateInviteItem places them back
        /// into the chosen grid.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ClearAll();
            LoadCanChoose();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Releases each model camera taken by the items of this opening, then clears the
            // delegate so the next opening does not release them again.
            recycleCamCallback?.Invoke();
            recycleCamCallback          = null;
        }

        private void ClearAll() 
        {
            // The chosen grid is emptied along with the category grids, since items for chosen
            // people are recreated on each open.
            CustomHelper.ClearChilds(m_ChoosedRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FamilyMembersRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_RelativesRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FriendsRootGridLayoutGroup.transform);
        }

        /// <summary>
        /// GenerateInviteItem is async void, so these calls return before the models are loaded,
        /// and the items finish in whatever order their models arrive.
        /// </summary>
        private void LoadCanChoose() 
        {
            #region 初始化
            foreach (LifePlayer playerData in m_Parent.CanChooseRelatives)
            {
                GenerateInviteItem(playerData, m_RelativesRootGridLayoutGroup.transform);
            }
            foreach (LifePlayer playerData in m_Parent.CanChooseFamilyMembers)
            {
                GenerateInviteItem(playerData, m_FamilyMembersRootGridLayoutGroup.transform);
            }
            foreach (LifePlayer playerData in m_Parent.CanChooseFriends)
            {
                GenerateInviteItem(playerData, m_FriendsRootGridLayoutGroup.transform);
            }
            #endregion
        }

        /// <summary>
        /// Called from an item's click handler after that handler has already hidden the item's
        /// UnChecked marker.
        /// </summary>
        private void AddPlayer(LifePlayer player, Transform target) 
        {
            Debug.Log($"添加玩家{player.FullName}");
            // Only one guest can be chosen. With one already in ChoosedPlayers, a second add shows
            // the marker again, leaves the item in its grid and opens a dialog instead.
            if (m_Parent.ChoosedPlayers.Count >= 1)
            {
                target.Find("UnChecked").gameObject.SetActive(true);
                DialogFactory.Dialog()
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Bar.MaxInvite]"))
                    .AddOption(Constant.LocStr.OK, null)
                    .Show();
                return;
            }
            // The item is moved under the chosen grid so that grid lays it out. The parent is told
            // to show the person before the person is added to its list.
            target.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            m_Parent.ShowChoosedPeople(player, true);
            m_Parent.ChoosedPlayers.Add(player);
        }

        private void RemovePlayer(LifePlayer player, Transform target) 
        {
            Debug.Log($"移除玩家{player.FullName}");
            // No limit check is needed on removal; the item goes back under the grid that matches
            // the person's appellation.
            target.SetParent(GetRoot(player));
            m_Parent.ShowChoosedPeople(player, false);
            m_Parent.ChoosedPlayers.Remove(player);
        }

        /// <summary>
        /// Checks relatives first, then family members, then friends, so an appellation found in
        /// more than one group goes to the first match. An appellation found in none throws, and
        /// the removal does not finish.
        /// </summary>
        private Transform GetRoot(LifePlayer player) 
        {
            if (relativesAppelation.Contains(player.Appellation))
            {
                return m_RelativesRootGridLayoutGroup.transform;
            }
            else if (familyMemberAppelation.Contains(player.Appellation))
            {
                return m_FamilyMembersRootGridLayoutGroup.transform;
            }
            else if (friendAppelation.Contains(player.Appellation))
            {
                return m_FriendsRootGridLayoutGroup.transform;
            }
            else
            {
                throw new Exception($"亲属家属朋友的关系模组不包含{player.Appellation}");
            }
        }

        private async void GenerateInviteItem(LifePlayer player, Transform root) 
        {
            // Only the instantiation happens before the await. The name, the marker state and the
            // click listener are set after the model loads, so until then the item shows no name
            // and does nothing when clicked.
            var inviteItemIns = UnityEngine.Object.Instantiate(m_Parent.invitePeopleItem, root).transform;

            ModelData m_PlayerModelData = await ModelFactory.GetUIModel(player);
            CustomHelper.SetCameraRT(m_PlayerModelData, EnumPlayerModelCamera.Main, inviteItemIns.Find("RawImage").GetComponent<RawImage>());

            // People with the OtherPlayer or Lover appellation also show the Checked object.
            if (player.Appellation == EnumAppellation.OtherPlayer || player.Appellation == EnumAppellation.Lover)
            {
                inviteItemIns.Find("Checked").gameObject.SetActive(true);
            }

            // The lambda captures this item's model data, so closing releases the Main camera of
            // each model loaded during this opening.
            recycleCamCallback += () =>
            {
                m_PlayerModelData?.RecycleCamera(EnumPlayerModelCamera.Main);
            };

            inviteItemIns.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;

            var unCheckedGo = inviteItemIns.Find("UnChecked").gameObject;
            // A person already in ChoosedPlayers, for example from an earlier opening, starts in
            // the chosen grid with the marker hidden.
            var choosed = m_Parent.ChoosedPlayers.Contains(player);
            unCheckedGo.gameObject.SetActive(!choosed);
            if (choosed) 
            {
                inviteItemIns.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            }

            var itemButton = inviteItemIns.GetComponent<Button>();
            itemButton.onClick.RemoveAllListeners();
            itemButton.AddListenerWithAudio(() => 
            {
                // isAdd is true when the marker is hidden, meaning the person is currently chosen,
                // so a true value leads to RemovePlayer.
                var isAdd                   = !inviteItemIns.Find("UnChecked").gameObject.activeSelf;
                // The marker is toggled before the checks below. An add that is refused shows it
                // again.
                unCheckedGo.SetActive(isAdd);
                
                if (isAdd)
                {
                    RemovePlayer(player, inviteItemIns);
                }
                else
                {
                    // The behavior key joins the OutBar activity type with the person's full name.
                    // If that behavior has been triggered, the invite is refused with an error
                    // dialog that fills in the name and a pronoun taken from the gender.
                    if (CurrentLife.IsBehaviorTriggered($"{EnumActivitiesType.OutBar}{player.FullName}"))
                    {
                        unCheckedGo.SetActive(true);
                        DialogFactory.Dialog(EnumDialogType.Error)
                            .SetTitle(Constant.LocStr.Bar)
                            .AddText(string.Format(CoreMain.Loc.GS("[Bar.InviteOut]"), player.FullName, player.Gender.GetThirdStr()))
                            .Show();
                        return;
                    }
                    AddPlayer(player, inviteItemIns);
                }
            });
        }

    }
}
