/*
 * Builds the village market activity panel. OnInit sets the title, the pool of candidate store
 * types, the stall button prefab and the restaurant database, and adds a supply-and-sell button
 * once. Each OnOpen then rebuilds the age-gated store and restaurant buttons, followed by the farm
 * stall buttons, and then checks the supply-and-sell entry. The random store choice and the
 * restaurant list are saved per city through TriggerBehavior, so later opens in the same city show
 * the same set. The lists stallItems and VillageItems keep the spawned objects so the next open
 * can destroy them before rebuilding.
 */
using CatLib;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;

namespace HotFixUIForm
{
    /// <summary>
    /// 村庄集市界面
    /// </summary>
    [UIPrefabName("GeneralActivityUIForm")]
    public class VillageMarketPanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Prefab used for every farm stall button; it is loaded from DatabaseSet in OnInit, so
        /// OnOpen depends on OnInit having run first.
        /// </summary>
        public GameObject generalFarmButton;
        /// <summary>
        /// Pool of six store types that LoadYearsStoreItems draws its random per-city selection
        /// from; PharmacyStore is not in it.
        /// </summary>
        private List<EnumActivitiesType> activitiesTypes;
        /// <summary>
        /// Stall buttons spawned by LoadMarketStallItems, kept so the next call can destroy them.
        /// </summary>
        private List<GameObject> stallItems;
        private List<RestaurantDatabase.RestaurantData> curRestaurantDatas;
        private RestaurantDatabase restaurantDatabase;
        /// <summary>
        /// Buttons for age-gated stores and restaurants; LoadYearsStoreItems destroys and clears
        /// these at its start, and LoadRestaurants appends to them.
        /// </summary>
        public List<Button> VillageItems;
        /// <summary>
        /// Each of these properties resolves its service from the App container on every access
        /// rather than caching it.
        /// </summary>
        private IRepository Repository => App.Make<IRepository>();

        private ILifeDashboard Dashboard => App.Make<ILifeDashboard>();

        private IFixedRandom FixedRandom => App.Make<IFixedRandom>();

        private IMessageBus MessageBus => App.Make<IMessageBus>();

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = "集市";
            // Leaving a type out of this list means LoadYearsStoreItems can never pick it for a
            // city that has no saved selection yet.
            activitiesTypes = new List<EnumActivitiesType>() { EnumActivitiesType.BagClothingStore, EnumActivitiesType.ClothingStore, EnumActivitiesType.SnackFoodStore, EnumActivitiesType.Clothing3CStore, EnumActivitiesType.SupermarketStore, EnumActivitiesType.RestaurantsNormal };
            stallItems=new List<GameObject>();
            VillageItems = new List<Button>();
            generalFarmButton = DatabaseSet.GetAsset<GameObject>("GeneralFarmButton");
            restaurantDatabase = DatabaseSet.GetDatabase<RestaurantDatabase>();
            curRestaurantDatas = new List<RestaurantDatabase.RestaurantData>();
            // Runs only at init and the button is not added to VillageItems, so the
            // supply-and-sell entry survives the rebuilds done in OnOpen.
            LoadVillageMarketItems();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Store buttons are rebuilt before the stall buttons, so the restaurant and store
            // entries are created ahead of the stalls on each open.
            LoadYearsStoreItems();
            LoadMarketStallItems();
            // The id string passed here matches the one given to LoadGenericButton in
            // LoadVillageMarketItems, which links this check to that button.
            ChenckVillageMarketItems();
        }


        /// <summary>
        /// 加载供销社
        /// </summary>
        private void LoadVillageMarketItems()
        {
            // The second argument, "VillageMaket_SupplyandSell", is the id that
            // ChenckVillageMarketItems later refers to.
            LoadGenericButton(iconAtlas.GetSprite("Img_VillageMaket_SupplyandSell"), "VillageMaket_SupplyandSell", () =>
            {
                CoreHotFix.UI.Open<SupplyandSellPanel>(OpenMode.TopSwitch);
                App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
            }, EnumGenericButtonBg.Primary, true);
        }

        /// <summary>
        /// 刷新供销社
        /// </summary>
        private void ChenckVillageMarketItems()
        {
            CheckActivityInCity("VillageMaket_SupplyandSell", "供销社", new List<EnumActivitiesType>() { EnumActivitiesType.SupplyandSell }, false);
        }

        /// <summary>
        /// 加载摊位商店
        /// </summary>
        private void LoadMarketStallItems()
        {
            // Destroys the stalls from the previous open; without this, every open would add a
            // duplicate set under the scroll content.
            for (int i = 0; i < stallItems.Count; i++)
            {
                Destroy(stallItems[i]);
            }
            stallItems.Clear();
            // Stalls appear only when the player has farm data and the farm is unlocked; otherwise
            // the list stays empty after the clear above.
            if (LifePlayer.SelfPlayer.HoldFarmData != null && LifePlayer.SelfPlayer.HoldFarmData.IsUnlockFarm)
            {
                var stallslist = Life.CurrentLife.ThisVillageStalls;
                for (int i = 0; i < stallslist.Count; i++)
                {
                    // Each stall is parented to the scroll content, so it lays out alongside the
                    // generic buttons.
                    var stall = Instantiate(generalFarmButton, m_ScrollScrollRect.content);
                    // The child names "Lable" and "Icon" must match the prefab's hierarchy, or
                    // Find returns null and the GetComponent call throws.
                    stall.transform.Find("Lable").GetComponent<TextMeshProUGUI>().text = stallslist[i].Name;
                    var icon = stall.transform.Find("Icon").GetComponent<Image>();
                    switch (stallslist[i].VillageStallType)
                    {
                        case SecondLife.Game.LifeFarm.EnumCropsType.Grain:
                            icon.sprite = iconAtlas.GetSprite("icon_GuidanceWheat");
                            break;
                        case SecondLife.Game.LifeFarm.EnumCropsType.Vegetable:
                            icon.sprite = iconAtlas.GetSprite("icon_GuidanceVegetable");
                            break;
                        case SecondLife.Game.LifeFarm.EnumCropsType.Fruit:
                            icon.sprite = iconAtlas.GetSprite("icon_GuidanceFruit");
                            break;
                        case SecondLife.Game.LifeFarm.EnumCropsType.Flower:
                            icon.sprite = iconAtlas.GetSprite("icon_GuidanceFlower");
                            break;
                        // Medicine and any unlisted crop type reuse the wheat icon.
                        case SecondLife.Game.LifeFarm.EnumCropsType.Medicine:
                            icon.sprite = iconAtlas.GetSprite("icon_GuidanceWheat");
                            break;
                        default:
                            icon.sprite = iconAtlas.GetSprite("icon_GuidanceWheat");
                            break;
                    }
                    // Copies the stall into a per-iteration local. A for loop's i is one shared
                    // variable, so a lambda that read stallslist[i] would see i equal to Count at
                    // click time and index out of range.
                    var stall1 = stallslist[i];
                    stall.GetComponent<Button>().AddListenerWithAudio(() =>
                    {
                        CoreHotFix.UI.Open<StallMainPanel>(OpenMode.TopSwitch,stall1);
                    });
                    stallItems.Add(stall);
                }
            }
        }

        /// <summary>
        /// 加载通用商店
        /// </summary>
        private void LoadYearsStoreItems()
        {
            // Age is read once, so all the gates below use the same value for the whole rebuild.
            var age=LifePlayer.SelfPlayer.Age.Value;
            List<EnumActivitiesType> yearStores = new List<EnumActivitiesType>();
            // The key combines a fixed prefix with the city name, so each city gets its own saved
            // selection; ChenckYearsStoreItems uses the same key, and whichever of the two runs
            // first fixes the list.
            if (!Life.CurrentLife.IsBehaviorTriggered("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName))
            {
                // The first visit to a city picks as many types as FixedRandom.Range(2, 3, false)
                // returns and saves them with the behaviour, so later opens reuse that choice.
                yearStores = activitiesTypes.GetRandomSpecificNumElement(FixedRandom.Range(2, 3, false));
                Life.CurrentLife.TriggerBehavior("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName, yearStores);
            }
            else
            {
                // The cast requires the saved user data to be a List<EnumActivitiesType>, which is
                // what the branch above stores.
                yearStores =(List<EnumActivitiesType>) Life.CurrentLife.GetTriggerBehaviorUserData("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName);
            }

            // Clears the previous store and restaurant buttons before rebuilding; the
            // supply-and-sell button is not in this list, so it is kept.
            for (int i = 0; i < VillageItems.Count; i++)
            {
                Destroy(VillageItems[i].gameObject);
            }
            VillageItems.Clear();
            for (int i = 0; i < yearStores.Count; i++)
            {
                switch (yearStores[i])
                {
                    case EnumActivitiesType.Clothing3CStore:
                        if (age < 10)
                        {
                            // Inside the switch, continue moves the outer for loop to the next
                            // selected type, so an under-age store is simply left out. For
                            // example, at age 12 with a saved list of [ClothingStore,
                            // SnackFoodStore], only the snack button is created.
                            continue;
                        }
                        VillageItems.Add(LoadGenericButton(iconAtlas.GetSprite("Img_market_Phone"), Life.CurrentLife.Store3CName, () =>
                        {
                            App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
                            CoreHotFix.UI.Open<Store3CPanel>(OpenMode.TopSwitch);
                        }, EnumGenericButtonBg.Primary, false));
                        break;
                    case EnumActivitiesType.SnackFoodStore:
                        if (age < 10)
                        {
                            continue;
                        }
                        VillageItems.Add(LoadGenericButton(iconAtlas.GetSprite("Img_market_snacks"), Life.CurrentLife.StoreSnackName, () =>
                        {
                            App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
                            CoreHotFix.UI.Open<SnackStorePanel>(OpenMode.TopSwitch);
                        }, EnumGenericButtonBg.Primary, false));
                        break;
                    case EnumActivitiesType.ClothingStore:
                        // Clothing is the strictest gate at 18. The gate for restaurants is 16,
                        // for 3C, snack and bag stores it is 10, and for pharmacy and supermarket
                        // it is 6.
                        if (age < 18)
                        {
                            continue;
                        }
                        VillageItems.Add(LoadGenericButton(iconAtlas.GetSprite("Img_market_clothing"), Life.CurrentLife.StoreClothName, () =>
                        {
                            App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
                            CoreHotFix.UI.Open<ClothShopChoicePanel>(OpenMode.TopSwitch);
                        }, EnumGenericButtonBg.Primary, false));
                        break;
                    case EnumActivitiesType.PharmacyStore:
                        if (age < 6)
                        {
                            continue;
                        }
                        VillageItems.Add(LoadGenericButton(iconAtlas.GetSprite("Img_PharmacyIcon"), Life.CurrentLife.PharmacyName, () =>
                        {
                            CoreHotFix.UI.Open<PharmacyPanel>(OpenMode.TopSwitch);
                        }, EnumGenericButtonBg.Primary, false));
                        break;
                    case EnumActivitiesType.BagClothingStore:
                        if (age < 10)
                        {
                            continue;
                        }
                        VillageItems.Add(LoadGenericButton(iconAtlas.GetSprite("Img_BagShop"), Life.CurrentLife.BagClothName, () =>
                        {
                            App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
                            CoreHotFix.UI.Open<BagShopPanel>(OpenMode.TopSwitch);
                        }, EnumGenericButtonBg.Primary, false));
                        break;
                    case EnumActivitiesType.SupermarketStore:
                        if (age < 6)
                        {
                            continue;
                        }
                        // The supermarket label comes from the localisation table instead of a
                        // name stored on the current life.
                        VillageItems.Add(LoadGenericButton(iconAtlas.GetSprite("Img_market_superMarket"), Loc.GS("[Constant.LocStr.Supermarket]"), () =>
                        {
                            App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
                            CoreHotFix.UI.Open<SupermarketPanel>(OpenMode.TopSwitch);
                        }, EnumGenericButtonBg.Primary, false));
                        break;
                    case EnumActivitiesType.RestaurantsNormal:
                        if (age < 16)
                        {
                            continue;
                        }
                        // The restaurant entry can add several buttons, one per restaurant, and
                        // LoadRestaurants appends them to VillageItems itself.
                        LoadRestaurants();
                        break;
                }
            }
        }

        /// <summary>
        /// 刷新通用商店
        /// </summary>
        private void ChenckYearsStoreItems()
        {
            // Same per-city key as LoadYearsStoreItems but with a fixed count of two, so a first
            // call here would fix a two-store selection for that city.
            List<EnumActivitiesType> yearStore = new List<EnumActivitiesType>();
            if (!Life.CurrentLife.IsBehaviorTriggered("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName))
            {
                yearStore = activitiesTypes.GetRandomSpecificNumElement(2);
                Life.CurrentLife.TriggerBehavior("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName, yearStore);
            }
            else
            {
                yearStore = (List<EnumActivitiesType>)Life.CurrentLife.GetTriggerBehaviorUserData("YearsVillageStoreData" + LifePlayer.SelfPlayer.CurrentCityName);
            }

            // The switch runs over the full activitiesTypes pool, and each store case passes its
            // own id, display name and single-type list to CheckActivityInCity.
            for (int i = 0; i < activitiesTypes.Count; i++)
            {
                switch (activitiesTypes[i])
                {
                    // Generic and gender-specific clothing types are skipped outright.
                    case EnumActivitiesType.Clothing:
                        continue;
                    case EnumActivitiesType.ClothingStoreForMale:
                        continue;
                    case EnumActivitiesType.ClothingStoreForFemale:
                        continue;
                    case EnumActivitiesType.Clothing3CStore:
                        CheckActivityInCity("Store3C", Life.CurrentLife.Store3CName, new List<EnumActivitiesType>() { EnumActivitiesType.Clothing3CStore }, true);
                        break;
                    case EnumActivitiesType.SnackFoodStore:
                        CheckActivityInCity("SnackStore", Life.CurrentLife.StoreSnackName, new List<EnumActivitiesType>() { EnumActivitiesType.SnackFoodStore }, true);
                        break;
                    case EnumActivitiesType.ClothingStore:
                        CheckActivityInCity("ClothStore", Life.CurrentLife.StoreClothName, new List<EnumActivitiesType>() { EnumActivitiesType.ClothingStore }, true);
                        break;
                    case EnumActivitiesType.PharmacyStore:
                        CheckActivityInCity("Pharmacyar", Life.CurrentLife.PharmacyName, new List<EnumActivitiesType>() { EnumActivitiesType.PharmacyStore }, true);
                        break;
                    case EnumActivitiesType.BagClothingStore:
                        CheckActivityInCity("BagStore", Life.CurrentLife.BagClothName, new List<EnumActivitiesType>() { EnumActivitiesType.BagClothingStore }, true);
                        break;
                    case EnumActivitiesType.Lucky:
                        CheckActivityInCity("LuckyStore", Loc.GS("[Lucky.Title]"), new List<EnumActivitiesType>() { EnumActivitiesType.Lucky }, true);
                        break;  
                }
            }
        }


        /// <summary>
        /// 加载城市餐厅商店
        /// </summary>
        private void LoadRestaurants()
        {
            // The key puts the city name first, unlike the store key, and caches the restaurant
            // list for that city after the first visit.
            if (!Life.CurrentLife.IsBehaviorTriggered(LifePlayer.SelfPlayer.CurrentCityName + "LoadRestaurants"))
            {
                // The first visit stores whatever GetRestaurantsNormal returns, and later opens
                // cast the saved data back so the same restaurants appear.
                curRestaurantDatas = restaurantDatabase.GetRestaurantsNormal();
                Life.CurrentLife.TriggerBehavior(LifePlayer.SelfPlayer.CurrentCityName + "LoadRestaurants", curRestaurantDatas);
            }
            else
            {
                curRestaurantDatas = (List<RestaurantDatabase.RestaurantData>)Life.CurrentLife.GetTriggerBehaviorUserData(LifePlayer.SelfPlayer.CurrentCityName+ "LoadRestaurants");
            }
            foreach (var restaurant in curRestaurantDatas)
            {
                // The sprite name is built from the level; a level that prints as N gives
                // "Img_Restaurant_NRestaurant", and that sprite must exist in iconAtlas.
                var button = LoadGenericButton(iconAtlas.GetSprite($"Img_Restaurant_{restaurant.RestaurantLevel}Restaurant"), restaurant.Name, () =>
                {
                    App.Make<AudioManager>().Play(EnumSfxAudio.sfx_UIYes2);
                    // A foreach variable is fresh on each iteration, so each button's lambda opens
                    // its own restaurant without needing a copy.
                    CoreHotFix.UI.Open<RestaurantOrderPanel>(OpenMode.TopSwitch, restaurant);
                }, EnumGenericButtonBg.Primary, false,sfxAudio:EnumSfxAudio.sfx_Restaurant1);

                // These buttons go into VillageItems so the next LoadYearsStoreItems call destroys
                // them along with the store buttons.
                VillageItems.Add(button);
            }
        }
    }
}
