/*
 * Only holds the Number used as the parcentage display; it has no behaviour of its own.
 */
using UnityEngine;

public class DownloadGage : MonoBehaviour
{
	public Number parcentage;
}
