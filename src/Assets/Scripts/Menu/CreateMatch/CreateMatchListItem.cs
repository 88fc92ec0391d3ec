/*
 * A selectable list row: a click raises OnSelected and plays the shared button click clip, and
 * uneven rows take their background tint from unevenColors.
 */
using UnityEngine;
using UnityEngine.UI;
using LetrzBackend;

public class CreateMatchListItem : MonoBehaviour
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Button button;
    [SerializeField]
    private bool even = true;
    [SerializeField]
    private Color[] unevenColors = new Color[1];

    public event System.Action OnSelected;

	private void Awake()
	{
		button.onClick.AddListener(HandleButtonClick);

		if(even)
        {
            SetEven();
        }
		else
        {
            SetUneven();
        }
	}

	private void HandleButtonClick()
	{
		if(OnSelected != null)
		{
			OnSelected();
		}

		// Relies on AudioListenerDontDestroy having run Awake earlier; otherwise the static clip
		// is still null.
		GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    private void SetEven()
    { }

    private void SetUneven()
    {
        background.color = unevenColors[0];
    }
}
