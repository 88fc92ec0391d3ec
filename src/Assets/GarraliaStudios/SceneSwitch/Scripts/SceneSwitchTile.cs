/*
 * Holds the Image of one transition tile, which SceneSwitchVisuals switches on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneSwitchTile : MonoBehaviour
{
    public Image image;
}
