/*
 * Localization helpers built on SmartLocalization's LanguageManager: text lookups fall back to the
 * key, and voice audio uses only Russian or English folders.
 */
using System;
using SmartLocalization;
using UnityEngine;

public static class LangLibrary
{
    public static string GetText(string key)
    {
        var text = LanguageManager.Instance.GetTextValue(key);
        // A missing or empty translation returns the key itself, so untranslated text shows up as
        // its key.
        return text == null || text == string.Empty ? key : text;
    }

    public static AudioClip GetTutorial(string name)
    {
        return SoundManager.Instance.GetClip(string.Format("Audio/Tutorial/{0}/{1}", GetVoiceLanguage(), name));
    }

    public static string GetPassionText(Faction faction, int who = -1)
    {
        if (who < 0)
            who = Help.Random.Next(5);

        // With who 3 the key is "Passion." plus the faction's KeyName plus "3"; that text is then
        // inserted into the "Passion.Text" template.
        var key = string.Format("Passion.{0}{1}", faction.KeyName, who);
        return string.Format(GetText("Passion.Text"), GetText(key));
    }

    public static string GetNumeral(int num, string key)
    {
        if (Alpha.Player.RealPlayer.Language == "ru")
        {
            // Russian plural rules: 10–20 in the last two digits always give Many (12, 112);
            // otherwise a last digit of 1 gives One (21), 2–4 gives Few (23), and the rest give
            // Many (25).
            if (num % 100 >= 10 && num % 100 <= 20)
                return GetText(key + "Many");
            
            var numLast = num % 10;

            if (numLast == 1)
                return GetText(key + "One");
            
            if (numLast > 1 && numLast < 5)
                return GetText(key + "Few");
            
            return GetText(key + "Many");
        }

        // Every other language has only One, for exactly 1, and Many for everything else,
        // including 0.
        if (num == 1)
            return GetText(key + "One");

        return GetText(key + "Many");
    }

    public static string GetVoiceLanguage()
    {
        var key = Alpha.Player.RealPlayer.Language;

        if (key != "ru")
            key = "en";

        return key;
    }
}
