/*
 * Connects to the HPC scheduler named by the CCP_SCHEDULER environment variable, then handles each
 * command-line argument from left to right. Depending on the argument, it prints local processor
 * core counts from WMI, one colon-separated line per cluster node, or the state of one job.
 * Because "-q" only sets a flag that later branches check, it hides headers only for arguments
 * that come after it.
 */
using System;
using Microsoft.Hpc.Scheduler;
using System.Management;

namespace NodeInformation
{
    class Program
    {
        static void Main(string[] args)
        {
            bool bSilentMode = false;
            IScheduler scheduler = new Scheduler();

            String sCcpScheduler = Environment.GetEnvironmentVariable("CCP_SCHEDULER");
            // The connection is made before any argument is read, so even a run with only "-node"
            // goes through this call.
            scheduler.Connect(sCcpScheduler);

            for (int count = 0; count < args.Length; count++)
            {
                String sArg = args[count];
                if (sArg == "-node")
                {
                    if (!bSilentMode)
                    {
                        Console.WriteLine("Cores");
                    }
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * from Win32_Processor"))
                    using (ManagementObjectCollection processors = searcher.Get())
                    {
                        foreach (ManagementObject info in processors)
                        {
                            using (info)
                            {
                                // Prints one line per Win32_Processor instance, so a two-socket
                                // machine prints two per-socket counts rather than a total.
                                Console.WriteLine("{0}", info["NumberOfCores"]);
                            }
                        }
                    }
                }
                else if (sArg.StartsWith("-cluster", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        if (!bSilentMode)
                        {
                            Console.WriteLine("NodeName : Cores : Sockets : Memory :group;group");
                        }
                        foreach (ISchedulerNode node in scheduler.GetNodeList(null, null))
                        {
                            PrintNodeProperties(node);                          
                        }

                    }
                    catch (Exception error)
                    {
                        Console.WriteLine("Error: " + error.Message);
                    }
                }
                else if (sArg == "-q")
                {
                    bSilentMode = true;
                }
                else if (sArg == "-job")
                {
                    // Takes the next argument as the job id and advances past it. With no
                    // following argument, the id stays -1 and the lookup searches for -1.
                    count++;
                    String sJobId = count < args.Length ? args[count] : String.Empty;
                    int iJobId = -1;
                    if (sJobId.Length > 0)
                    {
                        iJobId = Convert.ToInt32(sJobId);
                    }
                    EnumerateJobIds(scheduler, iJobId);
                }
                else
                {
                    Console.WriteLine("Arguments are \n-q - quiet mode, must be first argument \n-node\n-cluster  ");
                }
            }
        }

        private static void EnumerateJobIds(IScheduler scheduler, int iJobId)
        {
            // Scans every job in order, prints "Id:State" for the first matching one and returns.
            // It prints the not-found message only when no job matches.
            foreach (ISchedulerJob job in scheduler.GetJobList(null, null))
            {
                if (iJobId == job.Id)
                {
                    Console.WriteLine("{0}:{1}", job.Id, job.State);
                    return;
                }
            }
            Console.WriteLine("Job {0} was not found.", iJobId);
        }

        private static void PrintNodeProperties(ISchedulerNode node)
        {
            // Memory is divided by 1000.0, so 16000 prints as 16. Each group is followed by ";",
            // so groups A and B end the line as "A;B;".
            Console.Write("{0}:{1}:{2}:{3}:", node.Name, node.NumberOfCores, node.NumberOfSockets, node.MemorySize / 1000.0);
            foreach (String group in node.NodeGroups)
            {
                Console.Write(group + ";");
            }
            Console.WriteLine();
        }
    }
}
