namespace ObdaRo.Services
{
    /// <summary>
    /// Where the app keeps its settings across starts.
    /// </summary>
    public interface ISettingsStorage
    {
        string Get(string key);

        void Set(string key, string value);
    }

    public sealed class SettingsService
    {
        public static SettingsService Instance { get; } = new SettingsService();

        /// <summary>
        /// Handed in by the app; without it nothing is kept.
        /// </summary>
        public ISettingsStorage Storage { get; set; }

        private SettingsService()
        {
        }

        /// <summary>
        /// Null when the key is unset.
        /// </summary>
        public string Get(string key)
        {
            return Storage?.Get(key);
        }

        public void Set(string key, string value)
        {
            Storage?.Set(key, value);
        }
    }
}
