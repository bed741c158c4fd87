/*
 * These tests run the NodeInformation program's entry point in-process on head-node text written
 * to a temporary file, which CCP_SCHEDULER points to, and compare what it prints. Run captures the
 * console, unwraps the reflection exception and restores the console afterwards. Test
 * parallelization is switched off for the whole assembly because the console writer and the
 * environment variable are shared by the whole process. The head-node lines give a name, cores,
 * sockets, memory and semicolon-separated groups; job lines give an id and a state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class NodeInformationTests
    {
        private const string HeadNode =
            "# three nodes\n" +
            "node HEAD 8 1 16384 HeadNodes;ComputeNodes\n" +
            "node NODE1 16 2 65536 ComputeNodes;HighMemory;Linux\n" +
            "node NODE2 4 1 8000 Workstations\n" +
            "job 7 Running\n" +
            "job 8 Finished\n";

        /// <summary>
        /// The temporary file is always deleted and the console always restored, even when the
        /// program throws. Line endings become \n so that the expected strings hold on every
        /// platform.
        /// </summary>
        private static string Run(string headNode, params string[] args)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, headNode);
            Environment.SetEnvironmentVariable("CCP_SCHEDULER", file);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assembly.Load("NodeInformation").EntryPoint.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException error)
            {
                // Rethrows the program's own exception rather than the reflection wrapper.
                throw error.InnerException;
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(file);
            }
            return output.ToString().Replace("\r\n", "\n");
        }

        [Fact]
        public void NodePrintsOneCoreCountPerSocket()
        {
            // -node reports this machine's processors rather than the head-node file. The count
            // per socket varies between machines, so only the header and positive counts are
            // checked.
            string[] lines = Run(HeadNode, "-node").TrimEnd('\n').Split('\n');
            Assert.Equal("Cores", lines[0]);
            Assert.True(lines.Length > 1);
            Assert.All(lines.Skip(1), line => Assert.True(int.Parse(line) > 0));
        }

        [Fact]
        public void ClusterPrintsEveryNodeWithMemoryInThousandsAndEachGroupClosed()
        {
            // Memory is shown in thousands: 16384 becomes 16.384 and 8000 becomes 8. Every group,
            // the last one included, ends with ";".
            Assert.Equal(
                "NodeName : Cores : Sockets : Memory :group;group\n" +
                "HEAD:8:1:16.384:HeadNodes;ComputeNodes;\n" +
                "NODE1:16:2:65.536:ComputeNodes;HighMemory;Linux;\n" +
                "NODE2:4:1:8:Workstations;\n",
                Run(HeadNode, "-cluster"));
        }

        [Theory]
        [InlineData("7", "7:Running\n")]
        [InlineData("9", "Job 9 was not found.\n")]
        [InlineData(null, "Job -1 was not found.\n")]
        public void JobLooksUpTheNextArgumentOrMinusOne(string id, string expected)
        {
            // With no argument after -job, the program looks up job -1.
            Assert.Equal(expected, Run(HeadNode, id == null ? new[] { "-job" } : new[] { "-job", id }));
        }

        [Fact]
        public void QuietHidesOnlyTheHeadersOfOptionsAfterIt()
        {
            // -q takes effect only for the options after it. The first -cluster prints its header,
            // while the second -cluster and -node print theirs without one.
            string output = Run(HeadNode, "-cluster", "-q", "-cluster", "-node");
            Assert.Equal(1, output.Split('\n').Count(line => line.StartsWith("NodeName")));
            Assert.StartsWith("NodeName", output);
            Assert.DoesNotContain("\nCores\n", output);
        }

        [Fact]
        public void UnknownArgumentPrintsTheUsage()
        {
            // The expected usage text keeps its trailing spaces exactly.
            Assert.Equal("Arguments are \n-q - quiet mode, must be first argument \n-node\n-cluster  \n", Run(HeadNode, "-nodes"));
        }

        [Fact]
        public void UnreadableNodeLineIsReportedAsOneErrorLine()
        {
            string output = Run("node A 4 1 100 g\nnode B four 1 100 g\n", "-cluster", "-q", "-cluster");
            Assert.Equal(2, output.Split('\n').Count(line => line.StartsWith("Error: ") && line.Contains("line 2")));
            Assert.DoesNotContain("A:4", output);
        }

        [Fact]
        public void MissingHeadNodeEndsTheRun()
        {
            // Run is bypassed because it would write the file. The path here points to a file that
            // does not exist, and the IOException arrives wrapped by reflection.
            Environment.SetEnvironmentVariable("CCP_SCHEDULER", Path.Combine(Path.GetTempPath(), "no-such-head-node"));
            var error = Assert.Throws<TargetInvocationException>(() => Assembly.Load("NodeInformation").EntryPoint.Invoke(null, new object[] { new[] { "-node" } }));
            Assert.IsType<IOException>(error.InnerException);
        }
    }
}
