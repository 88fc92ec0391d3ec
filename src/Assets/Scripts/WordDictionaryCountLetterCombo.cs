/*
 * Counts, for each ordered pair of keyboard letters, how many dictionary lines contain the first
 * letter and later the second, and writes "XY,count" lines to LetterCombos.txt in the working
 * directory. Run starts from Awake and yields a frame per pair so the UI keeps updating. RunRegex
 * computes similar counts with a regular expression and only logs them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Text.RegularExpressions;
public class WordDictionaryCountLetterCombo : MonoBehaviour {
    
	/// <summary>
	/// Resources path of the word list that is scanned.
	/// </summary>
	private static string assetPath = "English-Merriam-Webster-2-14";
    public Keyboard keyboard;

	// Use this for initialization
	void Awake () 
	{
		StartCoroutine(Run());
	}

	IEnumerator Run()
	{
		Application.runInBackground = true; // or it will kill the UI while processing the wordslist, resulting in not updating score tiles
		// Load Dictionary
        ResourceRequest requestDictionary = Resources.LoadAsync(assetPath);
		yield return requestDictionary;

		TextAsset textAsset = requestDictionary.asset as TextAsset;
		byte[] data = textAsset.bytes;


        // Creates or truncates the output file and writes the header before any counts are
        // appended.
        using (StreamWriter sw = new StreamWriter(File.Open("LetterCombos.txt", FileMode.Create)))
        {
            sw.WriteLine("LETTERCOMBINATIES:");
        }

        // The last entry of the first layout is left out of both loops; pairs with the same letter
        // twice are included and need two occurrences in a line.
        for (int i = 0; i < keyboard.layouts[0].letters.Length - 1; i++)
		{
			char letter1 = keyboard.layouts[0].letters[i].letter.ToUpper()[0];
			for (int j = 0; j < keyboard.layouts[0].letters.Length - 1; j++)
			{
				char letter2 = keyboard.layouts[0].letters[j].letter.ToUpper()[0];
				yield return new WaitForEndOfFrame();

				// Every pair rescans the whole byte buffer from the start.
				using (BinaryReader br = new BinaryReader(new MemoryStream(data)))
				{
					int counter = 0;
					int currentPosition = 0;
					int length = (int)br.BaseStream.Length;

					bool l1IsPresent = false;
					bool l2IsPresent = false;
					// Per line, the first letter must be seen before the second counts: for the
					// pair A,E, "TABLE" is counted but "EAT" is not, and a newline resets both
					// flags.
					while (currentPosition < length) {
						char nextChar = br.ReadChar ();

						if(nextChar == '\n')
						{
							if(l1IsPresent && l2IsPresent)
							{
								counter++;
							}

							l1IsPresent = false;
							l2IsPresent = false;
						}
						else if (l1IsPresent == false && nextChar == letter1)
						{
							l1IsPresent = true;
						}
                        else if (l1IsPresent == true && l2IsPresent == false && nextChar == letter2)
                        {
                            l2IsPresent = true;
                        }

						currentPosition = (int)br.BaseStream.Position;
					}

                    if(Debug.isDebugBuild)
                        Debug.Log(keyboard.layouts[0].letters[i].letter + "" + keyboard.layouts[0].letters[j].letter + "," + counter);

                    // Reopens the file in append mode for each pair, so the counts found so far
                    // stay on disk if the run stops early.
                    using (StreamWriter sw = new StreamWriter(File.Open("LetterCombos.txt", FileMode.Append)))
                    {
                        sw.WriteLine(keyboard.layouts[0].letters[i].letter + "" + keyboard.layouts[0].letters[j].letter + "," + counter);
                    }
                }
			}
		}
	}

	IEnumerator RunRegex()
	{
		// Load Dictionary
        ResourceRequest requestDictionary = Resources.LoadAsync(assetPath);
		yield return requestDictionary;

		TextAsset textAsset = requestDictionary.asset as TextAsset;
		string fileText = textAsset.text;
		int LetterCounter = 0;

		for (int i = 0; i < keyboard.layouts[0].letters.Length - 1; i++)
		{
			for (int j = 0; j < keyboard.layouts[0].letters.Length - 1; j++)
			{
				if (i != j)
				{
					yield return new WaitForEndOfFrame();

					int counter = 0;
					int total = 0;

					// For A and E this builds \w*(A+.*E+)\w*; because . stops at a newline, each
					// match stays within one line.
					string regex = "\\w*(" + keyboard.layouts [0].letters [i].letter.ToUpper () + "+.*" + keyboard.layouts [0].letters [j].letter.ToUpper () + "+)\\w*";
					foreach (Match match in Regex.Matches(fileText, regex)) {
						counter++;
						total++;

						// Yields a frame after every eleven matches so long lists do not stall a
						// frame.
						if (counter > 10) {
							yield return new WaitForEndOfFrame ();
							counter = 0;
						}
					}

					Debug.Log(keyboard.layouts[0].letters[i].letter + "" + keyboard.layouts[0].letters[j].letter + ":" + total);
				}
			}
		}

		Debug.Log(LetterCounter);
	}
}
