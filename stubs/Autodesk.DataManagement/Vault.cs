// Stand-in for the vault client (Autodesk.DataManagement.Client.Framework). The vault is a sign-in
// service and a server, not rebuilt: login connects to a vault kept in the local folder that the
// VAULT_FOLDER environment variable names (with none, it returns null as a cancelled login does),
// and check-in, get and select act on that folder. An entity's id is a hash of its path in the vault,
// so the folder needs no index of its own.
using System;
using System.IO;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    public interface IEntity
    {
        long Id { get; }
        string Name { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    public class Connection
    {
        internal Connection(string folder)
        {
            Server = folder;
            IsConnected = true;
        }

        public string Server { get; }
        public bool IsConnected { get; internal set; }

        // fileId 0 adds the file to the folder; another id replaces that file with a new version.
        public IEntity CheckInFile(string localPath, long folderId, long fileId, string comment)
        {
            Entity folder = Entities(true).FirstOrDefault(entity => entity.Id == folderId);
            Entity file = Entities(false).FirstOrDefault(entity => entity.Id == fileId);
            if (!IsConnected || folder == null || (fileId != 0 && file == null) || !File.Exists(localPath))
            {
                return null;
            }
            string target = file != null ? file.Path : Path.Combine(folder.Path, Path.GetFileName(localPath));
            File.Copy(localPath, target, true);
            return Entities(false).First(entity => entity.Path == target);
        }

        public string GetFile(string name, string localFolder)
        {
            Entity file = IsConnected ? Entities(false).FirstOrDefault(entity => entity.Name == name) : null;
            if (file == null)
            {
                return null;
            }
            string localPath = Path.Combine(localFolder, file.Name);
            File.Copy(file.Path, localPath, true);
            return localPath;
        }

        internal Entity[] Entities(bool folders)
        {
            string[] paths = folders
                ? new[] { Server }.Concat(Directory.GetDirectories(Server, "*", SearchOption.AllDirectories)).ToArray()
                : Directory.GetFiles(Server, "*", SearchOption.AllDirectories);
            return paths.Select(path => new Entity(this, path)).ToArray();
        }
    }

    internal class Entity : IEntity
    {
        internal Entity(Connection connection, string path)
        {
            Path = path;
            string vaultPath = "$" + path.Substring(connection.Server.Length).Replace('\\', '/');
            Name = vaultPath == "$" ? vaultPath : System.IO.Path.GetFileName(path);
            // FNV-1a over the vault path, kept positive.
            ulong hash = 14695981039346656037ul;
            foreach (char c in vaultPath)
            {
                hash = (hash ^ c) * 1099511628211ul;
            }
            Id = (long)(hash >> 1);
        }

        public long Id { get; }
        public string Name { get; }
        internal string Path { get; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms.Settings
{
    public class LoginSettings
    {
        public enum AutoLoginModeValues
        {
        }

        public AutoLoginModeValues AutoLoginMode { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Forms
{
    public static class Library
    {
        public static Connection Login(Settings.LoginSettings settings)
        {
            string folder = Environment.GetEnvironmentVariable("VAULT_FOLDER");
            return Directory.Exists(folder) ? new Connection(Path.GetFullPath(folder).TrimEnd('/', '\\')) : null;
        }

        // No one sits at the selection dialog: it picks the entity of that kind written last.
        public static IEntity SelectEntity(Connection connection, bool folder)
        {
            return connection.Entities(folder).OrderByDescending(entity => Directory.GetLastWriteTimeUtc(((Entity)entity).Path)).FirstOrDefault();
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault
{
    public static class Library
    {
        public static ConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    public class ConnectionManager
    {
        public void LogOut(Connection connection)
        {
            connection.IsConnected = false;
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Forms
{
    public static class Library
    {
        public static ApplicationPreferences ApplicationPreferences { get; } = new ApplicationPreferences();
    }

    public class ApplicationPreferences
    {
        // The login dialog's preferences live only in this process.
        public void Save()
        {
        }
    }
}
