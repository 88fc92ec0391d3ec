/*
 * Holds the game's icon sprites in one asset. It is loaded from Resources as "Icons" on the first
 * Instance read and cached. Icons are looked up by the enum's integer value, and GetFlagIconType
 * maps Dutch and English to their flags while any other language throws NotSupportedException.
 */
using System;
using UnityEngine;
using LetrzBackend;

public class Icons : ScriptableObject
{
    public enum IconTypes
    {
        Singleplayer,
        SingleplayerBlitz,
        Multiplayer,
        MultiplayerClassic,
        MultiplayerSelectLetters,
        FriendsAddFacebook,
        FriendsAddEmail,
        FriendsAddDisplayname,
        FlagDutch,
        FlagEnglish
    }

    private static Icons instance;
    public static Icons Instance
    {
        get
        {
            // Unity's overloaded == also makes a destroyed asset count as null, so it is loaded
            // again.
            if (instance == null)
                instance = Resources.Load<Icons>("Icons");
            return instance;
        }
    }

    // one sprite per icon type, in the order of IconTypes
    public Sprite[] icons;

    public Sprite GetIcon(IconTypes type)
    {
        // FlagEnglish is 9, so the array needs at least 10 sprites; a shorter array throws
        // IndexOutOfRangeException.
        return icons[(int)type];
    }

    public IconTypes GetFlagIconType(BackendDictionaryLanguages language)
    {
        switch (language)
        {
            case BackendDictionaryLanguages.Dutch: return IconTypes.FlagDutch;
            case BackendDictionaryLanguages.English: return IconTypes.FlagEnglish;
            default: throw new NotSupportedException(language.ToString());
        }
    }
}
