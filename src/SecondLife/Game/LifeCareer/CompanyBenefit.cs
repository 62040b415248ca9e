using System.Collections.Generic;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 公司福利
    /// A benefit a company offers its staff once a year, dealt face down: its title, its effects on the player's
    /// attributes, whether only big companies offer it, whether it is still to be taken (Valid) and what taking it
    /// came to.
    /// </summary>
    public class CompanyBenefit
    {
        public string GUID;

        public string Title;

        public List<LifeResult> Results = new List<LifeResult>();

        public bool BigCompanyOnly;

        public bool Valid = true;

        public string ResultDesc;
    }
}
