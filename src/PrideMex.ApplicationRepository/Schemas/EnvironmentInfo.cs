/*
 * Defines five message types that an external codec reads and fills field by field: ProxyInfo,
 * EnvironmentInfo, SetEnvironmentInfoRequest, WriteLogEntryRequest and NameValuePair. Each class
 * keeps a static AttributeInfo array, and an attribute id selects both a field and its array
 * entry. Visitors receive field values in array order. Manipulators return replacement values that
 * are written back, except for nested objects, which are handed over by reference and changed in
 * place. The types nest as SetEnvironmentInfoRequest, then EnvironmentInfo, then ProxyInfo, and
 * each constructor and reset runs the same init so that the whole chain starts from defaults.
 */
namespace PrideMex.ApplicationRepository.Schemas {
using System;

using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

/// <summary>
/// Holds four int ports, reached by the codec through ids 0 to 3 in this order: httpProxyPort,
/// hfnProxyPort, secureProxyPort, webSocketPort.
/// </summary>
public class ProxyInfo : EncodeableSequence, Encodeable, ICloneable {
    /// <summary>
    /// NUM_ATTRIBUTES must stay equal to the length of ATTRIBUTE_INFO_ARRAY and to the number of
    /// cases in every switch below, so adding a field means updating all of them together.
    /// </summary>
    public const int NUM_ATTRIBUTES = 4;
    /// <summary>
    /// Index and id constants hold the same values, so either set indexes the array. The methods
    /// use ids to match the caller's argument and indexes to pick the metadata entry.
    /// </summary>
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const string CLASS_NAME = "ProxyInfo";

    /** AttributeInfo Metadata */
    public static readonly AttributeInfo[]
        ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(
              0, 1,
              "httpProxyPort", false
            ),
        new AttributeInfo(
              1, 1,
              "hfnProxyPort", false
            ),
        new AttributeInfo(
              2, 1,
              "secureProxyPort", false
            ),
        new AttributeInfo(
              3, 1,
              "webSocketPort", false
            )
    };

    /// <summary>
    /// Delegates to init, as reset does, so a new object and a reset object hold identical values.
    /// </summary>
    public ProxyInfo() {
        init();
    }

    public object Clone() {
        return new ProxyInfo();
    }

    /// <summary>
    /// Reruns init: afterwards all four ports are 0, and Equals against new ProxyInfo() returns
    /// true.
    /// </summary>
    public void reset() {
        init();
    }

    /// <summary>
    /// Each array entry's first constructor argument equals its position, so id n returns entry n.
    /// An unknown id such as 7 yields null rather than an exception, unlike AccessAttribute and
    /// ManipulateAttribute, so callers must check the result.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            return ATTRIBUTE_INFO_ARRAY[0];
        case ATTRIBUTE_ID_ATTRIBUTE2:
            return ATTRIBUTE_INFO_ARRAY[1];
        case ATTRIBUTE_ID_ATTRIBUTE3:
            return ATTRIBUTE_INFO_ARRAY[2];
        case ATTRIBUTE_ID_ATTRIBUTE4:
            return ATTRIBUTE_INFO_ARRAY[3];
        default:
            return null;
        }
    }

    /// <summary>
    /// Visits all four ports in array order. Ints are passed by value, so the visitor cannot change
    /// the fields through this call. The return value is 0 in every case.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        visitor.visitAttribute(d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        visitor.visitAttribute(d_webSocketPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        return 0;
    }

    /// <summary>
    /// Visits only the field the id selects; for example, id 2 passes secureProxyPort with entry 2.
    /// Any id outside 0 to 3, such as 4 or -1, throws ArgumentException with the id in the message.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            visitor.visitAttribute(d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            visitor.visitAttribute(d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
            visitor.visitAttribute(d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE4:
            visitor.visitAttribute(d_webSocketPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Each port is overwritten with the manipulator's return value, because an int cannot be
    /// changed through the call itself. A manipulator that returns 8080 for entry 0 leaves
    /// httpProxyPort at 8080.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        d_httpProxyPort = manip.manipulateAttribute(d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_hfnProxyPort = manip.manipulateAttribute(d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        d_secureProxyPort = manip.manipulateAttribute(d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        d_webSocketPort = manip.manipulateAttribute(d_webSocketPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        return 0;
    }

    /// <summary>
    /// Same write-back as ManipulateAttributes, but for one field. An invalid id throws before any
    /// field is touched.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            d_httpProxyPort = manip.manipulateAttribute(d_httpProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            d_hfnProxyPort = manip.manipulateAttribute(d_hfnProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
            d_secureProxyPort = manip.manipulateAttribute(d_secureProxyPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE4:
            d_webSocketPort = manip.manipulateAttribute(d_webSocketPort, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /** ATTRIBUTE1 Property */
    public int httpProxyPort {
        get {
            return d_httpProxyPort;
        }
        // Stores any int as given, with no range check, so negative values or values above 65535
        // pass through unchanged.
        set {
            d_httpProxyPort = value;
        }
    }

    /** ATTRIBUTE2 Property */
    public int hfnProxyPort {
        get {
            return d_hfnProxyPort;
        }
        set {
            d_hfnProxyPort = value;
        }
    }

    /** ATTRIBUTE3 Property */
    public int secureProxyPort {
        get {
            return d_secureProxyPort;
        }
        set {
            d_secureProxyPort = value;
        }
    }

    /** ATTRIBUTE4 Property */
    public int webSocketPort {
        get {
            return d_webSocketPort;
        }
        set {
            d_webSocketPort = value;
        }
    }


    /// <summary>
    /// Compares all four ports by value. Any other type, including null, gives false.
    /// </summary>
    public override bool Equals(object o) {
        if(o is ProxyInfo) {
            ProxyInfo that = (ProxyInfo)o;
            if(this.d_httpProxyPort != that.d_httpProxyPort) return false;
            if(this.d_hfnProxyPort != that.d_hfnProxyPort) return false;
            if(this.d_secureProxyPort != that.d_secureProxyPort) return false;
            if(this.d_webSocketPort != that.d_webSocketPort) return false;
            return true;
        }
        return false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// Sets every port to 0, the value that constructor and reset both leave behind.
    /// </summary>
    private void init() {
        d_httpProxyPort = 0;
        d_hfnProxyPort = 0;
        d_secureProxyPort = 0;
        d_webSocketPort = 0;
    }

    /// <summary>
    /// Backing fields that the attribute methods read and write directly, bypassing the properties.
    /// </summary>
    private int d_httpProxyPort;
    private int d_hfnProxyPort;
    private int d_secureProxyPort;
    private int d_webSocketPort;
}

/// <summary>
/// Groups a nested ProxyInfo, a string downloadDirectory and a nullable bool isBBACitrix under ids
/// 0, 1 and 2.
/// </summary>
public class EnvironmentInfo : EncodeableSequence, Encodeable, ICloneable {
    public const int NUM_ATTRIBUTES = 3;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const string CLASS_NAME = "EnvironmentInfo";

    /** AttributeInfo Metadata */
    public static readonly AttributeInfo[]
        ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(
              0, 0,
              "proxyInfo", false
            ),
        new AttributeInfo(
              1, 4,
              "downloadDirectory", false
            ),
        new AttributeInfo(
              2, 0,
              "isBBACitrix", false
            )
    };

    /// <summary>
    /// Through init, proxyInfo is a real ProxyInfo right after construction, not null.
    /// </summary>
    public EnvironmentInfo() {
        init();
    }

    public object Clone() {
        return new EnvironmentInfo();
    }

    /// <summary>
    /// init assigns a brand-new ProxyInfo instead of zeroing the old one. A ProxyInfo fetched
    /// earlier through the property keeps its old ports and is no longer attached to this object.
    /// </summary>
    public void reset() {
        init();
    }

    /// <summary>
    /// Ids 0 to 2 map to entries 0 to 2. Id 3 or any other value returns null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            return ATTRIBUTE_INFO_ARRAY[0];
        case ATTRIBUTE_ID_ATTRIBUTE2:
            return ATTRIBUTE_INFO_ARRAY[1];
        case ATTRIBUTE_ID_ATTRIBUTE3:
            return ATTRIBUTE_INFO_ARRAY[2];
        default:
            return null;
        }
    }

    /// <summary>
    /// Visits proxyInfo first, passing the same instance the property returns, then
    /// downloadDirectory, then isBBACitrix.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(d_proxyInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_downloadDirectory, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        visitor.visitAttribute(d_isBBACitrix, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        return 0;
    }

    /// <summary>
    /// Valid ids are 0 to 2. For example, id 1 visits downloadDirectory, while id 3 throws
    /// ArgumentException.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            visitor.visitAttribute(d_proxyInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            visitor.visitAttribute(d_downloadDirectory, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
            visitor.visitAttribute(d_isBBACitrix, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    public int ManipulateAttributes(AttributeManipulator manip) {
        // The nested ProxyInfo is handed to the manipulator and the result is not assigned back,
        // so any change must happen on that existing instance. The string and the nullable bool
        // are replaced by the returned values.
        manip.manipulateAttribute(d_proxyInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]); 
        d_downloadDirectory = manip.manipulateAttribute(d_downloadDirectory, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        d_isBBACitrix = manip.manipulateAttribute(d_isBBACitrix, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        return 0;
    }

    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            // If proxyInfo was set to null through the property, a default ProxyInfo with all
            // ports 0 is created first, so the manipulator always gets an instance to work on.
            if (d_proxyInfo == null) {
                d_proxyInfo = new ProxyInfo();
            }
            manip.manipulateAttribute(d_proxyInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            d_downloadDirectory = manip.manipulateAttribute(d_downloadDirectory, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
            d_isBBACitrix = manip.manipulateAttribute(d_isBBACitrix, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /** proxyInfo Property */
    public ProxyInfo proxyInfo {
        get {
            return d_proxyInfo;
        }
        // Accepts null. AccessAttributes then passes null on to the visitor.
        set {
            d_proxyInfo = value;
        }
    }

    /** downloadDirectory Property */
    public string downloadDirectory {
        get {
            return d_downloadDirectory;
        }
        set {
            d_downloadDirectory = value;
        }
    }

    /** isBBACitrix Property */
    public bool? isBBACitrix {
        get {
            return d_isBBACitrix;
        }
        // Has three states: null, which is the init value, true and false. Assigning null restores
        // the reset state.
        set {
            d_isBBACitrix = value;
        }
    }


    public override bool Equals(object o) {
        if(o is EnvironmentInfo) {
            EnvironmentInfo that = (EnvironmentInfo)o;
            if(this.d_proxyInfo != null && !this.d_proxyInfo.Equals(that.d_proxyInfo)) return false;
            if(this.d_downloadDirectory != null && !this.d_downloadDirectory.Equals(that.d_downloadDirectory)) return false;
            // Nullable comparison treats null and null as equal but null and false as different,
            // so a reset object is not equal to one whose isBBACitrix was set to false.
            if(this.d_isBBACitrix != that.d_isBBACitrix) return false;
            return true;
        }
        return false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// After init, proxyInfo is a new all-zero ProxyInfo, downloadDirectory is an empty string
    /// rather than null, and isBBACitrix is null.
    /// </summary>
    private void init() {
        d_proxyInfo = new ProxyInfo();
        d_downloadDirectory = "";
        d_isBBACitrix = null;
    }

    private ProxyInfo d_proxyInfo;
    private string d_downloadDirectory;
    private bool? d_isBBACitrix;
}

/// <summary>
/// Wraps exactly one EnvironmentInfo under id 0. Its metadata name "EnvironmentInfo" matches the
/// property name.
/// </summary>
public class SetEnvironmentInfoRequest : EncodeableSequence, Encodeable, ICloneable {
    public const int NUM_ATTRIBUTES = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const string CLASS_NAME = "SetEnvironmentInfoRequest";

    /** AttributeInfo Metadata */
    public static readonly AttributeInfo[]
        ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(
              0, 0,
              "EnvironmentInfo", false
            )
    };

    /// <summary>
    /// Construction builds the whole default chain: this request, a new EnvironmentInfo, and inside
    /// it a ProxyInfo with four zero ports.
    /// </summary>
    public SetEnvironmentInfoRequest() {
        init();
    }

    public object Clone() {
        return new SetEnvironmentInfoRequest();
    }

    public void reset() {
        init();
    }

    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            return ATTRIBUTE_INFO_ARRAY[0];
        default:
            return null;
        }
    }

    /// <summary>
    /// Passes the nested EnvironmentInfo by reference, the same instance the property returns.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        return 0;
    }

    /// <summary>
    /// Only id 0 is valid, and id 1 or any other value throws ArgumentException.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            visitor.visitAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    public int ManipulateAttributes(AttributeManipulator manip) {
        // As in EnvironmentInfo, the nested object is manipulated in place and the return value is
        // ignored.
        manip.manipulateAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        return 0;
    }

    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            // Replaces a null EnvironmentInfo with a fresh default one, which carries its own
            // default ProxyInfo, before the manipulator sees it.
            if (d_EnvironmentInfo == null) {
                d_EnvironmentInfo = new EnvironmentInfo();
            }
            manip.manipulateAttribute(d_EnvironmentInfo, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /** EnvironmentInfo Property */
    public EnvironmentInfo EnvironmentInfo {
        get {
            return d_EnvironmentInfo;
        }
        set {
            // Accepts null. A later ManipulateAttribute with id 0 swaps it for a default
            // EnvironmentInfo, while AccessAttributes passes the null on.
            d_EnvironmentInfo = value;
        }
    }


    public override bool Equals(object o) {
        if(o is SetEnvironmentInfoRequest) {
            SetEnvironmentInfoRequest that = (SetEnvironmentInfoRequest)o;
            // Delegates to EnvironmentInfo.Equals, which in turn compares the nested ProxyInfo, so
            // the comparison reaches all three levels.
            if(this.d_EnvironmentInfo != null && !this.d_EnvironmentInfo.Equals(that.d_EnvironmentInfo)) return false;
            return true;
        }
        return false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// Assigns a new EnvironmentInfo rather than resetting the existing one, so earlier references
    /// to the old instance keep their values.
    /// </summary>
    private void init() {
        d_EnvironmentInfo = new EnvironmentInfo();
    }

    private EnvironmentInfo d_EnvironmentInfo;
}

/// <summary>
/// Carries two ints, category and logLevel, and two strings, message and source, under ids 0 to 3.
/// </summary>
public class WriteLogEntryRequest : EncodeableSequence, Encodeable, ICloneable {
    public const int NUM_ATTRIBUTES = 4;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const string CLASS_NAME = "WriteLogEntryRequest";

    /** AttributeInfo Metadata */
    public static readonly AttributeInfo[]
        ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(
              0, 1,
              "category", false
            ),
        new AttributeInfo(
              1, 1,
              "logLevel", false
            ),
        new AttributeInfo(
              2, 4,
              "message", false
            ),
        new AttributeInfo(
              3, 4,
              "source", false
            )
    };

    /// <summary>
    /// init leaves category and logLevel at 0, message as an empty string and source as null.
    /// </summary>
    public WriteLogEntryRequest() {
        init();
    }

    public object Clone() {
        return new WriteLogEntryRequest();
    }

    public void reset() {
        init();
    }

    /// <summary>
    /// Ids 0 to 3 map to entries 0 to 3. Any other id returns null instead of throwing.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            return ATTRIBUTE_INFO_ARRAY[0];
        case ATTRIBUTE_ID_ATTRIBUTE2:
            return ATTRIBUTE_INFO_ARRAY[1];
        case ATTRIBUTE_ID_ATTRIBUTE3:
            return ATTRIBUTE_INFO_ARRAY[2];
        case ATTRIBUTE_ID_ATTRIBUTE4:
            return ATTRIBUTE_INFO_ARRAY[3];
        default:
            return null;
        }
    }

    /// <summary>
    /// Visit order is category, logLevel, message, source, matching the array.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(d_category, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_logLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        visitor.visitAttribute(d_message, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        visitor.visitAttribute(d_source, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        return 0;
    }

    /// <summary>
    /// Id 3 visits source, and id 4 throws ArgumentException naming the id.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            visitor.visitAttribute(d_category, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            visitor.visitAttribute(d_logLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
            visitor.visitAttribute(d_message, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE4:
            visitor.visitAttribute(d_source, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// All four fields take the manipulator's return values. A manipulator returning "hello" for
    /// entry 2 sets message to "hello", and returning null for entry 3 sets source to null.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        d_category = manip.manipulateAttribute(d_category, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_logLevel = manip.manipulateAttribute(d_logLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        d_message = manip.manipulateAttribute(d_message, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        d_source = manip.manipulateAttribute(d_source, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        return 0;
    }

    /// <summary>
    /// One field at a time. An invalid id throws and leaves all four fields as they were.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            d_category = manip.manipulateAttribute(d_category, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            d_logLevel = manip.manipulateAttribute(d_logLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
            d_message = manip.manipulateAttribute(d_message, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE4:
            d_source = manip.manipulateAttribute(d_source, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /** category Property */
    public int category {
        get {
            return d_category;
        }
        // Stores any int directly, with no check against a set of known categories.
        set {
            d_category = value;
        }
    }

    /** logLevel Property */
    public int logLevel {
        get {
            return d_logLevel;
        }
        set {
            d_logLevel = value;
        }
    }

    /** message Property */
    public string message {
        get {
            return d_message;
        }
        set {
            d_message = value;
        }
    }

    /** source Property */
    public string source {
        get {
            return d_source;
        }
        // Accepts null, which is also the value init gives source.
        set {
            d_source = value;
        }
    }


    public override bool Equals(object o) {
        if(o is WriteLogEntryRequest) {
            WriteLogEntryRequest that = (WriteLogEntryRequest)o;
            // The two ints are compared by value, so category 1 and category 2 make the objects
            // unequal whatever the strings hold.
            if(this.d_category != that.d_category) return false;
            if(this.d_logLevel != that.d_logLevel) return false;
            if(this.d_message != null && !this.d_message.Equals(that.d_message)) return false;
            if(this.d_source != null && !this.d_source.Equals(that.d_source)) return false;
            return true;
        }
        return false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// message starts as an empty string but source starts as null, so after a reset visitors and
    /// manipulators receive these two strings in different states.
    /// </summary>
    private void init() {
        d_category = 0;
        d_logLevel = 0;
        d_message = "";
        d_source = null;
    }

    private int d_category;
    private int d_logLevel;
    private string d_message;
    private string d_source;
}

/// <summary>
/// Holds two strings, name under id 0 and value under id 1.
/// </summary>
public class NameValuePair : EncodeableSequence, Encodeable, ICloneable {
    public const int NUM_ATTRIBUTES = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const string CLASS_NAME = "NameValuePair";

    /** AttributeInfo Metadata */
    public static readonly AttributeInfo[]
        ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(
              0, 4,
              "name", false
            ),
        new AttributeInfo(
              1, 4,
              "value", false
            )
    };

    /// <summary>
    /// Both strings start as empty strings, not null.
    /// </summary>
    public NameValuePair() {
        init();
    }

    public object Clone() {
        return new NameValuePair();
    }

    public void reset() {
        init();
    }

    /// <summary>
    /// Ids 0 and 1 map to the two entries. Id 2 or any other value returns null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            return ATTRIBUTE_INFO_ARRAY[0];
        case ATTRIBUTE_ID_ATTRIBUTE2:
            return ATTRIBUTE_INFO_ARRAY[1];
        default:
            return null;
        }
    }

    /// <summary>
    /// Visits name, then value.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(d_name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_value, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    /// <summary>
    /// Id 1 visits value, and any id other than 0 or 1 throws ArgumentException.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            visitor.visitAttribute(d_name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            visitor.visitAttribute(d_value, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Both strings are replaced by the manipulator's return values, in the order name then value.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        d_name = manip.manipulateAttribute(d_name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_value = manip.manipulateAttribute(d_value, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    /// <summary>
    /// Writes back only the selected string. An unknown id throws before either field changes.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
            d_name = manip.manipulateAttribute(d_name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
            d_value = manip.manipulateAttribute(d_value, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        default:
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /** name Property */
    public string name {
        get {
            return d_name;
        }
        set {
            d_name = value;
        }
    }

    /** value Property */
    public string value {
        get {
            return d_value;
        }
        set {
            d_value = value;
        }
    }


    /// <summary>
    /// Compares name, then value, using string.Equals, which is ordinal and case-sensitive, so
    /// "Port" and "port" make the pairs unequal.
    /// </summary>
    public override bool Equals(object o) {
        if(o is NameValuePair) {
            NameValuePair that = (NameValuePair)o;
            if(this.d_name != null && !this.d_name.Equals(that.d_name)) return false;
            if(this.d_value != null && !this.d_value.Equals(that.d_value)) return false;
            return true;
        }
        return false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    /// <summary>
    /// Sets both strings to empty, which is the state both constructor and reset produce.
    /// </summary>
    private void init() {
        d_name = "";
        d_value = "";
    }

    private string d_name;
    private string d_value;
}

}
