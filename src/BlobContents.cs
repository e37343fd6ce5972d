/*
 * Holds inspector references to a blob's on and off objects and images.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlobContents : MonoBehaviour {

	public GameObject blobOn;
	public GameObject blobOff;

	public Image blobOnImage;
	public Image blobOffImage;

}
