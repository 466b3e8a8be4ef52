namespace ObreTo.Services;

public interface ISettingService
{
    Task<T> Get<T>(string key, T defaultValue = default);
    Task Save<T>(string key, T value);
}
