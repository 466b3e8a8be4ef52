// Stand-in for CommunityToolkit.Maui's folder picker: there is no dialog, so it picks the folder
// named by the OBRETO_PICK_FOLDER environment variable, else the user's Music (or home) folder.
namespace CommunityToolkit.Maui.Storage;

public class FolderPickerImplementation
{
    public Task<FolderPickerResult> PickAsync(string initialPath, CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        var path = Environment.GetEnvironmentVariable("OBRETO_PICK_FOLDER");
        if (string.IsNullOrEmpty(path))
        {
            path = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            if (!Directory.Exists(path))
                path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        }
        return Task.FromResult(Directory.Exists(path)
            ? new FolderPickerResult(new Folder(path), null)
            : new FolderPickerResult(null, new DirectoryNotFoundException("No such folder: " + path)));
    }
}

public class FolderPickerResult
{
    readonly Exception exception;

    internal FolderPickerResult(Folder folder, Exception exception)
    {
        Folder = folder;
        this.exception = exception;
    }

    public Folder Folder { get; }

    public void EnsureSuccess()
    {
        if (exception != null)
            throw exception;
    }
}

public class Folder
{
    internal Folder(string path) => Path = path;

    public string Path { get; }
}
