/*
 * Drives a single reusable modal popup. Instance finds and caches the scene's Dialogue. Choice
 * shows OK and cancel buttons, while Info shows only OK. Both resize the box, rewrite button
 * labels and listeners, and choose which icon or what's-new panel to show, then pop the box open
 * with a scale tween. Pressing OK runs the close first and then any supplied action; cancel always
 * closes with the animation.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class Dialogue : MonoBehaviour
{
    // Dialogue box script - modified from ModalPanel (unable to merge due to missing script reference)

    public Text question;
    public Button yesButton;
    public Button cancelButton;
    public Button okButton;

    public GameObject modalPanelObject;
    public GameObject popupBox;

    public HorizontalLayoutGroup hlg;

    public RectTransform iconList;
    public RectTransform whatsnewList;

    private RectTransform popupBoxRect;


    private static Dialogue dialoguePanel;

    public static Dialogue
    Instance()
    {
        // Caches the first Dialogue found. A destroyed cached object compares as false in Unity,
        // which triggers a new search.
        if ( !dialoguePanel )
        {
            dialoguePanel = FindObjectOfType(typeof(Dialogue)) as Dialogue;
            if ( !dialoguePanel )
            {
                Debug.LogError("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }
        }

        return dialoguePanel;
    }

	// Question with OK and cancel buttons
    public void Choice(string question, UnityAction okEvent, bool animateClose = true, int width = 300, int height = 150, string okText = "OK", string cancelText = "CANCEL", int showIcon = -1)
    {
        popupBoxRect = popupBox.GetComponentInChildren<RectTransform>();
        popupBoxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        popupBoxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        okButton.GetComponentInChildren<Text>().text = okText;
        cancelButton.GetComponentInChildren<Text>().text = cancelText;

        int buttonWidth = 150;
        int bothButtonWidth = buttonWidth * 2;
        // Splits the leftover width into fifths, with a floor of 10. At width 450 the spacing is
        // 30, giving 40 padding on each side and 30 between the buttons. Width 300 gives 0, raised
        // to 10, so the padding is 0.
        int edgeSpacing = (width - bothButtonWidth) / 5;
        if (edgeSpacing < 10)
            edgeSpacing = 10;

        hlg.padding.left = edgeSpacing * 2 - 20;
        hlg.padding.right = hlg.padding.left;
        hlg.spacing = edgeSpacing;

        okButton.gameObject.SetActive(true);
        yesButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);


        // Making sure events are cleared and only added once
        okButton.onClick.RemoveAllListeners();
        yesButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();


        // Every button's listeners were cleared first, so actions from earlier dialogues do not
        // fire again. The close listener is added before okEvent, so it runs first.
        if (animateClose)
            okButton.onClick.AddListener(
                 delegate { ClosePanel(); }
            );
        else okButton.onClick.AddListener(
                 delegate { ClosePanelFast(); }
            );

        if (okEvent != null)
            okButton.onClick.AddListener(okEvent);

        cancelButton.onClick.AddListener(delegate { ClosePanel(); });

        this.question.text = question;

        setupIcons(showIcon);

        // A showIcon of -2 shows the what's-new list; any other value hides it.
        if (whatsnewList)
            whatsnewList.gameObject.SetActive(showIcon == -2);

        OpenPanel();
    }

    // Information - easier and only single button instance
    public void Info(string infoText, bool animateClose = true, int width = 300, int height = 150, string okText = "OK", UnityAction okEvent = null, int showIcon = -1)
    {
        popupBoxRect = popupBox.GetComponentInChildren<RectTransform>();
        popupBoxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        popupBoxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

        okButton.GetComponentInChildren<Text>().text = okText;

        int buttonWidth = 200;
        // Centres the 200-wide OK button; at width 470 the padding is 135 on each side.
        hlg.padding.left = (width - buttonWidth) / 2;
        hlg.padding.right = hlg.padding.left;

        yesButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        okButton.gameObject.SetActive(true);

        // Making sure events are cleared and only added once
        okButton.onClick.RemoveAllListeners();
        yesButton.onClick.RemoveAllListeners();
        cancelButton.onClick.RemoveAllListeners();


        if (animateClose)
            okButton.onClick.AddListener(
                 delegate { ClosePanel(); }
            );
        else okButton.onClick.AddListener(
                 delegate { ClosePanelFast(); }
            );

        if (okEvent != null)
            okButton.onClick.AddListener(okEvent);

        setupIcons(showIcon);

        if (whatsnewList)
            whatsnewList.gameObject.SetActive(showIcon == -2);

        question.text = infoText;

        OpenPanel();
    }

    void OpenPanel ()
    {
        // Resets the position and the scale to zero before activation, so every opening starts
        // with the same pop-in.
        popupBoxRect.anchoredPosition = new Vector2(0f, 0f);
        popupBoxRect.localScale = Vector3.zero;
        modalPanelObject.SetActive (true);
        popupBoxRect.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

    }

    void ClosePanel ()
    {
        // The panel is deactivated only after the 0.25 second shrink completes.
        popupBoxRect.DOScale(0f, 0.25f).SetEase(Ease.Linear).OnComplete(() => {
                modalPanelObject.SetActive(false);
            });
    }

    void ClosePanelFast()
    {
        // Hides at once without a tween, so no pending completion callback deactivates the panel
        // later.
        popupBoxRect.localScale = Vector3.zero;
        modalPanelObject.SetActive(false);
    }

    void setupIcons(int showIcon)
    {
        // Only display needed panel
        if (!iconList)
            return;

        // A showIcon of 0 shows all icons in a list 200 wide. A positive n shows only child n-1,
        // in a list 40 wide placed at -110 plus robotPositions[n-1], so n = 2 sits at x -117. A
        // negative value hides every icon.
        int[] robotPositions = { 15, -7, 14, 0 };
        int extraWidth = showIcon > 0 ? 40 : 200;

        iconList.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, extraWidth);

        iconList.localPosition = Vector3.zero;

        // Anchors the list 20 units above the parent's bottom edge, with zero height.
        iconList.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 20, 0);


        if (showIcon > 0)
            iconList.localPosition = new Vector2(-110 + robotPositions[showIcon - 1], -5);

        for (int i = 0; i < iconList.transform.childCount; i++)
        {
            iconList.transform.GetChild(i).gameObject.SetActive(showIcon == 0 || i + 1 == showIcon);
        }
    }
}
