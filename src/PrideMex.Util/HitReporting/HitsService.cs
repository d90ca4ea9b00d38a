using System;
using System.Net;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PrideMex.Util.HitReporting
{
    /// <summary>
    /// Client proxy of the hits web service (document/literal SOAP); the caller sets the Url.
    /// </summary>
    [WebServiceBinding(Name = "HitsServiceSoap", Namespace = HitsService.Namespace)]
    public class HitsService : SoapHttpClientProtocol
    {
        public const string Namespace = "http://talrotro.com/SmartClient/Deployment/2004/07/15";

        protected override WebRequest GetWebRequest(Uri uri)
        {
            var request = (HttpWebRequest)base.GetWebRequest(uri);
            Helpers.AddClientVersion(request);
            return request;
        }

        [SoapDocumentMethod(Namespace + "/SaveHits", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void SaveHits(HitLogEntry[] hits, ExceptionLogEntry[] exceptions, SmartClientEvent[] events)
        {
            Invoke("SaveHits", new object[] { hits, exceptions, events });
        }
    }

    /// <summary>
    /// One application launch.
    /// </summary>
    public class HitLogEntry
    {
        public Guid AppId { get; set; }
        public Guid HitId { get; set; }
        public string LaunchMethod { get; set; }
        public string Mnemonic { get; set; }
        public string VersionNumber { get; set; }
        public uint LaunchTime { get; set; }
        public DateTime UtcTimestamp { get; set; }
    }

    /// <summary>
    /// One exception reported by an application.
    /// </summary>
    public class ExceptionLogEntry
    {
        public string AppID { get; set; }
        public string AppVersionID { get; set; }
        public string Exception { get; set; }
        public DateTime TimeStamp { get; set; }
        public Guid PKey { get; set; }
    }

    /// <summary>
    /// A smart client event; the repository always sends none.
    /// </summary>
    public class SmartClientEvent
    {
    }
}
