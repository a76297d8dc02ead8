/*
 * Holds one round's matches and its finished flag, in the shape SGKLeague saves and loads.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace App
{
    public class SGKRound
    {
        public SGKRound(List<Match> matches)
		{
			Matches = matches;
        }

        public int Id
        {
            get; set;
        }

        /// <summary>
        /// The short JSON keys are the saved-data field names; changing them stops existing saves
        /// from loading.
        /// </summary>
        [JsonProperty(PropertyName = "M")]
        public List<Match> Matches
        {
            get; set;
        }

        [JsonProperty(PropertyName = "IsD")]
        public bool IsDone
        {
            get; set;
        }
    }
}
