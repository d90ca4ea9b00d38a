/*
 * Represents an environment-info request with no attributes. Whole-object visitor and manipulator
 * passes do nothing and return 0, LookupAttributeInfo gives null, and any single-attribute ID is
 * rejected with ArgumentException.
 */
using System;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas
{
public class GetEnvironmentInfoRequest : EncodeableSequence, Encodeable, ICloneable
{
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
    };
    public const int NUM_ATTRIBUTES = 0;
    public const string CLASS_NAME = @"GetEnvironmentInfoRequest";

    /// <summary>
    /// Constructor of <c>GetEnvironmentInfoRequest</c>
    /// </summary>
    public GetEnvironmentInfoRequest() : base()
    {
        init();
    }
    /// <summary>
    /// With no fields to copy, a new instance serves as the clone.
    /// </summary>
    public Object Clone()
    {
        return new PrideMex.ApplicationRepository.Schemas.GetEnvironmentInfoRequest();
    }
    /// <summary>
    /// Resets the object to its initial state.
    /// </summary>
    public void reset()
    {
        init();
    }
    /// <summary>
    /// No ID is valid here, so every lookup yields null instead of throwing.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        return null;
    }
    // ACCESSORS
    public int AccessAttributes(AttributeVisitor visitor)
    {
        return 0;
    }
    // ACCESSORS
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        // Every ID is rejected, because the attribute list is empty.
        throw new ArgumentException(@"Invalid attributeid: " + attributeId);
    }

    // MANIPULATORS
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        return 0;
    }

    // MANIPULATORS
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        throw new ArgumentException(@"Invalid attributeid: " + attributeId);
    }
    public override bool Equals(Object o)
    {
        // Any two instances are equal because there is no state to compare; only the type is
        // checked.
        if (o is GetEnvironmentInfoRequest) {
            GetEnvironmentInfoRequest other = (GetEnvironmentInfoRequest) o;
            return true;
        }
        return false;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    /// <summary>
    /// Empty because there is no state, though the constructor and reset still call it.
    /// </summary>
    private void init()
    {
    }
} // GetEnvironmentInfoRequest
} // PrideMex.ApplicationRepository.Schemas
