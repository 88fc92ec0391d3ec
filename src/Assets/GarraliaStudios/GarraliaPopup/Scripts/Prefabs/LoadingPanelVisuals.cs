/*
 * Spins a loading icon while its panel shows; stopping or closing destroys the whole object, which
 * also ends the endless coroutine.
 */
using UnityEngine;
using System.Collections;

public class LoadingPanelVisuals : MonoBehaviour
{

  [Header("Loading Panel")]
  public GameObject loadingPanel;
  public Transform loadingIcon;

  public void CloseLoading()
  {
    Destroy(gameObject);
  }

  public void StartLoading()
  {
    StartCoroutine(LoadingPanelAnimation());
  }

  public void StopLoading()
  {
    CloseLoading();
  }

  IEnumerator LoadingPanelAnimation()
  {
    loadingPanel.SetActive(true);
    while (true)
    {
      // Ten 36-degree steps, 0.07 s apart, make one full turn every 0.7 s.
      loadingIcon.Rotate(Vector3.forward, -36);
      yield return new WaitForSeconds(0.07f);
    }
  }
}
