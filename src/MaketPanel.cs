/*
 * Builds the market screen as a list of buttons in a shared activity form. The buttons are
 * restaurants drawn from the restaurant database, plus a fixed set of shops that each open their
 * own panel. On open, LoadRestaurantsUI decides whether the scroll list must be rebuilt, and only
 * then are the shop buttons added; otherwise the existing buttons are kept and only the barber
 * shop click handler is rebound for the player's current clothing. The restaurant list picked on
 * the first opening in a life is stored as user data of the "LoadRestaurants" behavior, so later
 * rebuilds show the same restaurants.
 */
using System.Collections.Generic;
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.Game.LifeAudio;
using SecondLife.UI;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using SecondLife.API;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using SecondLife.Game.LifeEvent;
using SecondLife.Data;
using SecondLife.Helper;
using SecondLife.Definition.ConstantVariable;
using UI = Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm {
    [UIPrefabName("GeneralActivityUIForm")]
    public class MaketPanel : GeneralActivityUIForm {
        /// <summary>
        /// Set in OnInit and queried whenever no stored restaurant list is available.
        /// </summary>
        RestaurantDatabase restaurantDatabase;

        /// <summary>
        /// Restaurants shown in the scroll list; after the first load this reference is handed to
        /// TriggerBehavior, and later rebuilds copy the stored list into a fresh one.
        /// </summary>
        List<RestaurantDatabase.RestaurantData> curRestaurantDatas;

        public override void OnInit(object userData) {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.Market;
            restaurantDatabase = DatabaseSet.GetDatabase<RestaurantDatabase>();
            curRestaurantDatas = new List<RestaurantDatabase.RestaurantData>();
        }

        /// <summary>
        /// Order matters: the buttons must exist before the barber shop listener is rebound and
        /// before CheckMarketItems looks them up by name.
        /// </summary>
        public override async void OnOpen(object userData) {
            base.OnOpen(userData);


            // True means the scroll content was cleared and refilled with restaurants, so the shop
            // buttons have to be added after them; false means every button survives from an
            // earlier opening.
            if (LoadRestaurantsUI()) {
                LoadMarketItems();
            } else if (!SecondLife.Data.LifePlayer.SelfPlayer.CurrentCloth.IsCareerCloth) {
                CacheItems["BarberShop"].onClick.RemoveAllListeners();
                CustomHelper.AddOpenPanelButtonListener(CacheItems["BarberShop"], WarpOneTouchClick(BarberShopCB), GameObject, EnumSfxAudio.UI_PopWindow4);
            } else {
                CacheItems["BarberShop"].onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(CacheItems["BarberShop"],
                WarpOneTouchClick(BarberShopCB));
            }

            CheckMarketItems();

            var helper = App.Make<UIActivityEventHelper>();
            // Awaited last, once every button exists, with the MarketStore3C activity type.
            await helper.HandleActivityEvents(EnumActivitiesType.MarketStore3C);
        }

        /// <summary>
        /// The name strings passed here are the same keys read from CacheItems in OnOpen and
        /// CheckMarketItems, so they must stay identical. Each handler plays the load-panel sound
        /// and opens its panel in TopSwitch mode.
        /// </summary>
        private void LoadMarketItems() {
            LoadGenericButton(iconAtlas.GetSprite("Img_CinemaIcon"), "Cinema", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<CinemaPanel>(UI.OpenMode.TopSwitch);
            });
            LoadGenericButton(iconAtlas.GetSprite("Img_market_Phone"), "Store3C", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<Store3CPanel>(UI.OpenMode.TopSwitch);
            });
            LoadGenericButton(iconAtlas.GetSprite("Img_market_snacks"), "SnackStore", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<SnackStorePanel>(UI.OpenMode.TopSwitch);
            });
            LoadGenericButton(iconAtlas.GetSprite("Img_LuckyShop"), "LuckyStore", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<LuckyShopPanel>(UI.OpenMode.TopSwitch);
            });
            LoadGenericButton(iconAtlas.GetSprite("Img_market_clothing"), "ClothStore", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<ClothShopChoicePanel>(UI.OpenMode.TopSwitch);
            });
            LoadGenericButton(iconAtlas.GetSprite("Img_BagShop"), "BagStore", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<BagShopPanel>(UI.OpenMode.TopSwitch);
            });
            LoadGenericButton(iconAtlas.GetSprite("Img_market_superMarket"), "Supermarket", () => {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<SupermarketPanel>(UI.OpenMode.TopSwitch);
            });
            // isHidePanel is false while career clothing is worn, so the market stays visible
            // behind the dialog that BarberShopCB shows in place of the barber shop.
            LoadGenericButton(iconAtlas.GetSprite("Img_market_barberShop"), "BarberShop", BarberShopCB,
                isHidePanel: !SecondLife.Data.LifePlayer.SelfPlayer.CurrentCloth.IsCareerCloth);
        }

        /// <summary>
        /// Shows a simple dialog and opens nothing while career clothing is worn; otherwise plays
        /// the load sound and opens the barber shop panel.
        /// </summary>
        private void BarberShopCB() {
            if (SecondLife.Data.LifePlayer.SelfPlayer.CurrentCloth.IsCareerCloth) {
                DialogFactory.Dialog(EnumDialogType.Simple, EnumDialogStyle.Style1)
                    .SetTitle("理发店")
                    .AddText("请换下职业装再来理发哦！").Show();
            } else {
                App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                CoreHotFix.UI.Open<BarberShopPanel>(UI.OpenMode.TopSwitch);
            }
        }

        /// <summary>
        /// Calls CheckActivityInCity once per shop button, passing its cache key, a display name
        /// and its activity type; the supermarket and barber shop also pass a trailing true.
        /// </summary>
        private void CheckMarketItems() {
            CheckActivityInCity("Cinema", Life.CurrentLife.CinemaName, new List<EnumActivitiesType> { EnumActivitiesType.MarketCinema });
            CheckActivityInCity("Store3C", Life.CurrentLife.Store3CName, new List<EnumActivitiesType> { EnumActivitiesType.MarketStore3C });
            CheckActivityInCity("SnackStore", Life.CurrentLife.StoreSnackName, new List<EnumActivitiesType> { EnumActivitiesType.MarketStoreSnack });
            CheckActivityInCity("ClothStore", Life.CurrentLife.StoreClothName, new List<EnumActivitiesType> { EnumActivitiesType.MarketStoreCloth });
            CheckActivityInCity("BagStore", Life.CurrentLife.BagClothName, new List<EnumActivitiesType> { EnumActivitiesType.MarketStoreBag });
            CheckActivityInCity("LuckyStore", Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Lucky.Title]"), new List<EnumActivitiesType> { EnumActivitiesType.MarketStoreLucky });
            CheckActivityInCity("Supermarket", Wingjoy.Framework.Runtime.CoreMain.Loc.GS("[Constant.LocStr.Supermarket]"), new List<EnumActivitiesType> { EnumActivitiesType.MarketStoreSupermarket }, true);
            CheckActivityInCity("BarberShop", "理发店", new List<EnumActivitiesType> { EnumActivitiesType.MarketBarberShop }, true);
        }

        /// <summary>
        /// On the first opening in the current life, restaurants come from the database and the
        /// resulting list is recorded on the "LoadRestaurants" behavior. Later openings rebuild
        /// from that recorded list only when the scroll content has no children; shopIsFilled is
        /// true in exactly that empty case.
        /// </summary>
        private bool LoadRestaurantsUI() {
            bool isFirstTrigger = !Life.CurrentLife.IsBehaviorTriggered("LoadRestaurants");
            if (isFirstTrigger) {
                LoadRestaurants();
                Life.CurrentLife.TriggerBehavior("LoadRestaurants", curRestaurantDatas);
                return true;
            } else {
                bool shopIsFilled = m_ScrollScrollRect.content.childCount == 0;
                if (shopIsFilled) {
                    LoadRestaurants(true);
                    return true;
                } else {
                    return false;
                }
            }
        }

        private void LoadRestaurants(bool isFromLocData = false) {
            // Clearing first keeps a rebuild from stacking new buttons on top of the old ones.
            ClearScrollAndCache();
            curRestaurantDatas = new List<RestaurantDatabase.RestaurantData>();

            if (isFromLocData) {
                // The stored user data must be a List of RestaurantData: any other type fails the
                // cast, and null makes AddRange throw. An empty stored list falls back to the
                // database.
                curRestaurantDatas.AddRange((List<RestaurantDatabase.RestaurantData>)Life.CurrentLife.GetTriggerBehaviorUserData("LoadRestaurants"));
                if (curRestaurantDatas.Count == 0) {
                    curRestaurantDatas = restaurantDatabase.GetRestaurants();
                }
            } else {
                curRestaurantDatas = restaurantDatabase.GetRestaurants();
            }

            foreach (var restaurant in curRestaurantDatas) {
                // The sprite name embeds the restaurant level, e.g. a level that prints as 3 gives
                // "Img_Restaurant_3Restaurant". Each lambda captures its own loop variable, so
                // every button opens the order panel for its own restaurant.
                var rButton = LoadGenericButton(iconAtlas.GetSprite($"Img_Restaurant_{restaurant.RestaurantLevel}Restaurant"), restaurant.Name, () => {
                    App.Make<AudioManager>().Play(EnumSfxAudio.UI_LoadPanel);
                    CoreHotFix.UI.Open<RestaurantOrderPanel>(UI.OpenMode.TopSwitch, restaurant);
                });

                // Availability gates the buttons only while DebugClose is set. A button is hidden
                // when the city's available activities lack MarketRestaurant, and it is
                // unclickable with greyed styling when the player has not enabled that activity.
                if (CustomHelper.DebugClose) {
                    bool dayIsOpen = false;
                    if (LifePlayer.SelfPlayer.CurrentCityDefinition.AviliableActivities.Contains(EnumActivitiesType.MarketRestaurant)) {
                        dayIsOpen = true;
                    }

                    rButton.gameObject.SetActive(dayIsOpen);

                    bool unlockedRestaurant = false;
                    if (LifePlayer.SelfPlayer.IsActivityEnabled(EnumActivitiesType.MarketRestaurant)) {
                        unlockedRestaurant = true;
                    }

                    rButton.enabled = unlockedRestaurant;
                    rButton.GetComponent<Image>().sprite = DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>(
                            "IconAtlas"
                        ).GetSprite(unlockedRestaurant ? "button_Activity_GeneralButton" : "button_Activity_GeneralButton_Disable");

                    var label = rButton.transform.Find("Label").GetComponent<TextMeshProUGUI>();
                    var icon = rButton.transform.Find("Icon").GetComponent<Image>();
                    // Locked buttons fade the label and icon to 0.2 alpha; unlocked ones stay
                    // fully opaque at 1.
                    var endAlpha = unlockedRestaurant ? 1.0f : 0.2f;
                    label.alpha = endAlpha;
                    icon.SetColorAlpha(endAlpha);

                    var labelColor = unlockedRestaurant ? "<color=#617E84>" : "<color=#747474>";
                    // The old color markup is stripped first so the new tag wraps plain text; e.g.
                    // a locked button's label becomes "<color=#747474>" + name + "</color>".
                    label.text = labelColor + label.text.RemoveTextColor() + "</color>";
                }
            }
        }

    }
}
