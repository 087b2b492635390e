using UnityEngine;

/// <summary>
/// Asks the player's age once, while none is recorded. The age typed in is kept in
/// Player.AgeRecorded and the game data is saved; the screen stays until a whole number above
/// zero is given.
/// </summary>
public class UIAgeSelection : MonoBehaviour
{
    [SerializeField]
    private UIInput _ageInput;

    [SerializeField]
    private UIEventListener _okButton;

    private void Awake()
    {
        LocalizationManager.Instance.SetFontForChilrenLabels(gameObject);
    }

    private void Start()
    {
        _okButton.onClick = OnOkButtonClick;
        EventDelegate.Add(_ageInput.onSubmit, () => OnOkButtonClick(null));
    }

    /// <summary>
    /// Adds the screen under the first UI root, over the main menu.
    /// </summary>
    public static void Create()
    {
        var prefab = Resources.Load<GameObject>("Prefabs/AgeSelectionPopup");
        NGUITools.AddChild(UIRoot.list[0].gameObject, prefab);
    }

    private void OnOkButtonClick(GameObject go)
    {
        int age;
        if (!int.TryParse(_ageInput.value, out age) || age <= 0)
        {
            return;
        }

        GameLogger.Log("Age recorded: " + age);
        MainController.GameData.Player.AgeRecorded = age;
        MainController.GameData.Save(true);
        Destroy(gameObject);
    }
}
