/*
 * Shows one pet's hospital check page, with its favor, mood, health, IQ, looks, name and a
 * rendered model, and offers diagnosis, vaccination and sterilization through dialogs. OnInit
 * caches the three databases and binds the buttons. OnOpen then fills the shared price table, sets
 * the current pet, records the visit and starts the model load. Assigning CurPet moves the
 * attribute-change listeners from the old pet to the new one, and those listeners keep the labels
 * current while the page is open. Every dialog reads its prices from hospitalPriceDic, and OnClose
 * releases the UI cameras of the models loaded during the opening.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using SecondLife.Model3D;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.PetHospitalPanelNS
{
    public class CheckHealthUIGroup : UIGroupBase
    {
        #region UI Form

        [SerializeField] private PetHospitalPanel m_Parent;     
        [SerializeField] private RawImage m_PetRawRawImage;  
        [SerializeField] private TextMeshProUGUI m_PetNameTextMeshProUGUI;
        [SerializeField] private Image m_FavorValueImage;
        [SerializeField] private TextMeshProUGUI m_PetMoodLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetMoodTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetHealthLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetHealthTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetIQLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetIQTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetLooksLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_PetLooksTextMeshProUGUI;
        [SerializeField] private Button m_DiagnosisButton;
        [SerializeField] private Button m_VaccinationButton;
        [SerializeField] private Button m_SterilizationButton; 
        [SerializeField] private Button m_ChangePetButton;

        #endregion

        #region 缓存和数据

        private PetDatabase petDatabase;
        private PetSickDatabase petSickDatabase;
        private PetVaccineDatabase petVaccineDatabase;

        /// <summary>
        /// Title used by every dialog this page opens.
        /// </summary>
        private string PanelDialogTitle => Constant.LocStr.PetHospital;

        private PetData curPet;
        /// <summary>
        /// The setter only acts when the pet actually changes: it unhooks the old pet's listeners,
        /// stores the new pet, then RefreshUI redraws and registers for the new one. If OnOpen is
        /// given the same pet as last time, nothing happens here, so the earlier labels and
        /// listeners stay in place.
        /// </summary>
        private PetData CurPet
        {
            get => curPet;
            set
            {
                if (value != curPet)
                {
                    RemovePetMsg(curPet);
                    curPet = value;
                    RefreshUI();
                }
            }
        }
        /// <summary>
        /// Combined price table keyed by sickness GUID, vaccine GUID and breed id, as looked up by
        /// the click handlers; a missing key throws KeyNotFoundException when a dialog is built or
        /// an option is chosen.
        /// </summary>
        private Dictionary<string, int> hospitalPriceDic;
        /// <summary>
        /// Pet models handed to AsyncLoadPet; OnClose recycles their UI cameras and empties the
        /// list.
        /// </summary>
        private List<PetModelData> recyclePets = new List<PetModelData>();
        #endregion

        #region 生命周期

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // Must run before OnOpen, since RefreshHospitalPrice reads the databases and the empty
            // price dictionary created here.
            InitResourceCache();                // 初始化缓存
            BindBtns();                         // 绑定按钮
        }
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Prices are loaded before the pet is set so any dialog opened afterwards can read
            // them; RecordChoosePet runs after the assignment because it reads CurPet.
            RefreshHospitalPrice();
            CurPet = (PetData)userData;
            RecordChoosePet();
            RefreshPetRaw();
        }
       
        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            // Releases the UI camera of every model collected while the page was open, then clears
            // the list so the next opening starts empty.
            recyclePets.ForEach(m=>m.RecycleCamera(EnumPetModelCamera.UI));
            recyclePets.Clear();
        }

        #endregion

        /// <summary>
        /// The first time in the current life, the three price tables are merged and stored as the
        /// behavior's user data. Later openings reuse the cached dictionary, or read the stored one
        /// back when this instance's copy is still empty. ToDictionary throws on a key that appears
        /// in more than one table, so sickness GUIDs, vaccine GUIDs and breed ids must not collide.
        /// </summary>
        private void RefreshHospitalPrice()
        {
            string behaviorGuid = Constant.YearBehavior.GetPetHospitalPriceData;
            if (!Life.CurrentLife.IsBehaviorTriggered(behaviorGuid))
            {
                Dictionary<string,int> sicks = petSickDatabase.GetSickCurePrice();
                Dictionary<string,int> vaccine = petVaccineDatabase.GetVaccinePrice();
                Dictionary<string,int> sterilize = petDatabase.GetSterilizePrice();
                hospitalPriceDic = sicks.Concat(vaccine).Concat(sterilize).ToDictionary(k => k.Key, v => v.Value);
                Life.CurrentLife.TriggerBehavior(behaviorGuid, hospitalPriceDic);
            }
            else
            {
                // A fresh instance starts with the empty dictionary from InitResourceCache, so the
                // stored table is fetched only then and otherwise kept.
                if (hospitalPriceDic.Count == 0)
                {
                    hospitalPriceDic =
                        (Dictionary<string, int>)Life.CurrentLife.GetTriggerBehaviorUserData(behaviorGuid);
                }
            }
        }

        /// <summary>
        /// 记录探视宠物的行为
        /// </summary>
        private void RecordChoosePet()
        {
            RecordPetBehavior(CurPet, EnumPetBehavior.就诊);
        }

        private void RefreshPetRaw()
        {
            // Loads the model asynchronously into the raw image without awaiting; the loaded model
            // is added to recyclePets for cleanup on close.
            CustomHelper.AsyncLoadPet(curPet, m_PetRawRawImage,recyclePets,EnumPetModelCamera.UI).Forget();
        }

        /// <summary>
        /// 刷新UI
        /// </summary>
        private void RefreshUI()
        {
            // Favorability is mapped onto a 0–1 fill: a value of 75 becomes 0.75. The float cast
            // keeps the division from truncating to zero.
            UIComponetHelper.SetFavorFill(m_FavorValueImage, (float)CurPet.Favorbility.Value / 100);
            m_PetMoodTextMeshProUGUI.text = CurPet.Mood.Value.ToString();
            m_PetHealthTextMeshProUGUI.text = CurPet.Health.Value.ToString();
            m_PetIQTextMeshProUGUI.text = CurPet.IQ.Value.ToString();
            m_PetLooksTextMeshProUGUI.text = CurPet.Looks.Value.ToString();
            m_PetNameTextMeshProUGUI.text = CurPet.Name;
            // Registration happens on every redraw, and the CurPet setter removes the previous
            // pet's listeners beforehand.
            RegistryCurPetUIMsg();
        }

        /// <summary>
        /// 添加对当前宠物属性值的监听
        /// </summary>
        private void RegistryCurPetUIMsg()
        {
            // Each event name is built from the owner id and pet id, so only changes to this pet
            // reach the receivers; RemovePetMsg must build the same names to unhook them.
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetFavorbilityChangeFormat, CurPet.OwnerId, CurPet.Id),
                PetFavorbilityChangeReceiver,true);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetMoodChangeFormat, CurPet.OwnerId, CurPet.Id),
                PetMoodChangeReceiver,true);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetHealthChangeFormat, CurPet.OwnerId, CurPet.Id),
                PetHealthChangeReceiver,true);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetIQChangeFormat, CurPet.OwnerId, CurPet.Id),
                PetIQChangeReceiver,true);
            CustomHelper.LifeEventDispatcherRegiter(string.Format(Constant.UIMsg.PetLooksChangeFormat, CurPet.OwnerId, CurPet.Id),
                PetLooksChangeReceiver,true);
        }

        /// <summary>
        /// 移除宠物所有监听
        /// </summary>
        void RemovePetMsg(PetData pet)
        {
            // A null pet means nothing was registered yet, as on the first assignment from OnOpen.
            if(pet==null) return;
            CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetFavorbilityChangeFormat,pet.OwnerId,pet.Id),
                PetFavorbilityChangeReceiver);
            CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetMoodChangeFormat,pet.OwnerId,pet.Id),
                PetMoodChangeReceiver);
            CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetHealthChangeFormat,pet.OwnerId,pet.Id),
                PetHealthChangeReceiver);
            CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetIQChangeFormat,pet.OwnerId,pet.Id),
                PetIQChangeReceiver);
            CustomHelper.LifeEventRemoveListener(string.Format(Constant.UIMsg.PetLooksChangeFormat,pet.OwnerId,pet.Id),
                PetLooksChangeReceiver);
        }

        /// <summary>
        /// 初始化资源缓存
        /// </summary>
        private void InitResourceCache()
        {
            petDatabase = DatabaseSet.GetDatabase<PetDatabase>();
            petSickDatabase =  DatabaseSet.GetDatabase<PetSickDatabase>();
            petVaccineDatabase =  DatabaseSet.GetDatabase<PetVaccineDatabase>();
            // Empty until RefreshHospitalPrice fills it; its Count is what that method checks to
            // decide whether to reload the stored table.
            hospitalPriceDic = new Dictionary<string, int>();
        }

        /// <summary>
        /// 绑定点击事件
        /// </summary>
        private void BindBtns()
        {
            // Switching pets hands control back to the parent's pet list and closes this group;
            // m_Parent must be bound first.
            CustomHelper.AddListenerWithAudio(m_ChangePetButton, () =>
            {
                m_Parent.ShowPetScroll(true);
                Close();
            });
            // Clearing each button first leaves exactly one click handler even if binding runs
            // more than once.
            m_DiagnosisButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_DiagnosisButton, OnDiagnosisClick);
            m_VaccinationButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_VaccinationButton, OnVaccinationClick);
            m_SterilizationButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_SterilizationButton, OnSterilizationClick);
        }

        /// <summary>
        /// 诊断按钮的点击事件回调
        /// </summary>
        private void OnDiagnosisClick()
        {
            // One option is added per current sickness, labeled with its name and price, plus a
            // final option with no callback that just closes the dialog. With no sickness, a
            // confirm dialog naming the pet is shown instead.
            List<PetSick> sicks = CurPet.GetIhaveSicks();
            if (sicks.Count>0)
            {
                DialogObject dialogObject = DialogFactory.Dialog(EnumDialogType.Option)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.ChoseSick]"))
                    ;
                foreach (var sick in sicks)
                {
                    // The foreach variable is a fresh copy per iteration in C#, so each option's
                    // callback cures its own sickness rather than the last one in the list.
                    dialogObject.AddOption($"{sick.Name} {CustomHelper.MoneyFormat(hospitalPriceDic[sick.GUID])}元", () =>
                    {
                        OnSickOptionClick(sick);
                    });
                }
                dialogObject.AddOption(Constant.LocStr.LetMeThink).Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.Confirm)
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[Pet.NoSick]"),CurPet.Name))
                    .Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
        }
        
        /// <summary>
        /// 疫苗按钮的点击事件回调
        /// </summary>
        private void OnVaccinationClick()
        {
            // Item1 of the species/breed name pair is the species category used to look up
            // vaccines.
            string speciesCategory = DatabaseSet.GetDatabase<PetDatabase>().GetSpeciesBreedName(curPet.SpeciesId, curPet.BreedId).Item1;
            // The pet's existing vaccine keys and its species category are passed in; the returned
            // list alone decides which options appear, and an empty list leads to the confirm
            // dialog below.
            List<PetVaccine> vaccines = petVaccineDatabase.GetAvaliableVaccines(CurPet.VaccineDic.Keys.ToList(),speciesCategory);
            
            if (vaccines.Count>0)
            {
                DialogObject dialogObject = DialogFactory.Dialog(EnumDialogType.Option)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.ChoseCaccine]"))
                    ;
                foreach (var vaccine in vaccines)
                {
                    dialogObject.AddOption(string.Format(CoreMain.Loc.GS("[HospitalPanel.docInfo]"),vaccine.Name,CustomHelper.MoneyFormat(hospitalPriceDic[vaccine.GUID])), () =>
                    {
                        OnVaccineOptionClick(vaccine);
                    });
                }
                dialogObject.AddOption(Constant.LocStr.LetMeThink).Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
            else
            {  
                DialogFactory.Dialog(EnumDialogType.Confirm)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.AllCaccine]"))
                    .Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
        }

        /// <summary>
        /// 绝育按钮的点击事件回调
        /// </summary>
        private void OnSterilizationClick()
        {
            // An already sterilized pet only gets a confirm message. Otherwise the price is looked
            // up by the pet's breed id, and the same key is charged when Yes is picked.
            if (CurPet.Sterilization)
            {
                DialogFactory.Dialog(EnumDialogType.Confirm)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.PetSterilization]"))
                    .Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.Option)
                    .SetTitle(PanelDialogTitle)
                    .AddText(string.Format(CoreMain.Loc.GS("[Pet.PetSterilizationFormat]"), CustomHelper.MoneyFormat(hospitalPriceDic[CurPet.BreedId])))
                    .AddOption(Constant.LocStr.Yes, () =>
                    {
                        PetSterilize(SelfPlayer,hospitalPriceDic[CurPet.BreedId],CurPet.Id);//绝育
                    })
                    .AddOption(Constant.LocStr.LetMeThink)
                    .Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
        }
        
        /// <summary>
        /// 选择目标疾病后的回调
        /// </summary>
        private void OnSickOptionClick(PetSick sick)
        {
            // The cure only goes ahead when the player's money covers the price; with a price of
            // 300 and 250 money, the lack-of-money dialog is shown instead. Equal money is enough.
            if (SelfPlayer.Money.Value >= hospitalPriceDic[sick.GUID])
            {
                CurePetSick(SelfPlayer,hospitalPriceDic[sick.GUID],CurPet.Id,sick.GUID);
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.Confirm)
                    .SetTitle(PanelDialogTitle)
                    .AddText(CoreMain.Loc.GS("[Pet.PetLackOfMoney]"))
                    .Show(EnumDialogPriorityType.Client,default,EnumSfxAudio.ClosePanel);
            }
        }
        
        /// <summary>
        /// 选择目标疫苗后的回调
        /// </summary>
        private void OnVaccineOptionClick(PetVaccine vaccine)
        {
            // The vaccine option passes its price straight to the injection call with no money
            // comparison here.
            PetInjectVaccine(SelfPlayer,hospitalPriceDic[vaccine.GUID],CurPet.Id,vaccine.GUID);
        }
        
        #region 检查页的事件回调
        /// <summary>
        /// The event payload is cast to PetData, so each registered event must be raised with the
        /// pet as its data. Dividing by 100f gives the same 0–1 fill as RefreshUI.
        /// </summary>
        private void PetFavorbilityChangeReceiver(object data, System.EventArgs args)
        {
            UIComponetHelper.SetFavorFill(m_FavorValueImage,((PetData)data).Favorbility.Value / 100f);
        }
        private void PetMoodChangeReceiver(object data, System.EventArgs args)
        {
            // Mood, health, IQ and looks receivers each rewrite one label with the new value from
            // the payload pet.
            m_PetMoodTextMeshProUGUI.text = $"{((PetData)data).Mood.Value}";
        }
        private void PetHealthChangeReceiver(object data, System.EventArgs args)
        {
            m_PetHealthTextMeshProUGUI.text = $"{((PetData)data).Health.Value}";
        }
        private void PetIQChangeReceiver(object data, System.EventArgs args)
        {
            m_PetIQTextMeshProUGUI.text = $"{((PetData)data).IQ.Value}";
        }
        private void PetLooksChangeReceiver(object data, System.EventArgs args)
        {
            m_PetLooksTextMeshProUGUI.text = $"{((PetData)data).Looks.Value}";
        }
        #endregion
        

        #region ui绑定

        /// <summary>
        /// Looks up each control by its path under this group's transform. A renamed or moved node
        /// makes Find return null, and GetComponent then throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_PetRawRawImage = Transform.Find(@"Top/PetRaw").GetComponent<RawImage>();
            m_PetNameTextMeshProUGUI = Transform.Find(@"Top/SickBed/Rope/Board/PetName").GetComponent<TextMeshProUGUI>();
            m_FavorValueImage = Transform.Find(@"Bottom/Property/Progress/FavorValue").GetComponent<Image>();
            m_PetMoodLabelTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetMoodLabel").GetComponent<TextMeshProUGUI>();
            m_PetMoodTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetMood").GetComponent<TextMeshProUGUI>();
            m_PetHealthLabelTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetHealthLabel").GetComponent<TextMeshProUGUI>();
            m_PetHealthTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetHealth").GetComponent<TextMeshProUGUI>();
            m_PetIQLabelTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetIQLabel").GetComponent<TextMeshProUGUI>();
            m_PetIQTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetIQ").GetComponent<TextMeshProUGUI>();
            m_PetLooksLabelTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetLooksLabel").GetComponent<TextMeshProUGUI>();
            m_PetLooksTextMeshProUGUI = Transform.Find(@"Bottom/Property/PetLooks").GetComponent<TextMeshProUGUI>();
            m_DiagnosisButton = Transform.Find(@"Bottom/Btns/Diagnosis").GetComponent<Button>();
            m_VaccinationButton = Transform.Find(@"Bottom/Btns/Vaccination").GetComponent<Button>();
            m_SterilizationButton = Transform.Find(@"Bottom/Btns/Sterilization").GetComponent<Button>();
            m_ChangePetButton = Transform.Find(@"ChangePet").GetComponent<Button>();
        }

        #endregion

        #region 事件
        /// <summary>
        /// These sub-group hooks only forward to the base class; page setup happens in OnInit and
        /// OnOpen instead.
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
        #endregion

        #region 绑定父UIGroup

        /// <summary>
        /// Supplies the panel used by the change-pet button, which calls ShowPetScroll on it before
        /// closing this group.
        /// </summary>
        public virtual void BindParent(PetHospitalPanel parent)
        {
            m_Parent = parent;
        }

        #endregion
    }
}
