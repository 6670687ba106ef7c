/*
 * Builds the replay list. Init creates one ReplayScrollElement per App.ReplaysData entry, in the
 * dictionary's enumeration order, under the content container. Element clicks come back through
 * PerformElementClick and are raised as ElementClick.
 */
using UnityEngine;
using ReplaySystem;
using System.Collections.Generic;
using System;

public class ReplaySelectPanel : MonoBehaviour
{
	private ReplayScrollElement[] _elements;
	[SerializeField]
	private ReplayScrollElement _elementPrefab;
	[SerializeField]
	private RectTransform _content;

	public event Action<ReplayScrollElement> ElementClick;

	public void Init ()
	{
		_elements	= new ReplayScrollElement[App.ReplaysData.Count];
		int i		= 0;
		foreach (KeyValuePair<string, DismountData> data in App.ReplaysData)
		{
			ReplayScrollElement replayElement	= Instantiate(_elementPrefab);
			replayElement.transform.SetParent(_content);
			// Scale is reset after reparenting so the element keeps unit size inside the
			// container.
			replayElement.transform.localScale	= Vector3.one;
			_elements[i]	= replayElement;
			replayElement.Init(this, data.Key, data.Value);
			i++;
		}
	}

	public void PerformElementClick (ReplayScrollElement element)
	{
		// Without subscribers, clicks are ignored.
		if (ElementClick != null)
		{
			ElementClick(element);
		}
	}
}
