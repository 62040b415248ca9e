/*
 * Runs a barber-shop panel: the player picks a household member, previews a hair style and then a
 * hair colour on that member's model, and pays for the change. OnInit gathers the eligible players
 * and binds the buttons. OnOpen fades the panel in while InitModelData builds, for each player, a
 * head icon, a UI model and a saved pair of original hair ids. Each later step rebuilds the shared
 * hair-item list, rebinds the OK button to move on, and updates the four step shortcuts through
 * RefreshAllBtnState. Previews change the live player's hair, so the exits wired after previews
 * begin call ResetDefaultHair, and only a successful payment keeps the new hair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using TMPro;

using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Model3D;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeModel;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.API;
using static SecondLife.Definition.ConstantVariable.Constant;
using SecondLife.UI;
using UnityEngine.Rendering.Universal;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    /// <summary>
    /// State is kept in index-keyed lists. In selectedIdxs and defaultIdxs, slot 0 is the player,
    /// slot 1 the hair style and slot 2 the hair colour. In progressIdx, slot 0 is the furthest
    /// step reached and slot 1 the step on screen. Steps are numbered 0 player, 1 style, 2 colour,
    /// 3 pay.
    /// </summary>
    [UIPrefabName(Name = nameof(BarberShopPanel))]
    public class BarberShopPanel : UIFormBase
    {
        //玩法列表
        private List<LifePlayer> lifePlayers;
        //玩法按钮
        private List<GameObject> playBtns;
        //当前家庭发型按钮
        private List<GameObject> hairTypeBtns;
        //当前家庭发色按钮
        private List<GameObject> hairColorplayBtns;
        //当前家庭选择的玩法按钮
        private LifePlayer selectedPlayer;
        //家庭成员所有模型
        private List<ModelData> modelDatas;
        //所有发型数据
        private WeddingDatabase weddingDatabase;
        //模型
        private ModelData selfModelData;
        /// <summary>
        /// Scene instance created from weddingDatabase.Prefab under Root3D and used as the parent
        /// of the self player's model; ResetModel releases it through Addressables.
        /// </summary>
        private GameObject prefabIns;
        //发型实例
        private AvatarDatabase avatarDatabase;
        /// <summary>
        /// Styles offered to the selected player, filtered by life stage and gender and rebuilt on
        /// each style step. Positions in this list serve as hair ids, so selectedIdxs[1] and
        /// defaultIdxs[1] index into it.
        /// </summary>
        private List<HairAvatar> hairAvatars;
        /// <summary>
        /// Colour textures of the chosen style; their count sets how many colour items the colour
        /// step builds.
        /// </summary>
        private List<AssetReferenceTexture2D> hairTextures;
        //0 -- 家庭成员  1 -- 发型 2 -- 发色 
        private List<int> selectedIdxs;
        //默认ID
        private List<int> defaultIdxs;
        //发型发色价格
        private int hairTypeCost = 0, hairColorCost = 0;
        // 0 -- 状态  1 -- 当前UI
        private List<int> progressIdx;
        //发型 发色 只需改一个
        private List<Vector2Int> vector2Ints;
        //快捷按钮
        private List<Button> seleButtons;
        //是否换了其他人
        private bool changePlayer;
        
        #region OnAwake

        [SerializeField ]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI = null;
        [SerializeField ]
        private RectTransform m_BarberShopRootRectTransform = null;
        [SerializeField ]
        private RawImage m_RawHeadRawImage = null;
        [SerializeField ]
        private Button m_DeskBtnButton = null;
        [SerializeField ]
        private Toggle m_TogPlayerToggle = null;
        [SerializeField ]
        private Toggle m_TogHairTypeToggle = null;
        [SerializeField ]
        private Toggle m_TogHairColorToggle = null;
        [SerializeField ]
        private Toggle m_TogPayToggle = null;
        [SerializeField ]
        private TextMeshProUGUI m_SelectPlayerLabelTextMeshProUGUI = null;
        [SerializeField ]
        private Button m_BtnOkButton = null;
        [SerializeField ]
        private TextMeshProUGUI m_BtnOkLabelTextMeshProUGUI = null;
        [SerializeField ]
        private TextMeshProUGUI m_CurCostLabelTextMeshProUGUI = null;
        [SerializeField ]
        private Image m_MaskImage = null;
        [SerializeField ]
        private ScrollRect m_ScrollPlayerScrollRect = null;
        [SerializeField ]
        private ScrollRect m_ScrollHairItemScrollRect = null;
        [SerializeField ]
        private RectTransform m_SeleBtnRootRectTransform = null;
        [SerializeField ]
        private Button m_SeleBtn0Button = null;
        [SerializeField ]
        private Button m_SeleBtn1Button = null;
        [SerializeField ]
        private Button m_SeleBtn2Button = null;
        [SerializeField ]
        private Button m_SeleBtn3Button = null;
        [SerializeField ]
        private RectTransform m_HeadIconRootRectTransform = null;
        [SerializeField ]
        private RawImage m_PersonHeadRawImage = null;
        [SerializeField ]
        private TextMeshProUGUI m_ApplationLabelTextMeshProUGUI = null;
        [SerializeField ]
        private RectTransform m_HairItemRectTransform = null;
        [SerializeField ]
        private Button m_ReturnButton = null;
        [SerializeField ]
        private RectTransform m_PackRootRectTransform = null;
        [SerializeField ]
        private TextMeshProUGUI m_PackCostLableTextMeshProUGUI = null;
        [SerializeField ]
        private Button m_BuyButtonButton = null;
        [SerializeField ]
        private Button m_CancleButtonButton = null;
        [SerializeField ]
        private RawImage m_PackRawHeadRawImage = null;
        [SerializeField ]
        private ParticleSystem m_HaircutTransition_FXParticleSystem = null;

        /// <summary>
        /// Binds every serialized reference by hierarchy path. If a child in the prefab is renamed
        /// or moved, Find returns null and the chained GetComponent call throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_BarberShopRootRectTransform = Transform.Find("Root/BarberShopRoot").GetComponent<RectTransform>();
            m_RawHeadRawImage = Transform.Find("Root/BarberShopRoot/DeskBg/RawHead").GetComponent<RawImage>();
            m_DeskBtnButton = Transform.Find("Root/BarberShopRoot/DeskBg/DeskBtn").GetComponent<Button>();
            m_TogPlayerToggle = Transform.Find("Root/BarberShopRoot/DownBg/TogRoot/TogPlayer").GetComponent<Toggle>();
            m_TogHairTypeToggle = Transform.Find("Root/BarberShopRoot/DownBg/TogRoot/TogHairType").GetComponent<Toggle>();
            m_TogHairColorToggle = Transform.Find("Root/BarberShopRoot/DownBg/TogRoot/TogHairColor").GetComponent<Toggle>();
            m_TogPayToggle = Transform.Find("Root/BarberShopRoot/DownBg/TogRoot/TogPay").GetComponent<Toggle>();
            m_SelectPlayerLabelTextMeshProUGUI = Transform.Find("Root/BarberShopRoot/DownBg/SelectPlayerLabel").GetComponent<TextMeshProUGUI>();
            m_BtnOkButton = Transform.Find("Root/BarberShopRoot/DownBg/BtnOk").GetComponent<Button>();
            m_BtnOkLabelTextMeshProUGUI = Transform.Find("Root/BarberShopRoot/DownBg/BtnOk/BtnOkLabel").GetComponent<TextMeshProUGUI>();
            m_CurCostLabelTextMeshProUGUI = Transform.Find("Root/BarberShopRoot/DownBg/CurCostLabel").GetComponent<TextMeshProUGUI>();
            m_MaskImage = Transform.Find("Root/BarberShopRoot/DownBg/Mask").GetComponent<Image>();
            m_ScrollPlayerScrollRect = Transform.Find("Root/BarberShopRoot/DownBg/ScrollPlayer").GetComponent<ScrollRect>();
            m_ScrollHairItemScrollRect = Transform.Find("Root/BarberShopRoot/DownBg/ScrollHairItem").GetComponent<ScrollRect>();
            m_SeleBtnRootRectTransform = Transform.Find("Root/BarberShopRoot/DownBg/SeleBtnRoot").GetComponent<RectTransform>();
            m_SeleBtn0Button = Transform.Find("Root/BarberShopRoot/DownBg/SeleBtnRoot/SeleBtn0").GetComponent<Button>();
            m_SeleBtn1Button = Transform.Find("Root/BarberShopRoot/DownBg/SeleBtnRoot/SeleBtn1").GetComponent<Button>();
            m_SeleBtn2Button = Transform.Find("Root/BarberShopRoot/DownBg/SeleBtnRoot/SeleBtn2").GetComponent<Button>();
            m_SeleBtn3Button = Transform.Find("Root/BarberShopRoot/DownBg/SeleBtnRoot/SeleBtn3").GetComponent<Button>();
            m_HeadIconRootRectTransform = Transform.Find("temp/HeadIconRoot").GetComponent<RectTransform>();
            m_PersonHeadRawImage = Transform.Find("temp/HeadIconRoot/HeadIcon/PersonHead").GetComponent<RawImage>();
            m_ApplationLabelTextMeshProUGUI = Transform.Find("temp/HeadIconRoot/HeadIcon/ApplationRoot/ApplationLabel").GetComponent<TextMeshProUGUI>();
            m_HairItemRectTransform = Transform.Find("temp/HairItem").GetComponent<RectTransform>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
            m_PackRootRectTransform = Transform.Find("PackRoot").GetComponent<RectTransform>();
            m_PackCostLableTextMeshProUGUI = Transform.Find("PackRoot/PackRootBg/CostLableBg/PackCostLable").GetComponent<TextMeshProUGUI>();
            m_BuyButtonButton = Transform.Find("PackRoot/PackRootBg/BuyButton").GetComponent<Button>();
            m_CancleButtonButton = Transform.Find("PackRoot/PackRootBg/CancleButton").GetComponent<Button>();
            m_PackRawHeadRawImage = Transform.Find("PackRoot/PackDesk/PackRawHead").GetComponent<RawImage>();
            m_HaircutTransition_FXParticleSystem = Transform.Find("HaircutTransition_FX").GetComponent<ParticleSystem>();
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
        /// GetAllCanBarberPlayer must run before BindBtns, because OnSeleAllBtn iterates
        /// seleButtons, which that method creates.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            GetAllCanBarberPlayer();
            BindBtns();
        }
        
        /// <summary>
        /// The haircut effect is paused so it stays hidden until CutHairEffect restarts it; the
        /// fade-in runs while InitModelData loads the models.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_HaircutTransition_FXParticleSystem.Pause();
            await UIAnim.ShowFade(GameObject, InitModelData());
        }
        /// <summary>
        /// ResetModel uses selfModelData and prefabIns, which InitModelScene assigns, and it runs
        /// before the form is released and its assets cleared.
        /// </summary>
        public override void OnClose(object userData, Action closeComplete)
        {
            base.OnClose(userData,closeComplete);
            ResetModel();
            CoreHotFix.UI.Release<BarberShopPanel>();
            CustomHelper.ClearAssetsInPlace(this);
        }
        #endregion

        /// <summary>
        /// Wires the fixed buttons once. The desk button opens the player step, the OK button it
        /// binds leads to the style step, and the cancel button on the pay sheet restores the
        /// selected player's hair before closing.
        /// </summary>
        private void BindBtns()
        {
            // The player-step shortcut stays inert until the desk is clicked, and the desk handler
            // turns it back on.
            m_SeleBtn0Button.enabled = false;
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
            });
            //选人回调
            CustomHelper.AddListenerWithAudio(m_DeskBtnButton, async () =>
            {
                // Setting changePlayer makes OnBtnSeleHairType read the default style and colour
                // from the chosen player's model.
                changePlayer = true;
                m_SeleBtn0Button.enabled = true;
                m_DeskBtnButton.gameObject.SetActive(false);
                m_BtnOkLabelTextMeshProUGUI.text = "确定人选";
                m_ScrollPlayerScrollRect.gameObject.SetActive(true);
                m_ScrollHairItemScrollRect.gameObject.SetActive(false);
                m_TogPlayerToggle.isOn = true;
                m_SelectPlayerLabelTextMeshProUGUI.gameObject.SetActive(false);
                m_RawHeadRawImage.gameObject.SetActive(true);
                playBtns[selectedIdxs[0]].transform.Find("Select").gameObject.SetActive(true);
                // Index 0 is the self player, because GetAllCanBarberPlayer adds it first;
                // clicking a head icon replaces selectedPlayer.
                selectedPlayer = lifePlayers[0];
                m_BtnOkButton.gameObject.SetActive(true);
                //选择玩法 --- 进入选择发型
                CustomHelper.AddListenerWithAudio(m_BtnOkButton, () =>
                {
                    progressIdx[0] = 1;
                    RefreshAllBtnState(1);
                    OnBtnSeleHairType();
                }, false);
                // When only the self player is eligible there is nothing to choose, so the player
                // step is skipped and the style step opens straight away.
                if (lifePlayers.Count <= 1)
                {
                    progressIdx[0] = 1;
                    RefreshAllBtnState(1);
                    OnBtnSeleHairType();
                }
            }, false);
            //取消按钮
            CustomHelper.AddListenerWithAudio(m_CancleButtonButton,  () =>
            {
                ResetDefaultHair();
                CoreHotFix.UI.Close(this);
            }, false);
            // The step shortcuts are bound once here; their handlers check progressIdx when
            // clicked, not when bound.
            OnSeleAllBtn();
        }

        #region OnSelePlayer

        //初始化模型数据
        private async UniTask InitModelData()
        {
            //先初始化第一个主角
            InitModelScene().Forget();
            // Players load one after another with awaits, so modelDatas, vector2Ints and playBtns
            // grow in lifePlayers order and index i means the same player in all four lists. Each
            // icon's handler ignores a repeat click, then moves the big portrait and the Select
            // marker to that player.
            for (int i = 0; i < lifePlayers.Count; i++)
            {
                // The for-loop variable is shared by all iterations, so each lambda captures its
                // own copy of the index.
                int idx = i;
                var player = lifePlayers[i];
                //初始化列表
                GameObject obj = UnityEngine.Object.Instantiate(m_HeadIconRootRectTransform.gameObject,m_ScrollPlayerScrollRect.content);
                CustomHelper.AddListenerWithAudio( obj.transform.Find("HeadIcon").GetComponent<Button>(), () =>
                {
                    DebugDev.LogError($"{lifePlayers[idx].FullName}");
                    if (selectedIdxs[0] == idx)
                        return;
                    selectedIdxs[0] = idx;
                    selectedPlayer = lifePlayers[idx];
                    CustomHelper.SetCameraRT(modelDatas[idx], EnumPlayerModelCamera.UI_PersonHead,  m_RawHeadRawImage);
                    for (int j = 0; j < playBtns.Count; j++)
                    {
                       playBtns[j].transform.Find("Select").gameObject.SetActive(false);
                    }
                    playBtns[idx].transform.Find("Select").gameObject.SetActive(true);
                }, false);
                ModelData modelData = await ModelFactory.GetUIModel(player,null);
                modelDatas.Add(modelData);
                // Records the player's hair before any preview; ResetDefaultHair restores from
                // this pair.
                vector2Ints.Add(new Vector2Int(modelData.Avatar.HairID, modelData.Avatar.HairTexID));
                CustomHelper.SetCameraRT(modelData,EnumPlayerModelCamera.UI_Head,obj.transform.Find("HeadIcon/PersonHead").GetComponent<RawImage>());
                obj.transform.Find("HeadIcon/ApplationRoot/ApplationLabel").GetComponent<TextMeshProUGUI>().text = player.FullName;
                // The first player's portrait also feeds the main head image. That image is hidden
                // after the loop and shown again when the desk is clicked.
                if (idx == 0)
                {
                    CustomHelper.SetCameraRT(modelData, EnumPlayerModelCamera.UI_PersonHead, m_RawHeadRawImage);
                }
                playBtns.Add(obj);
            }
            //回复
            m_RawHeadRawImage.gameObject.SetActive(false);
        }

        //获取能进入理发馆的角色
        private void GetAllCanBarberPlayer()
        {
            // Finds the four shortcut buttons by name, SeleBtn0 to SeleBtn3, one per step.
            // RefreshAllBtnState and OnSeleAllBtn walk this list, so its count must match the
            // number of steps.
            seleButtons = new List<Button>();
            for (int i = 0; i < 4; i++)
            {
                int idx = i;
                Button button = m_SeleBtnRootRectTransform.Find($"SeleBtn{idx}").GetComponent<Button>();
                seleButtons.Add(button);
            }
            // The selections start at the first player with style and colour 0, and the progress
            // starts at step 0, shown on step 0.
            progressIdx = new List<int>() { 0, 0 };
            selectedIdxs = new List<int>() { 0, 0, 0 };
            defaultIdxs = new List<int>() { 0, 0, 0 };
            hairTypeBtns = new List<GameObject>();
            hairColorplayBtns = new List<GameObject>();
            avatarDatabase = DatabaseSet.GetDatabase<AvatarDatabase>();
            weddingDatabase = DatabaseSet.GetDatabase<WeddingDatabase>();
            lifePlayers = new List<LifePlayer>();
            playBtns = new List<GameObject>();
            modelDatas = new List<ModelData>();
            vector2Ints = new List<Vector2Int>();
            // The self player goes first so index 0 always refers to it; relatives come next, then
            // other family members, each filtered by GetAvaliablePlayers.
            lifePlayers.Add(LifePlayer.SelfPlayer);
            lifePlayers.AddRange(GetAvaliablePlayers(LocStr.Relative));
            lifePlayers.AddRange(GetAvaliablePlayers(LocStr.FamilyMember));
        }
      
        /// <summary>
        /// Instantiates the scene prefab and builds the self player's model under it, positioned by
        /// weddingDatabase. InitModelData starts this without awaiting, so the head icons load
        /// alongside it.
        /// </summary>
        private async UniTask InitModelScene()
        {
            prefabIns = await Addressables.InstantiateAsync(weddingDatabase.Prefab, CustomHelper.MonoBridge.Root3D,false);
            selfModelData = await ModelFactory.GetUIModel(LifePlayer.SelfPlayer, prefabIns.transform);
            weddingDatabase.SetPosRotation(LifePlayer.SelfPlayer, ref selfModelData);
        } 

        /// <summary>
        /// Clears the three raw images and returns the self model to its position. It then releases
        /// the scene instance and raises an event so the main model restores its transform.
        /// </summary>
        private void ResetModel()
        {
            m_RawHeadRawImage.texture = null;
            m_PackRawHeadRawImage.texture = null;
            m_PersonHeadRawImage.texture = null;
            selfModelData.ResetPosition();
            Addressables.ReleaseInstance(prefabIns);
            CustomHelper.LifeEventDispatcherRaiseEvent(UIMsg.ResetMainModelTransform);
        }        

        /// <summary>
        /// Remembers which player was selected before the user picks again. For example, if the
        /// last index was 0 and the user confirms index 2, the OK handler restores player 0's hair
        /// and sets changePlayer so the style step reloads defaults for player 2.
        /// </summary>
        private async void OnBtnSelePlayer()
        {
            ResetSelePlayer();
            int lastPlayerIdx = selectedIdxs[0];
            m_DeskBtnButton.gameObject.SetActive(false);
            m_BtnOkLabelTextMeshProUGUI.text = "确定人选";
            m_CurCostLabelTextMeshProUGUI.text = string.Empty;
            m_TogPlayerToggle.isOn = true;
            m_SelectPlayerLabelTextMeshProUGUI.gameObject.SetActive(false);
            playBtns[selectedIdxs[0]].transform.Find("Select").gameObject.SetActive(true);
            selectedPlayer = lifePlayers[0];
            m_BtnOkButton.gameObject.SetActive(true);
            CustomHelper.AddListenerWithAudio(m_BtnOkButton, () =>
            {
                //换了人，恢复上一个人的发型
                if (selectedIdxs[0] != lastPlayerIdx)
                {
                    ResetDefaultHair(lastPlayerIdx);
                    changePlayer = true;
                }
                progressIdx[0] = 1;
                RefreshAllBtnState(1);
                OnBtnSeleHairType();
            }, false);
        }

        #endregion

        #region OnSeleHairType

        /// <summary>
        /// Builds one item per style for the selected player and marks both the current choice and
        /// the original style. Clicking an item prices it and previews it on the model; OK then
        /// moves to the colour step.
        /// </summary>
        private void OnBtnSeleHairType()
        {
            ClearHairItem();
            // From this step on, leaving with Return also restores the selected player's saved
            // hair.
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton, () =>
            {
                CoreHotFix.UI.Close(this);
                ResetDefaultHair();
            });
            m_BtnOkButton.gameObject.SetActive(true);
            // Defaults are read only when the player changed. Coming back through a shortcut keeps
            // the first defaults, because by then the model may already carry a preview that must
            // not be taken as the original.
            if (changePlayer)
            {
                defaultIdxs[1] = modelDatas[selectedIdxs[0]].Avatar.HairID;
                selectedIdxs[1] = defaultIdxs[1];
                defaultIdxs[2] = modelDatas[selectedIdxs[0]].Avatar.HairTexID;
                changePlayer = false;
            }
            m_CurCostLabelTextMeshProUGUI.text = "不更改发型";
            m_BtnOkLabelTextMeshProUGUI.text = "确定发型";
            // HairConfig is keyed by life stage, and the result is narrowed to the player's
            // gender; each item's position in the result is its hair id.
            hairAvatars = avatarDatabase.HairConfig[selectedPlayer.LifeStage].FindAll(h => h.Gender == selectedPlayer.Gender);
            for (int i = 0; i < hairAvatars.Count; i++)
            {
                int idx = i;
                GameObject item = UnityEngine.Object.Instantiate(m_HairItemRectTransform.gameObject, m_ScrollHairItemScrollRect.content);
                Image hairImage = item.transform.Find("Hair").GetComponent<Image>();
                CustomHelper.LoadSprite(hairAvatars[idx].HairIcon, hairImage, new Vector2(180, 180)).Forget();
                item.transform.Find("Hair/Label").GetComponent<TextMeshProUGUI>().text = $"t{i}";
                if (idx == selectedIdxs[1])
                {
                    item.transform.Find("Select").gameObject.SetActive(true);
                }
                // Every item is disabled while the effect plays, so a second click cannot start an
                // overlapping preview; all of them are enabled again once the effect ends.
                CustomHelper.AddListenerWithAudio(item.GetComponent<Button>(), async () =>
                {
                    if (idx == selectedIdxs[1])
                        return;
                    for (int j = 0; j < hairTypeBtns.Count; j++)
                    {
                        hairTypeBtns[j].transform.Find("Select").gameObject.SetActive(false);
                        hairTypeBtns[j].GetComponent<Button>().interactable = false;
                    }
                    hairTypeBtns[idx].transform.Find("Select").gameObject.SetActive(true);
                    selectedIdxs[1] = idx;
                    // A new style costs 3000 and the original style is free. For example, with
                    // default style 4, picking 7 sets the cost to 3000, and picking 4 again sets
                    // it back to 0.
                    if (idx != defaultIdxs[1])
                    {
                        hairTypeCost = 3000;
                        m_CurCostLabelTextMeshProUGUI.text = "更换发型需花费" + CustomHelper.MoneyFormat(hairTypeCost) + "元";
                    }
                    else
                    {
                        hairTypeCost = 0;
                        m_CurCostLabelTextMeshProUGUI.text = "不更改发型";
                    }
                    // The style change is applied halfway through the effect, hidden by the
                    // particles.
                    await CutHairEffect(() => ChangeHairType(idx));
                    for (int j = 0; j < hairTypeBtns.Count; j++)
                    {
                        hairTypeBtns[j].GetComponent<Button>().interactable = true;
                    }
                }, false);
                hairTypeBtns.Add(item);
                // The Default badge marks the style the player had when the panel loaded.
                if (idx == defaultIdxs[1])
                {
                    item.transform.Find("Default").gameObject.SetActive(true);
                }
            }
            //确定发型 --- 进入选择发色
            CustomHelper.AddListenerWithAudio(m_BtnOkButton, () =>
            {
                progressIdx[0] = 2;
                RefreshAllBtnState(2);
                OnBtnSeleHairColor();
            }, false);
        }

        /// <summary>
        /// A new style starts on colour 0, and going back to the original style brings back its
        /// original colour. With defaults (4, 2): picking 7 calls ModifyHair(7, 0), and picking 4
        /// calls ModifyHair(4, 2).
        /// </summary>
        private void ChangeHairType(int hairId)
        {
            int texId = 0;
            if (hairId == defaultIdxs[1]) //加载默认发色
            {
                texId = defaultIdxs[2]; //把默认发色给它
            }
            selectedPlayer.ModifyHair(hairId, texId);
        }

        #endregion
        
        #region OnSeleHairColor

        /// <summary>
        /// Lists the colours of the chosen style, taking the selection from the model's current
        /// colour id, and prices it before any click.
        /// </summary>
        private void OnBtnSeleHairColor()
        {
            ClearHairItem();
            selectedIdxs[2] = modelDatas[selectedIdxs[0]].Avatar.HairTexID;
            // The free colour is the original one if the style was kept, and colour 0 if the style
            // changed. With defaults (4, 2): style 4 with colour 2 costs 0 and with colour 3 costs
            // 500; style 7 with colour 0 costs 0 and with colour 1 costs 500.
            hairColorCost = selectedIdxs[1] == defaultIdxs[1] && selectedIdxs[2] != defaultIdxs[2] ||
                            selectedIdxs[1] != defaultIdxs[1] && selectedIdxs[2] != 0 ? 500 : 0;
            m_BtnOkLabelTextMeshProUGUI.text = "确定发色";
            m_CurCostLabelTextMeshProUGUI.text = hairColorCost > 0 ? "更换发色需花费" + CustomHelper.MoneyFormat(hairColorCost) + "元" : "不更改发色";
            CustomHelper.ClearChilds(m_ScrollHairItemScrollRect.content);
            // Textures and icons are read by the same index, so the style's HairColorIcon list
            // needs at least as many entries as HairTextures.
            hairTextures = hairAvatars[selectedIdxs[1]].HairTextures;
            List<AssetReferenceSprite> hairColorIcons = hairAvatars[selectedIdxs[1]].HairColorIcon;
            for (int i = 0; i < hairTextures.Count; i++)
            {
                int idx = i;
                GameObject item = UnityEngine.Object.Instantiate(m_HairItemRectTransform.gameObject, m_ScrollHairItemScrollRect.content);
                item.transform.Find("Hair/Label").GetComponent<TextMeshProUGUI>().text = $"c{i}";
                Image hairImage = item.transform.Find("Hair").GetComponent<Image>();
                CustomHelper.LoadSprite(hairColorIcons[idx], hairImage, new Vector2(180, 180)).Forget();
                if (idx == selectedIdxs[2])
                {
                    item.transform.Find("Select").gameObject.SetActive(true);
                }
                CustomHelper.AddListenerWithAudio(item.GetComponent<Button>(), async () =>
                {
                    if (idx == selectedIdxs[2])
                        return;
                    for (int j = 0; j < hairColorplayBtns.Count; j++)
                    {
                        hairColorplayBtns[j].transform.Find("Select").gameObject.SetActive(false);
                        hairColorplayBtns[j].GetComponent<Button>().interactable = false;
                    }
                    hairColorplayBtns[idx].transform.Find("Select").gameObject.SetActive(true);
                    selectedIdxs[2] = idx;
                    // The same pricing rule is applied to the clicked colour, so the label and the
                    // cost follow each click.
                    if (selectedIdxs[1] == defaultIdxs[1] && idx != defaultIdxs[2] ||
                        selectedIdxs[1] != defaultIdxs[1] && idx != 0)
                    {
                        hairColorCost = 500;
                        m_CurCostLabelTextMeshProUGUI.text = "更换发色需花费" + CustomHelper.MoneyFormat(hairColorCost) + "元";
                    }
                    else
                    {
                        hairColorCost = 0;
                        m_CurCostLabelTextMeshProUGUI.text = "不更改发色";
                    }
                    await CutHairEffect(() => ChangeHairColor(idx));
                    for (int j = 0; j < hairColorplayBtns.Count; j++)
                    {
                        hairColorplayBtns[j].GetComponent<Button>().interactable = true;
                    }
                }, false);
                hairColorplayBtns.Add(item);
                // The Default badge uses the same rule as the price: the original colour on the
                // original style, or colour 0 on a new style.
                if (selectedIdxs[1] == defaultIdxs[1] && idx == defaultIdxs[2] ||
                    selectedIdxs[1] != defaultIdxs[1] && idx == 0)
                {
                    item.transform.Find("Default").gameObject.SetActive(true);
                }
            }
            //确定发色 --- 进入结账
            CustomHelper.AddListenerWithAudio(m_BtnOkButton, () =>
            {
                // Reaching this point unlocks the pay step and its shortcut.
                progressIdx[0] = 3;
                RefreshAllBtnState(3);
                OnBtnSelePay();
            }, false);
        }

        /// <summary>
        /// The currently chosen style id is passed along, so only the colour changes.
        /// </summary>
        private void ChangeHairColor(int hairColorId)
        {
            //不重新加载发型
            selectedPlayer.ModifyHair(selectedIdxs[1], hairColorId);
        }

        #endregion
        
        #region OnSelePay

        /// <summary>
        /// Shows the pay sheet with a portrait of the chosen player. With no cost, its button
        /// restores the hair and leaves; otherwise it charges for the change.
        /// </summary>
        private void OnBtnSelePay()
        {
            CustomHelper.SetCameraRT(modelDatas[selectedIdxs[0]], EnumPlayerModelCamera.UI_PersonHead, m_PackRawHeadRawImage);
            // Sums the two step prices, for example 3000 + 500 = 3500. The buy handler captures
            // this value.
            int totalCost = hairColorCost + hairTypeCost;
            // When nothing was changed, the button leaves after undoing any preview, and Cancel is
            // hidden since it would do the same.
            if (totalCost == 0)
            {
                m_PackCostLableTextMeshProUGUI.text = "你的发型发色没有做任何更改";
                m_BuyButtonButton.transform.Find("BuyButtonLable").GetComponent<TextMeshProUGUI>().text = "不做更改离开";
                CustomHelper.AddListenerWithAudio(m_BuyButtonButton, () =>
                {
                    ResetDefaultHair();
                    CoreHotFix.UI.Close(this);
                }, false);
                m_CancleButtonButton.gameObject.SetActive(false);
            }
            else
            {
                m_BuyButtonButton.transform.Find("BuyButtonLable").GetComponent<TextMeshProUGUI>().text = "结账";
                CustomHelper.AddListenerWithAudio(m_BuyButtonButton, () =>
                {
                    // If the self player cannot pay, the preview is undone and a tip dialog is
                    // shown; the panel still closes afterwards.
                    if (LifePlayer.SelfPlayer.Money.Value < totalCost)
                    {
                        ResetDefaultHair();
                        DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                            .SetTitle("理发店")
                            .AddText("你的钱不足以支付理发费用", false, false, null)
                            .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
                    }
                    else
                    {
                        // The chosen style and colour are kept through the hair event, and the
                        // self player pays even when a relative got the haircut.
                        LifeEventHelper.HairModifeEvent(selectedPlayer, selectedIdxs[1], selectedIdxs[2]);
                        LifePlayer.SelfPlayer.MoneyModifyEvent(-totalCost);
                        string content = string.Empty;
                        // The message speaks directly to the player for their own haircut, and
                        // uses the relative's appellation and third-person name otherwise.
                        if (selectedPlayer.Appellation == EnumAppellation.Self)
                        {
                            content = $"你花费了{CustomHelper.MoneyFormat(totalCost)}元理发，理完发后你看起来精神多了";
                        }
                        else
                        {
                            content = $"你带着{selectedPlayer.GetAppellationName()}去理发，共花费了{CustomHelper.MoneyFormat(totalCost)}元。理完发后{selectedPlayer.GetThirdName()}看起来精神多了";
                        }
                        DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Scale, 0, null)
                            .SetTitle("理发店")
                            .AddText(content, false, true, null)
                            .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
                    }
                    CoreHotFix.UI.Close(this);
                }, false);
                m_PackCostLableTextMeshProUGUI.text = "费用总计：" + CustomHelper.MoneyFormat(totalCost) + "元";
            }
            m_PackRootRectTransform.gameObject.SetActive(true);
        }

        #endregion
        
        #region  Toolss
        
        /// <summary>
        /// The default of -1 means the currently selected player. Passing an index restores that
        /// player's hair from vector2Ints, as OnBtnSelePlayer does for the previous player.
        /// </summary>
        private void ResetDefaultHair(int idx = -1)
        {
            if(idx == -1)
                idx = selectedIdxs[0];
            //dress
            lifePlayers[idx].ModifyHair(vector2Ints[idx].x, vector2Ints[idx].y);
        }

        /// <summary>
        /// Locks OK and Return and restarts the particles from time 0. It runs the action after
        /// time milliseconds, then stops the particles after another time milliseconds. With the
        /// default 900, the change lands at about 0.9 s and the controls unlock at about 1.8 s.
        /// </summary>
        private async UniTask CutHairEffect(Action action = null,int time = 900)
        {
            m_BtnOkButton.interactable = false;
            m_ReturnButton.interactable = false;
            m_HaircutTransition_FXParticleSystem.Simulate(0);
            m_HaircutTransition_FXParticleSystem.Play();
            await UniTask.Delay(time);
            action?.Invoke();
            await UniTask.Delay(time);
            m_HaircutTransition_FXParticleSystem.Stop();
            m_ReturnButton.interactable = true;
            m_BtnOkButton.interactable = true;
        }
        
        //快速按钮
        private void OnSeleAllBtn()
        {
            // Each shortcut opens its step again without re-reading defaults. The switch has no
            // case for step 0, so the player shortcut does nothing here.
            for (int i = 0; i < seleButtons.Count; i++)
            {
                int idx = i;
                CustomHelper.AddListenerWithAudio(m_SeleBtnRootRectTransform.Find($"SeleBtn{i}").GetComponent<Button>(), () =>
                {
                    // A step is ignored if it has not been reached yet or is already on screen.
                    // With progressIdx {2, 1}, shortcut 3 and shortcut 1 are ignored, and shortcut
                    // 2 opens the colour step.
                    if(idx > progressIdx[0] || idx == progressIdx[1])
                        return;
                    switch (idx)
                    {
                        case 1:
                            OnBtnSeleHairType();
                            RefreshAllBtnState(1);
                            break;
                        case 2:
                            OnBtnSeleHairColor();
                            RefreshAllBtnState(2);
                            break;
                        case 3:
                            OnBtnSelePay();
                            RefreshAllBtnState(3);
                            break;
                    }
                }, false);
            }
        }
        
        //刷新所有状态按钮
        private void RefreshAllBtnState(int seleIdx)
        {
            //当前界面
            progressIdx[1] = seleIdx;
            // For each shortcut, all three markers are hidden, then Sele1 is shown if the step is
            // reached or Sele0 if it is not, and Sele2 is added on the current step. With
            // progressIdx[0] 2 and seleIdx 1, buttons 0 to 2 show Sele1, button 3 shows Sele0, and
            // button 1 also shows Sele2.
            for (int i = 0; i < seleButtons.Count; i++)
            {
                int idx = i;
                for (int j = 0; j < 3; j++)
                {
                    int jdx = j;
                    seleButtons[idx].transform.Find($"Sele{jdx}").gameObject.SetActive(false);
                }
                //已解锁
                if (progressIdx[0] >= idx)
                {
                    seleButtons[idx].transform.Find("Sele1").gameObject.SetActive(true);
                }
                //未解锁
                else
                {
                    seleButtons[idx].transform.Find("Sele0").gameObject.SetActive(true);
                }
                //当前选中界面 
                if (seleIdx == idx)
                {
                    seleButtons[idx].transform.Find("Sele2").gameObject.SetActive(true);
                }
            }
        }
        
        //清理发型面板
        private void ClearHairItem()
        {
            // Swaps the player list for the hair list and destroys the old items. Both button
            // lists are emptied so their indexes line up with the new items.
            m_ScrollPlayerScrollRect.gameObject.SetActive(false);
            m_ScrollHairItemScrollRect.gameObject.SetActive(true);
            CustomHelper.ClearChilds(m_ScrollHairItemScrollRect.content);
            hairTypeBtns.Clear();
            hairColorplayBtns.Clear();
        }
        
        /// <summary>
        /// Shows the player list and hides the hair list.
        /// </summary>
        private void ResetSelePlayer ()
        {
           m_ScrollPlayerScrollRect.gameObject.SetActive(true);
           m_ScrollHairItemScrollRect.gameObject.SetActive(false);
        }
        
        //获取亲戚或者家庭成员
        private List<LifePlayer> GetAvaliablePlayers(string moduleName)
        {
            // Looks up the appellation group by name and keeps members who are not Boy_Uncle or
            // Girl_Uncle, are alive, are in the self player's current area, and have a life stage
            // other than NONE.
            var appellationGroup = DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(moduleName);
            return
                LifePlayer.SelfPlayer //查找该称呼下存在的家庭成员
                    .GetPlayers(appellationGroup)
                    .FindAll((o) => //当前是否在自己的World中
                        o.Appellation != EnumAppellation.Boy_Uncle &&
                        o.Appellation != EnumAppellation.Girl_Uncle && !o.IsDead &&
                        LifePlayer.SelfPlayer.IsPlayerSameCurrentArea(o) && o.LifeStage != EnumLifeStage.NONE);
        }

        #endregion        
    }
}
