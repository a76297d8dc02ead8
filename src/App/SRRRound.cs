/*
 * Holds one round: its pairing string of two-letter tokens, the Match objects that InitRounds
 * builds from it, a done flag and a serialized standings snapshot, each stored in JSON under a
 * short key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace App
{
    public class SRRRound
    {
        public SRRRound(int id, string matchesString)
        {
            Id = id;
            MatchesString = matchesString;
            Matches = new List<Match>();
        }

        public int Id { get; set; }
        [JsonProperty (PropertyName = "MS")]
        public string MatchesString { get; set; }
        [JsonProperty (PropertyName = "M")]
        public List<Match> Matches { get; set; }
        [JsonProperty (PropertyName = "IC")]
        public bool IsDone { get; set; }
        [JsonProperty(PropertyName = "ST")]
        public string SnapshotTeams { get; set; }
    }
}
