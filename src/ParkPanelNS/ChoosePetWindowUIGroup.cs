/*
 * Lists the pets passed in when the window opens, lets the player pick one, and on confirm walks
 * that pet, records the behavior and a history entry, and shows a result dialog. OnInit caches the
 * item prefab, sprite atlas and databases and binds the two fixed buttons. OnOpen takes the pet
 * list from userData and rebuilds one list item per pet. The selection is held in choosedPet
 * together with the per-item mark objects, and ChooseMark keeps at most one mark visible. Pet
 * previews started for the items share recyclePets, whose cameras are released on close.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using TMPro;
namespace HotFixUIForm.ParkPanelNS
{
    public class ChoosePetWindowUIGroup : UIGroupBase {
        
        
        [SerializeField]
        private ParkPanel m_Parent;
        [SerializeField]
        private UnityEngine.UI.Image m_ChoosePetRootImage;
        [SerializeField]
        private UnityEngine.UI.ScrollRect m_PetScrollScrollRect;
        [SerializeField]
        private UnityEngine.UI.Button m_CancelChoosePetButton;
        [SerializeField]
        private UnityEngine.UI.Button m_ConfirmChoosePetButton;
        /// <summary>
        /// Passed to every AsyncLoadPet call; OnClose calls RecycleCamera on each entry and clears
        /// the list, so entries from one opening do not carry into the next.
        /// </summary>
        private List<SecondLife.Model3D.PetModelData> recyclePets = new List<SecondLife.Model3D.PetModelData>();
        private GameObject relaPetItem;
        private PetDatabase petDatabase;
        /// <summary>
        /// One "Choosed" mark per list item, added in the same order as allPets; created once in
        /// InitResourceCache and cleared on every rebuild.
        /// </summary>
        private List<GameObject> choosedMarkInsList;
        private List<LifePlayer.PetData> allPets;
        private SpriteAtlas generalAtlas;
        /// <summary>
        /// Reset to null on each rebuild and set on every item click, including a click that
        /// deselects the item.
        /// </summary>
        private LifePlayer.PetData choosedPet;
        private DescriptionDatabase descriptionDatabase;

        public override void OnInit(object userData) {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
        }

        public override void OnOpen(object userData) {
            base.OnOpen(userData);
            // Confirm starts disabled, so it cannot be pressed while choosedPet is still null;
            // only selecting an item enables it.
            m_ConfirmChoosePetButton.interactable = false;
            // userData must be a List of PetData: any other type makes the cast throw, and a null
            // list makes the loop in LoadAllPets throw.
            allPets = (List<LifePlayer.PetData>)userData;
            LoadAllPets();
        }

        public override void OnClose(object userData) {
            base.OnClose(userData);
            foreach (var pet in recyclePets)
            {
                pet.RecycleCamera();
            }
            recyclePets.Clear();
        }

        private void LoadAllPets()
        {
            // Old items and marks are removed before rebuilding so reopening does not duplicate
            // entries.
            CustomHelper.ClearChilds(m_PetScrollScrollRect.content);
            choosedMarkInsList.Clear();
            choosedPet = null;
            LifePlayer selfPlayer = LifePlayer.SelfPlayer;
            foreach (var pet in allPets)
            {
                Transform insPet = Instantiate(relaPetItem, m_PetScrollScrollRect.content).transform;
                GameObject choosed = insPet.Find("Choosed").gameObject;
                choosedMarkInsList.Add(choosed);
                insPet.Find("Desc").GetComponent<TextMeshProUGUI>().text = pet.GetDesc();;
                // Favorbility is divided by 100 as a float, so a value of 45 gives a fill of 0.45.
                insPet.Find("Progress/Value").GetComponent<Image>().SetFavorFill((float)pet.Favorbility.Value / 100);
                // Pets whose OwnerId equals the player's ID get the universal background sprite;
                // pets owned by anyone else get the family one.
                insPet.Find("Bg").GetComponent<Image>().sprite =
                    generalAtlas.GetSprite(pet.OwnerId == selfPlayer.ID
                        ? "Button_PetsPanel_UniversalPetsPanel"
                        : "Button_PetsPanel_FamilyPetsPanel");
                RawImage rawImage = insPet.Find("Raw").GetComponent<RawImage>();
                // Started fire-and-forget via Forget, so previews may appear after the loop has
                // finished.
                CustomHelper.AsyncLoadPet(pet, rawImage, recyclePets, EnumPetModelCamera.PetIns).Forget();
                
                // C# foreach gives each iteration its own variable, so every item's handler
                // captures its own pet and mark.
                CustomHelper.AddListenerWithAudio(insPet.GetComponent<UnityEngine.UI.Button>(), () =>
                {
                    choosedPet = pet;
                    ChooseMark(choosed);
                });
            }
        }

        private void ChooseMark(GameObject choosed)
        {
            // Clicking an unmarked item shows its mark, hides all others and enables confirm;
            // clicking the marked item again hides every mark and disables confirm. Interactable
            // is set before the loop changes the mark's state.
            m_ConfirmChoosePetButton.interactable = !choosed.activeSelf;
            foreach (var mark in choosedMarkInsList)
            {
                mark.gameObject.SetActive(mark == choosed && !choosed.activeSelf);
            }
        }
        
        private void InitResourceCache()
        {
            // Fetched once per init and reused on every rebuild; LoadAllPets needs
            // choosedMarkInsList from here, so OnInit must run before OnOpen.
            relaPetItem = DatabaseSet.GetAsset<GameObject>("RelaPetItem");
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            choosedMarkInsList = new List<GameObject>();
            generalAtlas = DatabaseSet.GetAsset<SpriteAtlas>("GeneralAtlas");
            descriptionDatabase = DatabaseSet.GetDatabase<DescriptionDatabase>();
        }
        
        private void BindBtns()
        {
            m_ConfirmChoosePetButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmChoosePetButton, OnConfirmChoosePetClick);
            m_CancelChoosePetButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_CancelChoosePetButton,() =>
            {
                Close();
            });
        }
        
        private void OnConfirmChoosePetClick()
        {
            // Passes WalkPet the player whose ID matches the pet's OwnerId together with the pet;
            // the behavior key is formatted from the owner id, pet id and pet name, in that order.
            LifePlayer.WalkPet(CustomHelper.FindPlayer(p => p.ID == choosedPet.OwnerId), choosedPet);
            Life.CurrentLife.TriggerBehavior(string.Format(Constant.YearBehavior.WalkPetFormat,
                choosedPet.OwnerId, choosedPet.Id,choosedPet.Name));
            // One random walk description is formatted with the pet's name and reused for both the
            // dialog and the history record, so the two texts match.
            string desc = string.Format(descriptionDatabase.PetDescConfig.WalkPetDescription.GetRandomElement(), choosedPet.Name);
            DialogFactory.Dialog(EnumDialogType.Dialog, EnumDialogStyle.Normal)
                .SetTitle(Constant.LocStr.Park)
                .AddText(desc)
                .Show();
            Life.CurrentLife.HistoryRecordAdd(desc);
            Close();
        }
        #region Methods

        public override void InstallField() {
            base.InstallField();
            this.m_ChoosePetRootImage = this.Transform.Find("ChoosePetRoot").transform.GetComponent<UnityEngine.UI.Image>();
            this.m_PetScrollScrollRect = this.Transform.Find("ChoosePetRoot/PetScroll").transform.GetComponent<UnityEngine.UI.ScrollRect>();
            this.m_CancelChoosePetButton = this.Transform.Find("ChoosePetRoot/CancelChoosePet").transform.GetComponent<UnityEngine.UI.Button>();
            this.m_ConfirmChoosePetButton = this.Transform.Find("ChoosePetRoot/ConfirmChoosePet").transform.GetComponent<UnityEngine.UI.Button>();
        }

        public override void InitSubUIGroup(object userData) {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup() {
            base.UpdateSubUIGroup();
        }
        
        public override void OpenSubUIGroup(object userData) {
            base.OpenSubUIGroup(userData);
        }
        
        public override void DisposeSubUIGroup() {
            base.DisposeSubUIGroup();
        }

        public virtual void BindParent(ParkPanel parent)
        {
            m_Parent = parent;
        }
        #endregion
    }
}
