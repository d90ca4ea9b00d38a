/*
 * Runs a named-pipe server that takes requests from client processes, passes each one to the
 * application repository, and sends back replies tagged with the request's correlation id. The
 * constructor subscribes to repository events, writes the process id to the registry and builds
 * the pipe name from it. Start then opens the server with this object as listener, so every
 * decoded request arrives in OnRequestArrived and is switched to one handler. Most handlers
 * convert schema types with Convert, call the repository, and report failure through a result code
 * and error text instead of throwing. Application requests finish asynchronously:
 * AsynchCallbackData carries the endpoint and correlation id to AsyncCallback, which sends the
 * reply later. The service also keeps the last user context and a list of endpoints subscribed to
 * login changes, and pushes the context to them on login.
 */
using System;
using System.Collections.Generic;
using Talrotro.Messaging;
using PrideMex.Util;
using PrideMex.Util.Deployment;
using PrideMex.ApplicationRepository.Schemas;
using SelectionId = PrideMex.ApplicationRepository.Schemas.Request.SelectionId;
using Response = PrideMex.ApplicationRepository.Schemas.Response;
using System.Diagnostics;
using System.Security.Principal;
using PrideMex.Util.AssemblyBinding;
using TalrotroAssemblyBinding = PrideMex.Util.AssemblyBinding;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace PrideMex.ApplicationRepository.Service.Messaging
{
#region AsynchCallbackData helper class
    /// <summary>
    /// This class holds data required during async operations
    /// </summary>
    internal class AsynchCallbackData
    {
        /// <summary>
        /// Returns the connection information.
        /// </summary>
        public IServiceEndPoint EndPoint { get; private set; }

        /// <summary>
        /// Returns the correlatin Id.
        /// </summary>
        public int CorrelationId { get; private set; }

        /// <summary>
        /// Creates a new instance of the AsynchCallbackData class.
        /// </summary>
        /// <param name="endPoint">Connection Information</param>
        /// <param name="correlationId">Request correlation Id</param>
        public AsynchCallbackData(IServiceEndPoint endPoint, int correlationId)
        {
            // Created in BeginRequestApplication and read back in AsyncCallback, so a reply
            // produced long after the request still reaches the endpoint that asked and carries
            // its correlation id.
            EndPoint = endPoint;
            CorrelationId = correlationId;
        }
    } 
#endregion

    /// <summary>
    /// Acts as both the listener for the connection server and the owner of that server, so Dispose
    /// must be called to release the pipe.
    /// </summary>
    public class AppRepositoryService : IServiceEndPointEventListener, IDisposable
    {
        /// <summary>
        /// Construction only prepares state and the pipe name. Start must be called afterwards
        /// before any client can connect.
        /// </summary>
        internal AppRepositoryService()
        {
            // Field initializers run before this body, so _appRepository is already set. The
            // UserLogin delegate makes NotifyUserLoginSubscibers the target for login changes the
            // repository reports, which fans them out to subscribed endpoints.
            _appRepository.MetadataRefreshed += AppRepository_MetadataRefreshed;
            _appRepository.SubcribeForUserLogin(true, new UserLogin(NotifyUserLoginSubscibers));
            // pid stays 0 only if reading the current process id throws. In that case the pipe
            // name below ends in _0.
            int pid = 0;
            //For debugging: Write the PID of server to registry.
            try
            {
                pid = System.Diagnostics.Process.GetCurrentProcess().Id;
                // IntPtr.Size is 4 in a 32-bit process, which reads the plain SOFTWARE path that
                // WOW64 redirects, and 8 in a 64-bit process, which names Wow6432Node itself, so
                // both builds reach the same 32-bit view. GetValue returns null when the key is
                // missing, and ?? turns that into 0; a missing value yields the given default 0. A
                // value that is not a boxed int makes the cast throw, and the catch below handles
                // it.
                int use_hkcu = (int)(Microsoft.Win32.Registry.GetValue(
                   System.IntPtr.Size == 4 ?
                   @"HKEY_LOCAL_MACHINE\SOFTWARE\Talrotro L.P.\User Info" :
                   @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Talrotro L.P.\User Info", "Use HKCU", 0) ?? 0);
                // Only an exact value of 1 selects HKEY_CURRENT_USER. Any other number, including
                // the default 0, writes under the machine key picked by the same bitness test.
                if (1 == use_hkcu)
                {
                    Microsoft.Win32.Registry.SetValue(
                    @"HKEY_CURRENT_USER\SOFTWARE\Talrotro L.P.\User Info",
                    "AppRepositoryPid",
                    pid,
                    Microsoft.Win32.RegistryValueKind.DWord);
                }
                else
                {
                    // SetValue creates the key if it does not exist. Writing under
                    // HKEY_LOCAL_MACHINE can fail for lack of rights, and the catch below handles
                    // that.
                    Microsoft.Win32.Registry.SetValue(
                      System.IntPtr.Size == 4 ?
                      @"HKEY_LOCAL_MACHINE\SOFTWARE\Talrotro L.P.\User Info" :
                      @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Talrotro L.P.\User Info",
                      "AppRepositoryPid",
                      pid,
                      Microsoft.Win32.RegistryValueKind.DWord);
                }
            }
            catch (Exception ex)
            {
                // Registry failures are logged and do not stop construction. pid keeps the id
                // already read, so the pipe name is not affected.
                Logger.LogException(ex);
            }
            //Construct the message pipe name
            _msgPipeName = string.Format("{{A1D8E5E2-77F7-48E8-A976-205965B8396D}}_{0}", pid);
            // The doubled braces in the format string above become literal braces. With pid 4321
            // the name is the fixed braced prefix followed by _4321, so a client has to know the
            // server's pid to build the same name.
            Logger.WriteLine(SmartClientLoggingLevel.Info, "Application Repository Server pipe name:{0}", _msgPipeName);
        }

        /// <summary>
        /// Gets the service.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public object GetService(string name)
        {
            // Returns this instance for any name, null included; the argument is never read.
            return this;
        }

        /// <summary>
        /// Start listening for incoming client connections.
        /// </summary>
        public void Start()
        {
            try
            {
                // Server mode on a named pipe using the name computed in the constructor. The
                // security descriptor string from NamedPipeConnectionInfo's helper decides which
                // processes may open the pipe.
                var connInfo = new ConnectionInfo
                {
                    Type = ConnectionType.NamedPipe,
                    Mode = ConnectionMode.Server,
                    PipeInfo = new NamedPipeConnectionInfo
                    {
                        PipeName = _msgPipeName,
                        SecurityDescriptor = NamedPipeConnectionInfo.GetAllowAllAndLowIntegritySecurityDescriptorString()
                    }
                };
                // Stored before Start is called, so Dispose can still release the server if Start
                // throws.
                _connServer = new ConnectionServer(connInfo);
                // Registers this object so arrivals go to OnRequestArrived and status changes go
                // to OnEndPointStatusChanged. The message factory is handed to the server for
                // building incoming messages.
                _connServer.set_EventListener("", this, new AppRepServiceMsgFactory());
                _connServer.Start();
            }
            catch (Exception e)
            {
                // Failures are written to Trace rather than Logger and are not rethrown, so the
                // caller of Start gets no exception when the server fails to start.
                Trace.WriteLine(e);
            }
        }

        #region IServiceEndPointEventListener Members

        /// <summary>
        /// Called when a request is arrived
        /// </summary>
        /// <param name="sender">The sender of the request.</param>
        /// <param name="args">The argument contains the received request.</param>
        public void OnRequestArrived(IServiceEndPoint sender, RequestArrivedEventArgs args)
        {
            // Any request that is not an AppRepRequestWrapper is dropped without a reply or a log
            // entry.
            AppRepRequestWrapper wrappedRequest = args.Request as AppRepRequestWrapper;
            if (null == wrappedRequest)
                return;

            try
            {
                int correlationId;

                // The selection id tells which member of the request union is filled in. Each case
                // below reads only that member.
                SelectionId requestType = wrappedRequest.Request.GetSelectionId();
                correlationId = wrappedRequest.CorrelationId;
                //removing log spam
                if(requestType != SelectionId.WriteLogEntryRequest)
                {
                    Logger.WriteLine(SmartClientLoggingLevel.Verbose, "[AppRepositoryService] processing {0} ..", requestType);
                }

                // Cases that pass correlationId and sender reply through sender.SendResponse.
                // Cases without them send nothing back. UserLogin and SetUserContext receive both
                // but never reply. BeginRequestApplication replies later from AsyncCallback.
                switch (requestType)
                {
                    case SelectionId.CancelApplicationInstall:
                        CancelApplicationInstall(wrappedRequest.Request.CancelApplicationInstall);
                        break;
                    case SelectionId.GatewayCommand:
                        GatewayCommand(wrappedRequest.Request.GatewayCommand);
                        break;
                    case SelectionId.LoadDevApps:
                        LoadDevApps(wrappedRequest.Request.LoadDevApps, correlationId, sender);
                        break;
                    case SelectionId.IsUnverified:
                        IsUnverified(wrappedRequest.Request.IsUnverified, correlationId, sender);
                        break;
                    case SelectionId.ForceFileVerification:
                        ForceFileVerification(wrappedRequest.Request.ForceFileVerification, correlationId, sender);
                        break;
                    case SelectionId.ForceCurrentVersion:
                        ForceCurrentVersion(wrappedRequest.Request.ForceCurrentVersion, correlationId, sender);
                        break;
                    case SelectionId.ForceLatestVersion:
                        ForceLatestVersion(wrappedRequest.Request.ForceLatestVersion, correlationId, sender);
                        break;
                    case SelectionId.GetMatchingAppDescription:
                        GetMatchingAppDescription(wrappedRequest.Request.GetMatchingAppDescription, correlationId, sender);
                        break;
                    case SelectionId.RefreshMetadata:
                        RefreshMetadata(wrappedRequest.Request.RefreshMetadata, correlationId, sender);
                        break;
                    case SelectionId.SetLastAccessDate:
                        SetLastAccessDate(wrappedRequest.Request.SetLastAccessDate);
                        break;
                    case SelectionId.DemandFilePath:
                        DemandFilePath(wrappedRequest.Request.DemandFilePath, correlationId, sender);
                        break;
                    case SelectionId.FindInstalledVersionsOf:
                        FindInstalledVersionsOf(wrappedRequest.Request.FindInstalledVersionsOf, correlationId, sender);
                        break;
                    case SelectionId.GetLocalFilePath:
                        GetLocalFilePath(wrappedRequest.Request.GetLocalFilePath, correlationId, sender);
                        break;
                    case SelectionId.UpdateInfo:
                        UpdateInfo(wrappedRequest.Request.UpdateInfo, correlationId, sender);
                        break;
                    case SelectionId.IsVersionInstalled:
                        IsVersionInstalled(wrappedRequest.Request.IsVersionInstalled, correlationId, sender);
                        break;
                    case SelectionId.GetForcedVersion:
                        GetForcedVersion(wrappedRequest.Request.GetForcedVersion, correlationId, sender);
                        break;
                    case SelectionId.GetMetadataFile:
                        GetMetadataFile(wrappedRequest.Request.GetMetadataFile, correlationId, sender);
                        break;
                    // This is the only case that releases the dispatcher lock, and it does so
                    // before the export starts. Every other handler runs while the lock is held.
                    case SelectionId.ExportVersion:
                        args.DispatcherLockReleaseToken.Release(); //Array of bytes can be big. So free the lock while we get it.
                        ExportVersion(wrappedRequest.Request.ExportVersion, correlationId, sender);
                        break;
                    case SelectionId.BeginRequestApplication:
                        // Returns as soon as the request is started. The client's answer comes
                        // from AsyncCallback once the repository finishes.
                        BeginRequestApplication(wrappedRequest.Request.BeginRequestApplication, correlationId, sender);
                        break;
                    case SelectionId.GetGlobalDomainAssemblies:
                        GetGlobalDomainAssemblies(wrappedRequest.Request.GetGlobalDomainAssemblies, correlationId, sender);
                        break;
                    case SelectionId.SetProxies:
                        SetProxies(wrappedRequest.Request.SetProxies, correlationId, sender);
                        break;
                    case SelectionId.SetDevAppCasPolicy:
                        SetDevAppCasPolicy(wrappedRequest.Request.SetDevAppCasPolicy, correlationId, sender);
                        break;
                    case SelectionId.RemoveDevAppCasPolicy:
                        RemoveDevAppCasPolicy(correlationId, sender);
                        break;
                    case SelectionId.ReportHit:
                        ReportHit(wrappedRequest.Request.ReportHit);
                        break;
                    case SelectionId.ReportException:
                        ReportException(wrappedRequest.Request.ReportException, correlationId, sender);
                        break;
                    case SelectionId.GetApplicationVersions:
                        GetApplicationVersions(wrappedRequest.Request.GetApplicationVersions, correlationId, sender);
                        break;
                    case SelectionId.ReportHitAndSetLastAccessDate:
                        ReportHitAndSetLastAccessDate(wrappedRequest.Request.ReportHitAndSetLastAccessDate, correlationId, sender);
                        break;
                    case SelectionId.ReportVersion:
                        ReportVersion(wrappedRequest.Request.ReportVersion, sender);
                        break;
                    case SelectionId.SubcribeForUserLogin:
                        // The request member is the subscribe flag, so the same message both
                        // subscribes and unsubscribes the sending endpoint.
                        SubcribeForUserLogin(wrappedRequest.Request.SubcribeForUserLogin, sender);
                        break;
                    case SelectionId.GetUserLoginStatus:
                        GetUserLoginStatus(wrappedRequest.Request.GetUserLoginStatus, correlationId, sender);
                        break;
                    case SelectionId.UserLogin:
                        UserLogin(wrappedRequest.Request.UserLogin, correlationId, sender);
                        break;
                    case SelectionId.SetUserContext:
                        SetUserContext(wrappedRequest.Request.SetUserContext, correlationId, sender);
                        break;
                    case SelectionId.GetUUID:
                        GetUUID(wrappedRequest.Request.GetUUID, correlationId, sender);
                        break;
                    case SelectionId.CancelApplicationInstall2:
                        CancelApplicationInstall2(wrappedRequest.Request.CancelApplicationInstall2);
                        break;
                    case SelectionId.GetEnvironmentInfo:
                        // This request carries no payload, so only the correlation id and sender
                        // are passed.
                        GetEnvironmentInfo(correlationId, sender);
                        break;
					case SelectionId.SetEnvironmentInfo:
                        // Only the nested EnvironmentInfo is passed on. This is a one-way request,
                        // so the client gets no confirmation.
                        SetEnvironmentInfo(wrappedRequest.Request.SetEnvironmentInfo.EnvironmentInfo);
						break;
                    case SelectionId.WriteLogEntryRequest:
                        WriteLogEntry(wrappedRequest.Request.WriteLogEntryRequest);
                        break;

                    default:
                        // An unknown selection throws into the catch below, which logs it. No
                        // reply is sent for it.
                        throw new ApplicationException(string.Format("Inavlid RequestType - '{0}'", requestType));
                }

                // Mirrors the check before the switch, so log entries written on behalf of clients
                // do not add start and finish lines of their own.
                if (requestType != SelectionId.WriteLogEntryRequest)
                {
                    Logger.WriteLine(SmartClientLoggingLevel.Verbose, "[AppRepositoryService] Done processing {0}", requestType);
                }
            }
            catch (Exception e)
            {
                // Exceptions that escape any handler, including the default case, are logged at
                // Error level and not rethrown to the connection server.
                Logger.WriteLine(SmartClientLoggingLevel.Error, e.ToString());
            }
        }

        /// <summary>
        /// Called when the end point status is changed.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The argument contains the status.</param>
        public void OnEndPointStatusChanged(IServiceEndPoint sender, EndPointStatusChangedEventArgs args)
        {
        }

        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // A repeated call returns here, so Dispose can be called more than once.
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            // The field is cleared before the server is disposed, so later code never sees a
            // disposed server. If Start never created a server, nothing is disposed.
            var connServer = _connServer;
            if (connServer != null)
            {
                _connServer = null;
                connServer.Dispose();
            }
        }
        #endregion


        #region Event handlers

        private void AppRepository_MetadataRefreshed(object sender, EventArgs e)
        {
        }
        #endregion

        #region Private methods
        /// <summary>
        /// One-way request: no reply is built, so a failure is only logged.
        /// </summary>
        private void ReportHit(ReportHitRequest reportHitRequest)
        {
            try
            {
                _appRepository.ReportHit(reportHitRequest.guid,
                                          reportHitRequest.launchTime,
                                          reportHitRequest.progId,
                                          reportHitRequest.version,
                                          reportHitRequest.launchMethod,
                                          reportHitRequest.isDevApp);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void ReportException(ReportExceptionRequest reportException, int correlationId, IServiceEndPoint sender)
        {
            // Pattern shared by the request/response handlers: build a wrapper with the caller's
            // correlation id, select the matching response member, fill a GenericResult with 0 or
            // 1 plus error text, then send in every case so the client waiting on that id gets an
            // answer.
            AppRepResponseWrapper wrappedResponse = new AppRepResponseWrapper { CorrelationId = correlationId };
            wrappedResponse.Response.makeSelection(Response.SelectionId.ReportException);

            try
            {
                _appRepository.ReportException(reportException.appId, reportException.versionId, reportException.exception);
                FillGenericResult(wrappedResponse.Response.ReportException, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(wrappedResponse.Response.ReportException, 1, ex.ToString());
            }
            sender.SendResponse(wrappedResponse);
        }

        /// <summary>
        /// Follows the ReportException pattern; the reply carries only a GenericResult.
        /// </summary>
        private void SetDevAppCasPolicy(SetDevAppCasPolicyRequest setDevAppCasPolicyRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.SetDevAppCasPolicy);

            try
            {
                // The explicit cast keeps only the low 8 bits of the trust level unless overflow
                // checking is on. For example, 300 becomes 44.
                _appRepository.SetDevAppCasPolicy(setDevAppCasPolicyRequest.asmPath, (Byte)setDevAppCasPolicyRequest.trustLevel);
                FillGenericResult(responseWrapper.Response.SetDevAppCasPolicy, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.SetDevAppCasPolicy, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void RemoveDevAppCasPolicy(int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.RemoveDevAppCasPolicy);

            try
            {
                // The request carries no arguments, and the repository call takes none.
                _appRepository.RemoveDevAppCasPolicy();
                FillGenericResult(responseWrapper.Response.RemoveDevAppCasPolicy, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.RemoveDevAppCasPolicy, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void SetProxies(SetProxiesRequest setProxiesRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.SetProxies);

            try
            {
                // The three ports are passed in secure, http, hfn order, which must match the
                // repository method's parameters.
                _appRepository.SetProxies(setProxiesRequest.secureProxyPort, setProxiesRequest.httpProxyPort, setProxiesRequest.hfnProxyPort);
                FillGenericResult(responseWrapper.Response.SetProxies, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.SetProxies, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        /// <summary>
        /// Called through the delegate registered in the constructor, with true for login and false
        /// for logout.
        /// </summary>
        private void NotifyUserLoginSubscibers(bool userLogin)
        {
            // Failing endpoints are collected here and removed after the loop, because removing
            // from _userLogInSubscribers while enumerating it would make the foreach throw
            // InvalidOperationException.
            List<IServiceEndPoint> disconnectedPeerList = new List<IServiceEndPoint>();

            foreach (var serviceEndPoint in _userLogInSubscribers)
            {
                try
                {
                    var userLoginNotificationRequestWrapper = new AppRepRequestWrapper();
                    // A new wrapper is built for each endpoint. The login flag goes out as a
                    // one-way request, so no reply is awaited.
                    userLoginNotificationRequestWrapper.Request.makeSelection(SelectionId.UserLoginNotification);
                    userLoginNotificationRequestWrapper.Request.UserLoginNotification = userLogin;
                    serviceEndPoint.SendOneWayRequest(userLoginNotificationRequestWrapper);

                    // The user context is sent only on login, and only after SetUserContext has
                    // stored one. On logout only the notification goes out.
                    if (userLogin && _userContext != null)
                    {
                        var setUserContextRequestWrapper = new AppRepRequestWrapper();
                        setUserContextRequestWrapper.Request.makeSelection(SelectionId.SetUserContext);
                        setUserContextRequestWrapper.Request.SetUserContext = _userContext;
                        serviceEndPoint.SendOneWayRequest(setUserContextRequestWrapper);
                        Logger.WriteLine(SmartClientLoggingLevel.Info, "Sent UserContext to AppRepository client");
                    }
                }
                catch (Exception)
                {
                    // Any failure, including a failed context send after the notification went
                    // through, counts as a disconnected endpoint and removes it from the
                    // subscriber list.
                    disconnectedPeerList.Add(serviceEndPoint);
                }
            }

            disconnectedPeerList.ForEach((x) => _userLogInSubscribers.Remove(x));
        }

        private void CancelApplicationInstall(Schemas.ApplicationDescription appDescription)
        {
            // Reduces the description to its application id, so both cancel requests end in the
            // same repository call. A null description throws here, outside the try below, and
            // OnRequestArrived logs it.
            CancelApplicationInstall2(appDescription.ApplicationId);
        }

        private void CancelApplicationInstall2(string appId)
        {
            try
            {
                _appRepository.CancelApplicationInstall2(appId);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SetEnvironmentInfo(Schemas.EnvironmentInfo envInfo)
        {
            try
            {
                // Copies the download directory and the four proxy ports into the repository's
                // type. A missing proxyInfo throws NullReferenceException, which is logged like
                // any other failure.
                _appRepository.SetEnvironmentInfo(new EnvironmentInformation() {
                    DownloadDirectory = envInfo.downloadDirectory,
                    HfnProxyPort = envInfo.proxyInfo.hfnProxyPort,
                    HttpProxyPort = envInfo.proxyInfo.httpProxyPort,
                    SecureProxyPort = envInfo.proxyInfo.secureProxyPort,
                    WebSocketPort = envInfo.proxyInfo.webSocketPort                    
                });
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void GetEnvironmentInfo(int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.GetEnvironmentInfo);
            try
            {
                EnvironmentInformation data = _appRepository.GetEnvironmentInfo();
                // Success is recorded before the payload is built. If reading data or
                // ConfigSettings throws, the catch overwrites the result with 1. The isBBACitrix
                // flag comes from ConfigSettings, not from the repository.
                FillGenericResult(responseWrapper.Response.GetEnvironmentInfo.result, 0, null);
                responseWrapper.Response.GetEnvironmentInfo.EnvironmentInfo = new EnvironmentInfo()
                {
                    proxyInfo = new ProxyInfo()
                    {
                        hfnProxyPort = data.HfnProxyPort,
                        httpProxyPort = data.HttpProxyPort,
                        webSocketPort = data.WebSocketPort,
                        secureProxyPort = data.SecureProxyPort
                    },
                    downloadDirectory = data.DownloadDirectory,
                    isBBACitrix = ConfigSettings.Instance.IsBBACitrixEnvironment
                };
            }
            catch (Exception ex)
            {
                // Clears any half-built payload so a failed reply carries only the error result.
                responseWrapper.Response.GetEnvironmentInfo.EnvironmentInfo = null;
                FillGenericResult(responseWrapper.Response.GetEnvironmentInfo.result, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void WriteLogEntry(WriteLogEntryRequest logEntry)
        {
            // Forwards the client's source, category, level and message to the local logger,
            // passing null for the dictionary argument. There is no try here, so a failing cast
            // reaches OnRequestArrived's catch.
            Logger.WriteLine(logEntry.source, (ILoggingCategory)logEntry.category, (ILoggingLevel)logEntry.logLevel, (System.Collections.IDictionary)null, false, logEntry.message);
        }

        /// <summary>
        /// One-way request: the synchronous flag is forwarded unchanged, and failures are only
        /// logged.
        /// </summary>
        private void GatewayCommand(GatewayCommandRequest request)
        {
            try
            {
                // executes the command coming from gateway
                _appRepository.GatewayCommand(request.command, request.synchronous);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void LoadDevApps(LoadDevAppsRequest request, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.LoadDevApps);

            try
            {
                // The request payload is not read, because the repository call takes no arguments.
                _appRepository.LoadDevApps();
                FillGenericResult(responseWrapper.Response.LoadDevApps, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.LoadDevApps, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void IsUnverified(Schemas.ApplicationDescription applicationDescription, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.IsUnverified);

            try
            {
                bool value;
                // Convert maps the schema description to the repository's description. Any
                // failure, in conversion or in the query, is reported as false, the same as a real
                // false answer.
                var axAppDescription = applicationDescription.Convert();
                value = _appRepository.IsUnverified(axAppDescription);
                responseWrapper.Response.IsUnverified = value;
            }
            catch (Exception)
            {
                responseWrapper.Response.IsUnverified = false;
            }
            sender.SendResponse(responseWrapper);
        }

        private void ForceFileVerification(bool nextAppOnly, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.ForceFileVerification);

            try
            {
                // nextAppOnly is forwarded unchanged. The reply carries only success or the error
                // text.
                _appRepository.ForceFileVerification(nextAppOnly);
                FillGenericResult(responseWrapper.Response.ForceFileVerification, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.ForceFileVerification, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void ForceCurrentVersion(ForceCurrentVersionRequest forceCurrentVersionRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.ForceCurrentVersion);

            try
            {
                string progId = forceCurrentVersionRequest.progId;
                string number = forceCurrentVersionRequest.number;
                // The program id and version number are forwarded as strings; any validation
                // happens in the repository.
                _appRepository.ForceCurrentVersion(progId, number);
                FillGenericResult(responseWrapper.Response.ForceCurrentVersion, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.ForceCurrentVersion, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void ForceLatestVersion(string progId, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.ForceLatestVersion);

            try
            {
                // The request payload is the program id itself.
                _appRepository.ForceLatestVersion(progId);
                FillGenericResult(responseWrapper.Response.ForceLatestVersion, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.ForceLatestVersion, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void GetMatchingAppDescription(GetMatchingAppDescriptionRequest matchingAppDescriptionReq, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.GetMatchingAppDescription);

            try
            {
                PrideMex.Util.Deployment.ApplicationDescription ad;

                string assemblyName = matchingAppDescriptionReq.assemblyName;
                // System.Version needs two to four numeric parts, for example "1.2.3". Input such
                // as "1" or "1.2.x" throws, and the reply carries code 1.
                Version assemblyVersion = new Version(matchingAppDescriptionReq.version);
                ad = _appRepository.GetMatchingAppDescription(assemblyName, assemblyVersion);
                // Success is filled in before the result is converted. If ad is null or Convert
                // throws, the catch overwrites the code with 1 and appDescription stays
                // unassigned.
                FillGenericResult(responseWrapper.Response.GetMatchingAppDescription.result, 0, null);
                responseWrapper.Response.GetMatchingAppDescription.appDescription = ad.Convert();
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.GetMatchingAppDescription.result, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void RefreshMetadata(RefreshMetadataRequest refreshMetadataRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.RefreshMetadata);

            try
            {
                // The request payload is not read; the refresh takes no arguments.
                _appRepository.RefreshMetadata();
                FillGenericResult(responseWrapper.Response.RefreshMetadata, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.RefreshMetadata, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void SetLastAccessDate(SetLastAccessDateRequest lastAccessDateRequest)
        {
            try
            {
                string appId = lastAccessDateRequest.appId;
                String versionId = lastAccessDateRequest.versionId;
                // now is an OLE Automation date: whole days from the OLE base date, with the time
                // of day as the fraction. An out-of-range value throws ArgumentException, which is
                // logged because this is a one-way request.
                DateTime dt = DateTime.FromOADate(lastAccessDateRequest.now);
                _appRepository.SetLastAccessDate(appId, versionId, dt);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void DemandFilePath(DemandFilePathRequest filePathRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper
            {
                CorrelationId = correlationId
            };
            responseWrapper.Response.makeSelection(Response.SelectionId.DemandFilePath);

            try
            {
                string value;
                var desc = filePathRequest.description.Convert();
                var file = filePathRequest.file.Convert();
                bool keepAlive = filePathRequest.keepAlive;
                // keepAlive is forwarded unchanged. On failure the reply is an empty string rather
                // than a result code, so callers must treat "" as failure.
                value = _appRepository.DemandFilePath(desc, file, keepAlive);
                responseWrapper.Response.DemandFilePath = value;
            }
            catch (Exception)
            {
                responseWrapper.Response.DemandFilePath = "";
            }
            sender.SendResponse(responseWrapper);
        }

        private void FindInstalledVersionsOf(FindInstalledVersionsOfRequest installedVersionsOfRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.FindInstalledVersionsOf);

            try
            {
                string appId = installedVersionsOfRequest.appId;
                var file = installedVersionsOfRequest.file.Convert();
                var list = _appRepository.FindInstalledVersionsOf(appId, file);

                FillGenericResult(responseWrapper.Response.FindInstalledVersionsOf.result, 0, null);
                // Each installed version is converted in the order the repository returned it. On
                // failure the file list is not assigned and only the result carries the error.
                var files = new List<Schemas.BlpFileVersion>();
                foreach (var version in list)
                {
                    files.Add(version.Convert());
                }
                responseWrapper.Response.FindInstalledVersionsOf.file = files;
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.FindInstalledVersionsOf.result, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void GetLocalFilePath(GetLocalFilePathRequest localFilePathRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper
            {
                CorrelationId = correlationId
            };
            responseWrapper.Response.makeSelection(Response.SelectionId.GetLocalFilePath);

            try
            {
                string result;
                var desc = localFilePathRequest.description.Convert();
                var file = localFilePathRequest.file.Convert();
                // Same contract as DemandFilePath: the path on success, "" on any failure.
                result = _appRepository.GetLocalFilePath(desc, file);
                responseWrapper.Response.GetLocalFilePath = result;
            }
            catch (Exception)
            {
                responseWrapper.Response.GetLocalFilePath = "";
            }
            sender.SendResponse(responseWrapper);
        }

        private void UpdateInfo(UpdateInfoRequest updateInfoRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.UpdateInfo);

            try
            {
                // Both the application and the version are converted before the call, so a
                // conversion failure never reaches the repository and is reported as code 1.
                var application = updateInfoRequest.application.Convert();
                var version = updateInfoRequest.version.Convert();
                _appRepository.UpdateInfo(application, version);
                FillGenericResult(responseWrapper.Response.UpdateInfo, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.UpdateInfo, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void IsVersionInstalled(IsVersionInstalledRequest isVersionInstalledRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.IsVersionInstalled);

            try
            {
                bool result;
                string appId = isVersionInstalledRequest.applicationId;
                string version = isVersionInstalledRequest.versionId;
                // As in IsUnverified, a failure is reported as false, the same as "not installed".
                result = _appRepository.IsVersionInstalled(appId, version);
                responseWrapper.Response.IsVersionInstalled = result;
            }
            catch (Exception)
            {
                responseWrapper.Response.IsVersionInstalled = false;
            }
            sender.SendResponse(responseWrapper);
        }

        private void GetForcedVersion(string progId, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.GetForcedVersion);

            try
            {
                var version = _appRepository.GetForcedVersion(progId);

                // Success is filled in before conversion. If version is null or Convert throws,
                // the catch overwrites the code with 1.
                FillGenericResult(responseWrapper.Response.GetForcedVersion.result, 0, null);
                responseWrapper.Response.GetForcedVersion.version = version.Convert();
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.GetForcedVersion.result, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void ReportHitAndSetLastAccessDate(ReportHitAndSetLastAccessDateRequest request, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.ReportHitAndSetLastAccessDate);

            try
            {
                string progId = request.progId;
                string version = request.version;
                uint launchTime = request.launchTime;
                string launchMethod = request.launchMethod;
                bool isDevApp = request.isDevApp;
                // now is converted from an OLE Automation date as in SetLastAccessDate, so an
                // out-of-range value ends in the catch.
                DateTime now = DateTime.FromOADate(request.now);
                _appRepository.ReportHitAndSetLastAccessDate(progId, version, launchTime, launchMethod, isDevApp, now);
            }
            catch (Exception ex)
            {
                // The catch records code 1 and the error text in the reply that is sent below.
                FillGenericResult(responseWrapper.Response.ReportHitAndSetLastAccessDate, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void ReportVersion(ReportVersionRequest reportVersion, IServiceEndPoint sender)
        {
            try
            {
                // Logs the name and version the connecting client reports about itself.
                Logger.WriteLine(SmartClientLoggingLevel.Info, "AppRepositoryService accepted connection, " +
                    "Name: {0}, Version: {1}", reportVersion.ComponentName, reportVersion.Version);
                // Answers with the server's own component name and version as a one-way request
                // rather than a response.
                AppRepRequestWrapper ar = new AppRepRequestWrapper();
                ar.Request.makeSelection(SelectionId.ReportVersion);
                ar.Request.ReportVersion.ComponentName = "Deployment";
                ar.Request.ReportVersion.Version = Helpers.GetSmartClientVersion();
                sender.SendOneWayRequest(ar);

                // When a context is already known, it is pushed at once, so a client connecting
                // after login does not wait for the next login event.
                if (_userContext != null)
                {
                    AppRepRequestWrapper ar1 = new AppRepRequestWrapper();
                    ar1.Request.makeSelection(SelectionId.SetUserContext);
                    ar1.Request.SetUserContext = _userContext;
                    sender.SendOneWayRequest(ar1);
                    Logger.WriteLine(SmartClientLoggingLevel.Info, "Sent UserContext to AppRepository client");
                }
                else
                {
                    Logger.WriteLine(SmartClientLoggingLevel.Info, "UserConext not available yet");
                    // Without a context yet, the client is subscribed, so
                    // NotifyUserLoginSubscibers sends it the context on the next login.
                    SubcribeForUserLogin(true, sender);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SubcribeForUserLogin(bool subscribe, IServiceEndPoint sender)
        {
            try
            {
                // The Contains checks keep each endpoint in the list at most once. A repeat
                // subscribe, or an unsubscribe of an endpoint not in the list, changes nothing.
                if (subscribe && !_userLogInSubscribers.Contains(sender))
                {
                    _userLogInSubscribers.Add(sender);
                }
                if (!subscribe && _userLogInSubscribers.Contains(sender))
                {
                    _userLogInSubscribers.Remove(sender);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

		private void GetUserLoginStatus(GetUserLoginStatusRequest getUserLoginStatusRequest, int correlationId, IServiceEndPoint sender)
        {
            try
            {
                // The whole exchange is inside the try, so if the status query fails the error is
                // logged and no response is sent for this correlation id.
                AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
                responseWrapper.Response.makeSelection(Response.SelectionId.GetUserLoginStatus);
                responseWrapper.Response.GetUserLoginStatus = _appRepository.GetUserLoginStatus();
                sender.SendResponse(responseWrapper);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void GetUUID(GetUUIDRequest request, int correlationId, IServiceEndPoint sender)
        {
            try
            {
                // Same structure as GetUserLoginStatus: a failure is logged and no response is
                // sent.
                AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
                responseWrapper.Response.makeSelection(Response.SelectionId.GetUUID);
                responseWrapper.Response.GetUUID = _appRepository.GetUUID();
                sender.SendResponse(responseWrapper);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void UserLogin(int uuid, int correlationId, IServiceEndPoint sender)
        {
            try
            {
                // The request payload is the uuid. Any login notification that follows comes
                // through the delegate registered in the constructor, not from this method.
                _appRepository.UserLogin(uuid);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void SetUserContext(IList<NameValuePair> userContext, int correlationId, IServiceEndPoint sender)
        {
            try
            {
                // The raw list is stored before the dictionary is built. ReportVersion and
                // NotifyUserLoginSubscibers therefore forward it to clients even if building the
                // dictionary below fails.
                _userContext = userContext;
                var userContextDictionary = new Dictionary<string, string>();
                foreach (var contextItem in userContext)
                {
                    // Dictionary.Add throws ArgumentException when a name repeats, for example two
                    // pairs with the same name. The repository then keeps its previous context and
                    // the error is logged.
                    userContextDictionary.Add(contextItem.name, contextItem.value);
                }
                _appRepository.SetUserContext(userContextDictionary);
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void GetMetadataFile(GetMetadataFileRequest metadataFileRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper
            {
                CorrelationId = correlationId
            };
            responseWrapper.Response.makeSelection(Response.SelectionId.GetMetadataFile);

            try
            {
                string result, progId = metadataFileRequest.progId, version = metadataFileRequest.version;
                // Same contract as GetLocalFilePath: the result string on success, "" on any
                // failure.
                result = _appRepository.GetMetadataFile(progId, version);
                responseWrapper.Response.GetMetadataFile = result;
            }
            catch (Exception)
            {
                responseWrapper.Response.GetMetadataFile = "";
            }
            sender.SendResponse(responseWrapper);
        }

        private void ExportVersion(ExportVersionRequest exportVersionRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper
            {
                CorrelationId = correlationId
            };
            responseWrapper.Response.makeSelection(Response.SelectionId.ExportVersion);

            try
            {
                string progId = exportVersionRequest.progId, version = exportVersionRequest.version, path = exportVersionRequest.path;

                // Runs after OnRequestArrived has released the dispatcher lock. progId, version
                // and path are passed through unchanged.
                _appRepository.ExportVersion(progId, version, path);
                FillGenericResult(responseWrapper.Response.ExportVersion, 0, null);
            }
            catch (Exception ex)
            {
                FillGenericResult(responseWrapper.Response.ExportVersion, 1, ex.ToString());
            }
            sender.SendResponse(responseWrapper);
        }

        private void BeginRequestApplication(Schemas.AppRequest applicationRequest, int correlationId, IServiceEndPoint sender)
        {
            Logger.WriteLine(SmartClientLoggingLevel.Verbose, "AppRepositoryService.BeginRequestApplication");
            try
            {
                var nativeAppRequest = applicationRequest.Convert();
                // The repository calls AsyncCallback when the request completes.
                // AsynchCallbackData records sender and correlationId so the callback can answer
                // the right client. If starting fails, the exception is only logged.
                _appRepository.BeginRequestApplication(nativeAppRequest, AsyncCallback, new AsynchCallbackData(sender, correlationId));
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
        }

        private void GetApplicationVersions(GetApplicationVersionsRequest getApplicationVersionsRequest, int correlationId, IServiceEndPoint sender)
        {
            // Build list of versions
            AppRepResponseWrapper wrapper = new AppRepResponseWrapper
            {
                CorrelationId = correlationId
            };
            wrapper.Response.makeSelection(Response.SelectionId.GetApplicationVersions);

            VersionToken vt = null;
            ApplicationToken at = null;

            // The application token is built only when params, Application and its tokenType are
            // all present. Otherwise null tokens are passed to the repository.
            if (getApplicationVersionsRequest.@params != null
                && getApplicationVersionsRequest.@params.Application != null
                && !String.IsNullOrEmpty(getApplicationVersionsRequest.@params.Application.tokenType))
            {
                // Enum.Parse with ignoreCase true matches a member name regardless of case. An
                // unknown name throws ArgumentException.
                at = new ApplicationToken
                {
                    Type = (ApplicationTokenType)Enum.Parse(typeof(ApplicationTokenType), getApplicationVersionsRequest.@params.Application.tokenType, true),
                    Token = getApplicationVersionsRequest.@params.Application.tokenValue
                };

                // Check version
                if (getApplicationVersionsRequest.@params.Version != null
                    && !String.IsNullOrEmpty(getApplicationVersionsRequest.@params.Version.tokenType))
                {
                    // A version token is read only inside the application-token branch, so a
                    // version token sent without an application token is ignored.
                    vt = new VersionToken
                    {
                        Type = (VersionTokenType)Enum.Parse(typeof(VersionTokenType), getApplicationVersionsRequest.@params.Version.tokenType, true),
                        Token = getApplicationVersionsRequest.@params.Version.tokenValue
                    };
                }
            }

            // There is no try in this method. An exception from parsing or from the repository
            // reaches OnRequestArrived's catch, which logs it.
            foreach (var data in _appRepository.GetApplicationVersions(at, vt))
            {
                wrapper.Response.GetApplicationVersions.ApplicationVersions.Add(data.Convert());
            }
            sender.SendResponse(wrapper);
        }

        private void GetGlobalDomainAssemblies(GetGlobalDomainAssembliesRequest getGlobalDomainAssembliesRequest, int correlationId, IServiceEndPoint sender)
        {
            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper { CorrelationId = correlationId };
            responseWrapper.Response.makeSelection(Response.SelectionId.GetGlobalDomainAssemblies);

            try
            {
                // Any failure is swallowed and the response is still sent, without the assemblies
                // assigned.
                TalrotroAssemblyBinding.GlobalDomainAssemblies globalDomainAssemblies = _appRepository.GetGlobalDomainAssemblies();
                responseWrapper.Response.GetGlobalDomainAssemblies = globalDomainAssemblies.Convert();
            }
            catch (Exception)
            {
            }
            sender.SendResponse(responseWrapper);
        }

        private void AsyncCallback(IAsyncResult ar)
        {
            // AsyncState is the AsynchCallbackData built in BeginRequestApplication, which names
            // the endpoint and the correlation id to answer.
            var asyncCallbackData = (AsynchCallbackData)ar.AsyncState;
            AsyncResultWrapper installAppAsyncRes = (AsyncResultWrapper)ar;

            AppRepResponseWrapper responseWrapper = new AppRepResponseWrapper
            {
                CorrelationId = asyncCallbackData.CorrelationId
            };
            responseWrapper.Response.makeSelection(Response.SelectionId.BeginRequestApplication);

            try
            {
                // EndRequestApplication returns the description, or throws the failure from the
                // asynchronous request.
                var appDesc = _appRepository.EndRequestApplication(ar);
                responseWrapper.Response.BeginRequestApplication.AppDescription = appDesc.Convert();
                FillGenericResult(responseWrapper.Response.BeginRequestApplication.result, 0, null);
            }
            catch (Exception ex)
            {
                // When the failure wraps a COMException, its HRESULT becomes the result code and
                // its message the error text. HRESULT failures have the high bit set, so these
                // codes arrive as negative ints. Other failures use code 1 and the full exception
                // text.
                var comEx = ex.InnerException as COMException;
                if (comEx != null)
                {
                    FillGenericResult(responseWrapper.Response.BeginRequestApplication.result, comEx.ErrorCode, comEx.Message);
                }
                else
                {
                    FillGenericResult(responseWrapper.Response.BeginRequestApplication.result, 1, ex.ToString());
                }
            }
            // The reply goes to the endpoint that made the original request.
            asyncCallbackData.EndPoint.SendResponse(responseWrapper);
        }

        static private void FillGenericResult(GenericResult respData, int errorCode, string error)
        {
            // A null error becomes an empty string, so a success carries code 0 with "". Failures
            // use 1, or a COM error code when they come from AsyncCallback.
            respData.error = error ?? "";
            respData.resultCode = errorCode;
        }

        #endregion

        #region Private fields
        /// <summary>
        /// Created in Start and cleared in Dispose; it stays null if Start was never called or
        /// failed before creating the server.
        /// </summary>
        private ConnectionServer _connServer;

        /// <summary>
        /// Patter to detect the initial disposal of object
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Set once in the constructor from the process id and read by Start.
        /// </summary>
        string _msgPipeName;
        /// <summary>
        /// The last list received by SetUserContext, stored even if the repository rejects it. It
        /// is null until the first SetUserContext, which makes ReportVersion subscribe clients
        /// instead of sending them a context.
        /// </summary>
        IList<NameValuePair> _userContext;
        /// <summary>
        /// Endpoints waiting for login notifications. Entries are added by subscribe requests and
        /// by ReportVersion, and removed by unsubscribe requests or when a notification send fails.
        /// </summary>
        List<IServiceEndPoint> _userLogInSubscribers = new List<IServiceEndPoint>();

        /// <summary>
        /// Taken from RepositoryController when the object is created, before the constructor body
        /// runs. Every handler calls the repository through this field.
        /// </summary>
        private IApplicationRepository _appRepository = RepositoryController.ApplicationRepository;
        #endregion
    }
}
