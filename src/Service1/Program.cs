/*
 * Hosts a WCF service over basic HTTP at an address read from settings, and keeps it running until
 * Enter is pressed. Main builds the host, adds one endpoint and a metadata behavior, then opens
 * the host and prints its address and the machine's IP addresses. If opening is refused for lack
 * of URL permission, it aborts the host and, after Enter, runs netsh elevated to reserve the URL
 * for the current user, then asks for a restart. Any other failure aborts the host and waits for
 * Enter before exiting.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

// WCFサンプルサービス
namespace Syredor.Sample.WCF
{
    class Program
    {
        static void Main(string[] args)
        {
            // サービスの情報を取得
            var baseAddress = new Uri(Properties.Settings.Default.baseAddr);

            //ホストを生成
            using (var sh = new ServiceHost(typeof(Service1), baseAddress))
            {
                Console.WriteLine("サービスが立ち上がります...");
                var binding = new BasicHttpBinding() {
                    UseDefaultWebProxy = false
                };

                sh.AddServiceEndpoint(typeof(IServeice1), binding, "HelloWCF");

                //メタデータ公開用の動作を構成
                var smb = new ServiceMetadataBehavior();

                //HTTP GETを有効化
                smb.HttpGetEnabled = true;

                //WS-SecurityPolicy 1.5形式で公開
                //https://docs.microsoft.com/ja-jp/previous-versions/dotnet/netframework-4.0/ms734765(v%3dvs.100)
                smb.MetadataExporter.PolicyVersion = PolicyVersion.Policy15;
                // With HTTP GET enabled, metadata is served from the base address.
                sh.Description.Behaviors.Add(smb);

                //サービスの稼働を開始
                try
                {
                    sh.Open();
                    Console.WriteLine(baseAddress.AbsoluteUri);
                    foreach (IPAddress ipa in Dns.GetHostAddresses(Dns.GetHostName()))
                    {
                        Console.WriteLine(ipa.ToString());
                    }
                    Console.WriteLine("Enterキーを押すと、サービスが停止されます。");
                    Console.ReadLine();
                    sh.Close();
                }
                catch (AddressAccessDeniedException adae)
                {
                    // The host did not open, so Abort is used to tear it down without a graceful
                    // close.
                    sh.Abort();
                    string user = Environment.UserName;

                    Console.WriteLine("エラー：" + adae.Message);
                    // The suggested reservation uses port 8000, the same port as the default base
                    // address.
                    Console.WriteLine("対策：管理者権限で、netsh http add urlacl url=http://+:8000/ user=" + user + " を実行");
                    Console.WriteLine("Enterキーを押すと、コマンドが実行されます。");
                    // adminでのコマンド実行
                    Console.ReadLine();

                    Process process = new Process();
                    process.StartInfo.FileName = "netsh";
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.CreateNoWindow = true;
                    // The RunAs verb only triggers an elevation prompt because UseShellExecute is
                    // true.
                    process.StartInfo.Verb = "RunAs";
                    process.StartInfo.Arguments = "http add urlacl url=http://+:8000/ user=\"" + user + "\"";

                    try {
                        process.Start();
                        process.WaitForExit();
                        // The exit code is read before Close, which releases the process
                        // information.
                        var failed = process.ExitCode != 0;
                        process.Close();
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
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        Console.WriteLine("失敗しました。Enterキーを押すと、サービスが停止されますので、調査してください。");
                        Console.ReadLine();
                    }
                }
                catch(Exception e)
                {
                    sh.Abort();
                    Console.WriteLine("エラー：" + e.Message);
                    Console.WriteLine("Enterキーを押すと、サービスが停止されます。");
                    Console.ReadLine();
                }
            }
        }
    }
}
