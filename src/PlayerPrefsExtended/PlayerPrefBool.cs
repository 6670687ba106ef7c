using UnityEngine;

namespace PlayerPrefsExtended
{
    /// <summary>Stored in PlayerPrefs as the int 1 (true) or 0 (false).</summary>
    public class PlayerPrefBool : PlayerPref<bool>
    {
        public PlayerPrefBool(string key, bool load, bool defaultValue = false) : base(key, load, defaultValue) { }

        protected override bool Read() => PlayerPrefs.GetInt(Key, DefaultValue ? 1 : 0) != 0;
        protected override void Write(bool value) => PlayerPrefs.SetInt(Key, value ? 1 : 0);
    }
}
