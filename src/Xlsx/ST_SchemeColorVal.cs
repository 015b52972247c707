using System;

namespace JalvoRia.Xlsx
{
    /// <summary>
    /// The colours of a theme's colour scheme, by their place in the scheme.
    /// </summary>
    internal static class ST_SchemeColorVal
    {
        private static readonly string[] names = new string[] {
            "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink"
        };

        // The scheme of the default theme, used before a book's own theme is read.
        private static readonly int[] defaultColors = new int[] {
            0x000000, 0xFFFFFF, 0x1F497D, 0xEEECE1, 0x4F81BD, 0xC0504D, 0x9BBB59, 0x8064A2, 0x4BACC6, 0xF79646, 0x0000FF, 0x800080
        };

        internal static int GetIndex(string schemeColorName)
        {
            switch (schemeColorName)
            {
                case "tx1":
                    return 0;
                case "bg1":
                    return 1;
                case "tx2":
                    return 2;
                case "bg2":
                    return 3;
                default:
                    return Array.IndexOf(names, schemeColorName);
            }
        }

        internal static int GetColorFromIndex(int index)
        {
            if (index < 0 || index >= defaultColors.Length)
            {
                return 0;
            }
            return defaultColors[index];
        }
    }
}
