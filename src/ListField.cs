using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number between MinValue and MaxValue stepped by previous and next buttons, wrapping at the
/// ends like the pose buttons.
/// </summary>
public class ListField : MonoBehaviour
{
    private int _value;

    [SerializeField] private Button _prevButton;
    [SerializeField] private Button _nextButton;
    [SerializeField] private Text _valueText;

    public event Action<int> ValueChanged;

    public int MinValue { get; set; }

    public int MaxValue { get; set; }

    /// <summary>
    /// Setting it from code shows the value without raising ValueChanged.
    /// </summary>
    public int Value
    {
        get { return _value; }
        set
        {
            _value = value;
            _valueText.text = _value.ToString();
        }
    }

    private void Awake()
    {
        _prevButton.onClick.AddListener(() => Step(-1));
        _nextButton.onClick.AddListener(() => Step(1));
    }

    private void OnDestroy()
    {
        _prevButton.onClick.RemoveAllListeners();
        _nextButton.onClick.RemoveAllListeners();
    }

    private void Step(int step)
    {
        int value = Value + step;
        if (value > MaxValue)
        {
            value = MinValue;
        }
        else if (value < MinValue)
        {
            value = MaxValue;
        }

        Value = value;
        if (ValueChanged != null)
        {
            ValueChanged(value);
        }
    }
}
