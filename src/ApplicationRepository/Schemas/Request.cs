/*
 * Keeps one request alternative out of forty as a pair of fields: an integer tag and a boxed value
 * whose type depends on the tag, with -1 meaning nothing is selected. makeSelection or any typed
 * setter sets both fields at once, the typed getters return the value only while the tag matches,
 * and reset clears both. manipulateSelection and accessSelection switch on the tag and pass the
 * value, together with its SELECTION_INFO_ARRAY entry, to a codec manipulator or visitor. The
 * manipulator's result is stored back for bool, int and string alternatives. Each SelectionId
 * value from 0 to 39 is also the index of its entry in SELECTION_INFO_ARRAY, so the enum, the
 * array order and NUM_SELECTIONS have to be changed together.
 */
using System;
using System.Collections.Generic;
using Talrotrolp.Bravelor.impl.infr.codec;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas {
/// <summary>
/// Choice holding exactly one of the requests understood by the application repository.
/// </summary>
public class Request : EncodeableChoice ,ICloneable {

    /// <summary>
    /// Tag saying which alternative d_selection holds: -1 (SelectionId.Undefined) when none is
    /// chosen, otherwise one of the SelectionId values 0 to 39. Every method here that writes it
    /// also writes d_selection, and every switch dispatches on it, so the two fields must never be
    /// set apart or the casts in the switches and getters will not match the stored object.
    /// </summary>
    private int d_selectionId;
    /// <summary>
    /// Holds the chosen alternative as object. The bool and int alternatives are boxed, so reading
    /// one back needs an unboxing cast to the exact stored type, for example (int) for UserLogin.
    /// Strings, the list and the request objects are stored by reference and are not copied on the
    /// way in or out.
    /// </summary>
    private object d_selection;

    /// <summary>
    /// A new Request starts unselected: reset leaves the tag at Undefined and the value null. Until
    /// a selection is made or a setter is used, every typed getter throws, and both
    /// manipulateSelection and accessSelection return -1.
    /// </summary>
    public Request() {
		reset();
	}

#region ICloneable
	/// <summary>
	/// Returns a copy of this instance that shares the current selection
	/// </summary>
	public object Clone() {
        // Builds a fresh instance and then overwrites both of its fields, so the constructor's
        // reset has no lasting effect on the copy.
        Request ret = new Request();
        ret.d_selectionId = d_selectionId;
        // For request objects and the SetUserContext list, a change made through either instance
        // is seen by both. For bool, int and string alternatives, a later setter or
        // manipulateSelection call on one instance stores a new object in that instance only, and
        // the other keeps the old value.
        ret.d_selection = d_selection;
        return ret; 
	}
#endregion
#region Encodeable
	/// <summary>
	/// Clears the tag and drops the reference to the old value without touching the old value
	/// itself, so anyone still holding it, such as a clone, keeps it unchanged.
	/// </summary>
	public void reset() {
        d_selectionId = (int)SelectionId.Undefined;
        d_selection = null;
	}

	/// <summary>
	/// Raw form of the tag: -1 when nothing is selected, otherwise a value that can be passed
	/// straight to lookupSelectionInfo or used as an index into SELECTION_INFO_ARRAY.
	/// </summary>
	public int selectionId() {
        return (int)d_selectionId;
	}

    /// <summary>
    /// Return the SelectionId of the current selection.
    /// </summary>
    /// <returns>The current selectition.</returns>
    public SelectionId GetSelectionId() {
		// Casts the stored int back to the enum. The tag is only ever assigned from SelectionId
		// members, so the result is always a named member, Undefined included.
		return (Request.SelectionId)d_selectionId;
	}

	/// <summary>
	/// Bounds-checks before indexing, so out-of-range ids yield null instead of an
	/// IndexOutOfRangeException. For example, id 7 returns the ForceLatestVersion entry, while -1
	/// (Undefined) and 40 both return null. This relies on each entry sitting at the array position
	/// equal to its SelectionId.
	/// </summary>
	public AttributeInfo lookupSelectionInfo(int id) {
	    if ((id < 0) || (id >= NUM_SELECTIONS)) {
		    return null;
	    } else {
	        return SELECTION_INFO_ARRAY[id];
	    }
	}

    /// <summary>Attempt to make a selection based on the specified 'selectionId'. <para>
    /// Return 0 on success and -1 if the specified
    /// 'selectionId' is invalid.</para>
    /// </summary>
    public int makeSelection(int selectionId) {
		// Each case assigns the tag and a freshly created default value for that alternative,
		// discarding whatever was held before, even when the same id is chosen again. Calling it
		// twice with 21 leaves UserLogin at 0 both times. An unknown id reaches the default branch
		// before any field is assigned, so the instance keeps its old selection and -1 is
		// returned.
		switch (selectionId) {
			// CancelApplicationInstall and IsUnverified both carry an ApplicationDescription, so
			// the stored object alone cannot tell them apart. Only the tag decides which getter
			// succeeds and which SELECTION_INFO_ARRAY entry is passed to the codec.
			case (int)SelectionId.CancelApplicationInstall: {
				    d_selectionId = (int)SelectionId.CancelApplicationInstall;
					ApplicationDescription listEntry = new ApplicationDescription();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GatewayCommand: {
				    d_selectionId = (int)SelectionId.GatewayCommand;
					GatewayCommandRequest choiceEntry = new GatewayCommandRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.LoadDevApps: {
				    d_selectionId = (int)SelectionId.LoadDevApps;
					LoadDevAppsRequest choiceEntry = new LoadDevAppsRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.IsUnverified: {
				    d_selectionId = (int)SelectionId.IsUnverified;
					ApplicationDescription listEntry = new ApplicationDescription();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ForceFileVerification: {
				    d_selectionId = (int)SelectionId.ForceFileVerification;
					// The bool alternatives (ForceFileVerification, SubcribeForUserLogin and
					// UserLoginNotification) start as false. The value is boxed on assignment, so
					// later changes must replace d_selection rather than edit it, which is why
					// manipulateSelection stores the returned value.
					bool choiceEntry = false;
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.SetHitForApplication: {
				    d_selectionId = (int)SelectionId.SetHitForApplication;
					SetHitForApplicationRequest choiceEntry = new SetHitForApplicationRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.ForceCurrentVersion: {
				    d_selectionId = (int)SelectionId.ForceCurrentVersion;
					ForceCurrentVersionRequest listEntry = new ForceCurrentVersionRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ForceLatestVersion: {
				    d_selectionId = (int)SelectionId.ForceLatestVersion;
					// ForceLatestVersion, GetForcedVersion and CancelApplicationInstall2 hold
					// strings and start as an empty string, not null, so their getters return a
					// non-null string straight after makeSelection.
					string listEntry = "";
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetMatchingAppDescription: {
				    d_selectionId = (int)SelectionId.GetMatchingAppDescription;
					GetMatchingAppDescriptionRequest listEntry = new GetMatchingAppDescriptionRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.RefreshMetadata: {
				    d_selectionId = (int)SelectionId.RefreshMetadata;
					RefreshMetadataRequest choiceEntry = new RefreshMetadataRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.SetLastAccessDate: {
				    d_selectionId = (int)SelectionId.SetLastAccessDate;
					SetLastAccessDateRequest choiceEntry = new SetLastAccessDateRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.DemandFilePath: {
				    d_selectionId = (int)SelectionId.DemandFilePath;
					DemandFilePathRequest listEntry = new DemandFilePathRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.FindInstalledVersionsOf: {
				    d_selectionId = (int)SelectionId.FindInstalledVersionsOf;
					FindInstalledVersionsOfRequest listEntry = new FindInstalledVersionsOfRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetLocalFilePath: {
				    d_selectionId = (int)SelectionId.GetLocalFilePath;
					GetLocalFilePathRequest choiceEntry = new GetLocalFilePathRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.UpdateInfo: {
				    d_selectionId = (int)SelectionId.UpdateInfo;
					UpdateInfoRequest listEntry = new UpdateInfoRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.IsVersionInstalled: {
				    d_selectionId = (int)SelectionId.IsVersionInstalled;
					IsVersionInstalledRequest listEntry = new IsVersionInstalledRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetForcedVersion: {
				    d_selectionId = (int)SelectionId.GetForcedVersion;
					string listEntry = "";
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetMetadataFile: {
				    d_selectionId = (int)SelectionId.GetMetadataFile;
					GetMetadataFileRequest listEntry = new GetMetadataFileRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ExportVersion: {
				    d_selectionId = (int)SelectionId.ExportVersion;
					ExportVersionRequest listEntry = new ExportVersionRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.BeginRequestApplication: {
				    d_selectionId = (int)SelectionId.BeginRequestApplication;
					// BeginRequestApplication is filled with an AppRequest object, and the
					// BeginRequestApplication getter and the codec switches cast to AppRequest
					// accordingly.
					AppRequest listEntry = new AppRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.MetadataRefreshed: {
				    d_selectionId = (int)SelectionId.MetadataRefreshed;
					// MetadataRefreshed is filled with a GenericResult object, and every switch
					// casts it to GenericResult, so a different type stored here through the
					// setter is impossible because the setter is typed.
					GenericResult listEntry = new GenericResult();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.UserLogin: {
				    d_selectionId = (int)SelectionId.UserLogin;
					// UserLogin is the only int alternative. It starts at 0 and, like the bools,
					// is replaced whole by manipulateSelection rather than changed in place.
					int choiceEntry = 0;
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.GetGlobalDomainAssemblies: {
				    d_selectionId = (int)SelectionId.GetGlobalDomainAssemblies;
					GetGlobalDomainAssembliesRequest choiceEntry = new GetGlobalDomainAssembliesRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.SetProxies: {
				    d_selectionId = (int)SelectionId.SetProxies;
					SetProxiesRequest choiceEntry = new SetProxiesRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.RemoveDevAppCasPolicy: {
				    d_selectionId = (int)SelectionId.RemoveDevAppCasPolicy;
					RemoveDevAppCasPolicyRequest listEntry = new RemoveDevAppCasPolicyRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.SetDevAppCasPolicy: {
				    d_selectionId = (int)SelectionId.SetDevAppCasPolicy;
					SetDevAppCasPolicyRequest listEntry = new SetDevAppCasPolicyRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ReportHit: {
				    d_selectionId = (int)SelectionId.ReportHit;
					ReportHitRequest listEntry = new ReportHitRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ReportException: {
				    d_selectionId = (int)SelectionId.ReportException;
					ReportExceptionRequest listEntry = new ReportExceptionRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetApplicationVersions: {
				    d_selectionId = (int)SelectionId.GetApplicationVersions;
					GetApplicationVersionsRequest listEntry = new GetApplicationVersionsRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ReportHitAndSetLastAccessDate: {
				    d_selectionId = (int)SelectionId.ReportHitAndSetLastAccessDate;
					ReportHitAndSetLastAccessDateRequest listEntry = new ReportHitAndSetLastAccessDateRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.ReportVersion: {
				    d_selectionId = (int)SelectionId.ReportVersion;
					ReportVersionRequest listEntry = new ReportVersionRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.SubcribeForUserLogin: {
				    d_selectionId = (int)SelectionId.SubcribeForUserLogin;
					bool choiceEntry = false;
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.UserLoginNotification: {
				    d_selectionId = (int)SelectionId.UserLoginNotification;
					bool choiceEntry = false;
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.GetUserLoginStatus: {
				    d_selectionId = (int)SelectionId.GetUserLoginStatus;
					GetUserLoginStatusRequest listEntry = new GetUserLoginStatusRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetUUID: {
				    d_selectionId = (int)SelectionId.GetUUID;
					GetUUIDRequest listEntry = new GetUUIDRequest();
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.CancelApplicationInstall2: {
				    d_selectionId = (int)SelectionId.CancelApplicationInstall2;
					// CancelApplicationInstall2 holds a string, unlike CancelApplicationInstall,
					// which holds an ApplicationDescription. They are separate alternatives with
					// ids 35 and 0, and setting one ends the other.
					string listEntry = "";
                    d_selection = listEntry;
					break;
				}
			case (int)SelectionId.GetEnvironmentInfo: {
				    d_selectionId = (int)SelectionId.GetEnvironmentInfo;
					GetEnvironmentInfoRequest choiceEntry = new GetEnvironmentInfoRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.SetEnvironmentInfo: {
				    d_selectionId = (int)SelectionId.SetEnvironmentInfo;
					SetEnvironmentInfoRequest choiceEntry = new SetEnvironmentInfoRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.WriteLogEntryRequest: {
				    d_selectionId = (int)SelectionId.WriteLogEntryRequest;
					WriteLogEntryRequest choiceEntry = new WriteLogEntryRequest();
                    d_selection = choiceEntry;
					break;
				}
			case (int)SelectionId.SetUserContext: {
				    d_selectionId = (int)SelectionId.SetUserContext;
					// SetUserContext is the only list alternative. It starts as an empty
					// List<NameValuePair>, which the codec fills in place through the generic
					// manipulateAttribute overload.
					List<NameValuePair> choiceEntry = new List<NameValuePair>();
                    d_selection = choiceEntry;
					break;
				}
			default:
				// Reached for Undefined (-1), for any other negative id and for any id of 40 or
				// more, with both fields left as they were.
				return -1;
		}

		// Reached only after one of the cases has set both fields.
		return 0;
	}

	/// <summary>
	/// Typed wrapper that turns the -1 result into an ArgumentException. Passing
	/// SelectionId.Undefined, or an enum value cast from an int outside 0 to 39, therefore throws
	/// instead of failing silently. When it throws, the instance keeps its previous selection.
	/// </summary>
	public void makeSelection(SelectionId selectionId) {
		int res = makeSelection((int)selectionId);

		if (res < 0) {
			throw new ArgumentException("Invalid selectionId");
		}
	}

	/// <summary>
	/// Lets a codec write into the current alternative. Request objects and the list are handed
	/// over by reference and filled in place, so the call's result is not kept. The bool, int and
	/// string alternatives cannot be changed through the argument, so the manipulator's return
	/// value is stored back into d_selection. With nothing selected, the manipulator is never
	/// called and -1 is returned.
	/// </summary>
	public int manipulateSelection(AttributeManipulator manip) {
		switch (d_selectionId) {
				case (int)SelectionId.CancelApplicationInstall: {
					// The cast to the concrete type requires d_selection to hold the type this
					// alternative is created with. The SELECTION_INFO_ARRAY entry chosen by the
					// same id tells the manipulator which alternative it is filling.
					manip.manipulateAttribute((Encodeable)(ApplicationDescription)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.CancelApplicationInstall]);
					break;
				}
				case (int)SelectionId.GatewayCommand: {
					manip.manipulateAttribute((Encodeable)(GatewayCommandRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GatewayCommand]);
					break;
				}
				case (int)SelectionId.LoadDevApps: {
					manip.manipulateAttribute((Encodeable)(LoadDevAppsRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.LoadDevApps]);
					break;
				}
				case (int)SelectionId.IsUnverified: {
					manip.manipulateAttribute((Encodeable)(ApplicationDescription)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.IsUnverified]);
					break;
				}
				case (int)SelectionId.ForceFileVerification: {
					// Passes an unboxed copy and stores the returned bool, boxed anew. Without the
					// assignment the manipulated value would be lost, because the manipulator only
					// ever sees a copy.
					d_selection = manip.manipulateAttribute((bool)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ForceFileVerification]);
					break;
				}
				case (int)SelectionId.SetHitForApplication: {
					manip.manipulateAttribute((Encodeable)(SetHitForApplicationRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetHitForApplication]);
					break;
				}
				case (int)SelectionId.ForceCurrentVersion: {
					manip.manipulateAttribute((Encodeable)(ForceCurrentVersionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ForceCurrentVersion]);
					break;
				}
				case (int)SelectionId.ForceLatestVersion: {
					// Same write-back as for the bools: strings are immutable, so a new string can
					// reach this instance only through the return value.
					d_selection = manip.manipulateAttribute((string)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ForceLatestVersion]);
					break;
				}
				case (int)SelectionId.GetMatchingAppDescription: {
					manip.manipulateAttribute((Encodeable)(GetMatchingAppDescriptionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetMatchingAppDescription]);
					break;
				}
				case (int)SelectionId.RefreshMetadata: {
					manip.manipulateAttribute((Encodeable)(RefreshMetadataRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.RefreshMetadata]);
					break;
				}
				case (int)SelectionId.SetLastAccessDate: {
					manip.manipulateAttribute((Encodeable)(SetLastAccessDateRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetLastAccessDate]);
					break;
				}
				case (int)SelectionId.DemandFilePath: {
					manip.manipulateAttribute((Encodeable)(DemandFilePathRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.DemandFilePath]);
					break;
				}
				case (int)SelectionId.FindInstalledVersionsOf: {
					manip.manipulateAttribute((Encodeable)(FindInstalledVersionsOfRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.FindInstalledVersionsOf]);
					break;
				}
				case (int)SelectionId.GetLocalFilePath: {
					manip.manipulateAttribute((Encodeable)(GetLocalFilePathRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetLocalFilePath]);
					break;
				}
				case (int)SelectionId.UpdateInfo: {
					manip.manipulateAttribute((Encodeable)(UpdateInfoRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.UpdateInfo]);
					break;
				}
				case (int)SelectionId.IsVersionInstalled: {
					manip.manipulateAttribute((Encodeable)(IsVersionInstalledRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.IsVersionInstalled]);
					break;
				}
				case (int)SelectionId.GetForcedVersion: {
					d_selection = manip.manipulateAttribute((string)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetForcedVersion]);
					break;
				}
				case (int)SelectionId.GetMetadataFile: {
					manip.manipulateAttribute((Encodeable)(GetMetadataFileRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetMetadataFile]);
					break;
				}
				case (int)SelectionId.ExportVersion: {
					manip.manipulateAttribute((Encodeable)(ExportVersionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ExportVersion]);
					break;
				}
				case (int)SelectionId.BeginRequestApplication: {
					manip.manipulateAttribute((Encodeable)(AppRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.BeginRequestApplication]);
					break;
				}
				case (int)SelectionId.MetadataRefreshed: {
					manip.manipulateAttribute((Encodeable)(GenericResult)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.MetadataRefreshed]);
					break;
				}
				case (int)SelectionId.UserLogin: {
					// The int is also passed by value and replaced with whatever the manipulator
					// returns, so a decoded login value of, say, 5 ends up boxed in d_selection.
					d_selection = manip.manipulateAttribute((int)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.UserLogin]);
					break;
				}
				case (int)SelectionId.GetGlobalDomainAssemblies: {
					manip.manipulateAttribute((Encodeable)(GetGlobalDomainAssembliesRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetGlobalDomainAssemblies]);
					break;
				}
				case (int)SelectionId.SetProxies: {
					manip.manipulateAttribute((Encodeable)(SetProxiesRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetProxies]);
					break;
				}
				case (int)SelectionId.RemoveDevAppCasPolicy: {
					manip.manipulateAttribute((Encodeable)(RemoveDevAppCasPolicyRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.RemoveDevAppCasPolicy]);
					break;
				}
				case (int)SelectionId.SetDevAppCasPolicy: {
					manip.manipulateAttribute((Encodeable)(SetDevAppCasPolicyRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetDevAppCasPolicy]);
					break;
				}
				case (int)SelectionId.ReportHit: {
					manip.manipulateAttribute((Encodeable)(ReportHitRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportHit]);
					break;
				}
				case (int)SelectionId.ReportException: {
					manip.manipulateAttribute((Encodeable)(ReportExceptionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportException]);
					break;
				}
				case (int)SelectionId.GetApplicationVersions: {
					manip.manipulateAttribute((Encodeable)(GetApplicationVersionsRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetApplicationVersions]);
					break;
				}
				case (int)SelectionId.ReportHitAndSetLastAccessDate: {
					manip.manipulateAttribute((Encodeable)(ReportHitAndSetLastAccessDateRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportHitAndSetLastAccessDate]);
					break;
				}
				case (int)SelectionId.ReportVersion: {
					manip.manipulateAttribute((Encodeable)(ReportVersionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportVersion]);
					break;
				}
				case (int)SelectionId.SubcribeForUserLogin: {
					d_selection = manip.manipulateAttribute((bool)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SubcribeForUserLogin]);
					break;
				}
				case (int)SelectionId.UserLoginNotification: {
					d_selection = manip.manipulateAttribute((bool)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.UserLoginNotification]);
					break;
				}
				case (int)SelectionId.GetUserLoginStatus: {
					manip.manipulateAttribute((Encodeable)(GetUserLoginStatusRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetUserLoginStatus]);
					break;
				}
				case (int)SelectionId.GetUUID: {
					manip.manipulateAttribute((Encodeable)(GetUUIDRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetUUID]);
					break;
				}
				case (int)SelectionId.CancelApplicationInstall2: {
					d_selection = manip.manipulateAttribute((string)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.CancelApplicationInstall2]);
					break;
				}
				case (int)SelectionId.GetEnvironmentInfo: {
					manip.manipulateAttribute((Encodeable)(GetEnvironmentInfoRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetEnvironmentInfo]);
					break;
				}
				case (int)SelectionId.SetEnvironmentInfo: {
					manip.manipulateAttribute((Encodeable)(SetEnvironmentInfoRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetEnvironmentInfo]);
					break;
				}
				case (int)SelectionId.WriteLogEntryRequest: {
					manip.manipulateAttribute((Encodeable)(WriteLogEntryRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.WriteLogEntryRequest]);
					break;
				}
				case (int)SelectionId.SetUserContext: {
				    // The list is passed as IList<NameValuePair> and changed in place through the
				    // generic overload, so no write-back is needed. Its SELECTION_INFO_ARRAY entry
				    // is the only one built with an extra NameValuePair argument.
				    manip.manipulateAttribute<NameValuePair>((IList<NameValuePair>)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetUserContext]);
					break;
				}
			default:
				// Covers SelectionId.Undefined; returning -1 tells the caller there is no current
				// alternative to manipulate.
				return -1;
		}

		return 0;
	}

	/// <summary>
	/// Read-only counterpart of manipulateSelection that hands the current value and its
	/// SELECTION_INFO_ARRAY entry to a visitor. No case writes d_selection, so visiting never
	/// replaces the stored value. With nothing selected, the visitor is not called and -1 is
	/// returned.
	/// </summary>
	public int accessSelection(AttributeVisitor visitor) {
		switch (d_selectionId) {
				case (int)SelectionId.CancelApplicationInstall: {
					visitor.visitAttribute((Encodeable)(ApplicationDescription)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.CancelApplicationInstall]);
					break;
				}
				case (int)SelectionId.GatewayCommand: {
					visitor.visitAttribute((Encodeable)(GatewayCommandRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GatewayCommand]);
					break;
				}
				case (int)SelectionId.LoadDevApps: {
					visitor.visitAttribute((Encodeable)(LoadDevAppsRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.LoadDevApps]);
					break;
				}
				case (int)SelectionId.IsUnverified: {
					visitor.visitAttribute((Encodeable)(ApplicationDescription)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.IsUnverified]);
					break;
				}
				case (int)SelectionId.ForceFileVerification: {
					// Value alternatives are unboxed and passed as copies, so nothing a visitor
					// does with them can change this instance.
					visitor.visitAttribute((bool)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ForceFileVerification]);
					break;
				}
				case (int)SelectionId.SetHitForApplication: {
					visitor.visitAttribute((Encodeable)(SetHitForApplicationRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetHitForApplication]);
					break;
				}
				case (int)SelectionId.ForceCurrentVersion: {
					visitor.visitAttribute((Encodeable)(ForceCurrentVersionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ForceCurrentVersion]);
					break;
				}
				case (int)SelectionId.ForceLatestVersion: {
					// Strings are passed by reference but are immutable, so the visitor can read
					// the text and nothing more.
					visitor.visitAttribute((string)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ForceLatestVersion]);
					break;
				}
				case (int)SelectionId.GetMatchingAppDescription: {
					visitor.visitAttribute((Encodeable)(GetMatchingAppDescriptionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetMatchingAppDescription]);
					break;
				}
				case (int)SelectionId.RefreshMetadata: {
					visitor.visitAttribute((Encodeable)(RefreshMetadataRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.RefreshMetadata]);
					break;
				}
				case (int)SelectionId.SetLastAccessDate: {
					visitor.visitAttribute((Encodeable)(SetLastAccessDateRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetLastAccessDate]);
					break;
				}
				case (int)SelectionId.DemandFilePath: {
					visitor.visitAttribute((Encodeable)(DemandFilePathRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.DemandFilePath]);
					break;
				}
				case (int)SelectionId.FindInstalledVersionsOf: {
					visitor.visitAttribute((Encodeable)(FindInstalledVersionsOfRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.FindInstalledVersionsOf]);
					break;
				}
				case (int)SelectionId.GetLocalFilePath: {
					visitor.visitAttribute((Encodeable)(GetLocalFilePathRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetLocalFilePath]);
					break;
				}
				case (int)SelectionId.UpdateInfo: {
					visitor.visitAttribute((Encodeable)(UpdateInfoRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.UpdateInfo]);
					break;
				}
				case (int)SelectionId.IsVersionInstalled: {
					visitor.visitAttribute((Encodeable)(IsVersionInstalledRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.IsVersionInstalled]);
					break;
				}
				case (int)SelectionId.GetForcedVersion: {
					visitor.visitAttribute((string)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetForcedVersion]);
					break;
				}
				case (int)SelectionId.GetMetadataFile: {
					visitor.visitAttribute((Encodeable)(GetMetadataFileRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetMetadataFile]);
					break;
				}
				case (int)SelectionId.ExportVersion: {
					visitor.visitAttribute((Encodeable)(ExportVersionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ExportVersion]);
					break;
				}
				case (int)SelectionId.BeginRequestApplication: {
					visitor.visitAttribute((Encodeable)(AppRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.BeginRequestApplication]);
					break;
				}
				case (int)SelectionId.MetadataRefreshed: {
					visitor.visitAttribute((Encodeable)(GenericResult)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.MetadataRefreshed]);
					break;
				}
				case (int)SelectionId.UserLogin: {
					// UserLogin goes out as an unboxed int copy, matching the way
					// manipulateSelection treats it.
					visitor.visitAttribute((int)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.UserLogin]);
					break;
				}
				case (int)SelectionId.GetGlobalDomainAssemblies: {
					visitor.visitAttribute((Encodeable)(GetGlobalDomainAssembliesRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetGlobalDomainAssemblies]);
					break;
				}
				case (int)SelectionId.SetProxies: {
					visitor.visitAttribute((Encodeable)(SetProxiesRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetProxies]);
					break;
				}
				case (int)SelectionId.RemoveDevAppCasPolicy: {
					visitor.visitAttribute((Encodeable)(RemoveDevAppCasPolicyRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.RemoveDevAppCasPolicy]);
					break;
				}
				case (int)SelectionId.SetDevAppCasPolicy: {
					visitor.visitAttribute((Encodeable)(SetDevAppCasPolicyRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetDevAppCasPolicy]);
					break;
				}
				case (int)SelectionId.ReportHit: {
					visitor.visitAttribute((Encodeable)(ReportHitRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportHit]);
					break;
				}
				case (int)SelectionId.ReportException: {
					visitor.visitAttribute((Encodeable)(ReportExceptionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportException]);
					break;
				}
				case (int)SelectionId.GetApplicationVersions: {
					visitor.visitAttribute((Encodeable)(GetApplicationVersionsRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetApplicationVersions]);
					break;
				}
				case (int)SelectionId.ReportHitAndSetLastAccessDate: {
					visitor.visitAttribute((Encodeable)(ReportHitAndSetLastAccessDateRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportHitAndSetLastAccessDate]);
					break;
				}
				case (int)SelectionId.ReportVersion: {
					visitor.visitAttribute((Encodeable)(ReportVersionRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.ReportVersion]);
					break;
				}
				case (int)SelectionId.SubcribeForUserLogin: {
					visitor.visitAttribute((bool)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SubcribeForUserLogin]);
					break;
				}
				case (int)SelectionId.UserLoginNotification: {
					visitor.visitAttribute((bool)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.UserLoginNotification]);
					break;
				}
				case (int)SelectionId.GetUserLoginStatus: {
					visitor.visitAttribute((Encodeable)(GetUserLoginStatusRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetUserLoginStatus]);
					break;
				}
				case (int)SelectionId.GetUUID: {
					visitor.visitAttribute((Encodeable)(GetUUIDRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetUUID]);
					break;
				}
				case (int)SelectionId.CancelApplicationInstall2: {
					visitor.visitAttribute((string)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.CancelApplicationInstall2]);
					break;
				}
				case (int)SelectionId.GetEnvironmentInfo: {
					visitor.visitAttribute((Encodeable)(GetEnvironmentInfoRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.GetEnvironmentInfo]);
					break;
				}
				case (int)SelectionId.SetEnvironmentInfo: {
					visitor.visitAttribute((Encodeable)(SetEnvironmentInfoRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetEnvironmentInfo]);
					break;
				}
				case (int)SelectionId.WriteLogEntryRequest: {
					visitor.visitAttribute((Encodeable)(WriteLogEntryRequest)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.WriteLogEntryRequest]);
					break;
				}
				case (int)SelectionId.SetUserContext: {
				    // The list goes out by reference through the generic overload, so, unlike the
				    // value alternatives, any change a visitor makes to it is a change to this
				    // instance's list.
				    visitor.visitAttribute<NameValuePair>((IList<NameValuePair>)d_selection, SELECTION_INFO_ARRAY[(int)SelectionId.SetUserContext]);
					break;
				}
			default:
				// Same -1 result as manipulateSelection for the unselected state.
				return -1;
		}

		return 0;
	}

#endregion

    /// <summary>
    /// Returns the current selection of this instance. Null if no selection has been made.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public object Selection { get { return d_selection; } }

	// ACCESSORS

    [System.Xml.Serialization.XmlIgnore]
	public ApplicationDescription CancelApplicationInstall {        
        // Checks the tag, not the runtime type of the stored value, and throws SystemException
        // with "Invalid Selection" when another alternative, or none, is selected. For example,
        // after makeSelection(SelectionId.IsUnverified) this getter throws, even though the stored
        // object is also an ApplicationDescription.
        get {
		    if ((int)SelectionId.CancelApplicationInstall == d_selectionId) {
		        return (ApplicationDescription)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        // Switches the alternative and stores the given reference in one step, so no prior
        // makeSelection call is needed. The object is not copied, so later changes by the caller
        // show through this instance.
        set {
		    d_selectionId = (int)SelectionId.CancelApplicationInstall;
            d_selection = value;
		}
	}

    /// <summary>
    /// XmlSerializer skips this property because of XmlIgnore, as it does every typed alternative
    /// property in this class and Selection.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public GatewayCommandRequest GatewayCommand {        
        get {
		    if ((int)SelectionId.GatewayCommand == d_selectionId) {
		        return (GatewayCommandRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GatewayCommand;
            d_selection = value;
		}
	}

    /// <summary>
    /// makeSelection fills this alternative with a new LoadDevAppsRequest. Setting it through this
    /// property instead ends whichever alternative was held before.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public LoadDevAppsRequest LoadDevApps {        
        get {
		    if ((int)SelectionId.LoadDevApps == d_selectionId) {
		        return (LoadDevAppsRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.LoadDevApps;
            d_selection = value;
		}
	}

    /// <summary>
    /// Same stored type as CancelApplicationInstall but a separate alternative (id 3 against 0).
    /// The two getters exclude each other even though a cast between their values would succeed.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public ApplicationDescription IsUnverified {        
        get {
		    if ((int)SelectionId.IsUnverified == d_selectionId) {
		        return (ApplicationDescription)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.IsUnverified;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public bool ForceFileVerification {        
        // Every path that sets this tag (makeSelection, this setter and manipulateSelection's
        // write-back) stores a bool, so the unboxing cast finds a bool whenever the tag matches.
        get {
		    if ((int)SelectionId.ForceFileVerification == d_selectionId) {
		        return (bool)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        // The bool is boxed into a new object on each assignment, and the tag moves to
        // ForceFileVerification even if another alternative was held.
        set {
		    d_selectionId = (int)SelectionId.ForceFileVerification;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public SetHitForApplicationRequest SetHitForApplication {        
        get {
		    if ((int)SelectionId.SetHitForApplication == d_selectionId) {
		        return (SetHitForApplicationRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.SetHitForApplication;
            d_selection = value;
		}
	}

    /// <summary>
    /// ForceCurrentVersion holds a request object, while ForceLatestVersion, next, holds a plain
    /// string. Their getters, switches and SELECTION_INFO_ARRAY entries differ accordingly.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public ForceCurrentVersionRequest ForceCurrentVersion {        
        get {
		    if ((int)SelectionId.ForceCurrentVersion == d_selectionId) {
		        return (ForceCurrentVersionRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.ForceCurrentVersion;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public string ForceLatestVersion {        
        // Returns "" straight after makeSelection. If null was assigned through the setter, null
        // comes back, because the tag alone is checked.
        get {
		    if ((int)SelectionId.ForceLatestVersion == d_selectionId) {
		        return (string)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        // Any string, null included, is stored as given, and the tag moves to ForceLatestVersion.
        set {
		    d_selectionId = (int)SelectionId.ForceLatestVersion;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetMatchingAppDescriptionRequest GetMatchingAppDescription {        
        get {
		    if ((int)SelectionId.GetMatchingAppDescription == d_selectionId) {
		        return (GetMatchingAppDescriptionRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetMatchingAppDescription;
            d_selection = value;
		}
	}

    /// <summary>
    /// RefreshMetadata (id 9) and MetadataRefreshed (id 20) are distinct alternatives with distinct
    /// stored types, RefreshMetadataRequest and GenericResult.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public RefreshMetadataRequest RefreshMetadata {        
        get {
		    if ((int)SelectionId.RefreshMetadata == d_selectionId) {
		        return (RefreshMetadataRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.RefreshMetadata;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public SetLastAccessDateRequest SetLastAccessDate {        
        get {
		    if ((int)SelectionId.SetLastAccessDate == d_selectionId) {
		        return (SetLastAccessDateRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.SetLastAccessDate;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public DemandFilePathRequest DemandFilePath {        
        get {
		    if ((int)SelectionId.DemandFilePath == d_selectionId) {
		        return (DemandFilePathRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.DemandFilePath;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public FindInstalledVersionsOfRequest FindInstalledVersionsOf {        
        get {
		    if ((int)SelectionId.FindInstalledVersionsOf == d_selectionId) {
		        return (FindInstalledVersionsOfRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.FindInstalledVersionsOf;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetLocalFilePathRequest GetLocalFilePath {        
        get {
		    if ((int)SelectionId.GetLocalFilePath == d_selectionId) {
		        return (GetLocalFilePathRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetLocalFilePath;
            d_selection = value;
		}
	}

    /// <summary>
    /// makeSelection fills UpdateInfo with a new UpdateInfoRequest. A value set here replaces it by
    /// reference, without copying.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public UpdateInfoRequest UpdateInfo {        
        get {
		    if ((int)SelectionId.UpdateInfo == d_selectionId) {
		        return (UpdateInfoRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.UpdateInfo;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public IsVersionInstalledRequest IsVersionInstalled {        
        get {
		    if ((int)SelectionId.IsVersionInstalled == d_selectionId) {
		        return (IsVersionInstalledRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.IsVersionInstalled;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public string GetForcedVersion {        
        // Same string pattern as ForceLatestVersion, but guarded by its own id 16, so a
        // ForceLatestVersion string cannot be read through this getter.
        get {
		    if ((int)SelectionId.GetForcedVersion == d_selectionId) {
		        return (string)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetForcedVersion;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetMetadataFileRequest GetMetadataFile {        
        get {
		    if ((int)SelectionId.GetMetadataFile == d_selectionId) {
		        return (GetMetadataFileRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetMetadataFile;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public ExportVersionRequest ExportVersion {        
        get {
		    if ((int)SelectionId.ExportVersion == d_selectionId) {
		        return (ExportVersionRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.ExportVersion;
            d_selection = value;
		}
	}

    /// <summary>
    /// The property type AppRequest matches what makeSelection creates for BeginRequestApplication,
    /// so values set here and values created there pass the same casts in the switches.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public AppRequest BeginRequestApplication {        
        get {
		    if ((int)SelectionId.BeginRequestApplication == d_selectionId) {
		        return (AppRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.BeginRequestApplication;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GenericResult MetadataRefreshed {        
        // GenericResult is the stored type for this alternative. The getter succeeds only while
        // the tag is MetadataRefreshed.
        get {
		    if ((int)SelectionId.MetadataRefreshed == d_selectionId) {
		        return (GenericResult)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.MetadataRefreshed;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public int UserLogin {        
        // Each path that sets the UserLogin tag stores an int, so the unboxing cast succeeds
        // whenever the tag matches. The result is a copy, and changing it does not change this
        // instance.
        get {
		    if ((int)SelectionId.UserLogin == d_selectionId) {
		        return (int)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        // The int is boxed on assignment and replaces any earlier alternative.
        set {
		    d_selectionId = (int)SelectionId.UserLogin;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetGlobalDomainAssembliesRequest GetGlobalDomainAssemblies {        
        get {
		    if ((int)SelectionId.GetGlobalDomainAssemblies == d_selectionId) {
		        return (GetGlobalDomainAssembliesRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetGlobalDomainAssemblies;
            d_selection = value;
		}
	}

    /// <summary>
    /// SetProxies holds a SetProxiesRequest. As with every request object here, the getter returns
    /// the stored instance itself, so changes to it are changes to this Request.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public SetProxiesRequest SetProxies {        
        get {
		    if ((int)SelectionId.SetProxies == d_selectionId) {
		        return (SetProxiesRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.SetProxies;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public RemoveDevAppCasPolicyRequest RemoveDevAppCasPolicy {        
        get {
		    if ((int)SelectionId.RemoveDevAppCasPolicy == d_selectionId) {
		        return (RemoveDevAppCasPolicyRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.RemoveDevAppCasPolicy;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public SetDevAppCasPolicyRequest SetDevAppCasPolicy {        
        get {
		    if ((int)SelectionId.SetDevAppCasPolicy == d_selectionId) {
		        return (SetDevAppCasPolicyRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.SetDevAppCasPolicy;
            d_selection = value;
		}
	}

    /// <summary>
    /// ReportHit (26), SetLastAccessDate (10) and ReportHitAndSetLastAccessDate (29) are three
    /// separate alternatives, and only one of them can be held at a time.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public ReportHitRequest ReportHit {        
        get {
		    if ((int)SelectionId.ReportHit == d_selectionId) {
		        return (ReportHitRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.ReportHit;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public ReportExceptionRequest ReportException {        
        get {
		    if ((int)SelectionId.ReportException == d_selectionId) {
		        return (ReportExceptionRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.ReportException;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetApplicationVersionsRequest GetApplicationVersions {        
        get {
		    if ((int)SelectionId.GetApplicationVersions == d_selectionId) {
		        return (GetApplicationVersionsRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetApplicationVersions;
            d_selection = value;
		}
	}

    /// <summary>
    /// Holds a ReportHitAndSetLastAccessDateRequest. Setting it ends a ReportHit or
    /// SetLastAccessDate selection, since only one tag is kept.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
	public ReportHitAndSetLastAccessDateRequest ReportHitAndSetLastAccessDate {        
        get {
		    if ((int)SelectionId.ReportHitAndSetLastAccessDate == d_selectionId) {
		        return (ReportHitAndSetLastAccessDateRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.ReportHitAndSetLastAccessDate;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public ReportVersionRequest ReportVersion {        
        get {
		    if ((int)SelectionId.ReportVersion == d_selectionId) {
		        return (ReportVersionRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.ReportVersion;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public bool SubcribeForUserLogin {        
        // Bool alternative with id 31. Like the other bools, it is written back whole by
        // manipulateSelection and read as an unboxed copy.
        get {
		    if ((int)SelectionId.SubcribeForUserLogin == d_selectionId) {
		        return (bool)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.SubcribeForUserLogin;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public bool UserLoginNotification {        
        // Bool alternative with id 32. It is kept apart from SubcribeForUserLogin by the tag
        // alone, since both store a bool.
        get {
		    if ((int)SelectionId.UserLoginNotification == d_selectionId) {
		        return (bool)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.UserLoginNotification;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetUserLoginStatusRequest GetUserLoginStatus {        
        get {
		    if ((int)SelectionId.GetUserLoginStatus == d_selectionId) {
		        return (GetUserLoginStatusRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetUserLoginStatus;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetUUIDRequest GetUUID {        
        get {
		    if ((int)SelectionId.GetUUID == d_selectionId) {
		        return (GetUUIDRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetUUID;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public string CancelApplicationInstall2 {        
        // String alternative with id 35. It starts as "" after makeSelection and is unrelated to
        // the ApplicationDescription held by CancelApplicationInstall.
        get {
		    if ((int)SelectionId.CancelApplicationInstall2 == d_selectionId) {
		        return (string)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.CancelApplicationInstall2;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public GetEnvironmentInfoRequest GetEnvironmentInfo {        
        get {
		    if ((int)SelectionId.GetEnvironmentInfo == d_selectionId) {
		        return (GetEnvironmentInfoRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.GetEnvironmentInfo;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public SetEnvironmentInfoRequest SetEnvironmentInfo {        
        get {
		    if ((int)SelectionId.SetEnvironmentInfo == d_selectionId) {
		        return (SetEnvironmentInfoRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.SetEnvironmentInfo;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public WriteLogEntryRequest WriteLogEntryRequest {        
        // The getter casts to the WriteLogEntryRequest type, which is also the type makeSelection
        // creates for this alternative.
        get {
		    if ((int)SelectionId.WriteLogEntryRequest == d_selectionId) {
		        return (WriteLogEntryRequest)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        set {
		    d_selectionId = (int)SelectionId.WriteLogEntryRequest;
            d_selection = value;
		}
	}

    [System.Xml.Serialization.XmlIgnore]
	public IList<NameValuePair> SetUserContext {        
        // Returns the stored list itself, not a copy, so adding or removing pairs through the
        // result changes this Request.
        get {
		    if ((int)SelectionId.SetUserContext == d_selectionId) {
		        return (IList<NameValuePair>)d_selection;
		    }
            else {
		        throw new System.SystemException("Invalid Selection");
		    }
		}
        // Accepts any IList<NameValuePair>, not only the List<NameValuePair> created by
        // makeSelection, and stores it without copying.
        set {
		    d_selectionId = (int)SelectionId.SetUserContext;
            d_selection = value;
		}
	}


/// <summary>See <see cref="Object.Equals(object)"/></summary>
public override bool Equals(object o) {
    // The is test is false both for null and for objects of other types, so neither case throws.
    if (! (o is Request)) {
        return false;
    }
    Request lhs = (Request) o;
	// Different tags mean unequal, even when the stored objects would compare equal, as with the
	// two ApplicationDescription alternatives.
	if (d_selectionId != lhs.d_selectionId) {
	  return false;
	}
	// Equality of the values is left to the stored object. Boxed bools and ints and strings
	// compare by value, so two Requests both set to UserLogin 5 are equal. Request objects compare
	// by their own Equals. List<T> does not override Equals, so SetUserContext lists match only
	// when both instances hold the same list object.
	if (null != d_selection) {
	  return d_selection.Equals(lhs.d_selection);
	}
	// Reached only when this value is null; the result is true only if the other value is also
	// null. For example, two freshly constructed, unselected Requests are equal.
	return lhs.d_selection == null;
}

/// <summary>See <see cref="Object.GetHashCode()"/></summary>
public override int GetHashCode() {
    // Returns the base hash, which is computed without reading d_selectionId or d_selection.
    return base.GetHashCode();
}

/// <summary>Defines the value for each choice in the choice.</summary>
public enum SelectionId  : int {

/// <summary>
/// Lies outside SELECTION_INFO_ARRAY, so lookupSelectionInfo returns null for it and every switch
/// here takes its default branch.
/// </summary>
Undefined = -1,
/// <summary>
/// The remaining members run contiguously from 0, in the same order as the SELECTION_INFO_ARRAY
/// entries, and each value is used directly as an array index. Inserting or reordering a member
/// therefore needs the same change in the array and, when the count changes, in NUM_SELECTIONS.
/// </summary>
CancelApplicationInstall = 0,
GatewayCommand = 1,
LoadDevApps = 2,
IsUnverified = 3,
ForceFileVerification = 4,
SetHitForApplication = 5,
ForceCurrentVersion = 6,
ForceLatestVersion = 7,
GetMatchingAppDescription = 8,
RefreshMetadata = 9,
SetLastAccessDate = 10,
DemandFilePath = 11,
FindInstalledVersionsOf = 12,
GetLocalFilePath = 13,
UpdateInfo = 14,
IsVersionInstalled = 15,
GetForcedVersion = 16,
GetMetadataFile = 17,
ExportVersion = 18,
BeginRequestApplication = 19,
MetadataRefreshed = 20,
UserLogin = 21,
GetGlobalDomainAssemblies = 22,
SetProxies = 23,
RemoveDevAppCasPolicy = 24,
SetDevAppCasPolicy = 25,
ReportHit = 26,
ReportException = 27,
GetApplicationVersions = 28,
ReportHitAndSetLastAccessDate = 29,
ReportVersion = 30,
SubcribeForUserLogin = 31,
UserLoginNotification = 32,
GetUserLoginStatus = 33,
GetUUID = 34,
CancelApplicationInstall2 = 35,
GetEnvironmentInfo = 36,
SetEnvironmentInfo = 37,
WriteLogEntryRequest = 38,
/// <summary>
/// The highest value, 39, is one less than NUM_SELECTIONS (40), which lookupSelectionInfo uses as
/// its exclusive upper bound.
/// </summary>
SetUserContext = 39
}

/// <summary>The number of selections in this Choice.</summary>
public const int NUM_SELECTIONS = 40;

/// <summary>The name of this type.</summary>
public const string CLASS_NAME = "Request";

/// <summary>AttributeInfo array for each selection.</summary>
public static readonly AttributeInfo[] SELECTION_INFO_ARRAY = {
	new AttributeInfo((int)SelectionId.CancelApplicationInstall, 0, "CancelApplicationInstall", false)
	, new AttributeInfo((int)SelectionId.GatewayCommand, 0, "GatewayCommand", false)
	, new AttributeInfo((int)SelectionId.LoadDevApps, 0, "LoadDevApps", false)
	, new AttributeInfo((int)SelectionId.IsUnverified, 0, "IsUnverified", false)
	, new AttributeInfo((int)SelectionId.ForceFileVerification, 0, "ForceFileVerification", false)
	, new AttributeInfo((int)SelectionId.SetHitForApplication, 0, "SetHitForApplication", false)
	, new AttributeInfo((int)SelectionId.ForceCurrentVersion, 0, "ForceCurrentVersion", false)
	, new AttributeInfo((int)SelectionId.ForceLatestVersion, 4, "ForceLatestVersion", false)
	, new AttributeInfo((int)SelectionId.GetMatchingAppDescription, 0, "GetMatchingAppDescription", false)
	, new AttributeInfo((int)SelectionId.RefreshMetadata, 0, "RefreshMetadata", false)
	, new AttributeInfo((int)SelectionId.SetLastAccessDate, 0, "SetLastAccessDate", false)
	, new AttributeInfo((int)SelectionId.DemandFilePath, 0, "DemandFilePath", false)
	, new AttributeInfo((int)SelectionId.FindInstalledVersionsOf, 0, "FindInstalledVersionsOf", false)
	, new AttributeInfo((int)SelectionId.GetLocalFilePath, 0, "GetLocalFilePath", false)
	, new AttributeInfo((int)SelectionId.UpdateInfo, 0, "UpdateInfo", false)
	, new AttributeInfo((int)SelectionId.IsVersionInstalled, 0, "IsVersionInstalled", false)
	, new AttributeInfo((int)SelectionId.GetForcedVersion, 4, "GetForcedVersion", false)
	, new AttributeInfo((int)SelectionId.GetMetadataFile, 0, "GetMetadataFile", false)
	, new AttributeInfo((int)SelectionId.ExportVersion, 0, "ExportVersion", false)
	, new AttributeInfo((int)SelectionId.BeginRequestApplication, 0, "BeginRequestApplication", false)
	, new AttributeInfo((int)SelectionId.MetadataRefreshed, 0, "MetadataRefreshed", false)
	, new AttributeInfo((int)SelectionId.UserLogin, 1, "UserLogin", false)
	, new AttributeInfo((int)SelectionId.GetGlobalDomainAssemblies, 0, "GetGlobalDomainAssemblies", false)
	, new AttributeInfo((int)SelectionId.SetProxies, 0, "SetProxies", false)
	, new AttributeInfo((int)SelectionId.RemoveDevAppCasPolicy, 0, "RemoveDevAppCasPolicy", false)
	, new AttributeInfo((int)SelectionId.SetDevAppCasPolicy, 0, "SetDevAppCasPolicy", false)
	, new AttributeInfo((int)SelectionId.ReportHit, 0, "ReportHit", false)
	, new AttributeInfo((int)SelectionId.ReportException, 0, "ReportException", false)
	, new AttributeInfo((int)SelectionId.GetApplicationVersions, 0, "GetApplicationVersions", false)
	, new AttributeInfo((int)SelectionId.ReportHitAndSetLastAccessDate, 0, "ReportHitAndSetLastAccessDate", false)
	, new AttributeInfo((int)SelectionId.ReportVersion, 0, "ReportVersion", false)
	, new AttributeInfo((int)SelectionId.SubcribeForUserLogin, 0, "SubcribeForUserLogin", false)
	, new AttributeInfo((int)SelectionId.UserLoginNotification, 0, "UserLoginNotification", false)
	, new AttributeInfo((int)SelectionId.GetUserLoginStatus, 0, "GetUserLoginStatus", false)
	, new AttributeInfo((int)SelectionId.GetUUID, 0, "GetUUID", false)
	, new AttributeInfo((int)SelectionId.CancelApplicationInstall2, 4, "CancelApplicationInstall2", false)
	, new AttributeInfo((int)SelectionId.GetEnvironmentInfo, 0, "GetEnvironmentInfo", false)
	, new AttributeInfo((int)SelectionId.SetEnvironmentInfo, 0, "SetEnvironmentInfo", false)
	, new AttributeInfo((int)SelectionId.WriteLogEntryRequest, 0, "WriteLogEntryRequest", false)
	, new AttributeInfo((int)SelectionId.SetUserContext, 0, "SetUserContext", false
        , (object)new NameValuePair())
};
}
}
