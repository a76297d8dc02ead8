using Newtonsoft.Json;

namespace App
{
    /// <summary>
    /// One fixture, saved inside its round. Json.NET builds it through the constructor and then
    /// fills the short-named properties, so a loaded match holds its own copies of the teams.
    /// </summary>
    public class Match
    {
        public Match(int id, Team teamA, Team teamB, bool canDraw)
        {
            Id = id;
            TeamA = teamA;
            TeamB = teamB;
            CanDraw = canDraw;
        }

        public int Id { get; set; }

        [JsonProperty(PropertyName = "TA")]
        public Team TeamA { get; set; }

        [JsonProperty(PropertyName = "TB")]
        public Team TeamB { get; set; }

        [JsonProperty(PropertyName = "GA")]
        public int GoalA { get; set; }

        [JsonProperty(PropertyName = "GB")]
        public int GoalB { get; set; }

        [JsonProperty(PropertyName = "CD")]
        public bool CanDraw { get; set; }

        [JsonProperty(PropertyName = "IF")]
        public bool IsFinished { get; set; }

        [JsonProperty(PropertyName = "IT")]
        public bool IsTracking { get; set; }

        [JsonIgnore]
        public bool HasUser
        {
            get { return TeamA.IsMine || TeamB.IsMine; }
        }

        /// <summary>
        /// Null on a level score.
        /// </summary>
        public Team GetWinner()
        {
            if (GoalA > GoalB)
                return TeamA;

            if (GoalB > GoalA)
                return TeamB;

            return null;
        }
    }
}
