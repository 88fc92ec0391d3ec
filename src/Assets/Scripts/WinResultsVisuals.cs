/*
 * Adds winner display to the results screens: two winner containers, a reward label, and
 * recoloring of each side's graphics. Subclasses call DisableWinnerVisuals first. They then call
 * SetMeAsWinner or SetOtherAsWinner, which turns on that side's container and paints its graphics
 * with the win colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class WinResultsVisuals : ResultsVisuals
{
    [Header("Win")]
    public GameObject youWinContainer;

    public GameObject otherWinContainer;

    public GameObject winRewardsContainer;
    public Text winRewardsText;

    [Space(8)]
    public Color winBaseColor;

    public Color winSubColor;

    [Space(8)]
    public UnityEngine.UI.Graphic[] youWinBaseColoredGraphics;

    public UnityEngine.UI.Graphic[] youWinSubColoredGraphics;

    [Space(8)]
    public UnityEngine.UI.Graphic[] otherWinBaseColoredGraphics;

    public UnityEngine.UI.Graphic[] otherWinSubColoredGraphics;
    [Space(8)]
    public Canvas thisCanvas;
    public RectTransform screenshotArea;
    public ScrollRect scrollArea;

    protected void DisableWinnerVisuals()
    {
        youWinContainer.SetActive(false);
        otherWinContainer.SetActive(false);
        winRewardsContainer.SetActive(false);
    }

    /// <summary>
    /// ContextMenu runs only parameterless methods, so this wrapper lets the editor call
    /// SetMeAsWinner with no reward.
    /// </summary>
    [ContextMenu("Me")]
    protected void SetMeAsWinnerA()
    {
        SetMeAsWinner();
    }

    protected void SetMeAsWinner(int rewards = 0)
    {
        youWinContainer.SetActive(true);

        // The reward label is shown only for a positive amount, e.g. 50 gives "+50"; with 0, the
        // container stays as DisableWinnerVisuals left it.
        if (rewards > 0)
        {
            winRewardsText.text = "+" + rewards;
            winRewardsContainer.SetActive(true);
        }

        ColorMeAsWinner();
    }

    [ContextMenu("Other")]
    protected void SetOtherAsWinner()
    {
        otherWinContainer.SetActive(true);
        ColorOtherAsWinner();
    }


    protected void ColorOtherAsWinner()
    {
        ColorWinner(otherWinBaseColoredGraphics, otherWinSubColoredGraphics);
    }

    protected void ColorMeAsWinner()
    {
        ColorWinner(youWinBaseColoredGraphics, youWinSubColoredGraphics);
    }

    /// <summary>
    /// Each base graphic gets winBaseColor and each sub graphic gets winSubColor; empty arrays
    /// change nothing.
    /// </summary>
    void ColorWinner(Graphic[] baseColored, Graphic[] subColored)
    {
        for (int i = 0; i < baseColored.Length; i++)
        {
            baseColored[i].color = winBaseColor;
        }

        for (int i = 0; i < subColored.Length; i++)
        {
            subColored[i].color = winSubColor;
        }
    }




}
