/*
 * Builds the service center activity panel and handles its four buttons: moving the household
 * registration to the current city, opening the public benefit panel, taking a parent's surname,
 * and choosing a new given name. OnInit creates the buttons through LoadGenericButton, and OnOpen
 * sets the title and the age gate on the public benefit button. Each click handler checks a
 * precondition, builds a dialog with DialogFactory, and applies a change only inside an option
 * callback. Both name handlers go through ChangeName, which records a behavior on
 * Life.CurrentLife, so each handler refuses a second change of its own kind while that behavior
 * stays triggered.
 */
using CatLib;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using WingjoyUtility.Runtime;
using Behavior = SecondLife.Definition.ConstantVariable.Constant.YearBehavior;

namespace HotFixUIForm;

/// <summary>
/// 服务中心:轻人生,市民服务功能中心
/// </summary>
[UIPrefabName("GeneralActivityUIForm")]
public class ServiceCenterPanel : GeneralActivityUIForm
{
    /// <summary>
    /// Set while the fade-out before opening PublicBenefitPanel is awaited, so repeated clicks
    /// during the animation do not open the panel again.
    /// </summary>
    bool isClicking;
    public override void OnInit(object userData)
    {
        base.OnInit(userData);
         // The buttons are built here, in OnInit; OnOpen only refreshes the title and the public
         // benefit button's state.
         LoadPoliceStation();
    }

    public override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.ServiceCenter;
        // Age is read again on every open, so a player who has turned six since the last visit
        // finds the button enabled.
        CustomHelper.SetButtonState(CacheItems["PublicBenefit"], true, LifePlayer.SelfPlayer.Age.Value >= 6);
    }

    void LoadPoliceStation()
    {
        // The button labelled with the ChangeFirstName text calls OnChangefirstNameClick, which
        // replaces the surname. The one labelled with the ChangeLastName text calls
        // OnChangelastNameClick, which replaces the given name.
        LoadGenericButton(iconAtlas.GetSprite("Img_MoveHere"), Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.MoveHereToLive]"), OnMoveClick);
        //公益窗口
        LoadGenericButton(iconAtlas.GetSprite("Img_PublicBenefit"), "PublicBenefit", OnPublicBenefitClick);
        // LoadGenericButton received the raw string "PublicBenefit" as its label, and CacheItems
        // is indexed by that same string. The visible Label text is then replaced with a fixed
        // Chinese string rather than a localized one.
        var publicId = CacheItems["PublicBenefit"];
        var publicLabel = publicId.transform.Find("Label");
        publicLabel.GetComponent<TextMeshProUGUI>().text = "公益窗口";
        // The button is enabled only from age six. The state is set in OnInit and is
        // re-evaluated in OnOpen.
        CustomHelper.SetButtonState(publicId, true, LifePlayer.SelfPlayer.Age.Value >= 6);
      
        //修改姓名
        LoadGenericButton(iconAtlas.GetSprite("Img_ChangeLastName"), Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstName]"), OnChangefirstNameClick);
        LoadGenericButton(iconAtlas.GetSprite("Img_ChangeFirst"), Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]"), OnChangelastNameClick);
    }



    /// <summary>
    /// Records the behavior before changing the name, which arms the guard at the top of the
    /// matching click handler. With isLastName true it triggers ChangeLastName and replaces the
    /// surname. With false it triggers ChangeFirstName, replaces the given name, and afterwards
    /// runs the achievement check for EnumTaskJudge.ChangeFirstName.
    /// </summary>
    void ChangeName(string newName,bool isLastName)
    {
        if (isLastName)
        {
            Life.CurrentLife.TriggerBehavior(Behavior.ChangeLastName);
        }
        else
        {
            Life.CurrentLife.TriggerBehavior(Behavior.ChangeFirstName);
        }
        LifePlayer.ChangeName(LifePlayer.SelfPlayer, newName, isLastName);
        if (!isLastName)
        {
            App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.ChangeFirstName);
        }
    }

    void OnMoveClick()
    {
        // When CheckCanGoOut fails, the method returns without showing a dialog of its own.
        if (!LifePlayer.SelfPlayer.CheckCanGoOut())
        {
            return;
        }

        // If the household registration is already in the current area, only an information dialog
        // is shown and nothing changes.
        if (LifePlayer.SelfPlayer.IsHuKouInSameArea())
        {
            DialogFactory.Dialog(dialogStyle: EnumDialogStyle.Default, activitiesType: EnumActivitiesType.服务中心)
                .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.MoveHereToLive]"))
                .AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.NoNeedMoveHereToLive]"))
                .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            return;
        }
        DialogFactory.Dialog(dialogType: EnumDialogType.Select, dialogStyle: EnumDialogStyle.Default, activitiesType: EnumActivitiesType.服务中心)
            .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.MoveHereToLive]"))
            .AddOption(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.WillYouMoveHere]"), LifePlayer.SelfPlayer.CurrentCityName), Constant.LocStr.OK, () =>
            {
                var world = LifePlayer.SelfPlayer;
                // The player's current region and city become the destination, with isEmigrate
                // true; the text ChangeRegion returns is what the result dialog shows.
                var desc = LifePlayer.ChangeRegion(world, world.CurrentRegion, world.CurrentCityName, isEmigrate: true , isHuKouInSameArea:false);
                DialogFactory.Dialog(dialogStyle: EnumDialogStyle.Default, activitiesType: EnumActivitiesType.服务中心)
                      .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.MoveHereToLive]"))
                      .AddText(desc)
                      .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            }, addLifEvent: false)
            .AddOption(Constant.LocStr.LetMeThink)
            .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
    }



    //市民公益
    async void OnPublicBenefitClick()
    {
        if (!isClicking)
        {
            isClicking = true;
            // The panel fades out before PublicBenefitPanel opens in TopSwitch mode. isClicking is
            // cleared only after both steps, so clicks in between are ignored.
            await UIAnim.HideFade(this.GameObject);
            CoreHotFix.UI.Open<PublicBenefitPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
            isClicking = false;
        }
    }

    void OnChangefirstNameClick()
    {
        // This handler replaces the surname with a parent's, so it checks the ChangeLastName
        // behavior that ChangeName records for surname changes. Once that behavior is set, only
        // the refusal dialog is shown.
        if(Life.CurrentLife.IsBehaviorTriggered(Behavior.ChangeLastName))
        {
            DialogFactory.Dialog(activitiesType: EnumActivitiesType.服务中心).SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstName]")).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstNameOneTimeAYear]"))
                   .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            return;
        }
        var dialog = DialogFactory.Dialog(dialogType: EnumDialogType.Select, dialogStyle: EnumDialogStyle.Default, activitiesType: EnumActivitiesType.服务中心)
            .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstName]"))
            .AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeWhoseFirstName]"));

        //父亲
        if (LifePlayer.SelfPlayer.FatherID != 0)
        {
            // The father option is offered only when FatherID is non-zero. Its callback reads
            // Father again at click time.
            dialog.AddOption(LifePlayer.SelfPlayer.Father.GetAppellationDescribe()+ " "+LifePlayer.SelfPlayer.Father.LastName, ()=>
            {
                // The completion text reads FullName after ChangeName has run, so it shows the
                // name with the new surname.
                ChangeName(LifePlayer.SelfPlayer.Father.LastName, isLastName: true);
                DialogFactory.Dialog(dialogStyle: EnumDialogStyle.Default, activitiesType: EnumActivitiesType.服务中心)
                    .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstName]"))
                    .AddText(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameCompleteDesc]"),LifePlayer.SelfPlayer.FullName))
                      .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
               });
        }
        //母亲
        if(LifePlayer.SelfPlayer.MotherID != 0)
        {
            // Mother is read once while the dialog is built, and the option's callback uses that
            // captured value.
            var mother = LifePlayer.SelfPlayer.Mother;
            dialog.AddOption(mother.GetAppellationDescribe() + " " + mother.LastName, () =>
            {
                ChangeName(mother.LastName, isLastName: true);
                DialogFactory.Dialog(dialogStyle: EnumDialogStyle.Default, activitiesType: EnumActivitiesType.服务中心)
                    .SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeFirstName]"))
                    .AddText(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameCompleteDesc]"), LifePlayer.SelfPlayer.FullName))
                      .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            });
        }

        // This option is added unconditionally, so a player with neither parent recorded still
        // gets a dialog offering only this choice. It has no callback, so choosing it changes
        // nothing.
        dialog.AddOption(Constant.LocStr.LetMeThink, addLifEvent: false)
              .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
    }

    void OnChangelastNameClick()
    {
        // The check uses ChangeFirstName, the behavior this handler's own call to ChangeName with
        // isLastName false records.
        if (Life.CurrentLife.IsBehaviorTriggered(Behavior.ChangeFirstName))
        {
            DialogFactory.Dialog(activitiesType: EnumActivitiesType.服务中心).SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]")).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameOneTimeAYear]"))
                   .Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            return;
        }
        var dialog = DialogFactory.Dialog(dialogType: EnumDialogType.Select, activitiesType: EnumActivitiesType.服务中心).SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]"));
        dialog.AddText(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameProcedure1]"), LifePlayer.SelfPlayer.FullName), out var nameText);
        // The input field is instantiated into the dialog content and prefilled with the current
        // given name, and its LastText child is cleared.
        var nameInputField = UnityEngine.Object.Instantiate(DialogPrefabs.Instance.DialogInputField, dialog.Content);
        nameInputField.text = LifePlayer.SelfPlayer.FirstName;
        var lastField = nameInputField.transform.Find("LastText");
        lastField.GetComponent<TextMeshProUGUI>().text = "";
        // The preview starts as ChangeNameProcedure1 with the full name. Only after the first edit
        // does it switch to ChangeNameProcedure2, which combines the current surname with the
        // typed value.
        nameInputField.onValueChanged.AddListener((value) =>
        {
            nameText.text = string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameProcedure2]"),LifePlayer.SelfPlayer.LastName, value);
        });
        // Checks run in order, and the first failure shows its own dialog and stops: length, empty
        // input, illegal characters, then sensitive words. The limit is 4 characters on a
        // Simplified Chinese system and 10 otherwise. So a five-character entry is refused on a
        // Chinese system, while a nine-letter entry passes on any other.
        dialog.AddOption(Constant.LocStr.ChoiceMade, () =>
        {
            //非法昵称
            if (nameInputField.text.Length > (Application.systemLanguage == SystemLanguage.ChineseSimplified ? 4 : 10))
            {
                DialogFactory.Dialog(dialogType: EnumDialogType.Select, activitiesType: EnumActivitiesType.服务中心).SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]")).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.NameTooLong]"))
               .AddOption(Constant.LocStr.OK).Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            }
            else if (nameInputField.text.Length == 0)
            {
                DialogFactory.Dialog(dialogType: EnumDialogType.Select, activitiesType: EnumActivitiesType.服务中心).SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]")).AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.NameToNull]"))
                .AddOption(Constant.LocStr.OK).Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);

            }
            else if (!CustomHelper.NoIllegalCharacterCheck(nameInputField.text))
            {
                DialogFactory.Dialog().SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]")).
                    AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Pet.ChangeNameInvild]")).Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);

            }
            //不能有敏感词
            else if (SensitiveWordFilterHelper.Filter(nameInputField.text).Contains("*"))
            {
                // Any '*' in the output of SensitiveWordFilterHelper.Filter counts as a sensitive
                // word and gets the same invalid-name message as the illegal-character check.
                DialogFactory.Dialog().SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]")).
                    AddText(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Pet.ChangeNameInvild]")).Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);

            }
            else
            {
                //修改名字
                ChangeName(nameInputField.text, isLastName:false);
                // Only this branch changes the name. The result dialog reads FullName after
                // ChangeName, so it shows the new given name.
                DialogFactory.Dialog(activitiesType: EnumActivitiesType.服务中心).SetTitle(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeLastName]"))
                        .AddText(string.Format(Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[ActivityPanelLogic.Police.ChangeNameCompleteDesc]"),LifePlayer.SelfPlayer.FullName)).Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
            }
        },addLifEvent: false);
        // The cancel option has no callback. Unlike ChoiceMade, it is added without addLifEvent:
        // false.
        dialog.AddOption(Constant.LocStr.LetMeThink).Show(priorityType: EnumDialogPriorityType.TopLevel, sfxAudio: EnumSfxAudio.IconClick5);
    }
}
