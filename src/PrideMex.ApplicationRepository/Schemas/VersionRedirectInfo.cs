/*
 * Holds one redirect entry: four strings named OldVersionPattern, OldVersionRangeBegin,
 * OldVersionRangeEnd and NewVersion, plus a BlpFile, exposed to the codec framework as a
 * five-attribute sequence. init, run by the constructor and by reset, sets the four strings to
 * empty strings and the file to a new BlpFile. Readers pass each field with its AttributeInfo to a
 * visitor. Writers use a manipulator that returns replacement values for the strings and fills the
 * BlpFile in place. GlobalDomainAssemblies keeps a list of these, and unlike the other sequences
 * here, Clone copies field values and GetHashCode is computed from fields.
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
///Inheritance: EncodeableSequence <VersionRedirectInfo>
/// ---Element List---
/// string OldVersionPattern;
/// string OldVersionRangeBegin;
/// string OldVersionRangeEnd;
/// string NewVersion;
/// BlpFile NewVersionFile;
/// </summary>
public class VersionRedirectInfo : EncodeableSequence {

    #region Private Members

    private string d_OldVersionPattern;
    private string d_OldVersionRangeBegin;
    private string d_OldVersionRangeEnd;
    private string d_NewVersion;
    private BlpFile d_NewVersionFile;

    #endregion Private Members

    #region Constructors

    public VersionRedirectInfo() {
        init();
    }

    /// <summary>
    /// MemberwiseClone copies each field's reference, so the clone shares the same string objects
    /// and the same BlpFile instance; changing the file's contents through either object is visible
    /// through both.
    /// </summary>
    public object Clone() {
        return MemberwiseClone();
    }

    /// <summary>
    /// Assigns new values rather than editing existing ones, so a BlpFile obtained earlier from
    /// NewVersionFile keeps its contents and is no longer held here.
    /// </summary>
    public void reset() {
        init();
    }

    #endregion Constructors

    #region Attribute Meta Info

    /// <summary>
    /// Five attributes; this constant, the array, the ID and index constants and all four switches
    /// must stay in step.
    /// </summary>
    public const int  NUM_ATTRIBUTES = 5;

    public const int  ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int  ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int  ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    public const int  ATTRIBUTE_INDEX_ATTRIBUTE5 = 4;

    /// <summary>
    /// The four string attributes pass 4 as the second argument and the BlpFile attribute passes 0,
    /// the value the nested-record attributes in the other sequences also use; no entry carries an
    /// element instance, since none of these fields is a list.
    /// </summary>
    public static readonly AttributeInfo[]  ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE1, 4, "OldVersionPattern", false),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE2, 4, "OldVersionRangeBegin", false),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE3, 4, "OldVersionRangeEnd", false),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE4, 4, "NewVersion", false),
        new AttributeInfo ( ATTRIBUTE_ID_ATTRIBUTE5, 0, "NewVersionFile", false)
    };

    public const int  ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int  ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int  ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int  ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const int  ATTRIBUTE_ID_ATTRIBUTE5 = 4;

    #endregion Attribute Meta Info

    #region Class Info

    public const string  CLASS_NAME = "VersionRedirectInfo";

    /// <summary>
    /// IDs 0 to 4 map one-to-one onto array slots 0 to 4; any other ID, for example 5, returns
    /// null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id) {
        switch(id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            case ATTRIBUTE_ID_ATTRIBUTE3: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
            }
            case ATTRIBUTE_ID_ATTRIBUTE4: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4];
            }
            case ATTRIBUTE_ID_ATTRIBUTE5: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5];
            }
        }
        return null;
    }

    
    #endregion Class Info

    #region Accessors

    /// <summary>
    /// Visits the fields in array order, the four strings first and the file last; the return value
    /// is 0 on every path.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor) {
        visitor.visitAttribute(this.d_OldVersionPattern, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(this.d_OldVersionRangeBegin, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        visitor.visitAttribute(this.d_OldVersionRangeEnd, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        visitor.visitAttribute(this.d_NewVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        visitor.visitAttribute(this.d_NewVersionFile, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
        
        return 0;
    }

    /// <summary>
    /// An ID outside 0 to 4 throws ArgumentException whose message names the bad ID.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(this.d_OldVersionPattern, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(this.d_OldVersionRangeBegin, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE3: {
                visitor.visitAttribute(this.d_OldVersionRangeEnd, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE4: {
                visitor.visitAttribute(this.d_NewVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE5: {
                visitor.visitAttribute(this.d_NewVersionFile, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Strings are immutable, so each string attribute takes the manipulator's return value as its
    /// new content; the BlpFile is passed by reference and filled in place, and its return value is
    /// discarded.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip) {
        this.d_OldVersionPattern = manip.manipulateAttribute(this.d_OldVersionPattern, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        this.d_OldVersionRangeBegin = manip.manipulateAttribute(this.d_OldVersionRangeBegin, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        this.d_OldVersionRangeEnd = manip.manipulateAttribute(this.d_OldVersionRangeEnd, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        this.d_NewVersion = manip.manipulateAttribute(this.d_NewVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
        manip.manipulateAttribute(this.d_NewVersionFile, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
        
        return 0;
    }

    /// <summary>
    /// Single-attribute form of ManipulateAttributes; the ID picks the one field that is written
    /// back or filled.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId) {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                this.d_OldVersionPattern = manip.manipulateAttribute(this.d_OldVersionPattern, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                this.d_OldVersionRangeBegin = manip.manipulateAttribute(this.d_OldVersionRangeBegin, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE3: {
                this.d_OldVersionRangeEnd = manip.manipulateAttribute(this.d_OldVersionRangeEnd, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE4: {
                this.d_NewVersion = manip.manipulateAttribute(this.d_NewVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE5: {
                 // Only the file attribute gets a null guard, since it must be an existing object
                 // to be filled; a null string field is simply replaced by the returned value.
                 if (d_NewVersionFile == null) { d_NewVersionFile = new BlpFile(); }
                manip.manipulateAttribute(this.d_NewVersionFile, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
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
   	public string OldVersionPattern {
   		get { return d_OldVersionPattern; }
   	    set { d_OldVersionPattern = value; }
   	}	

   	public string OldVersionRangeBegin {
   		get { return d_OldVersionRangeBegin; }
   	    set { d_OldVersionRangeBegin = value; }
   	}	

   	public string OldVersionRangeEnd {
   		get { return d_OldVersionRangeEnd; }
   	    set { d_OldVersionRangeEnd = value; }
   	}	

   	public string NewVersion {
   		get { return d_NewVersion; }
   	    set { d_NewVersion = value; }
   	}	

   	/// <summary>
   	/// Setting null is allowed; ManipulateAttribute for ID 4 then creates a new BlpFile, but
   	/// ManipulateAttributes passes the null on.
   	/// </summary>
   	public BlpFile NewVersionFile {
   		get { return d_NewVersionFile; }
   	    set { d_NewVersionFile = value; }
   	}	
   	
    #endregion Data Members


    // ---------------
    // Helper routines


    public override bool Equals(object o) {
        // A null field on this side is not compared, so an instance with all five fields null
        // equals any VersionRedirectInfo; non-null strings are compared with string.Equals, which
        // is ordinal and case-sensitive.
        if ( o is VersionRedirectInfo ) {
            VersionRedirectInfo rhs = (VersionRedirectInfo) o;
            if (null != d_OldVersionPattern) {
                if (!this.d_OldVersionPattern.Equals(rhs.d_OldVersionPattern)) {
                    return false;
                }
            }
            if (null != d_OldVersionRangeBegin) {
                if (!this.d_OldVersionRangeBegin.Equals(rhs.d_OldVersionRangeBegin)) {
                    return false;
                }
            }
            if (null != d_OldVersionRangeEnd) {
                if (!this.d_OldVersionRangeEnd.Equals(rhs.d_OldVersionRangeEnd)) {
                    return false;
                }
            }
            if (null != d_NewVersion) {
                if (!this.d_NewVersion.Equals(rhs.d_NewVersion)) {
                    return false;
                }
            }
            if (null != d_NewVersionFile) {
                if (!this.d_NewVersionFile.Equals(rhs.d_NewVersionFile)) {
                    return false;
                }
            }
            
            return true;
        }
        return false;
    }

    /// <summary>
    /// XORs the hash codes of the four strings, with null contributing 0, and leaves NewVersionFile
    /// out, so objects that differ only in their file hash alike. Equal strings cancel: with
    /// OldVersionPattern and NewVersion both "1.0" and the other two null, the result is 0.
    /// </summary>
    public override int GetHashCode() {
        return (d_OldVersionPattern == null ? 0 : d_OldVersionPattern.GetHashCode())
            ^ (d_OldVersionRangeBegin == null ? 0 : d_OldVersionRangeBegin.GetHashCode())
            ^ (d_OldVersionRangeEnd == null ? 0 : d_OldVersionRangeEnd.GetHashCode())
            ^ (d_NewVersion == null ? 0 : d_NewVersion.GetHashCode());
    }

    // helper methods
    private void init() {
        // Strings start as empty strings, not null, so every string check in Equals takes the
        // comparing branch for a new or reset instance.
        d_OldVersionPattern = "";
        d_OldVersionRangeBegin = "";
        d_OldVersionRangeEnd = "";
        d_NewVersion = "";
        d_NewVersionFile = new BlpFile();
        
    }

}
}
