/*
 * Empty class implementing IEndRoundGameModeManager that declares no members of its own.
 */
using I2.Loc;
using LetrzBackend;
using UnityEngine;
using UnityEngine.UI;

public class EndRoundBlitzManager : IEndRoundGameModeManager
{
}
