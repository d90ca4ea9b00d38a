/*
 * Declares a per-type callback contract: each overload receives one attribute value with its
 * AttributeInfo. Scalar, nullable, string and byte array overloads return a value of the same
 * type. Object, list, date-time and array overloads return nothing.
 */
using System.Collections;
using System.Collections.Generic;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable {
    public interface AttributeManipulator {
        /// <summary>
        /// Nullable overloads accept and can return null. Overload resolution picks them only when
        /// the argument's static type is nullable.
        /// </summary>
        bool? manipulateAttribute(bool? b, AttributeInfo ainfo);
        byte? manipulateAttribute(byte? b, AttributeInfo ainfo);
        short? manipulateAttribute(short? s, AttributeInfo ainfo);
        int? manipulateAttribute(int? i, AttributeInfo ainfo);
        long? manipulateAttribute(long? l, AttributeInfo ainfo);
        float? manipulateAttribute(float? f, AttributeInfo ainfo);
        double? manipulateAttribute(double? d, AttributeInfo ainfo);
        bool manipulateAttribute(bool b, AttributeInfo ainfo);
        byte manipulateAttribute(byte b, AttributeInfo ainfo);
        byte[] manipulateAttribute(byte[] ba, AttributeInfo ainfo);
        short manipulateAttribute(short s, AttributeInfo ainfo);
        int manipulateAttribute(int i, AttributeInfo ainfo);
        long manipulateAttribute(long l, AttributeInfo ainfo);
        float manipulateAttribute(float f, AttributeInfo ainfo);
        double manipulateAttribute(double d, AttributeInfo ainfo);
        string manipulateAttribute(string s, AttributeInfo ainfo);
        /// <summary>
        /// From here on the overloads return void, so any change must be made inside the passed
        /// object or collection itself.
        /// </summary>
        void manipulateAttribute(Encodeable encodableObject, AttributeInfo ainfo);
        void manipulateAttribute<T>(IList<T> array, AttributeInfo ainfo);
        void manipulateAttribute(Datetime dateTime, AttributeInfo ainfo);
        void manipulateAttribute(ArrayList array, AttributeInfo ainfo);
        void manipulateAttribute(EncodeableArray array, AttributeInfo ainfo);
    }
}
