/*
 * Declares the tape panel as a TombstoneCrystalBallPanel tied to the TombstoneTapePanel prefab. It
 * adds no members, so it reuses the crystal ball panel's behaviour unchanged with this prefab's
 * layout.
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
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Image = UnityEngine.UI.Image;
using Toggle = UnityEngine.UI.Toggle;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TombstoneTapePanel")]
    public class TombstoneTapePanel : TombstoneCrystalBallPanel
    {

    }
}
