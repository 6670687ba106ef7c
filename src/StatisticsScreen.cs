/*
 * Builds one row per StatisticsName value by cloning a template Text. Each row's label gets the
 * localized name, and the clone's first child Text gets the user's count for that statistic.
 */
using System;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public class StatisticsScreen : BaseMenuScreen
{
	[SerializeField] private Text _statItem;

	private void Start()
	{
		foreach (StatisticsName name in Enum.GetValues(typeof(StatisticsName)))
		{
			Text statItem = Instantiate(_statItem);
			statItem.transform.SetParent(_statItem.transform.parent, false);
			statItem.gameObject.SetActive(true);

			statItem.text = Sl.GetValue(name.ToString());

			Text value = statItem.transform.GetChild(0).GetComponent<Text>();

			int number = App.UserData.GetStatistics(name);

			value.text = number.ToString();
		}
	}
}
