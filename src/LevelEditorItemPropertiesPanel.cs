/*
 * Panel for the selected editor item. The clone and delete buttons raise events, a slider edits
 * the speed of items that have one, and each frame a BoxCollider is resized to the panel's width.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Slider = UnityEngine.UI.Slider;

[RequireComponent(typeof (BoxCollider))]
public class LevelEditorItemPropertiesPanel : MonoBehaviour
{
    [SerializeField] private Slider _slider;
    [SerializeField] private Text _sliderText;
    [SerializeField] private Button _cloneButton;
    [SerializeField] private Button _deleteButton;

    private BoxCollider _collider;
    private RectTransform _rectTransform;

    public event System.Action OnCloneItemClicked;
    public event System.Action OnDeleteItemClicked;

    private void Awake()
    {
        _collider = GetComponent<BoxCollider>();
        _rectTransform = GetComponent<RectTransform>();

        _cloneButton.onClick.AddListener(() =>
        {
            if (OnCloneItemClicked != null)
                OnCloneItemClicked();
        });

        _deleteButton.onClick.AddListener(() =>
        {
            if (OnDeleteItemClicked != null)
                OnDeleteItemClicked();
        });
    }

    private void Update()
    {
        // Keeps the collider left of the pivot: width 300 gives centre -150, spanning -300 to 0.
        _collider.center = new Vector3(-_rectTransform.sizeDelta.x*0.5f, _collider.center.y, _collider.center.z);
        _collider.size = new Vector3(_rectTransform.sizeDelta.x, _collider.size.y, _collider.size.z);
    }

    public void SetItem(LevelItem item)
    {
        // Items with no speed range get no slider.
        if (item.MaxSpeed == 0)
        {
            _slider.gameObject.SetActive(false);
            return;
        }

        // Listeners are removed first, so setting the range and value below can't write into the
        // previous item.
        _slider.onValueChanged.RemoveAllListeners();
        _slider.gameObject.SetActive(true);
        _slider.maxValue = item.MaxSpeed;
        _slider.minValue = -item.MaxSpeed;
        _slider.value = item.CurrentSpeed;
        _sliderText.text = Sl.GetValue("SPEED:") + " " + item.CurrentSpeed;

        _slider.onValueChanged.AddListener(arg =>
        {
            // The float is truncated and SetCurrentSpeed then clamps it; the label shows the
            // clamped result.
            item.SetCurrentSpeed((int)arg);
            _sliderText.text = Sl.GetValue("SPEED:") + " " + item.CurrentSpeed;
        });
    }
}
