using LetrzBackend;
using UnityEngine;
using UnityEngine.UI;

// After a turn: the header, the round results (or waiting for the opponent) and match results screens, each saved
// switched off, and the game modes' own end screens (Blitz). Built switched off with its references set, then
// switched on, as a loaded scene wakes.
public static partial class Scenes
{
	static partial void EndRound()
	{
		GameObject scene = new GameObject("EndRound");
		scene.SetActive(false);
		// a results screen: both players, the headers, the winner's colours, continue and share
		T Results<T>(ResultsController controller) where T : WinResultsVisuals
		{
			controller.visuals = Child(controller.gameObject, "Screen", active: false);
			T screen = controller.visuals.AddComponent<T>();
			screen.controller = controller;
			screen.avatars = Resources.Load<Avatars>("Avatars");
			screen.myImage = Avatar(controller.visuals, "MyAvatar");
			screen.theirImage = Avatar(controller.visuals, "TheirAvatar");
			screen.winBaseColor = new Color(0.95f, 0.48f, 0f);
			screen.winSubColor = Color.white;
			screen.youWinBaseColoredGraphics = new Graphic[] { screen.myName };
			screen.youWinSubColoredGraphics = new Graphic[0];
			screen.otherWinBaseColoredGraphics = new Graphic[] { screen.theirName };
			screen.otherWinSubColoredGraphics = new Graphic[0];
			ButtonIn(controller.visuals, "ContinueButton", screen.Button_Continue);
			return screen;
		}

		Header(scene);

		GameObject root = Child(scene, "EndRound");
		EndRoundManager manager = root.AddComponent<EndRoundManager>();

		RoundResultsController round = Child(root, "RoundResults").AddComponent<RoundResultsController>();
		round.waitingHeaderTerm = "EndRound/Headers/Round/WaitingForOpponent";
		RoundResultsVisuals roundScreen = Results<RoundResultsVisuals>(round);
		roundScreen.myBoosters = BoosterIcons(Child(round.visuals, "MyBoosters"));
		roundScreen.otherBoosters = BoosterIcons(Child(round.visuals, "OtherBoosters"));
		ButtonIn(round.visuals, "ShareButton", roundScreen.ShareRoundResult);
		manager.roundResults = round;

		MatchResultsController match = Child(root, "MatchResults").AddComponent<MatchResultsController>();
		MatchResultsVisuals matchScreen = Results<MatchResultsVisuals>(match);
		ButtonIn(match.visuals, "ShareButton", matchScreen.ShareMatchResult);
		manager.matchResults = match;

		// the singleplayer modes' end screens
		manager.gameModeManagersContainer = Child(root, "GameModes");
		GameObject blitz = Child(manager.gameModeManagersContainer, "Blitz", active: false);
		EndRoundBlitzManager blitzManager = blitz.AddComponent<EndRoundBlitzManager>();
		blitzManager.gameMode = BackendGameModes.BlitzSingleplayer;
		EndRoundBlitzVisuals blitzVisuals = blitz.AddComponent<EndRoundBlitzVisuals>();
		blitzVisuals.avatar = Avatar(blitz, "Avatar");
		ButtonIn(blitz, "ContinueButton", blitzManager.ButtonContinue);
		ButtonIn(blitz, "ShareButton", blitzVisuals.ShareBlitzResult);

		scene.SetActive(true);
	}
}
