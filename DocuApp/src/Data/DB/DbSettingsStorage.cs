/*
 * Keeps each setting as a key and value row, opening and disposing a new DBContext on every call,
 * so nothing is cached between calls.
 */
using DocuApp.Model.Data.DB;
using ObdaRo.Services;

namespace DocuApp.Data.DB {
  /// <summary>
  /// Keeps the settings of <see cref="SettingsService"/> in the DbSetting table.
  /// </summary>
  public class DbSettingsStorage : ISettingsStorage {
    public string Get(string key) {
      using (var context = new DBContext()) {
        // An absent key gives null, which SettingsService passes on as unset.
        return context.Settings.FirstOrDefault(x => x.Key == key)?.Value;
      }
    }

    public void Set(string key, string value) {
      using (var context = new DBContext()) {
        // A new key inserts a row; a known key overwrites the value of the first row found for it.
        var setting = context.Settings.FirstOrDefault(x => x.Key == key);
        if (setting == null) {
          context.Settings.Insert(new DbSetting { Key = key, Value = value });
        }
        else {
          setting.Value = value;
          context.Settings.Update(setting);
        }
      }
    }
  }
}
