namespace SecondLife.Game.LifeAudio
{
    /// <summary>
    /// 工作音效
    /// The sounds of career projects.
    /// AudioManager plays a value from the clip EnumWorkAudio/ followed by the value's name.
    /// </summary>
    public enum EnumWorkAudio
    {
        Career_B1_BaoJie_JuanNianJieShu,
        Career_B1_Chushi_Zheling,
        Career_B1_Huli_Fuwu,
        Career_B1_Jiaoshounianiieshu_HowAreYou,
        Career_B1_KaoGu_HPHS,
        Career_B1_Kezhangjieshu_HaoyaDa,
        Career_B1_Kezhangkaijiao_Hemu,
        Career_B1_Kezhangkaijiao_Nabudong,
        Career_B1_Kezhangkaijiao_Zhege,
        Career_B1_WaJueJi_GongZheng,
        Career_B1_XiaoFangDun_HeHe,
        Career_B1_Yishidianji_Dianwa,
        Career_B1_Yishidianji_GK,
        ChooseCard,
        Finish,
        RefreshCards,
        StartNewProject,
    }
}
