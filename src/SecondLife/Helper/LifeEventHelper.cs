using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.LifeCity;
using SecondLife.Evnets;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeTombstone;
using SecondLife.Game.LifeCropsOrder;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeItem;
using SecondLife.UI;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Helper
{
    /// <summary>
    /// 人生事件助手
    /// Changes to a player made as events: the change is rolled, applied, recorded and saved.
    /// </summary>
    public static class LifeEventHelper
    {
        /// <summary>No bound on the result.</summary>
        private const int NoBound = -1;

        /// <summary>The stranger met joins the life as a player (a friend at the stranger's liking, until told otherwise); saved.</summary>
        public static LifePlayer CreatePlayer(SpecificStrangerData stranger)
        {
            return App.Make<Influence>().BecomeFriend(stranger.data, EnumAppellation.Friend, stranger.LikePercent);
        }

        /// <summary>
        /// Changes the player's attribute of this name (Health, Mood, IQ, EQ, Looks, Virtue, Favorability …) by a
        /// number rolled from modifyMin to modifyMax, both included; the result is kept within resultMin..resultMax
        /// where they are not -1, and always within the attribute's own bounds.
        /// </summary>
        public static void ModifyPropertyValueEvent(LifePlayer player, string propertyName, int modifyMin, int modifyMax,
            int resultMin = NoBound, int resultMax = NoBound)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(ModifyIntProperty(player, propertyName, modifyMin, modifyMax, resultMin, resultMax));
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The player joined an art training class of this art.</summary>
        public static void IsJoinArtTrainingEvent(LifePlayer player, ArtType artType)
        {
            player.JoinArtTraining(artType);
        }

        /// <summary>The art student chose the university of this GUID to sit the art exam for.</summary>
        public static void SeletedArtSchoolEvent(LifePlayer player, string schoolGuid)
        {
            player.SelectArtSchool(schoolGuid);
        }

        /// <summary>Rolls and applies the change of ModifyPropertyValueEvent; returns its event, not saved yet.</summary>
        internal static EventModifyIntProperty ModifyIntProperty(LifePlayer player, string propertyName, int modifyMin, int modifyMax,
            int resultMin, int resultMax)
        {
            var field = player.GetIntField(propertyName);
            if (field == null)
            {
                throw new ArgumentException("A player has no attribute " + propertyName, nameof(propertyName));
            }
            int value = App.Make<IFixedRandom>().Range(modifyMin, modifyMax, true);
            int result = field.Value + value;
            if (resultMin != NoBound)
            {
                result = Math.Max(result, resultMin);
            }
            if (resultMax != NoBound)
            {
                result = Math.Min(result, resultMax);
            }
            field.Value = result;
            var ev = WingjoyEventsFactory.CreateEvent<EventModifyIntProperty>(player.ID);
            ev.FillData(propertyName, value, field.Value);
            return ev;
        }

        /// <summary>
        /// The self player finds out that the player likes preference (the first of its places not known yet, as a liking
        /// of two kinds has two; nothing when none is left), saved; with showTip the player is told.
        /// </summary>
        public static void PreferenceUnlockModifyEvent(LifePlayer player, string preference, bool showTip = false)
        {
            var preferences = LifePlayer.SelfPlayer.GetPreferencesList(player);
            int index = preferences.IndexOf(preference);
            while (index >= 0 && index < player.PreferencesIsUnlock.Count && player.PreferencesIsUnlock[index])
            {
                index = preferences.IndexOf(preference, index + 1);
            }
            if (index < 0)
            {
                return;
            }
            while (player.PreferencesIsUnlock.Count <= index)
            {
                player.PreferencesIsUnlock.Add(false);
            }
            player.PreferencesIsUnlock[index] = true;
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPreferenceUnlock>(player.ID);
            ev.FillData(preference);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
            if (showTip)
            {
                DialogFactory.Dialog().SetTitle(player.FullName)
                    .AddText(string.Format(CoreMain.Loc.GS("[Preference.UnlockFormat]"), player.FullName, preference)).Show();
            }
        }

        /// <summary>The player's hobby becomes key ("age stage/hobby"), saved.</summary>
        public static void AgestageHobbyKeyModifyEvent(LifePlayer player, string key)
        {
            player.AgestageHobbyKey = key;
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventAgestageHobbyKey>(player.ID);
            ev.FillData(key);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// The player sells count units of the harvested lot (the crop's GUID and name, and the years it keeps) at
        /// price a unit; at price 0 the units leave without pay (handed in for an order, shipped away, or destroyed).
        /// False when the player holds no such lot or fewer units.
        /// </summary>
        public static bool FarmSellHarvestModifyEvent(LifePlayer player, string guid, string name, int timeOut, int count, int price = 0,
            bool toRemote = false, bool isDestroy = false)
        {
            var lot = player.HoldCropsHarves.Find(l => l.GUID == guid && l.Name == name && l.TimeOut == timeOut);
            if (lot == null || count <= 0 || count > lot.HarvestCount)
            {
                return false;
            }
            lot.HarvestCount -= count;
            if (lot.HarvestCount == 0)
            {
                player.HoldCropsHarves.Remove(lot);
            }
            long money = (long)price * count;
            player.Money.Value += money;
            if (price > 0)
            {
                var market = Life.CurrentLife.FarmMarket;
                market.AddStatistics(EnumFarmUpLevelConditionMehod.TotalSellCountByCropsCode, name, count);
                market.AddStatistics(EnumFarmUpLevelConditionMehod.TotalSellCount, name, 1);
                player.FarmFameExpUp(SellFameExp);
            }
            SaveFarmEvent(player, nameof(FarmSellHarvestModifyEvent), name, count, money);
            return true;
        }

        /// <summary>
        /// The player buys count units of a lot the stall sells, at price a unit; false (with a word to the player
        /// when the cash is short) when the stall has no such lot, fewer units, or the cash is short.
        /// </summary>
        public static bool FarmBuyHarvestModifyEvent(LifePlayer player, string guid, string name, int timeOut, int count, int price, string stallName)
        {
            var stall = Life.CurrentLife.ThisVillageStalls.Find(s => s.Name == stallName);
            var lot = stall?.HoldCropsHarves.Find(l => l.GUID == guid && l.Name == name && l.TimeOut == timeOut);
            long cost = (long)price * count;
            if (lot == null || count <= 0 || count > lot.HarvestCount || !CanPay(player, cost))
            {
                return false;
            }
            lot.HarvestCount -= count;
            if (lot.HarvestCount == 0)
            {
                stall.HoldCropsHarves.Remove(lot);
            }
            player.Money.Value -= cost;
            AddHarvest(player, new CropsHarvestData
            {
                GUID = lot.GUID, Name = lot.Name, CropsType = lot.CropsType, Age = lot.Age, HarvestCount = count, TimeOut = lot.TimeOut,
                TimeCoefficient = lot.TimeCoefficient,
            });
            SaveFarmEvent(player, nameof(FarmBuyHarvestModifyEvent), name, count, -cost);
            return true;
        }

        /// <summary>
        /// The player buys a seed (sowing seedUseCount acres, keeping timeOutSeed years) for price, from the stall of
        /// stallName, which then sells it no more, or from the co-op (no stall); false when the cash is short.
        /// </summary>
        public static bool CropsSeedsBuyModifyEvent(LifePlayer player, string guid, string name, int timeOutSeed, int seedUseCount, int price,
            string stallName = null)
        {
            var crops = DatabaseSet.GetDatabase<FarmingSeriesDatabase>().GetCropsDataByGuidAndName(guid, name);
            if (crops == null || !CanPay(player, price))
            {
                return false;
            }
            player.Money.Value -= price;
            var seed = CropsSeedData.Create(crops);
            seed.TimeOutSeed = timeOutSeed;
            seed.SeedUseCount = seedUseCount;
            seed.CropsPrice = price;
            player.HoldCropsSeeds.Add(seed);
            if (stallName != null)
            {
                Life.CurrentLife.ThisVillageStalls.Find(s => s.Name == stallName)?.HoldCropsSeeds.RemoveAll(s => s.GUID == guid && s.Name == name);
            }
            Life.CurrentLife.FarmMarket.AddStatistics(EnumFarmUpLevelConditionMehod.TotalBuySeedCount, name, 1);
            SaveFarmEvent(player, nameof(CropsSeedsBuyModifyEvent), name, seedUseCount, -price);
            return true;
        }

        /// <summary>The player throws the held seed away.</summary>
        public static void CropsSeedsDestroyModifyEvent(LifePlayer player, string guid, string name, int timeOutSeed, int seedUseCount, int price)
        {
            var seed = FindSeed(player, guid, name, timeOutSeed, seedUseCount);
            if (seed != null)
            {
                player.HoldCropsSeeds.Remove(seed);
                SaveFarmEvent(player, nameof(CropsSeedsDestroyModifyEvent), name, seedUseCount, 0);
            }
        }

        /// <summary>The plot is sown with the crop (its cost paid by the caller): all its acres.</summary>
        public static void FarmPlantModifyEvent(LifePlayer player, FarmLandData land, CropsPlantingData plantData)
        {
            Plant(player, land, plantData, land.Acres);
            SaveFarmEvent(player, nameof(FarmPlantModifyEvent), plantData.Name, land.Acres, 0);
        }

        /// <summary>The plot is sown from the held seed: point acres, which the seed sows no more (used up at none left).</summary>
        public static void UseSeedPlantModifyEvent(LifePlayer player, string guid, string name, int timeOutSeed, int seedUseCount, int price, int point,
            FarmLandData land, CropsPlantingData plantData)
        {
            var seed = FindSeed(player, guid, name, timeOutSeed, seedUseCount);
            if (seed == null)
            {
                return;
            }
            seed.SeedUseCount -= point;
            if (seed.SeedUseCount <= 0)
            {
                player.HoldCropsSeeds.Remove(seed);
            }
            Plant(player, land, plantData, point);
            SaveFarmEvent(player, nameof(UseSeedPlantModifyEvent), name, point, 0);
        }

        /// <summary>The plot's crop is wiped out; the plot is free.</summary>
        public static void FarmUnPlantModifyEvent(LifePlayer player, FarmLandData land)
        {
            string name = land.Crop.Name;
            land.Crop = new CropsPlantingData();
            land.PlantAcres = 0;
            SaveFarmEvent(player, nameof(FarmUnPlantModifyEvent), name, 0, 0);
        }

        /// <summary>
        /// The ripe lots of the plot go to the warehouse; a crop of one harvest leaves the plot free, a perennial
        /// grows on to next year's harvest (and is spent when it has none left).
        /// </summary>
        public static void FarmHarvestModifyEvent(LifePlayer player, FarmLandData land)
        {
            var crop = land.Crop;
            int count = 0;
            foreach (var lot in crop.CropsHarvestDatas)
            {
                AddHarvest(player, lot);
                count += lot.HarvestCount;
            }
            crop.CropsHarvestDatas.Clear();
            Life.CurrentLife.FarmMarket.AddStatistics(EnumFarmUpLevelConditionMehod.TotalHarvestCountByCrop, crop.Name, count);
            player.FarmFameExpUp(HarvestFameExp);
            string name = crop.Name;
            if (crop.cropsGrowType == CropsGrowType.ManyYears && crop.HarvestCount > 0)
            {
                crop.PlantState = EnumPlantSate.Planted;
                crop.CropsGrowYears = 1;
            }
            else
            {
                land.Crop = new CropsPlantingData();
                land.PlantAcres = 0;
            }
            SaveFarmEvent(player, nameof(FarmHarvestModifyEvent), name, count, 0);
        }

        /// <summary>The perennial of the plot is cared for: its durability is whole again; false when the cash is short.</summary>
        public static bool FarmLandCuringModifyEvent(LifePlayer player, FarmLandData land)
        {
            var crops = DatabaseSet.GetDatabase<FarmingSeriesDatabase>().GetCropsDataByName(land.Crop.Name);
            int price = (int)(crops.manyYearsCropsConfigure.conservationCost * land.PlantAcres * player.HoldFarmData.GetFarmFameResult(EnumFarmFameResult.Curing));
            if (!land.Crop.CanCuring || !CanPay(player, price))
            {
                return false;
            }
            player.Money.Value -= price;
            land.Crop.Durable = crops.manyYearsCropsConfigure.durable;
            land.Crop.CuredThisYear = true;
            Life.CurrentLife.FarmMarket.AddStatistics(EnumFarmUpLevelConditionMehod.TotalHealthCareCountByCrop, land.Crop.Name, 1);
            SaveFarmEvent(player, nameof(FarmLandCuringModifyEvent), land.Crop.Name, land.PlantAcres, -price);
            return true;
        }

        /// <summary>The disaster of the plot is dealt with for cost; false when the cash is short.</summary>
        public static bool LandDisasterModifyEvent(LifePlayer player, EnumDisasterType disasterType, FarmLandData land, int cost)
        {
            if (!CanPay(player, cost))
            {
                return false;
            }
            player.Money.Value -= cost;
            if (land.LongDisaster == disasterType)
            {
                land.LongDisaster = EnumDisasterType.None;
            }
            if (land.Disaster == disasterType)
            {
                land.Disaster = EnumDisasterType.None;
            }
            SaveFarmEvent(player, nameof(LandDisasterModifyEvent), land.ModuleName, 0, -cost);
            return true;
        }

        /// <summary>The plot (its template and name) takes the farmer's new name.</summary>
        public static void ReNameFarmLandModifyEvent(LifePlayer player, string farmLandGuid, string newName, string landName)
        {
            var land = player.HoldFarmData.HoldFarmLandDatas.Find(l => l.GUID == farmLandGuid && l.Name == landName);
            if (land != null)
            {
                land.ModuleName = newName;
                SaveFarmEvent(player, nameof(ReNameFarmLandModifyEvent), newName, 0, 0);
            }
        }

        /// <summary>
        /// The farm takes the plot on lease: rent a year (paid now when payRent, else from the first year after the
        /// freeYears free ones). False when its acres pass what the farm may hold or the cash is short.
        /// </summary>
        public static bool RentFarmLandModifyEvent(LifePlayer player, string guid, EnumFarmlandType farmlandType, string name, string moduleName,
            Vector2Int priceRange, int acres, int fertile, Vector2Int fertilePowerChangeRange, int rent, int freeYears, bool payRent)
        {
            if (acres > player.HoldFarmData.UnitMuLimit - player.GetAllLandCapcity() || (payRent && !CanPay(player, rent)))
            {
                return false;
            }
            if (payRent)
            {
                player.Money.Value -= rent;
            }
            player.HoldFarmData.HoldFarmLandDatas.Add(new FarmLandData
            {
                GUID = guid, FarmlandType = farmlandType, Name = name, ModuleName = moduleName, PriceRange = priceRange, Acres = acres,
                Fertile = fertile, FertilePowerChangeRange = fertilePowerChangeRange, ThisYearRent = rent, RentFreeYears = freeYears,
            });
            Life.CurrentLife.FarmMarket.AddStatistics(EnumFarmUpLevelConditionMehod.TotalRentLandCount, name, 1);
            SaveFarmEvent(player, nameof(RentFarmLandModifyEvent), moduleName, acres, payRent ? -rent : 0);
            return true;
        }

        /// <summary>The plot goes back to the town, its crop with it.</summary>
        public static void UnRentFarmLandModifyEvent(LifePlayer player, string guid, string name, string moduleName)
        {
            if (player.HoldFarmData.HoldFarmLandDatas.RemoveAll(l => l.GUID == guid && l.Name == name && l.ModuleName == moduleName) > 0)
            {
                SaveFarmEvent(player, nameof(UnRentFarmLandModifyEvent), moduleName, 0, 0);
            }
        }

        /// <summary>The farm is closed: its plots go back with their crops and its order ends; its level stays for a rebuild.</summary>
        public static void CloseFarmLandModifyEvent(LifePlayer player)
        {
            var farm = player.HoldFarmData;
            farm.HoldFarmLandDatas.Clear();
            farm.HoldOrderData = null;
            farm.IsUnlockFarm = false;
            SaveFarmEvent(player, nameof(CloseFarmLandModifyEvent), farm.Name, 0, 0);
        }

        /// <summary>The farm is built (or opened again) in the town: its name, the acres it may hold, the fee of its level and its level.</summary>
        public static void FarmUnlockModifyEvent(LifePlayer player, string name, EnumRegion region, string cityName, int acresMax, int upLevelFee, int level,
            bool isUnlock)
        {
            var farm = player.HoldFarmData;
            farm.Name = name;
            farm.FarmArea = new AreaData(region, cityName);
            farm.UnitMuLimit = acresMax;
            farm.UpCost = upLevelFee;
            farm.Level = level;
            farm.IsUnlockFarm = isUnlock;
            farm.BuildBefore = true;
            SaveFarmEvent(player, nameof(FarmUnlockModifyEvent), name, level, 0);
        }

        /// <summary>The farm rises to the level: its name, the acres it may hold and the level's fee (UpCost, which the caller then pays).</summary>
        public static void FarmLandLevelUpModifyEvent(LifePlayer player, string name, int acresMax, int upLevelFee, int level)
        {
            var farm = player.HoldFarmData;
            farm.Name = name;
            farm.UnitMuLimit = acresMax;
            farm.UpCost = upLevelFee;
            farm.Level = level;
            SaveFarmEvent(player, nameof(FarmLandLevelUpModifyEvent), name, level, 0);
        }

        /// <summary>
        /// An action on crop orders. SignUp: the order of the hall is held (its bond paid when payBond; false when
        /// the cash is short), in force from next year. Refresh: the hall offers new orders, or, with isTayFail, the
        /// held order is ended and its bond lost. Done: this year's delivery is made and paid, and the bond comes
        /// back after the last year.
        /// </summary>
        public static bool CropOrderEvent(LifePlayer player, EnumCropsOrderState state, CropsOrderData data = null, bool payBond = false,
            bool isTayFail = false)
        {
            var farm = player.HoldFarmData;
            var market = Life.CurrentLife.FarmMarket;
            long money = 0;
            switch (state)
            {
                case EnumCropsOrderState.SignUp:
                    if (payBond && !CanPay(player, data.Bond))
                    {
                        return false;
                    }
                    money = payBond ? -data.Bond : 0;
                    market.YearsCropsOrderData.Remove(data);
                    data.AcceptYears = 0;
                    data.CropsOrderState = EnumCropsOrderState.None;
                    farm.HoldOrderData = data;
                    Life.CurrentLife.HistoryRecordAdd($"我和{data.OrderMasterName}签下了{data.Name}");
                    break;
                case EnumCropsOrderState.Refresh when isTayFail:
                    Life.CurrentLife.HistoryRecordAdd($"我终止了{farm.HoldOrderData.Name}，保证金没有退还");
                    farm.HoldOrderData = null;
                    break;
                case EnumCropsOrderState.Refresh:
                    Life.CurrentLife.RefreshYearsCropsOrderData();
                    break;
                case EnumCropsOrderState.Done:
                    data = farm.HoldOrderData;
                    money = data.YearProfit;
                    data.CropsOrderState = EnumCropsOrderState.Successed;
                    if (data.AcceptYears >= data.Years)
                    {
                        money += data.Bond;
                    }
                    market.AddStatistics(EnumFarmUpLevelConditionMehod.SuccessOrderCount, data.Name, 1);
                    player.FarmFameExpUp(OrderFameExp);
                    break;
                default:
                    return false;
            }
            player.Money.Value += money;
            SaveFarmEvent(player, nameof(CropOrderEvent) + "." + state, data?.Name, 0, money);
            return true;
        }

        /// <summary>The fame experience of a sale, a harvest and a year's delivery of an order.</summary>
        private const int SellFameExp = 2, HarvestFameExp = 5, OrderFameExp = 30;

        /// <summary>Whether the player has the cash; if not, the player is told.</summary>
        private static bool CanPay(LifePlayer player, long cost)
        {
            if (player.Money.Value >= cost)
            {
                return true;
            }
            DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[LifeEventHelper.FarmCantPayTitle]"))
                .AddText(string.Format(CoreMain.Loc.GS("[LifeEventHelper.FarmCantPay]"), cost.MoneyFormat()))
                .AddOption(CoreMain.Loc.GS("[Constant.LocStr.OK]")).Show(EnumDialogPriorityType.Top);
            return false;
        }

        private static CropsSeedData FindSeed(LifePlayer player, string guid, string name, int timeOutSeed, int seedUseCount)
        {
            return player.HoldCropsSeeds.Find(s => s.GUID == guid && s.Name == name && s.TimeOutSeed == timeOutSeed && s.SeedUseCount == seedUseCount);
        }

        private static void Plant(LifePlayer player, FarmLandData land, CropsPlantingData plantData, int acres)
        {
            land.Crop = plantData;
            land.PlantAcres = acres;
            Life.CurrentLife.FarmMarket.AddStatistics(EnumFarmUpLevelConditionMehod.TotalPlantCountByCrop, plantData.Name, 1);
        }

        /// <summary>The lot joins the player's lot of the same crop and keeping years, or stands as a new one.</summary>
        private static void AddHarvest(LifePlayer player, CropsHarvestData lot)
        {
            var held = player.HoldCropsHarves.Find(l => l.GUID == lot.GUID && l.Name == lot.Name && l.TimeOut == lot.TimeOut);
            if (held != null)
            {
                held.HarvestCount += lot.HarvestCount;
                return;
            }
            player.HoldCropsHarves.Add(lot);
        }

        private static void SaveFarmEvent(LifePlayer player, string action, string target, int count, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventFarm>(player.ID);
            ev.FillData(action, target, count, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The player had the plastic surgery of this name, with success or not; recorded as an event and saved.</summary>
        public static void PlasticEvent(LifePlayer player, string plasticName, bool isSucc)
        {
            player.Plastics.Add(plasticName);
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPlastic>(player.ID);
            ev.FillData(plasticName, isSucc);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// The player's tombstone style of index idx is unlocked, or put in use (kept by the current life, which
        /// hands it on to the next); with EnumTombstoneEvent.None the player's commonweal value grows by idx instead.
        /// Recorded as an event and saved.
        /// </summary>
        public static void CommonwealValueModifyEvent(LifePlayer player, long idx, EnumTombstoneEvent tombstoneEvent = EnumTombstoneEvent.None)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventTombstone>(player.ID);
            ev.FillData((int)Math.Min(idx, int.MaxValue), tombstoneEvent);
            if (tombstoneEvent == EnumTombstoneEvent.None)
            {
                player.CommonwealValue += idx;
            }
            else
            {
                Life.CurrentLife.ApplyTombstone(ev);
            }
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// The player has their hair done: the hairstyle (its place among the stage's) in the colour is theirs from now
        /// on, shown on their model, recorded as an event and saved.
        /// </summary>
        public static void HairModifeEvent(LifePlayer player, int hairId, int hairTexId)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventModifyHair>(player.ID);
            ev.FillData(hairId, hairTexId);
            player.Avatar.HairID = ev.HairID;
            player.Avatar.HairTexID = ev.HairTexID;
            player.ModifyHair(ev.HairID, ev.HairTexID);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>
        /// The self player buys the clothes for price, packed in the clothes bag (an item of ItemDatabase.ClothBags)
        /// under the name, for themself or for forPlayer: the cash goes down and onto the year's bill, the outfit goes
        /// into the bag and the history, recorded as an event and saved. With too little cash a dialog says so and
        /// nothing is bought (false).
        /// </summary>
        public static bool BuyCloth(LifePlayer.ClothData clothData, Item bag, string name, int price, LifePlayer forPlayer = null)
        {
            var self = LifePlayer.SelfPlayer;
            var life = Life.CurrentLife;
            if (self.Money.Value < price)
            {
                DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[Constant.LocStr.ClothStore]"))
                    .AddText(string.Format(CoreMain.Loc.GS("[SnackStore.CantPay]"), name))
                    .Show();
                return false;
            }
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventBuyCloth>(self.ID);
            ev.FillData(name, clothData.ModelIndex, clothData.Version, price, forPlayer?.ID ?? 0);
            self.Money.Value -= ev.Price;
            life.RecordBill(EnumBillEntry.Shopping, -ev.Price);
            life.HoldItems.Add(new ClothBagData
            {
                GUID = bag.GUID,
                ItemType = EnumItemType.Clothing,
                Name = ev.Name,
                HoldCount = 1,
                backpackItemType = ItemData.GetBackpackItemType(EnumItemType.Clothing),
                Des = forPlayer == null ? string.Empty : forPlayer.GetAppellationAndName(),
                Cloth = clothData.Clone(),
            });
            life.HistoryRecordAdd(forPlayer == null
                ? string.Format(CoreMain.Loc.GS("[LifeEventHelper.BuyCloth]"), price.MoneyFormat(), ev.Name)
                : string.Format(CoreMain.Loc.GS("[LifeEventHelper.BuyClothFor]"), forPlayer.GetAppellationAndName(), price.MoneyFormat(), ev.Name));
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
            return true;
        }
    }
}
