// Stand-in for the deployment web service and the hits web service, which cannot be had here:
// the document/literal SOAP side of the server, reading and writing with XmlSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace PrideMex.Stubs
{
    /// <summary>
    /// Answers SOAP 1.1 requests by calling the public methods of a service object: each method is an operation,
    /// its parameters the request members, its result and out parameters the response members.
    /// </summary>
    internal class SoapEndpoint
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private class Operation
        {
            public MethodInfo Method;
            public XmlSerializer Request;
            public XmlSerializer Response;
        }

        private readonly object _service;
        private readonly string _namespace;
        private readonly Dictionary<string, Operation> _operations = new Dictionary<string, Operation>();

        public SoapEndpoint(object service, string ns)
        {
            _service = service;
            _namespace = ns;
            var importer = new XmlReflectionImporter(ns);
            var methods = service.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            foreach (MethodInfo method in methods)
            {
                ParameterInfo[] parameters = method.GetParameters();
                var inputs = parameters.Where(p => !p.IsOut).Select(p => Member(p.Name, p.ParameterType));
                var outputs = parameters.Where(p => p.IsOut).Select(p => Member(p.Name, p.ParameterType.GetElementType()));
                if (method.ReturnType != typeof(void))
                {
                    outputs = new[] { Member(method.Name + "Result", method.ReturnType) }.Concat(outputs);
                }
                _operations[method.Name] = new Operation
                {
                    Method = method,
                    // one mapping at a time: mappings of equal member types share a key
                    Request = XmlSerializer.FromMappings(new XmlMapping[] { importer.ImportMembersMapping(method.Name, ns, inputs.ToArray(), true) })[0],
                    Response = XmlSerializer.FromMappings(new XmlMapping[] { importer.ImportMembersMapping(method.Name + "Response", ns, outputs.ToArray(), true) })[0]
                };
            }
        }

        private static XmlReflectionMember Member(string name, Type type)
        {
            var member = new XmlReflectionMember { MemberName = name, MemberType = type };
            if (Nullable.GetUnderlyingType(type) != null)
            {
                member.XmlAttributes = new XmlAttributes();
                member.XmlAttributes.XmlElements.Add(new XmlElementAttribute { IsNullable = true });
            }
            return member;
        }

        public void Handle(HttpListenerContext context)
        {
            Operation operation;
            object[] inputs;
            using (XmlReader reader = XmlReader.Create(context.Request.InputStream))
            {
                reader.ReadToFollowing("Body", SoapNamespace);
                reader.ReadStartElement();
                reader.MoveToContent();
                if (reader.NamespaceURI != _namespace || !_operations.TryGetValue(reader.LocalName, out operation))
                {
                    WriteFault(context.Response, new XmlQualifiedName("Client", SoapNamespace), "Unknown operation " + reader.LocalName);
                    return;
                }
                inputs = (object[])operation.Request.Deserialize(reader);
            }

            ParameterInfo[] parameters = operation.Method.GetParameters();
            var arguments = new object[parameters.Length];
            for (int i = 0, next = 0; i < parameters.Length; i++)
            {
                arguments[i] = parameters[i].IsOut ? null : inputs[next++];
            }

            object result;
            try
            {
                result = operation.Method.Invoke(_service, arguments);
            }
            catch (TargetInvocationException ex)
            {
                var soapEx = ex.InnerException as SoapException;
                WriteFault(context.Response, soapEx != null ? soapEx.Code : new XmlQualifiedName("Server", SoapNamespace), ex.InnerException.Message);
                return;
            }

            var outputs = new List<object>();
            if (operation.Method.ReturnType != typeof(void))
            {
                outputs.Add(result);
            }
            outputs.AddRange(parameters.Where(p => p.IsOut).Select(p => arguments[p.Position]));
            WriteEnvelope(context.Response, 200, writer => operation.Response.Serialize(writer, outputs.ToArray()));
        }

        private static void WriteFault(HttpListenerResponse response, XmlQualifiedName code, string message)
        {
            WriteEnvelope(response, 500, writer =>
            {
                writer.WriteStartElement("soap", "Fault", SoapNamespace);
                writer.WriteStartElement("faultcode", "");
                if (code.Namespace.Length > 0 && code.Namespace != SoapNamespace)
                {
                    writer.WriteAttributeString("xmlns", "f", null, code.Namespace);
                }
                writer.WriteString((code.Namespace.Length == 0 ? "" : code.Namespace == SoapNamespace ? "soap:" : "f:") + code.Name);
                writer.WriteEndElement();
                writer.WriteElementString("faultstring", "", message);
                writer.WriteElementString("detail", "", ""); // without it the client takes the fault for a header fault
                writer.WriteEndElement();
            });
        }

        private static void WriteEnvelope(HttpListenerResponse response, int status, Action<XmlWriter> writeBody)
        {
            var buffer = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                writer.WriteStartElement("soap", "Body", SoapNamespace);
                writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = buffer.Length;
            response.OutputStream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
            response.OutputStream.Close();
        }
    }
}
