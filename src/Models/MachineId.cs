/*
 * Builds a repeatable hardware fingerprint for the current Windows machine and returns it as a
 * 64-character lowercase hex SHA-256 string. Up to seven sources feed it: BIOS, baseboard, CPU,
 * system disk, a physical adapter's MAC, the registry product id and the SMBIOS UUID. Each source
 * is read by its own helper, which swallows its own failures, so a missing source just drops out.
 * The remaining parts are tagged, sorted, joined with "|" and hashed. If no parts remain, a fixed
 * fallback string is returned, and any unexpected exception gives a second fixed string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Cryptography;
using System.Text;

namespace LandaDex.Models
{
    public static class MachineId
    {
        /// <summary>
        /// Gera um Machine ID único e consistente baseado em hardware
        /// Combina múltiplos identificadores de hardware para criar um ID único e confiável
        /// </summary>
        /// <returns>Machine ID como string</returns>
        public static string GetMachineId()
        {
            try
            {
                // Each entry gets a source tag such as BIOS: or MB:. Equal values from different
                // sources therefore still produce different fingerprints.
                var hardwareFingerprint = new List<string>();

                // 1. Informações do BIOS (mais confiável - fixo no hardware)
                var biosInfo = GetBiosInfo();
                // Helpers return null on failure and an empty string when nothing usable was
                // found. IsNullOrEmpty filters out both, so only sources with data contribute.
                if (!string.IsNullOrEmpty(biosInfo))
                    hardwareFingerprint.Add($"BIOS:{biosInfo}");

                // 2. Informações da placa-mãe (muito confiável)
                var motherboardInfo = GetMotherboardInfo();
                if (!string.IsNullOrEmpty(motherboardInfo))
                    hardwareFingerprint.Add($"MB:{motherboardInfo}");

                // 3. Informações do processador (CPU ID)
                var cpuInfo = GetCpuInfo();
                if (!string.IsNullOrEmpty(cpuInfo))
                    hardwareFingerprint.Add($"CPU:{cpuInfo}");

                // 4. Informações do disco principal (Serial Number)
                var diskInfo = GetPrimaryDiskInfo();
                if (!string.IsNullOrEmpty(diskInfo))
                    hardwareFingerprint.Add($"DISK:{diskInfo}");

                // 5. MAC Address da interface principal (backup)
                var macInfo = GetPrimaryMacAddress();
                // All parts feed one digest. If any value changes between runs, for example a
                // different adapter being up, the whole hash changes.
                if (!string.IsNullOrEmpty(macInfo))
                    hardwareFingerprint.Add($"MAC:{macInfo}");

                // 6. Informações do sistema Windows (Installation ID)
                var windowsInfo = GetWindowsInstallationId();
                // The helper already prefixes its value with PID: or DPID:, so the list entry
                // reads WIN:PID:... or WIN:DPID:....
                if (!string.IsNullOrEmpty(windowsInfo))
                    hardwareFingerprint.Add($"WIN:{windowsInfo}");

                // 7. UUID do sistema
                var uuid = GetSystemUuid();
                if (!string.IsNullOrEmpty(uuid))
                    hardwareFingerprint.Add($"UUID:{uuid}");

                // Se não conseguiu nenhuma informação, retorna um ID padrão
                if (hardwareFingerprint.Count == 0)
                    return "UnknownMachineId";

                // Ordena os componentes para garantir consistência na geração
                hardwareFingerprint.Sort();

                // Gera um hash SHA256 do fingerprint combinado
                return GenerateSha256Hash(string.Join("|", hardwareFingerprint));
            }
            catch (Exception)
            {
                // Em caso de erro crítico, retorna um ID padrão de erro
                return "ErrorMachineId";
            }
        }

        /// <summary>
        /// Reads manufacturer, serial and version from Win32_BIOS and joins the kept fields as M:,
        /// S: and V: parts with "|". Known placeholder texts are left out of the manufacturer and
        /// serial fields.
        /// </summary>
        private static string? GetBiosInfo()
        {
            try
            {
                var info = new List<string>();
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT Manufacturer, SerialNumber, Version FROM Win32_BIOS"))
                {
                    // Every returned instance is appended, so more than one BIOS row adds more
                    // parts to the same string.
                    foreach (ManagementObject bios in searcher.Get())
                    {
                        var manufacturer = bios["Manufacturer"]?.ToString()?.Trim();
                        var serialNumber = bios["SerialNumber"]?.ToString()?.Trim();
                        var version = bios["Version"]?.ToString()?.Trim();

                        if (!string.IsNullOrEmpty(manufacturer) && manufacturer != "To be filled by O.E.M.")
                            info.Add($"M:{manufacturer}");
                        if (!string.IsNullOrEmpty(serialNumber) && serialNumber != "To be filled by O.E.M." && serialNumber != "System Serial Number")
                            info.Add($"S:{serialNumber}");
                        if (!string.IsNullOrEmpty(version))
                            info.Add($"V:{version}");
                    }
                }
                // If no field was kept, this joins to an empty string, which the caller treats the
                // same as a failure.
                return string.Join("|", info);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Follows the BIOS reader's pattern for Win32_BaseBoard and produces M:, P: and S: parts.
        /// A placeholder is filtered from manufacturer and product, and two placeholders are
        /// filtered from the serial.
        /// </summary>
        private static string? GetMotherboardInfo()
        {
            try
            {
                var info = new List<string>();
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT Manufacturer, Product, SerialNumber FROM Win32_BaseBoard"))
                {
                    foreach (ManagementObject board in searcher.Get())
                    {
                        var manufacturer = board["Manufacturer"]?.ToString()?.Trim();
                        var product = board["Product"]?.ToString()?.Trim();
                        var serial = board["SerialNumber"]?.ToString()?.Trim();

                        if (!string.IsNullOrEmpty(manufacturer) && manufacturer != "To be filled by O.E.M.")
                            info.Add($"M:{manufacturer}");
                        if (!string.IsNullOrEmpty(product) && product != "To be filled by O.E.M.")
                            info.Add($"P:{product}");
                        if (!string.IsNullOrEmpty(serial) && serial != "To be filled by O.E.M." && serial != "Base Board Serial Number")
                            info.Add($"S:{serial}");
                    }
                }
                return string.Join("|", info);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds name, processor id and manufacturer for each Win32_Processor instance, with no
        /// placeholder filtering. Each returned processor contributes its own group of parts.
        /// </summary>
        private static string? GetCpuInfo()
        {
            try
            {
                var info = new List<string>();
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT Name, ProcessorId, Manufacturer FROM Win32_Processor"))
                {
                    foreach (ManagementObject cpu in searcher.Get())
                    {
                        var name = cpu["Name"]?.ToString()?.Trim();
                        var processorId = cpu["ProcessorId"]?.ToString()?.Trim();
                        var manufacturer = cpu["Manufacturer"]?.ToString()?.Trim();

                        if (!string.IsNullOrEmpty(name))
                            info.Add($"N:{name}");
                        if (!string.IsNullOrEmpty(processorId))
                            info.Add($"ID:{processorId}");
                        if (!string.IsNullOrEmpty(manufacturer))
                            info.Add($"M:{manufacturer}");
                    }
                }
                return string.Join("|", info);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Walks WMI associations from the system drive letter to its partitions, then to the disk
        /// drives behind them. It collects serial, model and manufacturer as S:, M: and MFG: parts.
        /// If that walk yields nothing, it falls back to the first fixed disk listed.
        /// </summary>
        private static string? GetPrimaryDiskInfo()
        {
            try
            {
                var info = new List<string>();

                // Pega a letra do drive onde o Windows está instalado
                var windowsDrive = Path.GetPathRoot(Environment.SystemDirectory);

                // Primeiro, tenta obter informações do disco principal
                using (var diskSearcher = new ManagementObjectSearcher(
                    $"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{windowsDrive}'}} WHERE AssocClass=Win32_LogicalDiskToPartition"))
                {
                    foreach (ManagementObject partition in diskSearcher.Get())
                    {
                        // Busca o disco físico associado à partição
                        using (var partitionSearcher = new ManagementObjectSearcher(
                            $"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{windowsDrive}'}} WHERE AssocClass=Win32_LogicalDiskToPartition"))
                        {
                            foreach (ManagementObject part in partitionSearcher.Get())
                            {
                                // For each partition, queries the disk drives linked to it. The
                                // partition's DeviceID is interpolated into the query text as is.
                                using (var physicalDriveSearcher = new ManagementObjectSearcher(
                                    $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{part["DeviceID"]}'}} WHERE AssocClass=Win32_DiskDriveToDiskPartition"))
                                {
                                    foreach (ManagementObject drive in physicalDriveSearcher.Get())
                                    {
                                        // These fields are only trimmed and checked for emptiness.
                                        // Unlike BIOS and baseboard, no placeholder texts are
                                        // filtered.
                                        var serial = drive["SerialNumber"]?.ToString()?.Trim();
                                        var model = drive["Model"]?.ToString()?.Trim();
                                        var manufacturer = drive["Manufacturer"]?.ToString()?.Trim();

                                        if (!string.IsNullOrEmpty(serial))
                                            info.Add($"S:{serial}");
                                        if (!string.IsNullOrEmpty(model))
                                            info.Add($"M:{model}");
                                        if (!string.IsNullOrEmpty(manufacturer))
                                            info.Add($"MFG:{manufacturer}");
                                    }
                                }
                            }
                        }
                    }
                }

                // Se não conseguiu info do disco principal, pega o primeiro disco físico disponível
                if (info.Count == 0)
                {
                    // The fallback is limited to drives whose MediaType is the fixed-disk value,
                    // so removable drives are not chosen.
                    using (var diskSearcher = new ManagementObjectSearcher(
                        "SELECT SerialNumber, Model, Manufacturer FROM Win32_DiskDrive WHERE MediaType='Fixed hard disk media'"))
                    {
                        foreach (ManagementObject disk in diskSearcher.Get())
                        {
                            var serial = disk["SerialNumber"]?.ToString()?.Trim();
                            var model = disk["Model"]?.ToString()?.Trim();
                            var manufacturer = disk["Manufacturer"]?.ToString()?.Trim();

                            if (!string.IsNullOrEmpty(serial))
                                info.Add($"S:{serial}");
                            if (!string.IsNullOrEmpty(model))
                                info.Add($"M:{model}");
                            if (!string.IsNullOrEmpty(manufacturer))
                                info.Add($"MFG:{manufacturer}");

                            // Stops after the first drive returned, even if it had no usable
                            // fields. WMI's enumeration order decides which disk that is.
                            break; // Apenas o primeiro disco
                        }
                    }
                }

                // An empty list gives an empty string here, which drops the DISK part in the
                // caller.
                return string.Join("|", info);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the MAC of the first adapter that is up, not loopback, and whose description
        /// lacks "virtual", "vmware" or "hyper-v". Returns null when no adapter qualifies.
        /// </summary>
        private static string? GetPrimaryMacAddress()
        {
            try
            {
                // Descriptions are lowercased with the current culture before matching. Adapters
                // are ordered by ascending Speed, so the slowest qualifying adapter is tried
                // first.
                var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni =>
                        ni.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                        ni.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback &&
                        !ni.Description.ToLower().Contains("virtual") &&
                        !ni.Description.ToLower().Contains("vmware") &&
                        !ni.Description.ToLower().Contains("hyper-v")
                    )
                    .OrderBy(ni => ni.Speed)
                    .ToList();

                foreach (var ni in networkInterfaces)
                {
                    var mac = ni.GetPhysicalAddress();
                    // PhysicalAddress.ToString gives uppercase hex with no separators. An all-zero
                    // value, or one that is not exactly 12 digits, is skipped: a 6-byte MAC gives
                    // 12 digits, but an 8-byte address gives 16.
                    if (mac.ToString() != "000000000000" && mac.ToString().Length == 12)
                    {
                        return mac.ToString();
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads ProductId under the Windows NT CurrentVersion key and returns it as PID:&lt;id&gt;
        /// when present. Otherwise a non-empty DigitalProductId blob is Base64-encoded and hashed
        /// with the same salted SHA-256. It is then returned as DPID: followed by the first 16 hex
        /// characters.
        /// </summary>
        private static string? GetWindowsInstallationId()
        {
            try
            {
                // Tenta obter o Product ID do Windows
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    // key is null when the subkey cannot be opened, so both reads go through ?.
                    // and yield null instead of throwing.
                    var productId = key?.GetValue("ProductId")?.ToString();
                    var digitalProductId = key?.GetValue("DigitalProductId") as byte[];

                    if (!string.IsNullOrEmpty(productId))
                        return $"PID:{productId}";

                    if (digitalProductId != null && digitalProductId.Length > 0)
                    {
                        // Converte os bytes para Base64 e gera um hash
                        var hash = GenerateSha256Hash(Convert.ToBase64String(digitalProductId));
                        // Keeping 16 of the 64 hex characters keeps 64 bits of the digest.
                        // Substring cannot overrun because the hash string is always 64 characters
                        // long.
                        return $"DPID:{hash.Substring(0, 16)}"; // Usa apenas os primeiros 16 caracteres
                    }
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the first Win32_ComputerSystemProduct UUID that is non-empty and not the all-F
        /// value, or null if there is none.
        /// </summary>
        private static string? GetSystemUuid()
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher(
                    "SELECT UUID FROM Win32_ComputerSystemProduct"))
                {
                    foreach (ManagementBaseObject obj in searcher.Get())
                    {
                        // Returns as soon as an acceptable row is found, so at most one UUID is
                        // used even if several rows come back.
                        var uuid = ((ManagementObject)obj)["UUID"]?.ToString()?.Trim();
                        if (!string.IsNullOrEmpty(uuid) && uuid != "FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF")
                            return uuid;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps the input between a fixed prefix and suffix, encodes it as UTF-8 and computes
        /// SHA-256. Each of the 32 digest bytes is written as two lowercase hex digits, giving 64
        /// characters. Equal input always gives equal output, which is what keeps the machine id
        /// the same across runs.
        /// </summary>
        private static string GenerateSha256Hash(string input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // Adiciona um salt fixo para garantir consistência
                var saltedInput = $"Talbevio_MachineId_" + input + "_Salt2024";
                var hashBytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(saltedInput));
                var sb = new StringBuilder();
                foreach (var b in hashBytes)
                {
                    // "x2" pads each byte to two digits, so 0x0A becomes "0a" rather than "a" and
                    // the length stays fixed.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
