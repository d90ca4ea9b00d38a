using System;
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

namespace PrideMex.ApplicationRepository.Schemas
{
#pragma warning disable 109

/// <summary>
/// Implements the GatewayCommandRequest protocol.
/// </summary>
public class GatewayCommandRequest : EncodeableSequence, Encodeable, ICloneable
{
    private string    d_command;
    private bool      d_synchronous;
    
    #region Constants

    /// <summary>
    /// NUM_ATTRIBUTES is written by hand, not taken from the array length. Adding or removing an
    /// attribute means updating both, and they must agree: 2 entries here.
    /// </summary>
    public const int NUM_ATTRIBUTES = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    /// <summary>
    /// Each entry's position must match its ATTRIBUTE_INDEX_ constant, because every method reads
    /// this array by index rather than searching it. Here each ID also equals its index, so ID 1
    /// lives in slot 1.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "command", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 0, "synchronous", false)
    };
    /// <summary>
    /// CLASS_NAME is a literal, not nameof, so renaming the class leaves this value unchanged
    /// unless it is edited too.
    /// </summary>
    public const string CLASS_NAME = "GatewayCommandRequest";
    #endregion

    public GatewayCommandRequest()
    {
        // Runs the same initialisation as reset(), so constructing and resetting give identical
        // state.
        init();
    }

    public Object Clone()
    {
        return new GatewayCommandRequest();
    } 

    /// <summary>
    /// Overwrites every field, discarding values set through properties or a manipulator.
    /// </summary>
    public void reset()
    {
        init();
    }


    /// <summary>
    /// Unknown IDs yield null rather than an exception. AccessAttribute and ManipulateAttribute
    /// throw ArgumentException for the same input, so callers of this method must check for null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            default:
                return null;
        }
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        // Attributes are visited in index order, command then synchronous, the same order as
        // ATTRIBUTE_INFO_ARRAY.
        visitor.visitAttribute(d_command, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_synchronous, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        // Always 0. Nothing from the visitor calls is passed back to the caller.
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(d_command, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(d_synchronous, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                // The message carries the rejected id, for example "Invalid attributeid: 5". Any
                // id other than 0 or 1 lands here, negatives included.
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // The (string) cast lets a null result through and stores it, but any other non-string
        // result throws InvalidCastException. d_synchronous is assigned only after this line
        // succeeds.
        d_command = (string) manip.manipulateAttribute(d_command, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_synchronous = manip.manipulateAttribute(d_synchronous, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        // Only the selected field is replaced; the other keeps its current value.
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                d_command = (string) manip.manipulateAttribute(d_command, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                d_synchronous = manip.manipulateAttribute(d_synchronous, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS
    public string    command
    {
        get
        {
            return d_command;
        }
        set
        {
            // No null check. A null set here is stored as is and later handed to visitors and
            // manipulators.
            d_command = value;
        }
    } 

    public bool     synchronous
    {
        get
        {
            return d_synchronous;
        }
        set
        {
            d_synchronous = value;
        }
    } 


    /// <summary>
    /// An o of a derived type passes the is test. A null o fails it and returns false.
    /// </summary>
    public override bool Equals(Object o)
    {
        if(!(o is GatewayCommandRequest))
           return false;
        GatewayCommandRequest that = (GatewayCommandRequest) o;
        // string.Equals(string) is ordinal and case-sensitive, so "App" and "app" are treated as
        // different commands.
        if (null != this.d_command) {
           if(!this.d_command.Equals(that.d_command)) {
              return false;
           }
        }
        // A plain value comparison; true and false never match.
        if (this.d_synchronous != that.d_synchronous) {
              return false;
        }
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    /// <summary>
    /// Strings start as empty rather than null and the flag as false. A fresh instance and one
    /// after reset() therefore hold the same values.
    /// </summary>
    private void init()
    {
        d_command = "";
        d_synchronous = false;
    }

}


/// <summary>
/// Implements the LoadDevAppsRequest protocol.
/// </summary>
public class LoadDevAppsRequest : EncodeableSequence, Encodeable, ICloneable
{
    
    #region Constants

    /// <summary>
    /// With no attributes the array is empty, and no ID matches any attribute.
    /// </summary>
    public const int NUM_ATTRIBUTES = 0;
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
    };
    public const string CLASS_NAME = "LoadDevAppsRequest";
    #endregion

    public LoadDevAppsRequest()
    {
        init();
    }

    public Object Clone()
    {
        return new LoadDevAppsRequest();
    } 

    public void reset()
    {
        init();
    }


    /// <summary>
    /// The switch has no cases, so every id, including 0, returns null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
        }
        return null;
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        // The visitor is never called, so this returns 0 for any argument, null included.
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        // Every id reaches default, so this always throws ArgumentException.
        switch(attributeId) {
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // There is nothing to manipulate. The manipulator is never called and the result is always
        // 0.
        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        // Every id, including 0, throws ArgumentException; no field exists to select.
        switch(attributeId) {
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS

    public override bool Equals(Object o)
    {
        if(!(o is LoadDevAppsRequest))
           return false;
        LoadDevAppsRequest that = (LoadDevAppsRequest) o;
        // With no fields to compare, any two instances of this type are equal.
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    /// <summary>
    /// Empty, so the constructor and reset() leave the instance as it is.
    /// </summary>
    private void init()
    {
    }

}


/// <summary>
/// Implements the SetHitForApplicationRequest protocol.
/// </summary>
public class SetHitForApplicationRequest : EncodeableSequence, Encodeable, ICloneable
{
    private string    d_progId;
    private string    d_version;
    
    #region Constants

    public const int NUM_ATTRIBUTES = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    /// <summary>
    /// progId sits in slot 0 and version in slot 1. The index constants and every switch below
    /// depend on this order.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "progId", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "version", false)
    };
    public const string CLASS_NAME = "SetHitForApplicationRequest";
    #endregion

    public SetHitForApplicationRequest()
    {
        init();
    }

    public Object Clone()
    {
        return new SetHitForApplicationRequest();
    } 

    public void reset()
    {
        init();
    }


    public AttributeInfo LookupAttributeInfo(int id)
    {
        // Only IDs 0 and 1 are known; any other value, negatives included, returns null.
        switch (id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            default:
                return null;
        }
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        visitor.visitAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // A null manipulator result is stored as null. A non-string result throws
        // InvalidCastException, and in that case progId may already have changed.
        d_progId = (string) manip.manipulateAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_version = (string) manip.manipulateAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        // Only the chosen field is replaced. An unknown id throws before the manipulator is
        // called.
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                d_progId = (string) manip.manipulateAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                d_version = (string) manip.manipulateAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS
    public string    progId
    {
        get
        {
            return d_progId;
        }
        set
        {
            d_progId = value;
        }
    } 

    public string    version
    {
        get
        {
            return d_version;
        }
        set
        {
            d_version = value;
        }
    } 


    public override bool Equals(Object o)
    {
        if(!(o is SetHitForApplicationRequest))
           return false;
        SetHitForApplicationRequest that = (SetHitForApplicationRequest) o;
        if (null != this.d_progId) {
           if(!this.d_progId.Equals(that.d_progId)) {
              return false;
           }
        }
        if (null != this.d_version) {
           if(!this.d_version.Equals(that.d_version)) {
              return false;
           }
        }
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    private void init()
    {
        // Both strings start empty rather than null; reset() restores this.
        d_progId = "";
        d_version = "";
    }

}


/// <summary>
/// Implements the ForceCurrentVersionRequest protocol.
/// </summary>
public class ForceCurrentVersionRequest : EncodeableSequence, Encodeable, ICloneable
{
    private string    d_progId;
    private string    d_number;
    
    #region Constants

    public const int NUM_ATTRIBUTES = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    /// <summary>
    /// progId sits in slot 0 and number in slot 1. number is held as a string, not a numeric type.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "progId", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "number", false)
    };
    public const string CLASS_NAME = "ForceCurrentVersionRequest";
    #endregion

    public ForceCurrentVersionRequest()
    {
        init();
    }

    public Object Clone()
    {
        return new ForceCurrentVersionRequest();
    } 

    public void reset()
    {
        init();
    }


    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            default:
                return null;
        }
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        visitor.visitAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_number, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(d_number, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // A failure on the second call leaves progId already replaced while number keeps its old
        // value.
        d_progId = (string) manip.manipulateAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_number = (string) manip.manipulateAttribute(d_number, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                d_progId = (string) manip.manipulateAttribute(d_progId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                d_number = (string) manip.manipulateAttribute(d_number, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS
    public string    progId
    {
        get
        {
            return d_progId;
        }
        set
        {
            d_progId = value;
        }
    } 

    public string    number
    {
        get
        {
            return d_number;
        }
        set
        {
            d_number = value;
        }
    } 


    public override bool Equals(Object o)
    {
        if(!(o is ForceCurrentVersionRequest))
           return false;
        ForceCurrentVersionRequest that = (ForceCurrentVersionRequest) o;
        if (null != this.d_progId) {
           if(!this.d_progId.Equals(that.d_progId)) {
              return false;
           }
        }
        if (null != this.d_number) {
           if(!this.d_number.Equals(that.d_number)) {
              return false;
           }
        }
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    private void init()
    {
        // Both fields start as empty strings, so reading them right after construction never
        // yields null.
        d_progId = "";
        d_number = "";
    }

}


/// <summary>
/// Implements the GetMatchingAppDescriptionRequest protocol.
/// </summary>
public class GetMatchingAppDescriptionRequest : EncodeableSequence, Encodeable, ICloneable
{
    private string    d_assemblyName;
    private string    d_version;
    
    #region Constants

    public const int NUM_ATTRIBUTES = 2;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    /// <summary>
    /// assemblyName sits in slot 0 and version in slot 1; the index constants must follow this
    /// order.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "assemblyName", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "version", false)
    };
    public const string CLASS_NAME = "GetMatchingAppDescriptionRequest";
    #endregion

    public GetMatchingAppDescriptionRequest()
    {
        init();
    }

    public Object Clone()
    {
        return new GetMatchingAppDescriptionRequest();
    } 

    public void reset()
    {
        init();
    }


    /// <summary>
    /// Only IDs 0 and 1 map to entries; every other id returns null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            default:
                return null;
        }
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        visitor.visitAttribute(d_assemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(d_assemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // The casts pass a null result through, so assemblyName or version can become null after
        // manipulation even though init() sets empty strings.
        d_assemblyName = (string) manip.manipulateAttribute(d_assemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_version = (string) manip.manipulateAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);

        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                d_assemblyName = (string) manip.manipulateAttribute(d_assemblyName, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                d_version = (string) manip.manipulateAttribute(d_version, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS
    public string    assemblyName
    {
        get
        {
            return d_assemblyName;
        }
        set
        {
            d_assemblyName = value;
        }
    } 

    public string    version
    {
        get
        {
            return d_version;
        }
        set
        {
            d_version = value;
        }
    } 


    public override bool Equals(Object o)
    {
        if(!(o is GetMatchingAppDescriptionRequest))
           return false;
        GetMatchingAppDescriptionRequest that = (GetMatchingAppDescriptionRequest) o;
        if (null != this.d_assemblyName) {
           if(!this.d_assemblyName.Equals(that.d_assemblyName)) {
              return false;
           }
        }
        if (null != this.d_version) {
           if(!this.d_version.Equals(that.d_version)) {
              return false;
           }
        }
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    private void init()
    {
        // Empty strings, not null, are the starting values for both fields.
        d_assemblyName = "";
        d_version = "";
    }

}


/// <summary>
/// Implements the RefreshMetadataRequest protocol.
/// </summary>
public class RefreshMetadataRequest : EncodeableSequence, Encodeable, ICloneable
{
    
    #region Constants

    /// <summary>
    /// No attributes, so the array is empty and every per-ID lookup falls through.
    /// </summary>
    public const int NUM_ATTRIBUTES = 0;
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
    };
    public const string CLASS_NAME = "RefreshMetadataRequest";
    #endregion

    public RefreshMetadataRequest()
    {
        init();
    }

    public Object Clone()
    {
        return new RefreshMetadataRequest();
    } 

    public void reset()
    {
        init();
    }


    /// <summary>
    /// The switch has no cases; every id returns null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
        }
        return null;
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        // Every id reaches default, so this always throws ArgumentException.
        switch(attributeId) {
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // The manipulator is never called; the result is always 0.
        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        switch(attributeId) {
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS

    public override bool Equals(Object o)
    {
        if(!(o is RefreshMetadataRequest))
           return false;
        RefreshMetadataRequest that = (RefreshMetadataRequest) o;
        // With no fields, any two instances of this type compare equal.
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    private void init()
    {
    }

}


/// <summary>
/// Implements the SetLastAccessDateRequest protocol.
/// </summary>
public class SetLastAccessDateRequest : EncodeableSequence, Encodeable, ICloneable
{
    private string    d_appId;
    private string    d_versionId;
    private double    d_now;
    
    #region Constants

    /// <summary>
    /// Must equal the length of ATTRIBUTE_INFO_ARRAY, which is 3 here. Keep both in step when
    /// attributes change.
    /// </summary>
    public const int NUM_ATTRIBUTES = 3;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
    public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
    public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
    public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
    /// <summary>
    /// appId is in slot 0, versionId in slot 1 and now in slot 2. Reordering entries requires
    /// changing the index constants to match.
    /// </summary>
    public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY = {
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE1, 4, "appId", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE2, 4, "versionId", false),
        new AttributeInfo(ATTRIBUTE_ID_ATTRIBUTE3, 0, "now", false)
    };
    public const string CLASS_NAME = "SetLastAccessDateRequest";
    #endregion

    public SetLastAccessDateRequest()
    {
        init();
    }

    public Object Clone()
    {
        return new SetLastAccessDateRequest();
    } 

    public void reset()
    {
        init();
    }


    /// <summary>
    /// Three IDs, 0 to 2, are known; anything else, including negatives, yields null.
    /// </summary>
    public AttributeInfo LookupAttributeInfo(int id)
    {
        switch (id) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1];
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2];
            }
            case ATTRIBUTE_ID_ATTRIBUTE3: {
                return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3];
            }
            default:
                return null;
        }
    }

    /// <summary>
    /// Provides access to the attributes of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttributes(AttributeVisitor visitor)
    {
        // Visit order is appId, versionId, now, matching the array slots 0, 1 and 2.
        visitor.visitAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        visitor.visitAttribute(d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        visitor.visitAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
        return 0;
    }

    /// <summary>
    /// Provides access to the 'attributeId'th attribute of this instance
    /// using the specified 'visitor'.
    /// </summary>
    public int AccessAttribute(AttributeVisitor visitor, int attributeId)
    {
        // IDs outside 0 to 2 throw before any visitor call is made.
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                visitor.visitAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                visitor.visitAttribute(d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE3: {
                visitor.visitAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    /// <summary>
    /// Allows for manipulating the value of attributes. For each attribute
    /// of this instance, the 'manipulator' will be called to query for
    /// a new value of that attribute.
    /// </summary>
    public int ManipulateAttributes(AttributeManipulator manip)
    {
        // Fields are assigned one after another. If a later manipulator call or cast throws, the
        // earlier fields keep their new values, so the instance is left partly updated.
        d_appId = (string) manip.manipulateAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
        d_versionId = (string) manip.manipulateAttribute(d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
        // The (double) cast unboxes whatever the manipulator returns. A null result throws
        // NullReferenceException. A boxed value of another numeric type, such as an int, throws
        // InvalidCastException rather than being converted.
        d_now = (double) manip.manipulateAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);

        return 0;
    }

    /// <summary>
    /// Allow for manipulating the value of the 'attributeId'th attribute
    /// of this instance. The 'manipulator' will be invoked to query for
    /// a new value of the specified attribute.
    /// </summary>
    public int ManipulateAttribute(AttributeManipulator manip,
                                   int attributeId)
    {
        // Only the selected field changes. For ID 2 the same unboxing rule applies as in
        // ManipulateAttributes, so a null or non-double result throws.
        switch(attributeId) {
            case ATTRIBUTE_ID_ATTRIBUTE1: {
                d_appId = (string) manip.manipulateAttribute(d_appId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE2: {
                d_versionId = (string) manip.manipulateAttribute(d_versionId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                break;
            }
            case ATTRIBUTE_ID_ATTRIBUTE3: {
                d_now = (double) manip.manipulateAttribute(d_now, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                break;
            }
            default:
                throw new ArgumentException("Invalid attributeid: " + attributeId);
        }
        return 0;
    }

    // ACCESSORS
    public string    appId
    {
        get
        {
            return d_appId;
        }
        set
        {
            d_appId = value;
        }
    } 

    public string    versionId
    {
        get
        {
            return d_versionId;
        }
        set
        {
            d_versionId = value;
        }
    } 

    /// <summary>
    /// There is no range check. Any double, including a negative value, NaN or infinity, is stored
    /// as given.
    /// </summary>
    public double     now
    {
        get
        {
            return d_now;
        }
        set
        {
            d_now = value;
        }
    } 


    public override bool Equals(Object o)
    {
        if(!(o is SetLastAccessDateRequest))
           return false;
        SetLastAccessDateRequest that = (SetLastAccessDateRequest) o;
        // Ordinal, case-sensitive comparison, so "A1" and "a1" are different application IDs.
        if (null != this.d_appId) {
           if(!this.d_appId.Equals(that.d_appId)) {
              return false;
           }
        }
        if (null != this.d_versionId) {
           if(!this.d_versionId.Equals(that.d_versionId)) {
              return false;
           }
        }
        // Doubles are compared exactly. Values that differ only by rounding, such as 0.1 + 0.2 and
        // 0.3, do not compare equal.
        if (this.d_now != that.d_now) {
              return false;
        }
        return true;
    }

    public override int GetHashCode()
    {

        // Auto-generated messages don't see a need to override this
        // function, but FxCop demands that they do, so here it is!  It
        // is written so as to pass FxCop.  It does not attempt to be a
        // sensible way to generate a hash-code.
        return base.GetHashCode();
    }

    private void init()
    {
        // appId and versionId start empty and now starts at 0.0 until a setter or manipulator
        // supplies a value.
        d_appId = "";
        d_versionId = "";
        // 0.0 is the only starting value for now; reset() puts it back.
        d_now = 0.0;
    }

}
#pragma warning restore 109 
}
