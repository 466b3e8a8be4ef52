/*
 * Wraps MAUI Preferences behind ISettingService; both calls run synchronously and return tasks
 * that are already complete.
 */
namespace ObreTo.Services;
public class SettingService : ISettingService
{
    public Task<T> Get<T>(string key, T defaultValue = default)
    {
        T value = Preferences.Default.Get(key, defaultValue);
        return Task.FromResult(value);
    }

    public Task Save<T>(string key, T value)
    {
        Preferences.Default.Set(key, value);
        return Task.CompletedTask;
    }
}
