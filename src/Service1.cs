/*
 * Declares a one-operation WCF contract and its implementation, which logs each call to the
 * console and returns the input with a greeting prefix.
 */
using System;
using System.ServiceModel;

namespace HellowWCF1
{
    [ServiceContract(Namespace = "http://My.WCF.Samples")]
    public interface IServeice1
    {
        [OperationContract]
        string getMessage(string inputMessage);

    }


    public class Service1 : IServeice1
    {

        public string getMessage(string inputMessage)
        {
            Console.WriteLine("getMessageが呼び出されました。");

            return "ようこそ、" + inputMessage;


        }

    }
}
