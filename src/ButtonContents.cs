/*
 * Holds the Inspector-assigned parts of one pack button. MenuHandler.packUnlock swaps buyButtonGO
 * for playButtonGO and restyles the DifficultyButtonContents it finds among this object's
 * children.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonContents : MonoBehaviour {
	/// <summary>
	/// Shown while the pack still has to be bought. packUnlock deactivates it in the same step that
	/// activates playButtonGO.
	/// </summary>
	public GameObject buyButtonGO;
	public GameObject playButtonGO;
	public GameObject soonButtonGO;
	public Text playNameLabel;
	public Text playDetailsLabel;
	public Text playGridLabel;
	
	public Text buyNameLabel;
	public Text buyNumLevelsLabel;
	public Text buyGridLabel;
	public Text buyDetailsLabel;
	public Image keyIcon;
	public GameObject completedIcon;
	public GameObject swatchColorGO;
	//solid
	public GameObject solid_difficultyIcon_easy;
	public GameObject solid_difficultyIcon_medium;
	public GameObject solid_difficultyIcon_hard;
	public GameObject solid_difficultyIcon_insane;
	//fade
	public GameObject faded_difficultyIcon_easy;
	public GameObject faded_difficultyIcon_medium;
	public GameObject faded_difficultyIcon_hard;
	public GameObject faded_difficultyIcon_insane;
	
}
