/*
 * Shows a Toggle's state on its Image: Alpha mode sets full alpha when on and offAlpha when off,
 * SpriteSwap shows spriteOn or spriteOff, and Toggle mode changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleButton : MonoBehaviour
{
	public enum ToggleMode
	{
		Toggle,
		SpriteSwap,
        Alpha
	}

	public Sprite spriteOn;
	public Sprite spriteOff;
	[HideInInspector]
	public Toggle toggle;
	private Image image;
	private bool _isOn;
	private Color tempColor;
	public ToggleMode toggleMode;
	public float offAlpha = 0.5f;

	void Awake()
	{
		toggle = GetComponent<Toggle>();
		image = toggle.GetComponent<Image>();
		_isOn = toggle.isOn;

		switch (toggleMode)
		{
			case ToggleMode.Toggle:
				break;
			case ToggleMode.Alpha:
				if(toggle)
				{
					toggle.onValueChanged.AddListener(isOn =>
					{
						_isOn = isOn;
						tempColor = image.color;
						tempColor.a = isOn ? 1f : offAlpha;
						image.color = tempColor;
					});
				}

				// Applies the starting state, since onValueChanged only fires on later changes;
				// off with offAlpha 0.5 gives alpha 0.5.
				tempColor = image.color;
				tempColor.a = _isOn ? 1f : offAlpha;
				image.color = tempColor;
				break;
			case ToggleMode.SpriteSwap:
				if(toggle)
				{
					toggle.onValueChanged.AddListener(isOn =>
					{
						image.sprite = isOn ? spriteOn : spriteOff;
					});
				}

				if (image)
				{
					image.sprite = _isOn ? spriteOn : spriteOff;
				}
				break;
		}
	}
}
