// Stand-in for PCLStorage: its folder and file API over System.IO; LocalStorage is StandIn.HostSettings.DataFolder.
using System.IO;
using System.Threading.Tasks;
using StandIn;

namespace PCLStorage
{
    public enum FileAccess { Read, ReadAndWrite }

    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    /// <summary>
    /// Plugin.BLE-style cancellation is absent here: in PCLStorage, each IFile and IFolder method
    /// also takes an optional CancellationToken, but these take none, so calls that pass a token do
    /// not build against this stub.
    /// </summary>
    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
        Task DeleteAsync();
    }

    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFile> GetFileAsync(string name);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new DesktopFileSystem();
    }

    public class DesktopFileSystem : IFileSystem
    {
        public IFolder LocalStorage => new FileSystemFolder(HostSettings.EnsureFolder(HostSettings.DataFolder));
    }

    public class FileSystemFile : IFile
    {
        public FileSystemFile(string path) { Path = path; }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? File.OpenRead(Path)
                : File.Open(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            return Task.FromResult(stream);
        }

        public Task DeleteAsync()
        {
            if (!File.Exists(Path))
                throw new FileNotFoundException("File does not exist: " + Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }

    public class FileSystemFolder : IFolder
    {
        public FileSystemFolder(string path) { Path = path; }

        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        private string Full(string name) => System.IO.Path.Combine(Path, name);

        public Task<IFile> GetFileAsync(string name)
        {
            if (!File.Exists(Full(name)))
                throw new FileNotFoundException("File does not exist: " + Full(name));
            return Task.FromResult<IFile>(new FileSystemFile(Full(name)));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Full(desiredName);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            if (File.Exists(path))
            {
                if (option == CreationCollisionOption.FailIfExists)
                    throw new IOException("File already exists: " + path);
                if (option == CreationCollisionOption.GenerateUniqueName)
                {
                    var stem = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileNameWithoutExtension(path));
                    var ext = System.IO.Path.GetExtension(path);
                    for (int n = 2; File.Exists(path); n++)
                        path = $"{stem} ({n}){ext}";
                }
            }
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new FileSystemFile(path));
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = Full(desiredName);
            // GenerateUniqueName is not handled for folders: an existing folder is returned
            // unchanged, whereas PCLStorage creates a new folder under a numbered name.
            if (Directory.Exists(path) && option == CreationCollisionOption.FailIfExists)
                throw new IOException("Folder already exists: " + path);
            if (Directory.Exists(path) && option == CreationCollisionOption.ReplaceExisting)
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name)
        {
            var path = Full(name);
            var result = File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists
                : ExistenceCheckResult.NotFound;
            return Task.FromResult(result);
        }
    }
}
