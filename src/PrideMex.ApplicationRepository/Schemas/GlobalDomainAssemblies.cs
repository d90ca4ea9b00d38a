/*
 * Carries two lists, version redirect rules and file entries, as a codec-visible sequence. init,
 * run by the constructor and by reset, gives each field a new empty List. The visitor and
 * manipulator methods pass those list objects to the framework together with their AttributeInfo,
 * in the order Redirects then Files. Each list attribute's metadata carries an instance of its
 * item type. Attribute IDs 0 and 1 equal their array indices; lookup by an unknown ID returns
 * null, while the Access and Manipulate methods throw.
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
///Inheritance: EncodeableSequence <GlobalDomainAssemblies>
/// ---Element List---
/// IList `<VersionRedirectInfo>` Redirects;
/// IList `<BlpFile>` Files;
/// </summary>
public class GlobalDomainAssemblies : EncodeableSequence {

    #region Private Members

    /// <summary>
    /// Both fields are typed as IList, so callers may assign any implementation, or null, through
    /// the properties; init always restores a List.
    /// </summary>
    private System.Collections.Generic.IList<VersionRedirectInfo> d_Redirects;
    private System.Collections.Generic.IList<BlpFile> d_Files;

    #endregion Private Members

    #region Constructors

    public GlobalDomainAssemblies() {
        init();
    }

    public object Clone() {
        return new GlobalDomainAssemblies();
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
    /// The VersionRedirectInfo and BlpFile instances here are built once, when the type is first
    /// initialized, and shared across all GlobalDomainAssemblies objects.
    /// </summary>
    public static readonly AttributeInfo[]  ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE1, 0, "Redirects", false, new VersionRedirectInfo()),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE2, 0, "Files", false, new BlpFile())
    };

    public const int  ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_ID_ATTRIBUTE2 = 1;

    #endregion Attribute Meta Info

    #region Class Info

    public const string  CLASS_NAME = "GlobalDomainAssemblies";

    /// <summary>
    /// IDs 0 and 1 return their matching entries; any other ID, such as 2, returns null.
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

    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(this.d_Redirects, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(this.d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        
        return 0;
    }

    /// <summary>
    /// An ID outside 0 and 1 throws ArgumentException whose message names the bad ID.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(this.d_Redirects, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(this.d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// The manipulator's return value is not stored for either list, so items must be added to the
    /// list objects passed in.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        manip.manipulateAttribute(this.d_Redirects, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        manip.manipulateAttribute(this.d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        
        return 0;
    }

    /// <summary>
    /// Neither case creates a list when the field is null, so the manipulator receives whatever the
    /// property last set.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                manip.manipulateAttribute(this.d_Redirects, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                manip.manipulateAttribute(this.d_Files, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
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

   	public System.Collections.Generic.IList<VersionRedirectInfo> Redirects {
   		get { return d_Redirects; }
   	    set { d_Redirects = value; }
   	}	

   	public System.Collections.Generic.IList<BlpFile> Files {
   		get { return d_Files; }
   	    set { d_Files = value; }
   	}	
   	
    #endregion Data Members


    // ---------------
    // Helper routines


    public override bool Equals(object o) {
        // An argument of any other type returns false at once. Lists are compared with
        // List.Equals, which is reference identity, so equal contents in separate lists do not
        // count as equal; a null list on this side skips its check.
        if ( o is GlobalDomainAssemblies ) {
            GlobalDomainAssemblies rhs = (GlobalDomainAssemblies) o;
            if (null != d_Redirects) {
                if (!this.d_Redirects.Equals(rhs.d_Redirects)) {
                    return false;
                }
            }
            if (null != d_Files) {
                if (!this.d_Files.Equals(rhs.d_Files)) {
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
        // New empty lists on every call, so reset detaches, rather than clears, any lists already
        // handed out through the properties.
        d_Redirects = new System.Collections.Generic.List<VersionRedirectInfo>();
        d_Files = new System.Collections.Generic.List<BlpFile>();
        
    }

}
}
