/*
 * Builds and styles difficulty badges. createDifficultyButton instantiates the prefab, stores the
 * level on its DifficultyButtonContents, pins the badge to the parent's top-right corner, wires a
 * click that reveals the speech bubble, and then calls setDifficultyColor. MenuHandler.packUnlock
 * also calls setDifficultyColor on its own to redraw an existing badge solid.
 */
using UnityEngine;
using UnityEngine.UI;

public class DifficultyButtonHandler : MonoBehaviour 
{
	public GameObject buttonPrefab;
	/// <summary>
	/// Numbering starts at 1, so an int from 1 to 4 casts directly to Easy through Severe.
	/// MenuHandler casts averageDifficulty to this enum to print its name.
	/// </summary>
	public enum DifficultyType
	{
		Easy=1,
		Medium,
		Hard,
		Severe,
	};
	
	public void createDifficultyButton( int difficultyLevel, bool drawSolid, Transform parentObj)
	{
		//create instance of button
		GameObject go = Instantiate(buttonPrefab);
		go.name = ( "difficultyButton_level_"+ difficultyLevel.ToString() );
		
		//assign enum value difficulylevel
		DifficultyButtonContents dbc = go.GetComponent<DifficultyButtonContents>();
		// There is no range check. Any other int, such as 0, matches no branch in
		// setDifficultyColor, so the label stays "????" and the bubble stays white.
		dbc.difficultyLevel = ( DifficultyType )difficultyLevel;
		
		
		//parent
		go.transform.SetParent(parentObj, false);
		
		//set transform
		RectTransform rect = go.GetComponent<RectTransform>();
		// Anchors and pivot at (1,1) with a zero offset put the badge's top-right corner on the
		// parent's top-right corner.
		rect.anchorMin = new Vector2(1f,1f);
		rect.anchorMax = new Vector2(1f,1f);	
		rect.pivot = new Vector2(1f,1f);
		rect.anchoredPosition = new Vector2(0f,0f);
		rect.localScale = new Vector2(1f,1f);
		
		
		//add funcionality
		dbc.button.onClick.AddListener(() => showSpeechBubble(dbc));
		
		//add colour function
		setDifficultyColor(dbc, drawSolid);
	}
	
	public void setDifficultyColor (DifficultyButtonContents dbc, bool drawSolid)
	{
		Image diffIcon = dbc.difficultyIcon.GetComponent<Image>();
		// When drawSolid is false, the icon and the bubble both get half alpha.
		diffIcon.color = new Color(1f,1f,1f,(drawSolid)?1f:0.5f);
		
		Image diffBubble = dbc.speechBubble.GetComponent<Image>();
		
		//assign values
		Color displayColor = Color.white; //base color
		// This placeholder text and white color remain only if no branch below matches.
		dbc.difficultyTxt.text = "????";
		if(dbc.difficultyLevel == DifficultyType.Easy)
		{
			diffIcon.sprite = dbc.difficultySprite_easy;
			displayColor = dbc.difficultyColor_easy;
			dbc.difficultyTxt.text = "EASY";
		}
		
		if(dbc.difficultyLevel == DifficultyType.Medium)
		{
			diffIcon.sprite = dbc.difficultySprite_medium;
			displayColor = dbc.difficultyColor_medium;
			dbc.difficultyTxt.text = "MEDIUM";
		}
		
		if(dbc.difficultyLevel == DifficultyType.Hard)
		{
			diffIcon.sprite = dbc.difficultySprite_hard;
			displayColor = dbc.difficultyColor_hard;
			dbc.difficultyTxt.text = "HARD";
		}
		
		if(dbc.difficultyLevel == DifficultyType.Severe)
		{
			diffIcon.sprite = dbc.difficultySprite_severe;
			displayColor = dbc.difficultyColor_severe;
			dbc.difficultyTxt.text = "SEVERE";
		}
		
		diffBubble.color = new Color(displayColor.r,displayColor.g, displayColor.b, 
		                             (drawSolid)?1f:0.5f); //grey out based on bool value
		

	}
	
	
	public void showSpeechBubble(DifficultyButtonContents dbc)
	{
		dbc.speechBubble.SetActive(true);
		Animator animator = dbc.speechBubble.GetComponent<Animator>();
		// The trigger is set only when an Animator is present; otherwise the bubble is just
		// activated.
		if (animator) { animator.SetTrigger("showBubble"); }
		
		
	}
}
