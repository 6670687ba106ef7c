/*
 * Forwards pointer click, up, down, enter and exit events on a UI Button to five separate listener
 * lists, and fires them only while the Button is interactable. Awake caches the Button and the
 * first Text found on this object or its children, and OnDestroy clears every list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MyButton : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Button _button;
    /// <summary>
    /// Null when no Text component is found, in which case the Text property throws.
    /// </summary>
    private Text _text;

    /// <summary>
    /// Listeners run in the order they were added; adding the same callback twice runs it twice,
    /// and each Remove call drops one occurrence.
    /// </summary>
    private readonly List<UnityAction> _onClickListeners = new List<UnityAction>();
    private readonly List<UnityAction> _onUpListeners    = new List<UnityAction>();
    private readonly List<UnityAction> _onDownListeners  = new List<UnityAction>();
    private readonly List<UnityAction> _onEnterListeners = new List<UnityAction>();
    private readonly List<UnityAction> _onExitListeners  = new List<UnityAction>();

    private void Awake()
    {
        _button = GetComponent<Button>();
        _text   = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Clearing here releases every callback this button holds once it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        RemoveAllListeners();
    }

    public string Text
    {
        get => _text.text;
        set => _text.text = value;
    }

    /// <summary>
    /// Reads and writes the Button's interactable flag, the same flag every pointer handler checks
    /// first.
    /// </summary>
    public bool IsEnabled
    {
        get => _button.interactable;
        set => _button.interactable = value;
    }

    public void AddOnClickListener(UnityAction callback) => _onClickListeners.Add(callback);
    public void AddOnUpListener   (UnityAction callback) => _onUpListeners    .Add(callback);
    public void AddOnDownListener (UnityAction callback) => _onDownListeners  .Add(callback);
    public void AddOnEnterListener(UnityAction callback) => _onEnterListeners .Add(callback);
    public void AddOnExitListener (UnityAction callback) => _onExitListeners  .Add(callback);
    
    public void RemoveOnClickListeners(UnityAction callback) => _onClickListeners.Remove(callback);
    public void RemoveOnUpListeners   (UnityAction callback) => _onUpListeners    .Remove(callback);
    public void RemoveOnDownListeners (UnityAction callback) => _onDownListeners  .Remove(callback);
    public void RemoveOnEnterListeners(UnityAction callback) => _onEnterListeners .Remove(callback);
    public void RemoveOnExitListeners (UnityAction callback) => _onExitListeners  .Remove(callback);
    
    public void RemoveOnClickAllListeners() => _onClickListeners.Clear();
    public void RemoveOnUpAllListeners   () => _onUpListeners    .Clear();
    public void RemoveOnDownAllListeners () => _onDownListeners  .Clear();
    public void RemoveOnEnterAllListeners() => _onEnterListeners .Clear();
    public void RemoveOnExitAllListeners () => _onExitListeners  .Clear();
    
    public void RemoveAllListeners()
    {
        _onClickListeners.Clear();
        _onUpListeners   .Clear();
        _onDownListeners .Clear();
        _onEnterListeners.Clear();
        _onExitListeners .Clear();
    }

    /// <summary>
    /// A listener that adds to or removes from this same list while it runs makes the foreach throw
    /// InvalidOperationException.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!IsEnabled) return;

        foreach (var onClickListener in _onClickListeners)
        {
            onClickListener();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsEnabled) return;

        foreach (var onUpListener in _onUpListeners)
        {
            onUpListener();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!IsEnabled) return;

        foreach (var onDownListeners in _onDownListeners)
        {
            onDownListeners();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!IsEnabled) return;

        foreach (var onEnterListeners in _onEnterListeners)
        {
            onEnterListeners();
        }
    }

    /// <summary>
    /// Also gated, so disabling the button while the pointer is over it lets enter listeners fire
    /// with no matching exit.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (!IsEnabled) return;

        foreach (var onExitListeners in _onExitListeners)
        {
            onExitListeners();
        }
    }
}
