// Stand-in for WMI (System.Management), whose Mono build throws NotImplementedException. Only the
// query the tool makes is answered: "Select * from Win32_Processor" yields one object per processor
// socket of this machine, its NumberOfCores counted from Linux's
// /sys/devices/system/cpu/cpu*/topology (distinct core_id per physical_package_id). The stand-in
// holds nothing unmanaged, so its Dispose methods have nothing to release.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private const string CpuRoot = "/sys/devices/system/cpu";
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            string[] words = queryString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Unlike WMI, which parses the whole WQL statement, this stub checks only that there
            // are four words and that the last is Win32_Processor, so a query naming other columns
            // or another verb still gets every processor.
            if (words.Length != 4 || !words[3].Equals("Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("Only \"Select * from Win32_Processor\" is answered: " + queryString);
            }
            return new ManagementObjectCollection(Directory.GetDirectories(CpuRoot, "cpu*")
                .Where(cpu => cpu.Substring(cpu.LastIndexOf('/') + 4).All(char.IsDigit) && Directory.Exists(Path.Combine(cpu, "topology")))
                .Select(cpu => new
                {
                    Package = int.Parse(File.ReadAllText(Path.Combine(cpu, "topology/physical_package_id")).Trim()),
                    Core = int.Parse(File.ReadAllText(Path.Combine(cpu, "topology/core_id")).Trim()),
                })
                .GroupBy(cpu => cpu.Package)
                .OrderBy(socket => socket.Key)
                .Select(socket => new ManagementObject((uint)socket.Select(cpu => cpu.Core).Distinct().Count()))
                .ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject : IDisposable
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
                // Only NumberOfCores is answered; any other Win32_Processor property, which WMI
                // itself would return, throws here.
                if (propertyName != "NumberOfCores")
                {
                    throw new NotSupportedException("Win32_Processor." + propertyName + " is not answered.");
                }
                return numberOfCores;
            }
        }

        public void Dispose()
        {
        }
    }
}
