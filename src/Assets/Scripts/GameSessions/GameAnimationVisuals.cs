/*
 * Plays the round's full-screen intro and outro sequences with iTween. The intro shows both round
 * letters and a localized "Ready" header, then counts 3-2-1 on a square that turns as each number
 * changes. It then shows "Start", fades everything out and calls gameManager.OnEndIntro. The outro
 * shows "Times Up" over the square, fades the full-screen layer in, and after two seconds calls
 * gameManager.ToEndRound. Alpha and colour tweens use ValueTo with "onupdate" naming the private
 * setters by string, so those method names must stay in step with the strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameAnimationVisuals : MonoBehaviour
{
    public GameManager gameManager;

    [Header("Colors")]
	public Color green;
	public Color orange;
	public Color darkBlue;
	public Color brightBlue;
	public Color lighBlue;

	[Header("Letters")]
	public CanvasGroup backgroundLetter1;
	public CanvasGroup backgroundLetter2;
	public Text letter1Field;
	public Text letter2Field;

	[Header("CountDown")]
	public GameObject parent;
	public GameObject square;
	public Image squareImg;
	public GameObject number;
	public CanvasGroup squareCG;
	public CanvasGroup numberCG;
	public CanvasGroup fullScreenCG;
	public Text txt;
	public CanvasGroup parentCG;

	/// <summary>
	/// Small size is for text headers and large for the countdown digits; resizeTextMaxSize is set
	/// to match each time so best-fit cannot exceed it.
	/// </summary>
	int fontSizeSmall = 150;
	int fontSizeLarge = 300;

	public void StartIntroAnimation(string letter1, string letter2)
	{
		StartCoroutine(IntroAnimation(letter1, letter2));
	}

	private System.Collections.IEnumerator IntroAnimation(string letter1, string letter2)
	{
		letter1Field.text = letter1.ToUpper();
		letter2Field.text = letter2.ToUpper();

		// Starts with only the number layer showing, fully opaque, and the square hidden.
		parent.SetActive(true);
		square.SetActive(false);
		number.SetActive(true);

		squareCG.alpha = 0;
		numberCG.alpha = 1;
		fullScreenCG.alpha = 1;
		txt.fontSize = fontSizeSmall;
		txt.resizeTextMaxSize = txt.fontSize;
		txt.text = I2.Loc.LocalizationManager.GetTranslation("GameRound/Headers/Ready");

		backgroundLetter1.alpha = 0;
		backgroundLetter2.alpha = 0;

		// Each letter grows from 0.6 of its scale over 0.2 s while its alpha rises from 0 to 1 in
		// 0.1 s.
		iTween.ScaleFrom(backgroundLetter1.gameObject, iTween.Hash(
			"scale", Vector3.one * 0.6f,
			"time", 0.2f,
			"easetype", iTween.EaseType.easeOutQuad
			));

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.1f,
			"onupdate", "UpdateLetter1Alpha"));

		// The second letter appears 0.2 s after the first.
		yield return new WaitForSeconds(0.2f);

		iTween.ScaleFrom(backgroundLetter2.gameObject, iTween.Hash(
			"scale", Vector3.one * 0.6f,
			"time", 0.2f,
			"easetype", iTween.EaseType.easeOutQuad
			));

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.1f,
			"onupdate", "UpdateLetter2Alpha"));

		// "Ready" stays up 1.5 s before fading.
		yield return new WaitForSeconds(1.5f);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		if (Debug.isDebugBuild) Debug.LogWarning("Start intro animation");

		// The square starts a quarter size, turned 45°, and bounces to full size as it fades in.
		square.transform.Rotate(Vector3.forward, 45);
		square.transform.localScale = Vector3.one * 0.25f;
		square.SetActive(true);

		iTween.ScaleTo(square, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeOutBounce
			));

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateSquareAlpha"));
		
		// Fades the background music track out over 4 seconds during the countdown.
		GarraliaAudioManager.AudioManager.FadeOutTrack("BGM", 4, 0);

		yield return new WaitForSeconds(0.2f);

		txt.fontSize = fontSizeLarge;
		txt.resizeTextMaxSize = txt.fontSize;
		// Each digit fades in over 0.2 s, holds for 1 s (0.8 s for "1"), then fades while the
		// square turns; the next digit appears 0.2 s into that turn.
		txt.text = "3";

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		yield return new WaitForSeconds(1);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		// iTween RotateBy amounts are fractions of a full turn, so 0.25 is 90°. Together with the
		// earlier 45° and the later 0.375 (135°), the square completes 360°.
		iTween.RotateBy(square, iTween.Hash(
			"z", 0.25f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeInOutQuart
			));

		yield return new WaitForSeconds(0.2f);

		txt.text = "2";

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		yield return new WaitForSeconds(1);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		iTween.RotateBy(square, iTween.Hash(
			"z", 0.25f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeInOutQuart
			));

		yield return new WaitForSeconds(0.2f);

		txt.text = "1";

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		yield return new WaitForSeconds(0.8f);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		iTween.RotateBy(square, iTween.Hash(
			"z", 0.375f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeInOutQuart
			));

		yield return new WaitForSeconds(0.4f);

		// Stretches the square to double width while ColorSquare blends it from dark blue to
		// green.
		iTween.ScaleTo(square, iTween.Hash(
			"x", 2f,
			"time", 0.2f,
			"easetype", iTween.EaseType.easeInOutQuart
			));

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeInOutQuart,
			"time", 0.2f,
			"onupdate", "ColorSquare"));

		yield return new WaitForSeconds(0.2f);

		txt.text = I2.Loc.LocalizationManager.GetTranslation("GameRound/Headers/Start");

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		// The full-screen layer fades over 0.6 s while both letters shrink and fade out.
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.6f,
			"onupdate", "UpdateBGAlpha"));

		iTween.ScaleTo(backgroundLetter1.gameObject, iTween.Hash(
			"scale", Vector3.one * 0.6f,
			"time", 0.6f,
			"easetype", iTween.EaseType.easeOutQuad
			));
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.6f,
			"onupdate", "UpdateLetter1Alpha"));

		iTween.ScaleTo(backgroundLetter2.gameObject, iTween.Hash(
			"scale", Vector3.one * 0.6f,
			"time", 0.6f,
			"easetype", iTween.EaseType.easeOutQuad
			));
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.6f,
			"onupdate", "UpdateLetter2Alpha"));

		yield return new WaitForSeconds(0.4f);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1,
			"to", 0,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.4f,
			"onupdate", "UpdateNumberAlpha"));

		// Collapses the square vertically as the "Start" text fades.
		iTween.ScaleTo(square, iTween.Hash(
			"y", 0f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeInOutQuart
			));

		yield return new WaitForSeconds(0.5f);

		// Waits for the end of the frame before handing control to GameManager and hiding the
		// intro layer.
		yield return new WaitForEndOfFrame();

		gameManager.OnEndIntro();
        parent.SetActive(false);
	}

	void UpdateSquareAlpha(float a)
	{
		squareCG.alpha = a;
	}

	void UpdateNumberAlpha(float a)
	{
		numberCG.alpha = a;
	}

	void UpdateBGAlpha(float a)
	{
		fullScreenCG.alpha = a;
	}

	void UpdateParentCGAlpha(float a)
	{
		parentCG.alpha = a;
	}

	void UpdateLetter1Alpha(float a)
	{
		backgroundLetter1.alpha = a;
	}

	void UpdateLetter2Alpha(float a)
	{
		backgroundLetter2.alpha = a;
	}

	/// <summary>
	/// v runs 0 to 1: 0 gives dark blue and 1 gives green.
	/// </summary>
	void ColorSquare(float v)
	{
		squareImg.color = Color.Lerp(darkBlue, green, v);
	}

	public void StartOutroAnimation()
	{
		StartCoroutine(OutroAnimation());
	}

	private System.Collections.IEnumerator OutroAnimation()
	{
		// The full-screen layer starts transparent here and is faded to opaque later in the outro.
		fullScreenCG.alpha = 0;

		parent.SetActive(true);

		// Uses the 2:1 stretched shape the intro ended with; ScaleFrom grows it from a quarter of
		// that.
		square.transform.localScale = new Vector3(2, 1, 1);

		iTween.ScaleFrom(square, iTween.Hash(
			"scale", square.transform.localScale * 0.25f,
			"time", 0.4f,
			"easetype", iTween.EaseType.easeOutBounce
			));

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateSquareAlpha"));

		yield return new WaitForSeconds(0.2f);

		txt.fontSize = fontSizeSmall;
		txt.resizeTextMaxSize = txt.fontSize;
		txt.text = I2.Loc.LocalizationManager.GetTranslation("GameRound/Headers/TimesUp");

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.2f,
			"onupdate", "UpdateNumberAlpha"));

		yield return new WaitForSeconds(0.4f);

		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0,
			"to", 1,
			"easetype", iTween.EaseType.easeOutQuad,
			"time", 0.6f,
			"onupdate", "UpdateBGAlpha"));

		yield return new WaitForSeconds(2);

		// GameManager then saves the results and switches scenes.
		gameManager.ToEndRound();
    }
}
