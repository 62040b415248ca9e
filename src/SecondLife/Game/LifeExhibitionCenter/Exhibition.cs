namespace SecondLife.Game.LifeExhibitionCenter
{
    /// <summary>
    /// 会展
    /// An exhibition of the year in the city, drawn from a template (TemplateGUID) of ExhibitionCenterDatabase: its
    /// title and text, its ticket (price, 0 for free, and the ticket's looks), the comprehension a worker gains there,
    /// and whether the player has been (HadIn).
    /// </summary>
    public class Exhibition
    {
        public string TemplateGUID;

        public string Title;

        public string Desc;

        public EnumExhibition EnumExhibition;

        public int TicketPrice;

        /// <summary>Which of the kind's ticket prefabs it shows.</summary>
        public int TicketPrefabIndex;

        /// <summary>The career comprehension the visit gives one who has a job.</summary>
        public int ExtraCareerComprehension;

        public bool HadIn;
    }
}
