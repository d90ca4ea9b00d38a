/*
 * Holds a response made of two nested records, a result and an application description, and
 * exposes them to the codec framework through attribute metadata and visitor and manipulator
 * callbacks. The constructor and reset both run init, so a new or reset instance has non-null,
 * default-constructed members. Readers walk the fields through AccessAttributes or
 * AccessAttribute, which pass each field with its AttributeInfo to a visitor. Writers go through
 * ManipulateAttributes or ManipulateAttribute, which hand the same nested objects to a manipulator
 * to fill in place. Attribute IDs and array indices share the values 0 and 1, and every metadata
 * lookup reads ATTRIBUTE_INFO_ARRAY.
 */
namespace PrideMex.ApplicationRepository.Schemas {
using System;
using Talrotro.Blpapi.Internal;
using Talrotrolp.Bravelor.impl.infr.error;
using Talrotrolp.Bravelor.impl.infr.support;
using Talrotrolp.Bravelor.impl.infr.type;
using Talrotrolp.Bravelor.impl.infr.codec;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using Talrotrolp.Bravelor.impl.infr.codec.visitor;
using System.Xml.Serialization;

/// <summary>
///Inheritance: EncodeableSequence <BeginRequestApplicationResponse>
/// ---Element List---
/// GenericResult result;
/// ApplicationDescription AppDescription;
/// </summary>
public class BeginRequestApplicationResponse : EncodeableSequence {

    #region Private Members

    /// <summary>
    /// Both fields are replaced, not cleared, by init, so references taken before reset keep
    /// pointing at the old objects.
    /// </summary>
    private GenericResult d_result;
    private ApplicationDescription d_AppDescription;

    #endregion Private Members

    #region Constructors

    public BeginRequestApplicationResponse() {
        init();
    }

    public object Clone() {
        return new BeginRequestApplicationResponse();
    }

    public void reset() {
        init();
    }

    #endregion Constructors

    #region Attribute Meta Info

    /// <summary>
    /// Count of entries in ATTRIBUTE_INFO_ARRAY; it must change together with the array, the ID and
    /// index constants and every switch below.
    /// </summary>
    public const int  NUM_ATTRIBUTES = 2;

    public const int  ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;

    /// <summary>
    /// Metadata per attribute, in the same order in which the bulk accessors visit the fields.
    /// </summary>
    public static readonly AttributeInfo[]  ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE1, 0, "result", false),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE2, 0, "AppDescription", false)
    };

    /// <summary>
    /// IDs are the keys callers pass in, and the index constants pick the array slot; each ID
    /// equals its index here, but the switches map one to the other explicitly.
    /// </summary>
    public const int  ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_ID_ATTRIBUTE2 = 1;

    #endregion Attribute Meta Info

    #region Class Info

    public const string  CLASS_NAME = "BeginRequestApplicationResponse";

    /// <summary>
    /// An unknown ID returns null here, whereas AccessAttribute and ManipulateAttribute throw
    /// ArgumentException for the same input.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
        }
        return null;
    }

    
    #endregion Class Info

    #region Accessors

    /// <summary>
    /// Visits result, then AppDescription; every path returns 0, so a failure can only surface as
    /// an exception from the visitor.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(this.d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(this.d_AppDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        
        return 0;
    }

    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(this.d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(this.d_AppDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// The manipulator gets the existing nested objects and must fill them in place, since no
    /// returned value is stored; a field set to null through its property is passed on as null.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        manip.manipulateAttribute(this.d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        manip.manipulateAttribute(this.d_AppDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        
        return 0;
    }

    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                 // Unlike the bulk path, a null member is first replaced by a new default
                 // instance, so the manipulator always receives an object to populate.
                 if (d_result == null) { d_result = new GenericResult(); }
                manip.manipulateAttribute(this.d_result, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                 if (d_AppDescription == null) { d_AppDescription = new ApplicationDescription(); }
                manip.manipulateAttribute(this.d_AppDescription, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    #endregion Accessors

    #region Data Members
    // public attributes

   	public GenericResult result {
   		// The setter accepts null; AccessAttributes then visits null, and ManipulateAttribute
   		// creates a new GenericResult before filling it.
   		get { return d_result; }
   	    set { d_result = value; }
   	}	

   	public ApplicationDescription AppDescription {
   		get { return d_AppDescription; }
   	    set { d_AppDescription = value; }
   	}	
   	
    #endregion Data Members


    // ---------------
    // Helper routines


    public override bool Equals(object o) {
        // Only the argument's type is checked; each non-null field on this side must equal the
        // matching field of rhs, and a null field here is not compared at all.
        if ( o is BeginRequestApplicationResponse ) {
            BeginRequestApplicationResponse rhs = (BeginRequestApplicationResponse) o;
            
            if (null != d_result) {
                if (!this.d_result.Equals(rhs.d_result)) {
                    return false;
                }
            }
            if (null != d_AppDescription) {
                if (!this.d_AppDescription.Equals(rhs.d_AppDescription)) {
                    return false;
                }
            }
            
            return true;
        }
        return false;
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    // helper methods
    private void init() {
        // Called from both the constructor and reset, so reset discards the earlier members
        // instead of editing them.
        d_result = new GenericResult();
        d_AppDescription = new ApplicationDescription();
        
    }

}
}
