/*
 * Hosts Service1 as a WCF service from a console window and keeps it running until Enter is
 * pressed. It adds one BasicHttpBinding endpoint and HTTP GET metadata, opens the host, and prints
 * the base URI and this machine's IP addresses. If opening is refused because the current user may
 * not listen on the URL, it offers to run netsh elevated to reserve port 8000 and asks for a
 * restart. Any other error is printed before exiting.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net;
using System.Diagnostics;

namespace HellowWCF1
{
    class Program
    {
        static void Main(string[] args)
        {
            Uri addUri = new Uri("http://localhost:8000/WCFSampleService");
            using (ServiceHost sh = new ServiceHost(typeof(Service1),addUri))
            {
                Console.WriteLine("サービスが立ち上がります...");
                sh.AddServiceEndpoint(typeof(IServeice1), new BasicHttpBinding(), "HelloWCF");

                var m = new ServiceMetadataBehavior();
                // Lets clients download the WSDL with an HTTP GET on the base address, for example
                // by appending ?wsdl.
                m.HttpGetEnabled = true;
                m.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                sh.Description.Behaviors.Add(m);
                try
                {
                    sh.Open();
                    Console.WriteLine(addUri.AbsoluteUri);
                    String HostName = Dns.GetHostName();
                    IPAddress[] addresslist = Dns.GetHostAddresses(HostName);
                    foreach(IPAddress addr in addresslist)
                    {
                        Console.WriteLine(addr.ToString());
                    }
                    Console.WriteLine("Enterキーを押すと、サービスが停止されます。");
                    Console.ReadLine();
                    sh.Close();

                }
                catch (AddressAccessDeniedException ex)
                {
                    // The host never opened, so Abort tears it down at once instead of trying a
                    // graceful Close.
                    sh.Abort();
                    String uname = Environment.UserName;
                    Console.WriteLine("エラー：" + ex.Message);
                    Console.WriteLine("対策：管理者権限で、netsh http add urlacl url=http://+:8000/ user=" + uname + " を実行");
                    Console.WriteLine("Enterキーを押すと、コマンドが実行されます。");
                    Console.ReadLine();
                    Process p = new Process();
                    p.StartInfo.FileName = Environment.GetEnvironmentVariable("ComSpec");
                    // Shell execution is required for the RunAs verb to raise the elevation
                    // prompt.
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.Verb = "RunAs"; // ←管理者権限で実行する動詞を指定
                    // /c makes cmd exit after netsh, so WaitForExit returns and the exit code
                    // reflects the netsh result.
                    p.StartInfo.Arguments = "/c netsh http add urlacl url=http://+:8000/ user=\"" + uname + "\"";
                    try
                    {
                        p.Start(); // プログラムを実行する
                        p.WaitForExit();
                        // The exit code is read before Close, because Close releases the process
                        // handle it comes from.
                        var failed = p.ExitCode != 0;
                        p.Close();
                        if (failed)
                        {
                            Console.WriteLine("失敗しました。Enterキーを押すと、サービスが停止されますので、調査してください。");
                            Console.ReadLine();
                        }
                        else
                        {
                            Console.WriteLine("登録しました。Enterキーを押すと、サービスが停止されますので、再起動してください。");
                            Console.ReadLine();
                        }
                    }
                    catch(Exception e2)
                    {
                        Console.WriteLine(e2.Message);
                        Console.WriteLine("失敗しました。Enterキーを押すと、サービスが停止されますので、調査してください。");
                        Console.ReadLine();
                    }

                }

                catch (Exception ex)
                {
                    sh.Abort();
                    Console.WriteLine("エラー：" + ex.Message);
                    Console.WriteLine("Enterキーを押すと、サービスが停止されます。");
                    Console.ReadLine();
                }
            }
        }
    }
}
