/*
 * Holds one application version record as twenty-one named fields and exposes them to a generic
 * attribute encoding framework. A static table of AttributeInfo entries describes each field by
 * name and type, and paired index and id constants address it. LookupAttributeInfo, the two Access
 * methods and the two Manipulate methods all follow the same id order through that table: visitors
 * read field values, and manipulators return values that are written back into the fields. init()
 * sets every field to an empty string, zero, false or a new nested object, and both the
 * constructor and reset() go through it. Plain properties give direct read and write access, and
 * Equals and GetHashCode define value comparison.
 */
using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;
using Talrotrolp.Util;

namespace PrideMex.ApplicationRepository.Schemas
{
  /// <summary>
  /// Each field is reached both through a property and through the attribute table. Adding a field
  /// therefore means extending the table, both constant lists, NUM_ATTRIBUTES, every switch, both
  /// bulk methods, init and Equals, all in the same id order.
  /// </summary>
  public class BlpVersion 
      : EncodeableSequence, ICloneable
  {
    // ID of Application to which this version belongs
    private string d_AppId;

    // guid for this version.
    private string d_Id;

    // Version
    private BlpVersionNumber d_Version;

    // MinClientVersion
    private BlpVersionNumber d_MinClientVersion;

    // MaxClientVersion
    private BlpVersionNumber d_MaxClientVersion;

    // Label
    private string d_Label;

    // Comment
    private string d_Comment;

    // Main Assembly
    private string d_MainAssembly;

    // Main Class
    private string d_MainClass;

    // Window Mode
    private string d_WindowMode;

    // flag to indicate session was blacklisted
    private bool d_BlackListFlag;

    // flag to indicate session use fulltrust
    private bool d_FullTrustFlag;

    // Trust Level
    private byte d_TrustLevel;

    //ReleaseType
    private string d_ReleaseType;

    // Schedule
    private Schedule d_Schedule;

    // Metadata
    private BlpFile d_Metadata;

    // Windows Forms Entry Token
    private int d_FormsEntryToken;

    // Windows Presentation Foundation Entry Token
    private int d_WpfEntryToken;

    // Last time index since this application was accessed
    private double d_LastAccessed;

    // flag that indicates that this application is completely installed
    private bool d_Installed;

    // flag that indicates that this application's files on disk have
    // been verified agains the metadata
    private bool d_Verified;

    // managed array for storing all attributes
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY =
    {
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE1, 
          AttributeInfo.STRING, 
          "AppId", 
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE2,
          AttributeInfo.STRING,
          "Id",
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE3, 
          AttributeInfo.SEQUENCE, 
          "Version", 
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE4, 
          AttributeInfo.SEQUENCE, 
          "MinClientVersion", 
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE5, 
          AttributeInfo.SEQUENCE, 
          "MaxClientVersion", 
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE6, 
          AttributeInfo.STRING, 
          "Label", 
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE7, 
          AttributeInfo.STRING, 
          "Comment", 
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE8,
          AttributeInfo.STRING,
          "MainAssembly",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE9,
          AttributeInfo.STRING,
          "MainClass",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE10,
          AttributeInfo.STRING,
          "WindowMode",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE11,
          AttributeInfo.SEQUENCE,
          "BlackListFlag",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE12,
          AttributeInfo.SEQUENCE,
          "FullTrustFlag",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE13,
          AttributeInfo.SEQUENCE,
          "TrustLevel",
          true),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE14,
          AttributeInfo.STRING,
          "ReleaseType",
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE15, 
          AttributeInfo.SEQUENCE, 
          "Schedule", 
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE16, 
          AttributeInfo.SEQUENCE, 
          "Metadata", 
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE17, 
          AttributeInfo.INT4, 
          "FormsEntryToken", 
          false),
      new AttributeInfo(          
          ATTRIBUTE_ID_ATTRIBUTE18, 
          AttributeInfo.INT4, 
          "WpfEntryToken", 
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE19,
          AttributeInfo.SEQUENCE,
          "LastAccessed",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE20,
          AttributeInfo.SEQUENCE,
          "Installed",
          false),
      new AttributeInfo(
          ATTRIBUTE_ID_ATTRIBUTE21,
          AttributeInfo.SEQUENCE,
          "Verified",
          false)
    };

    /// <summary>
    /// Number of attributes in this Object
    /// </summary>
    public const int NUM_ATTRIBUTES = 21;

    // attribute indices in the ATTRIBUTE_INFO_ARRAY
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    /// <summary>
    /// Index constants run from 0 to 20 in step with the entries of ATTRIBUTE_INFO_ARRAY, and
    /// ATTRIBUTE_INDEX_ATTRIBUTEn selects the nth entry. Inserting a table entry without
    /// renumbering these constants would shift every later field onto the wrong AttributeInfo.
    /// </summary>
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE5 = 4;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE6 = 5;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE7 = 6;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE8 = 7;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE9 = 8;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE10 = 9;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE11 = 10;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE12 = 11;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE13 = 12;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE14 = 13;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE15 = 14;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE16 = 15;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE17 = 16;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE18 = 17;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE19 = 18;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE20 = 19;
    /// <summary>
    /// The last index, 20, equals NUM_ATTRIBUTES minus one, which matches the 21 entries of the
    /// table.
    /// </summary>
    public const int ATTRIBUTE_INDEX_ATTRIBUTE21 = 20;

    // attribute ids 
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    /// <summary>
    /// Ids carry the same numbers as the indices, so id 5 picks index 5 (Label). The switches match
    /// on ids and then read the table by index, so the two lists must stay paired entry for entry.
    /// </summary>
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;
    public const int ATTRIBUTE_ID_ATTRIBUTE5 = 4;
    public const int ATTRIBUTE_ID_ATTRIBUTE6 = 5;
    public const int ATTRIBUTE_ID_ATTRIBUTE7 = 6;
    public const int ATTRIBUTE_ID_ATTRIBUTE8 = 7;
    public const int ATTRIBUTE_ID_ATTRIBUTE9 = 8;
    public const int ATTRIBUTE_ID_ATTRIBUTE10 = 9;
    public const int ATTRIBUTE_ID_ATTRIBUTE11 = 10;
    public const int ATTRIBUTE_ID_ATTRIBUTE12 = 11;
    public const int ATTRIBUTE_ID_ATTRIBUTE13 = 12;
    public const int ATTRIBUTE_ID_ATTRIBUTE14 = 13;
    public const int ATTRIBUTE_ID_ATTRIBUTE15 = 14;
    public const int ATTRIBUTE_ID_ATTRIBUTE16 = 15;
    public const int ATTRIBUTE_ID_ATTRIBUTE17 = 16;
    public const int ATTRIBUTE_ID_ATTRIBUTE18 = 17;
    public const int ATTRIBUTE_ID_ATTRIBUTE19 = 18;
    public const int ATTRIBUTE_ID_ATTRIBUTE20 = 19;
    /// <summary>
    /// Id 20 selects Verified. Any id outside 0..20 makes LookupAttributeInfo return null and makes
    /// the single-attribute Access and Manipulate methods throw.
    /// </summary>
    public const int ATTRIBUTE_ID_ATTRIBUTE21 = 20;

    /// <summary>
    /// Name of this class
    /// </summary>
    public const string CLASS_NAME = "BlpVersion";

    /// <summary>
    /// Constructor for BlpVersion sequence.
    /// </summary>
    public BlpVersion() 
    {
      // Fields are filled before first use, so a fresh instance has non-null BlpVersionNumber,
      // Schedule and BlpFile objects and empty rather than null strings.
      init();
    }

    /// <summary>
    /// Create a new object of this type.
    /// </summary>
    /// <returns>
    /// The new object.
    /// </returns>
    public object Clone()
    {       
      // The result comes from the parameterless constructor, so it holds init() defaults, and none
      // of this instance's field values are transferred to it.
      return new BlpVersion();          
    }
    
    /// <summary>
    /// Reset this object.
    /// </summary>
    public void reset() 
    {
      // Reuses init(), so a reset object gets new nested objects. References handed out earlier
      // through Version, Schedule or Metadata keep pointing at the old instances.
      init();
    }

    /// <summary>
    /// Lookup attribute infomation
    /// </summary>
    /// <param name="id">
    /// Attribute id to search.
    /// </param>
    /// <returns>
    /// Attribute infomation for the input id.
    /// </returns>
    public AttributeInfo LookupAttributeInfo(int id)
    {
      // Maps an id to its table entry, with id n returning entry n. For example, id 15 returns the
      // Metadata entry at index 15, and id 12 returns TrustLevel, the only entry whose last
      // constructor argument is true.
      switch (id) {
      case ATTRIBUTE_ID_ATTRIBUTE1: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
      case ATTRIBUTE_ID_ATTRIBUTE2: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
      case ATTRIBUTE_ID_ATTRIBUTE3: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
      case ATTRIBUTE_ID_ATTRIBUTE4: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4];
      case ATTRIBUTE_ID_ATTRIBUTE5: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5];
      case ATTRIBUTE_ID_ATTRIBUTE6: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6];
      case ATTRIBUTE_ID_ATTRIBUTE7: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7];
      case ATTRIBUTE_ID_ATTRIBUTE8: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8];
      case ATTRIBUTE_ID_ATTRIBUTE9: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9];
      case ATTRIBUTE_ID_ATTRIBUTE10: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10];
      case ATTRIBUTE_ID_ATTRIBUTE11: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11];
      case ATTRIBUTE_ID_ATTRIBUTE12: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12];
      case ATTRIBUTE_ID_ATTRIBUTE13: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13];
      case ATTRIBUTE_ID_ATTRIBUTE14: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14];
      case ATTRIBUTE_ID_ATTRIBUTE15: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE15];
      case ATTRIBUTE_ID_ATTRIBUTE16: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE16];
      case ATTRIBUTE_ID_ATTRIBUTE17: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE17];
      case ATTRIBUTE_ID_ATTRIBUTE18: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE18];
      case ATTRIBUTE_ID_ATTRIBUTE19: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE19];
      case ATTRIBUTE_ID_ATTRIBUTE20: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE20];
      case ATTRIBUTE_ID_ATTRIBUTE21: return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE21];
      
      }
      // Reached only when no case matched, such as for a negative id or 21. Callers get null here
      // instead of the ArgumentException that AccessAttribute and ManipulateAttribute throw for
      // the same input.
      return null;
    }

    /// <summary>
    /// Read attribute infomation
    /// </summary>
    /// <param name="visitor">
    /// AttributeVistor for read
    /// </param>
    /// <returns>
    /// status.
    /// </returns>
    public int AccessAttributes(AttributeVisitor visitor)
    {
      // Visits all 21 fields in id order, from AppId to Verified, passing each value together with
      // its table entry. Nested objects are passed as the references held in the fields, which
      // includes null if a setter stored one.
      visitor.visitAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
      visitor.visitAttribute(d_Id, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
      visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
      visitor.visitAttribute(d_MinClientVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
      visitor.visitAttribute(d_MaxClientVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
      visitor.visitAttribute(d_Label, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
      visitor.visitAttribute(d_Comment, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
      visitor.visitAttribute(d_MainAssembly, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
      visitor.visitAttribute(d_MainClass, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
      visitor.visitAttribute(d_WindowMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
      // The bool, byte, int and double fields are passed by value without ref, so nothing the
      // visitor does can change them through this call.
      visitor.visitAttribute(d_BlackListFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
      visitor.visitAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
      visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
      visitor.visitAttribute(d_ReleaseType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
      visitor.visitAttribute(d_Schedule, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE15]);
      visitor.visitAttribute(d_Metadata, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE16]);
      visitor.visitAttribute(d_FormsEntryToken, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE17]);
      visitor.visitAttribute(d_WpfEntryToken, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE18]);
      visitor.visitAttribute(d_LastAccessed, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE19]);
      visitor.visitAttribute(d_Installed, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE20]);
      visitor.visitAttribute(d_Verified, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE21]);
      // Status is a constant 0, and no visitor result is examined.
      return 0;
    }

    /// <summary>
    /// Read an attribute
    /// </summary>
    /// <param name="visitor">
    /// AttributeVistor for Read
    /// </param>
    /// <param name="attributeId">
    /// Attribute id to Read
    /// </param>
    /// <returns>
    /// Status.
    /// </returns>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
      // Dispatches one id to the same visit call that AccessAttributes makes for that field; for
      // example, id 2 visits d_Version with table entry 2.
      switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:
          visitor.visitAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE2:
          visitor.visitAttribute(d_Id, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
          visitor.visitAttribute(d_Version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE4:
          visitor.visitAttribute(d_MinClientVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE5:
          visitor.visitAttribute(d_MaxClientVersion, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE6:
          visitor.visitAttribute(d_Label, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE7:
          visitor.visitAttribute(d_Comment, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE8:
          visitor.visitAttribute(d_MainAssembly, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE9:
          visitor.visitAttribute(d_MainClass, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE10:
          visitor.visitAttribute(d_WindowMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE11:
          visitor.visitAttribute(d_BlackListFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE12:
          visitor.visitAttribute(d_FullTrustFlag, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE13:
          visitor.visitAttribute(d_TrustLevel, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE14:
          visitor.visitAttribute(d_ReleaseType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE15:
          visitor.visitAttribute(d_Schedule, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE15]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE16:
          visitor.visitAttribute(d_Metadata, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE16]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE17:
          visitor.visitAttribute(d_FormsEntryToken, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE17]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE18:
          visitor.visitAttribute(d_WpfEntryToken, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE18]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE19:
          visitor.visitAttribute(d_LastAccessed, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE19]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE20:
          visitor.visitAttribute(d_Installed, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE20]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE21:
          visitor.visitAttribute(d_Verified, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE21]);
          break;
        default:
          // An unknown id fails here with the rejected value in the message, whereas
          // LookupAttributeInfo returns null for the same input.
          throw new ArgumentException("Invalid attributeid: " + attributeId);      
      }
      // Reached only after a matching case, so a return of 0 means exactly one field was visited.
      return 0;
    }
    
    /// <summary>
    /// Manipulate all attributes
    /// </summary>
    /// <param name="manip">
    /// AttributeManipulator for Manipulate
    /// </param>
    /// <returns>
    /// status.
    /// </returns>
    public int ManipulateAttributes(AttributeManipulator manip)
    {           
      // Applies the manipulator to every field in id order and assigns each returned value back,
      // so whatever it returns for a string or scalar becomes the new field value.
      d_AppId = manip.manipulateAttribute(
          d_AppId, 
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
      d_Id = manip.manipulateAttribute(
          d_Id, 
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
      // For Version, MinClientVersion and MaxClientVersion the call result is not stored, so these
      // fields keep the same object reference. Unlike in ManipulateAttribute, no new instance is
      // created here when one of them is null.
      manip.manipulateAttribute(
          d_Version,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
      manip.manipulateAttribute(
          d_MinClientVersion,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
      manip.manipulateAttribute(
          d_MaxClientVersion,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
      d_Label = manip.manipulateAttribute(
          d_Label, 
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
      d_Comment = manip.manipulateAttribute(
          d_Comment, 
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
      d_MainAssembly = manip.manipulateAttribute(
          d_MainAssembly,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
      d_MainClass = manip.manipulateAttribute(
          d_MainClass,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
      d_WindowMode = manip.manipulateAttribute(
          d_WindowMode,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
      // From here the flags, TrustLevel, the tokens and LastAccessed are value types, so the
      // assignment back is the only way a new value reaches them.
      d_BlackListFlag = manip.manipulateAttribute(
          d_BlackListFlag,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
      d_FullTrustFlag = manip.manipulateAttribute(
          d_FullTrustFlag,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
      d_TrustLevel = manip.manipulateAttribute(
          d_TrustLevel,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
      d_ReleaseType = manip.manipulateAttribute(
          d_ReleaseType,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
      // Schedule and Metadata follow the version-number pattern: the existing object is passed,
      // and the result is not stored.
      manip.manipulateAttribute(
          d_Schedule,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE15]);
      manip.manipulateAttribute(
          d_Metadata,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE16]);
      d_FormsEntryToken = manip.manipulateAttribute(
          d_FormsEntryToken,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE17]);
      d_WpfEntryToken = manip.manipulateAttribute(
          d_WpfEntryToken,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE18]);
      d_LastAccessed = manip.manipulateAttribute(
          d_LastAccessed,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE19]);
      d_Installed = manip.manipulateAttribute(
          d_Installed,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE20]);
      d_Verified = manip.manipulateAttribute(
          d_Verified,
          ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE21]);
            
      // Returns 0 regardless of what the manipulator did with the fields.
      return 0;
    }
      
    /// <summary>
    /// Manipulate an attribute
    /// </summary>
    /// <param name="manip">
    /// AttributeManipulator for Manipulate
    /// </param>
    /// <param name="attributeId">
    /// Attribute id to Manipulate
    /// </param>
    /// <returns>
    /// status.
    /// </returns>
    public int ManipulateAttribute(AttributeManipulator manip, int attributeId)
    {
      // Handles one field by id. Results are assigned back for strings and scalars, while nested
      // objects are passed as the instance currently held.
      switch (attributeId) {
        case ATTRIBUTE_ID_ATTRIBUTE1:            
          d_AppId = manip.manipulateAttribute(
              d_AppId,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
          break;
          case ATTRIBUTE_ID_ATTRIBUTE2:
          d_Id = manip.manipulateAttribute(
              d_Id,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE3:
          // Creates an empty BlpVersionNumber when Version was set to null, so the manipulator
          // always receives an object. The same guard appears for ids 3, 4, 14 and 15.
          if (d_Version == null) {
            d_Version = new BlpVersionNumber();
          }
          manip.manipulateAttribute(
              d_Version,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE4:
          if (d_MinClientVersion == null) {
            d_MinClientVersion = new BlpVersionNumber();
          }
          manip.manipulateAttribute(
              d_MinClientVersion,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE5:
          if (d_MaxClientVersion == null) {
            d_MaxClientVersion = new BlpVersionNumber();
          }
          manip.manipulateAttribute(
              d_MaxClientVersion,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE6:
          d_Label = manip.manipulateAttribute(
              d_Label, 
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE7:
          d_Comment = manip.manipulateAttribute(
              d_Comment, 
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE8:
          d_MainAssembly = manip.manipulateAttribute(
              d_MainAssembly,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE9:
          d_MainClass = manip.manipulateAttribute(
              d_MainClass,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE10:
          d_WindowMode = manip.manipulateAttribute(
              d_WindowMode,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE11:
          d_BlackListFlag = manip.manipulateAttribute(
              d_BlackListFlag,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE12:
          d_FullTrustFlag = manip.manipulateAttribute(
              d_FullTrustFlag,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE13:
          d_TrustLevel = manip.manipulateAttribute(
              d_TrustLevel,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE14:
          d_ReleaseType = manip.manipulateAttribute(
              d_ReleaseType,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE15:
          // A Schedule nulled through the property is replaced by a default one before being
          // handed over, and that new object stays in the field afterwards.
          if (d_Schedule == null) {
            d_Schedule = new Schedule();
          }
          manip.manipulateAttribute(
              d_Schedule,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE15]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE16:
          // The same applies to Metadata: a null field gets a new BlpFile that is then kept.
          if (d_Metadata == null) {
            d_Metadata = new BlpFile();
          }
          manip.manipulateAttribute(
              d_Metadata,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE16]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE17:
          d_FormsEntryToken = manip.manipulateAttribute(
              d_FormsEntryToken,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE17]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE18:
          d_WpfEntryToken = manip.manipulateAttribute(
              d_WpfEntryToken,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE18]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE19:
          d_LastAccessed = manip.manipulateAttribute(
              d_LastAccessed,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE19]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE20:
          d_Installed = manip.manipulateAttribute(
              d_Installed,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE20]);
          break;
        case ATTRIBUTE_ID_ATTRIBUTE21:
          d_Verified = manip.manipulateAttribute(
              d_Verified,
              ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE21]);
          break;
        default:
          // Any id outside 0..20 throws before any field is touched.
          throw new ArgumentException("Invalid attributeid: " + attributeId);      
      }
      // Reached only after exactly one field was manipulated.
      return 0;
    }
                
    /// <summary>
    /// Property Getter/Setter
    /// Sets or gets AppId property.
    /// </summary>
    public string AppId 
    {
      get { 
        return d_AppId; 
      }
      set {
        // No check is made on the value, and null is stored as given. A null AppId is then visited
        // as null, and Equals skips the AppId comparison when called on this object.
        d_AppId = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Id property.
    /// </summary>	
    public string Id 
    {
      get { 
        return d_Id; 
      }
      set {
        d_Id = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Version property.
    /// </summary>	
    public BlpVersionNumber Version 
    {
      get { 
        return d_Version; 
      }
      set {
        // Storing null is allowed here. A later ManipulateAttribute with id 2 replaces it with a
        // new BlpVersionNumber, while ManipulateAttributes passes the null on unchanged.
        d_Version = value;
      }
    }
    
    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets MinClientVersion property.
    /// </summary>	
    public BlpVersionNumber MinClientVersion 
    {
      get { 
        return d_MinClientVersion; 
      }
      set {
        d_MinClientVersion = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets MaxClientVersion property.
    /// </summary>	
    public BlpVersionNumber MaxClientVersion 
    {
      get { 
        return d_MaxClientVersion; 
      }
      set {
        d_MaxClientVersion = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Label property.
    /// </summary>	
    public string Label 
    {
      get { 
        return d_Label; 
      }
      set {
        d_Label = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Comment property.
    /// </summary>	
    public string Comment
    {
      get
      {
        return d_Comment;
      }
      set
      {
        d_Comment = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets MainAssembly property.
    /// </summary>	
    public string MainAssembly
    {
      // Like every string property, this one accepts null and keeps no link to the other fields.
      get { return d_MainAssembly; }
      set { d_MainAssembly = value; }
    }

    /// <summary>
    /// Property Getter/Setter
    /// Sets or gets MainClass property.
    /// </summary>
    public string MainClass
    {
      get { return d_MainClass; }
      set { d_MainClass = value; }
    }

    /// <summary>
    /// Property Getter/Setter
    /// Sets or gets WindowMode property.
    /// </summary>
    public string WindowMode
    {
      get { return d_WindowMode; }
      set { d_WindowMode = value; }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets BlackListFlag property.
    /// </summary>	
    public bool BlackListFlag 
    {
      get { 
        return d_BlackListFlag; 
      }
      set {
        d_BlackListFlag = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets FullTrustFlag property.
    /// </summary>	
    public bool FullTrustFlag 
    {
      get { 
        return d_FullTrustFlag; 
      }
      set {
        d_FullTrustFlag = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets the optional trust level.
    /// </summary>	
    public byte TrustLevel
    {
      get {
        return d_TrustLevel;
      }
      set {
        // Any byte from 0 through 255 is kept, and init() sets 0. GetHashCode adds this value
        // directly.
        d_TrustLevel = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Set [optional] release type
    /// </summary>	
    public string ReleaseType
    {
      get {
        return d_ReleaseType;
      }
      set {
        d_ReleaseType = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Schedule property.
    /// </summary>	
    public Schedule Schedule 
    {
      get { 
        return d_Schedule; 
      }
      set {
        // The getter returns the held reference itself, so changes made to the returned Schedule
        // alter this object's state and its Equals result.
        d_Schedule = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Metadata property.
    /// </summary>	
    public BlpFile Metadata
    {
      get {
        return d_Metadata;
      }
      set {
        // Metadata behaves the same way: edits through the returned BlpFile affect this record
        // directly.
        d_Metadata = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets the window forms start entry point.
    /// </summary>	
    public int FormsEntryToken 
    {
      get { 
        return d_FormsEntryToken; 
      }
      set {
        // Token values are stored and compared as plain ints, with 0 as the init() default. Both
        // tokens feed GetHashCode unchanged.
        d_FormsEntryToken = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets the windows presentation foundation start entry point.
    /// </summary>	
    public int WpfEntryToken 
    {
      get { 
        return d_WpfEntryToken; 
      }
      set {
        d_WpfEntryToken = value;
      }
    }

    /// <summary>
    /// Property Getter/Setter
    /// Sets or gets LastAccessed property.
    /// </summary>
    public double LastAccessed
    {
      get {
        return d_LastAccessed;
      }
      set {                
        // Stored with no range check, and Equals compares it with exact inequality.
        d_LastAccessed = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Installed property.
    /// </summary>	
    public bool Installed 
    {
      get { 
        return d_Installed; 
      }
      set {
        // Installed is only a stored flag; nothing in this class sets it apart from init(), the
        // setter and the manipulator methods.
        d_Installed = value;
      }
    }

    /// <summary>	
    /// Property Getter/Setter
    /// Sets or gets Verified property.
    /// </summary>	
    public bool Verified 
    {
      get { 
        return d_Verified; 
      }
      set {
        d_Verified = value;
      }
    }

    /// <summary>
    /// Equality comparison.
    /// </summary>
    /// <param name="o">
    /// Object to be compared with.
    /// </param>
    /// <returns>
    /// True if two objects are equal.
    /// </returns>
    public override bool Equals(object o)
    {
      // Anything that is not a BlpVersion, including null, yields false at once.
      if (!(o is BlpVersion)) { 
        return false; 
      }
      BlpVersion lhs = (BlpVersion) o;     
      // Each reference field is compared only when this object's value is non-null, and a null
      // here passes the check whatever the other object holds. For example, with d_AppId null and
      // the argument's AppId set to "x", this step does not return false.
      if ((d_AppId != null) && !d_AppId.Equals(lhs.d_AppId)) {
        return false;
      }
      if ((d_Id != null) && !d_Id.Equals(lhs.d_Id)) {
        return false;
      }
      // Nested objects delegate to their own Equals, so Version equality is whatever
      // BlpVersionNumber.Equals decides.
      if ((d_Version != null) && !d_Version.Equals(lhs.d_Version)) {
        return false;
      }
      if ((d_MinClientVersion != null) && !d_MinClientVersion.Equals(lhs.d_MinClientVersion)) {
        return false;
      }
      if ((d_MaxClientVersion != null) && !d_MaxClientVersion.Equals(lhs.d_MaxClientVersion)) {
        return false;
      }
      if ((d_Label != null) && !d_Label.Equals(lhs.d_Label)) {
        return false;
      }
      if ((d_Comment != null) && !d_Comment.Equals(lhs.d_Comment))
      {
        return false;
      }
      if ((d_MainAssembly != null) && !d_MainAssembly.Equals(lhs.d_MainAssembly)) {
        return false;
      }
      if ((d_MainClass != null) && !d_MainClass.Equals(lhs.d_MainClass)) {
        return false;
      }
      if ((d_WindowMode != null) && !d_WindowMode.Equals(lhs.d_WindowMode)) {
        return false;
      }
      // From here on, the bool, byte and int fields are compared directly on both sides, with no
      // null handling.
      if (d_BlackListFlag != lhs.d_BlackListFlag) {
        return false;
      }
      if (d_FullTrustFlag != lhs.d_FullTrustFlag) {
        return false;
      }
      if (d_TrustLevel != lhs.d_TrustLevel) {
        return false;
      }
      if ((d_ReleaseType != null) && !d_ReleaseType.Equals(lhs.d_ReleaseType)) {
        return false;
      }
      if ((d_Schedule != null) && !d_Schedule.Equals(lhs.d_Schedule)) {
        return false;
      }
      if ((d_Metadata != null) && !d_Metadata.Equals(lhs.d_Metadata)) {
        return false;
      }        
      if (d_FormsEntryToken != lhs.d_FormsEntryToken) {
        return false;
      }
      if (d_WpfEntryToken!= lhs.d_WpfEntryToken) {
        return false;
      }
      // An exact double comparison, so 1.0 and 1.0000001 count as different access times.
      if (d_LastAccessed != lhs.d_LastAccessed) {
        return false;
      }
      if (d_Installed != lhs.d_Installed) {
        return false;
      }
      if (d_Verified != lhs.d_Verified) {
        return false;
      }

      // Reached only when no field check found a difference.
      return true;
    }

    /// <summary>
    /// Mixes only AppId, Id, the four flags, TrustLevel and the two tokens with the multiply-by-31
    /// scheme. Version numbers, Label, Comment, MainAssembly, MainClass, WindowMode, ReleaseType,
    /// Schedule, Metadata and LastAccessed are left out, so records that differ only in those
    /// fields get the same hash.
    /// </summary>
    public override int GetHashCode() 
    {
      // unchecked lets the repeated multiplication wrap around instead of throwing when the build
      // enables overflow checking.
      unchecked {
        int hash = 17;
        // When AppId and Id are null, each adds 0: 17*31 gives 527, and then 527*31 gives 16337
        // before the flags are folded in.
        hash = hash * 31 + (d_AppId == null ? 0 : d_AppId.GetHashCode());
        hash = hash * 31 + (d_Id == null ? 0 : d_Id.GetHashCode());
        // bool.GetHashCode gives 1 for true and 0 for false, so each flag adds its truth value
        // after the multiply.
        hash = hash * 31 + d_BlackListFlag.GetHashCode();
        hash = hash * 31 + d_FullTrustFlag.GetHashCode();
        // The byte widens to int and is added as its numeric value, 0 to 255, and the two tokens
        // below are added as they are.
        hash = hash * 31 + d_TrustLevel;
        hash = hash * 31 + d_FormsEntryToken;
        hash = hash * 31 + d_WpfEntryToken;
        hash = hash * 31 + d_Installed.GetHashCode();
        hash = hash * 31 + d_Verified.GetHashCode();
        return hash;
      }
    }
    
    /// <summary>
    /// Sets the state that the constructor and reset() share: empty strings, zero numbers, false
    /// flags and newly built nested objects.
    /// </summary>
    private void init()
    {
      // Strings start empty rather than null, so on a default instance Equals compares them
      // against the other object instead of skipping the check.
      d_AppId = ""; 
      d_Id = "";
      // Each run allocates new nested objects, so straight after init no two instances share a
      // Version, MinClientVersion, MaxClientVersion, Schedule or Metadata object.
      d_Version = new BlpVersionNumber();
      d_MinClientVersion = new BlpVersionNumber();
      d_MaxClientVersion = new BlpVersionNumber();
      d_Label = "";
      d_Comment = "";
      d_MainAssembly = "";
      d_MainClass = "";
      d_WindowMode = "";
      // Flags and numbers are set explicitly even though the C# field defaults already match,
      // because reset() also runs on objects whose fields have since changed.
      d_BlackListFlag = false;
      d_FullTrustFlag = false;
      d_TrustLevel = 0;
      d_ReleaseType = "";
      d_Schedule = new Schedule();
      d_Metadata = new BlpFile();
      d_FormsEntryToken = 0;
      d_WpfEntryToken = 0;
      d_LastAccessed = 0.0;
      d_Installed = false;
      d_Verified = false;
    }
  }
}
