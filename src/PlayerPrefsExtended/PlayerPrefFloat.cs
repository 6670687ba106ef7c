/*
 * Keeps a float under Key in Unity PlayerPrefs, and reads and writes it for the PlayerPref<float>
 * base.
 */
using UnityEngine;

namespace PlayerPrefsExtended
{
    public class PlayerPrefFloat : PlayerPref<float>
    {
        /// <summary>
        /// The default passed to the base is always 0f, so a key that was never saved reads as 0.
        /// </summary>
        public PlayerPrefFloat(string key, bool load) : base(key, load, 0f) { }

        public void Add(float amount) => Value += amount;

        protected override float Read() => PlayerPrefs.GetFloat(Key, DefaultValue);
        protected override void Write(float value) => PlayerPrefs.SetFloat(Key, value);
    }
}
