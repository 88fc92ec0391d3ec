/*
 * Plays the effect for a submitted word. On each non-double submission it restarts a coroutine
 * that centers the score label over the word's tiles in wfv.letters and sizes both particle
 * emitters to half the word's width. After one frame it turns on the gold particles for words at
 * least WordManager.BOARDLENGTH long, or the blue ones otherwise. It then pops and fades in the
 * score, holds it, fades it out, and hides it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WordfieldParticleVisuals : MonoBehaviour
{
    public WordfieldVisuals wfv;

    [Header("Particles")]
    public GameObject particleBlue;
    public GameObject particleGold;
    public ParticleSystem particleSystemBlue;
    public ParticleSystem particleSystemGold;
    Coroutine playAnimation;

    [Header("Score")]
    public GameObject scoreObject;
    public Transform scoreAnchor;
    public Text scoreValue;
    public CanvasGroup scoreCG;

    Vector3 start;
    Vector3 end;
    Vector3 middle;
    float width;

    /// <summary>
    /// Shape modules are struct views that write through to their particle systems, so these copies
    /// cached in Awake can still set the radius later.
    /// </summary>
    ParticleSystem.ShapeModule shapeBlue;
    ParticleSystem.ShapeModule shapeGold;

    void Awake()
    {
        GameManager.OnSubmitWord += OnSubmitWord;
        scoreObject.SetActive(false);
        particleBlue.SetActive(false);
        shapeBlue = particleSystemBlue.shape;
        shapeGold = particleSystemGold.shape;
    }

    private void OnDestroy()
    {
        GameManager.OnSubmitWord -= OnSubmitWord;
    }


    void OnSubmitWord(int startIndex, int length, int scoreWord, int scoreTotal, bool doubleWord)
    {
        // The label text is set even for double-word submissions, which start no animation.
        scoreValue.text = scoreWord.ToString();

        if (!doubleWord)
        {
            // A new word stops the previous sequence partway; the restarted coroutine resets the
            // alpha and particles itself.
            if (playAnimation != null)
                StopCoroutine(playAnimation);

            playAnimation = StartCoroutine(SubmitWordParticles(startIndex, length));
        }
    }
    IEnumerator SubmitWordParticles(int startIndex, int length)
    {
        start = wfv.letters[startIndex].transform.position;
        // The last tile is startIndex + length - 1; for example, start 2 and length 4 span tiles 2
        // to 5.
        end = wfv.letters[startIndex + length - 1].transform.position;
        middle = (start + end) / 2;
        scoreAnchor.position = middle;

        // The width is measured along x only. A radius of half the width makes the emission reach
        // from the first tile's center to the last's; for example, a width of 300 gives a radius
        // of 150.
        width = end.x - start.x;

        scoreCG.alpha = 0;
        // New seeds for each word make the particle pattern differ every time.
        particleSystemBlue.randomSeed = (uint)Random.Range(0, 100000);
        particleSystemGold.randomSeed = (uint)Random.Range(0, 100000);
        shapeBlue.radius = width / 2;
        shapeGold.radius = width / 2;

        particleBlue.SetActive(false);
        particleGold.SetActive(false);

        // Both particle objects stay off for one frame before one of them is turned back on, so
        // the effect starts anew for each word.
        yield return null;

        if (length >= WordManager.BOARDLENGTH)
            particleGold.SetActive(true);
        else
            particleBlue.SetActive(true);

        scoreObject.SetActive(true);

        // ScaleFrom starts the label at a quarter of its current scale and bounces it back over
        // 0.4 s.
        iTween.ScaleFrom(scoreObject, iTween.Hash("scale", scoreObject.transform.localScale * 0.25F, "time", 0.4F, "easetype", iTween.EaseType.easeOutBounce));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "easetype", iTween.EaseType.easeOutQuad, "time", 0.2F, "onupdate", nameof(UpdateScoreAlpha)));

        yield return new WaitForSeconds(1.5F);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "easetype", iTween.EaseType.easeOutQuad, "time", 0.2F, "onupdate", nameof(UpdateScoreAlpha)));

        // The 0.4 s wait outlasts the 0.2 s fade-out, so the label is fully transparent before it
        // is deactivated.
        yield return new WaitForSeconds(0.4F);

        scoreObject.SetActive(false);
    }

    void UpdateScoreAlpha(float a)
    {
        scoreCG.alpha = a;
    }
}
