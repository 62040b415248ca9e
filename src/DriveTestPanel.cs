/*
 * Binds the panel's serialized fields to children of its Transform by fixed hierarchy path.
 * InstallField must run before the logic methods, since they all use these references. Break and
 * Gas each supply both an Image and a CarMoveTrigger from the same node, and StartEngine supplies
 * both the Button and its Image. A renamed or moved node makes Transform.Find return null, so the
 * chained GetComponent call throws.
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
    public override void InstallField()
    {
        base.InstallField();
        // Every path is relative to the panel root; the tip board, pedals, engine board and turn
        // lights all sit under GameView.
        m_GameViewRawImage = Transform.Find("GameView").GetComponent<RawImage>();
        m_TipBoardRectTransform = Transform.Find("GameView/TipBoard").GetComponent<RectTransform>();
        m_TipBoardCanvasGroup = Transform.Find("GameView/TipBoard").GetComponent<UnityEngine.CanvasGroup>();
        m_TipLabelTextMeshProUGUI = Transform.Find("GameView/TipBoard/TipLabel").GetComponent<TextMeshProUGUI>();
        m_WheelRootCarTouch = Transform.Find("GameView/WheelRoot").GetComponent<CarTouch>();
        m_BreakImage = Transform.Find("GameView/Break").GetComponent<Image>();
        m_BreakCarMoveTrigger = Transform.Find("GameView/Break").GetComponent<CarMoveTrigger>();
        m_GasImage = Transform.Find("GameView/Gas").GetComponent<Image>();
        m_GasCarMoveTrigger = Transform.Find("GameView/Gas").GetComponent<CarMoveTrigger>();
        m_GasLightImage = Transform.Find("GameView/Gas/GasLight").GetComponent<Image>();
        m_StartEngineButton = Transform.Find("GameView/EngineBoard/StartEngine").GetComponent<Button>();
        m_StartEngineImage = Transform.Find("GameView/EngineBoard/StartEngine").GetComponent<Image>();
        m_EngineBlingImage = Transform.Find("GameView/EngineBoard/StartEngine/EngineBling").GetComponent<Image>();
        m_LeftLightImage = Transform.Find("GameView/LeftDark/LeftLight").GetComponent<Image>();
        m_RightLightImage = Transform.Find("GameView/RightDark/RightLight").GetComponent<Image>();
        //此处为自动生成，请勿修改
    }
}
}
