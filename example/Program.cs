/*
 * Main hooks scene building onto scene loads, then loads Splash. It runs the engine until MainMenu
 * is the active scene, with a limit of 20000, and then for 150 more frames. Last, it prints the
 * active scene, each audio source on the BGM track and every match item found in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: Unity loads the first scene and runs frames; the game's own components do the rest.
public static class Program
{
    public static void Main()
    {
        // Hooked before the first LoadScene, so the sceneLoaded event for Splash already reaches
        // Scenes.Create.
        Scenes.Hook();
        SceneManager.LoadScene("Splash");
        EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 20000);
        EngineHost.RunFrames(150);
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        foreach (AudioSource music in GarraliaAudioManager.AudioManager.GetAudioSourcesOnTrack("BGM"))
            Console.WriteLine("Music: " + music.clip.name + (music.isPlaying ? " playing" : ""));
        MainMenuListItem[] matches = UnityEngine.Object.FindObjectsOfType<MainMenuListItem>();
        Console.WriteLine("Matches: " + matches.Length);
        foreach (MainMenuListItem match in matches)
            Console.WriteLine("  " + match.content.text + " (" + match.languageText.text + "): " + match.rightText.text);
    }
}
