using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Commands
{
    /// <summary>
    /// 修改属性命令
    /// Changes the attribute ModifyPropertyName of the player TargetID by a number rolled from ModifyValueMin to
    /// ModifyValueMax, the result kept within ResultValueMin..ResultValueMax where they are not -1
    /// (LifeEventHelper.ModifyPropertyValueEvent).
    /// </summary>
    public class CommandModifyIntProperty : ICommand
    {
        public int TargetID;

        public string ModifyPropertyName;

        public int ModifyValueMin;

        public int ModifyValueMax;

        public int ResultValueMin;

        public int ResultValueMax;

        public List<IEvent> Handle()
        {
            var player = App.Make<IRepository>().Get<LifePlayer>(TargetID);
            return new List<IEvent>
            {
                LifeEventHelper.ModifyIntProperty(player, ModifyPropertyName, ModifyValueMin, ModifyValueMax, ResultValueMin, ResultValueMax),
            };
        }
    }
}
