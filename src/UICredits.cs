/*
 * Fills a label with fixed credits text when the object starts, and hides the object when it is
 * clicked.
 */
using UnityEngine;

public class UICredits : MonoBehaviour
{
    const string CreditsText = "The Example Studio are:\nAlex Sample (Development, Business)\nJordan Sample (Game Design, AI)\nCasey Sample (Art, Design, QA)\n\nFollow us at:\n@ExampleStudioGame, www.facebook.com/ExampleStudioGame\n\nWe would particularly like to thank the following people:\n\nRiley Example for some beautiful nimations\nMorgan Example, Taylor Example and The Example Band for their marveous music\nJamie Example and Drew Example for tenacious testing\nSam Example for rulebook translations\n\nWith additional thanks to all the players who have sent feedback!";

    [SerializeField]
    private UILabel _creditsLabel;

    void Start()
    {
        _creditsLabel.text = CreditsText;
        // The click handler deactivates this object; Start does not run again when the object is
        // re-enabled, so the text and handler stay assigned.
        GetComponent<UIEventListener>().onClick = (go) => NGUITools.SetActive(gameObject, false);
    }

    void Update()
    {

    }
}
