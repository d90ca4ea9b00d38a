/*
 * Wraps one GetApplicationVersionsParams object under the attribute name "params" so an encoding
 * framework can visit or fill it as a nested value. ID 0 is the only valid attribute: the switch
 * methods map it to slot 0 of ATTRIBUTE_INFO_ARRAY and reject other IDs with ArgumentException,
 * while LookupAttributeInfo returns null for them. The params object starts null and is created
 * when a manipulator targets ID 0; the manipulator then fills it in place.
 */
using System;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas
{
public class GetApplicationVersionsRequest : EncodeableSequence, Encodeable, ICloneable
{
    private GetApplicationVersionsParams d_params = null;
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 0, "params", false)
    };
    public const int NUM_ATTRIBUTES = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const string CLASS_NAME = @"GetApplicationVersionsRequest";

    /// <summary>
    /// Constructor of <c>GetApplicationVersionsRequest</c>
    /// </summary>
    public GetApplicationVersionsRequest() : base()
    {
        init();
    }
    public Object Clone()
    {
        // MemberwiseClone is shallow, so the clone and the original refer to the same params
        // object.
        return MemberwiseClone();
    }
    /// <summary>
    /// Resets the object to its initial state.
    /// </summary>
    public void reset()
    {
        init();
    }
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
        }
        return null;
    }
    // ACCESSORS
    public int AccessAttributes(AttributeVisitor visitor)
    {
        // d_params stays null until it is set or manipulated, and the visitor receives that null
        // as it is.
        visitor.visitAttribute(d_params, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        return 0;
    }
    // ACCESSORS
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            visitor.visitAttribute(d_params, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // The manipulator's result is not stored back, so it has to work on the passed object in
        // place.
        manip.manipulateAttribute(d_params, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1 :
            // Creating the nested params here gives the manipulator a target; its own constructor
            // already seeds an empty Application token.
            if (d_params == null) {
                d_params = new GetApplicationVersionsParams();
            }
            manip.manipulateAttribute(d_params, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
            break;
        default :
            throw new ArgumentException(@"Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    public GetApplicationVersionsParams @params
    {
        get { return d_params; }

        set { d_params = value; }
    }

    public override bool Equals(Object o)
    {
        if (o is GetApplicationVersionsRequest) {
            GetApplicationVersionsRequest other = (GetApplicationVersionsRequest) o;
            if (!(d_params == null || d_params.Equals(other.d_params)))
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
    /// The request starts with no params object, unlike the params class, whose Application field
    /// starts non-null.
    /// </summary>
    private void init()
    {
        d_params = null;
    }
} // GetApplicationVersionsRequest
} // PrideMex.ApplicationRepository.Schemas
