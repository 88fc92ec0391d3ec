/*
 * Holds a reference to the letter-selection manager; Awake does nothing.
 */
using UnityEngine;

public class StartRoundSelectLettersVisuals : MonoBehaviour
{
    public StartRoundSelectLettersManager manager;

    void Awake()
    {
    }
}
