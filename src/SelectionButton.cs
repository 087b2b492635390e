/*
 * Component with no logic, only public references to a button's label, enabled and disabled icon
 * sprites, and NewIcon object.
 */
using UnityEngine;

public class SelectionButton : MonoBehaviour
{
	public UILabel Title;
	public UI2DSprite IconEnabled;
	public UI2DSprite IconDisabled;
	public GameObject NewIcon;
}
