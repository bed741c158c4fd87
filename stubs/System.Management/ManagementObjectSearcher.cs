// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException. Only the
// query the tool makes is answered: "Select * from Win32_Processor" yields one object per processor
// socket of this machine, its NumberOfCores counted from Linux's
// /sys/devices/system/cpu/cpu*/topology (distinct core_id per physical_package_id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private const string CpuRoot = "/sys/devices/system/cpu";
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public IEnumerable<ManagementObject> Get()
        {
            string[] words = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length != 4 || !words[3].Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only \"Select * from Win32_Processor\" is answered: " + queryString);
            }
            return Directory.GetDirectories(CpuRoot, "cpu*")
                .Where(cpu => cpu.Substring(cpu.LastIndexOf('/') + 4).All(char.IsDigit) && Directory.Exists(Path.Combine(cpu, "topology")))
                .Select(cpu => new
                {
                    Package = int.Parse(File.ReadAllText(Path.Combine(cpu, "topology/physical_package_id")).Trim()),
                    Core = int.Parse(File.ReadAllText(Path.Combine(cpu, "topology/core_id")).Trim()),
                })
                .GroupBy(cpu => cpu.Package)
                .OrderBy(socket => socket.Key)
                .Select(socket => new ManagementObject((uint)socket.Select(cpu => cpu.Core).Distinct().Count()))
                .ToList();
        }
    }

    public class ManagementObject
    {
        private readonly uint numberOfCores;

        internal ManagementObject(uint numberOfCores)
        {
            this.numberOfCores = numberOfCores;
        }

        public object this[string propertyName]
        {
            get
            {
                if (propertyName != "NumberOfCores")
                {
                    throw new NotSupportedException("Win32_Processor." + propertyName + " is not answered.");
                }
                return numberOfCores;
            }
        }
    }
}
