/*
 * Lets the player pick a background color, a ground color and a parallax sprite through three
 * ListField pickers that count from 1, while the stored UserData indices count from 0. Awake sets
 * ranges and starting values, paints the preview, then subscribes handlers that update the
 * preview, the stored setting and the level colors. Choices change in memory only until Hide saves
 * all three.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationScreen : BaseMenuScreen
{
    [SerializeField]
    private Image _backGround;

    [SerializeField]
    private Image _ground;

    [SerializeField]
    private Transform _parallax;

    [SerializeField]
    private ListField _backGroundField;

    [SerializeField]
    private ListField _groundField;

    [SerializeField]
    private ListField _elementField;

    [SerializeField]
    private Camera _camera;

    [SerializeField]
    private Transform _level;

    private void Awake()
    {
        // Ranges are 1-based: with 4 background colors the picker runs 1..4, and picker value 3
        // maps to index 2 of App.BackGroundColors.
        _backGroundField.MinValue = 1;
        _backGroundField.MaxValue = App.BackGroundColors.Length;

        _groundField.MinValue = 1;
        _groundField.MaxValue = App.GroundColors.Length;

        _elementField.MinValue = 1;
        // SetParallax loads the sprite named by the stored 0-based index, so this range fits
        // sprites in that folder named 0 up to the count minus 1.
        _elementField.MaxValue = Resources.LoadAll<Sprite>("ParallaxElements/").Length;

        _backGroundField.Value = App.UserData.BackGroundColor.Value + 1;
        _groundField.Value = App.UserData.GroundColor.Value + 1;
        _elementField.Value = App.UserData.ParallaxElement.Value + 1;

        _ground.color = App.GroundColors[_groundField.Value - 1];
        _backGround.color = App.BackGroundColors[_backGroundField.Value - 1];

        SetParallax();

        _backGroundField.ValueChanged += value =>
        {
            _backGround.color = App.BackGroundColors[value - 1];
            // SetParallax reads _backGround.color, so it must run after the new color is assigned
            // above.
            SetParallax();
            App.UserData.BackGroundColor.Set(value - 1);
            App.SetLevelColors(_camera, _level);
        };

        _groundField.ValueChanged += value =>
        {
            _ground.color = App.GroundColors[value - 1];
            App.UserData.GroundColor.Set(value - 1);
            App.SetLevelColors(_camera, _level);
        };

        _elementField.ValueChanged += value =>
        {
            App.UserData.ParallaxElement.Set(value - 1);
            SetParallax();
        };

    }

    public override void Hide(float time = 0.5F)
    {
        App.UserData.BackGroundColor.Save();
        App.UserData.GroundColor.Save();
        App.UserData.ParallaxElement.Save();
        base.Hide(time);

    }

    private void SetParallax()
    {
        Image[] images = _parallax.GetComponentsInChildren<Image>();
        for (int i = 0; i < images.Length; i++)
        {
            // Each child gets a shade from half the background color toward the full color: child
            // 0 uses t=0.5, child 1 t=0.75, child 2 t=1.0, and later children are clamped to 1.
            // Alpha is forced back to 1 because multiplying by 0.5 also halved it.
            Color newColor = Color.Lerp(_backGround.color * 0.5f, _backGround.color, (i + 2) * 0.25f);
            newColor.a = 1;
            images[i].color = newColor;
            images[i].sprite = Resources.Load<Sprite>("ParallaxElements/" + App.UserData.ParallaxElement.Value);
        }
    }
}
