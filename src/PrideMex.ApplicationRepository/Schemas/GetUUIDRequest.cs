/*
 * Represents a UUID request that carries no attributes. Visiting or manipulating all attributes
 * returns 0 without calling the callback, lookups return null, and asking for any single attribute
 * ID throws ArgumentException.
 */
using System;
using Talrotrolp.Bravelor;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
namespace PrideMex.ApplicationRepository.Schemas
{
public class GetUUIDRequest : EncodeableSequence, Encodeable, ICloneable
{
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
    };
    public const int NUM_ATTRIBUTES = 0;
    public const string CLASS_NAME = @"GetUUIDRequest";

    /// <summary>
    /// Constructor of <c>GetUUIDRequest</c>
    /// </summary>
    public GetUUIDRequest() : base()
    {
        init();
    }
    /// <summary>
    /// A fresh instance is a full copy, since the type holds no fields.
    /// </summary>
    public Object Clone()
    {
        return new PrideMex.ApplicationRepository.Schemas.GetUUIDRequest();
    }
    /// <summary>
    /// Resets the object to its initial state.
    /// </summary>
    public void reset()
    {
        init();
    }
    /// <summary>
    /// The attribute list is empty, so null comes back for every ID.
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
        // Any ID is invalid here, even 0.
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
        // Only the runtime type decides equality; all instances compare equal.
        if (o is GetUUIDRequest) {
            GetUUIDRequest other = (GetUUIDRequest) o;
            return true;
        }
        return false;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    /// <summary>
    /// Nothing to initialise, but it stays the shared path for the constructor and reset.
    /// </summary>
    private void init()
    {
    }
} // GetUUIDRequest
} // PrideMex.ApplicationRepository.Schemas
