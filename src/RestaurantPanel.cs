/*
 * Lists restaurants as buttons on the shared activity form, and each button opens an order panel
 * for its restaurant. The list is chosen once per life. The first open records a triggered
 * behaviour that holds the chosen list, and later opens rebuild from that stored list only when
 * the scroll content is empty. The form's title is set to the restaurant string.
 */
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime;
using SecondLife.Game.LifeDatabase;
using SecondLife.API;
using SecondLife.Game.LifeAudio;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class RestaurantPanel : GeneralActivityUIForm
    {
        private RestaurantDatabase restaurantDatabase;
        private List<RestaurantDatabase.RestaurantData> curRestaurantDatas;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.Restaurant;
            restaurantDatabase = DatabaseSet.GetDatabase<RestaurantDatabase>();
            curRestaurantDatas = new List<RestaurantDatabase.RestaurantData>();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The behaviour key is the method name, so this branch runs only on the first open in
            // the current life.
            if (!Life.CurrentLife.IsBehaviorTriggered(nameof(LoadRestaurants)))
            {
                LoadRestaurants();
                // Stores the list LoadRestaurants just built. Later opens read it back through
                // GetTriggerBehaviorUserData.
                Life.CurrentLife.TriggerBehavior(nameof(LoadRestaurants), curRestaurantDatas);
            }
            else
            {
                // Rebuilds only when the scroll has no children. Otherwise the buttons from the
                // earlier open stay as they are.
                if (m_ScrollScrollRect.content.childCount == 0)
                {
                    LoadRestaurants(true);
                }
            }
        }

        private void LoadRestaurants(bool isFromLocData = false)
        {
            ClearScrollAndCache();
            curRestaurantDatas = new List<RestaurantDatabase.RestaurantData>();
            if (isFromLocData)
            {
                // The cast throws if the stored data is not a List<RestaurantData>. If the stored
                // list is empty, the code falls back to a fresh database list.
                curRestaurantDatas.AddRange((List<RestaurantDatabase.RestaurantData>)Life.CurrentLife.GetTriggerBehaviorUserData(nameof(LoadRestaurants)));
                if (curRestaurantDatas.Count == 0)
                {
                    curRestaurantDatas = restaurantDatabase.GetRestaurants();
                }
            }
            else
            {
                curRestaurantDatas = restaurantDatabase.GetRestaurants();
            }

            foreach (var restaurant in curRestaurantDatas)
            {
                // The sprite name embeds the restaurant's level. For example, level 3 gives
                // "Img_Restaurant_3Restaurant".
                LoadGenericButton(
                    iconAtlas.GetSprite($"Img_Restaurant_{restaurant.RestaurantLevel}Restaurant"),
                    restaurant.Name,
                    () =>
                    {
                        // The lambda captures this iteration's restaurant, which is passed as
                        // userData to the order panel.
                        CoreHotFix.UI.Open<RestaurantOrderPanel>(OpenMode.TopSwitch, restaurant);
                    },
                    EnumGenericButtonBg.BigThan200);
            }
        }
    }
}
