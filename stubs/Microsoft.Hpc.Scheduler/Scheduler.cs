// Stand-in for the HPC job scheduler client (Microsoft.Hpc.Scheduler). The head node is a server
// that commands other machines and is not rebuilt: Connect takes the head node's name as the path
// of a text file that holds its state, and every list reads that file again, as each call would ask
// the head node. Format (see README): "node <name> <cores> <sockets> <memoryMB> <group>;<group>"
// and "job <id> <state>"; blank lines and lines starting with '#' are skipped.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Hpc.Scheduler
{
    public enum JobState { Configuring, Submitted, Validating, Queued, Running, Finishing, Finished, Failed, Canceling, Canceled }

    public interface ISchedulerNode
    {
        string Name { get; }
        int NumberOfCores { get; }
        int NumberOfSockets { get; }
        long MemorySize { get; }
        IEnumerable<string> NodeGroups { get; }
    }

    public interface ISchedulerJob
    {
        int Id { get; }
        JobState State { get; }
    }

    public interface IScheduler
    {
        void Connect(string cluster);
        IEnumerable<ISchedulerNode> GetNodeList(object filter, object sort);
        IEnumerable<ISchedulerJob> GetJobList(object filter, object sort);
    }

    public class Scheduler : IScheduler
    {
        private string headNode;

        public void Connect(string cluster)
        {
            if (!File.Exists(cluster))
            {
                throw new IOException("Unable to connect to the head node '" + cluster + "'.");
            }
            headNode = cluster;
        }

        public IEnumerable<ISchedulerNode> GetNodeList(object filter, object sort)
        {
            return Read().Item1;
        }

        public IEnumerable<ISchedulerJob> GetJobList(object filter, object sort)
        {
            return Read().Item2;
        }

        private Tuple<List<ISchedulerNode>, List<ISchedulerJob>> Read()
        {
            var nodes = new List<ISchedulerNode>();
            var jobs = new List<ISchedulerJob>();
            int number = 0;
            foreach (string line in File.ReadAllLines(headNode))
            {
                number++;
                string[] fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 0 || fields[0].StartsWith("#"))
                {
                    continue;
                }
                int cores, sockets, id;
                long memory;
                JobState state;
                if (fields[0] == "node" && (fields.Length == 5 || fields.Length == 6) && int.TryParse(fields[2], out cores)
                    && int.TryParse(fields[3], out sockets) && long.TryParse(fields[4], out memory))
                {
                    string[] groups = fields.Length == 6 ? fields[5].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                    nodes.Add(new Node { Name = fields[1], NumberOfCores = cores, NumberOfSockets = sockets, MemorySize = memory, NodeGroups = groups });
                }
                else if (fields[0] == "job" && fields.Length == 3 && int.TryParse(fields[1], out id) && Enum.TryParse(fields[2], true, out state))
                {
                    jobs.Add(new Job { Id = id, State = state });
                }
                else
                {
                    throw new InvalidDataException(string.Format("{0}, line {1}: cannot read '{2}'.", headNode, number, line.Trim()));
                }
            }
            return Tuple.Create(nodes, jobs);
        }

        private class Node : ISchedulerNode
        {
            public string Name { get; set; }
            public int NumberOfCores { get; set; }
            public int NumberOfSockets { get; set; }
            public long MemorySize { get; set; }
            public IEnumerable<string> NodeGroups { get; set; }
        }

        private class Job : ISchedulerJob
        {
            public int Id { get; set; }
            public JobState State { get; set; }
        }
    }
}
