namespace ObreTo.Services;

public interface IFolderPicker
{
    Task<string> PickFolder(string baseFolder);
}
