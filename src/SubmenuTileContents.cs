using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Holds one level tile's references; SubmenuLayout fills them and passes the component to
/// tileSelection on click.
/// </summary>
public class SubmenuTileContents : MonoBehaviour {
	public Button thisTile;
	public Text textLabel;
	public GameObject finishedIcon, normalIcon, timedIcon;
	public Image normalImage, timedImage;
	public Text timedText;
	public int levelId;
}
