/*
 * Builds the invite picker for the coffee bar order panel. On each opening it empties four grids
 * and fills the relatives, family members and friends grids with one item per candidate taken from
 * the parent panel. Clicking an item moves it between its section grid and the chosen grid, and
 * keeps the parent's ChoosedPlayers list and ShowChoosedPeople display in step, with at most three
 * players chosen. Each item's portrait is a UI model rendered into a RawImage. The camera it uses
 * is recycled through a callback chain that OnClose runs and then resets.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static UnityExtension.UnityExtensions;

namespace HotFixUIForm.CoffeeBarOrderPanelNS
{
    /// <summary>
    /// UIGroup列表模版类
    /// </summary>
    public class ChoosePeopleUIGroup : UIGroupBase
    {
        #region Binder

        /// <summary>
        /// Owner panel, set through BindParent or by serialization; supplies the candidate lists,
        /// the item prefab and the shared ChoosedPlayers list that this group reads and changes.
        /// </summary>
        [SerializeField] private CoffeeBarOrderPanel m_Parent;
        //生成代码-脚本绑定组件
        [SerializeField] private UnityEngine.UI.Image m_ChoosePeopleRootImage;
        [SerializeField] private RectTransform m_ChoosedTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_ChoosedRootGridLayoutGroup;
        [SerializeField] private RectTransform m_FamilyMembersTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_FamilyMembersRootGridLayoutGroup;
        [SerializeField] private RectTransform m_RelativesTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_RelativesRootGridLayoutGroup;
        [SerializeField] private RectTransform m_FriendsTitleRectTransform;
        [SerializeField] private GridLayoutGroup m_FriendsRootGridLayoutGroup;
        [SerializeField] private Button m_ConfirmPeopleButton;

        #endregion Binder

        #region 属性

        /// <summary>
        /// Localized title for the over-limit dialog shown by AddPlayer.
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[BookStoreCoffeeBar]");

        #endregion

        #region Base

        FamilyDatabase familyDatabase;

        /// <summary>
        /// Appellation groups loaded once in OnInit; GetRoot uses them to decide which section grid
        /// a deselected player goes back to.
        /// </summary>
        List<EnumAppellation> relativesAppelation;
        List<EnumAppellation> familyMemberAppelation;
        List<EnumAppellation> friendAppelation;

        /// <summary>
        /// Multicast delegate that gains one camera-recycling handler per generated item; OnClose
        /// invokes all of them and sets it to null, so the next opening starts with an empty chain.
        /// </summary>
        Action recycleCamCallback;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            familyDatabase = DatabaseSet.GetDatabase<FamilyDatabase>();
            relativesAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Relative);
            familyMemberAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.FamilyMember);
            friendAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Friend);

            // Removing listeners first keeps a repeated OnInit from stacking more than one close
            // handler on the confirm button.
            m_ConfirmPeopleButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmPeopleButton, () =>
            {
                Close();
            });
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The grids are filled again on each opening, so clearing before loading stops items
            // from an earlier opening from staying next to the new ones.
            ClearAll();
            LoadCanChoose();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            recycleCamCallback?.Invoke();
            recycleCamCallback = null;
        }

        private void ClearAll()
        {
            // The chosen grid is emptied too, because GenerateInviteItem moves already-chosen
            // players back into it.
            CustomHelper.ClearChilds(m_ChoosedRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FamilyMembersRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_RelativesRootGridLayoutGroup.transform);
            CustomHelper.ClearChilds(m_FriendsRootGridLayoutGroup.transform);
        }

        /// <summary>
        /// GenerateInviteItem is async void, so the loops do not wait: each item is created under
        /// its grid at once but is only finished after its model loads.
        /// </summary>
        private void LoadCanChoose()
        {
            foreach (var ele in m_Parent.CanChooseRelatives)
            {
                GenerateInviteItem(ele, m_RelativesRootGridLayoutGroup.transform);
            }

            foreach (var ele in m_Parent.CanChooseFamilyMembers)
            {
                GenerateInviteItem(ele, m_FamilyMembersRootGridLayoutGroup.transform);
            }

            foreach (var ele in m_Parent.CanChooseFriends)
            {
                GenerateInviteItem(ele, m_FriendsRootGridLayoutGroup.transform);

            }

        }

        private void AddPlayer(LifePlayer player, Transform target)
        {
            Debug.Log("添加玩家" + player.FullName);
            // Limit of three chosen players. On a fourth click the button handler has already
            // hidden UnChecked, so it is shown again here to keep the item looking unselected, and
            // the item stays in its section grid.
            if (m_Parent.ChoosedPlayers.Count >= 3)
            {
                target.Find("UnChecked").gameObject.SetActive(true);
                DialogFactory.Dialog().SetTitle(PanelDialogTitle).
                AddText(CoreMain.Loc.GS("[CoffeeBar.MaxInvite]")).
                AddOption(Constant.LocStr.OK, null).Show();
                return;
            }
            // Moving the item under the chosen grid is what shows it as chosen; the parent is
            // notified before the player is added to ChoosedPlayers.
            target.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            m_Parent.ShowChoosedPeople(player, true);
            m_Parent.ChoosedPlayers.Add(player);
        }
        private void RemovePlayer(LifePlayer player, Transform target)
        {
            Debug.Log("移除玩家" + player.FullName);
            // The item returns to the grid picked by appellation, not to the grid it was last in.
            target.SetParent(GetRoot(player));
            m_Parent.ShowChoosedPeople(player, false);
            m_Parent.ChoosedPlayers.Remove(player);
        }

        /// <summary>
        /// Checks relatives first, then family members, then friends, so an appellation that is in
        /// more than one group goes to the first match; an appellation in none of them throws.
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

            // The item is instantiated before the first await, so items are created in
            // candidate-list order even though their models finish loading later.
            Transform ins = Instantiate(m_Parent.invitePeopleItem, root).transform;

            // Everything after this await runs once the model is ready, which may be after other
            // items have already been created.
            var model = await SecondLife.Game.LifeModel.ModelFactory.GetUIModel(player);
            CustomHelper.SetCameraRT(model, EnumPlayerModelCamera.Default, ins.Find("RawImage").GetComponent<RawImage>());
            // Players with either of these two appellations get their Checked marker shown.
            if (player.Appellation == EnumAppellation.未婚未育||player.Appellation==EnumAppellation.未婚有育)
            {
                 ins.Find("Checked").gameObject.SetActive(true);
            }
            // Each item adds its own handler, so closing recycles the Default camera of every
            // model loaded so far.
            recycleCamCallback += () =>
            {
                model.RecycleCamera(EnumPlayerModelCamera.Default);
            };
            ins.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
            var unChecked = ins.Find("UnChecked").gameObject;
            // Players already in ChoosedPlayers, for example ones chosen during an earlier
            // opening, start in the chosen grid with UnChecked hidden.
            var isChecked = m_Parent.ChoosedPlayers.Contains(player);
            unChecked.gameObject.SetActive(!isChecked);
            if (isChecked)
            {
                ins.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            }
            var button = ins.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(button, () =>
            {
                // The UnChecked marker holds the selection state: hidden means chosen. A click on
                // a hidden marker removes the player, and a click on a shown one adds the player.
                // The marker is flipped before the call, and AddPlayer may flip it back.
                var remove = !ins.Find("UnChecked").gameObject.activeSelf;
                unChecked.SetActive(remove);
                if (remove)
                {

                    RemovePlayer(player, ins);
                }
                else
                {
                    AddPlayer(player, ins);
                }
            });
        }

        #endregion

        #region Binder API
        /// <summary>
        /// Fields are found by hierarchy paths under this group's Transform; if a node is renamed
        /// or moved, Find returns null and the GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            //生成代码-脚本绑定组件变量赋值
            m_ChoosePeopleRootImage = Transform.Find("ChoosePeopleRoot").GetComponent<UnityEngine.UI.Image>();
            m_ChoosedTitleRectTransform = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedTitle").GetComponent<RectTransform>();
            m_ChoosedRootGridLayoutGroup = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/ChoosedRoot").GetComponent<GridLayoutGroup>();
            m_FamilyMembersTitleRectTransform = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersTitle").GetComponent<RectTransform>();
            m_FamilyMembersRootGridLayoutGroup = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FamilyMembersRoot").GetComponent<GridLayoutGroup>();
            m_RelativesTitleRectTransform = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesTitle").GetComponent<RectTransform>();
            m_RelativesRootGridLayoutGroup = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/RelativesRoot").GetComponent<GridLayoutGroup>();
            m_FriendsTitleRectTransform = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsTitle").GetComponent<RectTransform>();
            m_FriendsRootGridLayoutGroup = Transform.Find("ChoosePeopleRoot/PeopleScroll/Viewport/PeoPleContent/FriendsRoot").GetComponent<GridLayoutGroup>();
            m_ConfirmPeopleButton = Transform.Find("ChoosePeopleRoot/ConfirmPeople").GetComponent<UnityEngine.UI.Button>();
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
        /// <summary>
        /// OnOpen and the click handlers read everything from m_Parent, so it has to be set before
        /// the group opens.
        /// </summary>
        public virtual void BindParent(CoffeeBarOrderPanel parent)
        {
            m_Parent = parent;
        }
        #endregion
    }
}
