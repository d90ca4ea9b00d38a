/*
 * Wraps a single list of BlpAppVersions records as a codec-visible sequence with one attribute.
 * The constructor and reset both call init, which installs a new empty List. The visitor and
 * manipulator methods hand that same list object, with its AttributeInfo, to the framework for
 * reading or filling. Because there is only one attribute, every switch has a single valid ID, 0,
 * and any other ID is rejected.
 */
namespace PrideMex.ApplicationRepository.Schemas {
using System;
using System.Collections;
using Talrotro.Blpapi.Internal;
using Talrotrolp.Bravelor.impl.infr.error;
using Talrotrolp.Bravelor.impl.infr.support;
using Talrotrolp.Bravelor.impl.infr.type;
using Talrotrolp.Bravelor.impl.infr.codec;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using Talrotrolp.Bravelor.impl.infr.codec.visitor;
using System.Xml.Serialization;

/// <summary>
///Inheritance: EncodeableSequence <GetApplicationVersionsResponse>
/// ---Element List---
/// IList `<BlpAppVersions>` ApplicationVersions;
/// </summary>
public class GetApplicationVersionsResponse : EncodeableSequence {

    #region Private Members

    private System.Collections.Generic.IList<BlpAppVersions> d_ApplicationVersions;

    #endregion Private Members

    #region Constructors

    public GetApplicationVersionsResponse() {
        init();
    }

    public object Clone() {
        return new GetApplicationVersionsResponse();
    }

    public void reset() {
        init();
    }

    #endregion Constructors

    #region Attribute Meta Info

    /// <summary>
    /// Must match the single entry in ATTRIBUTE_INFO_ARRAY and the single case in each switch.
    /// </summary>
    public const int  NUM_ATTRIBUTES = 1;

    public const int  ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;

    /// <summary>
    /// The extra BlpAppVersions argument is constructed once at type initialization, which runs
    /// that class's init and creates its own default application and empty list.
    /// </summary>
    public static readonly AttributeInfo[]  ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE1, 0, "ApplicationVersions", false, new BlpAppVersions())
    };

    public const int  ATTRIBUTE_ID_ATTRIBUTE1 = 0;

    #endregion Attribute Meta Info

    #region Class Info

    public const string  CLASS_NAME = "GetApplicationVersionsResponse";

    /// <summary>
    /// ID 0 returns the only entry; any other ID returns null instead of throwing.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
        }
        return null;
    }

    
    #endregion Class Info

    #region Accessors

    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(this.d_ApplicationVersions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        
        return 0;
    }

    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(this.d_ApplicationVersions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// The list is passed by reference and the return value is ignored, so decoded items must be
    /// added to the list object held here.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        manip.manipulateAttribute(this.d_ApplicationVersions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        
        return 0;
    }

    /// <summary>
    /// No null check comes before the call, so a list set to null through the property reaches the
    /// manipulator as null.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                manip.manipulateAttribute(this.d_ApplicationVersions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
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

   	public System.Collections.Generic.IList<BlpAppVersions> ApplicationVersions {
   		get { return d_ApplicationVersions; }
   	    set { d_ApplicationVersions = value; }
   	}	
   	
    #endregion Data Members


    // ---------------
    // Helper routines


    public override bool Equals(object o) {
        if ( o is GetApplicationVersionsResponse ) {
            GetApplicationVersionsResponse rhs = (GetApplicationVersionsResponse) o;
            // List<T>.Equals is reference equality, so only a shared list instance matches; a null
            // list on this side makes this equal to any GetApplicationVersionsResponse.
            if (null != d_ApplicationVersions) {
                if (!this.d_ApplicationVersions.Equals(rhs.d_ApplicationVersions)) {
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
        // Each call replaces the list with a new empty one, leaving lists held by earlier callers
        // untouched.
        d_ApplicationVersions = new System.Collections.Generic.List<BlpAppVersions>();
        
    }

}
}
