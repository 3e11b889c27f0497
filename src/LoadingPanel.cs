/*
 * Save or load overlay: enabling it plays a punch-scale on the icon, and Setting picks the save or
 * load sprite and sets the message.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour {

	public Image Icon;
	public Text loadingText;
	public Button CloseButton;

	public Sprite SaveIcon;
	public Sprite LoadIcon;

	private void OnEnable()
	{
		iTween.PunchScale(Icon.gameObject, new Vector3(1.1f, 1.1f, 1.1f), 5);
	}

	public void Setting(bool isSave, string text)
	{
		if (isSave)
		{
			Icon.sprite = SaveIcon;
		}
		else
		{
			Icon.sprite = LoadIcon;
		}

		loadingText.text = text;
	}
}
