/*
 * Copies the public color onto this object's UIWidget every frame, when one exists.
 */
using UnityEngine;
using UnityEngine.UI;


public class ColorSwitcher : MonoBehaviour
{
	public Color color;

	void Start()
	{
		_widget = gameObject.GetComponent<UIWidget>();
	}

	UIWidget _widget;

	void Update()
	{
		if (_widget != null)
			_widget.color = color;
	}
}
