/*
 * Holds inspector-set references to one main menu list entry's avatar, buttons, texts, flag, mode
 * icon, images and random-opponent container, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuListItem : MonoBehaviour
{

	public AvatarController avatar;
	public Button rightButton;
	public Button deleteButton;
	public Text rightText;
	public Text content;
	public Text languageText;
	public Image languageFlag;
	public Image gameModeIcon;
	[Header("Images")]
	public Image pri;
	public Image over;
	public Image sec;
	[Header("Random")]
	public GameObject randomOpponentContainer;
}
