/*
 * Keeps an int under Key in Unity PlayerPrefs, and reads and writes it for the PlayerPref<int>
 * base.
 */
using UnityEngine;

namespace PlayerPrefsExtended
{
    public class PlayerPrefInt : PlayerPref<int>
    {
        /// <summary>
        /// Unlike the float version, the caller may choose the default, and it is 0 when omitted.
        /// </summary>
        public PlayerPrefInt(string key, bool load, int defaultValue = 0) : base(key, load, defaultValue) { }

        public void Add(int amount) => Value += amount;

        protected override int Read() => PlayerPrefs.GetInt(Key, DefaultValue);
        protected override void Write(int value) => PlayerPrefs.SetInt(Key, value);
    }
}
