/*
 * Fills the custom-level list and opens the editor for new levels. Init sorts App.CustomLevels and
 * spawns one element per level under the content container, keeping the new-level button last.
 * Element clicks are forwarded to ElementClick subscribers. The new-level button opens a name
 * prompt. That prompt repeats on an empty or existing name, and otherwise creates the level and
 * loads the LevelEditor scene.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public class CustomLevelSelectPanel : MonoBehaviour, IClickPerformable
{
    [SerializeField]
    private CustomLevelScrollElement _elementPrefab;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private Button _newCustomlevelButton;

    public void Init()
    {
        // Detaching the button before spawning and reparenting it afterwards makes it the last
        // child of _content, so it follows every level entry.
        _newCustomlevelButton.transform.SetParent(transform);
        App.SortCustomLevelsInfos();
        foreach (CustomLevel customLevelInfo in App.CustomLevels)
        {
            CustomLevelScrollElement e = Instantiate(_elementPrefab);
            e.RectTransform.SetParent(_content);
            // Reparenting keeps world scale by default, which can distort the prefab's scale, so
            // it is reset.
            e.RectTransform.localScale = Vector3.one;
            e.Init(this, customLevelInfo);
        }
        _newCustomlevelButton.transform.SetParent(_content);
        _newCustomlevelButton.onClick.AddListener(NewNameDialog);
    }

    public event System.Action<ScrollElement> ElementClick;
    public void PerformElementClick(ScrollElement element)
    {
        // An event with no subscribers is null, so the click is dropped in that case.
        if (ElementClick != null)
        {
            ElementClick(element);
        }
    }

    private void NewNameDialog()
    {
        MessageBox.Show(
            string.Format(Sl.GetValue("RenameLevelDialog")),
            new MessageBoxConfig()
                .SetCancelButton(true)
                .SetInputField(true)
                .SetOnHideEndAction(delegate(bool ok, string text)
                {
                    // Cancelling closes the prompt with no level created.
                    if (!ok)
                    { 
                        return; 
                    }
                    // The name is validated after CorrectName. If the result is empty, an error
                    // shows and closing it reopens the prompt. This loops until a usable name is
                    // given or the player cancels.
                    if (string.IsNullOrEmpty(CustomLevelsManager.CorrectName(text)))
                    {
                        MessageBox.Show(
                            Sl.GetValue("LevelEmptyDialog"),
                            new MessageBoxConfig().SetOnHideEndAction(delegate(bool b, string s)
                            {
                                NewNameDialog();
                            }));
                    }
                    else if (CustomLevelsManager.CheckLevelExist(text))
                    {
                        MessageBox.Show(
                            string.Format(Sl.GetValue("LevelExistsDialog"), text),
                            new MessageBoxConfig().SetOnHideEndAction(delegate(bool b, string s)
                            {
                                NewNameDialog();
                            }));
                    }
                    else
                    {
                        // The new level is handed over through App.CustomLevel before the editor
                        // scene loads, as the edit button does for existing levels.
                        App.CustomLevel = new CustomLevel(CustomLevelsManager.CorrectName(text));
                        Loading.Load("LevelEditor", null);
                    }
                }));
    }
}
