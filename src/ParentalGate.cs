/*
 * Shows a random arithmetic question with five answer buttons in a modal panel. A correct press
 * starts the purchase chosen by typeOfPurchase through StorePageHandler. questions and answers
 * share a row index, and an order string decides which answer column appears on which button, with
 * column 0 treated as correct. numTries counts consecutive wrong answers, and at three a dialogue
 * is shown instead of a question. The two public ask methods call StorePageHandler directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class ParentalGate : MonoBehaviour {

	public Text question;
	public Text[] buttonText;
	public GameObject modalCanvas;
	public RectTransform PGpanelRect;
	
	const int numQuestions = 16, numAnswers = 5;
	/// <summary>
	/// questions[i] pairs with row i of answers, and numQuestions must equal the length of both.
	/// </summary>
	string[] questions = {"5 x 5", "8 x 2 + 4", "9 x 4", "8 + 9 - 4", "9 + 7 + 8", "6 x 7", "8 x 5 - 2", "25 - 13 + 6", 
		"3 x 4 x 2", "21 + 8 + 4", "11 + 3 + 8", "7 x 8", "2 x 3 x 6", "11 x 3", "3 x 6 - 3", "2 x 9 x 2"};
	/// <summary>
	/// Column 0 of each row is the value the code marks as correct; the other four are shown as
	/// wrong choices.
	/// </summary>
	int [,] answers = {{25, 55, 10, 15, 50}, {20, 22, 14, 16, 24}, 	{36, 27, 45, 25, 42}, 	{13, 10, 11, 17, 15},	  {24, 22, 19, 17, 25}, 
		{42, 36, 45, 49, 33}, {38, 36, 44, 29, 33},	{18, 16, 22, 21, 19}, {24, 30, 26, 32, 36},	{33, 29, 35, 41, 31}, 
		{22, 20, 21, 25, 19}, {56, 54, 48, 64, 62},	{36, 30, 32, 24, 40}, {33, 31, 44, 13, 14}, {15, 13, 17, 21, 19}, {36, 27, 25, 32, 30}};
	/// <summary>
	/// Each string is a permutation of the digits 0 to 4; the digit at position q is the answer
	/// column shown on button q.
	/// </summary>
	string[] order = {"30142", "32401", "14203", "20413", "42130", "01234", "24301", "40231", "43210", "03214"};
	int currentQuestion, buttonIndexWithAnswer;
	bool OKToBuy;	// return to initiate IAP

	StorePageHandler sph;
	int typeOfPurchase;

	int numTries;
	
	void Awake ()
	{
		numTries = 0;
		sph = FindObjectOfType<StorePageHandler>();
	}
	
	void Start () {
		modalCanvas.SetActive(false);
		// -1 means no question has been shown yet, so the first random pick is never adjusted.
		currentQuestion = -1;
		buttonIndexWithAnswer = -1;
		OKToBuy = false;
	}

	public void askParentalGateForRemoveAdPurchase ()
	{
		if (Soomla.Store.StoreInventory.GetItemBalance("com.obvavex.numberknot.noadverts") <= 0) {
			sph.buyTier1 ();
		}
	}
	
	public void askParentalGateForHintPurchase ()
	{
		sph.buyTier2 ();
	}
	
	public bool isOKtoBuy ()
	{
		return OKToBuy;
	}
	
	public void showNumTriesDialogue ()
	{
		Dialogue dialoguePanel = Dialogue.Instance();
		dialoguePanel.Info ("Sorry, you've made three wrong attempts.\n\nTry again another time.", true, 430, 320, "OK");
	}
	
	void showParentalGateQuestion ()
	{
		if (numTries >= 3){
			showNumTriesDialogue ();
			return;
		}
		OKToBuy = false;
		openPanel ();
		// generate a question index
		
		UnityEngine.Random.InitState ((int)DateTime.Now.Ticks);
		int oldQuestion = currentQuestion;
		currentQuestion = UnityEngine.Random.Range(0, numQuestions);
		// This avoids repeating the previous question by stepping to the next one, wrapping from
		// 15 back to 0.
		if (oldQuestion == currentQuestion) {
			currentQuestion++;
			if (currentQuestion > numQuestions - 1)
				currentQuestion = 0;
		}
		GM.print("random currentQuestion = " + currentQuestion);
		question.color = Color.white;
		question.text = questions[currentQuestion] + " = ?";

		// mix up the positions of the wrong number
		 string order = this.order [UnityEngine.Random.Range (0, this.order.Length)];
		 for (var q = 0; q < numAnswers; q++) {
			int newPos = int.Parse (order.Substring (q, 1));
			if (newPos == 0)
				buttonIndexWithAnswer = q;
			GM.print("button index = " + q + ", value = " + newPos);
			buttonText [q].text = answers [currentQuestion, newPos].ToString ();
		 }
	}
	
	public void acceptAnswer (int buttonPressed)
	{
		GM.print("button pressed = " + buttonPressed);
		bool correct = (buttonPressed == buttonIndexWithAnswer);
		question.color = correct ? Color.white : Color.red;
		question.text = (correct) ? "CORRECT" : "WRONG";
		// The count rises before the check and a correct answer resets it to 0, so only an
		// unbroken run of wrong answers reaches the limit.
		numTries ++;
		// Passing 0 delays the close by 1 second, so CORRECT or WRONG stays readable.
		closePanel(0);
		if (correct) {
			numTries = 0;
			// Value 1 buys tier 1 and value 2 buys tier 2; any other value buys nothing.
			switch (typeOfPurchase){
			case 1:
				sph.buyTier1 ();
				break;
			case 2:
				sph.buyTier2 ();
				break;
			default:
				break;
			}
		} 
	}
	
		public void openPanel ()
	{
		modalCanvas.SetActive(true);
		PGpanelRect.anchoredPosition = new Vector2(0f, 0f);
		PGpanelRect.localScale = Vector3.zero;
		// The panel grows from zero with an overshoot after a 0.2 second delay.
		PGpanelRect.DOScale(1f, 0.55f).SetEase (Ease.OutBack).SetDelay(0.2f);
	}
	
	public void closePanel (int cancel)
	{
		// Passing 1 closes at once; any other value waits 1 second.
		float delay = (cancel == 1) ? 0f : 1f;
		PGpanelRect.DOScale(0.1f, 0.25f).SetEase (Ease.InBack).SetDelay(delay);
		// The canvas is hidden only when the second tween completes.
		PGpanelRect.DOScale(0f, 0.25f).SetEase (Ease.InBack).SetDelay(delay).OnComplete( ()=> {
			modalCanvas.SetActive(false);
		});
	}
	
}
