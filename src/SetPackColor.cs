using UnityEngine;
using UnityEngine.UI;

// Colours this Image with the open pack's colour, at alpha
public class SetPackColor : MonoBehaviour {
	public float alpha = 1f;

	void Update () {
		Color c = GM.instance.packTheme[GM.instance.currentPack.colourId].packPrimaryCol;
		GetComponent<Image>().color = new Color(c.r, c.g, c.b, alpha);
	}
}
