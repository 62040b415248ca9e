/*
 * Builds a list of company buttons in the shared activity form, listing either car producers or
 * real estate developers depending on the boolean passed when opening. OnOpen clears earlier
 * entries, sets the title and calls one of two loaders. Each loader turns a database entry into a
 * generic button whose click opens RealEstateCompanyPanel with that entry as its user data.
 */
using DG.Tweening;
using static SecondLife.Data.Life;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using static SecondLife.Definition.ConstantVariable.Constant.LocStr;
using Loc = Wingjoy.Framework.Runtime.CoreMain.Loc;
using UI = Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class RealEstateDevelopersPanel : GeneralActivityUIForm
    {
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            ClearScrollAndCache();
            
            // userData is unboxed straight to bool, so opening this panel with anything other than
            // a boxed bool throws.
            if ((bool) userData)
            {
                m_TitleLabelTextMeshProUGUI.text = Car4S;
                LoadCarProducers();
                return;
            }
            m_TitleLabelTextMeshProUGUI.text = Loc.GS("[RealEstateDevelopersPanel.RealEstateDevelopers]");
            LoadDevelopers();
        }
        
        // 加载地产公司
        private void LoadDevelopers()
        {
            foreach (var dev in DatabaseSet.GetDatabase<RealEstateDatabase>().RealEstateDeveloperses)
            {
                // List.Find returns null when nothing matches, so this is true when every property
                // is IsOnlyOne, and also when the list is empty.
                var isAllOnly = dev.RealEstates.Find(o => !o.IsOnlyOne) == null;
                if (isAllOnly)
                {
                    // A developer whose properties are all IsOnlyOne is shown only if at least one
                    // of them lists the player's current city; an empty list is skipped.
                    var isCommon = dev.RealEstates.Find(o => o.Citys.Contains(SelfPlayer.CurrentCityName)) != null;
                    if (!isCommon)
                        continue;
                }
                
                LoadGenericButton(dev.Icon, dev.Name, () =>
                {
                    CoreHotFix.UI.Open<RealEstateCompanyPanel>(UI.OpenMode.TopSwitch,dev);
                },new Vector2(100,100));
            }
        }
        
        // 加载载载具主机厂
        private void LoadCarProducers()
        {
            foreach (var producer in DatabaseSet.GetDatabase<CarDatabase>().CarProducers)
            {
                // Producer buttons are drawn at 120x120, larger than the 100x100 developer
                // buttons.
                LoadGenericButton(producer.Icon, producer.Name, () =>
                {
                    CoreHotFix.UI.Open<RealEstateCompanyPanel>(UI.OpenMode.TopSwitch,producer);
                },new Vector2(120,120));
            }
        }
    }
}
