/*
 * Carries six fields describing one application launch (program ID, version, launch time, launch
 * method, a dev-app flag and a double named now) and exposes them to an encoding framework.
 * ATTRIBUTE_INFO_ARRAY holds one metadata entry per field. The switch methods map IDs 0 through 5
 * to the matching slot and pass the field with its entry to a visitor, or replace the field with
 * the value a manipulator returns. Strings and value types cannot be edited in place, so every
 * write path assigns the cast result back. The constructor and reset both run init.
 */
using System;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas
{
public class ReportHitAndSetLastAccessDateRequest : EncodeableSequence, Encodeable, ICloneable
{
    /// <summary>
    /// Strings start empty rather than null, so a visitor reading an untouched request sees empty
    /// strings.
    /// </summary>
    private string d_progId = "";
    private string d_version = "";
    /// <summary>
    /// Stored as a signed int, which matches the int cast in the manipulator paths; the launchTime
    /// property presents it as unsigned.
    /// </summary>
    private int d_launchTime = 0;
    private string d_launchMethod = "";
    private bool d_isDevApp = false;
    private double d_now = 0.0;
    /// <summary>
    /// Slot order must match the ATTRIBUTE_INDEX constants, since every method fetches entries by
    /// those indexes.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "progId", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "version", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, 0, "launchTime", true),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE4, 4, "launchMethod", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE5, 0, "isDevApp", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE6, 0, "now", false)
    };
    public const int NUM_ATTRIBUTES = 6;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE5 = 4;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE6 = 5;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_ID_ATTRIBUTE5 = 4;
    public const int ATTRIBUTE_ID_ATTRIBUTE6 = 5;
    public const string CLASS_NAME = @"ReportHitAndSetLastAccessDateRequest";

    /// <summary>
    /// Constructor of <c>ReportHitAndSetLastAccessDateRequest</c>
    /// </summary>
    public ReportHitAndSetLastAccessDateRequest() : base()
    {
        init();
    }
    /// <summary>
    /// MemberwiseClone copies every field, and because strings are immutable and the rest are value
    /// types, later changes to one object do not show in the other.
    /// </summary>
    public Object Clone()
    {
        return MemberwiseClone();
    }
    /// <summary>
    /// Resets the object to its initial state.
    /// </summary>
    public void reset()
    {
        init();
    }
    /// <summary>
    /// Unknown IDs give null here, while AccessAttribute and ManipulateAttribute throw
    /// ArgumentException for them.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
        case ATTRIBUTE_ID_ATTRIBUTE3 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
        case ATTRIBUTE_ID_ATTRIBUTE4 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4];
        case ATTRIBUTE_ID_ATTRIBUTE5 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5];
        case ATTRIBUTE_ID_ATTRIBUTE6 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6];
        }
        return null;
    }
    // ACCESSORS
    public int AccessAttributes(AttributeVisitor visitor)
    {
        // The visit order follows the array: progId, version, launchTime, launchMethod, isDevApp,
        // then now.
        visitor.visitAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        visitor.visitAttribute(d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        visitor.visitAttribute(d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        visitor.visitAttribute(d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
        visitor.visitAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
        return 0;
    }
    // ACCESSORS
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            visitor.visitAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            visitor.visitAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3 :
            visitor.visitAttribute(d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE4 :
            visitor.visitAttribute(d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE5 :
            visitor.visitAttribute(d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE6 :
            visitor.visitAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // Each field is overwritten with the manipulator's result cast to the field's own type, in
        // array order; the manipulator must therefore return a value of that type for each field.
        d_progId = (string)
            manip.manipulateAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_version = (string)
            manip.manipulateAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        d_launchTime = (int)
            manip.manipulateAttribute(d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        d_launchMethod = (string)
            manip.manipulateAttribute(d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        d_isDevApp = (bool)
            manip.manipulateAttribute(d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
        d_now = (double)
            manip.manipulateAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        // Only the field for the given ID is replaced, and the other five stay as they were. An ID
        // outside 0 to 5 throws before any field changes.
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            d_progId = (string)
                manip.manipulateAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            d_version = (string)
                manip.manipulateAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE3 :
            d_launchTime = (int)
                manip.manipulateAttribute(d_launchTime, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE4 :
            d_launchMethod = (string)
                manip.manipulateAttribute(d_launchMethod, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE5 :
            d_isDevApp = (bool)
                manip.manipulateAttribute(d_isDevApp, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE6 :
            d_now = (double)
                manip.manipulateAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    public string progId
    {
        get { return d_progId; }

        set { d_progId = value; }
    }

    public string version
    {
        get { return d_version; }

        set { d_version = value; }
    }

    /// <summary>
    /// The cast pair reinterprets the bits in the default unchecked context. Setting 3000000000
    /// stores -1294967296 in d_launchTime, and the getter turns it back into 3000000000, so values
    /// above Int32.MaxValue round-trip through the property but reach visitors and manipulators as
    /// negative ints.
    /// </summary>
    public UInt32 launchTime
    {
        get { return (UInt32) d_launchTime; }

        set { d_launchTime = (Int32) value; }
    }

    public string launchMethod
    {
        get { return d_launchMethod; }

        set { d_launchMethod = value; }
    }

    public bool isDevApp
    {
        get { return d_isDevApp; }

        set { d_isDevApp = value; }
    }

    public double now
    {
        get { return d_now; }

        set { d_now = value; }
    }

    /// <summary>
    /// Fields are compared in declaration order and the first mismatch returns false. Strings use
    /// string.Equals, which is ordinal and case-sensitive; the int and bool use !=. The double now
    /// is also compared with !=, so if both objects hold NaN they come out unequal.
    /// </summary>
    public override bool Equals(Object o)
    {
        if (o is ReportHitAndSetLastAccessDateRequest) {
            ReportHitAndSetLastAccessDateRequest other = (ReportHitAndSetLastAccessDateRequest) o;
            if (!(d_progId == null || d_progId.Equals(other.d_progId)))
                return false;
            if (!(d_version == null || d_version.Equals(other.d_version)))
                return false;
            if (d_launchTime != other.d_launchTime)
                return false;
            if (!(d_launchMethod == null || d_launchMethod.Equals(other.d_launchMethod)))
                return false;
            if (d_isDevApp != other.d_isDevApp)
                return false;
            if (d_now != other.d_now)
                return false;
            return true;
        }
        return false;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    /// <summary>
    /// Sets the same values as the field initializers, so reset returns all six fields to empty
    /// strings, zero, false and 0.0.
    /// </summary>
    private void init()
    {
        d_progId = "";
        d_version = "";
        d_launchTime = 0;
        d_launchMethod = "";
        d_isDevApp = false;
        d_now = 0.0;
    }
} // ReportHitAndSetLastAccessDateRequest
} // PrideMex.ApplicationRepository.Schemas
