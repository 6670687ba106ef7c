/*
 * Level selection screen: clicking an unlocked level asks MainMenu to load it, and clicking a
 * locked one offers a purchase when the player can afford it. The Coins property keeps the
 * on-screen counter and the saved UserData value in step.
 */
using SimpleLocalization.Models;
using UnityEngine;

public class LevelsScreen : BaseMenuScreen
{
    [SerializeField]
    private LevelSelectPanel _levelSelectPanel;

    [SerializeField]
    private DynamicText _coinsText;

    public int Coins
    {
        get { return _coinsText.Value; }
        set
        {
            _coinsText.Value = value;
            App.UserData.Coins.SetAndSave(value);
        }
    }
    private void Start()
    {
        _levelSelectPanel.Init();
        _levelSelectPanel.ElementClick += LevelSelectPanelOnElementClick;
        _coinsText.Clear(App.UserData.Coins.Value);

    }

    private void OnDestroy()
    {
        _levelSelectPanel.ElementClick -= LevelSelectPanelOnElementClick;
    }

    private void LevelSelectPanelOnElementClick(ScrollElement scrollElement)
    {
        if (scrollElement.IsLocked)
        {
            // With too few coins the click does nothing. Otherwise a confirm dialog appears, and
            // only OK deducts the price, unlocks the element and saves its bought status.
            if (Coins < scrollElement.Price)
            {
                return;
            }
            MessageBox.Show(string.Format(Sl.GetValue("BuyDialog"), scrollElement.Text), new MessageBoxConfig().SetOkAction(s =>
            {
                Coins -= scrollElement.Price;
                scrollElement.IsLocked = false;
                App.UserData.SetAndSaveItemBuyStatus(scrollElement.Name, true);
            }).SetCancelButton(true));
            return;
        }
        MainMenu.Instance.LoadLevel(scrollElement.Name);
    }

}
