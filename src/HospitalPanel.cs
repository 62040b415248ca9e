/*
 * Builds the hospital screen of a general activity form. On init it registers buttons for the
 * outpatient, spirit and plastic departments and for a pharmacy; on each open it re-runs the city
 * availability checks for the same button keys. A department button leads to a doctor-choice
 * dialog. Picking a doctor stores that doctor's fee in m_DoctorFee and lists the player's
 * treatable sicks, or all plastic procedures, each with a rolled price. Picking an entry resolves
 * a random roll in CureInfo or PlasticInfo, where the stored fee adds a bonus for expert and
 * famous doctors, and the outcome is shown and written to the life history.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using TMPro;

using CodeStage.AntiCheat.ObscuredTypes;

using CatLib;

using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using static Wingjoy.Framework.Runtime.CoreMain;

using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Helper;
using WingjoyEventSource.Runtime.Facotries;

using SecondLife.API;

using SecondLife.Data;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;

using SecondLife.Evnets;

using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeSick;
using SecondLife.Game.LifeDatabase;

using SecondLife.Helper;
using SecondLife.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class HospitalPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Fee of the doctor most recently chosen in ShowSicksWithType. CureInfo and PlasticInfo
        /// read it later to pick their success bonus. The bonus is matched by value, so the normal,
        /// expert and famous price constants must stay distinct, or one tier gets another tier's
        /// bonus.
        /// </summary>
        private int m_DoctorFee;

        /// <summary>
        /// Buttons are registered once here, while their availability is rechecked on every OnOpen.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.Hospital;

            LoadHospitalDepartments();
        }

        /// <summary>
        /// Runs after the buttons exist, because the checks address them by the same key strings
        /// used in LoadHospitalDepartments and LoadPharmacy.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            CheckHospitalDepartments();
            CheckPharmacy();
        }

        private void LoadHospitalDepartments()
        {
            // The outpatient button only proceeds if the player has an uncured sick whose database
            // definition is Physical. Otherwise it shows a no-disease dialog and stops.
            LoadGenericButton(iconAtlas.GetSprite("Img_hospital_OutpatientDepartment"), "PatientDepartment", () =>
            {
                // Each uncured sick record is resolved to its database definition by name, so the
                // type filter runs on definitions, not on player records.
                var hasNoSick = LifePlayer.SelfPlayer.Sicks.
                    FindAll(sickData => sickData.IsCured == false).
                    ConvertAll(sickData => DatabaseSet.GetDatabase<SickDatabase>().GetSick(sickData.Name)).
                    FindAll(sick => sick.SickType == EnumSickType.Physical).Count == 0;
                if (hasNoSick)
                {
                    DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.TryRestSelf).SetTitle(Constant.LocStr.Hospital).AddText(Loc.GS("[ActivityPanelLogic.noDisease]")).Show(priorityType: EnumDialogPriorityType.Bottom);
                    return;
                }

                ShowDoctors(EnumHospitalDepartment.Patient);
            }, isInActivity: true);

            // The spirit department requires at least one uncured Spirit-type sick; the branch
            // order is the reverse of the outpatient check but the rule is the same.
            LoadGenericButton(iconAtlas.GetSprite("Img_hospital_spirit"), "spirit", () =>
            {
                var hasSicks = LifePlayer.SelfPlayer.Sicks.
                    FindAll(sickData => sickData.IsCured == false).
                    ConvertAll(sickData => DatabaseSet.GetDatabase<SickDatabase>().GetSick(sickData.Name)).
                    FindAll(sick => sick.SickType == EnumSickType.Spirit).Count > 0;
                if (hasSicks)
                {
                    ShowDoctors(EnumHospitalDepartment.Spirit);
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.TryRestSelf).SetTitle(Constant.LocStr.Hospital).AddText(Loc.GS("[ActivityPanelLogic.noSpriit]")).Show(priorityType: EnumDialogPriorityType.Bottom);
                }
            }, isInActivity: true);

            // Plastic surgery has no sick precondition, so this button always opens the doctor
            // choice.
            LoadGenericButton(iconAtlas.GetSprite("Img_hospital_plastic"), "plastic", () =>
            {
                ShowDoctors(EnumHospitalDepartment.Plastic);
            }, isInActivity: true);

            LoadPharmacy();
        }

        /// <summary>
        /// The key strings here must match the ones passed to LoadGenericButton, or a check would
        /// target a different button.
        /// </summary>
        private void CheckHospitalDepartments()
        {
            CheckActivityInCity("PatientDepartment", Loc.GS("[HospitalPanel.PatientDepartment]"), new List<EnumActivitiesType>() { EnumActivitiesType.RecoverSickOrDrug });
            CheckActivityInCity("spirit", Loc.GS("[HospitalPanel.spirit]"), new List<EnumActivitiesType>() { EnumActivitiesType.TryForget });
            CheckActivityInCity("plastic", Loc.GS("[HospitalPanel.plastic]"), new List<EnumActivitiesType>() { EnumActivitiesType.Plastic });
        }

        /// <summary>
        /// 展示医生
        /// </summary>
        private void ShowDoctors(EnumHospitalDepartment department)
        {
            // Every option added below attaches to this one dialog, which is already shown before
            // the options are added.
            var mainTypeDialog = DialogFactory.Dialog(EnumDialogType.Main).SetTitle(Loc.GS("[HospitalPanel.LineIn]")).AddText(Loc.GS("[HospitalPanel.WhichDocYouWant]")).
                Show(priorityType: EnumDialogPriorityType.Bottom);

            var nameDatabase = DatabaseSet.GetDatabase<NameDatabase>();

            // Each normal doctor is offered at NormalDoctorPrice. The closure captures its own
            // doc, so each option passes the name it displays.
            foreach (var doc in nameDatabase.GetThreeRandomDoctorName())
            {
                mainTypeDialog.AddOption(string.Format(Loc.GS("[HospitalPanel.docInfo]"), doc, CustomHelper.MoneyFormat(Constant.Int.NormalDoctorPrice)), () =>
                {
                    ShowSicksWithType(doc, department, Constant.Int.NormalDoctorPrice);
                });
            }

            // Only one premium doctor is offered per visit. A random value below 0.75 gives an
            // expert, otherwise a famous doctor, both drawn for the chosen department.
            if (App.Make<IFixedRandom>().Value < 0.75f)
            {
                var expert = nameDatabase.GetRandomExpertDoctor(department);
                mainTypeDialog.AddOption(string.Format(Loc.GS("[HospitalPanel.expertDocInfo]"), expert, Constant.Int.ExpertDoctorPrice), () =>
                {
                    ShowSicksWithType(expert, department, Constant.Int.ExpertDoctorPrice);
                });
            } 
            else
            {
                var famous = nameDatabase.GetRandomFamousDoctor(department);
                mainTypeDialog.AddOption(string.Format(Loc.GS("[HospitalPanel.famousDocInfo]"), famous, CustomHelper.MoneyFormat(Constant.Int.FamousDoctorPrice)), () =>
                {
                    ShowSicksWithType(famous, department, Constant.Int.FamousDoctorPrice);
                });
            }

            // Adds a dismiss option with no action after the doctor entries.
            mainTypeDialog.AddOption(Constant.LocStr.FoegetIt);
        }

        /// <summary>
        /// 展示对应类型的疾病
        /// </summary>
        private void ShowSicksWithType(string docName, EnumHospitalDepartment department, int fee)
        {
            var player = LifePlayer.SelfPlayer;
            // Only players aged 18 or more are checked against their money and passed to
            // DoctorCureSick for the registration fee. Younger players skip both steps and go
            // straight to the list.
            if (player.Age.Value >= 18)
            {
                if (fee > player.Money.Value)
                {
                    DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.TryRestSelf).SetTitle(Constant.LocStr.Hospital).AddText("你的钱不足以支付挂号费用！").Show(priorityType: EnumDialogPriorityType.Bottom);
                    return;
                }

                player.DoctorCureSick(fee);
            }

            // Stored after the adult money check so an unaffordable doctor never becomes the
            // current fee.
            m_DoctorFee = fee;
            var sickDatabase = DatabaseSet.GetDatabase<SickDatabase>();

            if (department == EnumHospitalDepartment.Plastic)
            {
                var plastics = sickDatabase.Plastics;
                var plasticTypeDialog = DialogFactory.Dialog().SetTitle(docName).AddText(string.Format(Loc.GS("[HospitalPanel.plasticPlan]"), docName)).Show(priorityType: EnumDialogPriorityType.Bottom);
                foreach (var sick in plastics)
                {
                    // The price is rolled once while the dialog is built. The option closure
                    // captures that value, so the fee passed to PlasticInfo matches the displayed
                    // one.
                    var price = sick.RangePrice.RandomInRange();
                    plasticTypeDialog.AddOption(string.Format(Loc.GS("[HospitalPanel.docInfo]"), sick.Name, CustomHelper.MoneyFormat(price)), () =>
                    {
                        PlasticInfo(sick, docName, price);
                    });
                }
                plasticTypeDialog.AddOption(Constant.LocStr.LetMeThink);
            } else
            {
                // The cast to EnumSickType requires each department's numeric value to equal the
                // matching sick type. For the outpatient department that is Physical, the type its
                // button checks.
                var sicks = player.Sicks.
                    FindAll(sickData => sickData.IsCured == false).
                    ConvertAll(sickData => sickDatabase.GetSick(sickData.Name)).
                    FindAll(sick => sick.SickType == (EnumSickType)department);
                // With no matching uncured sick, the doctor gives a healthy diagnosis and no
                // treatment list is built.
                if (sicks.Count < 1)
                {
                    DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.RecoverSickOrDrug).SetTitle(docName).AddText(string.Format(Loc.GS("[HospitalPanel.diagnoseHealthyFormat]"), docName)).Show(priorityType: EnumDialogPriorityType.Bottom);
                    return;
                }

                var sickTypeDialog = DialogFactory.Dialog().SetTitle(docName).AddText(string.Format(Loc.GS("[HospitalPanel.curePlanFormat]"), docName)).Show(priorityType: EnumDialogPriorityType.Bottom);
                foreach (var sick in sicks)
                {
                    var price = sick.RangePrice.RandomInRange();
                    sickTypeDialog.AddOption(string.Format(Loc.GS("[HospitalPanel.docInfo]"), sick.Name, price), () =>
                    {
                        CureInfo(sick, docName, price);
                    });
                }
                sickTypeDialog.AddOption(Constant.LocStr.LetMeThink);
            }
        }

        /// <summary>
        /// 医生治疗信息
        /// </summary>
        private void CureInfo(Sick sick, string docName, int fee)
        {
            var player = LifePlayer.SelfPlayer;
            // The text returned by DoctorCureSick is compared with the localized self string. Any
            // other text is inserted into the who-pays format; the self string selects the I-pay
            // sentence.
            string result = player.DoctorCureSick(fee);
            result = result != Loc.GS("[HospitalPanel.me]") ? string.Format(Loc.GS("[HospitalPanel.whoPayYourPillFormat]"), result) : Loc.GS("[HospitalPanel.IPayMyPill]");
            // Only expert and famous fees add a bonus; a normal fee leaves the sick's base
            // probability unchanged.
            int probability = sick.CureProbability;
            // The bonus is picked by the chosen doctor's registration fee. Example: a base of 60
            // with the famous doctor gives 70.
            if (m_DoctorFee == (int)Constant.Int.ExpertDoctorPrice)
            {
                probability += 5;
            }
            else if (m_DoctorFee == (int)Constant.Int.FamousDoctorPrice)
            {
                probability += 10;
            }

            // Success uses <=, so a roll equal to the probability still cures. For example, an
            // expert with base 80 gives 85, and a roll of 85 succeeds.
            if (App.Make<IFixedRandom>().Range(0, 100) <= probability)
            {
                player.SickCured(sick);

                // The cached event list is fetched first, the new sick event is appended after
                // HandleSick runs, and the whole list is saved together.
                var events = WingjoyEventCache.GetEventList();
                var cureRecordEvent = WingjoyEventsFactory.CreateEvent<EventPlayerSick>(player.ID);
                cureRecordEvent.FillData(sick.Name);
                player.HandleSick(sick.Name, isTreat: true);

                events.Add(cureRecordEvent);
                App.Make<IEventStore>().Save(events);

                // The second argument fills the patient slot with the fixed "you" string; the last
                // holds the payer sentence built above.
                result = string.Format(Loc.GS("[HospitalPanel.SeeDocSuccessFormat]"), docName, "你", sick.Name, result);
                DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.RecoverSickOrDrug).SetTitle(Loc.GS("[HospitalPanel.CureSuccess]")).AddText(result).Show(priorityType: EnumDialogPriorityType.Bottom);
            }
            else
            {
                result = string.Format(Loc.GS("[HospitalPanel.CureFailFormat]"), docName, sick.Name, result);
                DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.RecoverSickOrDrug).SetTitle(Loc.GS("[HospitalPanel.cureFail]")).AddText(result).Show(priorityType: EnumDialogPriorityType.Bottom);
            }

            // Reached on both branches, so a failed cure is recorded in the history just like a
            // success.
            Life.CurrentLife.HistoryRecordAdd(result);
        }

        /// <summary>
        /// 整容信息
        /// </summary>
        private void PlasticInfo(Plastic plastic, string docName, int fee)
        {
            var player = LifePlayer.SelfPlayer;

            // Procedures marked non-repeatable are refused if the player already had one with the
            // same name. The refusal returns before any payment or roll.
            if (plastic.IsRepeat == false && player.IsPlasticsedBefore(plastic.Name))
            {
                DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.RecoverSickOrDrug).SetTitle(Loc.GS("[HospitalPanel.cantPlastic]")).AddText(string.Format(Loc.GS("[HospitalPanel.noRepeatFormat]"), plastic.Name)).Show(priorityType: EnumDialogPriorityType.Bottom);
                return;
            }
            // Unlike the registration fee, this money check applies at every age.
            if (fee > LifePlayer.SelfPlayer.Money.Value)
            {
                DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.TryRestSelf).SetTitle(Constant.LocStr.Hospital).AddText("你的钱不足以支付整容费用！").Show(priorityType: EnumDialogPriorityType.Bottom);
                return;
            }

            var result = player.DoctorCureSick(fee);
            result = result != Loc.GS("[HospitalPanel.me]") ? string.Format(Loc.GS("[HospitalPanel.whoPayMyPlasticCost]"), result) : Loc.GS("[HospitalPanel.IPayMyPlasticCost]");
            // The same fee-based bonus as in CureInfo is added to the procedure's own success
            // probability.
            int probability = plastic.SuccessProbability;
            if (m_DoctorFee == (int)Constant.Int.ExpertDoctorPrice)
            {
                probability += 5;
            }
            else if (m_DoctorFee == (int)Constant.Int.FamousDoctorPrice)
            {
                probability += 10;
            }
            var influence = App.Make<Influence>();
            // The life condition is set to the current player before Influence applies the success
            // or fail result list.
            App.Make<LifeCondition>().InitCurrentPlayer(player);
            bool isSucc = true;
            // The same <= roll as in CureInfo decides success; isSucc records the branch for the
            // plastic event below.
            if (App.Make<IFixedRandom>().Range(0, 100) <= probability)
            {
                result = string.Format(Loc.GS("[HospitalPanel.docPlasticSuccessFormat]"), docName, plastic.Name, result);
                influence.GetResult(plastic.SuccessResults);
                DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.RecoverSickOrDrug).SetTitle(Loc.GS("[HospitalPanel.plasticSuccess]")).AddText(result).Show(priorityType: EnumDialogPriorityType.Bottom);
            }
            else
            {
                isSucc = false;
                result = string.Format(Loc.GS("[HospitalPanel.docPlasticFailFormat]"), docName, plastic.Name, result);
                influence.GetResult(plastic.FailResults);
                DialogFactory.Dialog(EnumDialogType.Leave, EnumDialogStyle.Ordinary, EnumActivitiesType.RecoverSickOrDrug).SetTitle(Loc.GS("[HospitalPanel.docPlasticFail]")).AddText(result).Show(priorityType: EnumDialogPriorityType.Bottom);
            }
            // The event is logged with the outcome flag after the result list has been applied.
            LifeEventHelper.PlasticEvent(player, plastic.Name, isSucc);

            // As in CureInfo, both outcomes end in a history record, but the early refusals above
            // do not.
            Life.CurrentLife.HistoryRecordAdd(result);
        }

        private void LoadPharmacy()
        {
            // The pharmacy button opens a separate PharmacyPanel and plays its own press sound.
            LoadGenericButton(iconAtlas.GetSprite("Img_PharmacyIcon"), "Pharmacy", () =>
            {
                CoreHotFix.UI.Open<PharmacyPanel>();
            }, isInActivity: true, sfxAudio: EnumSfxAudio.Drink_Press);
        }

        private void CheckPharmacy()
        {
            // The button label comes from the current life's pharmacy name, not from a
            // localization key.
            CheckActivityInCity("Pharmacy", Life.CurrentLife.PharmacyName, new List<EnumActivitiesType>() { EnumActivitiesType.Pharmacy });
        }
    }
}
