/*
 * Runs the slide-in "more" menu of the pet interaction panel, offering breeding and abandoning for
 * the parent's current pet. Opening shows the function view. The breeding button runs breed,
 * litter, sterilization and age checks, then swaps to a partner-choice view. The partner arrives
 * through the "ConfirmChooseBreedingPet" UI message, which fills ChooseBreedingData and enables
 * the confirm button; confirming leads to StartBreeding, which may create babies and then resets.
 * recyclePets collects the pet models shown in the raw images so their EditorUI cameras can be
 * recycled, and BindParent must run before any handler reads m_Parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifePet;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Debug = UnityEngine.Debug;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using WingjoyEventSource.Runtime.API;

namespace HotFixUIForm.PetInteractionPanelNS
{
    public class MoreWindowUIGroup : Wingjoy.Framework.Runtime.HotFix.UI.UIGroupBase
{ 
    /// <summary>
    /// Looked up once in InitResourceCache; supplies species and breed rows for the checks and for
    /// baby creation.
    /// </summary>
    private PetDatabase petDatabase;         //宠物meta数据
    /// <summary>
    /// Backing field for ChooseBreedingData; null means no partner is picked yet.
    /// </summary>
    private ChoosePetWindowUIGroup.BreedingPetData chooseBreedingData;

    #region UIField
	[UnityEngine.SerializeField]
    private PetInteractionPanel m_Parent;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_MoreWindowImage;
	[UnityEngine.SerializeField]
    private UnityEngine.RectTransform m_MoreRootRectTransform;
	[UnityEngine.SerializeField]
    private UnityEngine.RectTransform m_FunctionRootRectTransform;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_PetBreedingButton;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_PetAbandonButton;
	[UnityEngine.SerializeField]
    private UnityEngine.RectTransform m_ChooseBreedingRootRectTransform;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.RawImage m_CurPetRawRawImage;
	[UnityEngine.SerializeField]
    private TMPro.TextMeshProUGUI m_CurPetBreedNameTextMeshProUGUI;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_ChoosePetButton;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.RawImage m_ChoosePetRawRawImage;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Image m_AddIconImage;
	[UnityEngine.SerializeField]
    private TMPro.TextMeshProUGUI m_ChoosePetLabelTextMeshProUGUI;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_ConfirmChooseButton;
	[UnityEngine.SerializeField]
    private UnityEngine.UI.Button m_CloseMoreWindowButton;
    #endregion

    /// <summary>
    /// The setter acts only when the value changes. A non-null partner enables the confirm button,
    /// and null disables it and restores the placeholder label.
    /// </summary>
    public ChoosePetWindowUIGroup.BreedingPetData ChooseBreedingData    
    {
        get => chooseBreedingData;
        set
        {
            if (value != chooseBreedingData)
            {
                m_ConfirmChooseButton.interactable = value != null;
                chooseBreedingData = value;
                if (value == null)
                {
                    m_ChoosePetLabelTextMeshProUGUI.text = "选择宠物";
                }
            }
        }
    }
    
    /// <summary>
    /// InitResourceCache runs before BindBtns, so the confirm button starts non-interactable and
    /// petDatabase is set before any click can reach the handlers.
    /// </summary>
    public override void OnInit(object userData)
    {
        base.OnInit(userData);
        InitResourceCache();
        RegistryUIMsg();
        BindBtns();
    }

    /// <summary>
    /// Always starts in the function view, dims the backdrop to alpha 160/255 (about 0.63), and
    /// slides the menu up to y 441 over 0.25 s.
    /// </summary>
    public override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        ShowFunctionUI();
        m_MoreWindowImage.SetColorAlpha(160f / 255f);
        m_MoreRootRectTransform.DOAnchorPosY(441, 0.25f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Listeners are cleared before adding so the close button holds exactly one handler, which
    /// here closes the whole menu.
    /// </summary>
    private void ShowFunctionUI()
    {
        m_FunctionRootRectTransform.gameObject.SetActive(true);
        m_ChooseBreedingRootRectTransform.gameObject.SetActive(false);
        m_CloseMoreWindowButton.onClick.RemoveAllListeners();
        m_CloseMoreWindowButton.AddListenerWithAudio(CloseWithAnim);
    }

    /// <summary>
    /// Swaps to the partner-choice view and renders the current pet into m_CurPetRawRawImage,
    /// passing recyclePets so the model can be tracked for camera cleanup.
    /// </summary>
    private void ShowChooseBreedingUI()
    {
        m_CurPetBreedNameTextMeshProUGUI.text = m_Parent.CurPet.GetDesc();
        m_FunctionRootRectTransform.gameObject.SetActive(false);
        m_ChooseBreedingRootRectTransform.gameObject.SetActive(true);
        CustomHelper.AsyncLoadPet(m_Parent.CurPet, m_CurPetRawRawImage, recyclePets, EnumPetModelCamera.EditorUI)
            .Forget();
        // In this view the close button instead recycles every tracked model camera, empties the
        // list and returns to the function view through OnChooseBreedClose.
        m_CloseMoreWindowButton.onClick.RemoveAllListeners();
        m_CloseMoreWindowButton.AddListenerWithAudio(() =>
        {
            foreach (var pet in recyclePets)
            {
                pet.RecycleCamera(EnumPetModelCamera.EditorUI);
            }
            recyclePets.Clear();
            OnChooseBreedClose();
        });
    }

    /// <summary>
    /// Hides the backdrop at once, slides the menu down to y -480 over 0.1 s, and calls Close only
    /// after that tween finishes. The auto-killed sequence frees itself.
    /// </summary>
    private void CloseWithAnim()
    {
        m_MoreWindowImage.SetColorAlpha(0f);
        var seq = DOTween.Sequence().SetAutoKill(true);
        seq.Append(m_MoreRootRectTransform.DOAnchorPosY(-480, 0.1f).SetEase(Ease.Linear));
        seq.AppendCallback(() =>
        {
            Close();
        });
    }

    /// <summary>
    /// Confirm stays disabled until a partner is chosen.
    /// </summary>
    private void InitResourceCache()
    {
        m_ConfirmChooseButton.interactable = false;
        petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
    }

    /// <summary>
    /// The payload is cast directly to BreedingPetData. A payload of any other type throws at the
    /// cast.
    /// </summary>
    private void RegistryUIMsg()
    {
        RegisterUIMessageReceiver("ConfirmChooseBreedingPet", data =>
        {
            ChooseBreedingData = (ChoosePetWindowUIGroup.BreedingPetData)data;
            Debug.Log("选择了" + ChooseBreedingData.ChoosePet.Name);
            // The chosen pet's raw image replaces the add icon, and its model joins recyclePets
            // like the current pet's model.
            m_ChoosePetRawRawImage.gameObject.SetActive(true);
            m_AddIconImage.gameObject.SetActive(false);
            CustomHelper.AsyncLoadPet(ChooseBreedingData.ChoosePet, m_ChoosePetRawRawImage, recyclePets, EnumPetModelCamera.EditorUI)
                .Forget();

            m_ChoosePetLabelTextMeshProUGUI.text = ChooseBreedingData.ChoosePet.GetDesc();
        });
    }
    
    /// <summary>
    /// Each button is cleared before binding, so calling this again does not stack duplicate
    /// handlers.
    /// </summary>
    private void BindBtns()
    {
        m_PetBreedingButton.onClick.RemoveAllListeners();
        m_PetBreedingButton.AddListenerWithAudio(OnPetBreedingClick);
        
        m_PetAbandonButton.onClick.RemoveAllListeners();
        m_PetAbandonButton.AddListenerWithAudio(OnPetAbandonClick);

        m_ChoosePetButton.onClick.RemoveAllListeners();
        m_ChoosePetButton.AddListenerWithAudio(OnChoosePetClick);
        
        m_ConfirmChooseButton.onClick.RemoveAllListeners();
        m_ConfirmChooseButton.AddListenerWithAudio(OnChonfirmChooseClick);
    }

    /// <summary>
    /// Going through the ChooseBreedingData property, not the field, also disables confirm and
    /// restores the label text.
    /// </summary>
    private void ResetChooseBreedingUI()
    {
        m_ChoosePetRawRawImage.texture = null;
        ChooseBreedingData = null;
        m_ChoosePetRawRawImage.gameObject.SetActive(false);
        m_AddIconImage.gameObject.SetActive(true);
    }

    #region Btns
    
    /// <summary>
    /// Checks run in this order: the breed allows breeding, a litter remains, the pet is not
    /// sterilized, and the pet is old enough. The first failing check shows its own text dialog,
    /// and only full success opens the partner view.
    /// </summary>
    private void OnPetBreedingClick()
    {
        PetData curPetData = m_Parent.CurPet;
        // The species row is needed for CanBreedingAge; the breed row is needed for
        // CanPetBreeding.
        var curPetSpecies = petDatabase.FindSpecies(curPetData.SpeciesId);
        var curPetBreed = petDatabase.FindPetBreed(curPetData.SpeciesId, curPetData.BreedId);
        if (curPetBreed.CanPetBreeding)
        {
            var leftNum = SelfPlayer.CalLeftPetLitterNum();
            // True when SelfPlayer has at least one litter left, for example leftNum 2 gives true
            // and 0 gives false.
            bool noMoreNeedBreeding = leftNum > 0;
            // When CustomHelper.DebugClose is false, the litter count is ignored and the check
            // always passes.
            if (!CustomHelper.DebugClose)
            {
                noMoreNeedBreeding = true;
            }
            if (noMoreNeedBreeding)
            {
                if (curPetData.Sterilization)
                {
                    DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                        .SetTitle(Constant.LocStr.PetBreeding)
                        .AddText(CoreMain.Loc.GS("[Pet.HadSterlize]"), false, false, null)
                        .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
                    return;
                }
                // An age equal to CanBreedingAge already qualifies.
                if (curPetData.Age.Value >= curPetSpecies.CanBreedingAge)
                {
                    ShowChooseBreedingUI();
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                        .SetTitle(Constant.LocStr.PetBreeding)
                        .AddText(CoreMain.Loc.GS("[PetInteractionPanel.AgeNotBreeding]"), false, false, null)
                        .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
                }
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                    .SetTitle(Constant.LocStr.PetBreeding)
                    .AddText(CoreMain.Loc.GS("[Pet.NoMorePetLitterNum]"), false, false, null)
                    .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
            }
        }
        else
        {
            DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                .SetTitle(Constant.LocStr.PetBreeding)
                .AddText(CoreMain.Loc.GS("[Pet.CurPetCantBreeding]"), false, false, null)
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
        }
    }

    /// <summary>
    /// Abandoning happens only from the OK option of a two-option dialog; Cancel passes a null
    /// action.
    /// </summary>
    private void OnPetAbandonClick()
    {
        //二次确认
        DialogFactory.Dialog(EnumDialogType.Options, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
            .SetTitle(Constant.LocStr.AbandonPet)
            .AddText(CoreMain.Loc.GS("[Pet.ConfirmAbandon]"), false, false, null)
            .AddOption(Constant.LocStr.OK, () =>
            {
                // The owner is found by matching the current pet's OwnerId against player IDs. The
                // parent's camera is recycled before both this menu and the whole
                // PetInteractionPanel close.
                var player = CustomHelper.FindPlayer(p => p.ID == m_Parent.CurPet.OwnerId);
                LifePlayer.AbandonPet(player, m_Parent.CurPet);
                m_Parent.RecycleCamera();
                CloseWithAnim();
                CoreHotFix.UI.Close<PetInteractionPanel>();
            }, EnumEventType.None, true, false, "")
            .AddOption(Constant.LocStr.Cancel, null, EnumEventType.None, true, false, "")
            .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
    }

    /// <summary>
    /// Clears the chosen partner, returns to the function view and rebinds close to CloseWithAnim.
    /// It mirrors ShowFunctionUI plus the reset.
    /// </summary>
    private void OnChooseBreedClose()
    {
        ResetChooseBreedingUI();
        m_FunctionRootRectTransform.gameObject.SetActive(true);
        m_ChooseBreedingRootRectTransform.gameObject.SetActive(false);
        m_CloseMoreWindowButton.onClick.RemoveAllListeners();
        m_CloseMoreWindowButton.AddListenerWithAudio(CloseWithAnim);
    }
    
    /// <summary>
    /// The partner list lives in the parent panel; the pick comes back through the UI message
    /// registered in RegistryUIMsg.
    /// </summary>
    private void OnChoosePetClick()
    {
        m_Parent.OpenChoosePetWindow();
    }

    /// <summary>
    /// A price of 0 shows a plain ready text. Otherwise the money-formatted price is inserted into
    /// the confirm format string. StartBreeding runs only on OK.
    /// </summary>
    private void OnChonfirmChooseClick()
    {
        string speicesPriceDesc = ChooseBreedingData.Price == 0 ? CoreMain.Loc.GS("[Pet.BreedReady]") : 
            string.Format(CoreMain.Loc.GS("[Pet.ConfirmPetBreedingFormat]"), CustomHelper.MoneyFormat(ChooseBreedingData.Price));
        DialogFactory.Dialog(EnumDialogType.Options, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
            .SetTitle(Constant.LocStr.PetBreeding)
            .AddText(speicesPriceDesc, false, false, null)
            .AddOption(Constant.LocStr.OK, new Action(() =>
            {
                StartBreeding();
            }), EnumEventType.None, true, false, "")
            .AddOption(Constant.LocStr.Cancel, null, EnumEventType.None, true, false, "")
            .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
    }
    
    /// <summary>
    /// Fails early, with a dialog and no cleanup, when the price exceeds SelfPlayer's money or when
    /// the litter check fails. Otherwise it rolls doubleFavorValue for success, and both outcomes
    /// then recycle cameras, close the menu and reset the choice view.
    /// </summary>
    private void StartBreeding()
    {
        // Price is widened to long to compare against the money value.
        if ((long)ChooseBreedingData.Price > SelfPlayer.Money.Value)
        {
            DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                .SetTitle(Constant.LocStr.PetBreeding)
                .AddText(CoreMain.Loc.GS("[Pet.CantBreedingCauseMoney]"), false, false, null)
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
            return;
        }

        //Debug入口
        if (CustomHelper.DebugClose)
        {
            // This litter check runs only when CustomHelper.DebugClose is true, matching the
            // bypass in OnPetBreedingClick.
            if (SelfPlayer.CalLeftPetLitterNum() <= 0)
            {
                DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                    .SetTitle(Constant.LocStr.PetBreeding)
                    .AddText(CoreMain.Loc.GS("[Pet.CantBreedingCauseLitterNum]"), false, false, null)
                    .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
                return;
            }
        }
        
        // doubleFavorValue from the chosen partner's data is the chance that breeding happens at
        // all. On failure a "don't want a baby" dialog is shown instead.
        if (CustomHelper.SatisfyProbility(ChooseBreedingData.doubleFavorValue))
        {
            
            int num;
            //Debug入口
            if (CustomHelper.DebugClose)
            {
                // The baby count's upper bound here follows the player's remaining litter number;
                // the other branch uses the fixed bounds 1 and 2.
                num = App.Make<IFixedRandom>().Range(1, SelfPlayer.CalLeftPetLitterNum());
            }
            else
            {
                num = App.Make<IFixedRandom>().Range(1, 2);
            }

            //可能生多个, 先统一根据当前宠物种族随机几个可能的名字
            var babyNames = CustomHelper.GetRandomSpecificNumElement(petDatabase.FindSpecies(m_Parent.CurPet.SpeciesId).SpeciesNameLibrary,
                num).ToList();

            // The current pet takes the father slot and the chosen partner the mother slot. Both
            // parents' owner and pet IDs are recorded on each baby.
            var fatherPet = m_Parent.CurPet;
            var motherPet = ChooseBreedingData;
            var fatherBreed = petDatabase.FindPetBreed(fatherPet.SpeciesId, fatherPet.BreedId);
            var motherBreed = petDatabase.FindPetBreed(motherPet.ChoosePet.SpeciesId, motherPet.ChoosePet.BreedId);
            // The partner's price is stored on every baby created in this batch.
            var breedingPrice = motherPet.Price;
            //批量生产宠物
            for (int i = 0; i < num; i++)
            {
                //然后再随机从父母中选出一个繁殖得到...
                var targetBreedInfo = CustomHelper.SatisfyProbility(50) ? fatherBreed : motherBreed;
                // Each baby uses the current pet's species. Its breed comes from one parent picked
                // by a separate 50 roll, and its gender by another. Its stats come from
                // CalPropertyValue over both parents, and its lifetime is random within the picked
                // breed's LifetimeRange.
                LifePlayer.GetPet(
                    SelfPlayer,
                    m_Parent.CurPet.SpeciesId,
                    targetBreedInfo.GUID,
                    babyNames[i],
                    CustomHelper.SatisfyProbility(50) ? EnumPetGender.Female : EnumPetGender.Male,
                    string.Empty,
                    0, CalPropertyValue(fatherPet.Favorbility.Value, motherPet.ChoosePet.Favorbility.Value),
                    CalPropertyValue(fatherPet.Mood.Value, motherPet.ChoosePet.Mood.Value),
                    CalPropertyValue(fatherPet.IQ.Value, motherPet.ChoosePet.IQ.Value),
                    CalPropertyValue(fatherPet.Health.Value, motherPet.ChoosePet.Health.Value),
                    CalPropertyValue(fatherPet.Looks.Value, motherPet.ChoosePet.Looks.Value),
                    CustomHelper.RandomInRange(targetBreedInfo.LifetimeRange), breedingPrice,
                    0, fatherPet.OwnerId, fatherPet.Id, motherPet.ChoosePet.OwnerId, motherPet.ChoosePet.Id);
            }

            // The baby count num is inserted into the success text, which is written to the life
            // history and also shown as a dialog.
            var tips = string.Format(CoreMain.Loc.GS("[Pet.PetBreedingSuccessFormat]"), num);
            Life.CurrentLife.HistoryRecordAdd(tips, EnumDecsribeStyle.WithAvatar);
            DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                .SetTitle(Constant.LocStr.PetBreeding)
                .AddText(tips, false, false, null)
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
        }
        else
        {
            DialogFactory.Dialog(EnumDialogType.PureText, EnumDialogStyle.Default, EnumActivitiesType.None, EnumAnimType.Default, 0, null)
                .SetTitle(Constant.LocStr.PetBreeding)
                .AddText(CoreMain.Loc.GS("[Pet.BothDontWantHaveBaby]"), false, false, null)
                .Show(EnumDialogPriorityType.Normal, null, EnumSfxAudio.PopUp, false);
        }
        // Reached after both success and the failed roll, so every model camera loaded for the
        // choice view is released before the list is emptied.
        foreach (var pet in recyclePets)
        {
            pet.RecycleCamera(EnumPetModelCamera.EditorUI);
        }
        recyclePets.Clear();
        // The view is reset while the close tween plays, so the next open finds no stale partner.
        CloseWithAnim();
        ResetChooseBreedingUI();
        m_FunctionRootRectTransform.gameObject.SetActive(true);
        m_ChooseBreedingRootRectTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the parents' sum divided by a random divisor from Range(2, 4), rounded down. For
    /// example, father 60 and mother 40 give a base of 100; a divisor of 2 yields 50 and a divisor
    /// of 3 yields 33.
    /// </summary>
    private int CalPropertyValue(int fatherValue, int motherValue)
    {
        var baseValue = (fatherValue + motherValue);
        var curDivision = App.Make<IFixedRandom>().Range(2, 4);
        return (int)Math.Floor(baseValue * 1f / curDivision);
    }

    #endregion
    
    /// <summary>
    /// Binds every UI field by hierarchy path under this Transform. A renamed or moved child makes
    /// Find return null, and the GetComponent call then throws.
    /// </summary>
    public override void InstallField()
    {
        base.InstallField();
        this.m_MoreWindowImage = (UnityEngine.UI.Image)this.Transform.GetComponent<UnityEngine.UI.Image>();
        this.m_MoreRootRectTransform = (UnityEngine.RectTransform)this.Transform.Find("MoreRoot").GetComponent<UnityEngine.RectTransform>();
        this.m_FunctionRootRectTransform = (UnityEngine.RectTransform)this.Transform.Find("MoreRoot/FunctionRoot").GetComponent<UnityEngine.RectTransform>();
        this.m_PetBreedingButton = (UnityEngine.UI.Button)this.Transform.Find("MoreRoot/FunctionRoot/PetBreeding").GetComponent<UnityEngine.UI.Button>();
        this.m_PetAbandonButton = (UnityEngine.UI.Button)this.Transform.Find("MoreRoot/FunctionRoot/PetAbandon").GetComponent<UnityEngine.UI.Button>();
        this.m_ChooseBreedingRootRectTransform = (UnityEngine.RectTransform)this.Transform.Find("MoreRoot/ChooseBreedingRoot").GetComponent<UnityEngine.RectTransform>();
        this.m_CurPetRawRawImage = (UnityEngine.UI.RawImage)this.Transform.Find("MoreRoot/ChooseBreedingRoot/CurPet/CurPetRaw").GetComponent<UnityEngine.UI.RawImage>();
        this.m_CurPetBreedNameTextMeshProUGUI = (TMPro.TextMeshProUGUI)this.Transform.Find("MoreRoot/ChooseBreedingRoot/CurPet/CurPetBreedName").GetComponent<TMPro.TextMeshProUGUI>();
        this.m_ChoosePetButton = (UnityEngine.UI.Button)this.Transform.Find("MoreRoot/ChooseBreedingRoot/ChoosePet").GetComponent<UnityEngine.UI.Button>();
        this.m_ChoosePetRawRawImage = (UnityEngine.UI.RawImage)this.Transform.Find("MoreRoot/ChooseBreedingRoot/ChoosePet/ChoosePetRaw").GetComponent<UnityEngine.UI.RawImage>();
        this.m_AddIconImage = (UnityEngine.UI.Image)this.Transform.Find("MoreRoot/ChooseBreedingRoot/ChoosePet/AddIcon").GetComponent<UnityEngine.UI.Image>();
        this.m_ChoosePetLabelTextMeshProUGUI = (TMPro.TextMeshProUGUI)this.Transform.Find("MoreRoot/ChooseBreedingRoot/ChoosePet/ChoosePetLabel").GetComponent<TMPro.TextMeshProUGUI>();
        this.m_ConfirmChooseButton = (UnityEngine.UI.Button)this.Transform.Find("MoreRoot/ChooseBreedingRoot/ConfirmChoose").GetComponent<UnityEngine.UI.Button>();
        this.m_CloseMoreWindowButton = (UnityEngine.UI.Button)this.Transform.Find("MoreRoot/CloseMoreWindow").GetComponent<UnityEngine.UI.Button>();
    }

    /// <summary>
    /// This and the following overrides only forward to the base group.
    /// </summary>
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
  	/// Shared by ShowChooseBreedingUI, the message handler, the choice-view close handler and
  	/// StartBreeding. Entries stay until one of the recycle loops clears them.
  	/// </summary>
  	private List<PetModelData> recyclePets = new List<PetModelData>();
 
    /// <summary>
    /// Sets the panel whose CurPet, RecycleCamera and OpenChoosePetWindow the handlers use,
    /// replacing any serialized value.
    /// </summary>
    public virtual void BindParent(PetInteractionPanel parent)
    {
        m_Parent = parent;
   	}
}
}
