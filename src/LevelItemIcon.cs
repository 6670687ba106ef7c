/*
 * Editor icon button that shows a sprite with its localized, uppercased name and raises OnClicked
 * with the sprite name when clicked.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

[RequireComponent(typeof(Button))]
public class LevelItemIcon : MonoBehaviour
{
    [SerializeField] private Text _nameText;
    [SerializeField] private Image _image;

    public string Name { get; private set; }
    public event System.Action<string> OnClicked;

    public void SetItemIcon(Sprite sprite)
    {
        // A null sprite leaves the icon blank, unnamed and without a click listener.
        if (sprite == null)
            return;

        _nameText.text = Sl.GetValue(sprite.name).ToUpper();
        Name = sprite.name;
        _image.sprite = sprite;

        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (OnClicked != null)
                OnClicked(Name);
        });
    }
}
