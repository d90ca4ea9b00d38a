/*
 * Holds one security policy record (a hash method name, a signature byte array, an integer policy
 * type and a policy byte array) and exposes it to the codec library through the EncodeableSequence
 * visitor and manipulator methods. ATTRIBUTE_INFO_ARRAY ties each attribute id from 0 to 3 to one
 * field by position. Every lookup, visit and manipulation reads that table by index, so the table
 * order, the id constants and the switch cases must stay aligned. The constructor and reset both
 * call init, which returns all four fields to empty or zero values.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
public class BlpSecurityPolicy : EncodeableSequence
{
    /// <summary>
    /// A new instance starts from init's values, so its string and array fields are non-null until
    /// a setter changes them.
    /// </summary>
    public BlpSecurityPolicy()
    {
        init();
    }
    public object Clone()
    {
        return new BlpSecurityPolicy();
    }
    /// <summary>
    /// Lets one instance be reused by restoring init's values; init sets all four fields, so
    /// nothing from the earlier contents survives.
    /// </summary>
    public void reset()
    {
        init();
    }
    /// <summary>
    /// Must equal the length of ATTRIBUTE_INFO_ARRAY and the number of cases in each switch below.
    /// </summary>
    public const int NUM_ATTRIBUTES = 4;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    /// <summary>
    /// Entry position equals attribute id, so index 2 and id 2 both mean PolicyType; only the two
    /// byte-array fields, Signature and Policy, pass the extra (byte)0 argument.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = new AttributeInfo[] {
        new AttributeInfo(0, 4, "HashMethod", false),
        new AttributeInfo(1, 0, "Signature", false, (object)(byte)0),
        new AttributeInfo(2, 1, "PolicyType", false),
        new AttributeInfo(3, 0, "Policy", false, (object)(byte)0)
    };
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const string CLASS_NAME = "BlpSecurityPolicy";
    /// <summary>
    /// Ids outside 0 to 3 return null rather than throwing, unlike AccessAttribute and
    /// ManipulateAttribute, so a caller probing ids must check the result.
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
          case 3: 
            return ATTRIBUTE_INFO_ARRAY[3];
          default: 
            return null;
        }
    }
    /// <summary>
    /// Visits the fields in id order 0 to 3 and always returns 0; whatever the visitor returns is
    /// not stored back into the fields.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        visitor.visitAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[0]);
        visitor.visitAttribute(d_Signature, ATTRIBUTE_INFO_ARRAY[1]);
        visitor.visitAttribute(d_PolicyType, ATTRIBUTE_INFO_ARRAY[2]);
        visitor.visitAttribute(d_Policy, ATTRIBUTE_INFO_ARRAY[3]);
        return 0;
    }
    /// <summary>
    /// Single-attribute form of AccessAttributes. An id outside 0 to 3 throws ArgumentException
    /// carrying the id; for example, 7 gives the message "Invalid attributeid: 7".
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch (attributeId) {
          case 0: 
            visitor.visitAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[0]);
            break;
          case 1: 
            visitor.visitAttribute(d_Signature, ATTRIBUTE_INFO_ARRAY[1]);
            break;
          case 2: 
            visitor.visitAttribute(d_PolicyType, ATTRIBUTE_INFO_ARRAY[2]);
            break;
          case 3: 
            visitor.visitAttribute(d_Policy, ATTRIBUTE_INFO_ARRAY[3]);
            break;
          default: 
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    /// <summary>
    /// Each field is replaced by the manipulator's return value, in id order 0 to 3, so a decoder
    /// can fill this object in place.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        d_HashMethod = manip.manipulateAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[0]);
        d_Signature = manip.manipulateAttribute(d_Signature, ATTRIBUTE_INFO_ARRAY[1]);
        d_PolicyType = manip.manipulateAttribute(d_PolicyType, ATTRIBUTE_INFO_ARRAY[2]);
        d_Policy = manip.manipulateAttribute(d_Policy, ATTRIBUTE_INFO_ARRAY[3]);
        return 0;
    }
    /// <summary>
    /// Same replacement as ManipulateAttributes for a single id; for id 2 the returned int
    /// overwrites PolicyType. An unknown id throws before any field is touched.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
        switch (attributeId) {
          case 0: 
            d_HashMethod = manip.manipulateAttribute(d_HashMethod, ATTRIBUTE_INFO_ARRAY[0]);
            break;
          case 1: 
            d_Signature = manip.manipulateAttribute(d_Signature, ATTRIBUTE_INFO_ARRAY[1]);
            break;
          case 2: 
            d_PolicyType = manip.manipulateAttribute(d_PolicyType, ATTRIBUTE_INFO_ARRAY[2]);
            break;
          case 3: 
            d_Policy = manip.manipulateAttribute(d_Policy, ATTRIBUTE_INFO_ARRAY[3]);
            break;
          default: 
            throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }
    public string HashMethod
    {
        get {
            return d_HashMethod;
        }

        set {
            d_HashMethod = value;
        }
    }

    public byte[] Signature
    {
        get {
            return d_Signature;
        }

        set {
            d_Signature = value;
        }
    }

    public int PolicyType
    {
        get {
            return d_PolicyType;
        }

        set {
            d_PolicyType = value;
        }
    }

    public byte[] Policy
    {
        get {
            return d_Policy;
        }

        set {
            d_Policy = value;
        }
    }

    private string d_HashMethod;
    private byte[] d_Signature;
    private int d_PolicyType;
    private byte[] d_Policy;
    public override bool Equals(Object o)
    {
        if (o is BlpSecurityPolicy) {
            BlpSecurityPolicy rhs = (BlpSecurityPolicy)o;
            if (d_HashMethod != null && (!(d_HashMethod.Equals(rhs.d_HashMethod)))) {
                return false;
            }
            if (d_Signature != rhs.d_Signature) {
                return false;
            }
            if (d_PolicyType != rhs.d_PolicyType) {
                return false;
            }
            if (d_Policy != rhs.d_Policy) {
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
    /// Sets the values that a fresh or reset instance holds: an empty string, zero-length arrays
    /// and a policy type of 0.
    /// </summary>
    private void init()
    {
        d_HashMethod = "";
        d_Signature = new byte[0];
        d_PolicyType = 0;
        d_Policy = new byte[0];
    }
}
}
