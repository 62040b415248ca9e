/*
 * Declares a form bound to the TombstoneArchivesPanel prefab. It adds nothing and inherits all
 * behaviour from TombstoneCrystalBallPanel.
 */
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime;
using SecondLife.Helper;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "TombstoneArchivesPanel")]
    public class TombstoneArchivesPanel : TombstoneCrystalBallPanel
    {
    }
}
