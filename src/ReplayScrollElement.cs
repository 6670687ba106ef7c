/*
 * Shows one saved replay in a scrolling list. Init fills in the name and a localized description,
 * and clicking the element passes it to the owning ReplaySelectPanel. The remove button asks for
 * confirmation. It then deletes the stored replay, removes it from App.ReplaysData and destroys
 * the element. Each frame, the inner content is hidden while the element is off screen and shown
 * again when it scrolls back.
 */
using UnityEngine;
using System.Text;
using SimpleLocalization.Models;
using UnityEngine.UI;
using ReplaySystem;

public class ReplayScrollElement : MonoBehaviour
{
	private RectTransform _rectTransform;
	[SerializeField]
	private Text _nameText;
	[SerializeField]
	private Text _descText;
	[SerializeField]
	private Button _removeButton;
	[SerializeField]
	private GameObject _content;
	public Button Button					{ get; private set; }
	public string ReplayName				{ get; private set; }
	public DismountData ReplayData			{ get; private set; }
	public ReplaySelectPanel Owner			{ get; private set; }

	void Awake ()
	{
		_rectTransform	= GetComponent<RectTransform>();
		Button			= GetComponent<Button>();
		Button.onClick.AddListener(
			delegate
			{
				// Owner is only set by Init, so Init must run before the element can be clicked.
				Owner.PerformElementClick(this);
			}
		);
		_removeButton.onClick.AddListener(
			delegate
			{
				// The localized dialog text gets the replay name through string.Format.
				MessageBox.Show(string.Format(Sl.GetValue("ReplayDeleteDialog"), ReplayName), new MessageBoxConfig()
				                .SetCancelButton()
				                .SetOkAction(
					delegate
					{
						ReplayManager.DeleteReplay(ReplayName);
						App.ReplaysData.Remove(ReplayName);
						Destroy(gameObject);
					}
				)
				);
			}
		);
	}

	void Update ()
	{
		if (_content.activeSelf)
		{
			// The margin is 60% of the element width on each side. For a 200-wide element, content
			// hides at x ≤ -120 or x > Screen.width + 120.
			if (_rectTransform.position.x <= -_rectTransform.rect.width * 0.6f || _rectTransform.position.x > Screen.width + _rectTransform.rect.width * 0.6f)
			{
				_content.SetActive(false);
			}
		}
		else
		{
			// This test is the exact opposite of the hide test, so one frame never both hides and
			// shows the content.
			if (_rectTransform.position.x > -_rectTransform.rect.width * 0.6f && _rectTransform.position.x <= Screen.width + _rectTransform.rect.width * 0.6f)
			{
					_content.SetActive(true);
			}
		}
	}

	void OnDestroy ()
	{
		// Both buttons hold delegates that capture this element, so the listeners are removed when
		// it is destroyed.
		Button.onClick.RemoveAllListeners();
		_removeButton.onClick.RemoveAllListeners();
	}

	public void Init (ReplaySelectPanel owner, string replayName, DismountData data)
	{
		Owner				= owner;
		ReplayName			= replayName;
		ReplayData			= data;
		_nameText.text		= ReplayName;
		StringBuilder builder	= new StringBuilder();
		builder.Append(Sl.GetValue("Level") + ": " + Sl.GetValue(data.LevelName));
		builder.AppendLine();
		// The vehicle line is only added when a vehicle name was recorded.
		if (!string.IsNullOrEmpty(data.VehicleName))
		{
			builder.Append(Sl.GetValue("Vehicle") + ": " + Sl.GetValue(data.VehicleName));
			builder.AppendLine();
		}
		builder.Append(Sl.GetValue("Score") + ": " + data.Score);
		_descText.text		= builder.ToString();
	}
}
