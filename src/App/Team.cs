/*
 * Holds one team's row in a league table, serialized by Newtonsoft.Json under short property
 * names. Goal difference, points and movement status are derived from stored fields and marked
 * JsonIgnore, so they are not saved.
 */
using Newtonsoft.Json;

namespace App
{
    public class Team
    {
        public Team()
        {
        }

        public string Name { get; set; }

        public string Id { get; set; }

        public int Level { get; set; }

        [JsonProperty(PropertyName = "W")]
        public int WinCount { get; set; }

        [JsonProperty(PropertyName = "D")]
        public int DrawCount { get; set; }

        [JsonProperty(PropertyName = "L")]
        public int LoseCount { get; set; }

        public int F { get; set; }

        public int A { get; set; }

        [JsonIgnore] 
        public int GDCount
        {
            get
            {
                // With F 7 and A 3, this gives 4.
                return F - A;
            }
        }

        [JsonIgnore]
        public int PointCount
        {
            get
            {
                // A win is worth 3 points and a draw 1, so 4 wins and 2 draws give 14.
                return (WinCount*3) + DrawCount;
                    
            }
        }

        public bool IsMine { get; set; }

        [JsonProperty(PropertyName = "Gro")]
        public string Group { get; set; }

        [JsonProperty(PropertyName = "IsQ")]
        public bool IsQualified { get; set; }

        [JsonProperty(PropertyName = "IsP")]
        public bool IsPlayoff { get; set; }

        [JsonProperty(PropertyName = "IsA")]
        public bool IsAllStar { get; set; }

        /// <summary>
        /// F, A, the positions, Group and the other flags keep their values.
        /// </summary>
        public void Reset()
        {
            LoseCount = WinCount = DrawCount = 0;
            IsQualified = false;
        }

        [JsonProperty(PropertyName = "Let")]
        public string Letter { get; set; }

        [JsonProperty(PropertyName = "PP")]
        public int PrePos { get; set; }

        [JsonProperty(PropertyName = "CP")]
        public int CurPos { get; set; }

        [JsonIgnore]
        public PosEnum PosStatus
        {
            // A PrePos of 0 means there is no earlier position, so the result is Same. Otherwise a
            // larger CurPos, such as 2 to 5, counts as Down.
            get
            {
                if (PrePos == 0)
                {
                    return PosEnum.Same;
                }

                if (PrePos < CurPos)
                {
                    return PosEnum.Down;
                }

                if (PrePos > CurPos)
                {
                    return PosEnum.Up;
                }
                return PosEnum.Same;
            }
        }

        public enum PosEnum
        {
            Down,
            Up,
            Same
        }

        /// <summary>
        /// The eleven fields are joined with '+' in a fixed order that any reader of this string
        /// relies on.
        /// </summary>
        public string Copy()
        {
            return PrePos + "+" + CurPos + "+" + Name + "+" + WinCount + "+" + DrawCount + "+" + LoseCount + "+" + F + "+" + A + "+" + GDCount + "+" + PointCount + "+" + IsMine;
        }
    }
}
