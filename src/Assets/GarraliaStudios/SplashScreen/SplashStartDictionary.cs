/*
 * Starts loading the word dictionary during the splash. It uses the saved WORDLIST_LANGUAGE_CODE
 * id, or, when that is missing (-1), derives an id from the UI language code; the derived id is
 * not saved here.
 */
using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class SplashStartDictionary : MonoBehaviour
{ 
    private void Start()
    {
        int languageID = PlayerPrefs.GetInt("WORDLIST_LANGUAGE_CODE",-1);
        if (languageID < 0)
        {
            var languageCode = LocalizationManager.CurrentLanguageCode;
            try
            {
                // For example, 'nl-NL' gives Dutch and 'de' gives English; a code shorter than two
                // characters throws and falls back to Dutch.
                languageCode = languageCode.Substring(0, 2);
                switch (languageCode)
                {
                    case "nl": languageID = (int)BackendDictionaryLanguages.Dutch; break;
                    case "en": languageID = (int)BackendDictionaryLanguages.English; break;
                    default: languageID = (int)BackendDictionaryLanguages.English; break;
                }
            }
            catch
            {
                languageID = (int)BackendDictionaryLanguages.Dutch;
            }
        }

        WordDictionaryData.StartLoadingDictionary((BackendDictionaryLanguages)languageID);
    }
}
