/*
 * Defines three record types: an application record, a four-part version number and a schedule.
 * Each keeps its values in private fields and exposes them two ways: through plain properties, and
 * through the codec's visitor and manipulator hooks. Every class pairs each field with an entry in
 * a static AttributeInfo array, and an attribute's id and its array index are the same number, so
 * each switch maps id n to slot n. Readers go through AccessAttributes or AccessAttribute, which
 * pass each field value with its metadata to an AttributeVisitor. Writers go through
 * ManipulateAttributes or ManipulateAttribute, which store whatever the AttributeManipulator
 * returns back into the field. The constructor and reset both run init, so a new or reset object
 * starts with empty strings, zero numbers and false flags rather than nulls.
 */
using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

using System;

namespace PrideMex.ApplicationRepository {
    namespace Schemas {

        using Talrotrolp.Bravelor.impl.infr.codec.encodeable;

        using Microsoft.Win32;

        using System;

        //================================================================================
        //CLASS BlpApplication

        public class BlpApplication : EncodeableSequence, Encodeable, ICloneable {

            /// <summary>
            /// Count of attributes this class exposes; it matches the 14 entries of
            /// ATTRIBUTE_INFO_ARRAY and the 14 fields walked by AccessAttributes and
            /// ManipulateAttributes. Adding a field means raising this count and adding index and
            /// id constants, an array entry, a case in each of the three switches, a block in
            /// Equals and a line in init.
            /// </summary>
            public const int NUM_ATTRIBUTES = 14;
            /// <summary>
            /// Positions in ATTRIBUTE_INFO_ARRAY, one per field, numbered 0 to 13 in the same order
            /// in which the visitor and manipulator methods walk the fields.
            /// </summary>
            public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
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

            /// <summary>
            /// Ids that callers pass to LookupAttributeInfo, AccessAttribute and
            /// ManipulateAttribute. Each id has the same value as its index, but the two sets stay
            /// separate: the switches match on ids and then read the array by index. Ids must stay
            /// distinct, because duplicate case labels do not compile.
            /// </summary>
            public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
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

            /// <summary>
            /// Metadata for each field, stored in index order. Each entry passes the attribute id,
            /// a numeric code, the field's name and false to the AttributeInfo constructor.
            /// readonly fixes only the array reference, not its slots, and the same entries are
            /// shared by every instance and returned by LookupAttributeInfo.
            /// </summary>
            public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY 
            = { new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE1,
                                    4,
                                    "AppId",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE2,
                                    4,
                                    "Name",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE3,
                                    4,
                                    "Mnemonic",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE4,
                                    0,
                                    "AutoUpdate",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE5,
                                    4,
                                    "ProgId",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE6,
                                    4,
                                    "Description",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE7,
                                    4,
                                    "Owner",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE8,
                                    4,
                                    "DistributionType",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE9,
                                    4,
                                    "AppType",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE10,
                                    4,
                                    "AssociatedTask",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE11,
                                    4,
                                    "AppLaunchMode",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE12,
                                    4,
                                    "ProcessMode",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE13,
                                    0,
                                    "LastAccessDate",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE14,
                                    0,
                                    "LastEntryDate",
                                    false)};

            /// <summary>
            /// Spelled the same as the class; renaming the class does not change this string.
            /// </summary>
            public const string CLASS_NAME = "BlpApplication";

            /// <summary>
            /// Runs init so that every string field starts as an empty string instead of the C#
            /// default of null. A new object therefore shows no null through the getters, Equals or
            /// the visitor.
            /// </summary>
            public BlpApplication() {
                init();
            }

            /// <summary>
            /// Shallow copy through MemberwiseClone: the bool and doubles are copied, and the
            /// string fields share the same string references. Strings are immutable and the
            /// setters replace references, so setting a property on the clone leaves the original
            /// as it was.
            /// </summary>
            public Object Clone() {
                return MemberwiseClone();
            }

            /// <summary>
            /// Rerunning init overwrites every field, including values stored earlier by a setter
            /// or a manipulator.
            /// </summary>
            public void reset() {
                init();
            }
        
            /// <summary>
            /// Maps an attribute id to its shared metadata entry. An unknown id, such as -1 or 14,
            /// does not throw here; it falls out of the switch and yields null, so callers must
            /// check the result. AccessAttribute and ManipulateAttribute throw instead.
            /// </summary>
            public AttributeInfo LookupAttributeInfo(int id) {
                switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]; 
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]; 
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]; 
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]; 
                case ATTRIBUTE_ID_ATTRIBUTE5:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]; 
                case ATTRIBUTE_ID_ATTRIBUTE6:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]; 
                case ATTRIBUTE_ID_ATTRIBUTE7:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]; 
                case ATTRIBUTE_ID_ATTRIBUTE8:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]; 
                case ATTRIBUTE_ID_ATTRIBUTE9:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]; 
                case ATTRIBUTE_ID_ATTRIBUTE10:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]; 
                case ATTRIBUTE_ID_ATTRIBUTE11:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]; 
                case ATTRIBUTE_ID_ATTRIBUTE12:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]; 
                case ATTRIBUTE_ID_ATTRIBUTE13:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]; 
                case ATTRIBUTE_ID_ATTRIBUTE14:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]; 
                }
                // Reached for any id outside 0 to 13.
                return null;
            }

            /// <summary>
            /// Passes every field to the visitor in index order, 0 to 13, each paired with its
            /// metadata entry. Values are passed by value, so the visitor cannot replace a field.
            /// The method returns 0 when it finishes, and an exception from the visitor stops the
            /// walk partway.
            /// </summary>
            public int AccessAttributes(AttributeVisitor visitor) {
                visitor.visitAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                visitor.visitAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                visitor.visitAttribute(d_Mnemonic, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                visitor.visitAttribute(d_AutoUpdate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                visitor.visitAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                visitor.visitAttribute(d_Description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
                visitor.visitAttribute(d_Owner, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
                visitor.visitAttribute(d_DistributionType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
                visitor.visitAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
                visitor.visitAttribute(d_AssociatedTask, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
                visitor.visitAttribute(d_AppLaunchMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
                visitor.visitAttribute(d_ProcessMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
                visitor.visitAttribute(d_LastAccessDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
                visitor.visitAttribute(d_LastEntryDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
                return 0;
            }
            
            /// <summary>
            /// Visits one field chosen by id, using the same pairing of field and metadata as
            /// AccessAttributes, and returns 0 on success.
            /// </summary>
            public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
                switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                        visitor.visitAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                        visitor.visitAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                        visitor.visitAttribute(d_Mnemonic, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE4:
                        visitor.visitAttribute(d_AutoUpdate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE5:
                        visitor.visitAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE6:
                        visitor.visitAttribute(d_Description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE7:
                        visitor.visitAttribute(d_Owner, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE8:
                        visitor.visitAttribute(d_DistributionType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE9:
                        visitor.visitAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE10:
                        visitor.visitAttribute(d_AssociatedTask, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE11:
                        visitor.visitAttribute(d_AppLaunchMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE12:
                        visitor.visitAttribute(d_ProcessMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE13:
                        visitor.visitAttribute(d_LastAccessDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE14:
                        visitor.visitAttribute(d_LastEntryDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
                        break;
                // An id outside 0 to 13 reaches here without calling the visitor. For example, 20
                // throws ArgumentException with the message "Invalid attributeid: 20".
                default:
                        throw new ArgumentException("Invalid attributeid: " + attributeId);
                }
                return 0;
            }
            
            /// <summary>
            /// Passes each field with its metadata to the manipulator and stores the returned value
            /// back, in the same index order as AccessAttributes. The manipulator decides each new
            /// value: returning the input leaves a field unchanged. A null returned for a string
            /// field is stored as null, which replaces the empty default set by init. Fields
            /// updated before an exception keep their new values.
            /// </summary>
            public int ManipulateAttributes(AttributeManipulator manip) {
                // Each manipulateAttribute call is resolved against the field's own type (string,
                // bool or double), and its result is assigned straight back to that field.
                d_AppId = manip.manipulateAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                d_Name = manip.manipulateAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                d_Mnemonic = manip.manipulateAttribute(d_Mnemonic, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                d_AutoUpdate = manip.manipulateAttribute(d_AutoUpdate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                d_ProgId = manip.manipulateAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                d_Description = manip.manipulateAttribute(d_Description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
                d_Owner = manip.manipulateAttribute(d_Owner, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
                d_DistributionType = manip.manipulateAttribute(d_DistributionType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
                d_AppType = manip.manipulateAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
                d_AssociatedTask = manip.manipulateAttribute(d_AssociatedTask, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
                d_AppLaunchMode = manip.manipulateAttribute(d_AppLaunchMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
                d_ProcessMode = manip.manipulateAttribute(d_ProcessMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
                d_LastAccessDate = manip.manipulateAttribute(d_LastAccessDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
                d_LastEntryDate = manip.manipulateAttribute(d_LastEntryDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
                return 0;
            }

            /// <summary>
            /// Updates only the field chosen by id with the manipulator's return value and leaves
            /// the others untouched. The method returns 0.
            /// </summary>
            public int ManipulateAttribute(AttributeManipulator manip,
                                           int attributeId) {
                switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    d_AppId = manip.manipulateAttribute(d_AppId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    d_Name = manip.manipulateAttribute(d_Name, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    d_Mnemonic = manip.manipulateAttribute(d_Mnemonic, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    d_AutoUpdate = manip.manipulateAttribute(d_AutoUpdate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE5:
                    d_ProgId = manip.manipulateAttribute(d_ProgId, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE5]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE6:
                    d_Description = manip.manipulateAttribute(d_Description, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE6]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE7:
                    d_Owner = manip.manipulateAttribute(d_Owner, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE7]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE8:
                    d_DistributionType = manip.manipulateAttribute(d_DistributionType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE8]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE9:
                    d_AppType = manip.manipulateAttribute(d_AppType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE9]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE10:
                    d_AssociatedTask = manip.manipulateAttribute(d_AssociatedTask, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE10]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE11:
                    d_AppLaunchMode = manip.manipulateAttribute(d_AppLaunchMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE11]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE12:
                    d_ProcessMode = manip.manipulateAttribute(d_ProcessMode, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE12]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE13:
                    d_LastAccessDate = manip.manipulateAttribute(d_LastAccessDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE13]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE14:
                    d_LastEntryDate = manip.manipulateAttribute(d_LastEntryDate, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE14]);
                    break;
                // An unknown id throws here before the manipulator is called, so no field changes.
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
                }

                return 0;
            }

            /// <summary>
            /// The accessors read and write the private fields directly, with no checks. Setting
            /// null is accepted and later changes how Equals treats that field.
            /// </summary>
            public String AppId {
                get {
                    return d_AppId;
                }
                set {
                    d_AppId = value;
                }
            }

            public String Name {
                get {
                    return d_Name;
                }
                set {
                    d_Name = value;
                }
            }

            public String Mnemonic {
                get {
                    return d_Mnemonic;
                }
                set {
                    d_Mnemonic = value;
                }
            }

            /// <summary>
            /// The only bool attribute; init sets it to false and Equals compares it by value.
            /// </summary>
            public bool AutoUpdate {
                get {
                    return d_AutoUpdate;
                }
                set {
                    d_AutoUpdate = value;
                }
            }

            public String ProgId {
                get {
                    return d_ProgId;
                }
                set {
                    d_ProgId = value;
                }
            }

            public String Description {
                get {
                    return d_Description;
                }
                set {
                    d_Description = value;
                }
            }

            public String Owner {
                get {
                    return d_Owner;
                }
                set {
                    d_Owner = value;
                }
            }

            public String DistributionType {
                get {
                    return d_DistributionType;
                }
                set {
                    d_DistributionType = value;
                }
            }

            public String AppType {
                get {
                    return d_AppType;
                }
                set {
                    d_AppType = value;
                }
            }

            public String AssociatedTask {
                get {
                    return d_AssociatedTask;
                }
                set {
                    d_AssociatedTask = value;
                }
            }

            public String AppLaunchMode {
                get {
                    return d_AppLaunchMode;
                }
                set {
                    d_AppLaunchMode = value;
                }
            }

            public String ProcessMode {
                get {
                    return d_ProcessMode;
                }
                set {
                    d_ProcessMode = value;
                }
            }

            /// <summary>
            /// Stored and compared as a raw double; nothing in this class converts it to or from a
            /// date type.
            /// </summary>
            public double LastAccessDate {
                get {
                    return d_LastAccessDate;
                }
                set {
                    d_LastAccessDate = value;
                }
            }

            /// <summary>
            /// Same treatment as LastAccessDate: a plain double that starts at 0 after init.
            /// </summary>
            public double LastEntryDate {
                get {
                    return d_LastEntryDate;
                }
                set {
                    d_LastEntryDate = value;
                }
            }

            /**
            * Return true if the fields in this object are equal to the fields in the specified
            * object; return false otherwise.
            */
            public override bool Equals(Object o) {
                // Only a BlpApplication or a subclass can be equal; null and any other type fall
                // through to false. Fields are tested in declaration order, and the first mismatch
                // returns false at once.
                if(o is BlpApplication) {
                    BlpApplication x = (BlpApplication)o;
                    {
                        // String fields are compared with String.Equals, which is ordinal and
                        // case-sensitive, only when this object's value is non-null; if this side
                        // holds null, the field is not compared. For example, AppId "a" against
                        // "A" returns false.
                        if(d_AppId != null && !d_AppId.Equals(x.d_AppId)) {
                            return false;
                        }
                    }
                    {
                        if(d_Name != null && !d_Name.Equals(x.d_Name)) {
                            return false;
                        }
                    }
                    {
                        if(d_Mnemonic != null && !d_Mnemonic.Equals(x.d_Mnemonic)) {
                            return false;
                        }
                    }
                    {
                        // Compared by value; a bool has no null case.
                        if(d_AutoUpdate != x.d_AutoUpdate) {
                            return false;
                        }
                    }
                    {
                        if(d_ProgId != null && !d_ProgId.Equals(x.d_ProgId)) {
                            return false;
                        }
                    }
                    {
                        if(d_Description != null && !d_Description.Equals(x.d_Description)) {
                            return false;
                        }
                    }
                    {
                        if(d_Owner != null && !d_Owner.Equals(x.d_Owner)) {
                            return false;
                        }
                    }
                    {
                        if(d_DistributionType != null && !d_DistributionType.Equals(x.d_DistributionType)) {
                            return false;
                        }
                    }
                    {
                        if(d_AppType != null && !d_AppType.Equals(x.d_AppType)) {
                            return false;
                        }
                    }
                    {
                        if(d_AssociatedTask != null && !d_AssociatedTask.Equals(x.d_AssociatedTask)) {
                            return false;
                        }
                    }
                    {
                        if(d_AppLaunchMode != null && !d_AppLaunchMode.Equals(x.d_AppLaunchMode)) {
                            return false;
                        }
                    }
                    {
                        if(d_ProcessMode != null && !d_ProcessMode.Equals(x.d_ProcessMode)) {
                            return false;
                        }
                    }
                    {
                        // Doubles are compared with !=, so values must match exactly: 0.1 + 0.2
                        // and 0.3 differ. NaN never compares equal under !=, so a NaN here makes
                        // Equals false even against a clone.
                        if (d_LastAccessDate != x.d_LastAccessDate) {
                            return false;
                        }
                    }
                    {
                        if (d_LastEntryDate != x.d_LastEntryDate) {
                            return false;
                        }
                    }
                    // Reached only when all 14 checks pass.
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The hash comes from the base implementation; none of the fields that Equals compares
            /// are read here.
            /// </summary>
            public override int GetHashCode() {
                return base.GetHashCode();
            }


            /**
            * Initialize fields with default values for this object.
            */
            private void init() {
                // Sets the defaults used by both the constructor and reset: empty strings, false
                // for AutoUpdate and 0 for both doubles. A field added to the class needs a line
                // here, or reset would leave its previous value in place.
                d_AppId = "";
                d_Name = "";
                d_Mnemonic = "";
                d_AutoUpdate = false;
                d_ProgId = "";
                d_Description = "";
                d_Owner = "";
                d_DistributionType = "";
                d_AppType = "";
                d_AssociatedTask = "";
                d_AppLaunchMode = "";
                d_ProcessMode = "";
                d_LastAccessDate = 0;
                d_LastEntryDate = 0;
            }

            /// <summary>
            /// Backing storage for the properties. The visitor and manipulator methods read and
            /// write these fields directly, not through the properties.
            /// </summary>
            private String d_AppId;
            private String d_Name;
            private String d_Mnemonic;
            private bool d_AutoUpdate;
            private String d_ProgId;
            private String d_Description;
            private String d_Owner;
            private String d_DistributionType;
            private String d_AppType;
            private String d_AssociatedTask;
            private String d_AppLaunchMode;
            private String d_ProcessMode;
            /// <summary>
            /// The two doubles are declared last, matching their positions 12 and 13 in the
            /// metadata array.
            /// </summary>
            private double d_LastAccessDate;
            private double d_LastEntryDate;
        };

        //================================================================================
        //CLASS BlpVersionNumber

        public class BlpVersionNumber : EncodeableSequence, Encodeable, ICloneable {

            /// <summary>
            /// Four attributes, matching the four array entries and the fields Major, Minor, Build
            /// and Private.
            /// </summary>
            public const int NUM_ATTRIBUTES = 4;
            /// <summary>
            /// Positions 0 to 3 in ATTRIBUTE_INFO_ARRAY, in the order in which the visitor and
            /// manipulator methods walk the parts.
            /// </summary>
            public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
            public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
            public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;
            public const int ATTRIBUTE_INDEX_ATTRIBUTE4 = 3;

            /// <summary>
            /// Ids accepted by the lookup, access and manipulate methods; each equals its index,
            /// and they must stay distinct so the switch cases compile.
            /// </summary>
            public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
            public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
            public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;
            public const int ATTRIBUTE_ID_ATTRIBUTE4 = 3;

            /// <summary>
            /// Metadata for the four int fields. Each entry passes the id, the numeric code 1, the
            /// part's name and false to AttributeInfo.
            /// </summary>
            public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY 
            = { new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE1,
                                    1,
                                    "Major",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE2,
                                    1,
                                    "Minor",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE3,
                                    1,
                                    "Build",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE4,
                                    1,
                                    "Private",
                                    false)};

            /// <summary>
            /// Spelled the same as the class name.
            /// </summary>
            public const string CLASS_NAME = "BlpVersionNumber";

            /// <summary>
            /// Runs init; for int fields this sets the same 0 that C# already gives them, but it
            /// keeps the constructor and reset identical.
            /// </summary>
            public BlpVersionNumber() {
                init();
            }

            /// <summary>
            /// All four fields are ints, so the memberwise copy holds its own values, and changing
            /// a part on the clone never changes the original.
            /// </summary>
            public Object Clone() {
                return MemberwiseClone();
            }

            /// <summary>
            /// Sets all four parts back to 0 through init.
            /// </summary>
            public void reset() {
                init();
            }
        
            /// <summary>
            /// Any id other than 0 to 3 returns null rather than throwing.
            /// </summary>
            public AttributeInfo LookupAttributeInfo(int id) {
                switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]; 
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]; 
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]; 
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]; 
                }
                return null;
            }

            /// <summary>
            /// Visits Major, Minor, Build and Private in that order and returns 0. The ints are
            /// passed by value, so the visitor cannot change them.
            /// </summary>
            public int AccessAttributes(AttributeVisitor visitor) {
                visitor.visitAttribute(d_Major, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                visitor.visitAttribute(d_Minor, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                visitor.visitAttribute(d_Build, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                visitor.visitAttribute(d_Private, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                return 0;
            }
            
            /// <summary>
            /// Visits one part by id; any id outside 0 to 3 throws ArgumentException before the
            /// visitor is called.
            /// </summary>
            public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
                switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                        visitor.visitAttribute(d_Major, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                        visitor.visitAttribute(d_Minor, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                        visitor.visitAttribute(d_Build, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE4:
                        visitor.visitAttribute(d_Private, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                        break;
                default:
                        throw new ArgumentException("Invalid attributeid: " + attributeId);
                }
                return 0;
            }
            
            /// <summary>
            /// Replaces each part with the manipulator's result, in the same order as
            /// AccessAttributes. A part updated before an exception keeps its new value.
            /// </summary>
            public int ManipulateAttributes(AttributeManipulator manip) {
                d_Major = manip.manipulateAttribute(d_Major, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                d_Minor = manip.manipulateAttribute(d_Minor, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                d_Build = manip.manipulateAttribute(d_Build, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                d_Private = manip.manipulateAttribute(d_Private, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                return 0;
            }

            /// <summary>
            /// Replaces only the part selected by id. An unknown id throws before any field
            /// changes, and a valid one returns 0.
            /// </summary>
            public int ManipulateAttribute(AttributeManipulator manip,
                                           int attributeId) {
                switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    d_Major = manip.manipulateAttribute(d_Major, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    d_Minor = manip.manipulateAttribute(d_Minor, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    d_Build = manip.manipulateAttribute(d_Build, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE4:
                    d_Private = manip.manipulateAttribute(d_Private, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE4]);
                    break;
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
                }

                return 0;
            }

            /// <summary>
            /// The accessors are unchecked, so negative numbers and any other int are stored as
            /// given.
            /// </summary>
            public int Major {
                get {
                    return d_Major;
                }
                set {
                    d_Major = value;
                }
            }

            public int Minor {
                get {
                    return d_Minor;
                }
                set {
                    d_Minor = value;
                }
            }

            public int Build {
                get {
                    return d_Build;
                }
                set {
                    d_Build = value;
                }
            }

            public int Private {
                get {
                    return d_Private;
                }
                set {
                    d_Private = value;
                }
            }

            /**
            * Return true if the fields in this object are equal to the fields in the specified
            * object; return false otherwise.
            */
            public override bool Equals(Object o) {
                if(o is BlpVersionNumber) {
                    BlpVersionNumber x = (BlpVersionNumber)o;
                    {
                        if(d_Major != x.d_Major) {
                            return false;
                        }
                    }
                    {
                        if(d_Minor != x.d_Minor) {
                            return false;
                        }
                    }
                    {
                        if(d_Build != x.d_Build) {
                            return false;
                        }
                    }
                    {
                        if(d_Private != x.d_Private) {
                            return false;
                        }
                    }
                    // All four parts matched.
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The hash comes from the base implementation, not from the four parts.
            /// </summary>
            public override int GetHashCode() {
                return base.GetHashCode();
            }


            /**
            * Initialize fields with default values for this object.
            */
            private void init() {
                // Zeroes every part, so a new or reset number holds 0 in Major, Minor, Build and
                // Private.
                d_Major = 0;
                d_Minor = 0;
                d_Build = 0;
                d_Private = 0;
            }

            /// <summary>
            /// Declared in the same order as the metadata array and the visitor walk.
            /// </summary>
            private int d_Major;
            private int d_Minor;
            private int d_Build;
            private int d_Private;
        };

        //================================================================================
        //CLASS Schedule

        public class Schedule : EncodeableSequence, Encodeable, ICloneable {

            /// <summary>
            /// Three attributes: FirstTrigger, DurationTimeSpanTicks and ScheduleType, in array
            /// order.
            /// </summary>
            public const int NUM_ATTRIBUTES = 3;
            /// <summary>
            /// Positions 0 to 2 in ATTRIBUTE_INFO_ARRAY, in the order the visitor and manipulator
            /// methods use.
            /// </summary>
            public const int ATTRIBUTE_INDEX_ATTRIBUTE1 = 0;
            public const int ATTRIBUTE_INDEX_ATTRIBUTE2 = 1;
            public const int ATTRIBUTE_INDEX_ATTRIBUTE3 = 2;

            /// <summary>
            /// Ids for the lookup, access and manipulate methods; each equals its index.
            /// </summary>
            public const int ATTRIBUTE_ID_ATTRIBUTE1 = 0;
            public const int ATTRIBUTE_ID_ATTRIBUTE2 = 1;
            public const int ATTRIBUTE_ID_ATTRIBUTE3 = 2;

            /// <summary>
            /// Metadata in index order. The double and long fields pass code 0 and the string field
            /// passes 4 to AttributeInfo, each with its name and false.
            /// </summary>
            public static readonly AttributeInfo[] ATTRIBUTE_INFO_ARRAY 
            = { new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE1,
                                    0,
                                    "FirstTrigger",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE2,
                                    0,
                                    "DurationTimeSpanTicks",
                                    false),
                new AttributeInfo(
                                    ATTRIBUTE_ID_ATTRIBUTE3,
                                    4,
                                    "ScheduleType",
                                    false)};

            /// <summary>
            /// Spelled the same as the class name.
            /// </summary>
            public const string CLASS_NAME = "Schedule";

            /// <summary>
            /// Runs init so that ScheduleType starts as an empty string rather than null.
            /// </summary>
            public Schedule() {
                init();
            }

            /// <summary>
            /// Shallow copy: the double and the long are copied, and the ScheduleType string
            /// reference is shared. Setting a property on the clone still leaves the original as it
            /// was.
            /// </summary>
            public Object Clone() {
                return MemberwiseClone();
            }

            /// <summary>
            /// Restores zero numbers and an empty ScheduleType through init.
            /// </summary>
            public void reset() {
                init();
            }
        
            /// <summary>
            /// Returns null for any id outside 0 to 2 instead of throwing.
            /// </summary>
            public AttributeInfo LookupAttributeInfo(int id) {
                switch (id) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]; 
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]; 
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    return ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]; 
                }
                return null;
            }

            /// <summary>
            /// Visits the three fields in index order and returns 0; values are passed by value, so
            /// the visitor cannot change them.
            /// </summary>
            public int AccessAttributes(AttributeVisitor visitor) {
                visitor.visitAttribute(d_FirstTrigger, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                visitor.visitAttribute(d_DurationTimeSpanTicks, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                visitor.visitAttribute(d_ScheduleType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                return 0;
            }
            
            /// <summary>
            /// Visits a single field by id; ids outside 0 to 2 throw ArgumentException with the id
            /// in the message.
            /// </summary>
            public int AccessAttribute(AttributeVisitor visitor, int attributeId) {
                switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                        visitor.visitAttribute(d_FirstTrigger, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                        visitor.visitAttribute(d_DurationTimeSpanTicks, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                        break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                        visitor.visitAttribute(d_ScheduleType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                        break;
                default:
                        throw new ArgumentException("Invalid attributeid: " + attributeId);
                }
                return 0;
            }
            
            /// <summary>
            /// Writes the manipulator's result back into each field in index order. A null returned
            /// for ScheduleType is stored as null, and fields updated before an exception keep
            /// their new values.
            /// </summary>
            public int ManipulateAttributes(AttributeManipulator manip) {
                d_FirstTrigger = manip.manipulateAttribute(d_FirstTrigger, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                d_DurationTimeSpanTicks = manip.manipulateAttribute(d_DurationTimeSpanTicks, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                d_ScheduleType = manip.manipulateAttribute(d_ScheduleType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                return 0;
            }

            /// <summary>
            /// Updates one field by id and returns 0. An unknown id throws before the manipulator
            /// is called, so no field changes.
            /// </summary>
            public int ManipulateAttribute(AttributeManipulator manip,
                                           int attributeId) {
                switch (attributeId) {
                case ATTRIBUTE_ID_ATTRIBUTE1:
                    d_FirstTrigger = manip.manipulateAttribute(d_FirstTrigger, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE1]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE2:
                    d_DurationTimeSpanTicks = manip.manipulateAttribute(d_DurationTimeSpanTicks, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE2]);
                    break;
                case ATTRIBUTE_ID_ATTRIBUTE3:
                    d_ScheduleType = manip.manipulateAttribute(d_ScheduleType, ATTRIBUTE_INFO_ARRAY[ATTRIBUTE_INDEX_ATTRIBUTE3]);
                    break;
                default:
                    throw new ArgumentException("Invalid attributeid: " + attributeId);
                }

                return 0;
            }

            /// <summary>
            /// A raw double; this class does no conversion to a date or time type.
            /// </summary>
            public double FirstTrigger {
                get {
                    return d_FirstTrigger;
                }
                set {
                    d_FirstTrigger = value;
                }
            }

            /// <summary>
            /// Stored as a long exactly as given; nothing here converts it to a TimeSpan or checks
            /// that it is non-negative.
            /// </summary>
            public long DurationTimeSpanTicks {
                get {
                    return d_DurationTimeSpanTicks;
                }
                set {
                    d_DurationTimeSpanTicks = value;
                }
            }

            /// <summary>
            /// Unchecked string accessor; null is accepted, and Equals then skips this field when
            /// it is on the left side.
            /// </summary>
            public String ScheduleType {
                get {
                    return d_ScheduleType;
                }
                set {
                    d_ScheduleType = value;
                }
            }

            /**
            * Return true if the fields in this object are equal to the fields in the specified
            * object; return false otherwise.
            */
            public override bool Equals(Object o) {
                // Only a Schedule or a subclass can be equal. The double and the long are compared
                // exactly, and the string only when this object's value is non-null.
                if(o is Schedule) {
                    Schedule x = (Schedule)o;
                    {
                        // Exact double comparison; a NaN here makes Equals false, even against a
                        // clone.
                        if (d_FirstTrigger != x.d_FirstTrigger) {
                            return false;
                        }
                    }
                    {
                        if (d_DurationTimeSpanTicks != x.d_DurationTimeSpanTicks) {
                            return false;
                        }
                    }
                    {
                        // Not compared when this object's ScheduleType is null; otherwise an
                        // ordinal String.Equals decides.
                        if(d_ScheduleType != null && !d_ScheduleType.Equals(x.d_ScheduleType)) {
                            return false;
                        }
                    }
                    // All three checks passed.
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The hash comes from the base implementation; the three fields are not read.
            /// </summary>
            public override int GetHashCode() {
                return base.GetHashCode();
            }


            /**
            * Initialize fields with default values for this object.
            */
            private void init() {
                // Defaults are zero for both numbers and an empty ScheduleType, so a new or reset
                // object holds no null.
                d_FirstTrigger = 0;
                d_DurationTimeSpanTicks = 0;
                d_ScheduleType = "";
            }

            /// <summary>
            /// Backing fields, declared in the same order as their metadata entries.
            /// </summary>
            private double d_FirstTrigger;
            private long d_DurationTimeSpanTicks;
            private String d_ScheduleType;
        };
    }
}
