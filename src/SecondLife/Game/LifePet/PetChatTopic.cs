using System.Collections.Generic;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物话题
    /// A chat about pets of a species at the pet contest: the answer a pet lover likes to hear and those they do
    /// not ({0} the pet's name).
    /// </summary>
    public class PetChatTopic
    {
        public string RightAnswer;

        public List<string> WrongAnswers = new List<string>();
    }
}
