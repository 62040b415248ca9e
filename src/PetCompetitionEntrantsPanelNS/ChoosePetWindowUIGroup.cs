/*
 * Shows a pet-picking window for the competition entrants panel. Each time it opens, it rebuilds a
 * scroll list of the player's eligible pets, with a description, a model render loaded in the
 * background and a favor bar for each. Clicking a row stores that pet and toggles a single
 * selection mark. Confirm sends the stored pet to the parent panel and closes. On close, the
 * models gathered while loading have their cameras recycled.
 */
using SecondLife.API;
using UnityEngine.UI;
using UnityEngine;
using static SecondLife.Data.LifePlayer;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using Wingjoy.Framework.Runtime.HotFix.UI;
using TMPro;
using SecondLife.UI;
using SecondLife.Model3D;
using SecondLife.Game;
using SecondLife.Game.LifeDatabase;
using System;
using SecondLife.Game.LifeAudio;
using SecondLife.Helper;

namespace HotFixUIForm.PetCompetitionEntrantsPanelNS
{
    public class ChoosePetWindowUIGroup : UIGroupBase
    {
        /// <summary>
        /// Filled by the background pet loads in LoadPets and emptied in OnClose after each camera
        /// is recycled.
        /// </summary>
        List<PetModelData> recyclePets = new List<PetModelData>();
        GameObject relaPetItem;
        /// <summary>
        /// Holds the "Choosed" mark object of each row, in list order, so ChooseMark can switch all
        /// marks together.
        /// </summary>
        List<GameObject> allPetInsList;
        /// <summary>
        /// Holds the pet from the last clicked row and is passed to the parent on confirm.
        /// </summary>
        PetData temppet;

        [SerializeField]
        private PetCompetitionEntrantsPanel m_Parent;


        [SerializeField]
        private Image m_ChoosePetRootImage;

        [SerializeField]
        private ScrollRect m_PetScrollScrollRect;

        [SerializeField]
        private Button m_CancelChoosePetButton;

        [SerializeField]
        private Button m_ConfirmChoosePetButton;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            InitResourceCache();
            BindBtns();
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Resets the selection each time the window opens, so confirm stays disabled until a
            // row is clicked.
            m_ConfirmChoosePetButton.interactable = false;
            temppet = null;
            LoadPets();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            foreach (var model in recyclePets)
            {
                model.RecycleCamera(EnumPetModelCamera.None);
            }
            recyclePets.Clear();
        }

        private void LoadPets()
        {
            // Clears the old rows and marks first, so reopening does not add a duplicate list.
            CustomHelper.ClearChilds(m_PetScrollScrollRect.content);
            allPetInsList.Clear();
            // Dead pets and pets under 2 are never listed, so none can be chosen.
            foreach (var pet in SelfPlayer.HoldPets.FindAll(o => o.isDead == false && o.Age.Value >= 2))
            {
                var relaPet = GameObject.Instantiate(relaPetItem, m_PetScrollScrollRect.content).transform;
                var choosed = relaPet.Find("Choosed").gameObject;
                allPetInsList.Add(choosed);
                relaPet.Find("Desc").GetComponent<TextMeshProUGUI>().text = pet.GetDesc();
                var raw = relaPet.Find("Raw").GetComponent<RawImage>();
                CustomHelper.AsyncLoadPet(pet, raw, recyclePets, EnumPetModelCamera.None, false).Forget();
                // Multiplying by 1f makes the division floating-point, so a favor of 75 gives a
                // fill of 0.75.
                UIComponetHelper.SetFavorFill(relaPet.Find("Progress/Value").GetComponent<Image>(), pet.Favorbility.Value * 1f / 100);
                CustomHelper.AddListenerWithAudio(relaPet.GetComponent<Button>(), () =>
                {
                    temppet = pet;
                    ChooseMark(choosed);
                });
            }
        }

        private void ChooseMark(GameObject choosed)
        {
            // Reads the mark's state before the loop changes it, so clicking an unmarked row
            // enables confirm and clicking the marked row disables it.
            m_ConfirmChoosePetButton.interactable = !choosed.activeSelf;
            foreach (var oth in allPetInsList)
            {
                // Only the clicked mark is shown, and only if it was hidden before; clicking the
                // marked row again hides every mark.
                oth.gameObject.SetActive(oth == choosed && choosed.activeSelf == false);
            }
        }

        private void InitResourceCache()
        {
            relaPetItem = DatabaseSet.GetAsset<GameObject>("RelaPetItem");
            allPetInsList = new List<GameObject>();
        }

        private void BindBtns()
        {
            // Removes existing listeners before adding new ones, so each button keeps only one
            // handler.
            m_ConfirmChoosePetButton.onClick.RemoveAllListeners();
            m_ConfirmChoosePetButton.AddListenerWithAudio(OnConfirmChoosePetClick);

            //取消按钮
            m_CancelChoosePetButton.onClick.RemoveAllListeners();
            m_CancelChoosePetButton.AddListenerWithAudio(() => 
            {
                Close();
            });

        }
         private void OnConfirmChoosePetClick()
        {
            // Starts the parent's confirmation without awaiting it, so the window closes at once.
            m_Parent.ConfirmPet(temppet).Forget();
            Close();
        }

        public override void InstallField()
        {
            base.InstallField();
            //按钮缓存
            m_ChoosePetRootImage = Transform.Find("ChoosePetRoot").GetComponent<Image>();
            m_PetScrollScrollRect = Transform.Find("ChoosePetRoot/PetScroll").GetComponent<ScrollRect>();
            m_CancelChoosePetButton = Transform.Find("ChoosePetRoot/CancelChoosePet").GetComponent<Button>();
            m_ConfirmChoosePetButton = Transform.Find("ChoosePetRoot/ConfirmChoosePet").GetComponent<Button>();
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


        public virtual void BindParent(PetCompetitionEntrantsPanel parent)
        {
            // Confirm calls this parent, so it must be set before a selection is confirmed.
            this.m_Parent = parent;
        }
    }
}
