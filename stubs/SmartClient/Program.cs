// Stand-in for the smart client, the program that calls the Application Repository service (not part of this code).
// It connects to the running service's pipe, sends the one request named on its command line, prints the response
// as PlainTextEncoderUtil writes it, and prints the one-way requests the service pushes back while it waits.
// Usage: mono SmartClient.exe [-pid <pid>] [-wait <seconds>] <Request> [field=value ...]
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using PrideMex.ApplicationRepository.Schemas;
using PrideMex.ApplicationRepository.Service.Messaging;
using Talrotro.Messaging;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.Stubs
{
    internal sealed class Program : IServiceEndPointEventListener
    {
        private const string Usage = "Usage: SmartClient.exe [-pid <pid>] [-wait <seconds>] <Request> [field=value ...]\n" +
            "  field: a property of the request's schema class (dotted for nested ones, e.g. params.Application.tokenType=ProgId;\n" +
            "  a byte array in hex, e.g. file.Hash=<40 hex digits>);\n" +
            "  a request that is a plain value takes value=<v>; SetUserContext takes its name=value pairs.";

        // The requests the service answers with nothing: sent one-way.
        private static readonly HashSet<Request.SelectionId> OneWay = new HashSet<Request.SelectionId>
        {
            Request.SelectionId.CancelApplicationInstall, Request.SelectionId.CancelApplicationInstall2, Request.SelectionId.GatewayCommand,
            Request.SelectionId.SetLastAccessDate, Request.SelectionId.ReportHit, Request.SelectionId.SetEnvironmentInfo, Request.SelectionId.UserLogin,
            Request.SelectionId.SubcribeForUserLogin, Request.SelectionId.SetUserContext, Request.SelectionId.ReportVersion,
            Request.SelectionId.WriteLogEntryRequest, Request.SelectionId.SetHitForApplication
        };

        private static int Main(string[] args)
        {
            var rest = new List<string>(args);
            int pid = Option(rest, "-pid", -1), wait = Option(rest, "-wait", 2);
            if (rest.Count == 0)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            if (pid < 0)
            {
                pid = RegisteredPid();
            }
            var id = (Request.SelectionId)Enum.Parse(typeof(Request.SelectionId), rest[0], true);
            var wrapper = new AppRepRequestWrapper { IsOneWay = OneWay.Contains(id) };
            wrapper.Request.makeSelection(id);
            foreach (string field in rest.Skip(1))
            {
                int eq = field.IndexOf('=');
                Fill(wrapper.Request, id, field.Substring(0, eq), field.Substring(eq + 1));
            }

            var connection = new Connection(new ConnectionInfo
            {
                Type = ConnectionType.NamedPipe, Mode = ConnectionMode.Client,
                PipeInfo = new NamedPipeConnectionInfo { PipeName = "{A1D8E5E2-77F7-48E8-A976-205965B8396D}_" + pid }
            });
            IServiceEndPoint endPoint = connection.CreateChannel("").CreateServiceEndPoint(new AppRepServiceMsgFactory());
            endPoint.EventListener = new Program();
            connection.EndConnect(connection.BeginConnect(true, null, null));

            Console.WriteLine("> {0}", PlainTextEncoderUtil.encodeToString(wrapper.Request));
            if (wrapper.IsOneWay)
            {
                endPoint.SendOneWayRequest(wrapper);
            }
            else
            {
                var response = (AppRepResponseWrapper)endPoint.InvokeRequest(wrapper, 120000);
                Console.WriteLine("< {0}", response == null ? "(no response)" : PlainTextEncoderUtil.encodeToString(response.Response));
            }
            Thread.Sleep(wait * 1000 + 300); // the one-way requests the service pushes back arrive meanwhile (and a one-way send leaves)
            connection.Dispose();
            return 0;
        }

        /// <summary>Sets one field of the request's selection: the selection itself when it is a plain value, a pair of
        /// SetUserContext, or a (dotted) property path of its schema class, creating nested sequences on the way.</summary>
        private static void Fill(Request request, Request.SelectionId id, string name, string value)
        {
            object target = request.Selection;
            if (target is IList<NameValuePair> pairs)
            {
                pairs.Add(new NameValuePair { name = name, value = value });
                return;
            }
            PropertyInfo property = typeof(Request).GetProperty(id.ToString());
            if (!(target is Encodeable))
            {
                property.SetValue(request, Parse(property.PropertyType, value));
                return;
            }
            string[] path = name.Split('.');
            for (int i = 0; i < path.Length; i++)
            {
                property = target.GetType().GetProperty(path[i], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (i == path.Length - 1)
                {
                    property.SetValue(target, Parse(property.PropertyType, value));
                    break;
                }
                object next = property.GetValue(target);
                if (next == null)
                {
                    next = Activator.CreateInstance(property.PropertyType);
                    property.SetValue(target, next);
                }
                target = next;
            }
        }

        private static object Parse(Type type, string value)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(byte[])) // hex, as sha1sum prints a hash
            {
                return Enumerable.Range(0, value.Length / 2).Select(i => Convert.ToByte(value.Substring(i * 2, 2), 16)).ToArray();
            }
            return type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The pid the service writes at its start (AppRepositoryService's constructor).</summary>
        private static int RegisteredPid()
        {
            string machine = IntPtr.Size == 4 ? @"HKEY_LOCAL_MACHINE\SOFTWARE\Talrotro L.P.\User Info" : @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Talrotro L.P.\User Info";
            bool useHkcu = (int)(Registry.GetValue(machine, "Use HKCU", 0) ?? 0) == 1;
            return (int)Registry.GetValue(useHkcu ? @"HKEY_CURRENT_USER\SOFTWARE\Talrotro L.P.\User Info" : machine, "AppRepositoryPid", -1);
        }

        private static int Option(List<string> args, string name, int defaultValue)
        {
            int at = args.IndexOf(name);
            if (at < 0)
            {
                return defaultValue;
            }
            int value = int.Parse(args[at + 1]);
            args.RemoveRange(at, 2);
            return value;
        }

        public void OnRequestArrived(IServiceEndPoint sender, RequestArrivedEventArgs args)
        {
            Console.WriteLine("<< {0}", PlainTextEncoderUtil.encodeToString(((AppRepRequestWrapper)args.Request).Request));
        }

        public void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args)
        {
        }
    }
}
