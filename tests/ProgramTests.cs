/*
 * Runs each service program as a child mono process and waits for its prompt on standard output.
 * Then it calls getMessage over BasicHttpBinding, checks the greeting and the WSDL, and stops the
 * program by writing a newline to its standard input. A third test starts both programs on one
 * port and expects the second to print an error line and still wait for Enter. Output lines are
 * queued as they arrive and read in order, so each ReadUntil skips lines an earlier read left
 * behind.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.ServiceModel;
using System.Text;
using Xunit;

// Both programs listen on port 8000: the tests of this one class run one after another.
public class ProgramTests
{
    const string BaseAddress = "http://localhost:8000/WCFSampleService";
    const string Prompt = "Enterキーを押すと、サービスが停止されます。";
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    class Started : IDisposable
    {
        readonly Process process;
        /// <summary>
        /// Filled on the output event thread and drained by ReadUntil; skipped lines are dropped
        /// for good.
        /// </summary>
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        public Started(Type programType)
        {
            var start = new ProcessStartInfo("mono", "\"" + programType.Assembly.Location + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // Sets the child's locale to UTF-8 to match the StandardOutputEncoding used to decode
            // its output.
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
        }

        // Reads lines up to the first that starts with the given text.
        public void ReadUntil(string start)
        {
            string line;
            // Each TryTake waits up to Wait, so 30 seconds bounds the gap between lines, not the
            // whole search.
            while (lines.TryTake(out line, Wait))
            {
                if (line.StartsWith(start)) return;
            }
            throw new Exception("no line starting with " + start);
        }

        public void PressEnterAndExit()
        {
            process.StandardInput.WriteLine();
            // A timeout makes WaitForExit return false and fails here before ExitCode is read.
            Assert.True(process.WaitForExit((int)Wait.TotalMilliseconds));
            Assert.Equal(0, process.ExitCode);
        }

        public void Dispose()
        {
            // A failed assert still kills the process, freeing port 8000 for the next test.
            if (!process.HasExited) process.Kill();
        }
    }

    static void ServesGetMessage<TContract>(Type programType, Func<TContract, string, string> getMessage)
    {
        using (var program = new Started(programType))
        {
            program.ReadUntil(Prompt);
            var factory = new ChannelFactory<TContract>(new BasicHttpBinding(), BaseAddress + "/HelloWCF");
            var client = factory.CreateChannel();
            foreach (var input in new[] { "太郎", "Hanako" })
            {
                Assert.Equal("ようこそ、" + input, getMessage(client, input));
                // Each call must log one line, read in step with the call.
                program.ReadUntil("getMessageが呼び出されました。");
            }
            factory.Close();
            var wsdl = new WebClient { Encoding = Encoding.UTF8 }.DownloadString(BaseAddress + "?wsdl");
            Assert.Contains("<wsdl:operation name=\"getMessage\">", wsdl);
            program.PressEnterAndExit();
        }
    }

    [Fact]
    public void HellowWCF1ServesGetMessageAndWsdlThenStopsOnEnter()
    {
        ServesGetMessage<HellowWCF1.IServeice1>(typeof(HellowWCF1.Service1), (client, input) => client.getMessage(input));
    }

    [Fact]
    public void Service1ServesGetMessageAndWsdlThenStopsOnEnter()
    {
        ServesGetMessage<Syredor.Sample.WCF.IServeice1>(typeof(Syredor.Sample.WCF.Service1), (client, input) => client.getMessage(input));
    }

    [Fact]
    public void SecondHostOnTakenPortPrintsErrorAndEndsOnEnter()
    {
        using (var first = new Started(typeof(HellowWCF1.Service1)))
        {
            first.ReadUntil(Prompt);
            using (var second = new Started(typeof(Syredor.Sample.WCF.Service1)))
            {
                // The taken port gives an error line, yet the program still shows the prompt and
                // exits with code 0.
                second.ReadUntil("エラー：");
                second.ReadUntil(Prompt);
                second.PressEnterAndExit();
            }
            first.PressEnterAndExit();
        }
    }
}
