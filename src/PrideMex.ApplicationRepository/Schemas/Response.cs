/*
 * Models one response message as a tagged union. At most one of 32 alternatives, identified by a
 * SelectionId, is held at a time in a single untyped slot, and none is held while the id is
 * Undefined. Generic code drives it through the EncodeableChoice members. makeSelection picks an
 * alternative and fills the slot with a fresh default. manipulateSelection then hands that value
 * to a manipulator that may fill or replace it, and accessSelection hands it to a visitor for
 * reading. Both of those pair the value with the SELECTION_INFO_ARRAY entry whose position equals
 * the enum value. Typed properties expose the same state to ordinary callers: each setter switches
 * the alternative, and each getter throws unless its alternative is the current one.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
    /// <summary>
    /// Implements EncodeableChoice. Its whole state is the pair d_selectionId and d_selection, and
    /// every member reads or writes that pair. The two are kept matching by type: a boxed bool for
    /// the three bool alternatives, a string for the three string ones, a boxed int for GetUUID,
    /// and an object of the matching response class for every other alternative.
    /// </summary>
    public class Response : EncodeableChoice
    {
    	/// <summary>
    	/// The numeric values also serve as indexes into SELECTION_INFO_ARRAY and as the ids that
    	/// makeSelection and lookupSelectionInfo accept. They must stay dense from 0. Renumbering
    	/// one means reordering the array and the hard-coded indexes in manipulateSelection and
    	/// accessSelection to match.
    	/// </summary>
    	public enum SelectionId : int
    	{
    		/// <summary>
    		/// Marks the empty state that reset sets. It has no array entry, so
    		/// lookupSelectionInfo(-1) returns null and makeSelection(-1) returns -1.
    		/// manipulateSelection and accessSelection also return -1 while it is current.
    		/// </summary>
    		Undefined                            =-1,
    		CancelApplicationInstall             = 0,
    		GatewayCommand                       = 1,
    		LoadDevApps                          = 2,
    		IsUnverified                         = 3,
    		ForceFileVerification                = 4,
    		SetHitForApplication                 = 5,
    		ForceCurrentVersion                  = 6,
    		ForceLatestVersion                   = 7,
    		GetMatchingAppDescription            = 8,
    		RefreshMetadata                      = 9,
    		SetLastAccessDate                    = 10,
    		DemandFilePath                       = 11,
    		FindInstalledVersionsOf              = 12,
    		GetLocalFilePath                     = 13,
    		UpdateInfo                           = 14,
    		IsVersionInstalled                   = 15,
    		GetForcedVersion                     = 16,
    		GetMetadataFile                      = 17,
    		ExportVersion                        = 18,
    		BeginRequestApplication              = 19,
    		UserLogin                            = 20,
    		GetGlobalDomainAssemblies            = 21,
    		SetProxies                           = 22,
    		RemoveDevAppCasPolicy                = 23,
    		SetDevAppCasPolicy                   = 24,
    		ReportHit                            = 25,
    		ReportException                      = 26,
    		GetApplicationVersions               = 27,
    		ReportHitAndSetLastAccessDate        = 28,
    		GetUserLoginStatus                   = 29,
    		/// <summary>
    		/// Despite the name, this alternative carries a plain int that starts at 0, not a Guid
    		/// or a string.
    		/// </summary>
    		GetUUID                              = 30,
    		/// <summary>
    		/// The highest value, 31, equals NUM_SELECTIONS minus one. Adding an alternative means
    		/// raising NUM_SELECTIONS, appending an array entry in the same position, and adding a
    		/// case to each of the three switches plus a typed property.
    		/// </summary>
    		GetEnvironmentInfo                   = 31
    	}

        /// <summary>
        /// The name of the choice type itself, kept apart from the alternatives' names held in
        /// SELECTION_INFO_ARRAY.
        /// </summary>
        public const string CLASS_NAME = "Response";
        /// <summary>
        /// The bound lookupSelectionInfo checks against, so valid ids are 0 to NUM_SELECTIONS - 1.
        /// It must equal both the array length and the count of non-Undefined enum values, which is
        /// 32.
        /// </summary>
        public const int NUM_SELECTIONS = 32;

    	/// <summary>
    	/// One AttributeInfo per enum value, in the same order, so SELECTION_INFO_ARRAY[id] is the
    	/// entry for id. Each entry holds the id, a small integer, the alternative's name and a
    	/// false flag. The integer is 0 for most entries, 4 for DemandFilePath, GetLocalFilePath
    	/// and GetMetadataFile (the three string alternatives), and 1 for GetUUID (the only int
    	/// one). Moving an entry without its enum value would hand manipulators and visitors the
    	/// wrong name.
    	/// </summary>
    	public static readonly AttributeInfo[] SELECTION_INFO_ARRAY = new AttributeInfo[]
    	{
    		new AttributeInfo(
    			(int) SelectionId.CancelApplicationInstall,
    			0,
    			"CancelApplicationInstall",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GatewayCommand,
    			0,
    			"GatewayCommand",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.LoadDevApps,
    			0,
    			"LoadDevApps",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.IsUnverified,
    			0,
    			"IsUnverified",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ForceFileVerification,
    			0,
    			"ForceFileVerification",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.SetHitForApplication,
    			0,
    			"SetHitForApplication",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ForceCurrentVersion,
    			0,
    			"ForceCurrentVersion",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ForceLatestVersion,
    			0,
    			"ForceLatestVersion",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetMatchingAppDescription,
    			0,
    			"GetMatchingAppDescription",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.RefreshMetadata,
    			0,
    			"RefreshMetadata",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.SetLastAccessDate,
    			0,
    			"SetLastAccessDate",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.DemandFilePath,
    			4,
    			"DemandFilePath",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.FindInstalledVersionsOf,
    			0,
    			"FindInstalledVersionsOf",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetLocalFilePath,
    			4,
    			"GetLocalFilePath",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.UpdateInfo,
    			0,
    			"UpdateInfo",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.IsVersionInstalled,
    			0,
    			"IsVersionInstalled",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetForcedVersion,
    			0,
    			"GetForcedVersion",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetMetadataFile,
    			4,
    			"GetMetadataFile",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ExportVersion,
    			0,
    			"ExportVersion",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.BeginRequestApplication,
    			0,
    			"BeginRequestApplication",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.UserLogin,
    			0,
    			"UserLogin",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetGlobalDomainAssemblies,
    			0,
    			"GetGlobalDomainAssemblies",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.SetProxies,
    			0,
    			"SetProxies",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.RemoveDevAppCasPolicy,
    			0,
    			"RemoveDevAppCasPolicy",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.SetDevAppCasPolicy,
    			0,
    			"SetDevAppCasPolicy",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ReportHit,
    			0,
    			"ReportHit",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ReportException,
    			0,
    			"ReportException",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetApplicationVersions,
    			0,
    			"GetApplicationVersions",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.ReportHitAndSetLastAccessDate,
    			0,
    			"ReportHitAndSetLastAccessDate",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetUserLoginStatus,
    			0,
    			"GetUserLoginStatus",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetUUID,
    			1,
    			"GetUUID",
    			false),
    		new AttributeInfo(
    			(int) SelectionId.GetEnvironmentInfo,
    			0,
    			"GetEnvironmentInfo",
    			false)
    	};

        /// <summary>
        /// Which alternative is current: Undefined after construction or reset, otherwise 0 to 31.
        /// Every mutating path writes it together with d_selection so the pair stays consistent.
        /// </summary>
        private SelectionId d_selectionId;
        /// <summary>
        /// Typed as object so one field can serve all 32 alternatives. Readers cast it back
        /// according to d_selectionId, so a value of the wrong type raises InvalidCastException in
        /// the casts below.
        /// </summary>
        private Object d_selection;

        /// <summary>
        /// Starts empty by delegating to reset, so a new instance has no alternative until
        /// makeSelection or a property setter picks one.
        /// </summary>
        public Response()
        {
            reset();
        }

        /// <summary>
        /// Returns a new Response with the same id and the same value reference. For the bool, int
        /// and string alternatives this acts as a copy, because those values cannot change. For
        /// object alternatives such as GenericResult, the clone and the original hold one shared
        /// object, so any change to that object is seen through both.
        /// </summary>
        public Object Clone()
        {
        	Response clone = new Response();
            // The id is copied as is, so cloning an Undefined Response gives another Undefined one
            // with a null selection.
            clone.d_selectionId = this.d_selectionId;
            clone.d_selection = this.d_selection;
            return clone;
        }

        /// <summary>
        /// Returns the choice to the empty state and drops the reference to the previous value.
        /// Afterwards selectionId() yields -1 and the Selection property yields null.
        /// </summary>
        public void reset()
        {
            d_selectionId = SelectionId.Undefined;
            d_selection = null;
        }

        /// <summary>
        /// Numeric form of the current id: the enum cast gives -1 for Undefined and 0 to 31
        /// otherwise.
        /// </summary>
        public int selectionId()
        {
            return (int) d_selectionId;
        }

        /// <summary>
        /// Same value as selectionId() but typed as the enum, so callers can switch on the
        /// alternatives by name.
        /// </summary>
        public SelectionId GetSelectionId()
        {
            return d_selectionId;
        }

        /// <summary>
        /// Maps a numeric id to its metadata with a range check rather than letting the array
        /// throw. For example, 13 returns the GetLocalFilePath entry, while -1 (Undefined) or 32
        /// return null. Callers must therefore handle null instead of expecting
        /// IndexOutOfRangeException.
        /// </summary>
        public AttributeInfo lookupSelectionInfo(int id)
        {
            // The upper test uses NUM_SELECTIONS, not the array's Length, which is why the two
            // must stay equal.
            if (id < 0 || id >= NUM_SELECTIONS)
            {
                return null; 
            }

            // Correct only because entry i of the array was built for enum value i.
            return SELECTION_INFO_ARRAY[id];
        }

        /// <summary>
        /// Switches to the given alternative and fills d_selection with a fresh default, returning
        /// 0 on success or -1 for an id with no alternative. On -1 neither field is touched, so the
        /// previous selection survives. Choosing the id that is already current still replaces its
        /// value with a new default, discarding what was stored. For example, makeSelection(15)
        /// sets IsVersionInstalled to false and returns 0, while makeSelection(99) returns -1.
        /// </summary>
        public int makeSelection(int selectionId)
        {
            // Casting an out-of-range int to the enum is legal in C# and does not throw. Such a
            // value matches no case and falls to default.
            switch ((SelectionId) selectionId)
            {
            // Each case sets the id, then stores a default of the exact type that the matching
            // property and the casts in manipulateSelection and accessSelection expect. A
            // GenericResult stored here must stay a GenericResult in those casts.
            case SelectionId.CancelApplicationInstall:
            	{
                    d_selectionId = SelectionId.CancelApplicationInstall;
                    // A new instance is created per call, so separate Responses set up this way
                    // never share a default object.
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.GatewayCommand:
            	{
                    d_selectionId = SelectionId.GatewayCommand;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.LoadDevApps:
            	{
                    d_selectionId = SelectionId.LoadDevApps;
                    d_selection = new GenericResult();
				}
                break;
            // Bool alternatives start as a boxed false, which the bool property getter can unbox
            // and manipulateSelection can pass on as Boolean.
            case SelectionId.IsUnverified:
            	{
                    d_selectionId = SelectionId.IsUnverified;
                    d_selection = false;
				}
                break;
            case SelectionId.ForceFileVerification:
            	{
                    d_selectionId = SelectionId.ForceFileVerification;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.SetHitForApplication:
            	{
                    d_selectionId = SelectionId.SetHitForApplication;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.ForceCurrentVersion:
            	{
                    d_selectionId = SelectionId.ForceCurrentVersion;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.ForceLatestVersion:
            	{
                    d_selectionId = SelectionId.ForceLatestVersion;
                    d_selection = new GenericResult();
				}
                break;
            // This alternative gets its own response class, as do FindInstalledVersionsOf,
            // GetForcedVersion, BeginRequestApplication, GetGlobalDomainAssemblies,
            // GetApplicationVersions and GetEnvironmentInfo. The remaining object alternatives all
            // use GenericResult.
            case SelectionId.GetMatchingAppDescription:
            	{
                    d_selectionId = SelectionId.GetMatchingAppDescription;
                    d_selection = new AppDescriptionResponse();
				}
                break;
            case SelectionId.RefreshMetadata:
            	{
                    d_selectionId = SelectionId.RefreshMetadata;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.SetLastAccessDate:
            	{
                    d_selectionId = SelectionId.SetLastAccessDate;
                    d_selection = new GenericResult();
				}
                break;
            // String alternatives start as the empty string rather than null, so readers receive a
            // non-null string until something replaces it.
            case SelectionId.DemandFilePath:
            	{
                    d_selectionId = SelectionId.DemandFilePath;
                    d_selection = "";
				}
                break;
            case SelectionId.FindInstalledVersionsOf:
            	{
                    d_selectionId = SelectionId.FindInstalledVersionsOf;
                    d_selection = new FindInstalledVersionsOfResponse();
				}
                break;
            case SelectionId.GetLocalFilePath:
            	{
                    d_selectionId = SelectionId.GetLocalFilePath;
                    d_selection = "";
				}
                break;
            case SelectionId.UpdateInfo:
            	{
                    d_selectionId = SelectionId.UpdateInfo;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.IsVersionInstalled:
            	{
                    d_selectionId = SelectionId.IsVersionInstalled;
                    d_selection = false;
				}
                break;
            case SelectionId.GetForcedVersion:
            	{
                    d_selectionId = SelectionId.GetForcedVersion;
                    d_selection = new GetForcedVersionResponse();
				}
                break;
            case SelectionId.GetMetadataFile:
            	{
                    d_selectionId = SelectionId.GetMetadataFile;
                    d_selection = "";
				}
                break;
            case SelectionId.ExportVersion:
            	{
                    d_selectionId = SelectionId.ExportVersion;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.BeginRequestApplication:
            	{
                    d_selectionId = SelectionId.BeginRequestApplication;
                    d_selection = new BeginRequestApplicationResponse();
				}
                break;
            case SelectionId.UserLogin:
            	{
                    d_selectionId = SelectionId.UserLogin;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.GetGlobalDomainAssemblies:
            	{
                    d_selectionId = SelectionId.GetGlobalDomainAssemblies;
                    d_selection = new GlobalDomainAssemblies();
				}
                break;
            case SelectionId.SetProxies:
            	{
                    d_selectionId = SelectionId.SetProxies;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.RemoveDevAppCasPolicy:
            	{
                    d_selectionId = SelectionId.RemoveDevAppCasPolicy;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.SetDevAppCasPolicy:
            	{
                    d_selectionId = SelectionId.SetDevAppCasPolicy;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.ReportHit:
            	{
                    d_selectionId = SelectionId.ReportHit;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.ReportException:
            	{
                    d_selectionId = SelectionId.ReportException;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.GetApplicationVersions:
            	{
                    d_selectionId = SelectionId.GetApplicationVersions;
                    d_selection = new GetApplicationVersionsResponse();
				}
                break;
            case SelectionId.ReportHitAndSetLastAccessDate:
            	{
                    d_selectionId = SelectionId.ReportHitAndSetLastAccessDate;
                    d_selection = new GenericResult();
				}
                break;
            case SelectionId.GetUserLoginStatus:
            	{
                    d_selectionId = SelectionId.GetUserLoginStatus;
                    d_selection = false;
				}
                break;
            // GetUUID is the only numeric alternative. It starts as a boxed int 0, its property
            // returns int, and both switches cast it as Int32.
            case SelectionId.GetUUID:
            	{
                    d_selectionId = SelectionId.GetUUID;
                    d_selection = 0;
				}
                break;
            case SelectionId.GetEnvironmentInfo:
            	{
                    d_selectionId = SelectionId.GetEnvironmentInfo;
                    // Last case. Every successful path leaves the switch and reaches the shared
                    // return 0.
                    d_selection = new GetEnvironmentInfoResponse();
				}
                break;
            // Reached for -1 (Undefined) and for any value outside 0 to 31.
            default:
                // Returns before the shared return 0, leaving both fields exactly as they were.
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Enum overload for callers that prefer exceptions to status codes. It forwards to the int
        /// version and turns a -1 result into an ArgumentException. Passing SelectionId.Undefined
        /// therefore throws, as does an out-of-range cast value. On success both fields are set
        /// exactly as the int version sets them.
        /// </summary>
        public void makeSelection(SelectionId selectionId)
        {
            int rc = makeSelection((int) selectionId);
            if (rc < 0)
            {
                // The int overload's -1 carries no detail, so the message cannot say which id was
                // rejected.
                throw new ArgumentException("Invalid selectionId");
            }
        }

        /// <summary>
        /// Hands the current value and its metadata to a manipulator, returning 0, or -1 when no
        /// alternative is selected. Call it after makeSelection or a setter, because a freshly
        /// reset Response is Undefined and nothing happens here. For object alternatives the
        /// manipulator works on the existing instance and its return value is ignored. For the
        /// bool, string and int alternatives, which cannot be changed in place, the returned value
        /// is stored back into d_selection.
        /// </summary>
        public int manipulateSelection(AttributeManipulator manip)
        {
            // Dispatches on d_selectionId. Each case casts d_selection to the type makeSelection
            // stores and passes the array entry whose index equals the enum value.
            switch (d_selectionId)
            {
            // The inner cast checks that the stored object really is a GenericResult. The outer
            // cast to Encodeable then selects the manipulator overload for encodeable values. A
            // wrongly typed value fails with InvalidCastException before the manipulator runs.
            case SelectionId.CancelApplicationInstall:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[0]);
                break;
            case SelectionId.GatewayCommand:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[1]);
                break;
            case SelectionId.LoadDevApps:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[2]);
                break;
            // The boxed bool is passed by value, so the result must be reassigned or the
            // manipulator's output would be lost.
            case SelectionId.IsUnverified:
                d_selection = manip.manipulateAttribute((Boolean) d_selection, SELECTION_INFO_ARRAY[3]);
                break;
            case SelectionId.ForceFileVerification:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[4]);
                break;
            case SelectionId.SetHitForApplication:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[5]);
                break;
            case SelectionId.ForceCurrentVersion:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[6]);
                break;
            case SelectionId.ForceLatestVersion:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[7]);
                break;
            case SelectionId.GetMatchingAppDescription:
                manip.manipulateAttribute((Encodeable) (AppDescriptionResponse) d_selection, SELECTION_INFO_ARRAY[8]);
                break;
            case SelectionId.RefreshMetadata:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[9]);
                break;
            case SelectionId.SetLastAccessDate:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[10]);
                break;
            // Strings are immutable, so the string the manipulator returns becomes the new
            // selection.
            case SelectionId.DemandFilePath:
                d_selection = manip.manipulateAttribute((String) d_selection, SELECTION_INFO_ARRAY[11]);
                break;
            case SelectionId.FindInstalledVersionsOf:
                manip.manipulateAttribute((Encodeable) (FindInstalledVersionsOfResponse) d_selection, SELECTION_INFO_ARRAY[12]);
                break;
            case SelectionId.GetLocalFilePath:
                d_selection = manip.manipulateAttribute((String) d_selection, SELECTION_INFO_ARRAY[13]);
                break;
            case SelectionId.UpdateInfo:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[14]);
                break;
            case SelectionId.IsVersionInstalled:
                d_selection = manip.manipulateAttribute((Boolean) d_selection, SELECTION_INFO_ARRAY[15]);
                break;
            case SelectionId.GetForcedVersion:
                manip.manipulateAttribute((Encodeable) (GetForcedVersionResponse) d_selection, SELECTION_INFO_ARRAY[16]);
                break;
            case SelectionId.GetMetadataFile:
                d_selection = manip.manipulateAttribute((String) d_selection, SELECTION_INFO_ARRAY[17]);
                break;
            case SelectionId.ExportVersion:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[18]);
                break;
            case SelectionId.BeginRequestApplication:
                manip.manipulateAttribute((Encodeable) (BeginRequestApplicationResponse) d_selection, SELECTION_INFO_ARRAY[19]);
                break;
            case SelectionId.UserLogin:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[20]);
                break;
            case SelectionId.GetGlobalDomainAssemblies:
                manip.manipulateAttribute((Encodeable) (GlobalDomainAssemblies) d_selection, SELECTION_INFO_ARRAY[21]);
                break;
            case SelectionId.SetProxies:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[22]);
                break;
            case SelectionId.RemoveDevAppCasPolicy:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[23]);
                break;
            case SelectionId.SetDevAppCasPolicy:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[24]);
                break;
            case SelectionId.ReportHit:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[25]);
                break;
            case SelectionId.ReportException:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[26]);
                break;
            case SelectionId.GetApplicationVersions:
                manip.manipulateAttribute((Encodeable) (GetApplicationVersionsResponse) d_selection, SELECTION_INFO_ARRAY[27]);
                break;
            case SelectionId.ReportHitAndSetLastAccessDate:
                manip.manipulateAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[28]);
                break;
            case SelectionId.GetUserLoginStatus:
                d_selection = manip.manipulateAttribute((Boolean) d_selection, SELECTION_INFO_ARRAY[29]);
                break;
            // The Int32 cast unboxes the stored int. Storing any other numeric type here, such as
            // a boxed long, would throw InvalidCastException.
            case SelectionId.GetUUID:
                d_selection = manip.manipulateAttribute((Int32) d_selection, SELECTION_INFO_ARRAY[30]);
                break;
            // Last alternative, index 31, matching NUM_SELECTIONS - 1.
            case SelectionId.GetEnvironmentInfo:
                manip.manipulateAttribute((Encodeable) (GetEnvironmentInfoResponse) d_selection, SELECTION_INFO_ARRAY[31]);
                break;
            // Among the members here, only Undefined reaches this branch, since makeSelection and
            // the setters store only defined ids. Nothing is passed to the manipulator.
            default:
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Read-only counterpart of manipulateSelection. The visitor receives the current value and
        /// its metadata, nothing it produces is stored, and d_selection is never reassigned.
        /// Returns 0 when an alternative is selected and -1 when the Response is Undefined.
        /// </summary>
        public int accessSelection(AttributeVisitor visitor)
        {
            // The cases and array indexes mirror manipulateSelection exactly, so a change to one
            // switch needs the same change in the other.
            switch (d_selectionId)
            {
            // The same double cast as in manipulateSelection selects the visitor's overload for
            // encodeable values.
            case SelectionId.CancelApplicationInstall:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[0]);
                break;
            case SelectionId.GatewayCommand:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[1]);
                break;
            case SelectionId.LoadDevApps:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[2]);
                break;
            // Unboxing to Boolean makes the compiler choose the visitor's Boolean overload for
            // this call.
            case SelectionId.IsUnverified:
                visitor.visitAttribute((Boolean) d_selection, SELECTION_INFO_ARRAY[3]);
                break;
            case SelectionId.ForceFileVerification:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[4]);
                break;
            case SelectionId.SetHitForApplication:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[5]);
                break;
            case SelectionId.ForceCurrentVersion:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[6]);
                break;
            case SelectionId.ForceLatestVersion:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[7]);
                break;
            case SelectionId.GetMatchingAppDescription:
                visitor.visitAttribute((Encodeable) (AppDescriptionResponse) d_selection, SELECTION_INFO_ARRAY[8]);
                break;
            case SelectionId.RefreshMetadata:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[9]);
                break;
            case SelectionId.SetLastAccessDate:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[10]);
                break;
            case SelectionId.DemandFilePath:
                // A string selection set to null through its property reaches the visitor as a
                // null String, since casting null to String succeeds.
                visitor.visitAttribute((String) d_selection, SELECTION_INFO_ARRAY[11]);
                break;
            case SelectionId.FindInstalledVersionsOf:
                visitor.visitAttribute((Encodeable) (FindInstalledVersionsOfResponse) d_selection, SELECTION_INFO_ARRAY[12]);
                break;
            case SelectionId.GetLocalFilePath:
                visitor.visitAttribute((String) d_selection, SELECTION_INFO_ARRAY[13]);
                break;
            case SelectionId.UpdateInfo:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[14]);
                break;
            case SelectionId.IsVersionInstalled:
                visitor.visitAttribute((Boolean) d_selection, SELECTION_INFO_ARRAY[15]);
                break;
            case SelectionId.GetForcedVersion:
                visitor.visitAttribute((Encodeable) (GetForcedVersionResponse) d_selection, SELECTION_INFO_ARRAY[16]);
                break;
            case SelectionId.GetMetadataFile:
                visitor.visitAttribute((String) d_selection, SELECTION_INFO_ARRAY[17]);
                break;
            case SelectionId.ExportVersion:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[18]);
                break;
            case SelectionId.BeginRequestApplication:
                visitor.visitAttribute((Encodeable) (BeginRequestApplicationResponse) d_selection, SELECTION_INFO_ARRAY[19]);
                break;
            case SelectionId.UserLogin:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[20]);
                break;
            case SelectionId.GetGlobalDomainAssemblies:
                visitor.visitAttribute((Encodeable) (GlobalDomainAssemblies) d_selection, SELECTION_INFO_ARRAY[21]);
                break;
            case SelectionId.SetProxies:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[22]);
                break;
            case SelectionId.RemoveDevAppCasPolicy:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[23]);
                break;
            case SelectionId.SetDevAppCasPolicy:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[24]);
                break;
            case SelectionId.ReportHit:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[25]);
                break;
            case SelectionId.ReportException:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[26]);
                break;
            case SelectionId.GetApplicationVersions:
                visitor.visitAttribute((Encodeable) (GetApplicationVersionsResponse) d_selection, SELECTION_INFO_ARRAY[27]);
                break;
            case SelectionId.ReportHitAndSetLastAccessDate:
                visitor.visitAttribute((Encodeable) (GenericResult) d_selection, SELECTION_INFO_ARRAY[28]);
                break;
            case SelectionId.GetUserLoginStatus:
                visitor.visitAttribute((Boolean) d_selection, SELECTION_INFO_ARRAY[29]);
                break;
            case SelectionId.GetUUID:
                visitor.visitAttribute((Int32) d_selection, SELECTION_INFO_ARRAY[30]);
                break;
            case SelectionId.GetEnvironmentInfo:
                visitor.visitAttribute((Encodeable) (GetEnvironmentInfoResponse) d_selection, SELECTION_INFO_ARRAY[31]);
                break;
            // An Undefined Response yields -1 without calling the visitor at all.
            default:
                return -1;
            }
            return 0;
        }
        
        /// <summary>
        /// XmlIgnore tells XmlSerializer to skip this property. The same attribute on every typed
        /// property below means none of the choice's state is written or read through them by that
        /// serializer.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Object Selection
        {
            // Returns whatever is stored, or null when Undefined, without checking the id. Callers
            // must choose the cast from GetSelectionId().
            get { return d_selection; }
        }
        

    	/// <summary>
    	/// Typed view of alternative 0, and every property below follows the same pattern. The
    	/// getter throws SystemException with "Invalid Selection" when another alternative, or
    	/// none, is current. The setter makes this the current alternative and stores the value
    	/// unchecked, so assigning null leaves the id set with a null selection.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult CancelApplicationInstall
       	{
            get
            {
                // Both sides are cast to int before comparing; comparing the enum values directly
                // would give the same result.
                if ((int) d_selectionId == (int) SelectionId.CancelApplicationInstall)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    // Reading any property after reset also lands here, since Undefined matches
                    // none of them.
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                // The id is written first and the value second, so after the setter returns the
                // pair agrees. Whatever was stored for the previous alternative is dropped.
                d_selectionId = SelectionId.CancelApplicationInstall;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult GatewayCommand
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GatewayCommand)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GatewayCommand;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult LoadDevApps
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.LoadDevApps)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.LoadDevApps;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// Bool view of alternative 3. The getter unboxes d_selection, which makeSelection
    	/// initialises to false.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public bool IsUnverified
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.IsUnverified)
                {
                    return (bool) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.IsUnverified;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ForceFileVerification
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ForceFileVerification)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ForceFileVerification;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult SetHitForApplication
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.SetHitForApplication)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.SetHitForApplication;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ForceCurrentVersion
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ForceCurrentVersion)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ForceCurrentVersion;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ForceLatestVersion
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ForceLatestVersion)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ForceLatestVersion;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public AppDescriptionResponse GetMatchingAppDescription
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetMatchingAppDescription)
                {
                    return (AppDescriptionResponse) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetMatchingAppDescription;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult RefreshMetadata
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.RefreshMetadata)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.RefreshMetadata;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult SetLastAccessDate
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.SetLastAccessDate)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.SetLastAccessDate;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// String view of alternative 11. Unlike the bool properties, this setter accepts null,
    	/// which Equals then treats as a null selection.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public string DemandFilePath
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.DemandFilePath)
                {
                    return (string) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.DemandFilePath;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public FindInstalledVersionsOfResponse FindInstalledVersionsOf
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.FindInstalledVersionsOf)
                {
                    return (FindInstalledVersionsOfResponse) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.FindInstalledVersionsOf;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public string GetLocalFilePath
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetLocalFilePath)
                {
                    return (string) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetLocalFilePath;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult UpdateInfo
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.UpdateInfo)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.UpdateInfo;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// Bool view of alternative 15, read back by unboxing just like IsUnverified.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public bool IsVersionInstalled
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.IsVersionInstalled)
                {
                    return (bool) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.IsVersionInstalled;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// Typed view of alternative 16. The getter returns the stored GetForcedVersionResponse
    	/// instance itself, so changes made through the returned object change this Response.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public GetForcedVersionResponse GetForcedVersion
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetForcedVersion)
                {
                    return (GetForcedVersionResponse) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetForcedVersion;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// String view of alternative 17, which makeSelection initialises to the empty string.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public string GetMetadataFile
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetMetadataFile)
                {
                    return (string) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetMetadataFile;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ExportVersion
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ExportVersion)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ExportVersion;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public BeginRequestApplicationResponse BeginRequestApplication
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.BeginRequestApplication)
                {
                    return (BeginRequestApplicationResponse) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.BeginRequestApplication;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult UserLogin
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.UserLogin)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.UserLogin;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GlobalDomainAssemblies GetGlobalDomainAssemblies
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetGlobalDomainAssemblies)
                {
                    return (GlobalDomainAssemblies) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetGlobalDomainAssemblies;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult SetProxies
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.SetProxies)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.SetProxies;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult RemoveDevAppCasPolicy
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.RemoveDevAppCasPolicy)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.RemoveDevAppCasPolicy;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult SetDevAppCasPolicy
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.SetDevAppCasPolicy)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.SetDevAppCasPolicy;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ReportHit
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ReportHit)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ReportHit;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ReportException
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ReportException)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ReportException;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GetApplicationVersionsResponse GetApplicationVersions
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetApplicationVersions)
                {
                    return (GetApplicationVersionsResponse) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetApplicationVersions;
                d_selection = value;
            }
        }

    	[System.Xml.Serialization.XmlIgnore]
    	public GenericResult ReportHitAndSetLastAccessDate
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.ReportHitAndSetLastAccessDate)
                {
                    return (GenericResult) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.ReportHitAndSetLastAccessDate;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// Bool view of alternative 29, the third and last bool alternative.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public bool GetUserLoginStatus
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetUserLoginStatus)
                {
                    return (bool) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetUserLoginStatus;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// Int view of alternative 30. The getter's (int) cast unboxes, so the stored object must
    	/// be an exact boxed int, as makeSelection and this setter store. A boxed long or short
    	/// would throw InvalidCastException.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public int GetUUID
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetUUID)
                {
                    return (int) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetUUID;
                d_selection = value;
            }
        }

    	/// <summary>
    	/// Typed view of the last alternative, 31. Like every setter here, setting it replaces the
    	/// previous selection even when that held a value of a different type.
    	/// </summary>
    	[System.Xml.Serialization.XmlIgnore]
    	public GetEnvironmentInfoResponse GetEnvironmentInfo
       	{
            get
            {
                if ((int) d_selectionId == (int) SelectionId.GetEnvironmentInfo)
                {
                    return (GetEnvironmentInfoResponse) d_selection;
                }
                else
                {
                    throw new System.SystemException("Invalid Selection");
                }
            }

            set
            {
                d_selectionId = SelectionId.GetEnvironmentInfo;
                d_selection = value;
            }
        }
        
        /// <summary>
        /// Two Responses are equal when they hold the same alternative and equal values, and two
        /// Undefined instances are equal because both selections are null. For the bool, int and
        /// string alternatives this compares contents. For object alternatives the result depends
        /// on that class's own Equals.
        /// </summary>
        public override Boolean Equals(Object o)
        {
            // The is test is false for null, so Equals(null) returns false without dereferencing
            // anything.
            if (!(o is Response))
            {
                return false;
            }

            Response other = (Response) o;
            // Different alternatives are never equal, even when their stored values would compare
            // equal, for example IsUnverified and IsVersionInstalled both holding false.
            if (d_selectionId != other.d_selectionId)
            {
                return false;
            }

            // Null is checked first because calling Equals on a null d_selection would throw. A
            // null here equals only a null on the other side.
            if (d_selection == null)
            {
                return null == other.d_selection;
            }
            else
            {
                // Delegates to the stored value's Equals. Boxed bool and int compare by value, so
                // two IsUnverified responses both holding true are equal.
                return d_selection.Equals(other.d_selection);
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
