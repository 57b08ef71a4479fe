/*
 * Static helpers shared by the menus: cursor visibility, a minutes:seconds formatter for
 * countdowns, and labels for the sound and music toggle buttons. Showing the cursor also unlocks
 * it, and hiding it locks it.
 */
using UnityEngine;

namespace Assets.Archery_Contest.UI.Scripts
{
    public class UiHelpers
    {
        public static void SetCursorVisible(bool cursorVisible)
        {
            // Returning early when the state already matches means repeated calls, such as Menu's
            // per-frame check, leave the lock untouched.
            if (IsCursorVisible() == cursorVisible)
            {
                return;
            }

            Screen.showCursor = cursorVisible;
            Screen.lockCursor = !cursorVisible;
        }
        
        public static bool IsCursorVisible()
        {
            return Screen.showCursor;
        }

        public static string TimeToString(float time)
        {
            // Both parts are floored and padded to two digits, so 125.7 seconds gives 2 and 5,
            // printed as 02:05. Minutes above 99 print in full.
            var remainingMinutes = (int)Mathf.Floor(time / 60f);
            var remainingSeconds = (int)Mathf.Floor(time % 60f);

            var minuteText = remainingMinutes < 10 ? "0" + remainingMinutes : remainingMinutes.ToString();
            var secondText = remainingSeconds < 10 ? "0" + remainingSeconds : remainingSeconds.ToString();

            return minuteText + ":" + secondText;
        }

        public static string GetSoundButtonText(bool isSoundEnabled)
        {
            return isSoundEnabled ? "Sound On" : "Sound Off";
        }

        public static string GetMusicButtonText(bool isMusicEnabled)
        {
            return isMusicEnabled ? "Music On" : "Music Off";
        }
    }
}
