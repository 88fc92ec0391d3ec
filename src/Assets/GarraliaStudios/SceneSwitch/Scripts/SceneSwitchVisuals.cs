/*
 * Tile-by-tile screen wipe used while scenes switch. Start builds amount hidden tile clones under
 * parent. StartSwitchAnimation and EndSwitchAnimation run SwitchAnimation to turn every tile on or
 * off, and clear waitForMe once done; the caller polls that flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneSwitchVisuals : MonoBehaviour
{
    #region Variables

    public Transform parent;
    public SceneSwitchTile tileOriginal;
    List<SceneSwitchTile> tiles;

    public bool waitForMe;

    /// <summary>
    /// 45 tiles in rows of five make nine rows. The value must stay a multiple of five, or the last
    /// row indexes past the list.
    /// </summary>
    int amount = 45;
    float timePerTile = 15f; // milliseconds between two tiles

    System.Diagnostics.Stopwatch timer;

    #endregion Variables

    #region Monobehaviour methods

    /// <summary>
    /// The tiles exist only after these two frames, and the animation methods depend on them.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        timer = new System.Diagnostics.Stopwatch();
        tiles = new List<SceneSwitchTile>();

        for (int i = 0; i < amount; i++)
        {
            SceneSwitchTile g = Instantiate(tileOriginal);
            tiles.Add(g);
            g.transform.SetParent(parent);
            g.transform.localScale = Vector3.one;
            g.image.enabled = false;
        }
        parent.gameObject.SetActive(false);
    }

    #endregion Monobehaviour methods

    #region Animation

    public void StartSwitchAnimation()
    {
        waitForMe = true;
        StartCoroutine(SwitchAnimation(true));
    }

    public void EndSwitchAnimation()
    {
        waitForMe = true;
        StartCoroutine(SwitchAnimation(false));
    }

    IEnumerator SwitchAnimation(bool state)
    {
        parent.gameObject.SetActive(true);
        int total = tiles.Count;
        int row = 0;
        int column = 0;

        // Columns of the current row not yet revealed; it is refilled when a row completes.
        List<int> allowed = new List<int>() { 0, 1, 2, 3, 4 };

        timer.Reset();
        timer.Start();

        while (total > 0)
        {
            // get random index
            int random = UnityEngine.Random.Range(0, allowed.Count);
            int currentTile = allowed[random];

            // remove from allowed list
            allowed.RemoveAt(random);

            // get the index of the total list
            currentTile = (row * 5) + currentTile ;

            tiles[currentTile].image.enabled = state;

            column++;

            // reset row and column
            if (column >= 5)
            {
                row++;
                column = 0;
                allowed = new List<int>() { 0, 1, 2, 3, 4 };
            }

            // Tile k (counting from 0) waits until k*15 ms have elapsed since the start, so the
            // first shows at once and the 45th at 660 ms.
            while (timer.ElapsedMilliseconds < (amount - total) * timePerTile)
                yield return null;

            total--;
        }
        timer.Stop();

        yield return new WaitForEndOfFrame();

        waitForMe = false;

        // The parent is hidden only after the off pass, so the covered screen stays up between the
        // start and end animations.
        if (!state)
        {
            parent.gameObject.SetActive(false);
        }
    }

    #endregion Animation
}
