/*
 * Lifecycle hooks for the panel. OnInit caches the exam config, icon atlas and audio manager.
 * OnOpen fades the panel in while the scene loads, then starts the exam. OnClose tears the exam
 * down and undoes the input changes made on open.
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
using System;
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
    public override void OnInit(object userData)
    {
        base.OnInit(userData);
        gameConfig = DatabaseSet.GetDatabase<MiniGameDatabase>().DriveTestGameConfig;
        iconAtlas = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas");
        audioManager = App.Make<AudioManager>();
        //此处为自动生成，请勿修改
    }

    public override async void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // InitGame and StartProcedure must wait for this load, because they use the car and scene
        // objects it finds.
        await UIAnim.ShowFade(GameObject, LoadGameScenePrefab());
        Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.HadDriveTest);
        InitGame();
        StartProcedure().Forget();
        // Multi-touch lets the wheel and a pedal be held at the same time; OnClose turns it off
        // again.
        Input.multiTouchEnabled = true;
        //此处为自动生成，请勿修改
    }

    public override void OnClose(object userData, Action closeComplete)
    {
        EndProcess();
        base.OnClose(userData, closeComplete);
        // Restores the global touch effect that InitGame switched off for the exam.
        CustomHelper.MonoBridge.TouchEffectContrl.EffectSwitch(true);
        CustomHelper.ClearAssetsInPlace(this);
        Input.multiTouchEnabled = false;
        //此处为自动生成，请勿修改
    }

}
}
