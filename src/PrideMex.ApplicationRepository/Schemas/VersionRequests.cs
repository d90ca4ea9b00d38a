/*
 * Defines seven message types that plug into the codec's EncodeableSequence scheme, each exposing
 * its fields as numbered attributes described by a static AttributeInfo table. A codec reads a
 * message by passing an AttributeVisitor to AccessAttributes or AccessAttribute, which hand each
 * field value to the visitor together with its table entry. It fills a message by passing an
 * AttributeManipulator to ManipulateAttributes or ManipulateAttribute. In every class the
 * attribute ids and table indexes are the same numbers counted from 0, so an id picks its table
 * slot directly. Construction and reset both run init, which puts every field back to its default.
 */
namespace PrideMex.ApplicationRepository.Schemas {
    using System;
    using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

    /// <summary>
    /// Carries an application and a version as two sub-objects. Unlike the string-based messages
    /// below, its manipulate methods give the existing sub-object to the manipulator and keep that
    /// same reference, ignoring any return value, so a manipulator must fill the object in place.
    /// </summary>
    public class UpdateInfoRequest : EncodeableSequence {
        /// <summary>
        /// Holds a non-null object after construction or reset, because init creates one. The
        /// application setter can still store null.
        /// </summary>
        private BlpApplication d_application;
        private BlpVersion d_version;
        
        /// <summary>
        /// Must equal the number of entries in ATTRIBUTE_INFO_ARRAY and the number of cases in
        /// LookupAttributeInfo. All three change together when an attribute is added.
        /// </summary>
        public const int NUM_ATTRIBUTES = 2;
        
        /// <summary>
        /// Locate each attribute's entry in ATTRIBUTE_INFO_ARRAY. They must follow the array's
        /// order, because every access and manipulate call indexes the array through these
        /// constants.
        /// </summary>
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        
        /// <summary>
        /// Ids are the numbers callers pass to LookupAttributeInfo, AccessAttribute and
        /// ManipulateAttribute. Here they equal the indexes, 0 and 1, and each switch maps an id to
        /// its index explicitly.
        /// </summary>
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        
        /// <summary>
        /// Each entry pairs an id with its encodeable kind, the name string a visitor sees, and a
        /// false flag. Both entries here are ENCODEABLE_COMPLEX, matching the two object-typed
        /// fields.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, EncodeableType.ENCODEABLE_COMPLEX, "application", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, EncodeableType.ENCODEABLE_COMPLEX, "version", false),
        };
        
        public const String CLASS_NAME = "UpdateInfoRequest";

        /// <summary>
        /// Runs init so both sub-objects exist immediately. A newly built request therefore carries
        /// two default-constructed objects rather than nulls.
        /// </summary>
        public UpdateInfoRequest() {
            init();
        }

        public object Clone() {
            return new UpdateInfoRequest();
        }

        /// <summary>
        /// Reruns init, which replaces both references with new objects instead of clearing the
        /// existing ones. A sub-object fetched before reset keeps its contents but is no longer
        /// part of this request.
        /// </summary>
        public void reset() {
            init();
        }

        /// <summary>
        /// Returns the table entry for a known id and null for any other id. For example, id 1
        /// yields the "version" entry, while id 2 or -1 yields null. Callers must handle null here,
        /// whereas AccessAttribute throws on the same input.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Visits both attributes in table order, application first and then version, passing the
        /// current field references with their metadata. The visitor cannot replace the fields
        /// through this call. Always returns 0.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
            visitor.visitAttribute(d_application, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            visitor.visitAttribute(d_version, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// Visits one attribute chosen by id. An unknown id throws ArgumentException with the id in
        /// its message, for example "Invalid attributeid: 5". Returns 0 on success.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    visitor.visitAttribute(d_application, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    visitor.visitAttribute(d_version, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Offers both sub-objects to the manipulator in table order and does not keep any returned
        /// value. Unlike ManipulateAttribute, it creates no missing sub-object, so a null stored
        /// through a setter is passed on as null.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
            manip.manipulateAttribute(d_application, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            manip.manipulateAttribute(d_version, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// Manipulates one attribute chosen by id. If the chosen field is null, which can only
        /// follow a setter storing null, a default instance is created first, so the manipulator
        /// always gets an object to fill. Unknown ids throw ArgumentException.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    // Creating the object here, rather than passing null, gives the manipulator a
                    // target whose contents it can set.
                    if(d_application==null) {
                        
                        d_application = new BlpApplication();
                    }
                    manip.manipulateAttribute(d_application, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    if(d_version==null) {
                        
                        d_version = new BlpVersion();
                    }
                    manip.manipulateAttribute(d_version, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Returns the stored reference itself, so edits made through the returned object change
        /// this request. The setter accepts any value, including null.
        /// </summary>
        public BlpApplication application {
            get {
                return d_application;
            }
            set {
                d_application = value;
            }
        }
        
        public BlpVersion version {
            get {
                return d_version;
            }
            set {
                d_version = value;
            }
        }
        
        /// <summary>
        /// Returns false for null and for any object that fails the UpdateInfoRequest type test.
        /// Because the test uses is, an instance of a derived type also passes it.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is UpdateInfoRequest) {
                UpdateInfoRequest rhs = (UpdateInfoRequest)o;
                
                if (null != d_application && !d_application.Equals(rhs.d_application)) {
                    return false;
                }
                
                if (null != d_version && !d_version.Equals(rhs.d_version)) {
                    return false;
                }
                
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Allocates fresh sub-objects. Because both the constructor and reset call it, it is the
        /// single place that defines the default state.
        /// </summary>
        private void init() {
            
            d_application = new BlpApplication();
            d_version = new BlpVersion();
        }
        

    }

    /// <summary>
    /// A request made of two strings, an application id and a version id. Its manipulate methods
    /// assign back whatever string the manipulator returns, so a manipulator supplies values by
    /// returning them.
    /// </summary>
    public class IsVersionInstalledRequest : EncodeableSequence {
        /// <summary>
        /// Starts as "" through init. A manipulator or the setter may replace it with any string,
        /// including null.
        /// </summary>
        private String d_applicationId;
        private String d_versionId;
        
        public const int NUM_ATTRIBUTES = 2;
        
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        
        /// <summary>
        /// Both entries are ENCODEABLE_STRING, named "applicationId" and "versionId". These names
        /// are separate literals, so renaming the properties does not change what a visitor sees.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, EncodeableType.ENCODEABLE_STRING, "applicationId", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, EncodeableType.ENCODEABLE_STRING, "versionId", false),
        };
        
        public const String CLASS_NAME = "IsVersionInstalledRequest";

        /// <summary>
        /// Leaves both ids as empty strings rather than null, so visitors see "" until values are
        /// assigned.
        /// </summary>
        public IsVersionInstalledRequest() {
            init();
        }

        public object Clone() {
            return new IsVersionInstalledRequest();
        }

        /// <summary>
        /// Sets both ids back to "", dropping any values a manipulator or setter stored.
        /// </summary>
        public void reset() {
            init();
        }

        /// <summary>
        /// Maps id 0 to applicationId and id 1 to versionId. Any other id returns null.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Read pass in table order: applicationId first, then versionId. Returns 0.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
            visitor.visitAttribute(d_applicationId, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            visitor.visitAttribute(d_versionId, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// Visits the one string chosen by id. An unknown id throws ArgumentException instead of
        /// returning null.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    visitor.visitAttribute(d_applicationId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    visitor.visitAttribute(d_versionId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Replaces each field with the manipulator's return value, in table order. A manipulator
        /// that returns its input unchanged leaves the field as it was.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
            d_applicationId = manip.manipulateAttribute(d_applicationId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            d_versionId = manip.manipulateAttribute(d_versionId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// Reassigns only the chosen field. The other field is untouched, and an unknown id throws
        /// before any field changes.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    d_applicationId = manip.manipulateAttribute(d_applicationId, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    d_versionId = manip.manipulateAttribute(d_versionId, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        public String applicationId {
            get {
                return d_applicationId;
            }
            set {
                d_applicationId = value;
            }
        }
        
        public String versionId {
            get {
                return d_versionId;
            }
            set {
                d_versionId = value;
            }
        }
        
        /// <summary>
        /// Returns false for null and for objects that are not IsVersionInstalledRequest instances.
        /// Otherwise it compares the two id fields with string Equals.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is IsVersionInstalledRequest) {
                IsVersionInstalledRequest rhs = (IsVersionInstalledRequest)o;
                
                if (null != d_applicationId && !d_applicationId.Equals(rhs.d_applicationId)) {
                    return false;
                }
                
                if (null != d_versionId && !d_versionId.Equals(rhs.d_versionId)) {
                    return false;
                }
                
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Sets both fields to "", the default that the constructor and reset share.
        /// </summary>
        private void init() {
            
            d_applicationId = "";
            d_versionId = "";
        }
        

    }

    /// <summary>
    /// Has the same two-string shape as IsVersionInstalledRequest, but its attributes are a program
    /// id and a version string. Both are filled by assigning back the manipulator's return values.
    /// </summary>
    public class GetMetadataFileRequest : EncodeableSequence {
        /// <summary>
        /// Defaults to "" through init. The setter and the manipulators may store any string,
        /// including null.
        /// </summary>
        private String d_progId;
        private String d_version;
        
        public const int NUM_ATTRIBUTES = 2;
        
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        
        /// <summary>
        /// The entries are named "progId" and "version", both ENCODEABLE_STRING, in that order,
        /// with ids 0 and 1.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, EncodeableType.ENCODEABLE_STRING, "progId", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, EncodeableType.ENCODEABLE_STRING, "version", false),
        };
        
        public const String CLASS_NAME = "GetMetadataFileRequest";

        public GetMetadataFileRequest() {
            init();
        }

        public object Clone() {
            return new GetMetadataFileRequest();
        }

        /// <summary>
        /// Returns both strings to "" by rerunning init.
        /// </summary>
        public void reset() {
            init();
        }

        /// <summary>
        /// Id 0 returns the "progId" entry and id 1 the "version" entry. Every other id returns
        /// null.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Visits progId and then version, each with its table entry, and returns 0.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
            visitor.visitAttribute(d_progId, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            visitor.visitAttribute(d_version, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// An unknown id throws ArgumentException naming the id. A valid id visits that single
        /// string.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    visitor.visitAttribute(d_progId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    visitor.visitAttribute(d_version, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Each field takes the value the manipulator returns, progId before version.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
            d_progId = manip.manipulateAttribute(d_progId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            d_version = manip.manipulateAttribute(d_version, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// The chosen field is overwritten by the manipulator's result. An unknown id throws, and
        /// no field is changed.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    d_progId = manip.manipulateAttribute(d_progId, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    d_version = manip.manipulateAttribute(d_version, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        public String progId {
            get {
                return d_progId;
            }
            set {
                d_progId = value;
            }
        }
        
        public String version {
            get {
                return d_version;
            }
            set {
                d_version = value;
            }
        }
        
        /// <summary>
        /// Returns false for null and non-matching types. Otherwise it compares progId and version
        /// with string Equals.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is GetMetadataFileRequest) {
                GetMetadataFileRequest rhs = (GetMetadataFileRequest)o;
                
                if (null != d_progId && !d_progId.Equals(rhs.d_progId)) {
                    return false;
                }
                
                if (null != d_version && !d_version.Equals(rhs.d_version)) {
                    return false;
                }
                
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Both strings start as "", shared by the constructor and reset.
        /// </summary>
        private void init() {
            
            d_progId = "";
            d_version = "";
        }
        

    }

    /// <summary>
    /// Three-string request made of a program id, a version and a path. It uses the same
    /// return-and-assign manipulation as the other string messages, with path added at id 2.
    /// </summary>
    public class ExportVersionRequest : EncodeableSequence {
        private String d_progId;
        private String d_version;
        /// <summary>
        /// Defaults to "" like the other two fields. The setter stores any value given, including
        /// null.
        /// </summary>
        private String d_path;
        
        /// <summary>
        /// Three here, matching the three table entries and the three cases in each switch.
        /// </summary>
        public const int NUM_ATTRIBUTES = 3;
        
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
        
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
        
        /// <summary>
        /// Table order is progId, version, path. Any manipulator or visitor that consumes values in
        /// sequence sees them in this order.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, EncodeableType.ENCODEABLE_STRING, "progId", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, EncodeableType.ENCODEABLE_STRING, "version", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, EncodeableType.ENCODEABLE_STRING, "path", false),
        };
        
        public const String CLASS_NAME = "ExportVersionRequest";

        public ExportVersionRequest() {
            init();
        }

        public object Clone() {
            return new ExportVersionRequest();
        }

        /// <summary>
        /// Resets all three strings to "".
        /// </summary>
        public void reset() {
            init();
        }

        /// <summary>
        /// Worked example: id 2 returns the "path" entry, while id 3 falls to the default case and
        /// returns null.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Visits all three strings in table order and returns 0.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
            visitor.visitAttribute(d_progId, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            visitor.visitAttribute(d_version, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
            visitor.visitAttribute(d_path, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);        
        
            return 0;
        }
        
        /// <summary>
        /// Visits only the attribute named by the id. Ids outside 0 to 2 throw ArgumentException.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    visitor.visitAttribute(d_progId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    visitor.visitAttribute(d_version, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3: 
                    visitor.visitAttribute(d_path, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Assigns each manipulator result back to its field in table order: progId, version, then
        /// path.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
            d_progId = manip.manipulateAttribute(d_progId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            d_version = manip.manipulateAttribute(d_version, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
            d_path = manip.manipulateAttribute(d_path, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);        
        
            return 0;
        }
        
        /// <summary>
        /// Overwrites just the chosen field with the manipulator's result. Any other id throws.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    d_progId = manip.manipulateAttribute(d_progId, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    d_version = manip.manipulateAttribute(d_version, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3: 
                    d_path = manip.manipulateAttribute(d_path, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        public String progId {
            get {
                return d_progId;
            }
            set {
                d_progId = value;
            }
        }
        
        public String version {
            get {
                return d_version;
            }
            set {
                d_version = value;
            }
        }
        
        public String path {
            get {
                return d_path;
            }
            set {
                d_path = value;
            }
        }
        
        /// <summary>
        /// Returns false for null and for objects that are not ExportVersionRequest instances.
        /// Otherwise it compares the three string fields with string Equals.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is ExportVersionRequest) {
                ExportVersionRequest rhs = (ExportVersionRequest)o;
                
                if (null != d_progId && !d_progId.Equals(rhs.d_progId)) {
                    return false;
                }
                
                if (null != d_version && !d_version.Equals(rhs.d_version)) {
                    return false;
                }
                
                if (null != d_path && !d_path.Equals(rhs.d_path)) {
                    return false;
                }
                
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Sets progId, version and path to "".
        /// </summary>
        private void init() {
            
            d_progId = "";
            d_version = "";
            d_path = "";
        }
        

    }

    /// <summary>
    /// Request made of three strings plus a double time value. Every field, including the double,
    /// is filled by assigning back the manipulator's return value.
    /// </summary>
    public class AppRequest : EncodeableSequence {
        private String d_ProgId;
        private String d_AllowedVersion;
        private String d_InstallMode;
        /// <summary>
        /// A value type, so it is never null. It defaults to 0.0 and always takes part in Equals.
        /// </summary>
        private double d_UserTime;
        
        /// <summary>
        /// Four attributes, with ids and indexes 0 to 3.
        /// </summary>
        public const int NUM_ATTRIBUTES = 4;
        
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
        
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
        public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
        
        /// <summary>
        /// Four entries in the same order as the index constants. The names "ProgId",
        /// "AllowedVersion", "InstallMode" and "UserTime" keep the field capitalisation.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, EncodeableType.ENCODEABLE_STRING, "ProgId", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, EncodeableType.ENCODEABLE_STRING, "AllowedVersion", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, EncodeableType.ENCODEABLE_STRING, "InstallMode", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE4, EncodeableType.ENCODEABLE_COMPLEX, "UserTime", false),
        };
        
        public const String CLASS_NAME = "AppRequest";

        public AppRequest() {
            init();
        }

        public object Clone() {
            return new AppRequest();
        }

        /// <summary>
        /// Rerunning init sets the three strings to "" and UserTime to 0.0.
        /// </summary>
        public void reset() {
            init();
        }

        /// <summary>
        /// Ids 0 to 3 map to the four entries in order. Any other id returns null.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4];
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Visits the three strings and then the double, each paired with its table entry.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
            visitor.visitAttribute(d_ProgId, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            visitor.visitAttribute(d_AllowedVersion, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
            visitor.visitAttribute(d_InstallMode, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);        
            visitor.visitAttribute(d_UserTime, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);        
        
            return 0;
        }
        
        /// <summary>
        /// Single-attribute read by id. Ids outside 0 to 3 throw ArgumentException.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    visitor.visitAttribute(d_ProgId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    visitor.visitAttribute(d_AllowedVersion, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3: 
                    visitor.visitAttribute(d_InstallMode, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE4: 
                    visitor.visitAttribute(d_UserTime, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// Calls the manipulator once per field in table order. The double uses its own overload,
        /// and its result is stored back into d_UserTime.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
            d_ProgId = manip.manipulateAttribute(d_ProgId, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            d_AllowedVersion = manip.manipulateAttribute(d_AllowedVersion, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
            d_InstallMode = manip.manipulateAttribute(d_InstallMode, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);        
            d_UserTime = manip.manipulateAttribute(d_UserTime, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);        
        
            return 0;
        }
        
        /// <summary>
        /// Replaces only the field chosen by id. An unknown id throws before any assignment.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    d_ProgId = manip.manipulateAttribute(d_ProgId, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    d_AllowedVersion = manip.manipulateAttribute(d_AllowedVersion, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3: 
                    d_InstallMode = manip.manipulateAttribute(d_InstallMode, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE4: 
                    d_UserTime = manip.manipulateAttribute(d_UserTime, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        public String ProgId {
            get {
                return d_ProgId;
            }
            set {
                d_ProgId = value;
            }
        }
        
        public String AllowedVersion {
            get {
                return d_AllowedVersion;
            }
            set {
                d_AllowedVersion = value;
            }
        }
        
        public String InstallMode {
            get {
                return d_InstallMode;
            }
            set {
                d_InstallMode = value;
            }
        }
        
        /// <summary>
        /// Stores any double without a range check.
        /// </summary>
        public double UserTime {
            get {
                return d_UserTime;
            }
            set {
                d_UserTime = value;
            }
        }
        
        /// <summary>
        /// Returns false for null and for objects that fail the AppRequest type test.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is AppRequest) {
                AppRequest rhs = (AppRequest)o;
                
                if (null != d_ProgId && !d_ProgId.Equals(rhs.d_ProgId)) {
                    return false;
                }
                
                if (null != d_AllowedVersion && !d_AllowedVersion.Equals(rhs.d_AllowedVersion)) {
                    return false;
                }
                
                if (null != d_InstallMode && !d_InstallMode.Equals(rhs.d_InstallMode)) {
                    return false;
                }
                
                // Uses the != operator on doubles, so 0.0 and -0.0 count as equal and a NaN value
                // never matches.
                if (d_UserTime != rhs.d_UserTime) {
                    return false;
                }
                
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Strings start as "" and the time starts as 0.0.
        /// </summary>
        private void init() {
            
            d_ProgId = "";
            d_AllowedVersion = "";
            d_InstallMode = "";
            d_UserTime = 0.0;
        }
        

    }

    /// <summary>
    /// Result message with an integer code and an error string. Unlike the requests, its string
    /// defaults to null rather than "".
    /// </summary>
    public class GenericResult : EncodeableSequence {
        /// <summary>
        /// Defaults to 0. As an int it is always present, and Equals compares it first.
        /// </summary>
        private int d_resultCode;
        /// <summary>
        /// Starts as null through init, so a visitor or reader sees null until a manipulator or
        /// setter stores a string.
        /// </summary>
        private String d_error;
        
        public const int NUM_ATTRIBUTES = 2;
        
        public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
        
        public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
        public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
        
        /// <summary>
        /// The code uses ENCODEABLE_INT and the error uses ENCODEABLE_STRING, at ids 0 and 1.
        /// </summary>
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, EncodeableType.ENCODEABLE_INT, "resultCode", false),
            new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, EncodeableType.ENCODEABLE_STRING, "error", false),
        };
        
        public const String CLASS_NAME = "GenericResult";

        public GenericResult() {
            init();
        }

        public object Clone() {
            return new GenericResult();
        }

        /// <summary>
        /// Restores resultCode to 0 and error to null.
        /// </summary>
        public void reset() {
            init();
        }

        /// <summary>
        /// Id 0 returns the resultCode entry and id 1 the error entry. Any other id returns null.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Visits the code and then the error text, even when the error is null.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
            visitor.visitAttribute(d_resultCode, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            visitor.visitAttribute(d_error, 
                                 ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// Visits one attribute by id. An unknown id throws ArgumentException.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    visitor.visitAttribute(d_resultCode, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    visitor.visitAttribute(d_error, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        /// <summary>
        /// The int and string overloads of manipulateAttribute each return the value stored back,
        /// code first.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
            d_resultCode = manip.manipulateAttribute(d_resultCode, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);        
            d_error = manip.manipulateAttribute(d_error, 
                                    ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);        
        
            return 0;
        }
        
        /// <summary>
        /// Reassigns only the chosen field. Other ids throw.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1: 
                    d_resultCode = manip.manipulateAttribute(d_resultCode, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2: 
                    d_error = manip.manipulateAttribute(d_error, 
                                            ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                default:
                    throw new System.ArgumentException("Invalid attributeid: " + attributeId);
            }
            
            return 0;
        }
        
        public int resultCode {
            get {
                return d_resultCode;
            }
            set {
                d_resultCode = value;
            }
        }
        
        public String error {
            get {
                return d_error;
            }
            set {
                d_error = value;
            }
        }
        
        /// <summary>
        /// Returns false for null and non-matching types. Otherwise it compares resultCode by value
        /// and then checks error with string Equals.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is GenericResult) {
                GenericResult rhs = (GenericResult)o;
                
                if (d_resultCode != rhs.d_resultCode) {
                    return false;
                }
                
                if (null != d_error && !d_error.Equals(rhs.d_error)) {
                    return false;
                }
                
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Sets the code to 0 and the error to null.
        /// </summary>
        private void init() {
            
            d_resultCode = 0;
            d_error = null;
        }
        

    }

    /// <summary>
    /// Request with no attributes. Every visit or manipulate pass does nothing, and every attribute
    /// id is invalid.
    /// </summary>
    public class GetGlobalDomainAssembliesRequest : EncodeableSequence {
        
        /// <summary>
        /// Zero attributes, matching the empty table below.
        /// </summary>
        public const int NUM_ATTRIBUTES = 0;
        
        
        public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        };


        public const String CLASS_NAME = "GetGlobalDomainAssembliesRequest";

        public GetGlobalDomainAssembliesRequest() {
            init();
        }

        public object Clone() {
            return new GetGlobalDomainAssembliesRequest();
        }

        public void reset() {
            init();
        }

        /// <summary>
        /// Returns null for every id, because there are no entries to find.
        /// </summary>
        public AttributeInfo LookupAttributeInfo(int id) {
            return null;
        }
        
        /// <summary>
        /// Calls nothing on the visitor and returns 0.
        /// </summary>
        public int AccessAttributes(AttributeVisitor visitor) {
        
            return 0;
        }
        
        /// <summary>
        /// Throws ArgumentException for every id, including 0, because no attribute exists.
        /// </summary>
        public int AccessAttribute(AttributeVisitor visitor, 
                                   int attributeId) {
            
            throw new System.ArgumentException("Invalid attributeid: " + attributeId);
        }
        
        /// <summary>
        /// Leaves the manipulator unused and returns 0.
        /// </summary>
        public int ManipulateAttributes(AttributeManipulator manip) {
        
            return 0;
        }
        
        /// <summary>
        /// Throws for any id, the same as AccessAttribute.
        /// </summary>
        public int ManipulateAttribute(AttributeManipulator manip, 
                                       int attributeId) {

            throw new System.ArgumentException("Invalid attributeid: " + attributeId);
        }

        /// <summary>
        /// With no fields to compare, any instance of this type equals any other, while null and
        /// other types do not.
        /// </summary>
        public override bool Equals(object o) {
            
            if (o is GetGlobalDomainAssembliesRequest) {
                return true;
            }
            return false;
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// Has nothing to set, so the constructor and reset leave the object as it is.
        /// </summary>
        private void init() {
            
        }
        

    }

}
