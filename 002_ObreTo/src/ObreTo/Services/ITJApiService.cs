namespace ObreTo.Services;

public interface ITJApiService
{
}
