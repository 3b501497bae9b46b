/*
 * Fades in the splash images once Launch records the start time, and offers a button that opens a
 * store page and quits. Alpha eases toward 1 with the elapsed seconds as the lerp factor. After
 * one second, alpha is set to 1 and the start menu panel is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExitSplashBehaviour : MonoBehaviour
{
	private bool isShowing;
	private float showedTS;

	public void FixedUpdate()
	{
		if (isShowing)
		{
			if (Time.time - showedTS < 1.0f)
			{
				foreach(Image img in GetComponentsInChildren<Image>())
				{
					Color color = img.color;
					color.a = 1.0f;
					img.color = Color.Lerp(img.color, color, Time.time - showedTS);
				}
			}
			else
			{
				foreach(Image img in GetComponentsInChildren<Image>())
				{
					Color color = img.color;
					color.a = 1.0f;
					img.color = color;

					MainMenu.Instance.StartMenuPanel.SetActive(false);
				}
			}
		}
	}

	public void GoToSteam()
	{
		Application.OpenURL("http://store.steampowered.com/app/375550"); 
		Application.Quit();
	}

	public void Launch()
	{
		isShowing = true;
		showedTS = Time.time;
	}
}
