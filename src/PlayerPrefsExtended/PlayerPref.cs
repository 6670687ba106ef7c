namespace PlayerPrefsExtended
{
    /// <summary>
    /// A PlayerPrefs value held in memory. Set changes only the memory copy; Save writes it to
    /// PlayerPrefs, Revert reads PlayerPrefs again and drops unsaved changes.
    /// </summary>
    public abstract class PlayerPref<T>
    {
        protected PlayerPref(string key, bool load, T defaultValue)
        {
            Key = key;
            DefaultValue = defaultValue;
            Value = defaultValue;
            if (load) Revert();
        }

        protected string Key { get; private set; }
        protected T DefaultValue { get; private set; }
        public T Value { get; protected set; }

        public void Set(T value) => Value = value;

        public void Save()
        {
            Write(Value);
            UnityEngine.PlayerPrefs.Save();
        }

        public void SetAndSave(T value)
        {
            Set(value);
            Save();
        }

        public void Revert() => Value = Read();

        protected abstract T Read();
        protected abstract void Write(T value);
    }
}
