/*
 * Holds the two token-valued fields of a get-application-versions parameter block, Application and
 * Version, and exposes them to an encoding framework through attribute metadata and visitor and
 * manipulator callbacks. Each field has a numeric ID, and the switch methods map that ID to a slot
 * in ATTRIBUTE_INFO_ARRAY whose entry travels with the field to the callback. The single-field
 * write path creates a missing TokenValueAndType first, so the manipulator receives an object to
 * fill. The constructor and reset share init and leave the same starting state.
 */
using System;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas
{
public class GetApplicationVersionsParams : EncodeableSequence, Encodeable, ICloneable
{
    private TokenValueAndType d_Application = null;
    private TokenValueAndType d_Version = null;
    /// <summary>
    /// Entry order must match the ATTRIBUTE_INDEX constants, because every lookup indexes this
    /// array by them. The IDs it references are compile-time consts, so it does not matter that
    /// they are declared further down.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 0, "Application", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 0, "Version", false)
    };
    public const int NUM_ATTRIBUTES = 2;
    /// <summary>
    /// Indexes and IDs share the values 0 and 1 here, but the code keeps them apart: an ID picks a
    /// switch case, and an index picks an array slot.
    /// </summary>
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const string CLASS_NAME = @"GetApplicationVersionsParams";

    /// <summary>
    /// Constructor of <c>GetApplicationVersionsParams</c>
    /// </summary>
    public GetApplicationVersionsParams() : base()
    {
        init();
    }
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
    /// Unknown IDs return null here, whereas AccessAttribute and ManipulateAttribute throw
    /// ArgumentException for the same input.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
        }
        return null;
    }
    // ACCESSORS
    public int AccessAttributes(AttributeVisitor visitor)
    {
        // Fields are visited in array order, Application and then Version, and after construction
        // or reset Version is still null.
        visitor.visitAttribute(d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }
    // ACCESSORS
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            visitor.visitAttribute(d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // The manipulator's return value is discarded, so any change must happen inside the
        // TokenValueAndType object it is handed.
        manip.manipulateAttribute(d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            // The field is created only on demand; for example, after reset Version is null, so
            // manipulating ID 1 allocates it first.
            if (d_Application == null) {
                d_Application = new TokenValueAndType();
            }
            manip.manipulateAttribute(d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            if (d_Version == null) {
                d_Version = new TokenValueAndType();
            }
            manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    public TokenValueAndType Application
    {
        get { return d_Application; }

        set { d_Application = value; }
    }

    public TokenValueAndType Version
    {
        get { return d_Version; }

        set { d_Version = value; }
    }

    public override bool Equals(Object o)
    {
        // Fields are compared in declaration order and the first mismatch returns false; an
        // argument of another type, or null, also gives false.
        if (o is GetApplicationVersionsParams) {
            GetApplicationVersionsParams other = (GetApplicationVersionsParams) o;
            if (!(d_Application == null || d_Application.Equals(other.d_Application)))
                return false;
            if (!(d_Version == null || d_Version.Equals(other.d_Version)))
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
    /// Application starts as a fresh empty TokenValueAndType while Version starts null, so reset
    /// replaces any objects assigned earlier instead of clearing them.
    /// </summary>
    private void init()
    {
        d_Application = new TokenValueAndType();
        d_Version = null;
    }
} // GetApplicationVersionsParams
} // PrideMex.ApplicationRepository.Schemas
