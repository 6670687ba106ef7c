using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Launch power from 0 to 1, shown as the fill of the bar's image.
/// </summary>
public class PowerBar : MonoBehaviour
{
    private float _value;

    [SerializeField] private Image _fill;

    /// <summary>
    /// Tweened by name with floatProp("Value").
    /// </summary>
    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp01(value);
            _fill.fillAmount = _value;
        }
    }
}
