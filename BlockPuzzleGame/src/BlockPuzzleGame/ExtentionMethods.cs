using UnityEngine;

namespace BlockPuzzleGame
{
    /// <summary>
    /// Класс добавляет нужные доп. параметры к существующим классам.
    /// </summary>
    public static class ExtentionMethods
    {
        /// <summary>
        /// Returns false and does nothing when no WindowTransition is attached.
        /// </summary>
        public static bool OnWindowLoad(this GameObject target)
        {
            var win = target.GetComponent<WindowTransition>();
            if (win != null)
            {
                win.OnWindowAdded();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Closing counterpart of OnWindowLoad, also false when no WindowTransition is attached.
        /// </summary>
        public static bool OnWindowRemove(this GameObject target)
        {
            var win = target.GetComponent<WindowTransition>();
            if (win != null)
            {
                win.OnWindowRemove();
                return true;
            }

            return false;
        }

        public static int TryParseInt(this string text, int defaultValue)
        {
            int result;
            return int.TryParse(text, out result) ? result : defaultValue;
        }
    }
}
