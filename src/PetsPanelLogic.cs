/*
 * Shows the pet services hub with hospital, grooming and competition buttons. Each button opens
 * its panel only when the player has a living pet, and otherwise shows a high-priority dialog. The
 * buttons are built once in OnInit. Each OnOpen clears two name lists and runs the three
 * availability checks, whose CheckResult callback sorts every shown service into the active or
 * inactive list, and then reorders the cached items by those lists.
 */
using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using static SecondLife.Game.LifeDialog.DialogFactory;
using static SecondLife.Game.LifeDialog.DialogObjectExtensions;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class PetsPanelLogic : GeneralActivityUIForm
    {
        /// <summary>
        /// Names of services reported as shown and interactive during the current OnOpen; the list
        /// is rebuilt on every open.
        /// </summary>
        private List<string> ActiveActivities = new List<string>();
        /// <summary>
        /// Names of services reported as shown but not interactive; their items are placed after
        /// the active ones.
        /// </summary>
        private List<string> InActiveActivities = new List<string>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            LoadPetHospital();
            LoadPetGrooming();
            LoadPetCompetition();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ActiveActivities.Clear();
            InActiveActivities.Clear();
            
            CheckPetHospital();
            CheckPetGrooming();
            CheckPetCompetition();
            
            // Each name collected by CheckResult is used as a CacheItems key, so the check keys
            // must match the names the buttons were loaded under.
            foreach (var value in ActiveActivities)
            {
                // Moving items to the last sibling in list order leaves the active items at the
                // end in check order, then the next loop moves the inactive ones after them; items
                // never reported as shown keep their earlier positions ahead of both.
                CacheItems[value].transform.SetAsLastSibling();
            }
            
            foreach (var value in InActiveActivities)
            {
                CacheItems[value].transform.SetAsLastSibling();
            }
        }

        #region 病院
        private void LoadPetHospital()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_PetHospitalIcon"), "PetHospital", async () =>
            {
                if (LifePlayer.SelfPlayer.CheckHaveAlivePet())
                {
                    // The form's fade-out is awaited before the hospital panel opens with
                    // TopSwitch.
                    await UIAnim.HideFade(GameObject);
                    Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<PetHospitalPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
                }
                else
                {
                    // Without a living pet nothing opens; the dialog fills the shared no-pet
                    // format with the service's localized name.
                    DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(Constant.LocStr.PetHospital)
                        .AddText(string.Format(CoreMain.Loc.GS("[Activity.CanGetInWithNoPetFormat]"), Constant.LocStr.PetHospital))
                        .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Action_NewBubble);
                }
            });
        }
        #endregion

        #region 美容
        private void LoadPetGrooming()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_market_petMaking"), "PetGrooming", async () =>
            {
                if (LifePlayer.SelfPlayer.CheckHaveAlivePet())
                {
                    // Same gate as the hospital button: fade out first, then open the grooming
                    // panel.
                    await UIAnim.HideFade(GameObject);
                    Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<PetGroomingPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(Constant.LocStr.PetGrooming)
                        .AddText(string.Format(CoreMain.Loc.GS("[Activity.CanGetInWithNoPetFormat]"), Constant.LocStr.PetGrooming))
                        .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Action_NewBubble);
                }
            });
        }
        #endregion

        #region 大会
        private void LoadPetCompetition()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_PetCompetition"), "PetCompetition", async () =>
            {
                if (LifePlayer.SelfPlayer.CheckHaveAlivePet())
                {
                    await UIAnim.HideFade(GameObject);
                    Wingjoy.Framework.Runtime.HotFix.CoreHotFix.UI.Open<PetCompetitionPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
                }
                else
                {
                    DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(Constant.LocStr.PetCompetition)
                        .AddText(string.Format(CoreMain.Loc.GS("[Activity.CanGetInWithNoPetFormat]"), Constant.LocStr.PetCompetition))
                        .Show(EnumDialogPriorityType.High, sfxAudio: EnumSfxAudio.Action_NewBubble);
                }
            });
        }
        #endregion

        /// <summary>
        /// A service that is not shown goes into neither list, so OnOpen leaves its item where it
        /// is.
        /// </summary>
        private void CheckResult(bool isShow, bool isInteractive, string acName)
        {
            if (isShow)
            {
                if (isInteractive) { ActiveActivities.Add(acName); }
                else { InActiveActivities.Add(acName); }
            }
        }

        private void CheckPetHospital()
        {
            var key = "PetHospital";
            var date = Constant.LocStr.PetHospital;
            CheckActivityInCity(key, date, new List<EnumActivitiesType>() { EnumActivitiesType.PetHospital, }, isOnlyContain: false, callBack: CheckResult);
        }
        
        private void CheckPetGrooming()
        {
            var key = "PetGrooming";
            var date = Constant.LocStr.PetGrooming;
            CheckActivityInCity(key, date, new List<EnumActivitiesType>() { EnumActivitiesType.PetGrooming }, isOnlyContain: false, callBack: CheckResult);
        }
        
        private void CheckPetCompetition()
        {
            var key = "PetCompetition";
            var date = Constant.LocStr.PetCompetition;
            // Unlike the hospital and grooming checks, this one passes isOnlyContain: true.
            CheckActivityInCity(key, date, new List<EnumActivitiesType>() { EnumActivitiesType.PetGrooming }, isOnlyContain: true, callBack: CheckResult);
        }
    }
}
