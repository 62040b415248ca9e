using System.Collections.Generic;

namespace SecondLife.Game.LifeTombstone
{
    /// <summary>
    /// 墓碑样式数据库
    /// The tombstone styles (table Data/TombstoneTypeDataBase.json), in the order the panels number them: the
    /// position of a style is the index of the tombstone panel that shows it.
    /// </summary>
    public class TombstoneTypeDataBase
    {
        public List<TombstoneTypeItems> TombstoneTypeItems = new List<TombstoneTypeItems>();
    }
}
