/*
 * Represents one custom level in a scrollable list. Init decodes the level's stored image bytes
 * into a sprite, hands it and the level name to the base ScrollElement setup, and disables the
 * main button for invalid levels. Awake wires the edit button to hand the level to the editor
 * scene, and the delete button to a confirmed removal. Update hides the visual content while the
 * element is off-screen.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CustomLevelScrollElement : ScrollElement
{
    [SerializeField]
    private GameObject _content;
    [SerializeField]
    private Button _editButton;
    [SerializeField]
    private Button _deleteButton;
    [SerializeField]
    private GameObject _invalid;

    public CustomLevel Level { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        _editButton.onClick.AddListener(delegate
        {
            App.CustomLevel = Level;
            Loading.Load("LevelEditor", null);
        });
        _deleteButton.onClick.AddListener(delegate
        {
            // The OK action runs only after the player confirms. It removes the level from the
            // in-memory list, deletes it by name through CustomLevelsManager, drops its record
            // under the "Custom"-prefixed key, then destroys this entry.
            MessageBox.Show(string.Format(SimpleLocalization.Models.Sl.GetValue("CustomLevelDeleteDialog"), Name), new MessageBoxConfig().SetCancelButton(true).SetOkAction(delegate(string s)
            {
                App.CustomLevels.Remove(Level);
                CustomLevelsManager.DeleteLevel(Name);
                App.UserData.RemoveLevelRecord("Custom" + Name);
                Destroy(gameObject);
            }));
        });
    }

    public void Init(IClickPerformable ownerWindow, CustomLevel level)
    {
        Level = level;
        // The zero-size texture is only a container, because LoadImage resizes it to the decoded
        // image's dimensions. The sprite is centred, at 100 pixels per unit.
        Texture2D t = new Texture2D(0, 0, TextureFormat.ARGB32, false);
        t.LoadImage(level.Image);
        Init(ownerWindow, Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), 100, 20), level.Name);
        _invalid.SetActive(!level.IsValid);
        Button.interactable = level.IsValid;
    }

    private void Update()
    {
        // Content hides once x is more than 0.6 of the element's width past either screen edge.
        // For example, a width of 200 hides it at x <= -120 or x > Screen.width+120. The check
        // below uses the complementary bounds, so only one branch can fire in a frame.
        if(_content.activeSelf && (this.RectTransform.position.x <= -this.RectTransform.rect.width*0.6f || this.RectTransform.position.x > Screen.width+this.RectTransform.rect.width*0.6f))
        {
            _content.SetActive(false);
        }
        if(!_content.activeSelf && this.RectTransform.position.x > -this.RectTransform.rect.width*0.6f && this.RectTransform.position.x <= Screen.width+this.RectTransform.rect.width*0.6f)
        {
            _content.SetActive(true);
        }
    }
}
