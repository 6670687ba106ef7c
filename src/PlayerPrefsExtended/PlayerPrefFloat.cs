using UnityEngine;

namespace PlayerPrefsExtended
{
    public class PlayerPrefFloat : PlayerPref<float>
    {
        public PlayerPrefFloat(string key, bool load, float defaultValue = 0f) : base(key, load, defaultValue) { }

        public void Add(float amount) => Value += amount;

        protected override float Read() => PlayerPrefs.GetFloat(Key, DefaultValue);
        protected override void Write(float value) => PlayerPrefs.SetFloat(Key, value);
    }
}
