using System.Linq;

namespace Fentevo.Application.Repositories
{
    public static class SettingsRepository
    {
        /// <summary>The stored value of the setting, or defaultValue when it is not set.</summary>
        public static string GetValue(string key, string defaultValue)
        {
            Setting setting = DataStore.Data.Settings.FirstOrDefault(s => s.Key == key);
            return setting == null ? defaultValue : setting.Value;
        }
    }
}
