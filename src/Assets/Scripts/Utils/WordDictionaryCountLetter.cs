/*
 * Counts how often each letter of the first keyboard layout appears in a dictionary text resource.
 * It writes a header and then one "LETTER,count" line per letter to LetterAmount.txt. The work
 * runs in a coroutine that yields after each second of counting so the app stays responsive.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class WordDictionaryCountLetter : MonoBehaviour
{
  public Keyboard keyboard;
  private static string assetPath = "NederlandsVanDale2017";
  
  void Awake() 
  {
    StartCoroutine(Run());
  }
  
  IEnumerator Run() 
  {
    Application.runInBackground = true;
    ResourceRequest requestDictionary= Resources.LoadAsync(assetPath);
    yield return requestDictionary;

    TextAsset textAsset = requestDictionary.asset as TextAsset;
    byte[] bytes = textAsset.bytes;

    // FileMode.Create truncates any earlier file, and the per-letter lines are appended
    // afterwards.
    using(var file_ = new StreamWriter(File.Open("LetterAmount.txt", FileMode.Create)))
    {
      file_.WriteLine("LetterAmount:");
    }

    // The letters are copied into new objects, so counting does not alter the keyboard's own
    // layout data.
    Keyboard.Letter[] keyboardLetters = System.Array.ConvertAll(keyboard.layouts[0].letters, l => new Keyboard.Letter { letter = l.letter });

    foreach(var keyboardLetter in keyboardLetters)
    {
      keyboardLetter.value = 0;
    }
    
    var stopwatch = new Stopwatch();
    stopwatch.Start();

    using (var binary = new BinaryReader(new MemoryStream(bytes)))
    {
      int pos = 0;
      int length = (int)binary.BaseStream.Length;

      while (pos < length)
      {
        // BinaryReader decodes UTF-8 by default. Each char is compared with the upper-cased first
        // char of each key, so for a key "a" only 'A' in the file counts, not 'a'.
        char currentLetter = binary.ReadChar();

        if(currentLetter != '\n')
        {
          foreach(var keyboardLetter in keyboardLetters) 
          {
            char letter = keyboardLetter.letter.ToUpper()[0];

            if(currentLetter == letter) 
            {
              keyboardLetter.value++;
              break;
            }
          }
        }

        // After more than 1000 ms of work the coroutine yields one frame and restarts the timer.
        if (stopwatch.ElapsedMilliseconds > 1000)
        {
          if(UnityEngine.Debug.isDebugBuild) 
          {
            UnityEngine.Debug.Log("1 Second");
          }
          yield return null;
          stopwatch.Reset();
          stopwatch.Start();
        }

        // The loop goes by stream position because ReadChar can consume more than one byte.
        pos = (int)binary.BaseStream.Position;
      }
    }

    foreach(var keyboardLetter in keyboardLetters) 
    {
      if(UnityEngine.Debug.isDebugBuild) 
      {
        UnityEngine.Debug.Log(keyboardLetter.letter.ToUpper() + " : "  + keyboardLetter.value );
      }
      // The file is reopened in Append mode for each letter, after the header written above.
      using(var file_ = new StreamWriter(File.Open("LetterAmount.txt", FileMode.Append)))
      {
        file_.WriteLine(keyboardLetter.letter.ToUpper() + "," + keyboardLetter.value);
      }
    }
  }
}
