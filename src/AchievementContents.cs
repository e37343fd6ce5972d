/*
 * Holds the parts and state of one achievement shield: its ID, rank bands and value, offsets, and
 * the child objects that Scenes.buildAchievements assigns before the shield becomes a prefab.
 */
using UnityEngine;

// One achievement shield, made from AchievementHandler's shield prefab
public class AchievementContents : MonoBehaviour {
	public int AchievementID;
	public int[] rankBands;
	public int rankValue;
	public float xOffsetToCentre, yOffsetToCentre;
	public bool unseen;
	public GameObject shieldButton, returnButton;
	public GameObject halo, sparkleIcon;
	public GameObject[] starsArray;
	public GameObject rankNumberText, rankImage, iconImage, titleImage;
	public GameObject rankExplainedPanel, nextRankExplainedPanel;
	public GameObject rankExplained, nextRankExplained;
}
