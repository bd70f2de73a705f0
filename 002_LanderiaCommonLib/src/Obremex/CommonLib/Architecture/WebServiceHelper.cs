/*
 * Calls a SOAP 1.1 operation without a generated proxy. It downloads the WSDL, takes the target
 * namespace and the parameter names from the operation's schema element, and builds an envelope
 * with the arguments escaped as element text. It posts that envelope with a SOAPAction header and
 * reads the first {method}Result element from the reply. Any failure, from download to parsing, is
 * logged and turns into null.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace Obremex.CommonLib.Architecture
{
    public class WebServiceHelper
    {
        /// <summary>
        /// Calls method of the SOAP 1.1 web service at url with args, in the order the service's
        /// WSDL (url?WSDL) names its parameters. Returns the text of {method}Result, or null on any
        /// error.
        /// </summary>
        public static object InvokeWebService(string url, string methodName, object[] args)
        {
            try
            {
                XmlDocument wsdl = new XmlDocument();
                using (WebClient client = new WebClient())
                {
                    wsdl.LoadXml(client.DownloadString(url + "?WSDL"));
                }
                // This is the default namespace of the body element and the base of the SOAPAction
                // header.
                string ns = wsdl.DocumentElement.GetAttribute("targetNamespace");
                List<string> names = new List<string>();
                foreach (XmlElement element in wsdl.GetElementsByTagName("element", "http://www.w3.org/2001/XMLSchema"))
                {
                    if (element.GetAttribute("name") == methodName)
                    {
                        // Every schema element nested under the operation's element counts as a
                        // parameter, in document order; if no element matches methodName the list
                        // stays empty and no arguments are sent.
                        foreach (XmlElement param in element.GetElementsByTagName("element", "http://www.w3.org/2001/XMLSchema"))
                        {
                            names.Add(param.GetAttribute("name"));
                        }
                        break;
                    }
                }

                StringBuilder body = new StringBuilder();
                // Arguments past the number of names are dropped, and names past the number of
                // arguments get no element.
                for (int i = 0; i < args.Length && i < names.Count; i++)
                {
                    body.AppendFormat("<{0}>{1}</{0}>", names[i], SecurityElement.Escape(Convert.ToString(args[i])));
                }
                string envelope = String.Format(
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><{0} xmlns=\"{1}\">{2}</{0}></soap:Body></soap:Envelope>",
                    methodName, ns, body);

                string reply;
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers["Content-Type"] = "text/xml; charset=utf-8";
                    // A namespace ending in "/" loses that slash before "/" and the method name
                    // are appended, so exactly one slash separates them.
                    client.Headers["SOAPAction"] = "\"" + ns.TrimEnd('/') + "/" + methodName + "\"";
                    reply = client.UploadString(url, envelope);
                }
                XmlDocument result = new XmlDocument();
                result.LoadXml(reply);
                // The result is looked up in the target namespace; a reply without it returns
                // null, the same as an error.
                XmlNodeList nodes = result.GetElementsByTagName(methodName + "Result", ns);
                return nodes.Count == 0 ? null : nodes[0].InnerText;
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return null;
            }
        }
    }
}
