/*
 * Menu screen that fills its custom level panel on Start and, on an element click, casts it to
 * CustomLevelScrollElement and asks MainMenu to load its level; OnDestroy drops the subscription.
 */
using UnityEngine;

public class CustomLevelsScreen : BaseMenuScreen
{
    [SerializeField]
    private CustomLevelSelectPanel _customeLevelSelectPanel;

    private void Start()
    {
        _customeLevelSelectPanel.Init();
        _customeLevelSelectPanel.ElementClick += LevelSelectPanelOnElementClick;
    }

    private void OnDestroy()
    {
        _customeLevelSelectPanel.ElementClick -= LevelSelectPanelOnElementClick;
    }

    private void LevelSelectPanelOnElementClick(ScrollElement scrollElement)
    {
        MainMenu.Instance.LoadCustomLevel(((CustomLevelScrollElement)scrollElement).Level);
    }
}
