/*
 * Holds one application description as 24 attributes and exposes them to a schema-driven codec
 * through visitor and manipulator callbacks. ATTRIBUTE_INFO_ARRAY is the shared static table that
 * every access path uses: an attribute's id is also its position in that table, and each switch
 * below maps an id to one backing field. AccessAttributes and ManipulateAttributes walk all fields
 * in id order, while AccessAttribute and ManipulateAttribute handle a single id. The constructor
 * and reset both run init, so every field starts from the same defaults. The typed properties read
 * and write the same backing fields directly, and Equals compares them field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrideMex.Util;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.utils.schemautils;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using Talrotrolp.Bravelor.impl.infr.codec.protocol.encoders.v12;

namespace PrideMex.ApplicationRepository.Schemas
{
/// <summary>
/// Implements EncodeableSequence, so the codec works with the attributes as a fixed, ordered
/// sequence of 24 members rather than by reflection.
/// </summary>
public class ApplicationDescription: EncodeableSequence, ICloneable {

    // CONSTANTS
    public const int NUM_ATTRIBUTES = 24;
    /// <summary>
    /// Entry n describes the attribute with id n, and its first argument repeats n. Only the two
    /// list attributes, at ids 2 and 22, pass a fifth argument: an instance of their element type.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[]
    {
        new AttributeInfo(0, 0, "TrustLevel", true),
        new AttributeInfo(1, 0, "UsesConfigFile", false),
        new AttributeInfo(2, 0, "PrivateBinPaths", false, new ArrayOfString()),
        new AttributeInfo(3, 4, "Version", false),
        new AttributeInfo(4, 4, "ApplicationId", false),
        new AttributeInfo(5, 4, "VersionId", false),
        new AttributeInfo(6, 4, "ReleaseType", false),
        new AttributeInfo(7, 4, "LocalDirectory", false),
        new AttributeInfo(8, 4, "Name", false),
        new AttributeInfo(9, 4, "ProgId", false),
        new AttributeInfo(10, 4, "MainAssembly", false),
        new AttributeInfo(11, 4, "MainClass", false),
        new AttributeInfo(12, 1, "EntryToken", false),
        new AttributeInfo(13, 1, "WpfEntryToken", false),
        new AttributeInfo(14, 4, "LaunchMode", false),
        new AttributeInfo(15, 0, "IsFullyInstalled", false),
        new AttributeInfo(16, 0, "MainUIThreadID", true),
        new AttributeInfo(17, 4, "DevStreamFromPath", false),
        new AttributeInfo(18, 0, "IsDevApp", false),
        new AttributeInfo(19, 0, "VersionManifest", false),
        new AttributeInfo(20, 4, "AppType", false),
        new AttributeInfo(21, 4, "InstallMode", false),
        new AttributeInfo(22, 0, "VersionManifestRedirects", false, new VersionManifestRedirects()),
        new AttributeInfo(23, 0, "SecurityPolicy", false),
    };
    /// <summary>
    /// Each ATTRIBUTE_INDEX_ATTRIBUTEn equals n minus one. For example, ATTRIBUTE_INDEX_ATTRIBUTE3
    /// = 2 selects the PrivateBinPaths entry in ATTRIBUTE_INFO_ARRAY.
    /// </summary>
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE5 = 4;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE6 = 5;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE7 = 6;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE8 = 7;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE9 = 8;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE10 = 9;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE11 = 10;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE12 = 11;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE13 = 12;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE14 = 13;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE15 = 14;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE16 = 15;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE17 = 16;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE18 = 17;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE19 = 18;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE20 = 19;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE21 = 20;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE22 = 21;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE23 = 22;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE24 = 23;
    /// <summary>
    /// These carry the same values as the index constants, so an attribute id can be used directly
    /// as a table index, which is what every switch here does.
    /// </summary>
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_ID_ATTRIBUTE5 = 4;
    public const int ATTRIBUTE_ID_ATTRIBUTE6 = 5;
    public const int ATTRIBUTE_ID_ATTRIBUTE7 = 6;
    public const int ATTRIBUTE_ID_ATTRIBUTE8 = 7;
    public const int ATTRIBUTE_ID_ATTRIBUTE9 = 8;
    public const int ATTRIBUTE_ID_ATTRIBUTE10 = 9;
    public const int ATTRIBUTE_ID_ATTRIBUTE11 = 10;
    public const int ATTRIBUTE_ID_ATTRIBUTE12 = 11;
    public const int ATTRIBUTE_ID_ATTRIBUTE13 = 12;
    public const int ATTRIBUTE_ID_ATTRIBUTE14 = 13;
    public const int ATTRIBUTE_ID_ATTRIBUTE15 = 14;
    public const int ATTRIBUTE_ID_ATTRIBUTE16 = 15;
    public const int ATTRIBUTE_ID_ATTRIBUTE17 = 16;
    public const int ATTRIBUTE_ID_ATTRIBUTE18 = 17;
    public const int ATTRIBUTE_ID_ATTRIBUTE19 = 18;
    public const int ATTRIBUTE_ID_ATTRIBUTE20 = 19;
    public const int ATTRIBUTE_ID_ATTRIBUTE21 = 20;
    public const int ATTRIBUTE_ID_ATTRIBUTE22 = 21;
    public const int ATTRIBUTE_ID_ATTRIBUTE23 = 22;
    public const int ATTRIBUTE_ID_ATTRIBUTE24 = 23;
    public const string CLASS_NAME = "ApplicationDescription";

    // DATA
    private byte d_TrustLevel;
    private bool d_UsesConfigFile;
    /// <summary>
    /// Each element has the type of the prototype given in table entry 2, and the codec reaches
    /// this list through the generic visitor and manipulator overloads.
    /// </summary>
    private IList<ArrayOfString> d_PrivateBinPaths;               // ARRAY
        private string d_Version;
    private string d_ApplicationId;
    private string d_VersionId;
    private string d_ReleaseType;
    private string d_LocalDirectory;
    private string d_Name;
    private string d_ProgId;
    private string d_MainAssembly;
    private string d_MainClass;
    private int d_EntryToken;
    private int d_WpfEntryToken;
    private string d_LaunchMode;
    private bool d_IsFullyInstalled;
    /// <summary>
    /// Stored as a signed int even though the MainUIThreadID property exposes it as uint. The
    /// property casts in both directions.
    /// </summary>
    private int d_MainUIThreadID;
    private string d_DevStreamFromPath;
    private bool d_IsDevApp;
    /// <summary>
    /// VersionManifest, VersionManifestRedirects and SecurityPolicy are nested encodeable values.
    /// The codec passes them as objects instead of assigning new values.
    /// </summary>
    private VersionManifest d_VersionManifest;
    private string d_AppType;
    private string d_InstallMode;
    private IList<VersionManifestRedirects> d_VersionManifestRedirects;                    // ARRAY
        private BlpSecurityPolicy d_SecurityPolicy;

    // CONSTRUCTORS
    public ApplicationDescription() {
        // Without this call the reference fields would stay null, and the visitor and manipulator
        // calls would receive null.
        init();
    }

    public object Clone() { return new ApplicationDescription();}

    // MANIPULATORS
    public void reset() {
        // Discards every current value and restores the same defaults the constructor sets,
        // including new empty lists and new nested objects.
        init();
   }

    /// <summary>
    /// Maps an attribute id to its table entry. Ids 0 through 23 return ATTRIBUTE_INFO_ARRAY[id].
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
        case 0:
            return ATTRIBUTE_INFO_ARRAY[0];
        case 1:
            return ATTRIBUTE_INFO_ARRAY[1];
        case 2:
            return ATTRIBUTE_INFO_ARRAY[2];
        case 3:
            return ATTRIBUTE_INFO_ARRAY[3];
        case 4:
            return ATTRIBUTE_INFO_ARRAY[4];
        case 5:
            return ATTRIBUTE_INFO_ARRAY[5];
        case 6:
            return ATTRIBUTE_INFO_ARRAY[6];
        case 7:
            return ATTRIBUTE_INFO_ARRAY[7];
        case 8:
            return ATTRIBUTE_INFO_ARRAY[8];
        case 9:
            return ATTRIBUTE_INFO_ARRAY[9];
        case 10:
            return ATTRIBUTE_INFO_ARRAY[10];
        case 11:
            return ATTRIBUTE_INFO_ARRAY[11];
        case 12:
            return ATTRIBUTE_INFO_ARRAY[12];
        case 13:
            return ATTRIBUTE_INFO_ARRAY[13];
        case 14:
            return ATTRIBUTE_INFO_ARRAY[14];
        case 15:
            return ATTRIBUTE_INFO_ARRAY[15];
        case 16:
            return ATTRIBUTE_INFO_ARRAY[16];
        case 17:
            return ATTRIBUTE_INFO_ARRAY[17];
        case 18:
            return ATTRIBUTE_INFO_ARRAY[18];
        case 19:
            return ATTRIBUTE_INFO_ARRAY[19];
        case 20:
            return ATTRIBUTE_INFO_ARRAY[20];
        case 21:
            return ATTRIBUTE_INFO_ARRAY[21];
        case 22:
            return ATTRIBUTE_INFO_ARRAY[22];
        case 23:
            return ATTRIBUTE_INFO_ARRAY[23];
        default:
            // Any other id, such as -1 or 24, yields null instead of throwing, unlike
            // AccessAttribute and ManipulateAttribute. Callers must check for null.
            return null;
        }
    }

    // ACCESSORS
    public int AccessAttributes(AttributeVisitor visitor) {
        // Passes each field's current value with its table entry to the visitor, strictly in id
        // order from 0 to 23. A visitor that writes output therefore sees fields in the same order
        // as ATTRIBUTE_INFO_ARRAY.
        visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[0]);
        visitor.visitAttribute(d_UsesConfigFile, ATTRIBUTE_INFO_ARRAY[1]);
        // The generic overload is chosen for the two list attributes, so the visitor receives the
        // whole list with its element type.
        visitor.visitAttribute<ArrayOfString>(d_PrivateBinPaths, ATTRIBUTE_INFO_ARRAY[2]);
        visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[3]);
        visitor.visitAttribute(d_ApplicationId, ATTRIBUTE_INFO_ARRAY[4]);
        visitor.visitAttribute(d_VersionId, ATTRIBUTE_INFO_ARRAY[5]);
        visitor.visitAttribute(d_ReleaseType, ATTRIBUTE_INFO_ARRAY[6]);
        visitor.visitAttribute(d_LocalDirectory, ATTRIBUTE_INFO_ARRAY[7]);
        visitor.visitAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[8]);
        visitor.visitAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[9]);
        visitor.visitAttribute(d_MainAssembly, ATTRIBUTE_INFO_ARRAY[10]);
        visitor.visitAttribute(d_MainClass, ATTRIBUTE_INFO_ARRAY[11]);
        visitor.visitAttribute(d_EntryToken, ATTRIBUTE_INFO_ARRAY[12]);
        visitor.visitAttribute(d_WpfEntryToken, ATTRIBUTE_INFO_ARRAY[13]);
        visitor.visitAttribute(d_LaunchMode, ATTRIBUTE_INFO_ARRAY[14]);
        visitor.visitAttribute(d_IsFullyInstalled, ATTRIBUTE_INFO_ARRAY[15]);
        visitor.visitAttribute(d_MainUIThreadID, ATTRIBUTE_INFO_ARRAY[16]);
        visitor.visitAttribute(d_DevStreamFromPath, ATTRIBUTE_INFO_ARRAY[17]);
        visitor.visitAttribute(d_IsDevApp, ATTRIBUTE_INFO_ARRAY[18]);
        // The cast to Encodeable selects the visitor overload for nested encodeable objects at
        // compile time. SecurityPolicy at id 23 uses the same pattern.
        visitor.visitAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_VersionManifest, ATTRIBUTE_INFO_ARRAY[19]);
        visitor.visitAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[20]);
        visitor.visitAttribute(d_InstallMode, ATTRIBUTE_INFO_ARRAY[21]);
        visitor.visitAttribute<VersionManifestRedirects>(d_VersionManifestRedirects, ATTRIBUTE_INFO_ARRAY[22]);
        visitor.visitAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_SecurityPolicy, ATTRIBUTE_INFO_ARRAY[23]);
        // Always returns 0 once all 24 calls complete. A failure inside the visitor shows up only
        // as an exception from that call.
        return 0;
    }

    /// <summary>
    /// Visits one attribute by id, with the same per-id calls that AccessAttributes makes in
    /// sequence.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
        case 0:
            visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[0]);
            break;
        case 1:
            visitor.visitAttribute(d_UsesConfigFile, ATTRIBUTE_INFO_ARRAY[1]);
            break;
        case 2:
            visitor.visitAttribute<ArrayOfString>(d_PrivateBinPaths, ATTRIBUTE_INFO_ARRAY[2]);
            break;
        case 3:
            visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[3]);
            break;
        case 4:
            visitor.visitAttribute(d_ApplicationId, ATTRIBUTE_INFO_ARRAY[4]);
            break;
        case 5:
            visitor.visitAttribute(d_VersionId, ATTRIBUTE_INFO_ARRAY[5]);
            break;
        case 6:
            visitor.visitAttribute(d_ReleaseType, ATTRIBUTE_INFO_ARRAY[6]);
            break;
        case 7:
            visitor.visitAttribute(d_LocalDirectory, ATTRIBUTE_INFO_ARRAY[7]);
            break;
        case 8:
            visitor.visitAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[8]);
            break;
        case 9:
            visitor.visitAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[9]);
            break;
        case 10:
            visitor.visitAttribute(d_MainAssembly, ATTRIBUTE_INFO_ARRAY[10]);
            break;
        case 11:
            visitor.visitAttribute(d_MainClass, ATTRIBUTE_INFO_ARRAY[11]);
            break;
        case 12:
            visitor.visitAttribute(d_EntryToken, ATTRIBUTE_INFO_ARRAY[12]);
            break;
        case 13:
            visitor.visitAttribute(d_WpfEntryToken, ATTRIBUTE_INFO_ARRAY[13]);
            break;
        case 14:
            visitor.visitAttribute(d_LaunchMode, ATTRIBUTE_INFO_ARRAY[14]);
            break;
        case 15:
            visitor.visitAttribute(d_IsFullyInstalled, ATTRIBUTE_INFO_ARRAY[15]);
            break;
        case 16:
            visitor.visitAttribute(d_MainUIThreadID, ATTRIBUTE_INFO_ARRAY[16]);
            break;
        case 17:
            visitor.visitAttribute(d_DevStreamFromPath, ATTRIBUTE_INFO_ARRAY[17]);
            break;
        case 18:
            visitor.visitAttribute(d_IsDevApp, ATTRIBUTE_INFO_ARRAY[18]);
            break;
        case 19:
            visitor.visitAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_VersionManifest, ATTRIBUTE_INFO_ARRAY[19]);
            break;
        case 20:
            visitor.visitAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[20]);
            break;
        case 21:
            visitor.visitAttribute(d_InstallMode, ATTRIBUTE_INFO_ARRAY[21]);
            break;
        case 22:
            visitor.visitAttribute<VersionManifestRedirects>(d_VersionManifestRedirects, ATTRIBUTE_INFO_ARRAY[22]);
            break;
        case 23:
            visitor.visitAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_SecurityPolicy, ATTRIBUTE_INFO_ARRAY[23]);
            break;
        default:
            // Ids outside 0 to 23 throw here, so a bad id never reaches the visitor.
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    public int ManipulateAttributes(AttributeManipulator manip) {
        // Scalar and string fields are replaced by the manipulator's return value. The two lists
        // and two nested objects are passed without assignment, so those fields keep the same
        // object references.
        d_TrustLevel = manip.manipulateAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[0]);
        d_UsesConfigFile = manip.manipulateAttribute(d_UsesConfigFile, ATTRIBUTE_INFO_ARRAY[1]);
        // No assignment here: the field still refers to the same list afterwards, whatever the
        // manipulator does with its contents.
        manip.manipulateAttribute<ArrayOfString>(d_PrivateBinPaths, ATTRIBUTE_INFO_ARRAY[2]);
        d_Version = manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[3]);
        d_ApplicationId = manip.manipulateAttribute(d_ApplicationId, ATTRIBUTE_INFO_ARRAY[4]);
        d_VersionId = manip.manipulateAttribute(d_VersionId, ATTRIBUTE_INFO_ARRAY[5]);
        d_ReleaseType = manip.manipulateAttribute(d_ReleaseType, ATTRIBUTE_INFO_ARRAY[6]);
        d_LocalDirectory = manip.manipulateAttribute(d_LocalDirectory, ATTRIBUTE_INFO_ARRAY[7]);
        d_Name = manip.manipulateAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[8]);
        d_ProgId = manip.manipulateAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[9]);
        d_MainAssembly = manip.manipulateAttribute(d_MainAssembly, ATTRIBUTE_INFO_ARRAY[10]);
        d_MainClass = manip.manipulateAttribute(d_MainClass, ATTRIBUTE_INFO_ARRAY[11]);
        d_EntryToken = manip.manipulateAttribute(d_EntryToken, ATTRIBUTE_INFO_ARRAY[12]);
        d_WpfEntryToken = manip.manipulateAttribute(d_WpfEntryToken, ATTRIBUTE_INFO_ARRAY[13]);
        d_LaunchMode = manip.manipulateAttribute(d_LaunchMode, ATTRIBUTE_INFO_ARRAY[14]);
        d_IsFullyInstalled = manip.manipulateAttribute(d_IsFullyInstalled, ATTRIBUTE_INFO_ARRAY[15]);
        d_MainUIThreadID = manip.manipulateAttribute(d_MainUIThreadID, ATTRIBUTE_INFO_ARRAY[16]);
        d_DevStreamFromPath = manip.manipulateAttribute(d_DevStreamFromPath, ATTRIBUTE_INFO_ARRAY[17]);
        d_IsDevApp = manip.manipulateAttribute(d_IsDevApp, ATTRIBUTE_INFO_ARRAY[18]);
        // The nested manifest is passed as an Encodeable object, and the field keeps its reference
        // after the call.
        manip.manipulateAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_VersionManifest, ATTRIBUTE_INFO_ARRAY[19]);
        d_AppType = manip.manipulateAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[20]);
        d_InstallMode = manip.manipulateAttribute(d_InstallMode, ATTRIBUTE_INFO_ARRAY[21]);
        manip.manipulateAttribute<VersionManifestRedirects>(d_VersionManifestRedirects, ATTRIBUTE_INFO_ARRAY[22]);
        manip.manipulateAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_SecurityPolicy, ATTRIBUTE_INFO_ARRAY[23]);
        return 0;
    }

    /// <summary>
    /// Updates a single attribute by id. For the two nested objects, it first makes sure there is
    /// an instance to hand over.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
        case 0:
            d_TrustLevel = manip.manipulateAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[0]);
            break;
        case 1:
            d_UsesConfigFile = manip.manipulateAttribute(d_UsesConfigFile, ATTRIBUTE_INFO_ARRAY[1]);
            break;
        case 2:
            manip.manipulateAttribute<ArrayOfString>(d_PrivateBinPaths, ATTRIBUTE_INFO_ARRAY[2]);
            break;
        case 3:
            d_Version = manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[3]);
            break;
        case 4:
            d_ApplicationId = manip.manipulateAttribute(d_ApplicationId, ATTRIBUTE_INFO_ARRAY[4]);
            break;
        case 5:
            d_VersionId = manip.manipulateAttribute(d_VersionId, ATTRIBUTE_INFO_ARRAY[5]);
            break;
        case 6:
            d_ReleaseType = manip.manipulateAttribute(d_ReleaseType, ATTRIBUTE_INFO_ARRAY[6]);
            break;
        case 7:
            d_LocalDirectory = manip.manipulateAttribute(d_LocalDirectory, ATTRIBUTE_INFO_ARRAY[7]);
            break;
        case 8:
            d_Name = manip.manipulateAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[8]);
            break;
        case 9:
            d_ProgId = manip.manipulateAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[9]);
            break;
        case 10:
            d_MainAssembly = manip.manipulateAttribute(d_MainAssembly, ATTRIBUTE_INFO_ARRAY[10]);
            break;
        case 11:
            d_MainClass = manip.manipulateAttribute(d_MainClass, ATTRIBUTE_INFO_ARRAY[11]);
            break;
        case 12:
            d_EntryToken = manip.manipulateAttribute(d_EntryToken, ATTRIBUTE_INFO_ARRAY[12]);
            break;
        case 13:
            d_WpfEntryToken = manip.manipulateAttribute(d_WpfEntryToken, ATTRIBUTE_INFO_ARRAY[13]);
            break;
        case 14:
            d_LaunchMode = manip.manipulateAttribute(d_LaunchMode, ATTRIBUTE_INFO_ARRAY[14]);
            break;
        case 15:
            d_IsFullyInstalled = manip.manipulateAttribute(d_IsFullyInstalled, ATTRIBUTE_INFO_ARRAY[15]);
            break;
        case 16:
            d_MainUIThreadID = manip.manipulateAttribute(d_MainUIThreadID, ATTRIBUTE_INFO_ARRAY[16]);
            break;
        case 17:
            d_DevStreamFromPath = manip.manipulateAttribute(d_DevStreamFromPath, ATTRIBUTE_INFO_ARRAY[17]);
            break;
        case 18:
            d_IsDevApp = manip.manipulateAttribute(d_IsDevApp, ATTRIBUTE_INFO_ARRAY[18]);
            break;
        case 19:
            // The VersionManifest setter accepts null, so this creates an instance before the
            // manipulator is called and the manipulator is never handed null for id 19.
            if (d_VersionManifest == null) {
                d_VersionManifest = new VersionManifest();
            }
            manip.manipulateAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_VersionManifest, ATTRIBUTE_INFO_ARRAY[19]);
            break;
        case 20:
            d_AppType = manip.manipulateAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[20]);
            break;
        case 21:
            d_InstallMode = manip.manipulateAttribute(d_InstallMode, ATTRIBUTE_INFO_ARRAY[21]);
            break;
        case 22:
            manip.manipulateAttribute<VersionManifestRedirects>(d_VersionManifestRedirects, ATTRIBUTE_INFO_ARRAY[22]);
            break;
        case 23:
            // Same guard as for id 19: a null SecurityPolicy is replaced by a new instance before
            // manipulation.
            if (d_SecurityPolicy == null) {
                d_SecurityPolicy = new BlpSecurityPolicy();
            }
            manip.manipulateAttribute((Talrotrolp.Bravelor.impl.infr.codec.encodeable.Encodeable) d_SecurityPolicy, ATTRIBUTE_INFO_ARRAY[23]);
            break;
        default:
            // Ids outside 0 to 23 throw, which matches AccessAttribute.
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    public byte TrustLevel {
        get { return d_TrustLevel; }
        // The cast is from byte to byte, so it changes nothing. The same holds for the casts in
        // the other scalar and string setters.
        set { d_TrustLevel = (byte) value; }
    }

    public bool UsesConfigFile {
        get { return d_UsesConfigFile; }
        set { d_UsesConfigFile = (bool) value; }
    }

    /// <summary>
    /// The setter stores the caller's list reference itself. Later changes through either reference
    /// are therefore seen by both this object and the caller.
    /// </summary>
    public IList<ArrayOfString> PrivateBinPaths {
        get { return d_PrivateBinPaths; }
        
        set { d_PrivateBinPaths = value; }
    }

    public string Version {
        get { return d_Version; }
        set { d_Version = (string) value; }
    }

    public string ApplicationId {
        get { return d_ApplicationId; }
        set { d_ApplicationId = (string) value; }
    }

    public string VersionId {
        get { return d_VersionId; }
        set { d_VersionId = (string) value; }
    }

    public string ReleaseType {
        get { return d_ReleaseType; }
        set { d_ReleaseType = (string) value; }
    }

    public string LocalDirectory {
        get { return d_LocalDirectory; }
        set { d_LocalDirectory = (string) value; }
    }

    public string Name {
        get { return d_Name; }
        set { d_Name = (string) value; }
    }

    public string ProgId {
        get { return d_ProgId; }
        set { d_ProgId = (string) value; }
    }

    public string MainAssembly {
        get { return d_MainAssembly; }
        set { d_MainAssembly = (string) value; }
    }

    public string MainClass {
        get { return d_MainClass; }
        set { d_MainClass = (string) value; }
    }

    public int EntryToken {
        get { return d_EntryToken; }
        set { d_EntryToken = (int) value; }
    }

    public int WpfEntryToken {
        get { return d_WpfEntryToken; }
        set { d_WpfEntryToken = (int) value; }
    }

    public string LaunchMode {
        get { return d_LaunchMode; }
        set { d_LaunchMode = (string) value; }
    }

    public bool IsFullyInstalled {
        get { return d_IsFullyInstalled; }
        set { d_IsFullyInstalled = (bool) value; }
    }

    /// <summary>
    /// In the default unchecked context the casts keep the bit pattern. Setting 4294967295 stores
    /// -1 in the int field, and reading it back returns 4294967295 again, so every uint value
    /// survives the round trip.
    /// </summary>
    public uint MainUIThreadID {
        get { return (uint) d_MainUIThreadID; }
        set { d_MainUIThreadID = (int) value; }
    }

    public string DevStreamFromPath {
        get { return d_DevStreamFromPath; }
        set { d_DevStreamFromPath = (string) value; }
    }

    public bool IsDevApp {
        get { return d_IsDevApp; }
        set { d_IsDevApp = (bool) value; }
    }

    /// <summary>
    /// Assigning null is allowed here. A later ManipulateAttribute call with id 19 replaces that
    /// null with a new VersionManifest.
    /// </summary>
    public VersionManifest VersionManifest {
        get { return d_VersionManifest; }
        set { d_VersionManifest = value; }
    }

    public string AppType {
        get { return d_AppType; }
        set { d_AppType = (string) value; }
    }

    public string InstallMode {
        get { return d_InstallMode; }
        set { d_InstallMode = (string) value; }
    }

    /// <summary>
    /// Like PrivateBinPaths, this stores and returns the list reference itself, not a copy of its
    /// elements.
    /// </summary>
    public IList<VersionManifestRedirects> VersionManifestRedirects {
        get { return d_VersionManifestRedirects; }
        
        set { d_VersionManifestRedirects = value; }
    }

    /// <summary>
    /// Assigning null is allowed here. A later ManipulateAttribute call with id 23 replaces that
    /// null with a new BlpSecurityPolicy.
    /// </summary>
    public BlpSecurityPolicy SecurityPolicy {
        get { return d_SecurityPolicy; }
        set { d_SecurityPolicy = value; }
    }

    // FUNCTIONS
    

    public override bool Equals(object o) {
        // The is test is false when o is null or has an unrelated type. In either case the method
        // falls through to return false.
        if (o is ApplicationDescription) {
            ApplicationDescription a = (ApplicationDescription) o;
            // Comparisons run in id order and return false at the first difference, so later
            // fields are not examined once one differs.
            if (d_TrustLevel != a.d_TrustLevel) return false;
            if (d_UsesConfigFile != a.d_UsesConfigFile) return false;
            if (null != d_PrivateBinPaths) {
                // SequenceEqual compares the two lists element by element, in order, using each
                // element's Equals. Lists with the same items in a different order are unequal.
                if (a.d_PrivateBinPaths == null || !d_PrivateBinPaths.SequenceEqual(a.d_PrivateBinPaths)) return false;
            }
            if (null != d_Version) {
                if (!d_Version.Equals(a.d_Version)) return false;
            }
            if (null != d_ApplicationId) {
                if (!d_ApplicationId.Equals(a.d_ApplicationId)) return false;
            }
            if (null != d_VersionId) {
                if (!d_VersionId.Equals(a.d_VersionId)) return false;
            }
            if (null != d_ReleaseType) {
                if (!d_ReleaseType.Equals(a.d_ReleaseType)) return false;
            }
            if (null != d_LocalDirectory) {
                if (!d_LocalDirectory.Equals(a.d_LocalDirectory)) return false;
            }
            if (null != d_Name) {
                if (!d_Name.Equals(a.d_Name)) return false;
            }
            if (null != d_ProgId) {
                if (!d_ProgId.Equals(a.d_ProgId)) return false;
            }
            if (null != d_MainAssembly) {
                if (!d_MainAssembly.Equals(a.d_MainAssembly)) return false;
            }
            if (null != d_MainClass) {
                if (!d_MainClass.Equals(a.d_MainClass)) return false;
            }
            // Int, bool and byte fields are compared by value with !=.
            if (d_EntryToken != a.d_EntryToken) return false;
            if (d_WpfEntryToken != a.d_WpfEntryToken) return false;
            if (null != d_LaunchMode) {
                if (!d_LaunchMode.Equals(a.d_LaunchMode)) return false;
            }
            if (d_IsFullyInstalled != a.d_IsFullyInstalled) return false;
            if (d_MainUIThreadID != a.d_MainUIThreadID) return false;
            if (null != d_DevStreamFromPath) {
                if (!d_DevStreamFromPath.Equals(a.d_DevStreamFromPath)) return false;
            }
            if (d_IsDevApp != a.d_IsDevApp) return false;
            // Nested objects are compared through their own Equals implementations.
            if (d_VersionManifest != null) {
                if (!d_VersionManifest.Equals(a.d_VersionManifest)) return false;
            }
            if (null != d_AppType) {
                if (!d_AppType.Equals(a.d_AppType)) return false;
            }
            if (null != d_InstallMode) {
                if (!d_InstallMode.Equals(a.d_InstallMode)) return false;
            }
            if (null != d_VersionManifestRedirects) {
                // Uses the same ordered, element-by-element comparison as PrivateBinPaths.
                if (a.d_VersionManifestRedirects == null || !d_VersionManifestRedirects.SequenceEqual(a.d_VersionManifestRedirects)) return false;
            }
            if (d_SecurityPolicy != null) {
                if (!d_SecurityPolicy.Equals(a.d_SecurityPolicy)) return false;
            }
            // Reached only when no compared field differed.
            return true;
        }
        return false;
   }

   public override int GetHashCode() {
       return base.GetHashCode();
   }

    /// <summary>
    /// Defines the default state shared by the constructor and reset. After it runs, no reference
    /// field is null.
    /// </summary>
    private void init() {
        d_TrustLevel = (byte) 0;
        d_UsesConfigFile = (bool) false;
        // Each call creates a new empty list, so separate instances and successive resets never
        // share list objects.
        d_PrivateBinPaths = new List<ArrayOfString>();
        // Strings start as empty strings rather than null, so the visitor and manipulator receive
        // a string value for every text attribute.
        d_Version = "";
        d_ApplicationId = "";
        d_VersionId = "";
        d_ReleaseType = "";
        d_LocalDirectory = "";
        d_Name = "";
        d_ProgId = "";
        d_MainAssembly = "";
        d_MainClass = "";
        d_EntryToken = (int) 0;
        d_WpfEntryToken = (int) 0;
        d_LaunchMode = "";
        d_IsFullyInstalled = (bool) false;
        d_MainUIThreadID = (int) 0;
        d_DevStreamFromPath = "";
        d_IsDevApp = (bool) false;
        // The nested objects are freshly constructed here, which gives the manipulator instances
        // to work on without first checking for null.
        d_VersionManifest = new VersionManifest();
        d_AppType = "";
        d_InstallMode = "";
        d_VersionManifestRedirects = new List<VersionManifestRedirects>();
        d_SecurityPolicy = new BlpSecurityPolicy();
    }
}
}
