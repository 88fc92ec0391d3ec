using UnityEngine;
using UnityEngine.UI;

public class ClockVisuals : MonoBehaviour
{
    public Text clock;
    public Image clockBG;

    Coroutine fs = null;

    public void UpdateClockVisuals(float secondsRemaining)
    {
        if (secondsRemaining <= 0)
        {
            ClearClock();
            return;
        }
        int s = (int)secondsRemaining;
        int m = s / 60;
        int sm = s % 60;
        clock.text = string.Format("{0:0}:{1:00}", m, sm);
    }

    public void ClearClock()
    {
        if(fs != null)
			StopCoroutine(fs);
		clockBG.color = Color.white;
		clock.text = "0:00";
    }

	public void StartFinalSeconds()
	{
		fs = StartCoroutine(FinalSeconds());
	}

	public void StopFinalSeconds()
	{
		if (fs != null)
			StopCoroutine(fs);
		clockBG.color = Color.white;
		fs = null;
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
