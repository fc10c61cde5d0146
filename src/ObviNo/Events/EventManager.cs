/*
 * Exposes three static parameterless events, each raised by its own static method, letting any
 * code subscribe or trigger them.
 */
namespace ObviNo.Events
{
    public static class EventManager 
    {
        public delegate void GameEvent();

        public static event GameEvent OnReset;
        public static event GameEvent OnVictory;
        public static event GameEvent OnDefeat;

        public static void ResetGame()
        {
            // Skips raising when nothing has subscribed, since invoking a null event would throw.
            if(OnReset != null)
            {
                OnReset();
            }
        }

        public static void Victory()
        {
            if(OnVictory != null)
            {
                OnVictory();
            }
        }

        public static void Defeat()
        {
            if(OnDefeat != null)
            {
                OnDefeat();
            }
        }
    }
}
