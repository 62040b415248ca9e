/*
 * Runs one numbered cell of a schedule board. The constructor maps the cell number to a place
 * type, CalTagPos and InstantiateTag put a marker for the cell in a UI grid, and ShowPlaceThing
 * runs that place's event when the cell is clicked. Most place handlers record a ScheduleData
 * entry through Life.CurrentLife.TriggerBehavior, show a dialog or an order tip, and set Done when
 * that UI closes. Setting Done to true then checks the player's contract requirement against this
 * cell's Place. ShowPlaceThing must run before any handler, because it fills placeName, which the
 * handlers use as titles and record text.
 */
using System;
using SecondLife.Data;
using UnityEngine;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCustomTip;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using SecondLife.UI;
using Unity.Mathematics;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using Object = UnityEngine.Object;

namespace HotFixUIForm;

using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using System.Collections.Generic;

public class GridData
{
    /// <summary>
    /// Cell index on the board. It chooses Place in the constructor and is used in the spawned
    /// tag's object name.
    /// </summary>
    public int Number;

    /// <summary>
    /// Column in cell units. CalTagPos scales it to pixels, and Y is handled the same way.
    /// </summary>
    public int X;

    public int Y;

    public EnumSchedulePlace Place;

    /// <summary>
    /// Backing field for Done. Writing it directly skips the company requirement check that the
    /// property setter runs.
    /// </summary>
    private bool done;

    public bool Done
    {
        get => done;

        set
        {
            done = value;
            // Only a write of true runs the check, and every such write runs it again, including a
            // repeated true.
            if (done)
            {
                CheckFinishCompanyReq();
            }
        }
    }

    [JsonIgnore]
    private string placeName;

    public GridData(int number, int x, int y)
    {
        // Writing false goes through the setter but never reaches CheckFinishCompanyReq.
        Done = false;
        this.Number = number;
        this.X = x;
        this.Y = y;
        // Several numbers share a place: 3 and 7 are Danger, 5 and 11 are Chance, and 13 to 15 are
        // TelevisionObtain.
        switch (Number)
        {
            case 2:
                this.Place = EnumSchedulePlace.Spoke;
                break;
            case 3:
                this.Place = EnumSchedulePlace.Danger;
                break;
            case 4:
                this.Place = EnumSchedulePlace.PracticeRoom;
                break;
            case 5:
                this.Place = EnumSchedulePlace.Chance;
                break;
            case 6:
                this.Place = EnumSchedulePlace.CommunicationOrder;
                break;
            case 7:
                this.Place = EnumSchedulePlace.Danger;
                break;
            case 8:
                this.Place = EnumSchedulePlace.ExhibitionOrder;
                break;
            case 9:
                this.Place = EnumSchedulePlace.InterviewOrder;
                break;
            case 10:
                this.Place = EnumSchedulePlace.ProGuide;
                break;
            case 11:
                this.Place = EnumSchedulePlace.Chance;
                break;
            case 12:
                this.Place = EnumSchedulePlace.NightParty;
                break;
            case 13:
            case 14:
            case 15:
                this.Place = EnumSchedulePlace.TelevisionObtain;
                break;
            // Every other number, including 0, 1, negatives and anything above 15, becomes
            // Company.
            default:
                this.Place = EnumSchedulePlace.Company;
                break;

        }
    }

    /// <summary>
    /// Clones the given template under parent, moves it to this cell's board position, and names
    /// the clone after Number.
    /// </summary>
    public void InstantiateTag(Transform parent,RectTransform rectTransform)
    {
        RectTransform go = Object.Instantiate(rectTransform, parent);
        go.anchoredPosition = CalTagPos();
        go.gameObject.name = $"路径点：{Number}";
    }

    /// <summary>
    /// Each cell is 205 units apart from an origin of (-310, -485). For example, X = 2 and Y = 1
    /// gives (-310 + 410, -485 + 205) = (100, -280).
    /// </summary>
    public Vector2 CalTagPos()
        => new(-310 + X * 205, -485 + Y * 205);

    #region Click

    public void ShowPlaceThing()
    {
        // Clears any trigger behavior stored under ScheduleIdx before the handler records a new
        // entry.
        Life.CurrentLife.ClearTirggerBehavior(Constant.LocStr.ScheduleIdx);
        placeName = CustomHelper.GetSchedulePlaceDesc(Place);
        DebugDev.LogError("显示" + placeName +"地点内容");
        switch (Place)
        {

            // NULL and any place without a case only log, so Done is never set for them.
            case EnumSchedulePlace.NULL:
                DebugDev.LogError("类型不对");
                break;
            case EnumSchedulePlace.Chance:
                ChanceThing();
                break;
            case EnumSchedulePlace.CommunicationOrder:
                GeneralScheduleJobOrder(EnumJobOrder.CommunicationOrder);
                break;
            case EnumSchedulePlace.Danger:
                DangerThing();
                break;
            case EnumSchedulePlace.ExhibitionOrder:
                GeneralScheduleJobOrder(EnumJobOrder.ExhibitionOrder);
                break;
            case EnumSchedulePlace.InterviewOrder:
                GeneralScheduleJobOrder(EnumJobOrder.InterviewOrder);
                break;
            case EnumSchedulePlace.ProGuide:
                ProGuideThing();
                break;
            case EnumSchedulePlace.NightParty:
                NightPartyThing();
                break;
            case EnumSchedulePlace.PracticeRoom:
                PracticeRoomThing();
                break;
            case EnumSchedulePlace.Spoke:
                SpokeThing();
                break;
            case EnumSchedulePlace.Company:
                CompanyThing();
                break;
            case EnumSchedulePlace.TelevisionObtain:
                TelevisionThing();
                break;
            default:
                DebugDev.LogError("拓展枚举");
                break;
        }
    }

    /// <summary>
    /// The handler takes two paths. A student gets a fixed rest message. Everyone else gets a menu
    /// to request a raise, request a bonus, get guidance or give up.
    /// </summary>
    private void CompanyThing()
    {
        LifePlayer player = LifePlayer.SelfPlayer;
        StarCoreValue starCoreValue = player.StarCore;
        // Spawned with no orders, unlike the order-based places, which pass their drawn list.
        ConfirmPlaceData.Spawn(Place, null);
        // These defaults are what gets recorded if the player is a student, or if the dialog
        // closes without an option changing them.
        ScheduleData scheduleData = new()
        {
            Place = Place,
            FirstContent = "",
            SecondContent = "你在工作室休息了一会，心情变好了"
        };
        // A student gets only an informational dialog, and the entry is recorded when that dialog
        // is destroyed.
        if (starCoreValue.StarState == EnumStarState.Student)
        {
            string secondContent = scheduleData.SecondContent;
            (
                DialogFactory
                    .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                        EnumAnimType.Activity)
                    .SetTitle(placeName)
                    .AddText(secondContent))
                .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
                .SetCustomAcitonOnDialogDestroy(() =>
                {
                    Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
                    Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
                    ConfirmPlaceData.Clear();
                    Done=true;
                });
            return;
        }
        // This localized string is the fallback format. A Company entry in DescriptionDatabase
        // replaces it, and either one is formatted with the company name as argument {0}.
        string baseDes = CoreMain.Loc.GS("[ConfirmOrderBase.TakeOut]");
        var des =
            DatabaseSet.GetDatabase<DescriptionDatabase>()
                .schedulePlaceDes.Find(o => o.enumSchedulePlace == EnumSchedulePlace.Company);
        if (des is not null)
        {
            baseDes = des.des;
        }
        (
            DialogFactory
                .Dialog()
                .SetTitle(placeName)
                .AddText(string.Format(baseDes, player.StarCore.Contract.CompanyName))
                .AddOption("尝试加薪", () =>
                {
                    // Each option changes the same scheduleData instance that the destroy callback
                    // later serializes.
                    scheduleData.FirstContent = "尝试加薪";
                    var result = LifePlayer.TryRaiseStarSalary(player);
                    bool satisfy = result.satisfyRaise;
                    int raisePercent = result.raisePercent;
                    // A zero percent raise counts as a rejection even when satisfyRaise came back
                    // true.
                    if (raisePercent == 0)
                    {
                        satisfy = false;
                    }
                    scheduleData.SecondContent = satisfy
                        ? $"你工作努力，符合公司加薪标准。经公司评定，将为你加薪{raisePercent}%"
                        : "经过评定，你未达到加薪标准，加薪申请予以驳回";
                    Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
                    Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
                    Life.CurrentLife.HistoryRecordAdd(scheduleData.SecondContent);
                }).AddOption("获取奖金", () =>
                {
                    // The value 45 goes to SatisfyProbility. It is set to 0 only when the contract
                    // level is Trainee and heat is Unknown, and other contract levels keep 45.
                    int satisValue = 45;
                    if (player.StarCore.Contract.ContractLv == EnumContractLv.Trainee &&
                        player.StarCore.StarHeatLv == EnumStarHeat.Unknown)
                    {
                        satisValue = 0;
                    }

                    bool satisfy = CustomHelper.SatisfyProbility(satisValue, true);
                    scheduleData.FirstContent = "获取奖金";
                    if (satisfy)
                    {
                        // The bonus is the drawn value times 10000. For example, a draw of 7 pays
                        // 70000, which is added through MoneyModifyEvent.
                        int yuan = App.Make<IFixedRandom>().Range(3, 25, false) * 10000;
                        scheduleData.SecondContent = $"你工作努力，符合公司奖金申请制度标准，将为你发放奖金{CustomHelper.MoneyFormat(yuan)}元";
                        LifePlayer.SelfPlayer.MoneyModifyEvent(yuan);
                    }
                    else
                    {
                        scheduleData.SecondContent = $"经过公司评定，你不符合公司奖金申请制度标准，奖金申请予以驳回";
                    }
                    Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
                    Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
                    Life.CurrentLife.HistoryRecordAdd(scheduleData.SecondContent);
                }).AddOption("获取指导", () =>
                {
                    scheduleData.FirstContent = "获取指导";
                    // Unlike the raise and bonus options, guidance adds no history record.
                    scheduleData.SecondContent = LifePlayer.CompanyGetGuide(LifePlayer.SelfPlayer);
                    Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
                    Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
                })
                .AddOption("放弃选择")
        ).Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent).SetCustomAcitonOnDialogDestroy(() =>
        {
            // scheduleData is captured by reference, so this records whatever the chosen option
            // left in it. When an option ran, the entry is triggered a second time here, and when
            // the player gave up, the rest defaults are recorded.
            Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
            Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
            ConfirmPlaceData.Clear();
            Done = true;
        });
    }

    /// <summary>
    /// Draws an event by calling DrawDangerChance with false, records the event's name, applies its
    /// effect to the player, and then shows its description.
    /// </summary>
    private void ChanceThing()
    {
        DangerChance chance = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawDangerChance(false);
        ScheduleData scheduleData = new()
        {
            Place = Place,
            FirstContent = placeName,
            SecondContent = chance.Name
        };
        Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
        // The entry is recorded before InvokeEffect runs, so it holds the event name, not its
        // outcome.
        Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
            chance.InvokeEffect(LifePlayer.SelfPlayer);
            (
                
                DialogFactory
                .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                    EnumAnimType.Activity)
                .SetTitle(placeName)
                .AddText(chance.Desc))
            .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
            .SetCustomAcitonOnDialogDestroy(() =>
            {
                Done=true;
            });
    }
    /// <summary>
    /// Shared by the communication, exhibition and interview places, with only jobOrder differing
    /// between them.
    /// </summary>
    private void GeneralScheduleJobOrder(EnumJobOrder jobOrder)
    {
        string jobOrderName = CustomHelper.GetJobOrderDesc(jobOrder);
        // If the player already holds this kind of order, the handler records the refusal, clears
        // the confirm data and shows a failure dialog, without drawing new orders.
        if (LifePlayer.SelfPlayer.StarCore.CheckHadOrder(jobOrder))
        {
            ScheduleData scheduleData = new()
            {
                Place = Place,
                FirstContent = placeName,
                SecondContent = $"已经有{jobOrderName}了"
            };
            Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
            Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
            ConfirmPlaceData.Clear();
            (
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                            EnumAnimType.Activity)
                        .SetTitle(placeName)
                        .AddText($"当前已经有{jobOrderName}了，接单失败"))
                .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
                .SetCustomAcitonOnDialogDestroy(() =>
                {
                    Done=true;
                });
            return;
        }
        // The draw count comes from Range(2, 3, true) and is passed as the number of orders to
        // draw.
        int count = App.Make<IFixedRandom>().Range(2, 3, true);
        var result = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawJobOrder(LifePlayer.SelfPlayer,
            jobOrder, count);
        // A null or empty draw only logs and returns, so no tip opens and Done stays unchanged for
        // this cell.
        if (result == null || result.Count == 0)
        {
            DebugDev.LogError("没有抽取到满足条件的订单");
            return;
        }
        // The drawn orders are registered in ConfirmPlaceData before the tip opens, and the tip's
        // close callback clears them again.
        ConfirmPlaceData.Spawn(Place,result);
        List<object> args = new()
        {
            result,
            Place,
            jobOrder
        };
        // The argument list holds the orders, the place and the job order type. The Spoke and
        // television places pass lists with a different third item, or none.
        CustomTipFactory.Show<LifeStarOrder>(args,() =>
        {
            ConfirmPlaceData.Clear();
            Done=true;
        });
    }
    /// <summary>
    /// Follows the same steps as ChanceThing, but calls DrawDangerChance with true.
    /// </summary>
    private void DangerThing()
    {
        DangerChance chance = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawDangerChance(true);
        ScheduleData scheduleData = new()
        {
            Place = Place,
            FirstContent = placeName,
            SecondContent = chance.Name
        };
        Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
        Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
            chance.InvokeEffect(LifePlayer.SelfPlayer);
            (
                DialogFactory
                .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                    EnumAnimType.Activity)
                .SetTitle(placeName)
                .AddText(chance.Desc))
            .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
            .SetCustomAcitonOnDialogDestroy(() =>
            {
                Done=true;
            });
    }
    /// <summary>
    /// StarProGuide returns the record text and, through an out parameter, the name of the strength
    /// that grew, which goes into the dialog sentence.
    /// </summary>
    private void ProGuideThing()
    {
        LifePlayer player = LifePlayer.SelfPlayer;
        string strengthDes;
        var result = LifePlayer.StarProGuide(player, out strengthDes);
        ScheduleData scheduleData = new()
        {
            Place = Place,
            FirstContent = placeName,
            SecondContent = result
        };
        Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
        Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
        (
            DialogFactory
                .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                    EnumAnimType.Activity)
                .SetTitle(placeName)
                .AddText($"公司安排专业人员为你提供特殊的专业指导。经过刻苦努力，你的{strengthDes}变强了"))
            .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
            .SetCustomAcitonOnDialogDestroy(() =>
            {
                Done=true;
            });
    }
    /// <summary>
    /// The text returned from GoCompanyNightParty is both recorded and shown as the dialog body.
    /// </summary>
    private void NightPartyThing()
    {
        LifePlayer player = LifePlayer.SelfPlayer;
        var result = LifePlayer.GoCompanyNightParty(player);
        ScheduleData scheduleData = new()
        {
            Place = Place,
            FirstContent = placeName,
            SecondContent = result
        };
        Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
        Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
        (
            DialogFactory
                .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                    EnumAnimType.Activity)
                .SetTitle(placeName)
                .AddText(result))
            .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
            .SetCustomAcitonOnDialogDestroy(() =>
            {
                Done=true;
            });
    }
    /// <summary>
    /// The practice result is recorded, while the dialog shows a fixed localized line instead of
    /// that result.
    /// </summary>
    private void PracticeRoomThing()
    {
        LifePlayer player = LifePlayer.SelfPlayer;
        var result = LifePlayer.StarPractice(player);
        ScheduleData scheduleData = new()
        {
            Place = Place,
            FirstContent = placeName,
            SecondContent = result
        };
        Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
        Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
        (
            DialogFactory
                .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                    EnumAnimType.Activity)
                .SetTitle(placeName)
                .AddText(CoreMain.Loc.GS("[StarCareerPanel.YouGoToPracticeRoom]")))
            .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
            .SetCustomAcitonOnDialogDestroy(() =>
            {
                Done=true;
            });
    }
    private void SpokeThing()
    {
        // Works like GeneralScheduleJobOrder, but checks for and draws Endorsement commercial
        // orders.
        if (LifePlayer.SelfPlayer.StarCore.CheckHadOrder(EnumCommercialOrder.Endorsement))
        {
            ScheduleData scheduleData = new()
            {
                Place = Place,
                FirstContent = "代言",
                SecondContent = $"已经有代言订单了"
            };
            Constant.LocStr.CustomJsonKV kv = Constant.LocStr.ScheduleYearKey;
            Life.CurrentLife.TriggerBehavior(kv, JsonConvert.SerializeObject(scheduleData));
            ConfirmPlaceData.Clear();
            (
                    DialogFactory
                        .Dialog(EnumDialogType.Event, EnumDialogStyle.Event, EnumActivitiesType.NULL,
                            EnumAnimType.Activity)
                        .SetTitle(placeName)
                        .AddText($"当前已经有代言订单了，接单失败"))
                .Show(EnumDialogPriorityType.Event, null, EnumSfxAudio.RandomEvent)
                .SetCustomAcitonOnDialogDestroy(() =>
                {
                    Done=true;
                });
            return;
        }
        int count = App.Make<IFixedRandom>().Range(2, 3, true);
        var result = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawCommercialOrder(LifePlayer.SelfPlayer,EnumCommercialOrder.Endorsement,
            count);
        // Only a null result stops the handler here. An empty list still spawns the data and opens
        // the tip.
        if (result is null)
        {
            return;
        }
        ConfirmPlaceData.Spawn(Place,result);
        List<object> args = new()
        {
            result,
            Place
        };
        CustomTipFactory.Show<LifeStarOrder>(args,() =>
        {
            ConfirmPlaceData.Clear();
            Done=true;
        });
    }
    private void TelevisionThing()
    {
        // No schedule entry is recorded here. A null draw returns without opening anything and
        // leaves Done unchanged.
        var result = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawTelevisionConfirmJobOrders(LifePlayer.SelfPlayer);
        if (result == null)
        {
            return;
        }
        var des = DatabaseSet.GetDatabase<DescriptionDatabase>()
            .schedulePlaceDes.Find(o => o.enumSchedulePlace == EnumSchedulePlace.TelevisionObtain);
        if (des is not null)
        {
            var baseDes = des.des;
        }
        ConfirmPlaceData.Spawn(Place,result);
        List<object> args = new()
        {
            result,
            Place,
            placeName
        };
        // placeName is passed as the third argument along with the orders and the place.
        CustomTipFactory.Show<LifeStarOrder>(args,() =>
        {
            ConfirmPlaceData.Clear();
            Done=true;
        });
    }
    #endregion
    
    /// <summary>
    /// Runs on each true write to Done. It completes the contract's company requirement when that
    /// requirement names this cell's place.
    /// </summary>
    private void CheckFinishCompanyReq()
    {
        var contract = LifePlayer.SelfPlayer.StarCore.Contract;
        // The null-conditional also covers a player with no contract, and both cases return early.
        if (contract?.CompanyReq is null)
        {
            return;
        }

        if (contract.CompanyReq.SchedulePlace == Place)
        {
            LifePlayer.StarFinishCompanyReq(LifePlayer.SelfPlayer);
        }
    }
}
