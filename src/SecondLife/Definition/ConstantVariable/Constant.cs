/*
 * Gives the rest of the game one place for fixed names and values, grouped in nested static
 * classes of Constant so callers write Constant.Group.Name. Most members are const strings or
 * ints, which the C# compiler copies into each caller, so a changed value reaches only code
 * compiled again against it. The LocStr words are getters instead: each read calls CoreMain.Loc.GS
 * anew with a bracketed key that repeats the member's own path, and nothing is stored here.
 * CustomJsonKV wraps one trigger key in its own type and turns back into a plain string wherever
 * one is expected. The "…Format" strings become real names only after string.Format fills their
 * {0}, {1} or {2} placeholders, and the colours are built once, when the Color class is first
 * used.
 */
using UnityEngine;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Definition.ConstantVariable
{
    /// <summary>
    /// 常量
    /// The game's named values: user-facing words (LocStr, their texts in the localization table), UI and life
    /// message names (UIMsg), behaviour trigger keys (YearBehavior, Behavior), save keys (DBKey), player property
    /// names (Property) and colours. A "…Format" name takes string.Format arguments, as its callers fill them.
    /// </summary>
    public class Constant
    {
        /// <summary>Not made; derived only by ConstantVariable.Constant, the name some callers write.</summary>
        protected Constant()
        {
        }

        /// <summary>
        /// Common words of the interface, read from the localization table under "[Constant.LocStr.Name]"; the
        /// relationship group names and trigger keys among them are plain names compared with data and saves.
        /// </summary>
        public static class LocStr
        {
            /// <summary>A trigger key whose user data its callers keep as a JSON text of their own type.</summary>
            public readonly struct CustomJsonKV
            {
                /// <summary>
                /// The struct's only state is the key text; the readonly field inside a readonly
                /// struct means a value, once made, can't be changed to point at another key.
                /// </summary>
                private readonly string m_Key;

                /// <summary>
                /// Takes the key as given with no check, so a null or empty text passes on to
                /// callers unchanged.
                /// </summary>
                public CustomJsonKV(string key)
                {
                    // Stored as it is; the struct adds a distinct type, not data, so passing it
                    // costs no more than passing the string itself.
                    m_Key = key;
                }

                /// <summary>
                /// Lets a CustomJsonKV stand where a string key is expected, with no cast; a
                /// default(CustomJsonKV), never built through the constructor, converts to null.
                /// </summary>
                public static implicit operator string(CustomJsonKV kv)
                {
                    return kv.m_Key;
                }
            }

            /// <summary>Trigger key of the star career schedule of the year; its user data is a ScheduleData JSON text.</summary>
            public static readonly CustomJsonKV ScheduleYearKey = new CustomJsonKV("ScheduleYear");

            public const string BigCompanyCoStage = "BigCompanyCoStage";
            public const string BigCompanyGrowArrange = "BigCompanyGrowArrange";
            public const string BigCompanyOrderContractData = "BigCompanyOrderContractData";
            public const string BigCompanyParty = "BigCompanyParty";
            public const string ChooseToBeArtStudent = "ChooseToBeArtStudent";
            /// <summary>
            /// The three relationship group names are Chinese text literals, not localized, so they
            /// stay fixed when the interface language changes; editing one loses every match
            /// against text that still holds the old words.
            /// </summary>
            public const string FamilyMember = "家人";
            public const string Friend = "朋友";
            public const string Relative = "亲戚";
            public const string ScheduleIdx = "ScheduleIdx";

            /// <summary>
            /// A getter, not a field: each read calls GS anew with "[Constant.LocStr." plus the
            /// property's name plus "]", so the text is fetched at the moment of use; a new word
            /// follows the same pattern and needs a table row under that exact key.
            /// </summary>
            public static string AbandonPet => CoreMain.Loc.GS("[Constant.LocStr.AbandonPet]");
            public static string Accept => CoreMain.Loc.GS("[Constant.LocStr.Accept]");
            public static string AdBeFriend => CoreMain.Loc.GS("[Constant.LocStr.AdBeFriend]");
            public static string AdBuyAssetDisCount => CoreMain.Loc.GS("[Constant.LocStr.AdBuyAssetDisCount]");
            /// <summary>
            /// Returns a pattern for string.Format, not a finished text; each caller supplies the
            /// value to fill it.
            /// </summary>
            public static string AgeFormat => CoreMain.Loc.GS("[Constant.LocStr.AgeFormat]");
            public static string AllReady => CoreMain.Loc.GS("[Constant.LocStr.AllReady]");
            public static string BadNew => CoreMain.Loc.GS("[Constant.LocStr.BadNew]");
            public static string Bank => CoreMain.Loc.GS("[Constant.LocStr.Bank]");
            public static string Bar => CoreMain.Loc.GS("[Constant.LocStr.Bar]");
            public static string BeFriend => CoreMain.Loc.GS("[Constant.LocStr.BeFriend]");
            public static string BookStore => CoreMain.Loc.GS("[Constant.LocStr.BookStore]");
            public static string Buy => CoreMain.Loc.GS("[Constant.LocStr.Buy]");
            public static string Cancel => CoreMain.Loc.GS("[Constant.LocStr.Cancel]");
            public static string Car4S => CoreMain.Loc.GS("[Constant.LocStr.Car4S]");
            public static string Chinese => CoreMain.Loc.GS("[Constant.LocStr.Chinese]");
            public static string ChoiceMade => CoreMain.Loc.GS("[Constant.LocStr.ChoiceMade]");
            public static string ClassActivity => CoreMain.Loc.GS("[Constant.LocStr.ClassActivity]");
            public static string Close => CoreMain.Loc.GS("[Constant.LocStr.Close]");
            public static string Communicate => CoreMain.Loc.GS("[Constant.LocStr.Communicate]");
            public static string Comprehensive => CoreMain.Loc.GS("[Constant.LocStr.Comprehensive]");
            public static string Credit => CoreMain.Loc.GS("[Constant.LocStr.Credit]");
            public static string DriveTestCenter => CoreMain.Loc.GS("[Constant.LocStr.DriveTestCenter]");
            public static string English => CoreMain.Loc.GS("[Constant.LocStr.English]");
            public static string ExamTip => CoreMain.Loc.GS("[Constant.LocStr.ExamTip]");
            /// <summary>
            /// The bracketed key copies the property's spelling, so renaming FoegetIt (or
            /// HornorThisYear, LooKAd, Proffesion) keeps the same text only if the key inside the
            /// string is left as it is.
            /// </summary>
            public static string FoegetIt => CoreMain.Loc.GS("[Constant.LocStr.FoegetIt]");
            public static string GoodNew => CoreMain.Loc.GS("[Constant.LocStr.GoodNew]");
            public static string Gu => CoreMain.Loc.GS("[Constant.LocStr.Gu]");
            public static string Gym => CoreMain.Loc.GS("[Constant.LocStr.Gym]");
            public static string HornorThisYear => CoreMain.Loc.GS("[Constant.LocStr.HornorThisYear]");
            public static string Hospital => CoreMain.Loc.GS("[Constant.LocStr.Hospital]");
            public static string IKnow => CoreMain.Loc.GS("[Constant.LocStr.IKnow]");
            public static string ISee => CoreMain.Loc.GS("[Constant.LocStr.ISee]");
            public static string KeyUniversity => CoreMain.Loc.GS("[Constant.LocStr.KeyUniversity]");
            public static string LetMeThink => CoreMain.Loc.GS("[Constant.LocStr.LetMeThink]");
            public static string LooKAd => CoreMain.Loc.GS("[Constant.LocStr.LooKAd]");
            public static string Market => CoreMain.Loc.GS("[Constant.LocStr.Market]");
            /// <summary>
            /// Inside LocStr the simple name Math means this property, so any code placed in this
            /// class that needs System.Math must write that name in full.
            /// </summary>
            public static string Math => CoreMain.Loc.GS("[Constant.LocStr.Math]");
            public static string No => CoreMain.Loc.GS("[Constant.LocStr.No]");
            public static string NormalUniversity => CoreMain.Loc.GS("[Constant.LocStr.NormalUniversity]");
            public static string OK => CoreMain.Loc.GS("[Constant.LocStr.OK]");
            public static string OKWithSpend => CoreMain.Loc.GS("[Constant.LocStr.OKWithSpend]");
            public static string Park => CoreMain.Loc.GS("[Constant.LocStr.Park]");
            public static string ParkMatchmakingCorner => CoreMain.Loc.GS("[Constant.LocStr.ParkMatchmakingCorner]");
            public static string PetBreeding => CoreMain.Loc.GS("[Constant.LocStr.PetBreeding]");
            public static string PetCompetition => CoreMain.Loc.GS("[Constant.LocStr.PetCompetition]");
            public static string PetDressUp => CoreMain.Loc.GS("[Constant.LocStr.PetDressUp]");
            public static string PetFeed => CoreMain.Loc.GS("[Constant.LocStr.PetFeed]");
            public static string PetGrooming => CoreMain.Loc.GS("[Constant.LocStr.PetGrooming]");
            public static string PetHospital => CoreMain.Loc.GS("[Constant.LocStr.PetHospital]");
            public static string PetMarket => CoreMain.Loc.GS("[Constant.LocStr.PetMarket]");
            public static string PetPlay => CoreMain.Loc.GS("[Constant.LocStr.PetPlay]");
            public static string PetTrain => CoreMain.Loc.GS("[Constant.LocStr.PetTrain]");
            public static string PlayWith => CoreMain.Loc.GS("[Constant.LocStr.PlayWith]");
            public static string PleaseChoose => CoreMain.Loc.GS("[Constant.LocStr.PleaseChoose]");
            public static string Proffesion => CoreMain.Loc.GS("[Constant.LocStr.Proffesion]");
            public static string Refuse => CoreMain.Loc.GS("[Constant.LocStr.Refuse]");
            public static string RequestPhone => CoreMain.Loc.GS("[Constant.LocStr.RequestPhone]");
            public static string Restaurant => CoreMain.Loc.GS("[Constant.LocStr.Restaurant]");
            public static string Science => CoreMain.Loc.GS("[Constant.LocStr.Science]");
            public static string ServiceCenter => CoreMain.Loc.GS("[Constant.LocStr.ServiceCenter]");
            public static string SetOut => CoreMain.Loc.GS("[Constant.LocStr.SetOut]");
            public static string SnackStore => CoreMain.Loc.GS("[Constant.LocStr.SnackStore]");
            public static string StartExam => CoreMain.Loc.GS("[Constant.LocStr.StartExam]");
            public static string Station => CoreMain.Loc.GS("[Constant.LocStr.Station]");
            public static string Store3C => CoreMain.Loc.GS("[Constant.LocStr.Store3C]");
            public static string StudyCareer => CoreMain.Loc.GS("[Constant.LocStr.StudyCareer]");
            public static string SuperBrain => CoreMain.Loc.GS("[Constant.LocStr.SuperBrain]");
            public static string Tip => CoreMain.Loc.GS("[Constant.LocStr.Tip]");
            public static string Use => CoreMain.Loc.GS("[Constant.LocStr.Use]");
            public static string VillageOffice => CoreMain.Loc.GS("[Constant.LocStr.VillageOffice]");
            public static string Yes => CoreMain.Loc.GS("[Constant.LocStr.Yes]");
            public static string Yuan => CoreMain.Loc.GS("[Constant.LocStr.Yuan]");
        }

        /// <summary>Names of UI messages and life events; a "…Format" name is filled with the ids its callers pass.</summary>
        public static class UIMsg
        {
            /// <summary>
            /// Names without a placeholder are used as they stand, so a sender and a listener meet
            /// only when both use the same constant.
            /// </summary>
            public const string BagReward = "BagReward";
            /// <summary>
            /// One placeholder: string.Format(CurrentCityChangeFormat, 12) gives
            /// "CurrentCityChange_12", so senders and listeners agree only when they pass the same
            /// id.
            /// </summary>
            public const string CurrentCityChangeFormat = "CurrentCityChange_{0}";
            public const string CurrentJobChangeFormat = "CurrentJobChange_{0}";
            public const string GymLeftExperienceNumChange = "GymLeftExperienceNumChange";
            public const string HideCompanyRedPoint = "HideCompanyRedPoint";
            public const string HoldGameCardsChanged = "HoldGameCardsChanged";
            public const string HoldPetsChangeFormat = "HoldPetsChange_{0}";
            public const string HoldTalentsChanged = "HoldTalentsChanged";
            public const string InPrisonChangeBtnState = "InPrisonChangeBtnState";
            public const string MainPanelPlayerDeadState = "MainPanelPlayerDeadState";
            public const string ManualGetTaskReward = "ManualGetTaskReward";
            public const string MarketPetFavorbilityChangeFormat = "MarketPetFavorbilityChange_{0}";
            public const string MarketPetMoodChangeFormat = "MarketPetMoodChange_{0}";
            public const string MasterWorkChange = "MasterWorkChange";
            public const string OpenPanel = "OpenPanel";
            public const string OpenProfessionPanel = "OpenProfessionPanel";
            public const string OpenStudyCareerPanel = "OpenStudyCareerPanel";
            /// <summary>
            /// Two placeholders, filled in order: string.Format(PetAgeChangeFormat, 4, 9) gives
            /// "PetAgeChange_4_9"; passing only one argument makes string.Format throw a
            /// FormatException, while a third, extra argument is ignored.
            /// </summary>
            public const string PetAgeChangeFormat = "PetAgeChange_{0}_{1}";
            public const string PetAutoHaveBabyMsg = "PetAutoHaveBabyMsg";
            public const string PetDeadMsg = "PetDeadMsg";
            public const string PetFavorbilityChangeFormat = "PetFavorbilityChange_{0}_{1}";
            public const string PetGetSickTip = "PetGetSickTip";
            public const string PetHealthChangeFormat = "PetHealthChange_{0}_{1}";
            public const string PetInteractionPriceChanged = "PetInteractionPriceChanged";
            public const string PetInteractItemChangeFormat = "PetInteractItemChange_{0}_{1}";
            public const string PetIQChangeFormat = "PetIQChange_{0}_{1}";
            public const string PetLooksChangeFormat = "PetLooksChange_{0}_{1}";
            public const string PetMoodChangeFormat = "PetMoodChange_{0}_{1}";
            public const string PetNameChangeFormat = "PetNameChange_{0}_{1}";
            public const string PetTrainFailFormat = "PetTrainFail_{0}";
            public const string PlayerCurrentJobChangeFormat = "PlayerCurrentJobChange_{0}";
            public const string RedPointStudyCareerPanel = "RedPointStudyCareerPanel";
            public const string RefreshComprehensionFormat = "RefreshComprehension_{0}_{1}";
            public const string RefreshCurJobSalaryFormat = "RefreshCurJobSalary_{0}_{1}";
            public const string RefreshCurJobTimeFormat = "RefreshCurJobTime_{0}_{1}";
            public const string RefreshDiamondNum = "RefreshDiamondNum";
            public const string RefreshEQ = "RefreshEQ";
            public const string RefreshHealth = "RefreshHealth";
            public const string RefreshIQ = "RefreshIQ";
            public const string RefreshLooks = "RefreshLooks";
            public const string RefreshMainPropertyUI = "RefreshMainPropertyUI";
            public const string RefreshMood = "RefreshMood";
            public const string RefreshPlayerModelEnd = "RefreshPlayerModelEnd";
            public const string RefreshSelfCoreValue = "RefreshSelfCoreValue";
            public const string RefreshSelfMoney = "RefreshSelfMoney";
            public const string RefreshTalentsLoad = "RefreshTalentsLoad";
            public const string RefreshVirtue = "RefreshVirtue";
            public const string ResetMainModelEmotion = "ResetMainModelEmotion";
            public const string ResetMainModelTransform = "ResetMainModelTransform";
            public const string SelfCure = "SelfCure";
            public const string SelfGetSick = "SelfGetSick";
            public const string StarHeatChangeFormat = "StarHeatChange_{0}";
            public const string StarSalaryChangeFormat = "StarSalaryChange_{0}";
            public const string StartDeathReview = "StartDeathReview";
            public const string StarWeightChangeFormat = "StarWeightChange_{0}";
            public const string TaskFinish = "TaskFinish";
            public const string TasksAdRefresh = "TasksAdRefresh";
            public const string WeekOrderChange = "WeekOrderChange";
        }

        /// <summary>Behaviour trigger keys that hold for the current year; a "…Format" key is filled with its callers' ids.</summary>
        public static class YearBehavior
        {
            /// <summary>The player took a parent's surname this year (改姓).</summary>
            public const string ChangeLastName = nameof(ChangeLastName);

            /// <summary>The player changed the given name this year (改名).</summary>
            public const string ChangeFirstName = nameof(ChangeFirstName);

            public const string AdAdoptFormat = "AdAdopt";
            public const string AdBeFriendFormat = "AdBeFriend";
            public const string AdCompanyBenefits = "AdCompanyBenefits";
            public const string AdDisCountBuyAsset = "AdDisCountBuyAsset";
            public const string AdFreeTravel = "AdFreeTravel";
            /// <summary>
            /// One placeholder: string.Format(AdoptPanelAdoptFormat, 3) gives "AdoptPanelAdopt_3",
            /// a separate key for each id passed.
            /// </summary>
            public const string AdoptPanelAdoptFormat = "AdoptPanelAdopt_{0}";
            public const string ChangeEQByCompetitionChat = "ChangeEQByCompetitionChat";
            public const string ChangePetNameFormat = "ChangePetName_{0}_{1}";
            public const string ChatWithContestNPCFormat = "ChatWithContestNPC_{0}";
            public const string CheckNewCareerReward = "CheckNewCareerReward";
            public const string CheckNewStudyReward = "CheckNewStudyReward";
            public const string CompetitionGetNPCNumberFormat = "CompetitionGetNPCNumber_{0}";
            public const string DoGymOrdinaryProject = "DoGymOrdinaryProject";
            public const string DoGymSpecialProject = "DoGymSpecialProject";
            public const string DriveTheoryTest = "DriveTheoryTest";
            public const string EntrancePetConpetition = "EntrancePetConpetition";
            /// <summary>
            /// Carries a {0} placeholder though its name lacks the Format suffix; used without
            /// string.Format it stays the literal "FeedPet_{0}", a key different from every filled
            /// one.
            /// </summary>
            public const string FeedPet = "FeedPet_{0}";
            public const string FreeCompanyBenefits = "FreeCompanyBenefits";
            public const string GenerateAdoptChildsFormat = "GenerateAdoptChilds_{0}";
            public const string Get3CStoreData = "Get3CStoreData";
            public const string GetExhibitionData = "GetExhibitionData";
            public const string GetPetCompetitionNpcData = "GetPetCompetitionNpcData";
            public const string GetPetGroomingProjectPriceData = "GetPetGroomingProjectPriceData";
            public const string GetPetHospitalPriceData = "GetPetHospitalPriceData";
            public const string GetPetInteractionPriceData = "GetPetInteractionPriceData";
            public const string GetPetMarketData = "GetPetMarketData";
            public const string GotoSuperBrain = "GotoSuperBrain";
            public const string HadDriveTest = "HadDriveTest";
            public const string ModifyVirtueByPlayWithAdoptChild = "ModifyVirtueByPlayWithAdoptChild";
            public const string ParkExerciseRoad = "ParkExerciseRoad";
            public const string ParkMatchMakingCornerGenerateNpc = "ParkMatchMakingCornerGenerateNpc";
            public const string ParkMatchmakingSubmitData = "ParkMatchmakingSubmitData";
            public const string ParkMatchmakingTryRecognizeFormat = "ParkMatchmakingTryRecognize_{0}";
            public const string ParkMatchmakingTryRecognizeTag = "ParkMatchmakingTryRecognizeTag";
            public const string ParkPanelAskBeFriendFormat = "ParkPanelAskBeFriend_{0}";
            public const string ParkPanelCommunicateWithNpcFormat = "ParkPanelCommunicateWithNpc_{0}";
            public const string ParkPanelGenerateNpc = "ParkPanelGenerateNpc";
            /// <summary>
            /// Two placeholders: string.Format(PetHadGroomingFormat, 1, 2) gives
            /// "PetHadGrooming_1_2", and swapping the arguments gives "PetHadGrooming_2_1", another
            /// key.
            /// </summary>
            public const string PetHadGroomingFormat = "PetHadGrooming_{0}_{1}";
            public const string PetLearnATrainFormat = "PetLearnATrain_{0}";
            public const string PlayerTrainPetFormat = "PlayerTrainPet_{0}";
            public const string PredictExhibitionNum = "PredictExhibitionNum";
            /// <summary>
            /// Three placeholders: string.Format(WalkPetFormat, 2, 5, 1) gives "WalkPet_2_5_1"; the
            /// order of the arguments is part of the key, so (5, 2, 1) gives a different one.
            /// </summary>
            public const string WalkPetFormat = "WalkPet_{0}_{1}_{2}";
            public const string WatchCompanyBenefitAd = "WatchCompanyBenefitAd";
        }

        /// <summary>Behaviour trigger keys, named by nameof.</summary>
        public static class Behavior
        {
            /// <summary>
            /// nameof makes the text equal the field's name, "AdLotteryBuy"; renaming the field
            /// therefore changes the key too, and a key already kept under the old text stops
            /// matching.
            /// </summary>
            public const string AdLotteryBuy = nameof(AdLotteryBuy);
        }

        /// <summary>Whole-number settings: what seeing a doctor of each kind costs.</summary>
        public static class Int
        {
            /// <summary>
            /// Compile-time costs, copied into each caller: a normal doctor costs 50, an expert 300
            /// (6 times as much) and a famous one 1000 (20 times).
            /// </summary>
            public const int NormalDoctorPrice = 50;
            public const int ExpertDoctorPrice = 300;
            public const int FamousDoctorPrice = 1000;
        }

        /// <summary>Keys of the saved task lists.</summary>
        public static class DBKey
        {
            /// <summary>
            /// These texts name where each task list is kept; editing one leaves data written under
            /// the old text where the new key can't find it.
            /// </summary>
            public const string DailyTasksData = "DailyTasksData";
            public const string SpecialTasksData = "SpecialTasksData";
        }

        /// <summary>Names of the player's properties, as the property-change events take them.</summary>
        public static class Property
        {
            /// <summary>
            /// Each value equals its field's name; code matching on the name a change carries must
            /// use this exact text, case included.
            /// </summary>
            public const string Mood = "Mood";
            public const string Money = "Money";
            public const string Virtue = "Virtue";
        }

        /// <summary>Text colours: rises red and falls green (as Chinese markets show them), right green and wrong red.</summary>
        public static class Color
        {
            /// <summary>
            /// Inside Constant the simple name Color means this nested class, which is why these
            /// fields spell UnityEngine.Color in full; each Color32 channel from 0 to 255 converts
            /// to a float over 255, so 224 becomes about 0.878 and 255 becomes 1.
            /// </summary>
            public static readonly UnityEngine.Color MiddleExamBodySickColor = new Color32(224, 91, 91, 255);
            public static readonly UnityEngine.Color MiddleExamExternalSituationColor = new Color32(230, 150, 50, 255);
            public static readonly UnityEngine.Color MiddleExamLineOfSightColor = new Color32(80, 140, 230, 255);
            public static readonly UnityEngine.Color MiddleExamRollWritingColor = new Color32(140, 100, 200, 255);
            public static readonly UnityEngine.Color NotAttachRequireScoreColor = new Color32(255, 97, 93, 255);
            public static readonly UnityEngine.Color QuestionResultGreen = new Color32(35, 160, 121, 255);
            public static readonly UnityEngine.Color QuestionResultRed = new Color32(226, 74, 78, 255);
            /// <summary>
            /// Built from the same four bytes as QuestionResultGreen, yet a separate field, so
            /// editing one colour leaves the other as it was.
            /// </summary>
            public static readonly UnityEngine.Color StockFondsDownColor = new Color32(35, 160, 121, 255);
            /// <summary>
            /// Same bytes as QuestionResultRed but its own field; changing either one doesn't
            /// change the other.
            /// </summary>
            public static readonly UnityEngine.Color StockFondsUpColor = new Color32(226, 74, 78, 255);
        }
    }
}
