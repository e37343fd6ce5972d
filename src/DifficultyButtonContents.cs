/*
 * Holds the references, sprites and colors that DifficultyButtonHandler reads. It stores
 * difficultyLevel at creation, then picks the matching sprite, color and label from this set.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyButtonContents : MonoBehaviour 
{
	public Button button;
	public Text difficultyTxt;
	public DifficultyButtonHandler.DifficultyType difficultyLevel;
	
	public GameObject difficultyIcon;
	
	public GameObject speechBubble;
	
	
	//skins
	public Sprite difficultySprite_easy;
	public Sprite difficultySprite_medium;
	public Sprite difficultySprite_hard;
	public Sprite difficultySprite_severe;
	
	//colors
	public Color difficultyColor_easy;
	public Color difficultyColor_medium;
	public Color difficultyColor_hard;
	public Color difficultyColor_severe;
}
