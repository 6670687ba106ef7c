/*
 * Fetches a remote notification list at most once per interval, caches the text in PlayerPrefs,
 * and keeps only entries meant for this app that still have shows left. Init must run first. Load
 * is a coroutine that either reparses the cached text or downloads, parses and caches fresh text,
 * then passes the list to an optional callback. Each notification keeps its remaining show count
 * in PlayerPrefs under a key built from its name.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class VGNotificate
{
	private const string PUBLIC_LINK = "http://notifications.example/Notifications/Notifications.txt";
	private const string TEST_LINK = "http://notifications.example/Notifications/Notifications%20test.txt";
	
	private static bool _test;
	private static string _appName;
	private static TimeSpan _frequency;
	
	public static bool IsLoading { get; private set; }
	/// <summary>
	/// Notifications
	/// </summary>
	public static List<VGNotification> Notifications { get; private set; }
	
	/// <param name="appName">Работает, только если правильно указано имя приложения.</param>
	public static void Init(string appName, TimeSpan frequency, bool test = false) 
	{
		Notifications = new List<VGNotification>();
		
		_appName = appName;
		_frequency = frequency;
		_test = test;
	}

	public static IEnumerator Load(float timeout = 3, Action<List<VGNotification>> onLoadedAction = null)
	{
		if (String.IsNullOrEmpty(_appName))
		{
			Debug.LogWarning(typeof(VGNotificate).Name + " is not inited!");
			yield break;
		}
		
		if (IsLoading)
		{
			Debug.LogWarning(typeof(VGNotificate).Name + " is already loading!");
			yield break;
		}
		
		IsLoading = true;

		// With no stored time, the default DateTime is used, so the first Load downloads unless
		// the interval is enormous.
		DateTime lastLoad = DateTime.Parse(PlayerPrefs.GetString(typeof(VGNotification).Name + ": Last Load", new DateTime().ToString()));
		
		// Inside the interval since the last successful download, the cached text is reparsed
		// instead of requested.
		if (DateTime.Now.Subtract(lastLoad).CompareTo(_frequency) == -1)
		{
			Notifications = Parse(PlayerPrefs.GetString(typeof(VGNotification).Name + ": Loaded Cache"));
			
			if (onLoadedAction != null)
				onLoadedAction(Notifications);
		}
		else
		{
			using (WWW www = new WWW(_test ? TEST_LINK : PUBLIC_LINK)) 
			{
				float realtime = Time.realtimeSinceStartup; // без учета TimeScale
				
				// ждем
				while (Time.realtimeSinceStartup - realtime < timeout)
				{
					// при ошибке isDone тоже будет true
					if (www.isDone) 
					{
						// isDone is also true after a failed request: then the cached text is read,
						// and the cache and the last-load time are kept.
						bool loaded = String.IsNullOrEmpty(www.error);
						Notifications = Parse(loaded ? www.text : PlayerPrefs.GetString(typeof(VGNotification).Name + ": Loaded Cache"));
						
						// кешируем
						if (loaded)
						{
							PlayerPrefs.SetString(typeof(VGNotification).Name + ": Loaded Cache", www.text);
							// The last-load time is saved only when the request succeeded before the
							// timeout; a timed-out request leaves IsLoading false and calls no
							// callback.
							PlayerPrefs.SetString(typeof(VGNotification).Name + ": Last Load", DateTime.Now.ToString());
						}
						
						// колбек
						if (onLoadedAction != null)
							onLoadedAction(Notifications);

						break;
					}
					
					yield return new WaitForEndOfFrame(); // жмем
				}
			}
		}
		
		// Reached after a cache read, a handled response or a timeout, so a later Load can run
		// again.
		IsLoading = false;
	}
	
	/// <summary>
	/// Each {...} block becomes a dictionary, and quoted strings inside it alternate as key and
	/// value, so {"name":"a","shows":"3"} yields name=a and shows=3. A block ends at its first
	/// closing brace. A repeated key in one block makes Add throw; the catch logs it, parsing
	/// stops, and the blocks read so far are kept.
	/// </summary>
	private static List<VGNotification> Parse(string text)
	{
		// читаем данные в формате JSON без использования алгоритмов парсинга XML
		// и без учета объекта data
		
		List<Dictionary<string, string>> data = new List<Dictionary<string, string>>();
		int index = -1;

		try
		{
			for (int i = 0; i < text.Length; i++)
			{
				int j = 0;
				
				i = text.IndexOf("{", i, StringComparison.Ordinal);
				
				if (i < 0)
					break;
				
				j = text.IndexOf("}", i + 1, StringComparison.Ordinal);
				
				if (j < 0)
					break;
				
				data.Add(new Dictionary<string, string>());
				
				index++;
				
				string key = String.Empty;
				
				for (int i2 = i; i2 < j; i2++)
				{
					int j2 = 0;
					
					i2 = text.IndexOf("\"", i2, StringComparison.Ordinal);
					
					if ((i2 < 0) || (i2 >= j))
						break;
					
					j2 = text.IndexOf("\"", i2 + 1, StringComparison.Ordinal);
					
					if (j2 < 0)
						break;
					
					if (String.IsNullOrEmpty(key))
					{
						key = text.Substring(i2 + 1, j2 - i2 - 1);
						data[index].Add(key, String.Empty);
						i2 = j2 + 1;
					}
					else
					{
						data[index][key] = text.Substring(i2 + 1, j2 - i2 - 1);
						key = String.Empty;
						i2 = j2 + 1;
					}
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogError(typeof (VGNotificate).Name + " " + e);
		}
		
		List<VGNotification> notifications = new List<VGNotification>();
		
		foreach (Dictionary<string, string> notification in data)
		{
			// An appName of -X hides the entry from app X, and any other non-empty value shows it
			// only to that app. A missing or empty appName shows it to every app.
			if (notification.ContainsKey("appName") && !String.IsNullOrEmpty(notification["appName"]))
			{
				if ((notification["appName"][0] == '-') && (notification["appName"].Substring(1) == _appName))
					continue;

				if ((notification["appName"][0] != '-') && (notification["appName"] != _appName))
					continue;
			}
			
			// Constructing the notification seeds its stored show count the first time its name is
			// seen, and IsCompleted reads that count.
			VGNotification n = new VGNotification(notification);
			
			if (!n.IsCompleted)
				notifications.Add(n);
		}
		
		return notifications;
	}
	
	public class VGNotification
	{
		private readonly Dictionary<string, string> _data;
		
		private readonly string _key;
		
		/// <summary>
		/// The count is stored only once per name. A shows value that is missing, unparsable or
		/// zero becomes 1.
		/// </summary>
		public VGNotification(Dictionary<string, string> data) 
		{
			_data = data;
			
			if (String.IsNullOrEmpty(this["name"]))
				return;
			
			_key = typeof(VGNotification).Name + " " + this["name"];
			
			if (PlayerPrefs.HasKey(_key))
				return;
			
			// неограничен показов
			// или если показов всего одно
			int i = 0;
			Int32.TryParse(this["shows"], out i);
			if (i == 0)
				i = 1;
			
			PlayerPrefs.SetInt(_key, i);
			PlayerPrefs.Save();
		}
		
		public string this[string key]
		{
			// Missing keys read as null instead of throwing.
			get { return _data.ContainsKey(key) ? _data[key] : null; }
		}
		
		public bool IsCompleted
		{
			get
			{
				// An entry without a name has no key, so it is never completed and SetShown and
				// SetCompleted ignore it.
				if (String.IsNullOrEmpty(_key))
					return false;

				// Done at zero or below: shows 3 is completed after three SetShown calls.
				return PlayerPrefs.GetInt(_key) <= 0;
			}
		}	
		
		/// <summary>
		/// Не показывать уведомление даже если количество показов не исчерпано.
		/// </summary>
		public void SetCompleted()
		{
			if (String.IsNullOrEmpty(_key))
				return;
			
			PlayerPrefs.SetInt(_key, 0);
			PlayerPrefs.Save();
		}
		
		/// <summary>
		/// Указать, что уведомление было показано пользователю.
		/// </summary>
		public void SetShown()
		{
			if (String.IsNullOrEmpty(_key))
				return;
			
			PlayerPrefs.SetInt(_key, PlayerPrefs.GetInt(_key) - 1);
			PlayerPrefs.Save();
		}
	}
}
