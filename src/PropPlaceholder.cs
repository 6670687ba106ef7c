using UnityEngine;

/// <summary>
/// A spot of the level where the player may place a prop. Shown only while choosing props; a click
/// on it goes to its level.
/// </summary>
[RequireComponent(typeof(Collider))]
public class PropPlaceholder : MonoBehaviour
{
    private Level _level;

    public int Index { get; private set; }

    public void Init(Level level, int index)
    {
        _level = level;
        Index = index;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void OnMouseUpAsButton()
    {
        _level.PerformPropPlaceholderClick(this);
    }
}
