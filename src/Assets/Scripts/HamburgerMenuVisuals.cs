/*
 * Animates the hamburger panel and fills its player info. On enable, the background fades from 0
 * to 1 and the panel slides in from startEndPosition's x over 0.4 s; then the avatar, name, level,
 * title and experience bar are set from BackendPlayer. Closing runs both tweens in reverse and
 * deactivates the object after 0.5 s, which leaves 0.1 s for the tweens to finish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LetrzBackend;
using I2.Loc;

public class HamburgerMenuVisuals : MonoBehaviour
{
	public AvatarController avatar;
	public Text myName;
	public Text myLevel;
	public Image myExperience;
	public Text myTitle;

	public CanvasGroup Background;
	public GameObject animationPanel;
	public Transform startEndPosition;

	private Vector3 startPosition;

	#region Callbacks Register

	void Awake()
	{
		// Cached once, so every OnEnable resets the panel to this spot before MoveFrom. Otherwise
		// it would start where the closing MoveTo left it.
		startPosition = animationPanel.transform.position;
	}

	void OnEnable()
	{
		Background.alpha = 0;
		// iTween calls "onupdate" by method name, so renaming UpdateBackgroundAlpha breaks the
		// fade without any compile error.
		iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "easetype", iTween.EaseType.easeOutQuad, "time", 0.4f, "onupdate", "UpdateBackgroundAlpha"));

		animationPanel.transform.position = startPosition;
		iTween.MoveFrom(animationPanel, iTween.Hash("x", startEndPosition.position.x, "time", 0.4f, "easetype", iTween.EaseType.easeOutQuad));
		SetAvatar();
		SetName();
		SetLevelAndTitle();
	}
	#endregion

	#region Interface
	public void CloseHamburgeMenu()
	{
		StartCoroutine(ClosingAnimation());
	}

	IEnumerator ClosingAnimation()
	{
		iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "easetype", iTween.EaseType.easeInQuad, "time", 0.4f, "onupdate", "UpdateBackgroundAlpha"));
		iTween.MoveTo(animationPanel, iTween.Hash("x", startEndPosition.position.x, "time", 0.4f, "easetype", iTween.EaseType.easeInQuad));

		yield return new WaitForSeconds(0.5f);

		gameObject.SetActive(false);
	}

	void UpdateBackgroundAlpha(float a)
	{
		Background.alpha = a;
	}

	public void SetAvatar()
	{
		avatar.UserData = BackendPlayer.Instance;
	}

	public void SetName()
	{
		if (!string.IsNullOrEmpty(BackendPlayer.Instance.DisplayName))
		{
			myName.text = BackendPlayer.Instance.DisplayName;
		}
		else
		{
			myName.text = LocalizationManager.GetTranslation("ProfileMenu/Guest");
		}
	}

	public void SetLevelAndTitle()
	{
		var playerLevel = (int)BackendPlayer.Instance.Stats.Level;
		// The stored level is zero-based: a stored 0 shows as 1 and reads the title key Level1.
		myLevel.text = (playerLevel+1).ToString();

		myTitle.text = LocalizationManager.GetTranslation(string.Format("Player/Titles/Level{0}", playerLevel + 1));

		// Reset first so the bar stays empty when the settings are missing or the level is past
		// the table.
		myExperience.fillAmount = 0;

		Backend backend = Backend.Instance;
		if (backend != null && backend.Settings != null)
		{
			var levels_exp = backend.Settings.Player.LEVELS_EXPERIENCE;
			if (playerLevel < levels_exp.Length)
			{
				var maxLevelExperience = levels_exp[playerLevel];
				var currentExperience = (int)BackendPlayer.Instance.Stats.Experience;

				// For example, at level 2 with LEVELS_EXPERIENCE[2] = 500 and 250 experience, the
				// fill is 0.5. The clamp keeps it within 0–1.
				myExperience.fillAmount = Mathf.Clamp01((float)currentExperience / maxLevelExperience);
			}
		}

	}

	#endregion

}
