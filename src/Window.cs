using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop window for props, vehicles or dolls. It lists the kind's items with prices and locks and
/// forwards their clicks through ElementClick together with the kind shown.
/// </summary>
public class Window : MonoBehaviour, IClickPerformable
{
    private readonly List<ScrollElement> _elements = new List<ScrollElement>();
    private WindowType _windowType;
    private Vector3 _originPosition;

    [SerializeField] private ScrollElement _elementPrefab;
    [SerializeField] private RectTransform _content;
    [SerializeField] private Button _closeButton;
    [Space(10)] [SerializeField] private float _showTime = 0.35f;
    [SerializeField] private float _hideTime = 0.25f;

    public event Action<WindowType, ScrollElement> ElementClick;

    public bool IsVisible { get; private set; }

    /// <summary>
    /// Creates the pool of elements once; a kind with more items adds to it on Show.
    /// </summary>
    public void Init(int elementsCount)
    {
        _originPosition = transform.position;

        for (int i = 0; i < elementsCount; i++)
        {
            _elements.Add(CreateElement());
        }

        _closeButton.onClick.AddListener(Hide);

        IsVisible = false;
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _closeButton.onClick.RemoveAllListeners();
        Go.killAllTweensWithTarget(transform);
    }

    /// <summary>
    /// The window grows out of the given screen position to its place.
    /// </summary>
    public void Show(WindowType windowType, Vector3 position)
    {
        if (IsVisible)
            return;

        _windowType = windowType;

        List<string> names;
        List<int> prices;
        switch (windowType)
        {
            case WindowType.Props:
                names = App.PropNames;
                prices = App.PropPrices;
                break;
            case WindowType.Vehicles:
                names = App.VehicleNames;
                prices = App.VehiclePrices;
                break;
            default:
                names = App.DollNames;
                prices = App.DollPrices;
                break;
        }

        // Activated first, so the elements are awake when they are filled.
        IsVisible = true;
        gameObject.SetActive(true);

        for (int i = 0; i < names.Count; i++)
        {
            if (i >= _elements.Count)
            {
                _elements.Add(CreateElement());
            }

            ScrollElement element = _elements[i];
            element.gameObject.SetActive(true);
            // Icons are loaded from Resources/<Kind>Icons/<item name>; without one the image is
            // hidden.
            element.Init(this, Resources.Load<Sprite>(windowType + "Icons/" + names[i]), names[i], prices[i],
                App.UserData.GetItemBuyStatus(names[i]), App.UserData.Coins.Value >= prices[i]);
        }

        for (int i = names.Count; i < _elements.Count; i++)
        {
            _elements[i].gameObject.SetActive(false);
        }

        Go.killAllTweensWithTarget(transform);
        transform.position = _originPosition;
        transform.localScale = Vector3.one;
        Go.from(transform, _showTime, new GoTweenConfig()
            .position(position)
            .scale(0f)
            .setEaseType(GoEaseType.BackOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    public void Hide()
    {
        if (!IsVisible)
            return;

        IsVisible = false;
        Go.killAllTweensWithTarget(transform);
        Go.to(transform, _hideTime, new GoTweenConfig()
            .scale(0f)
            .setEaseType(GoEaseType.BackIn)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween => gameObject.SetActive(false)));
    }

    public void PerformElementClick(ScrollElement element)
    {
        if (ElementClick != null)
        {
            ElementClick(_windowType, element);
        }
    }

    private ScrollElement CreateElement()
    {
        ScrollElement element = Instantiate(_elementPrefab);
        element.RectTransform.SetParent(_content);
        element.RectTransform.localScale = Vector3.one;
        return element;
    }
}
