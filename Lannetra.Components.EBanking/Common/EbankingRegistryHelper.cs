using Lannetra.Components.EBanking.Interface;
using Microsoft.Win32;

namespace Lannetra.Components.EBanking.Common;

/// <summary>
/// Reads the e-banking flags (DWORD 1 = on) under HKCU\Software\Tallatix\EBanking.
/// </summary>
public class EbankingRegistryHelper : IEbankingRegistryHelper
{
    internal const string KeyName = @"Software\Tallatix\EBanking";

    public bool UseMt940ForAccountMovements() => IsSet("UseMt940ForAccountMovements");

    public bool DeactivateVopEnabled() => IsSet("DeactivateVop");

    public bool IsDdbacNetActivated() => IsSet("DdbacNetActivated");

    private static bool IsSet(string name)
    {
        using var key = Registry.CurrentUser.OpenSubKey(KeyName);
        return key?.GetValue(name)?.ToString() == "1";
    }
}
