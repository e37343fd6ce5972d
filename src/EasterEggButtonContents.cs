/*
 * Holds the references EasterEggHandler wires: the claim button and the two knot images.
 */
using UnityEngine;
using UnityEngine.UI;

public class EasterEggButtonContents : MonoBehaviour {
	public Button button;
	public GameObject knotImage;
	public GameObject firstTimeKnotImage;
	public Image sparkleImage;
}
