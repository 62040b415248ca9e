/*
 * Lets the player choose people for the parent RestaurantOrderPanel. OnInit loads the relative,
 * family-member and friend appellation groups from FamilyDatabase and makes the confirm button
 * close the group. Each OnOpen empties the four grids and builds one item per candidate from the
 * parent's three lists. Clicking an item moves it between its category grid and the chosen grid,
 * and keeps the parent's ChoosedPlayers and total cost in step. BindParent must run before the
 * group opens, because loading the candidates reads m_Parent.
 */
using SecondLife.Data;
using Wingjoy.Framework.Runtime.HotFix.UI;
using System.Collections.Generic;
using UnityEngine;
using SecondLife.Helper;
using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeModel;
using SecondLife.Definition.ConstantVariable;
using TMPro;
using SecondLife.Model3D;
using UnityEngine.UI;
using System;

namespace HotFixUIForm.RestaurantOrderPanelNS
{
    public partial class ChoosePeopleUIGroup : UIGroupBase
    {
        FamilyDatabase familyDatabase;
        /// <summary>
        /// GetRoot uses these appellation groups to send a deselected item back to its category
        /// grid.
        /// </summary>
        List<EnumAppellation> relativesAppelation;
        List<EnumAppellation> familyMemberAppelation;
        List<EnumAppellation> friendAppelation;
        /// <summary>
        /// Gains one camera-recycle action per generated item. OnClose runs them all once and then
        /// sets it to null, so the next open starts empty.
        /// </summary>
        Action recycleCamCallback;
        public virtual void BindParent(RestaurantOrderPanel parent)
        {
            m_Parent = parent;
        }
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            familyDatabase= DatabaseSet.GetDatabase<FamilyDatabase>();
            relativesAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Relative);
            familyMemberAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.FamilyMember);
            friendAppelation = familyDatabase.GetAppellationGroupByName(Constant.LocStr.Friend);

            // Clearing first keeps a repeated OnInit from stacking a second close listener.
            m_ConfirmPeopleButton.onClick.RemoveAllListeners();
            m_ConfirmPeopleButton.AddListenerWithAudio(() => { Close(); });
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            ClearAll();
            LoadCanChoose();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            recycleCamCallback?.Invoke();
            recycleCamCallback = null;
        }
        void ClearAll()
        {
            m_ChoosedRootGridLayoutGroup.transform.ClearChilds();
            m_FamilyMembersRootGridLayoutGroup.transform.ClearChilds();
            m_RelativesRootGridLayoutGroup.transform.ClearChilds();
            m_FriendsRootGridLayoutGroup.transform.ClearChilds();
        }
        void LoadCanChoose()
        {
            foreach (var player in m_Parent.CanChooseRelatives) GenerateInviteItem(player, m_RelativesRootGridLayoutGroup.transform);
            foreach (var player in m_Parent.CanChooseFamilyMembers) GenerateInviteItem(player, m_FamilyMembersRootGridLayoutGroup.transform);
            foreach (var player in m_Parent.CanChooseFriends) GenerateInviteItem(player, m_FriendsRootGridLayoutGroup.transform);
        }
        void AddPlayer(LifePlayer player, Transform target)
        {
            Debug.Log("添加玩家" + player.FullName);
            target.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            m_Parent.ShowChoosedPeople(player, true);
            m_Parent.ChoosedPlayers.Add(player);
            m_Parent.CalTotalCost();
        }
        void RemovePlayer(LifePlayer player,Transform target)
        {
            Debug.Log("移除玩家" + player.FullName);
            target.SetParent(GetRoot(player));
            m_Parent.ShowChoosedPeople(player,false);
            m_Parent.ChoosedPlayers.Remove(player);
            m_Parent.CalTotalCost();
        }
        /// <summary>
        /// 根据player的关系返回对应的根
        /// </summary>
        Transform GetRoot(LifePlayer player)
        {
            // Groups are tested in the order relatives, family members, friends, so an appellation
            // listed in several groups returns to the first match. An appellation in none throws
            // before the item is moved or ChoosedPlayers changes.
            if (relativesAppelation.Contains(player.Appellation))
            {
                return m_RelativesRootGridLayoutGroup.transform;
            }
            else if(familyMemberAppelation.Contains(player.Appellation))
            {
                return m_FamilyMembersRootGridLayoutGroup.transform;
            }
            else if(friendAppelation.Contains(player.Appellation))
            {
                return m_FriendsRootGridLayoutGroup.transform;
            }
            throw new Exception($"亲属家属朋友的关系模组不包含{player.Appellation}");
        }
        async void GenerateInviteItem(LifePlayer player,Transform root)
        {
            // The item appears in its grid at once. Its name, state and click handler are set only
            // after the model await completes, and async void gives the caller no way to wait for
            // it.
            Transform ins = Instantiate(m_Parent.invitePeopleItem, root).transform;
            ModelData modelData = await ModelFactory.GetUIModel(player);
            CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.BustingCamera, ins.Find("RawImage").GetComponent<RawImage>());
            // Parent and Child entries show the Checked marker, and nothing here hides it again.
            if(player.Appellation==EnumAppellation.Parent||player.Appellation==EnumAppellation.Child)
            {
                ins.Find("Checked").gameObject.SetActive(true);
            }
            recycleCamCallback += () => { modelData.RecycleCamera(EnumPlayerModelCamera.BustingCamera); };
            ins.Find("Name").GetComponent<TextMeshProUGUI>().text = player.FullName;
            var check = ins.Find("UnChecked").gameObject;
            // The selection lives in the parent's ChoosedPlayers, so a player chosen during an
            // earlier open starts in the chosen grid with UnChecked hidden.
            bool shouldCheck = m_Parent.ChoosedPlayers.Contains(player);
            check.gameObject.SetActive(!shouldCheck);
            if(shouldCheck)
            {
                ins.SetParent(m_ChoosedRootGridLayoutGroup.transform);
            }
            Button button = ins.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.AddListenerWithAudio(() => 
            {
                // A visible UnChecked means the player is not chosen. For a chosen item it is
                // hidden, so target is true: UnChecked is shown and the player is removed.
                // Otherwise UnChecked is hidden and the player is added.
                var target = !ins.Find("UnChecked").gameObject.activeSelf;
                check.SetActive(target);
                if (target)
                {
                    RemovePlayer(player, ins);
                }
                else
                {
                    AddPlayer(player, ins);
                }
            }, false);
        }
    }
}
