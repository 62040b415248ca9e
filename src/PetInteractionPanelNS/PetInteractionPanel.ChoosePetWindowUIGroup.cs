/*
 * Builds and runs a picker that lists breeding partners for the parent panel's current pet and
 * hands the chosen one back through a UI message. OnInit caches the row prefab and pet database
 * and wires the buttons. Each OnOpen then rebuilds the list from the player's own eligible pets
 * plus a small random sample of eligible pets held by other living players. Each row shows a favor
 * bar and a price or an own-pet label, and clicking a row stores its BreedingPetData and toggles
 * the selection mark. Confirm sends the stored data as "ConfirmChooseBreedingPet" and closes, and
 * OnClose recycles the model cameras the rows used.
 */
namespace HotFixUIForm.PetInteractionPanelNS
{
    using CatLib;
    using Cysharp.Threading.Tasks;
    using SecondLife.API;
    using SecondLife.Data;
    using SecondLife.Game.LifeDatabase;
    using SecondLife.Helper;
    using SecondLife.Model3D;
    using System.Collections.Generic;
    using System.Linq;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Wingjoy.Framework.Runtime;
    using Wingjoy.Framework.Runtime.HotFix;
    using Wingjoy.Framework.Runtime.HotFix.UI;
    using WingjoyEventSource.Runtime.API;

    public class ChoosePetWindowUIGroup: UIGroupBase
    {
        [SerializeField]
        private PetInteractionPanel m_Parent;
        [SerializeField]
        private Image m_ChoosePetRootImage;
        [SerializeField]
        private ScrollRect m_PetScrollScrollRect;
        [SerializeField]
        private Button m_CancelChoosePetButton;
        [SerializeField]
        private Button m_ConfirmChoosePetButton;

        #region 字段
        /// <summary>
        /// Holds the models that AsyncLoadPet renders into row images. OnClose recycles their
        /// PetInteraction cameras and empties the list, so it only ever holds models from the
        /// current opening.
        /// </summary>
        private List<PetModelData> recyclePets = new List<PetModelData>();

        /// <summary>
        /// Row prefab, cloned once for each candidate pet. It is loaded once in InitResourceCache.
        /// </summary>
        private GameObject relaPetItem = null;

        private PetDatabase petDatabase = null;

        /// <summary>
        /// Holds each row's "Choosed" marker in build order, so ChooseMark can switch them as a
        /// group. It is created in InitResourceCache, so OnInit must run before LoadMatchPets
        /// clears it.
        /// </summary>
        private List<GameObject> allPetInsList = null;

        /// <summary>
        /// Holds the row the player last clicked. It is reset to null on every rebuild, and it is
        /// the payload OnConfirmChoosePetClick sends.
        /// </summary>
        private BreedingPetData breedingPetData = null;

        /// <summary>
        /// Holds what one candidate row offers: its fee, its favor score from 0 to 100 and the pet
        /// itself. Price stays 0 for the player's own pets.
        /// </summary>
        public class BreedingPetData
        {
            public int Price { get; set; }

            public float doubleFavorValue { get; set; }

            public LifePlayer.PetData ChoosePet { get; set; }
        }
        #endregion

        #region 自动构建
        public override void InstallField()
        {
            base.InstallField();
            // Looks the widgets up by fixed child paths under this group's transform. Renaming a
            // node in the prefab breaks the lookup.
            m_ChoosePetRootImage = Transform.Find("ChoosePetRoot").GetComponent<Image>();
            m_PetScrollScrollRect = Transform.Find("ChoosePetRoot/PetScroll").GetComponent<ScrollRect>();
            m_CancelChoosePetButton = Transform.Find("ChoosePetRoot/CancelChoosePet").GetComponent<Button>();
            m_ConfirmChoosePetButton = Transform.Find("ChoosePetRoot/ConfirmChoosePet").GetComponent<Button>();
        }
        #endregion

        #region 渲染组生命周期
        public override void InitSubUIGroup(object userData) { base.InitSubUIGroup(userData); }
        public override void UpdateSubUIGroup() { base.UpdateSubUIGroup(); }
        public override void OpenSubUIGroup(object userData) { base.OpenSubUIGroup(userData); }
        public override void DisposeSubUIGroup() { base.DisposeSubUIGroup(); }
        #endregion

        public virtual void BindParent(PetInteractionPanel parent) => m_Parent = parent;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            BindBtns();
        }
        

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Confirm stays disabled until ChooseMark selects a row.
            m_ConfirmChoosePetButton.interactable = false;
            LoadMatchPets();
        }

        

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            foreach(var item in recyclePets)
                item.RecycleCamera(EnumPetModelCamera.PetInteraction);
            recyclePets.Clear();
        }

        private void LoadMatchPets()
        {
            // Clears the old rows, markers and choice, so reopening never shows entries from an
            // earlier opening.
            CustomHelper.ClearChilds(m_PetScrollScrollRect.content);
            allPetInsList.Clear();
            breedingPetData = null;
            // 背包内的配种宠物
            var selfPLayer = LifePlayer.SelfPlayer;
            var curPetGender = m_Parent.CurPet.Gender;
            var lastMatchPetList = selfPLayer.HoldPets.FindAll(CheckPetCondition);
            // 其他NPC的配种宠物
            var otherMatchPetList = CustomHelper.FindPlayers(p => !p.IsDead && p.ID != selfPLayer.ID);
            var otherPetList = new List<LifePlayer.PetData>();
            foreach(var item in otherMatchPetList)
            {
                otherPetList.AddRange(item.HoldPets);
            }
            var matchPets = otherPetList.FindAll(CheckPetCondition);
            // Sets how many outside pets to offer. If no more pets match than this count, all of
            // them are used; otherwise a random subset of exactly that size is taken.
            var randomCount = App.Make<IFixedRandom>().Range(2, 3);
            var realAddPets = (matchPets.Count <= randomCount ? matchPets : CustomHelper.GetRandomSpecificNumElement<LifePlayer.PetData>(matchPets, 
                randomCount).ToList());
            lastMatchPetList.AddRange(realAddPets);

            var fixedRandom = App.Make<IFixedRandom>();
            foreach (var item in lastMatchPetList)
            {
                // The ethical check always takes the female first. So the current pet goes first
                // when it is female, and the candidate goes first otherwise.
                if (curPetGender == EnumPetGender.Female && !CustomHelper.PetHaveBabaEthicalCheck(m_Parent.CurPet, item)) continue;
                if (curPetGender != EnumPetGender.Female && !CustomHelper.PetHaveBabaEthicalCheck(item, m_Parent.CurPet)) continue;
                var itemNode = UnityEngine.Object.Instantiate(relaPetItem, m_PetScrollScrollRect.content).transform;
                var choosed = itemNode.Find("Choosed").gameObject;
                allPetInsList.Add(choosed);
                itemNode.Find("Desc").GetComponent<TextMeshProUGUI>().text = item.GetDesc();
                // Loading runs in the background and is not awaited. The loaded model is added to
                // recyclePets so OnClose can release its camera.
                CustomHelper.AsyncLoadPet(item, itemNode.Find("Raw").GetComponent<RawImage>(), recyclePets, EnumPetModelCamera.PetInteraction).Forget();
                var priceTransForm = itemNode.Find("Price");
                priceTransForm.gameObject.SetActive(true);
                var priceLabel = priceTransForm.Find("PriceLabel").GetComponent<TextMeshProUGUI>();
                var isMyPet = item.OwnerId == LifePlayer.SelfPlayer.ID;
                // Breeding is only allowed for the player's own current pet. If it belongs to
                // someone else, the error is logged and row building stops, and any rows already
                // built stay on screen.
                if (m_Parent.CurPet.OwnerId != LifePlayer.SelfPlayer.ID)
                {
                    Debug.LogError("配种只能操作自己的宠物，请检查逻辑！");
                    return;
                }
                // 双方好感度/差值
                var doubleFavorValue = 0f;
                var breedingPrice = 0;
                if (isMyPet)
                {
                    // Own pets score closeness of favorability. For example, favorability values
                    // of 70 and 40 give 100 - 30 = 70.
                    doubleFavorValue = 100f - Mathf.Abs(item.Favorbility.Value - m_Parent.CurPet.Favorbility.Value);
                    priceLabel.text = CoreMain.Loc.GS("[PetInteractionPanel.MyPet]");
                }
                else
                {
                    doubleFavorValue = fixedRandom.Range(0, 100);
                    // The fee is the buy price divided by a random divisor from 15 to 20, then
                    // floored and passed through SetMinLimit with 200. For example, a price of
                    // 6000 with a divisor of 20 gives 300.
                    breedingPrice = CustomHelper.SetMinLimit((int)System.Math.Floor(item.BuyPrice * 1f / fixedRandom.Range(15d, 20d)), 200);
                    priceLabel.text = CustomHelper.MoneyFormat(breedingPrice) + "元";
                }
                itemNode.Find("Progress/Value").GetComponent<Image>().SetFavorFill(doubleFavorValue / 100f);
                var breedingPet = new BreedingPetData()
                {
                    Price = breedingPrice,
                    doubleFavorValue = doubleFavorValue,
                    ChoosePet = item,
                };
                var chooseBtn = itemNode.GetComponent<Button>();
                chooseBtn.onClick.RemoveAllListeners();
                // The handler captures this row's own breedingPet and marker, so each button
                // selects its own data.
                CustomHelper.AddListenerWithAudio(chooseBtn, () =>
                {
                    this.breedingPetData = breedingPet;
                    ChooseMark(choosed);
                });
            }
        }

        /// <summary>
        /// Works as a toggle based on the clicked marker's state before the click. If the marker
        /// was hidden, it alone is shown and Confirm is enabled. If it was already shown, every
        /// marker is hidden and Confirm is disabled again.
        /// </summary>
        private void ChooseMark(GameObject choosed)
        {
            m_ConfirmChoosePetButton.interactable = !choosed.activeSelf;
            foreach (var item in allPetInsList)
            {
                item.gameObject.SetActive(item == choosed && !choosed.activeSelf);
            }
        }

        /// <summary>
        /// 检查Pet
        /// </summary>
        /// <param name="pet"></param>
        /// <returns></returns>
        private bool CheckPetCondition(LifePlayer.PetData pet)
        {
            // A pet qualifies only if it is alive, at least its species' CanBreedingAge, not
            // sterilized, of a different gender from the current pet, and of the same species.
            var speciesInfo = petDatabase.FindSpecies(pet.SpeciesId);
            var canWorkAge = speciesInfo.CanBreedingAge;
            return !pet.isDead && pet.Age.Value >= canWorkAge && !pet.Sterilization
            &&  pet.Gender != m_Parent.CurPet.Gender && pet.SpeciesId == m_Parent.CurPet.SpeciesId;
        }

        private void InitResourceCache()
        {
            relaPetItem = DatabaseSet.GetAsset<GameObject>("RelaPetItem");
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            allPetInsList = new List<GameObject>();
        }

        private void BindBtns()
        {
            m_ConfirmChoosePetButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_ConfirmChoosePetButton, OnConfirmChoosePetClick);

            m_CancelChoosePetButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_CancelChoosePetButton, () =>
            {
                Close();
            });
        }

        /// <summary>
        /// Sends the stored choice to listeners of "ConfirmChooseBreedingPet" before closing.
        /// </summary>
        private void OnConfirmChoosePetClick()
        {
            CoreHotFix.UI.SendUIMessage("ConfirmChooseBreedingPet", breedingPetData);
            Close();
        }
    }
}
