/*
 * Shifts characters using a key chosen by word length. Scrambling a word of length n uses
 * keys[n-1], adds its offset to each char and appends key.character. Unscrambling takes the
 * scrambled length n+1, picks keys[(n+1)-2], drops the last char and subtracts the offset. For
 * example, "CAT" with keys[2] = {offset 1, "X"} gives "DBUX", which unscrambles back to "CAT".
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "LetrzScrambler", menuName = "LetrzScrambler", order = 0)]
public class LetrzScrambler : ScriptableObject
{
  public Key[] keys = new Key[12];
  public string delimiter = " ";

  [Serializable]
  public struct Key
  { 
	  public string character;
    public int offset;
  };

  private string res;
  
  public string Scramble(string str)
  {
    int keyIndex = str.Length;

    Key key = keys[keyIndex-1];
    return Scramble(key, str);
  }

  public string Scramble(Key key, string str)
  {
    res = string.Empty;
    foreach (var chara in str)
    {
        res += (char)(chara + key.offset);
    }
      res += key.character;

    return res;
  }

    public string Unscramble(string str)
    {
        int keyIndex = str.Length;

        Key key = keys[keyIndex - 2];
        return Unscramble(key, str);
    }

    public string Unscramble(Key key, string str)
  {
      // Remove last char
      str = str.Substring(0, str.Length - 1);

      res = string.Empty;
        foreach (var chara in str)
        {
            res = res + (char)(chara - key.offset);
        }

        return res;
  }

  public Key GetKey(string str)
  {
    // This expects a scrambled string, hence the length-2 index, the same one Unscramble uses.
    int keyIndex = str.Length;

    return keys[keyIndex - 2];
  }
}
