/*
 * Lists OS font names and creates dynamic fonts from them. Each created font is kept so that
 * UnloadAllCreatedFonts can destroy them all together.
 */
using System.Collections.Generic;
using UnityEngine;

public static class FontUtility
{
    private static List<Font> createdFonts = new List<Font>();

    public static string[] GetOSFonts()
    {
        return Font.GetOSInstalledFontNames();
    }

    public static Font CreateOSDynamicFont(string name, int size)
    {
        Font font = Font.CreateDynamicFontFromOSFont(name, size);
        createdFonts.Add(font);
        return font;
    }

    public static void UnloadAllCreatedFonts()
    {
        for (int i = 0; i < createdFonts.Count; i++)
            Object.Destroy(createdFonts[i]);
        createdFonts.Clear();
    }
}
