/*
 * Overrides the four sub-UI-group hooks of UIFormBase and only forwards each call to its base
 * implementation, adding no behaviour of its own. Any sub-group setup, refresh, open or disposal
 * work therefore comes entirely from the base class, and this panel leaves that behaviour
 * unchanged. The comments inside each method mark them as generated code.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeMiniGame;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityExtension;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
public partial class DriveTestPanel
{
    public override void InitSubUIGroup(object userData)
    {
        base.InitSubUIGroup(userData);
        //此处为自动生成，请勿修改
    }

    public override void UpdateSubUIGroup()
    {
        base.UpdateSubUIGroup();
        //此处为自动生成，请勿修改
    }

    public override void OpenSubUIGroup(object userData)
    {
        base.OpenSubUIGroup(userData);
        //此处为自动生成，请勿修改
    }

    public override void DisposeSubUIGroup()
    {
        base.DisposeSubUIGroup();
        //此处为自动生成，请勿修改
    }

}
}
