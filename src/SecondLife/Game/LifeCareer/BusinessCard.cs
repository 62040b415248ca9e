using CatLib;
using SecondLife.Data;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 名片
    /// The contacts on a working player's business card: the phone number, the JuXin (聚信) number, the mail address
    /// and the address.
    /// </summary>
    public class BusinessCard
    {
        public string PhoneNumber;

        public string JuXinNumber;

        public string MailAddress;

        public string Address;

        /// <summary>A new card for the player at the company: a mobile number, a JuXin number and a mail address of the company.</summary>
        public static BusinessCard Create(LifePlayer player, string company)
        {
            var random = App.Make<IFixedRandom>();
            string number = "1" + random.Range(3, 9, true) + random.Range(100000000, 999999999, true);
            return new BusinessCard
            {
                PhoneNumber = number,
                JuXinNumber = "jx_" + random.Range(1000000, 9999999, true),
                MailAddress = number.Substring(3) + "@" + (company.GetHashCode() & 0xffff).ToString("x") + ".com",
                Address = CustomHelper.GetSpecificLocationDesc(player),
            };
        }
    }
}
