/*
 * Blitz-mode start-round screen that keeps the base class behaviour unchanged.
 */
using GarraliaAudioManager;
using LetrzBackend;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartRoundBlitzManager : IStartRoundGameModeManager
{

}
