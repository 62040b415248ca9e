namespace SecondLife.API
{
    /// <summary>
    /// 大学学费支付方式
    /// How the tuition of a university is paid: all at once by the student (FULLPAY), or met by a scholarship, by the
    /// family or by a student loan; OneYear pays year by year; None when no university was chosen.
    /// </summary>
    public enum EnumUniversityFeePayway
    {
        None,
        OneYear,
        FULLPAY,
        FULLPAYMetByScholarship,
        FULLPAYMetByFamily,
        FULLPAYMetByLoan,
    }
}
