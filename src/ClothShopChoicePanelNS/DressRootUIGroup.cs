/*
 * Shows the clothing set chosen in ClothYearData as a 3D preview with one row of option buttons
 * per cloth texture group, and lets the player switch options and see how many groups differ from
 * their defaults. OnOpen resolves the model's component key lists, rebuilds the rows through
 * LoadClothUI or LoadBodySkinUI, and fades in while InitModelScene instantiates the preview prefab
 * and reuses a pooled model or creates one. Each option click passes through
 * AddListenerWithAudioCloth, whose isEquipOver flag lets only one equip run at a time, then
 * ChangeCloth or ChangeBodySkin writes the choice into modelData, re-equips and recounts. Both
 * dictionaries, keyed by texture group, are shared by row building, clicks, the reset button and
 * the change counter. OnClose hands the model back to the main 3D root through ResetModel and
 * releases the prefab.
 */
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Helper;
using SecondLife.Model3D;
using static SecondLife.Data.Life;
using SecondLife.Data;
using SecondLife.UI;
using SecondLife.API;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCloth;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeModel;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource;
using TMPro;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;

namespace HotFixUIForm.ClothShopChoicePanelNS
{
    public class DressRootUIGroup : UIGroupBase
    {
        /// <summary>
        /// Assigned from userData in OnOpen; its Gender, LifeStage, Version and ModelIndex drive
        /// every lookup, and a ModelIndex of 0 or more selects the jacket/pant/shoe path while a
        /// negative one selects the body-skin path.
        /// </summary>
        public ClothYearData clothYearData;
        GameObject prefabIns;
        GameObject dressTypeItem;                  
        GameObject dressTypeItemL;
        public ModelData modelData;
        GameObject clothMaterialItem;
        /// <summary>
        /// Maps each texture group key to its option buttons in display order; index 0 is the
        /// default option of that group.
        /// </summary>
        private Dictionary<string, List<GameObject>> dicClothItems;
        /// <summary>
        /// Per group key, 1 when a non-default option is selected and 0 otherwise;
        /// RefreshChangeValue sums these and OnReset reads them.
        /// </summary>
        private Dictionary<string, int> dicClothItemsChangeValue;
        private SpecificStrangerData npc;
        /// <summary>
        /// Preview models kept across openings and matched by life stage, gender and ModelIndex in
        /// InitModelScene.
        /// </summary>
        public List<ModelData> modelDataPool;
        /// <summary>
        /// False while a click handler's equip is being awaited; clicks arriving in that window are
        /// dropped.
        /// </summary>
        public bool isEquipOver = true;
        /// <summary>
        /// Component key lists of the current model entry, filled by GetPosInfo; GetModelIdx looks
        /// a key up in them to find its slot index.
        /// </summary>
        List<string> jacketComponents;
        List<string> pantComponents;
        List<string> shoeComponents;

        WeddingDatabase weddingDatabase => DatabaseSet.GetDatabase<WeddingDatabase>();
        IRepository Repository => App.Make<IRepository>();
        ILifeDashboard Dashboard => App.Make<ILifeDashboard>();
        IFixedRandom FixedRandom => App.Make<IFixedRandom>();
        IMessageBus MessageBus => App.Make<IMessageBus>();

        /// <summary>
        /// Reset at the start of each load call and incremented once per texture group visited,
        /// including groups with no textures.
        /// </summary>
        int changeCount;
        /// <summary>
        /// Prefab templates and collections are created once here, before any OnOpen; the pack
        /// button listener is also registered only here.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            dressTypeItem = DatabaseSet.GetAsset<GameObject>("DressTypeItem");
            dressTypeItemL = DatabaseSet.GetAsset<GameObject>("DressTypeItemL");
            clothMaterialItem = DatabaseSet.GetAsset<GameObject>("ClothMaterialItem");
            dicClothItems = new Dictionary<string, List<GameObject>>();
            modelDataPool = new List<ModelData>();      
            dicClothItemsChangeValue = new Dictionary<string, int>();

            OnBuyButton();
        }
        /// <summary>
        /// The order matters: userData must be cast before GetPosInfo and RefreshPanle read it, and
        /// the change label and reset button are set up only after the model scene has loaded.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            clothYearData = (ClothYearData)userData;
            // The pool is emptied only while the behavior has not been triggered in the current
            // life; marking it afterwards lets later openings reuse cached models.
            if (!CurrentLife.IsBehaviorTriggered("YearsClothShopModelData"))
            {
                modelDataPool.Clear();
                CurrentLife.TriggerBehavior("YearsClothShopModelData");
            }
            isEquipOver = true;
            OnReturnBtn();
            GetPosInfo();
            RefreshPanle();
            // The parent panel stays hidden while ShowFade awaits the model scene and is shown
            // again once the model is ready.
            m_Parent.GameObject.SetActive(false);
            await UIAnim.ShowFade(GameObject, InitModelScene());
            m_Parent.GameObject.SetActive(true);
            RefreshLable();
            OnReset();
        }

        public override void OnClose(object userData)
        {
            // Releasing the preview here means every OnOpen starts with a fresh prefab instance.
            base.OnClose(userData);
            ResetModel();
        }
        /// <summary>
        /// Picks the male or female jacket list for the stage and returns the entry matching both
        /// Version and ModelIndex of clothYearData; LoadClothUI accepts a null result and then
        /// builds no rows.
        /// </summary>
        private LifeClothBase GetJacketData(EnumGender gender, EnumLifeStage stage)
        {
            LifeClothBase data;
            if (gender == EnumGender.Male)
            {
                data = m_Parent.clothDatabase.MaleJacketResources[stage].Find(o => o.Version == clothYearData.Version && o.ModelIndex == clothYearData.ModelIndex);
            }
            else
            {
                data = m_Parent.clothDatabase.FemaleJacketResources[stage].Find(o => o.Version == clothYearData.Version && o.ModelIndex == clothYearData.ModelIndex);
            }
            return data;
        }

        /// <summary>
        /// Same lookup as GetJacketData, over the pant lists.
        /// </summary>
        private LifeClothBase GetPantData(EnumGender gender, EnumLifeStage stage)
        {
            LifeClothBase data;
            if (gender == EnumGender.Male)
            {
                data = m_Parent.clothDatabase.MalePantResources[stage].Find(o => o.Version == clothYearData.Version && o.ModelIndex == clothYearData.ModelIndex);
            }
            else
            {
                data = m_Parent.clothDatabase.FemalePantResources[stage].Find(o => o.Version == clothYearData.Version && o.ModelIndex == clothYearData.ModelIndex);
            }
            return data;
        }

        /// <summary>
        /// Same lookup as GetJacketData, over the shoe lists.
        /// </summary>
        private LifeClothBase GetShoeData(EnumGender gender, EnumLifeStage stage)
        {
            LifeClothBase data;
            if (gender == EnumGender.Male)
            {
                data = m_Parent.clothDatabase.MaleShoeResources[stage].Find(o => o.Version == clothYearData.Version && o.ModelIndex == clothYearData.ModelIndex);
            }
            else
            {
                data = m_Parent.clothDatabase.FemaleShoeResources[stage].Find(o => o.Version == clothYearData.Version && o.ModelIndex == clothYearData.ModelIndex);
            }
            return data;
        }

        /// <summary>
        /// Matches on Version only, because this path is taken when ModelIndex is negative and
        /// holds no model entry.
        /// </summary>
        private LifeBodyCloth GetBodySkinData(EnumGender gender, EnumLifeStage stage)
        {
            LifeBodyCloth data;
            if (gender == EnumGender.Male)
            {
                data = m_Parent.clothDatabase.MaleBodySkinResources[stage].Find(o => o.Version == clothYearData.Version);
            }
            else
            {
                data = m_Parent.clothDatabase.FemaleBodySkinResources[stage].Find(o => o.Version == clothYearData.Version);
            }
            return data;
        }
        /// <summary>
        /// A ModelIndex of -1 is read as 0, so the body-skin case still reads the stage's first
        /// model entry.
        /// </summary>
        private void GetPosInfo()
        {
            var modelIndex = clothYearData.ModelIndex;
            if (modelIndex == -1)
            {
                modelIndex = 0;
            }
            if (clothYearData.Gender == EnumGender.Male)
            {
                shoeComponents = m_Parent.clothDatabase.MaleModelResources[clothYearData.LifeStage][modelIndex].ShoeComponents;
                pantComponents = m_Parent.clothDatabase.MaleModelResources[clothYearData.LifeStage][modelIndex].PantComponents;
                jacketComponents = m_Parent.clothDatabase.MaleModelResources[clothYearData.LifeStage][modelIndex].JacketComponents;
            }
            else
            {
                shoeComponents = m_Parent.clothDatabase.FemaleModelResources[clothYearData.LifeStage][modelIndex].ShoeComponents;
                pantComponents = m_Parent.clothDatabase.FemaleModelResources[clothYearData.LifeStage][modelIndex].PantComponents;
                jacketComponents = m_Parent.clothDatabase.FemaleModelResources[clothYearData.LifeStage][modelIndex].JacketComponents;
            }
        }
        /// <summary>
        /// Existing listeners are removed first so repeated openings do not stack handlers;
        /// returning closes this group and reopens the choose-cloth group with the parent's last
        /// cloth list.
        /// </summary>
        public void OnReturnBtn()
        {
            m_Parent.m_ReturnButton.onClick.RemoveAllListeners();
            m_Parent.m_ReturnButton.AddReturnListenerWithAudio(() => {
                Close();
                m_Parent.m_ChooseClothRootUIGroup.Open(m_Parent.lastLifeClothBases);
            });
        }

        /// <summary>
        /// Old rows and both dictionaries are cleared first, because the load methods add keys with
        /// Dictionary.Add, which throws on a key that is already present.
        /// </summary>
        private void RefreshPanle()
        {
            m_DressChoiceContentRectTransform.ClearChilds();
            dicClothItems.Clear();
            dicClothItemsChangeValue.Clear();
            m_Parent.m_DressRootUIGroup.Transform.Find("DressBgIcon").GetComponent<Image>().sprite = m_Parent.iconAtlas.GetSprite(m_Parent.clothGender == EnumGender.Female?"Img_Change_Female":"Img_Change_Male");
            m_TitleLableTextMeshProUGUI.text = clothYearData.ClothName + CoreMain.Loc.GS("[ClothShopChoicePanel.ClothSuitT]");
           
            if (clothYearData.ModelIndex >= 0)
            {
                var jacketData = GetJacketData(clothYearData.Gender, clothYearData.LifeStage);
                var pantData = GetPantData(clothYearData.Gender, clothYearData.LifeStage);
                var shoeData = GetShoeData(clothYearData.Gender, clothYearData.LifeStage);
                // The three calls are not awaited and share both dictionaries, so a group key must
                // not appear in more than one of the jacket, pant and shoe entries.
                LoadClothUI(jacketData, ClothDatabase.ShowClothType.Jacket);
                LoadClothUI(pantData, ClothDatabase.ShowClothType.Pant);
                LoadClothUI(shoeData, ClothDatabase.ShowClothType.Shoe);
            }
            else
            {
                var data = GetBodySkinData(clothYearData.Gender, clothYearData.LifeStage);
                LoadBodySkinUI(data, ClothDatabase.ShowClothType.BodySkin);
            }
        }
        /// <summary>
        /// For each texture group with at least one texture, builds a titled row holding one button
        /// per texture; being async void, rows fill in as icons load, after RefreshPanle has
        /// already returned.
        /// </summary>
        private async void LoadClothUI(LifeClothBase data, ClothDatabase.ShowClothType clothType)
        {
            int idx = 0;
            changeCount = 0;
            if (data != null && data.ClothTextures != null && data.ClothTextures.Count > 0)
            {

                foreach (var item in data.ClothTextures)
                {
                    if (item.Value.Count > 0)
                    {
                        dicClothItems.Add(item.Key, new List<GameObject>());
                        dicClothItemsChangeValue.Add(item.Key, 0);
                        GameObject dressTypeItemLocal;
                        // Groups with more than four options use the larger row template: five
                        // textures take dressTypeItemL, four take dressTypeItem.
                        if (item.Value.Count > 4)
                        {
                            dressTypeItemLocal = GameObject.Instantiate(dressTypeItemL, m_DressChoiceContentRectTransform);
                        }
                        else
                        {
                            dressTypeItemLocal = GameObject.Instantiate(dressTypeItem, m_DressChoiceContentRectTransform);
                        }
                        var str = GetClothTitleName(item.Key);
                        // Only groups titled as decoration get a number, counted per call: two
                        // unknown keys in one jacket entry become decoration 1 and decoration 2,
                        // and the count restarts for the pant entry.
                        if (str == CoreMain.Loc.GS("[ClothShopChoicePanel.ClothZhuangShiT]")) 
                        {
                            str = $"{str}{++idx}";                        
                        }
                        dressTypeItemLocal.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = str;
                        var root = dressTypeItemLocal.transform.Find("ClothMaterialRoot/Viewport/Content");
                        for (var i = 0; i < item.Value.Count; i++)
                        {
                            var itemIns = GameObject.Instantiate(clothMaterialItem, root);

                            var icon = itemIns.transform.Find("Mask/Icon").GetComponent<RawImage>();
                            // The icon list under the same key is read by the same index, so it
                            // needs at least as many entries as the texture group.
                            icon.texture = await CustomHelper.LoadTexture2D(data.ClothIconTextures[item.Key][i], this);

                            dicClothItems[item.Key].Add(itemIns);
                            var btn = itemIns.GetComponent<Button>();
                            // Copies keep each closure's own values; iIdx is the option index and
                            // jIdx the component slot, passed to ChangeCloth as j and i
                            // respectively.
                            int iIdx = i;
                            int jIdx = GetModelIdx(item.Key, clothType);
                            AddListenerWithAudioCloth(btn, () => ChangeCloth(jIdx, iIdx,item.Key, clothType));
                        }
                        // Option 0 starts marked as selected, which matches the change value of 0
                        // added above.
                        dicClothItems[item.Key][0].transform.Find("Sign").gameObject.SetActive(true);
                    }
                    changeCount++;
                }
            }

        }

        /// <summary>
        /// Wraps the body-skin icon list in a one-entry dictionary keyed by the localized suit
        /// title, so the same row-building steps apply and each button calls ChangeBodySkin
        /// instead.
        /// </summary>
        private async void LoadBodySkinUI(LifeBodyCloth data1, ClothDatabase.ShowClothType clothType)
        {
            changeCount = 0;            
            var data = new Dictionary<string, List<AssetReferenceTexture2D>>() {
                            {CoreMain.Loc.GS("[ClothShopChoicePanel.ClothSuitT]"),data1.ClothIconTextures}}; 
            if (data != null && data.Count > 0)
            {

                foreach (var item in data)
                {
                    if (item.Value.Count > 0)
                    {
                        dicClothItems.Add(item.Key, new List<GameObject>());
                        dicClothItemsChangeValue.Add(item.Key, 0);
                        GameObject dressTypeItemLocal;
                        if (item.Value.Count > 4)
                        {
                            dressTypeItemLocal = GameObject.Instantiate(dressTypeItemL, m_DressChoiceContentRectTransform);
                        }
                        else
                        {
                            dressTypeItemLocal = GameObject.Instantiate(dressTypeItem, m_DressChoiceContentRectTransform);
                        }
                        var str = CoreMain.Loc.GS("[ClothShopChoicePanel.ClothSuitT]");
                        dressTypeItemLocal.transform.Find("TitleLable").GetComponent<TextMeshProUGUI>().text = str;
                        var root = dressTypeItemLocal.transform.Find("ClothMaterialRoot/Viewport/Content");
                        for (var i = 0; i < item.Value.Count; i++)
                        {
                            var itemIns = GameObject.Instantiate(clothMaterialItem, root);

                            var icon = itemIns.transform.Find("Mask/Icon").GetComponent<RawImage>();
                            icon.texture = await CustomHelper.LoadTexture2D(data[item.Key][i], this);

                            dicClothItems[item.Key].Add(itemIns);
                            var btn = itemIns.GetComponent<Button>();
                            int iIdx = i;
                            AddListenerWithAudioCloth(btn, () => ChangeBodySkin(item.Key, iIdx));
                        }
                        dicClothItems[item.Key][0].transform.Find("Sign").gameObject.SetActive(true);
                    }
                    changeCount++;
                }
            }
        }

        /// <summary>
        /// 根据key获取大类显示名称
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private string GetClothTitleName(string s)
        {
            // Four fixed keys get their own titles; any other key falls through to the decoration
            // title, which LoadClothUI then numbers.
            if(s == "yifu")
            {
               return CoreMain.Loc.GS("[ClothShopChoicePanel.ClothYiFuT]");
            }
            if (s == "kuzi")
            {
                return CoreMain.Loc.GS("[ClothShopChoicePanel.ClothKuZiT]");
            }

            if (s == "wazi")
            {
                return CoreMain.Loc.GS("[ClothShopChoicePanel.ClothWaZiT]");
            }
            
            if (s == "xiezi")
            {
                return CoreMain.Loc.GS("[ClothShopChoicePanel.ClothXieZiT]");
            }
           return CoreMain.Loc.GS("[ClothShopChoicePanel.ClothZhuangShiT]");
        }

        /// <summary>
        /// Returns the key's position in the component list of the given piece, or 0 when it is
        /// absent; for example, with jacketComponents of yifu and wazi, key wazi gives 1.
        /// </summary>
        private int GetModelIdx(string s, ClothDatabase.ShowClothType clothType)
        {
            List<string> list = null;
            // Only Jacket, Pant and Shoe are handled; LoadBodySkinUI never calls this method.
            switch (clothType)
            {
                case ClothDatabase.ShowClothType.Jacket:
                    list = jacketComponents;
                    break;
                case ClothDatabase.ShowClothType.Pant:
                    list = pantComponents;
                    break;
                case ClothDatabase.ShowClothType.Shoe:
                    list = shoeComponents;
                    break;
            }
            for (int j = 0; j < list.Count; j++)
            {
                if (list[j] == s)
                {
                    return j;
                }
            }
            return 0;           
        }

        /// <summary>
        /// Maps the parent's life stage to the fixed age passed to GetSpecificStrangerData; any
        /// stage not listed uses 16.
        /// </summary>
        private int GetAge()
        {
            switch (m_Parent.lifeStage)
            {            
                case EnumLifeStage.Teenager:
                    return 2;
                case EnumLifeStage.YoungAdult:
                    return 9;
                case EnumLifeStage.Adult:
                    return 16;
                case EnumLifeStage.MiddleAgedAdult:
                    return 40;
                case EnumLifeStage.Elderly:
                    return 62;
                default:
                    return 16;
            }
        }

        /// <summary>
        /// Here i is the component slot and j the option index; choosing option 2 in a pant group
        /// at slot 0 marks that button, sets the group's change value to 1, writes PantIndexs[0] =
        /// 2, re-equips and recounts.
        /// </summary>
        private async UniTask ChangeCloth(int i, int j, string s, ClothDatabase.ShowClothType clothType)
        {
                for (var j1 = 0; j1 < dicClothItems[s].Count; j1++)
                {
                    dicClothItems[s][j1].transform.Find("Sign").gameObject.SetActive(false);
                    if (j1 == j)
                    {
                        dicClothItems[s][j1].transform.Find("Sign").gameObject.SetActive(true);
                    }

                    // The value depends only on j, so it ends as 1 for any non-default option and
                    // 0 for option 0.
                    if (j != 0)
                    {
                    dicClothItemsChangeValue[s] = 1;
                    }
                    else
                    {
                    dicClothItemsChangeValue[s] = 0;
                    }
                }
            switch (clothType)
            {
                case ClothDatabase.ShowClothType.Jacket:
                    modelData.ClothData.JacketIndexs[i] = j;
                    break;
                case ClothDatabase.ShowClothType.Pant:
                    modelData.ClothData.PantIndexs[i] = j;
                    break;
                case ClothDatabase.ShowClothType.Shoe:
                    modelData.ClothData.ShoeIndexs[i] = j;
                    break;
            }
            // Awaiting the equip keeps isEquipOver false until the model has been updated.
            await modelData.ClothData.EquipCloth(modelData.Root, null, true);
            RefreshChangeValue();
        }

        /// <summary>
        /// Marks the chosen body-skin button and updates the change value like ChangeCloth, but
        /// records the choice in ModelIndex instead of an index array.
        /// </summary>
        private async UniTask ChangeBodySkin(string s,int j)
        {
            for (var j1 = 0; j1 < dicClothItems[s].Count; j1++)
            {
                dicClothItems[s][j1].transform.Find("Sign").gameObject.SetActive(false);
                if (j1 == j)
                {
                    dicClothItems[s][j1].transform.Find("Sign").gameObject.SetActive(true);
                }

                if (j != 0)
                {
                    dicClothItemsChangeValue[s] = 1;
                }
                else
                {
                    dicClothItemsChangeValue[s] = 0;
                }
            }
            // Options are stored as negative model indices: option 0 gives -1, option 2 gives -3.
            modelData.ClothData.ModelIndex = -1 - j;
            await modelData.ClothData.EquipCloth(modelData.Root, null, true);
            RefreshChangeValue();
        }
        /// <summary>
        /// Instantiates the preview prefab under the 3D root, then gets a model for the parent's
        /// stage, gender and clothYearData's ModelIndex, places it for the preview, and routes the
        /// prefab camera's render target to the preview image.
        /// </summary>
        private async UniTask InitModelScene()
        {
            prefabIns =await Addressables.InstantiateAsync(weddingDatabase.Prefab, CustomHelper.MonoBridge.Root3D);
            // Matching on ClothData.ModelIndex relies on ResetModel restoring it after body-skin
            // choices have changed it.
            modelData = modelDataPool.Find(o => o.LifeStage == m_Parent.lifeStage && o.Gender == m_Parent.clothGender && o.ClothData.ModelIndex == clothYearData.ModelIndex);          
            if (modelData == null)
            {
                // No pooled model fits, so a stranger is generated for this stage's age and the
                // parent's gender with clothYearData's version and model index, built as a UI
                // model under the prefab, and pooled.
                npc = CustomHelper.GetSpecificStrangerData(GetAge(), m_Parent.clothGender, 100, DatabaseSet.GetDatabase<PersonalityDatabase>().GetRandomPersonality(1, new List<int>()
                    {
                        (int)EnumPersonalityID.IsDresser
                    })[0], 100, false, false, true, clothYearData.Version, clothYearData.ModelIndex);
                modelData = await ModelFactory.GetStrangerUIModel(npc, prefabIns.transform);
                modelDataPool.Add(modelData);
            }
            else
            {
                // A pooled model is moved under the new prefab, stripped of its previous clothes
                // and dressed with fresh shop cloth data for this stage, gender, model and
                // version.
                modelData.SetParent(prefabIns.transform);
                modelData.ClothData.UnEquipCloth(modelData.Root);
                modelData.ClothData = DatabaseSet.GetDatabase<ClothDatabase>().GetClothDataForClothShopByModelAndVersion(m_Parent.lifeStage, m_Parent.clothGender, clothYearData.ModelIndex, clothYearData.Version);
                await modelData.ClothData.EquipCloth(modelData.Root, null, true);
            }
            weddingDatabase.SetClothModelPosRotation(m_Parent.lifeStage, m_Parent.clothGender, ref modelData);
            var cam = prefabIns.transform.Find("Camera").GetComponent<Camera>();
            // The prefab camera renders into its target texture, which the preview image displays
            // until ResetModel clears it.
            m_RawImagePlayerRawImage.texture = cam.targetTexture;
        }

        /// <summary>
        /// Handlers return UniTask so the click gate can await them before reopening.
        /// </summary>
        public delegate UniTask callBack();
        /// <summary>
        /// Replaces any existing listener; a click is handled only while isEquipOver is true, plays
        /// the confirm sound when isFirstLv is set and the clothing sound otherwise, and reopens
        /// the gate after the callback completes.
        /// </summary>
        public void AddListenerWithAudioCloth(Button btn, callBack callback, bool isFirstLv = false)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(async () =>
            {
                if (isEquipOver) {
                    isEquipOver = false;
                    if (isFirstLv)
                    {
                        App.Make<AudioManager>().Play(EnumSfxAudio.ConfirmAndSelection);
                    }
                    else
                    {
                        App.Make<AudioManager>().Play(EnumSfxAudio.ClothingSelected);
                    }
                    await callback();
                    isEquipOver = true;
                }
            });
        }
        /// <summary>
        /// Starts the change counter at 0 and shows clothYearData's price in the money format.
        /// </summary>
        public void RefreshLable()
        {
            m_ChangeClothDesLableTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ClothShopChoicePanel.ClothChangeCount]"), 0);
            m_CostLableTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ClothShopChoicePanel.ClothFeeTotalT]"), CustomHelper.MoneyFormat(clothYearData.Price));
        }

        /// <summary>
        /// Registered once from OnInit; opens the parent's pack group.
        /// </summary>
        private void OnBuyButton()
        {
            m_PackButtonButton.AddListenerWithAudio(() => {
                m_Parent.m_PackRootUIGroup.Open();
            });

        }

        /// <summary>
        /// Does nothing once modelData is null, so a repeated call is harmless.
        /// </summary>
        public void ResetModel()
        {
            if (modelData != null)
            {
                m_RawImagePlayerRawImage.texture = null;
                // Restoring Version and ModelIndex lets the pooled model match this set again in
                // InitModelScene.
                modelData.ClothData.Version = clothYearData.Version;
                modelData.ClothData.ModelIndex = clothYearData.ModelIndex;
                // The model root must leave the prefab before ReleaseInstance destroys that
                // instance along with its children.
                modelData.Root.SetParent(App.Make<MonoBridge>().Root3D);
                modelData.ResetPosition();
                Addressables.ReleaseInstance(prefabIns);
                CustomHelper.LifeEventDispatcherRaiseEvent(Constant.UIMsg.ResetMainModelTransform);
                modelData = null;
            }
        }

        /// <summary>
        /// Sums the per-group flags: a jacket group on option 1 and two groups on option 0 give 1.
        /// </summary>
        private void RefreshChangeValue()
        {
            int result = 0;
            foreach (var item in dicClothItemsChangeValue)
            {
                result += item.Value;
            }
            m_ChangeClothDesLableTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[ClothShopChoicePanel.ClothChangeCount]"), result);
        }

        /// <summary>
        /// Each changed group is reset by clicking its option 0 through the normal handler;
        /// WaitUntil holds each click until the previous equip has finished, since the gate drops
        /// clicks while isEquipOver is false.
        /// </summary>
        private void OnReset()
        {
            m_ResetButtonButton.AddListenerWithAudio(async () => {
                foreach (var item in dicClothItems)
                {
                    for (int i = 0; i < item.Value.Count; i++)
                    {
                        if (i == 0 && dicClothItemsChangeValue[item.Key] != 0)
                        {
                            await UniTask.WaitUntil(() => isEquipOver);
                            item.Value[i].GetComponent<Button>().onClick.Invoke();
                        }
                    }
                }
            });
        }

        #region Auto Generated Code

        /// <summary>
        /// The parent supplies the cloth database, icon atlas, life stage, cloth gender, return
        /// button and sibling groups used throughout; it is set through BindParent.
        /// </summary>
        [SerializeField] ClothShopChoicePanel m_Parent;
        [SerializeField] RawImage m_RawImagePlayerRawImage;
        [SerializeField] Button m_ResetButtonButton;
        [SerializeField] TextMeshProUGUI m_TitleLableTextMeshProUGUI;
        [SerializeField] RectTransform m_DressChoiceContentRectTransform;
        [SerializeField] TextMeshProUGUI m_ChangeClothDesLableTextMeshProUGUI;
        [SerializeField] TextMeshProUGUI m_CostLableTextMeshProUGUI;
        [SerializeField] Button m_PackButtonButton;
        [SerializeField] TextMeshProUGUI m_PackButtonLableTextMeshProUGUI;
        /// <summary>
        /// Resolves each field by a fixed child path; if a path no longer exists, that line throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_RawImagePlayerRawImage = Transform.Find("RawImagePlayerBg/RawImagePlayer").GetComponent<RawImage>();
            m_ResetButtonButton = Transform.Find("RawImagePlayerBg/ResetButton").GetComponent<Button>();
            m_TitleLableTextMeshProUGUI = Transform.Find("DressChoiceBg/TitleLable").GetComponent<TextMeshProUGUI>();
            m_DressChoiceContentRectTransform = Transform.Find("DressChoiceBg/DressChoiceRoot/Viewport/DressChoiceContent").GetComponent<RectTransform>();
            m_ChangeClothDesLableTextMeshProUGUI = Transform.Find("ChangeClothDesLable").GetComponent<TextMeshProUGUI>();
            m_CostLableTextMeshProUGUI = Transform.Find("CostLable").GetComponent<TextMeshProUGUI>();
            m_PackButtonButton = Transform.Find("PackButton").GetComponent<Button>();
            m_PackButtonLableTextMeshProUGUI = Transform.Find("PackButton/PackButtonLable").GetComponent<TextMeshProUGUI>();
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
        public virtual void BindParent(ClothShopChoicePanel parent)
        {
            m_Parent = parent;
        }
        #endregion
    }
}
