// Stand-in for CredentialManagement.Credential (not served): reads, writes and deletes a Windows credential through
// the served Meziantou.Framework.Win32.CredentialManager.
using Meziantou.Framework.Win32;

namespace CredentialManagement;

public enum CredentialType
{
    Generic = 1
}

public enum PersistanceType
{
    Session = 1,
    LocalComputer = 2,
    Enterprise = 3
}

public class Credential : IDisposable
{
    public string Target { get; set; } = string.Empty;

    public CredentialType Type { get; set; } = CredentialType.Generic;

    public string? Password { get; set; }

    public PersistanceType PersistanceType { get; set; } = PersistanceType.LocalComputer;

    public bool Load()
    {
        var stored = CredentialManager.ReadCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);
        if (stored == null)
            return false;
        Password = stored.Password;
        return true;
    }

    public bool Save()
    {
        CredentialManager.WriteCredential(Target, Environment.UserName, Password ?? string.Empty,
            (CredentialPersistence)PersistanceType, (Meziantou.Framework.Win32.CredentialType)Type);
        return true;
    }

    public bool Delete() => CredentialManager.TryDeleteCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);

    public void Dispose()
    {
    }
}
