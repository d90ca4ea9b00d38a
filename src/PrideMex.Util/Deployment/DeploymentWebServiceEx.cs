/*
 * Calls the deployment web service over SOAP on behalf of the client. The constructor points Url
 * at the service's path through WebServiceUrl, and the base class sends each outgoing HTTP request
 * through GetWebRequest so that Helpers.AddClientVersion sees it first. Each SOAP operation method
 * packs its arguments into an object array in declared order, calls Invoke synchronously, and
 * casts the slots of the returned array to the deployment data types. The two End methods only
 * complete calls started asynchronously.
 */
using System;
using System.Net;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace PrideMex.Util.Deployment
{
    /// <summary>
    /// Client proxy of the deployment web service (document/literal SOAP).
    /// </summary>
    [WebServiceBinding(Name = "DeploymentWebServiceExSoap", Namespace = DeploymentWebServiceEx.Namespace)]
    public class DeploymentWebServiceEx : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves both as the binding namespace and as the prefix of every SOAP action, so it must
        /// equal the server's namespace exactly or calls are not matched; it holds the same text as
        /// JaltetraSchedule.Namespace.
        /// </summary>
        public const string Namespace = "http://talrotro.com/SmartClient/Deployment/2004/07/15";

        public DeploymentWebServiceEx()
        {
            // The relative path is turned into the full endpoint address by WebServiceUrl.GetUrl;
            // setting Url later sends all further calls elsewhere.
            Url = WebServiceUrl.GetUrl("Deployment/DeploymentWebServiceEx.asmx");
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            // The cast to HttpWebRequest requires Url to use an HTTP or HTTPS scheme; any other
            // scheme makes it throw InvalidCastException before anything is sent.
            var request = (HttpWebRequest)base.GetWebRequest(uri);
            // Every request made through Invoke passes through Helpers.AddClientVersion here
            // before the base class sends it.
            Helpers.AddClientVersion(request);
            return request;
        }

        [SoapDocumentMethod(Namespace + "/GetVersionInfoWithPolicies", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public VersionInfoWithPolicies GetVersionInfoWithPolicies(string progId, string version, [XmlElement(IsNullable = true)] int? rpvId, int[] knownPolicyIds)
        {
            // The array order must match the server method's parameter order; because of
            // IsNullable, a null rpvId is sent as a nil element rather than left out.
            object[] results = Invoke("GetVersionInfoWithPolicies", new object[] { progId, version, rpvId, knownPolicyIds });
            return (VersionInfoWithPolicies)results[0];
        }

        [SoapDocumentMethod(Namespace + "/GetApplicationsAndVersions2", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public JaltetraApplication[] GetApplicationsAndVersions2(string scVersion, string clrVersion, out JaltetraVersion[] versions)
        {
            // Invoke puts the return value in slot 0 and out parameters after it, so the versions
            // array comes from slot 1.
            object[] results = Invoke("GetApplicationsAndVersions2", new object[] { scVersion, clrVersion });
            versions = (JaltetraVersion[])results[1];
            return (JaltetraApplication[])results[0];
        }

        [SoapDocumentMethod(Namespace + "/GetAppAndVersionsByAppId", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public JaltetraAppVersions GetAppAndVersionsByAppId(string appId)
        {
            object[] results = Invoke("GetAppAndVersionsByAppId", new object[] { appId });
            // A null in slot 0 casts to null, so callers must check the result before using it.
            return (JaltetraAppVersions)results[0];
        }

        [SoapDocumentMethod(Namespace + "/GetAppAndVersionsByProgId", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public JaltetraAppVersions GetAppAndVersionsByProgId(string progId)
        {
            object[] results = Invoke("GetAppAndVersionsByProgId", new object[] { progId });
            return (JaltetraAppVersions)results[0];
        }

        [SoapDocumentMethod(Namespace + "/GetAppAndVersionsForAssembly", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public JaltetraAppVersions GetAppAndVersionsForAssembly(string assemblyName, string version)
        {
            object[] results = Invoke("GetAppAndVersionsForAssembly", new object[] { assemblyName, version });
            return (JaltetraAppVersions)results[0];
        }

        [SoapDocumentMethod(Namespace + "/GetClientLocalVersions", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public VersionInfoWithPolicies[] GetClientLocalVersions(ClientLocalVersionInfo[] localVersions)
        {
            // A single call sends the whole localVersions array and gets one array back, rather
            // than one request per version.
            object[] results = Invoke("GetClientLocalVersions", new object[] { localVersions });
            return (VersionInfoWithPolicies[])results[0];
        }

        [SoapDocumentMethod(Namespace + "/GetBackgroundDownloadInfo2", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public BackgroundDownloadInfo2 GetBackgroundDownloadInfo2(ClientInfo2 clientInfo)
        {
            object[] results = Invoke("GetBackgroundDownloadInfo2", new object[] { clientInfo });
            return (BackgroundDownloadInfo2)results[0];
        }

        /// <summary>
        /// Throws a SoapException with the fault code NOTENTITLED when the user is not entitled to the version.
        /// </summary>
        [SoapDocumentMethod(Namespace + "/GetVersionManifestWithRedirectPolicy", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public VersionManifestWithRedirectPolicy GetVersionManifestWithRedirectPolicy(string versionId, [XmlElement(IsNullable = true)] int? ruleId)
        {
            // Because the fault is thrown by Invoke, no result is cast; callers must catch
            // SoapException and check its Code.
            object[] results = Invoke("GetVersionManifestWithRedirectPolicy", new object[] { versionId, ruleId });
            return (VersionManifestWithRedirectPolicy)results[0];
        }

        [SoapDocumentMethod(Namespace + "/AcknowledgeVersion", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AcknowledgeVersion(string versionId)
        {
            // The server returns no value, so the result array is discarded, but failures still
            // arrive as exceptions.
            Invoke("AcknowledgeVersion", new object[] { versionId });
        }

        [SoapDocumentMethod(Namespace + "/AcknowledgeVersion2", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void AcknowledgeVersion2(string versionId, string priorityToken)
        {
            Invoke("AcknowledgeVersion2", new object[] { versionId, priorityToken });
        }

        /// <summary>
        /// The allowed versions of the application, newest first, in the TargetedVersions form ("2.0.0.0,n1.0.0.0").
        /// </summary>
        [SoapDocumentMethod(Namespace + "/GetAllowedVersionNumbers", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetAllowedVersionNumbers(string progId)
        {
            object[] results = Invoke("GetAllowedVersionNumbers", new object[] { progId });
            // The string is returned as sent, without parsing; splitting it into versions is left
            // to the caller.
            return (string)results[0];
        }

        public void EndNotifyApplicationDeletion(IAsyncResult asyncResult)
        {
            // EndInvoke blocks until the call tied to asyncResult finishes and rethrows any
            // exception it raised; asyncResult must come from this proxy's BeginInvoke.
            EndInvoke(asyncResult);
        }

        public void EndNotifyVersionDeletion(IAsyncResult asyncResult)
        {
            // Like EndNotifyApplicationDeletion, this only completes the call and discards any
            // result.
            EndInvoke(asyncResult);
        }
    }
}
