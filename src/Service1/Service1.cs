using System;
using System.ServiceModel;

namespace Syredor.Sample.WCF
{
    // メモ: [リファクター] メニューの [名前の変更] コマンドを使用すると、コードと config ファイルの両方で同時にインターフェイス名 "IServeice1" を変更できます。
    [ServiceContract]
    public interface IServeice1
    {
        [OperationContract]
        string getMessage(string inputMessage);
    }
    // 注意: [リファクター] メニューの [名前の変更] コマンドを使用すると、コード、svc、および config ファイルの両方で同時にサービス名 "Service1" を変更できます。
    public class Service1 : IServeice1
    {
        /// <summary>
        /// String concatenation treats a null inputMessage as empty, so null returns only the
        /// greeting prefix.
        /// </summary>
        public string getMessage(string inputMessage)
        {
            Console.WriteLine("getMessageが呼び出されました。");
            return "ようこそ、" + inputMessage;
        }
    }
}
