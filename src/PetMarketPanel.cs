/*
 * Runs a pet market panel that lists dogs or cats for sale or adoption and shows one pet's details
 * beside the list. The market list is generated once per in-game year and stored as that year's
 * behavior data, so reopening the panel in the same year reuses it. On open, CheckMarketData fills
 * marketPets, then LoadMarketPets drops pets whose GUID matches a MarketId held by the player or
 * either parent and loads one species into the scroll view. Each row's favor image is kept by pet
 * GUID so messages can update it. Clicking a row opens the info sub-group and points the return
 * button back at the list instead of closing the panel.
 */
using HotFixUIForm.PetMarketPanelNS;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePet;
using SecondLife.Model3D;
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using UnityEngine.UI;
using System.Linq;
using SecondLife.Helper;
using DG.Tweening;
using TMPro;
using Wingjoy.Framework.Runtime;
using CatLib;
using Wingjoy.Framework.Runtime.HotFix;

namespace HotFixUIForm {
    [UIPrefabName(Name = "PetMarketPanel")]
    public class PetMarketPanel : UIFormBase {
        /// <summary>
        /// Current market data for this year; CheckMarketData must fill it before LoadMarketPets or
        /// OnPetTog read it.
        /// </summary>
        private List<MarketPetInfo> marketPets = new List<MarketPetInfo>();
        /// <summary>
        /// Pets whose model camera was set up by AsyncLoadMarketPet; OnClose recycles their cameras
        /// and empties the list.
        /// </summary>
        private List<PetModelData> recyclePets = new List<PetModelData>();
        private PetDatabase petDatabase = null;
        private GameObject relaPetItem = null;
        private bool hadLoadPets = false;
        /// <summary>
        /// Row favor images keyed by market pet GUID; keys must be unique, so ClearBeforeLoad has
        /// to run before rows are built again.
        /// </summary>
        private Dictionary<string, Image> petsFavorImgDic = null;

        [SerializeField]
        private PetInfoRootUIGroup m_PetInfoRootUIGroup;
        [SerializeField]
        private Toggle m_DogsToggle;
        [SerializeField]
        private Toggle m_CatsToggle;
        [SerializeField]
        private ScrollRect m_PetsScrollScrollRect;
        [SerializeField]
        private Button m_ReturnButton;


        public override void OnInit(object userData) {
            base.OnInit(userData);

            InitResourceCache();
            RegistryUIMsg();

            BindToggle();
            BindBtns();
        }

        /// <summary>
        /// CheckMarketData must come first because LoadMarketPets reads marketPets; LoadMarketPets
        /// is not awaited, so rows load while the fade runs.
        /// </summary>
        public override async void OnOpen(object userData) {
            base.OnOpen(userData);
            CheckMarketData();
            LoadMarketPets();
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// Rows and favor images are cleared and model cameras recycled before the base close runs.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete) {
            //清空上一次显示的宠物
            ClearBeforeLoad();

            //回收之前的模型相机相关资源
            foreach (var recyclePet in recyclePets) {
                recyclePet.RecycleCamera();
            }
            recyclePets.Clear();

            base.OnClose(userData, closeComplete);
        }

        /// <summary>
        /// The first visit in a year generates and records the data; later visits read it back
        /// while hadLoadPets is false.
        /// </summary>
        private void CheckMarketData() {
            if (!Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.GetPetMarketData)) {
                //本年度未记录市场宠物数据，重新生成后记录
                marketPets = GetMarketPets();
                RecordMarketData();
                return;
            }

            if (!hadLoadPets) {
                //本年度已记录市场宠物数据，获取数据
                marketPets = (List<MarketPetInfo>)Life.CurrentLife.GetTriggerBehaviorUserData(Constant.YearBehavior.GetPetMarketData);

                // Example: the database has two species but the stored list only holds dogs, so 1
                // != 2 and the list is rebuilt and stored again.
                if (marketPets.Select(p => p.SpeciesId).Distinct().Count() != petDatabase.Tables.Count) {
                    //读取的数据宠物种类与配置的宠物种类不符，重新生成后记录覆盖
                    marketPets = GetMarketPets();
                    RecordMarketData();
                }
            }
        }

        /// <summary>
        /// For each species, a random number of pets is made, and the first adoptCount of them
        /// (indexes below it) are adoption entries.
        /// </summary>
        private List<MarketPetInfo> GetMarketPets() {
            List<MarketPetInfo> marketPets = new List<MarketPetInfo>();

            IFixedRandom fixedRandom = App.Make<IFixedRandom>();

            foreach (var speciesSO in petDatabase.Tables) {
                var marketCount = fixedRandom.Range(5, 7);
                var adoptCount = fixedRandom.Range(2, 3);
                for (int i = 0; i < marketCount; i++) {

                    // With adoptCount 2, indexes 0 and 1 are adoptions and the rest are for sale.
                    var isAdopt = i < adoptCount;
                    var breed = CustomHelper.GetRandomElement(speciesSO.PetBreeds);
                    marketPets.Add(new MarketPetInfo()//每种宠物代表一条市场数据
                    {
                        GUID = Guid.NewGuid().ToString(),
                        Name = CustomHelper.GetRandomElement(speciesSO.SpeciesNameLibrary),
                        Age = fixedRandom.Range(0, 2),
                        Gender = CustomHelper.SatisfyProbility(50) ? EnumPetGender.boy : EnumPetGender.girl,
                        SpeciesId = speciesSO.GUID,
                        BreedId = breed.GUID,
                        Favorbility = fixedRandom.Range(0, 80),
                        Mood = CustomHelper.RandomInRange(breed.PetMoodLimitRange),
                        Health = isAdopt ? fixedRandom.Range((int)breed.PetHealthLimitRange.x, 35) : CustomHelper.RandomInRange(breed.PetHealthLimitRange),
                        IQ = CustomHelper.RandomInRange(breed.PetIQLimitRange),
                        Looks = CustomHelper.RandomInRange(breed.PetLooksLimitRange),
                        IsAdopt = isAdopt,
                        SellPrice = CustomHelper.RandomInRange(breed.PriceRange)
                    });
                }
            }

            return marketPets;
        }

        /// <summary>
        /// Stores the list as this year's user data for the GetPetMarketData behavior, which also
        /// marks the behavior as triggered for CheckMarketData.
        /// </summary>
        private void RecordMarketData() {
            Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.GetPetMarketData, marketPets);
        }

        /// <summary>
        /// Builds both species lists to decide which toggles to show, then loads dogs first if
        /// their toggle is on, otherwise cats.
        /// </summary>
        private async void LoadMarketPets() {
            if (marketPets.Count == 0) {
                Debug.LogError("宠物市场获取到0个宠物数据");
                return;
            }

            // Pets already adopted or bought by the player, the father or the mother are matched
            // through MarketId and left out.
            var holdMarketsIds = SelfPlayer.HoldPets.Select(o => o.MarketId).ToList();
            if (SelfPlayer.Father != null) holdMarketsIds.AddRange(SelfPlayer.Father.HoldPets.Select(o => o.MarketId));
            if (SelfPlayer.Mother != null) holdMarketsIds.AddRange(SelfPlayer.Mother.HoldPets.Select(o => o.MarketId));

            List<MarketPetInfo> marketPetsDog = marketPets.FindAll(o => o.SpeciesId == petDatabase.Tables.Find(sp => sp.Name == "狗").GUID && !holdMarketsIds.Contains(o.GUID));  //狗狗们
            List<MarketPetInfo> marketPetsCat = marketPets.FindAll(o => o.SpeciesId == petDatabase.Tables.Find(sp => sp.Name == "猫").GUID && !holdMarketsIds.Contains(o.GUID)); //猫猫们

            //根据是否有相应宠物点亮按钮
            m_DogsToggle.gameObject.SetActive(marketPetsDog.Count > 0);
            m_CatsToggle.gameObject.SetActive(marketPetsCat.Count > 0);
            m_CatsToggle.interactable = true;
            m_DogsToggle.interactable = true;

            //优先有狗的话加载狗（开启狗toggle点击监听或直接加载）
            if (m_DogsToggle.gameObject.activeSelf) {
                // Toggles are disabled during loading so a second toggle change cannot build rows
                // over a load still running.
                if (m_DogsToggle.isOn) {

                    SetAllTog(false);
                    await LoadPetItems(marketPetsDog);
                    SetAllTog(true);
                    return; //已有狗加载狗完毕
                }
            } else {
                // With no dogs to show, flipping the dog toggle raises its onValueChanged;
                // BindToggle's listener only loads when the new value is on.
                m_DogsToggle.isOn = !m_DogsToggle.isOn;  //更改toggle状态
            }

            //无狗或加载猫
            if (m_CatsToggle.gameObject.activeSelf) {
                if (m_CatsToggle.isOn) {

                    SetAllTog(false);
                    await LoadPetItems(marketPetsCat);
                    SetAllTog(true);
                    return;
                }
            } else {
                m_CatsToggle.isOn = !m_CatsToggle.isOn;  //更改toggle状态
            }
        }

        /// <summary>
        /// Instantiates one row per pet under the scroll content; each row's model image loads
        /// asynchronously, and its click handler is attached only once the model data arrives.
        /// </summary>
        async UniTask LoadPetItems(List<MarketPetInfo> marketPets) {
            foreach (var info in marketPets) {
                Transform item = UnityEngine.Object.Instantiate(relaPetItem, m_PetsScrollScrollRect.content).transform;
                item.Find("Desc").GetComponent<TextMeshProUGUI>().text = info.GetDesc();
                var favorImg = item.Find("Progress/Value").GetComponent<Image>();
                UIComponetHelper.SetFavorFill(favorImg, info.Favorbility * 1f / 100);
                // Dictionary.Add throws on a repeated GUID, which is why every reload path calls
                // ClearBeforeLoad first.
                petsFavorImgDic.Add(info.GUID, favorImg);
                CustomHelper.AsyncLoadMarketPet(info, item.Find("Raw").GetComponent<RawImage>(), recyclePets, petModeleData => {
                    // The load can finish after the rows were cleared; a destroyed Unity object
                    // compares equal to null, so the click handler is skipped then.
                    if (item != null) {
                        CustomHelper.AddListenerWithAudio(item.GetComponent<Button>(), () => {    //item本身是一个按钮
                                                                                                  //打开右侧info
                            OpenInfoRoot(info, petModeleData, btn => {
                                //return按钮监听回归父页
                                btn.onClick.RemoveAllListeners();
                                // The return button now closes only the info view and re-enables
                                // the toggles; ClosePetInfoRoot then points it back at closing the
                                // panel.
                                CustomHelper.AddListenerWithAudio(btn, () => {
                                    ClosePetInfoRoot();
                                    //打开toggle组交互功能
                                    m_CatsToggle.interactable = true;
                                    m_DogsToggle.interactable = true;
                                });
                            }, true);
                        });
                    }
                });

                // Rows for pets up for adoption show the price area with the localized adopt label
                // instead of a price.
                if (info.IsAdopt) {
                    item.Find("Price").gameObject.SetActive(true);
                    item.Find("Price/PriceLabel").GetComponent<TextMeshProUGUI>().text = CoreMain.Loc.GS("[PetInteractionPanel.Adopt]");
                }
            }

            // Keeps the caller waiting 300 ms after the last row, so the toggles stay disabled for
            // that time too.
            await UniTask.Delay(300);
        }

        /// <summary>
        /// With show true, the list is hidden and the info group opens with the pet and its model
        /// data; toggles lose interactability until the return handler restores them.
        /// </summary>
        private void OpenInfoRoot(MarketPetInfo info, PetModelData modelData, Action<Button> returnCallback, bool show = true) {
            m_PetsScrollScrollRect.content.gameObject.SetActive(!show);
            if (show) {
                m_PetInfoRootUIGroup.Open(new KeyValuePair<MarketPetInfo, PetModelData>(info, modelData));
            } else {
                m_PetInfoRootUIGroup.Close();
            }

            //工具栏关闭交互功能
            m_CatsToggle.interactable = false;
            m_DogsToggle.interactable = false;

            //返回按钮
            returnCallback?.Invoke(m_ReturnButton);
        }

        /// <summary>
        /// Restores the list and sets the return button back to closing the whole panel.
        /// </summary>
        public void ClosePetInfoRoot() {
            m_PetInfoRootUIGroup.Close();
            m_PetsScrollScrollRect.content.gameObject.SetActive(true);
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => CoreHotFix.UI.Close(this), GameObject);

        }

        private void ClearBeforeLoad() {
            CustomHelper.ClearChilds(m_PetsScrollScrollRect.content);
            petsFavorImgDic.Clear();
        }

        private void InitResourceCache() {
            marketPets = new List<MarketPetInfo>();
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            hadLoadPets = false;

            relaPetItem = DatabaseSet.GetAsset<GameObject>("RelaPetItem");

            petsFavorImgDic = new Dictionary<string, Image>();
        }

        private void RegistryUIMsg() {
            // The payload must be a KeyValuePair of pet GUID and fill amount, and the GUID must
            // belong to a row now listed, or the dictionary lookup throws.
            RegisterUIMessageReceiver("RefreshMarketPetFavor", data => {
                if (petsFavorImgDic == null || petsFavorImgDic.Count == 0) {
                    return;    //未打开偏好图片字典报错
                }
                var idFloatFavorPair = (KeyValuePair<string, float>)data;
                UIComponetHelper.SetFavorFill(petsFavorImgDic[idFloatFavorPair.Key], idFloatFavorPair.Value);
            });
        }

        /// <summary>
        /// Listeners act only when a toggle turns on, so the toggle being switched off does not
        /// trigger a second reload.
        /// </summary>
        private void BindToggle() {
            m_DogsToggle.onValueChanged.RemoveAllListeners();
            m_DogsToggle.onValueChanged.AddListener(b => {
                if (b) {
                    OnPetTog(EnumSpecies.dog);
                    OnToggleClick();
                }
            });

            m_CatsToggle.onValueChanged.RemoveAllListeners();
            m_CatsToggle.onValueChanged.AddListener(b => {
                if (b) {
                    OnPetTog(EnumSpecies.cat);
                    OnToggleClick();
                }
            });
        }

        /// <summary>
        /// Also puts the return button back to closing the panel, since an open info view may have
        /// changed it.
        /// </summary>
        private void OnToggleClick() {
            m_PetsScrollScrollRect.content.gameObject.SetActive(true);   //需要再打开「因为看宠物信息时关闭」
            if (!m_PetInfoRootUIGroup.GameObject.activeSelf) {
                m_PetInfoRootUIGroup.Close();  //需要再关闭「因为看宠物信息时关闭，不然PetInfo一直开着」
            }
            m_ReturnButton.onClick.RemoveAllListeners();   //移除父类的Back事件（父类找不到相关组件会挂了）
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => CoreHotFix.UI.Close(this), GameObject);
        }

        private void BindBtns() {
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () => CoreHotFix.UI.Close(this), GameObject);
        }

        /// <summary>
        /// Rebuilds the species lists from current holdings, so pets bought since the last load are
        /// left out.
        /// </summary>
        private async void OnPetTog(EnumSpecies petSpecies) {
            ClearBeforeLoad();

            var holdMarketsIds = SelfPlayer.HoldPets.Select(o => o.MarketId).ToList();
            if (SelfPlayer.Father != null) holdMarketsIds.AddRange(SelfPlayer.Father.HoldPets.Select(o => o.MarketId));
            if (SelfPlayer.Mother != null) holdMarketsIds.AddRange(SelfPlayer.Mother.HoldPets.Select(o => o.MarketId));

            List<MarketPetInfo> marketPetsDog = marketPets.FindAll(o => o.SpeciesId == petDatabase.Tables.Find(sp => sp.Name == "狗").GUID && !holdMarketsIds.Contains(o.GUID));  //狗狗们
            List<MarketPetInfo> marketPetsCat = marketPets.FindAll(o => o.SpeciesId == petDatabase.Tables.Find(sp => sp.Name == "猫").GUID && !holdMarketsIds.Contains(o.GUID)); //猫猫们
            switch (petSpecies) {
                case EnumSpecies.dog:
                    SetAllTog(false);
                    await LoadPetItems(marketPetsDog);
                    SetAllTog(true);
                    break;
                case EnumSpecies.cat:
                    SetAllTog(false);
                    await LoadPetItems(marketPetsCat);
                    SetAllTog(true);
                    break;
            }
        }

        /// <summary>
        /// Switches the Toggle components' enabled flag, separate from the interactable flag that
        /// the info view uses to lock the toggles.
        /// </summary>
        public void SetAllTog(bool ac) {
            m_DogsToggle.enabled = ac;
            m_CatsToggle.enabled = ac;
        }

        /// <summary>
        /// Components are found by hierarchy path; the info group is bound to the PetInfoRoot node
        /// under the pets scroll and given this form as its parent.
        /// </summary>
        public override void InstallField() {
            base.InstallField();
            m_PetInfoRootUIGroup = Activator.CreateInstance<PetInfoRootUIGroup>();
            m_PetInfoRootUIGroup.BindGameObject(Transform.Find("Root/PetsScroll/PetInfoRoot").gameObject);
            m_PetInfoRootUIGroup.BindParent(this);
            m_DogsToggle = Transform.Find("Root/ToggleGroup/Dogs").GetComponent<Toggle>();
            m_CatsToggle = Transform.Find("Root/ToggleGroup/Cats").GetComponent<Toggle>();
            m_PetsScrollScrollRect = Transform.Find("Root/PetsScroll").GetComponent<ScrollRect>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// Forwards the form's init, update, open and dispose steps to the info sub-group so it
        /// follows the panel's lifecycle.
        /// </summary>
        public override void InitSubUIGroup(object userData) {
            base.InitSubUIGroup(userData);
            m_PetInfoRootUIGroup.OnInit(userData);
        }

        public override void UpdateSubUIGroup() {
            base.UpdateSubUIGroup();
            m_PetInfoRootUIGroup.OnUpdate();
        }

        public override void OpenSubUIGroup(object userData) {
            base.OpenSubUIGroup(userData);
            m_PetInfoRootUIGroup.OnFormOpen(userData);
        }

        public override void DisposeSubUIGroup() {
            base.DisposeSubUIGroup();
            m_PetInfoRootUIGroup.Release();
        }

    }
}
