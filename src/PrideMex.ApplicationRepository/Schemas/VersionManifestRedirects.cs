/*
 * Describes one redirect entry (a redirected file id string, a target BlpFile and a redirected
 * version string) and exposes these three fields to the codec library through the
 * EncodeableSequence visitor and manipulator methods. ATTRIBUTE_INFO_ARRAY maps ids 0 to 2 to the
 * fields by position, and the constants and switches depend on that order. The two string fields
 * are replaced by whatever the manipulator returns. The nested BlpFile at id 1 is passed to the
 * manipulator as an object and keeps its reference. init gives every new or reset instance empty
 * strings and a fresh BlpFile.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
public class VersionManifestRedirects : EncodeableSequence
{
    public VersionManifestRedirects()
    {
        init();
    }
    public object Clone()
    {
        return new VersionManifestRedirects();
    }
    public void reset()
    {
        init();
    }
    /// <summary>
    /// Matches the three entries in ATTRIBUTE_INFO_ARRAY and the cases in each switch.
    /// </summary>
    public const int NUM_ATTRIBUTES = 3;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    /// <summary>
    /// Position equals id: entry 1 is the nested BlpFile, and entries 0 and 2 are strings.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        new AttributeInfo(0, 4, "RedirectedFileId", false),
        new AttributeInfo(1, 0, "TargetFile", false),
        new AttributeInfo(2, 4, "RedirectedVersion", false)
    };
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const string CLASS_NAME = "VersionManifestRedirects";
    /// <summary>
    /// Ids other than 0, 1 or 2 yield null instead of an exception.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
          case 0: 
            return ATTRIBUTE_INFO_ARRAY[0];
          case 1: 
            return ATTRIBUTE_INFO_ARRAY[1];
          case 2: 
            return ATTRIBUTE_INFO_ARRAY[2];
          default: 
            return null;
        }
    }
    /// <summary>
    /// Visits RedirectedFileId, TargetFile and RedirectedVersion in id order and returns 0; nothing
    /// the visitor returns is kept.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        visitor.visitAttribute(d_RedirectedFileId, ATTRIBUTE_INFO_ARRAY[0]);
        visitor.visitAttribute(d_TargetFile, ATTRIBUTE_INFO_ARRAY[1]);
        visitor.visitAttribute(d_RedirectedVersion, ATTRIBUTE_INFO_ARRAY[2]);
        return 0;
    }
    /// <summary>
    /// An id outside 0 to 2 throws ArgumentException naming the id, for example "Invalid
    /// attributeid: 3".
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch (attributeId) {
          case 0: 
            visitor.visitAttribute(d_RedirectedFileId, ATTRIBUTE_INFO_ARRAY[0]);
            break;
          case 1: 
            visitor.visitAttribute(d_TargetFile, ATTRIBUTE_INFO_ARRAY[1]);
            break;
          case 2: 
            visitor.visitAttribute(d_RedirectedVersion, ATTRIBUTE_INFO_ARRAY[2]);
            break;
          default: 
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    /// <summary>
    /// The strings take the manipulator's returned values. TargetFile is passed as is and its
    /// reference is not replaced, so any change to it has to happen inside that existing object.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        d_RedirectedFileId = manip.manipulateAttribute(d_RedirectedFileId, ATTRIBUTE_INFO_ARRAY[0]);
        manip.manipulateAttribute(d_TargetFile, ATTRIBUTE_INFO_ARRAY[1]);
        d_RedirectedVersion = manip.manipulateAttribute(d_RedirectedVersion, ATTRIBUTE_INFO_ARRAY[2]);
        return 0;
    }
    /// <summary>
    /// Same per-field behaviour as ManipulateAttributes for one id; an unknown id throws before any
    /// field changes.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        switch (attributeId) {
          case 0: 
            d_RedirectedFileId = manip.manipulateAttribute(d_RedirectedFileId, ATTRIBUTE_INFO_ARRAY[0]);
            break;
          case 1: 
            // A null TargetFile, for example after the setter was given null, is replaced with a
            // new BlpFile first, so the manipulator always receives an object here.
            if (d_TargetFile == null) {
                d_TargetFile = new BlpFile();
            }
            manip.manipulateAttribute(d_TargetFile, ATTRIBUTE_INFO_ARRAY[1]);
            break;
          case 2: 
            d_RedirectedVersion = manip.manipulateAttribute(d_RedirectedVersion, ATTRIBUTE_INFO_ARRAY[2]);
            break;
          default: 
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    public string RedirectedFileId
    {
        get {
            return d_RedirectedFileId;
        }

        set {
            d_RedirectedFileId = value;
        }
    }

    public BlpFile TargetFile
    {
        get {
            return d_TargetFile;
        }

        set {
            d_TargetFile = value;
        }
    }

    public string RedirectedVersion
    {
        get {
            return d_RedirectedVersion;
        }

        set {
            d_RedirectedVersion = value;
        }
    }

    private string d_RedirectedFileId;
    private BlpFile d_TargetFile;
    private string d_RedirectedVersion;
    public override bool Equals(Object o)
    {
        if (o is VersionManifestRedirects) {
            VersionManifestRedirects rhs = (VersionManifestRedirects)o;
            if (d_RedirectedFileId != null && (!(d_RedirectedFileId.Equals(rhs.d_RedirectedFileId)))) {
                return false;
            }
            if (d_TargetFile != null && (!(d_TargetFile.Equals(rhs.d_TargetFile)))) {
                return false;
            }
            if (d_RedirectedVersion != null && (!(d_RedirectedVersion.Equals(rhs.d_RedirectedVersion)))) {
                return false;
            }
            return true;
        }
        else {
            return false;
        }
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    
    /// <summary>
    /// Creating a BlpFile here means TargetFile is non-null after construction or reset; both
    /// strings start empty rather than null.
    /// </summary>
    private void init()
    {
        d_RedirectedFileId = "";
        d_TargetFile = new BlpFile();
        d_RedirectedVersion = "";
    }
}
}
