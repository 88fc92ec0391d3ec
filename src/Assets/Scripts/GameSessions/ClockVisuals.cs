/*
 * Shows the remaining round time as m:ss. While final-seconds mode runs, it also blinks the clock
 * background red and white every half second. ClearClock and StopFinalSeconds both stop the blink
 * and reset the background to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClockVisuals : MonoBehaviour
{
    public Text clock;
    public Image clockBG;

    Coroutine finalSecondsRoutine = null;

    public void UpdateClockVisuals(float secondsRemaining)
    {
        // Zero or negative time shows 0:00 and stops any blinking instead of formatting.
        if (secondsRemaining <= 0)
        {
            ClearClock();
            return;
        }
        // Truncates fractions: 75.9 seconds becomes 75, shown as "1:15".
        int s = (int)secondsRemaining;
        int m = s / 60;
        int sm = s % 60;
        clock.text = string.Format("{0:0}:{1:00}", m, sm);
    }

    public void ClearClock()
    {
        if(finalSecondsRoutine != null)
			StopCoroutine(finalSecondsRoutine);
		clockBG.color = Color.white;
		clock.text = "0:00";
    }

	public void StartFinalSeconds()
	{
		finalSecondsRoutine = StartCoroutine(FinalSeconds());
	}

	public void StopFinalSeconds()
	{
		if (finalSecondsRoutine != null)
			StopCoroutine(finalSecondsRoutine);
		clockBG.color = Color.white;
		finalSecondsRoutine = null;
	}

	System.Collections.IEnumerator FinalSeconds()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			clockBG.color = Color.red;
			yield return new WaitForSeconds(0.5f);
			clockBG.color = Color.white;
		}
	}
}
