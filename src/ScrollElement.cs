/*
 * Represents one clickable entry in a scrolling list, showing an image, a localized name, an
 * optional price and an optional lock. Init must run before the first click, since the click
 * handler forwards to Owner. The lock and money flags decide together whether the button is
 * interactable, and a locked entry the user can afford plays an endless shake on its lock icon.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ScrollElement : MonoBehaviour
{
    private Color _originPriceColor;
    private bool _enoughMoney;
    
    [SerializeField] private Image _image;
    [SerializeField] private Text _text;
    
    [SerializeField] private GameObject _lock;
    [SerializeField] private Image _lockImage;

    [SerializeField] private Text _buyPrice;
    /// <summary>
    /// Price text uses this color when the entry is affordable, and otherwise goes back to the
    /// color captured in Awake.
    /// </summary>
    [SerializeField] private Color _canBuyColor = Color.green;
    
    public Button Button { get; private set; }

    public RectTransform RectTransform { get; private set; }
    
    public string Name { get; private set; }

    public string Text
    {
        get { return _text.text; }
    }

    public int Price { get; private set; }

    public bool IsLocked
    {
        // Entries without a lock object always report unlocked, and setting the value does
        // nothing.
        get { return _lock != null && _lock.activeSelf; }
        set
        {
            if (_lock == null)
            {
                return;
            }
            
            _lock.SetActive(value);
            // A locked entry stays clickable when it is affordable, so the click can be used to
            // buy it. Locked and unaffordable disables the button.
            Button.interactable = !IsLocked || IsEnoughMoney;
            
            // The icon's rotation and scale are reset before old tweens are killed, so a shake
            // stopped mid-swing does not leave the icon tilted.
            _lockImage.transform.eulerAngles = Vector3.zero;
            _lockImage.transform.localScale = Vector3.one;
            
            Go.killAllTweensWithTarget(_lockImage.transform);

            if (!IsLocked || !_enoughMoney)
            {
                return;
            }

            _lockImage.transform.localScale = Vector3.one * 1.1f;
                
            // With -1 iterations and ping-pong looping, the shake runs until the tweens are killed
            // by the next assignment or in OnDestroy.
            Go.to(_lockImage.transform, 0.5f, new GoTweenConfig()
                .shake(Vector3.forward * 10f, GoShakeType.Eulers, 5, false)
                .scale(1f, false)
                .setEaseType(GoEaseType.CubicOut)
                .setIterations(-1, GoLoopType.PingPong)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        }
    }

    public bool IsEnoughMoney
    {
        get { return _enoughMoney; }
        // Only the price color changes here; interactability and the shake are updated the next
        // time IsLocked is set.
        set
        {
            _enoughMoney = value;
            
            if (_buyPrice != null)
            {
                _buyPrice.color = _enoughMoney ? _canBuyColor : _originPriceColor;
            }
        }
    }

    public IClickPerformable Owner { get; private set; }

    protected virtual void Awake()
    {
        Button = GetComponent<Button>();
        RectTransform = GetComponent<RectTransform>();

        Button.onClick.AddListener(delegate { Owner.PerformElementClick(this); });

        if (_buyPrice != null)
        {
            // Captured before Init changes anything, so this is the prefab's own price color.
            _originPriceColor = _buyPrice.color;
        }
    }

    protected virtual void OnDestroy()
    {
        Button.onClick.RemoveAllListeners();

        if (_lockImage != null)
        {
            Go.killAllTweensWithTarget(_lockImage.transform);
        }
    }

    public void Init(IClickPerformable ownerWindow, Sprite image, string elementName,
        int price = 0, bool isAvailable = true, bool isEnoughMoney = true)
    {
        Owner = ownerWindow;

        _image.sprite = image;
        _image.gameObject.SetActive(image != null);
        
        Name = elementName;
        _text.text = Sl.GetValue(Name).ToUpper();

        Price = price;

        if (_buyPrice != null)
        {
            _buyPrice.text = Price.ToString();
        }

        // Order matters: the IsLocked setter reads _enoughMoney, so the money flag must be set
        // first for interactability and the shake to be correct.
        IsEnoughMoney = isEnoughMoney;
        IsLocked = !isAvailable;
    }
}
