/*
 * Runs the level-editor scene: at Awake it loads the placeable item prefabs, registers each with
 * the item panel and rebuilds App.CustomLevel if one exists, otherwise starting a new one. Placed
 * items live in _levelItems, and each one's click event is wired to OnLevelItemClicked. _levelItem
 * holds the single selected item: SelectLevelItem and UnselectLevelItem keep it, the selection
 * panel and the properties panel in step, and clone and delete act on it. Saving copies the scene
 * into App.CustomLevel, takes a screenshot, writes the level through CustomLevelsManager and moves
 * the stored record when the level was renamed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditor : MonoBehaviour
{
	[SerializeField]
	private CameraScrollAndZoom _cameraScrollAndZoom;
	[SerializeField]
	private LevelItem _stickmanZone;
	[SerializeField]
	private SelectedItemPanel _selectedItemPanel;
	[SerializeField]
	private LevelEditorItemPanel _levelEditorItemPanel;
	[SerializeField]
	private LevelEditorItemPropertiesPanel _levelEditorItemPropertiesPanel;
	[SerializeField]
	private LevelEditorOptionsPanel _levelEditorOptionsPanel;
	[SerializeField]
	private Button _levelEditorOptionsButton;
	[SerializeField]
	private Renderer _grid;
	
	/// <summary>
	/// Every placed item, in creation order; screenshot bounds and the saved level are built from
	/// this list.
	/// </summary>
	private readonly List<LevelItem> _levelItems = new List<LevelItem>();
	/// <summary>
	/// Prefabs keyed by their Name, the same key saved levels use to recreate items.
	/// </summary>
	private readonly Dictionary<string, LevelItem> _levelItemsPrefabs = new Dictionary<string, LevelItem>();
	
	/// <summary>
	/// Currently selected item, or null when nothing is selected.
	/// </summary>
	private LevelItem _levelItem;
	/// <summary>
	/// Last zoom bucket, orthographicSize / 30 truncated, so the grid material is only touched when
	/// the bucket changes.
	/// </summary>
	private int _ortho;

	private void Awake()
	{
		Time.timeScale = 1.0f;

		MusicManager.Init();
		MusicManager.StopMusic(false);

		App.Init();
		
		_selectedItemPanel.Hide();

		var levelItemsPrefabs = new List<LevelItem>(Resources.LoadAll<LevelItem>("LevelEditorItems"));
		// Sorting by Order sets the order of the icons in the item panel.
		levelItemsPrefabs.Sort((item1, item2) => item1.Order.CompareTo(item2.Order));
		foreach (var levelItem in levelItemsPrefabs)
		{
			// Dictionary.Add throws on a repeated key, so two prefabs with the same Name stop
			// Awake here.
			_levelItemsPrefabs.Add(levelItem.Name, levelItem);
			_levelEditorItemPanel.AddItemIcon(levelItem);
		}

		if (App.CustomLevel != null)
		{
			LoadLevel(App.CustomLevel.LevelItemsInfo);
		}
		else
		{
			App.CustomLevel = new CustomLevel("CustomLevel");
		}

		_levelEditorOptionsButton.onClick.AddListener(() =>
		{
			if (_levelEditorOptionsPanel.gameObject.activeSelf)
			{
				_levelEditorOptionsPanel.Hide();
			}
			else
			{
				// The level is refreshed from the scene before the panel shows IsValid, so
				// validity reflects the current layout.
				App.CustomLevel.FillLevelItems(_levelItems, _stickmanZone.IsIntersected);
				_levelEditorOptionsPanel.Show(App.CustomLevel.Name, App.CustomLevel.IsValid);
			}
			
			UnselectLevelItem();
		});
		
		_stickmanZone.OnLevelItemClicked += OnLevelItemClicked;

		_levelEditorItemPropertiesPanel.OnCloneItemClicked += OnCloneItemClicked;
		_levelEditorItemPropertiesPanel.OnDeleteItemClicked += OnDeleteItemClicked;
		_levelEditorItemPropertiesPanel.gameObject.SetActive(false);

		_levelEditorOptionsPanel.OnSaveLevelClicked += OnSaveLevelClicked;
	}

	private void Update()
	{
		// Example: orthographicSize 45 gives bucket 1, so the grid tiling is the grid's world
		// scale divided by 3; size 20 gives bucket 0 and the full scale is used.
		var ortho = (int) (_cameraScrollAndZoom.Camera.orthographicSize/30f);
		if (ortho != _ortho)
		{
			_grid.material.mainTextureScale = new Vector2(_grid.transform.lossyScale.x, _grid.transform.lossyScale.y)/(ortho > 0 ? 3 : 1);
			_ortho = ortho;
		}
		
		// A press inside the camera zone clears the selection; an item click then reselects
		// through OnLevelItemClicked.
		if (Input.GetMouseButtonDown(0) && _cameraScrollAndZoom.PointerInZone)
		{
			UnselectLevelItem();
		}
	}

	private void OnDestroy()
	{
		foreach (var levelItem in _levelItems)
		{
			levelItem.OnLevelItemClicked -= OnLevelItemClicked;
		}

		_stickmanZone.OnLevelItemClicked -= OnLevelItemClicked;
		
		_levelEditorItemPropertiesPanel.OnCloneItemClicked -= OnCloneItemClicked;
		_levelEditorItemPropertiesPanel.OnDeleteItemClicked -= OnDeleteItemClicked;
		
		_levelEditorOptionsPanel.OnSaveLevelClicked -= OnSaveLevelClicked;
	}

	public void AddLevelItem(string levelItemName)
	{
		var levelItem = LoadItem(levelItemName); 
		var cameraPosition = _cameraScrollAndZoom.transform.position;
		// The new item appears at the centre of the view but keeps its prefab depth.
		levelItem.transform.position = new Vector3(cameraPosition.x, cameraPosition.y, levelItem.transform.position.z); 
		SelectLevelItem(levelItem);
	}

	private LevelItem LoadItem(string levelItemName)
	{
		// An unknown name throws KeyNotFoundException from the indexer.
		var levelItem = Instantiate(_levelItemsPrefabs[levelItemName]);
		levelItem.OnLevelItemClicked += OnLevelItemClicked;
		// worldPositionStays is false, so the prefab's local transform is kept under the editor.
		levelItem.transform.SetParent(transform, false);
		_levelItems.Add(levelItem);

		return levelItem;
	}
	
	private void LoadLevel(IList<LevelItemInfo> levelItemsInfo)
	{
		_levelItems.Clear();

		// The stickman zone keeps its current scale but gets zero rotation and zero speed.
		_stickmanZone.SetItem(App.CustomLevel.StickmanZonePosition.ToVector3(), new Vector3(0f, 0f, 0f), _stickmanZone.transform.lossyScale, 0);
		_cameraScrollAndZoom.transform.position = App.CustomLevel.CameraPosition.ToVector3();
		_cameraScrollAndZoom.Camera.orthographicSize = App.CustomLevel.CameraOrtho;
		
		foreach (var levelItemInfo in levelItemsInfo)
		{
			var levelItem = LoadItem(levelItemInfo.Name);
			levelItem.SetItem(levelItemInfo.Position.ToVector3(), levelItemInfo.Rotation.ToVector3(), levelItemInfo.Scale.ToVector3(), levelItemInfo.Speed);
		}
	}

	private void SelectLevelItem(LevelItem item)
	{
		if (_levelItem != null)
		{
			// The previous selection is put back under the editor, keeping its world position,
			// before the new one takes over.
			_levelItem.transform.SetParent(transform, true);
		}

		_levelItem = item;
		_levelEditorItemPropertiesPanel.SetItem(_levelItem);
		_selectedItemPanel.Show(_levelItem);
		// The stickman zone can be selected but never cloned or deleted, since its properties
		// panel stays hidden.
		_levelEditorItemPropertiesPanel.gameObject.SetActive(!_levelItem.IsStickmanZone);
	}

	private void UnselectLevelItem()
	{
		if (_levelItem != null)
		{
			_levelItem.transform.SetParent(transform, true);
		}
		
		_levelItem = null;
		_selectedItemPanel.Hide();
		_levelEditorItemPropertiesPanel.gameObject.SetActive(false);
	}

	private byte[] GetScreenshot()
	{
		// Editor UI and the grid are hidden so the capture shows only the level; the stickman zone
		// appears only if IsIntersected is true.
		_stickmanZone.gameObject.SetActive(_stickmanZone.IsIntersected);
		_levelEditorOptionsButton.gameObject.SetActive(false);
		_levelEditorOptionsPanel.gameObject.SetActive(false);
		_levelEditorItemPanel.gameObject.SetActive(false);
		_grid.gameObject.SetActive(false);

		var camera = Camera.main;
		var ortho = camera.orthographicSize;
		var position = camera.transform.position;
		// The rect starts at the origin with zero size, so the framed area always includes (0,0).
		// Example: items spanning x -10..30 and y 0..8 give a 40 x 8 rect centred at (10,4).
		var rect = new Rect();
		foreach (var levelItem in _levelItems)
		{
			if (levelItem.Collider.bounds.min.x < rect.xMin)
			{
				rect.xMin = levelItem.Collider.bounds.min.x;
			}
			if (levelItem.Collider.bounds.min.y < rect.yMin)
			{
				rect.yMin = levelItem.Collider.bounds.min.y;
			}
			if (levelItem.Collider.bounds.max.x > rect.xMax)
			{
				rect.xMax = levelItem.Collider.bounds.max.x;
			}
			if (levelItem.Collider.bounds.max.y > rect.yMax)
			{
				rect.yMax = levelItem.Collider.bounds.max.y;
			}
		}
		camera.transform.position = new Vector3(rect.center.x, rect.center.y,camera.transform.position.z);
		// Half of the longer side becomes the orthographic size; 40 x 8 gives 20.
		camera.orthographicSize = (rect.width > rect.height ? rect.width : rect.height)*0.5f;
		
		var texture = ScreenshotAndBlur.GetScreenshot(camera, 480, 360);
		// Camera zoom and position are restored before anything is reactivated.
		camera.orthographicSize = ortho;
		camera.transform.position = position;
		
		_stickmanZone.gameObject.SetActive(true);
		_levelEditorOptionsButton.gameObject.SetActive(true);		
		_levelEditorOptionsPanel.gameObject.SetActive(true);
		_levelEditorItemPanel.gameObject.SetActive(true);
		_grid.gameObject.SetActive(true);
		
		return texture.EncodeToPNG();
	}
	
	private void OnLevelItemClicked(LevelItem item)
	{
		// Clicking the item already selected, or clicking while the pointer is outside the camera
		// zone, does nothing.
		if (_levelItem == item || !_cameraScrollAndZoom.PointerInZone)
			return;
		
		SelectLevelItem(item);
	}
	
	private void OnCloneItemClicked()
	{
		// Requires a selection. The copy is offset by one unit on x and y and takes the original's
		// rotation, local scale and speed.
		var item = LoadItem(_levelItem.Name);
		
		var currentPosition = _levelItem.transform.position;
		var position = new Vector3(currentPosition.x + 1f, currentPosition.y + 1f, currentPosition.z);
		item.SetItem(position, _levelItem.transform.eulerAngles, _levelItem.transform.localScale, _levelItem.CurrentSpeed);
		
		SelectLevelItem(item);
	}
	
	private void OnDeleteItemClicked()
	{
		// Unsubscribing before Destroy stops the destroyed item from reaching OnLevelItemClicked.
		_levelItem.OnLevelItemClicked -= OnLevelItemClicked;
		
		_selectedItemPanel.Hide();
		_levelEditorItemPropertiesPanel.gameObject.SetActive(false);
		_levelItems.Remove(_levelItem);
		Destroy(_levelItem.gameObject);
		_levelItem = null;
	}

	private void OnSaveLevelClicked()
	{
		App.CustomLevel.FillLevelItems(_levelItems, _stickmanZone.IsIntersected);
		
		App.CustomLevel.StickmanZonePosition = new CustomVector3(_stickmanZone.transform.position);
		App.CustomLevel.CameraPosition = new CustomVector3(_cameraScrollAndZoom.transform.position);
		App.CustomLevel.CameraOrtho = _cameraScrollAndZoom.Camera.orthographicSize;

		// The level is taken out of App.CustomLevels before Update may rename it, and it is added
		// back only after SaveLevel returns true.
		App.CustomLevels.Remove(App.CustomLevel);
		
		// The name must be read before Update, which receives the new name from the options panel.
		var oldName = App.CustomLevel.Name;
		App.CustomLevel.Update(_levelEditorOptionsPanel.LevelName, GetScreenshot());

		if (CustomLevelsManager.SaveLevel(App.CustomLevel))
		{
			// On rename, once the level is saved under its new name, the old file is deleted and
			// its record is moved from "Custom"+old name to "Custom"+new name.
			if (oldName != App.CustomLevel.Name && CustomLevelsManager.CheckLevelExist(oldName))
			{
				CustomLevelsManager.DeleteLevel(oldName);

				var oldRecordValue = App.UserData.GetLevelRecord("Custom" + oldName);
				App.UserData.RemoveLevelRecord("Custom" + oldName);
				App.UserData.SetAndSaveLevelRecord("Custom" + _levelEditorOptionsPanel.LevelName, oldRecordValue);
			}
			App.CustomLevels.Add(App.CustomLevel);
		}
		else
		{
			MessageBox.Show(SimpleLocalization.Models.Sl.GetValue("NotEnoughMemoryDialog"));
		}
	}
}
