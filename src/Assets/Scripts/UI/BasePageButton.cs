/*
 * Only holds the ButtonObject reference for a page button; it has no behaviour of its own.
 */
using UnityEngine;

public class BasePageButton : MonoBehaviour
{
	public ButtonObject buttonObject;
}
