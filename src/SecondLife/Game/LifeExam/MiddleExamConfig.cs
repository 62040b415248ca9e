using System.Collections.Generic;
using UnityEngine;

namespace SecondLife.Game.LifeExam
{
    /// <summary>
    /// 中考配置
    /// The numbers of the middle exam's game: how many distractions and answers rise at once, where answers start and
    /// how fast they rise, the time a subject takes, and how distractions rise, swell and burst (ranges x to y).
    /// </summary>
    public class MiddleExamConfig
    {
        public Vector2Int DistractionNumRange;

        public Vector2Int answerNumRange;

        public List<Vector2> AnswerStarrPos = new List<Vector2>();

        public Vector2 AnswerSpeed;

        public Vector2Int SubjectTimeRange;

        public Vector2 DistractionStartScaleRange;

        public Vector2 DistractionUpSpeed;

        public float DistractionExploreScale;

        public Vector2 DistractionExploreDuration;
    }
}
