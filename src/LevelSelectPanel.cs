/*
 * Builds the level list and hides items that are far off screen. LevelSelectPanel.Init
 * instantiates one ScrollElement per App.LevelNames entry and passes each its icon, name, price,
 * bought status and whether the coins cover the price. Clicks reported by the elements through
 * PerformElementClick are forwarded to ElementClick subscribers. LevelScrollElement toggles its
 * content every frame based on its x position.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class LevelScrollElement : ScrollElement
{
    [SerializeField]
    private GameObject _content;

    void Update()
    {
        if (_content.activeSelf)
        {
            // Content is hidden once x is more than 0.6 of the element's width past either screen
            // edge. For example, width 200 gives a visible band from just above x = -120 up to
            // Screen.width + 120.
            if (RectTransform.position.x <= -RectTransform.rect.width*0.6f ||
                RectTransform.position.x > Screen.width + RectTransform.rect.width*0.6f)
            {
                _content.SetActive(false);
            }
        }
        if (!_content.activeSelf)
        {
            if (RectTransform.position.x > -RectTransform.rect.width*0.6f &&
                RectTransform.position.x <= Screen.width + RectTransform.rect.width*0.6f)
            {
                _content.SetActive(true);
            }
        }
    }

}

public class LevelSelectPanel : MonoBehaviour, IClickPerformable
{
    public event Action<ScrollElement> ElementClick;

    private ScrollElement[] _elements;

    [SerializeField]
    private ScrollElement _elementPrefab;

    [SerializeField]
    private RectTransform _content;

    [SerializeField]
    private RectTransform _comingSoon;

    public void Init()
    {
        _elements = new ScrollElement[App.LevelNames.Count];
        // Moving the coming-soon item out and back in after the loop keeps it as the last child,
        // after all level elements.
        _comingSoon.SetParent(transform);


        for (int i = 0; i < App.LevelNames.Count; i++)
        {
            ScrollElement element = Object.Instantiate(_elementPrefab);
            element.RectTransform.SetParent(_content);
            element.RectTransform.localScale = Vector3.one;
            _elements[i] = element;
            string name = App.LevelNames[i];
            element.Init(this, Resources.Load<Sprite>("LevelIcons/" + name), name, App.LevelPrices[i], App.UserData.GetItemBuyStatus(name), App.UserData.Coins.Value >= App.LevelPrices[i]);
        }
        _comingSoon.SetParent(_content);
    }

    public void UpdateElements()
    {
        for (int i = 0; i < App.LevelNames.Count; i++)
        {
            _elements[i].IsEnoughMoney = Game.Instanse.Coins >= App.LevelPrices[i];
        }
    }

    public void PerformElementClick(ScrollElement element)
    {
        if (ElementClick != null)
        {
            ElementClick(element);
        }
    }
}
