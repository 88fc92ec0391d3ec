/*
 * Drives match creation through popups: a game mode list sends the singleplayer pick through a
 * dictionary language popup and then a backend game-creation call, while multiplayer picks go
 * straight to a scene switch. Creating a singleplayer game keeps a loading popup up while the
 * backend works. On success it stores the returned game in persistent data before running the
 * caller's callback; on error it shows a localized error popup.
 */
using System.Collections;
using System.Collections.Generic;
using LetrzBackend;
using UnityEngine;

public class CreateMatchUtility
{

  private static System.Action onSelected;
  private static System.Action onCancelled;
  private static System.Action onFailed;

  /// <summary>
  /// Builds one button per value of the language enum, each with that language's flag icon. Picking
  /// a button passes its language to onSelected, and Cancel runs onCancelled.
  /// </summary>
  public static void ShowDictionaryLanguageSelection(System.Action<BackendDictionaryLanguages> onSelected, System.Action onCancelled = null)
  {
    IEnumerable<BackendDictionaryLanguages> dictLangs = EnumUtil.GetValues<BackendDictionaryLanguages>();
    List<PopupScrollButton> languageButtons = new List<PopupScrollButton>();
    foreach (BackendDictionaryLanguages dictLang in dictLangs)
    {
      Icons.IconTypes iconType = Icons.Instance.GetFlagIconType(dictLang);
      // Here onSelected is the method parameter, not the static field of the same name. Each
      // lambda captures its own loop variable, so every button reports its own language.
      languageButtons.Add(new PopupScrollButton(dictLang.ToLocalizedString(), iconType, () => onSelected?.Invoke(dictLang)));
    }
    PopupManager.instance.CreateScrollPopup(I2.Loc.LocalizationManager.GetTranslation("CreateMatch/LanguageSelection/Header"), null, languageButtons.ToArray(), PopupManager.PopupStyle.horizontalButtons,
      I2.Loc.LocalizationManager.GetTranslation("Buttons/Cancel"), null, onCancelled, null);
  }

  /// <summary>
  /// Items are listed in this order: a singleplayer header and its Blitz button, then a multiplayer
  /// header with the Classic and Select Letters buttons.
  /// </summary>
  public static void ShowGameModesSelection()
  {
    string locKeyBase = "CreateMatch/GameModeSelection";

    string header = I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Header");
    string body = I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Body");

    List<PopupScrollItem> popupItems = new List<PopupScrollItem>();

    popupItems.Add(new PopupScrollHeader(I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Singleplayer/Header"), Icons.IconTypes.Singleplayer));

    popupItems.Add(new PopupScrollButton(I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Singleplayer/Buttons/SingleplayerBlitz"), Icons.IconTypes.SingleplayerBlitz, () =>
    {
      SingleplayerSelected(BackendGameModes.BlitzSingleplayer);
    }));

    popupItems.Add(new PopupScrollHeader(I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Multiplayer/Header"), Icons.IconTypes.Multiplayer));

    popupItems.Add(new PopupScrollButton(I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Multiplayer/Buttons/MultiplayerClassic"), Icons.IconTypes.MultiplayerClassic, () =>
    {
      MultiplayerSelected(BackendGameModes.ClassicMultiplayer);
    }));

    popupItems.Add(new PopupScrollButton(I2.Loc.LocalizationManager.GetTranslation($"{locKeyBase}/Multiplayer/Buttons/MultiplayerSelectLetters"), Icons.IconTypes.MultiplayerSelectLetters, () =>
    {
      MultiplayerSelected(BackendGameModes.SelectLettersMultiplayer);
    }));

    PopupManager.instance.CreateScrollPopup(header, body, popupItems.ToArray(), PopupManager.PopupStyle.horizontalButtons, I2.Loc.LocalizationManager.GetTranslation("Buttons/Cancel"));
  }

  /// <summary>
  /// Chains two steps: ask for a language, then create the game. Only a backend success switches to
  /// the StartRound scene with the mode; cancelling or an error leaves the current scene in place.
  /// </summary>
  private static void SingleplayerSelected(BackendGameModes gameMode)
  {
    ShowDictionaryLanguageSelection((dictLang) =>
    {
      CreateSingleplayerGame(gameMode, dictLang, () =>
      {
        SceneSwitchManager.instance.SceneSwitch("StartRound", gameMode, true);
      }, null);
    }, null);
  }

  /// <summary>
  /// No game is created here; the CreateMatch scene receives the mode instead.
  /// </summary>
  private static void MultiplayerSelected(BackendGameModes gameMode)
  {
    SceneSwitchManager.instance.SceneSwitch("CreateMatch", gameMode, true);
  }

  public static void CreateSingleplayerGame(BackendGameModes gameMode, BackendDictionaryLanguages dictionaryLanguage, System.Action onSuccess = null, System.Action onFailed = null)
  {
    // Throws before any popup opens, so a rejected multiplayer mode leaves no loading popup on
    // screen.
    if (gameMode.IsSingleplayer() == false)
    {
      throw new System.NotSupportedException($"{nameof(CreateSingleplayerGame)}: {gameMode}");
    }

    // Both callbacks below destroy this popup first, whichever way the call ends.
    PopupManager.instance.CreateLoadingPopup();

    LetrzBackend.BackendPlayer.CreateSingleplayerGameParameters parameters = new LetrzBackend.BackendPlayer.CreateSingleplayerGameParameters();
    parameters.GameMode = gameMode;
    parameters.DictionaryLanguage = dictionaryLanguage;

    BackendPlayer.Instance.CreateSingleplayerGame(parameters,
    (game) =>
    {
      PopupManager.instance.DestroyLoadingPopup();

      // Stored before onSuccess runs, so code it triggers, such as the StartRound switch, can read
      // the new game.
      LetrzPersistentData.Instance.SingleplayerGame = game;

      onSuccess?.Invoke();
    },
    (error) =>
    {
      PopupManager.instance.DestroyLoadingPopup();

      // The title and text are looked up under this key prefix; the Continue button then runs
      // onFailed if one was given.
      error.GetLocalizedMessage("CreateMatch/CreateSingleplayerGame/Errors/", out string errorTitle, out string errorText);

      string continueText = I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue");
      PopupManager.instance.CreateStandardPopup(errorTitle, errorText, PopupManager.PopupStyle.horizontalButtons, continueText, null, onFailed);
    });
  }
}
