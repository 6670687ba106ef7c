/*
 * Editor side panel listing one icon per level item. Clicking an icon passes its name to the level
 * editor, and the toggle button slides the panel by its own width while turning the button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sprite = UnityEngine.Sprite;

public class LevelEditorItemPanel : MonoBehaviour
{
    [SerializeField] private Transform _itemsParent;

    [SerializeField] private LevelItemIcon _item;

    [SerializeField] private LevelEditor _levelEditor;
    [SerializeField] private Button _showHideButton;

    private readonly List<LevelItemIcon> _levelItemsIcons = new List<LevelItemIcon>();
    private bool _isShown = true;

    private void Start()
    {
        // Width is read once, so the slide distance stays fixed afterwards.
        var width = GetComponent<RectTransform>().sizeDelta.x;
        _showHideButton.onClick.AddListener(() =>
        {
            // Stays off until the button rotation ends, so clicks can't stack slides.
            _showHideButton.interactable = false;

            Go.to(transform, 0.35f, new GoTweenConfig()
                .localPosition(transform.localPosition + new Vector3(_isShown ? -width : width, 0f))
                .setEaseType(GoEaseType.BackOut)
            );

            Go.to(_showHideButton.transform, 0.35f, new GoTweenConfig()
                .eulerAngles(new Vector3(0f, 0f, _isShown ? 0 : -180))
                .setEaseType(GoEaseType.BackOut)
                .onComplete(tween => _showHideButton.interactable = true)
            );

            _isShown = !_isShown;
        });
    }

    private void OnDestroy()
    {
        foreach (var levelItemsIcon in _levelItemsIcons)
        {
            levelItemsIcon.OnClicked -= OnItemIconClicked;
        }
    }

    public void AddItemIcon(LevelItem item)
    {
        // A missing sprite leaves the icon unwired and unnamed, though it is still added.
        var sprite = Resources.Load<Sprite>("LevelEditorItemsIcons/" + item.Name);

        // The copy takes the template's active state, hence the SetActive below.
        var newItemIcon = Instantiate(_item);
        newItemIcon.SetItemIcon(sprite);

        // Passing false keeps the template's local layout values under the new parent.
        newItemIcon.transform.SetParent(_itemsParent, false);
        newItemIcon.gameObject.SetActive(true);

        newItemIcon.OnClicked += OnItemIconClicked;

        _levelItemsIcons.Add(newItemIcon);
    }

    private void OnItemIconClicked(string levelItemIconName)
    {
        _levelEditor.AddLevelItem(levelItemIconName);
    }
}
