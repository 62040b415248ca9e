/*
 * Declares the projection hall panel as a TombstoneCrystalBallPanel bound to the
 * TombstoneProjectionHallPanel prefab. It adds no members, so all its behaviour comes from the
 * crystal ball base class, shown with this prefab's layout.
 */
using CatLib;
using SecondLife.Data.AchievementTask;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeStickers;
using SecondLife.Game.LifeTask;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime.API;
using TMPro;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using DG.Tweening;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TombstoneProjectionHallPanel")]
    public class TombstoneProjectionHallPanel : TombstoneCrystalBallPanel
    {

    }
}
