using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A number in a Text that counts to a new Value over a short time; Clear shows a value at once.
/// </summary>
public class DynamicText : MonoBehaviour
{
    private int _value;
    private float _shownValue;
    private float _speed;

    [SerializeField] private Text _text;
    [SerializeField] private float _countTime = 0.5f;

    public int Value
    {
        get { return _value; }
        set
        {
            _value = value;
            // Any change takes the same count time, whatever its size.
            _speed = Mathf.Abs(_value - _shownValue) / _countTime;
        }
    }

    public void Clear(int value)
    {
        _value = value;
        _shownValue = value;
        _text.text = value.ToString();
    }

    private void Update()
    {
        if (_shownValue == _value)
            return;

        // Unscaled, so it counts also in slow motion and pause.
        _shownValue = Mathf.MoveTowards(_shownValue, _value, _speed * Time.unscaledDeltaTime);
        _text.text = Mathf.RoundToInt(_shownValue).ToString();
    }
}
