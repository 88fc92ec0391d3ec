/*
 * Builds an encrypted copy of a word list from the Inspector context menu. The text asset is split
 * on newlines, and each line is upper-cased and trimmed. Lines that end up empty or longer than
 * maxWordLengthIncluding are dropped, and the rest are passed through the scrambler. The result
 * can be shuffled, and is then written as one delimiter-joined file under Assets/ plus
 * relativeFilePath. Each phase logs how long it took, and the asset reference is cleared
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

public class EncryptWordList : MonoBehaviour {

  public TextAsset textAsset; //Drag your text file into this
  public LetrzScrambler scrambler; // The encryptor

  public bool shuffleWordList = false;
  public string relativeFilePath = "Resources/";
  public int maxWordLengthIncluding = 12;

  [ContextMenu("Encrypt now")]
  public void Encrypt()
  {
    if (!textAsset)
    {
        UnityEngine.Debug.LogError("No text asset found");
        return;
    }
    if (!scrambler)
    {
        UnityEngine.Debug.LogError("No scrambler found");
        return;
    }

      Stopwatch stopwatch = new Stopwatch();
      stopwatch.Start();
      UnityEngine.Debug.Log("Encrypt asset start");
    List<String> words = new List<String>(textAsset.text.Split('\n'));
        stopwatch.Stop();
        UnityEngine.Debug.Log("Word list split, ms taken: " + stopwatch.ElapsedMilliseconds);
        stopwatch = new Stopwatch();
        stopwatch.Start();
        List<String> encryptedWords = new List<String>();
    foreach (var item in words)
    {
        string cleanItem = item.ToUpper().Trim();
        // The upper bound also protects the scrambler, which indexes keys[length-1]. With the
        // default cap of 12 and a 12-key array, every kept word has a key.
        if (cleanItem.Length > 0 && cleanItem.Length <= maxWordLengthIncluding)
        {
            encryptedWords.Add(scrambler.Scramble(cleanItem));
        }
    }
   
        stopwatch.Stop();
        UnityEngine.Debug.Log("Word list encryption finished, ms taken: " + stopwatch.ElapsedMilliseconds);
    if (shuffleWordList)
    {
        stopwatch = new Stopwatch();
        stopwatch.Start();
        for (int i = 0; i< encryptedWords.Count; i++)
        {
            // Range with int arguments excludes the maximum, so ran is a valid index from 0 to
            // Count-1. Every position i is swapped with a random position anywhere in the list.
            int ran = UnityEngine.Random.Range(0, encryptedWords.Count);

            //3 point swap
            string t = encryptedWords[ran];
            encryptedWords[ran] = encryptedWords[i];
            encryptedWords[i] = t;
        }
            stopwatch.Stop();
            UnityEngine.Debug.Log("Word list shuffled finished, ms taken: " + stopwatch.ElapsedMilliseconds);
    }
 
    // For example, a name of "WordList-NL" with the default relativeFilePath gives
    // "Assets/Resources/WordList-encrypted-NL.txt". A name with no '-' gets "-encrypted" appended
    // at its end.
    string filename = string.Format("Assets/" + relativeFilePath + "{0}.txt", textAsset.name.Insert(textAsset.name.Split('-')[0].Length, "-encrypted")); // WordList-NL -> WordList-encrypted-NL
      
      try
      {
            Directory.CreateDirectory("Assets/" + relativeFilePath);
            // The StreamWriter below opens the path for writing from the start, so any earlier
            // content of an existing file is replaced.
            if (!File.Exists(filename))
          {
              FileStream fileStream = File.Create(filename);
              fileStream.Close();
          }
          

            using (StreamWriter writer = new StreamWriter(filename))
          {
              for (int i = 0; i< encryptedWords.Count; i++)
              {

                writer.Write(encryptedWords[i]);
                  // The delimiter goes only between words, so the file has no trailing delimiter.
                  // An empty list writes an empty file.
                  if(i < encryptedWords.Count-1)
                  {
                    writer.Write(scrambler.delimiter);
                  }

              }
          }
      }
      catch (Exception e)
      {
          UnityEngine.Debug.LogError(e);
      }

      UnityEngine.Debug.Log("Created or overwriten file at: " + relativeFilePath);

        // The asset must be assigned again before the next run, because the null check at the top
        // stops a second encrypt.
        textAsset = null;
  }

}
