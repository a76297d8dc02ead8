/*
 * Declares game-wide events as public static delegate fields: listeners attach with += and detach
 * with -=, and any code raises an event by invoking its field. Every field starts as an empty
 * anonymous method, so invoking one never meets null, even after all listeners unsubscribe.
 */
using System;

namespace App
{
    /// <summary>
    /// Game-wide events. Each starts with an empty handler, so raising one with no listener does
    /// nothing.
    /// </summary>
    public static class EventManager
    {
        public static Action BackToHome = delegate { };
        public static Action SaveGame = delegate { };
        public static Action DeleteSaveGame = delegate { };
        public static Action SelectEditMode = delegate { };
        public static Action SelectLeague = delegate { };
        public static Action UnloadPopup = delegate { };
        public static Action Resume = delegate { };
        public static Action ChangeMusicVol = delegate { };
        public static Action ChangeSFXVol = delegate { };
        /// <summary>
        /// Both coin events carry the amount as a positive int. ProfileManager listens to them
        /// while it is enabled.
        /// </summary>
        public static Action<int> IncreaseCoin = delegate { };
        public static Action<int> DecreaseCoin = delegate { };

        public static class CanvasEvent
        {
            public static Action Lock = delegate { };
            public static Action Unlock = delegate { };
        }

        /// <summary>
        /// The nested classes keep same-named events apart, such as the two CompleteLeague fields
        /// with different signatures.
        /// </summary>
        public static class SGK
        {
            public static Action FailedToAdvanceStage = delegate { };
            public static Action QualifiedToAdvanceStage = delegate { };
            public static Action CompleteLeague = delegate { };
        }

        public static class SRR
        {
            /// <summary>
            /// Raised with the user's final position.
            /// </summary>
            public static Action<int> CompleteLeague = delegate { };
        }
    }
}
