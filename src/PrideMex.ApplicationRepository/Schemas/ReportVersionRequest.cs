/*
 * Holds a component name and a version string for a version report and exposes both to an encoding
 * framework through attribute metadata and visitor and manipulator callbacks. IDs 0 and 1 select
 * ComponentName and Version. The switch methods turn each ID into an index into
 * ATTRIBUTE_INFO_ARRAY and hand the field and its metadata entry to the callback. Strings cannot
 * be edited in place, so both manipulator paths assign the returned value back to the field.
 * Construction and reset share init, which leaves both strings empty.
 */
using System;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas
{
public class ReportVersionRequest : EncodeableSequence, Encodeable, ICloneable
{
    /// <summary>
    /// Empty rather than null at the start, so a visitor reading an untouched request gets empty
    /// strings.
    /// </summary>
    private string d_ComponentName = "";
    private string d_Version = "";
    /// <summary>
    /// Array order must match the ATTRIBUTE_INDEX constants that every method uses to fetch
    /// entries.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "ComponentName", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "Version", false)
    };
    public const int NUM_ATTRIBUTES = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const string CLASS_NAME = @"ReportVersionRequest";

    /// <summary>
    /// Constructor of <c>ReportVersionRequest</c>
    /// </summary>
    public ReportVersionRequest() : base()
    {
        init();
    }
    public Object Clone()
    {
        return new PrideMex.ApplicationRepository.Schemas.ReportVersionRequest();
    }
    /// <summary>
    /// Resets the object to its initial state.
    /// </summary>
    public void reset()
    {
        init();
    }
    /// <summary>
    /// Returns null for any ID other than 0 and 1, whereas the access and manipulate methods throw
    /// ArgumentException.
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
        // ComponentName is visited before Version, following array order.
        visitor.visitAttribute(d_ComponentName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }
    // ACCESSORS
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            visitor.visitAttribute(d_ComponentName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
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
        // Each result replaces its field in array order, ComponentName first; the manipulator must
        // return a string for both.
        d_ComponentName = (string)
            manip.manipulateAttribute(d_ComponentName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_Version = (string)
            manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        // Only the field for the given ID changes; for example, ID 1 updates Version and leaves
        // ComponentName as it was.
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            d_ComponentName = (string)
                manip.manipulateAttribute(d_ComponentName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        case ATTRIBUTE_ID_ATTRIBUTE2 :
            d_Version = (string)
                manip.manipulateAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    public string ComponentName
    {
        get { return d_ComponentName; }

        set { d_ComponentName = value; }
    }

    public string Version
    {
        get { return d_Version; }

        set { d_Version = value; }
    }

    /// <summary>
    /// Strings are compared ordinally and case-sensitively, so "App" and "app" make two requests
    /// unequal; the first differing field returns false.
    /// </summary>
    public override bool Equals(Object o)
    {
        if (o is ReportVersionRequest) {
            ReportVersionRequest other = (ReportVersionRequest) o;
            if (!(d_ComponentName == null || d_ComponentName.Equals(other.d_ComponentName)))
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
    /// Sets both strings back to empty, which also overwrites a null assigned earlier through a
    /// property.
    /// </summary>
    private void init()
    {
        d_ComponentName = "";
        d_Version = "";
    }
} // ReportVersionRequest
} // PrideMex.ApplicationRepository.Schemas
