/*
 * Pairs one application record with a list of its versions and exposes both to the codec framework
 * through attribute metadata and visitor and manipulator callbacks. init, run by the constructor
 * and by reset, sets a default application and a new empty List, so neither field starts out null.
 * Readers use AccessAttributes or AccessAttribute to pass each field and its AttributeInfo to a
 * visitor. Writers use the Manipulate methods, which pass the same objects to be filled in place.
 * GetApplicationVersionsResponse holds a list of these records.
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
///Inheritance: EncodeableSequence <BlpAppVersions>
/// ---Element List---
/// BlpApplication Application;
/// IList `<BlpVersion>` Versions;
/// </summary>
public class BlpAppVersions : EncodeableSequence {

    #region Private Members

    private BlpApplication d_Application;
    /// <summary>
    /// Typed as the IList interface, so the Versions setter accepts any IList implementation, and
    /// also null.
    /// </summary>
    private System.Collections.Generic.IList<BlpVersion> d_Versions;

    #endregion Private Members

    #region Constructors

    public BlpAppVersions() {
        init();
    }

    public object Clone() {
        return new BlpAppVersions();
    }

    public void reset() {
        init();
    }

    #endregion Constructors

    #region Attribute Meta Info

    public const int  NUM_ATTRIBUTES = 2;

    public const int  ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;

    /// <summary>
    /// Only the list-valued Versions entry carries an extra BlpVersion instance, built once when
    /// the type is first initialized and shared by every BlpAppVersions.
    /// </summary>
    public static readonly AttributeInfo[]  ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE1, 0, "Application", false),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE2, 0, "Versions", false, new BlpVersion())
    };

    public const int  ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_ID_ATTRIBUTE2 = 1;

    #endregion Attribute Meta Info

    #region Class Info

    public const string  CLASS_NAME = "BlpAppVersions";

    /// <summary>
    /// Returns null for any ID other than 0 or 1, while the Access and Manipulate methods throw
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
    /// Visits Application first, then the versions list as one attribute; the return value is 0 on
    /// every path.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(this.d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(this.d_Versions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        
        return 0;
    }

    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(this.d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(this.d_Versions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Both members are passed by reference and no result is stored back, so the manipulator must
    /// fill the existing application object and add items to the existing list.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        manip.manipulateAttribute(this.d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        manip.manipulateAttribute(this.d_Versions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        
        return 0;
    }

    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                 // Only the application member is recreated when null; the versions list is passed
                 // as it is, so after Versions = null the manipulator receives null.
                 if (d_Application == null) { d_Application = new BlpApplication(); }
                manip.manipulateAttribute(this.d_Application, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                manip.manipulateAttribute(this.d_Versions, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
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

   	public BlpApplication Application {
   		get { return d_Application; }
   	    set { d_Application = value; }
   	}	

   	public System.Collections.Generic.IList<BlpVersion> Versions {
   		get { return d_Versions; }
   	    set { d_Versions = value; }
   	}	
   	
    #endregion Data Members


    // ---------------
    // Helper routines


    public override bool Equals(object o) {
        // For a non-null list, List.Equals is the default reference comparison, so two records
        // whose separate lists hold the same versions compare unequal; a null field on this side
        // skips that field's check.
        if ( o is BlpAppVersions ) {
            BlpAppVersions rhs = (BlpAppVersions) o;
            
            if (null != d_Application) {
                if (!this.d_Application.Equals(rhs.d_Application)) {
                    return false;
                }
            }
            if (null != d_Versions) {
                if (!this.d_Versions.Equals(rhs.d_Versions)) {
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
        d_Application = new BlpApplication();
        // A new empty List on each call, so reset drops the previous list object rather than
        // clearing it.
        d_Versions = new System.Collections.Generic.List<BlpVersion>();
        
    }

}
}
