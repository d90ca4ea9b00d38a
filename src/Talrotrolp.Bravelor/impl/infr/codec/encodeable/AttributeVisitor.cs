/*
 * Declares a callback with one visitAttribute overload per kind of attribute value: nullable and
 * plain primitives, byte arrays, strings, nested Encodeable objects, untyped and generic lists,
 * and Datetime. Each overload takes the value with its AttributeInfo and returns an int status.
 */
using System.Collections;
using System.Collections.Generic;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Visits the attributes of an EncodeableSequence or the selection of an EncodeableChoice
    /// </summary>
    public interface AttributeVisitor
    {
        /// <summary>
        /// Nullable overloads are separate from the plain ones below, so a caller passing a plain
        /// bool binds to the bool overload, not this one.
        /// </summary>
        int visitAttribute(bool? b, AttributeInfo ainfo);
        int visitAttribute(byte? b, AttributeInfo ainfo);
        int visitAttribute(short? s, AttributeInfo ainfo);
        int visitAttribute(int? i, AttributeInfo ainfo);
        int visitAttribute(long? l, AttributeInfo ainfo);
        int visitAttribute(float? f, AttributeInfo ainfo);
        int visitAttribute(double? d, AttributeInfo ainfo);
        int visitAttribute(bool b, AttributeInfo ainfo);
        int visitAttribute(byte b, AttributeInfo ainfo);
        int visitAttribute(byte[] ba, AttributeInfo ainfo);
        int visitAttribute(short s, AttributeInfo ainfo);
        int visitAttribute(int i, AttributeInfo ainfo);
        int visitAttribute(long l, AttributeInfo ainfo);
        int visitAttribute(float f, AttributeInfo ainfo);
        int visitAttribute(double d, AttributeInfo ainfo);
        int visitAttribute(string s, AttributeInfo ainfo);
        int visitAttribute(Encodeable encodableObject, AttributeInfo ainfo);
        int visitAttribute(ArrayList array, AttributeInfo ainfo);
        int visitAttribute<T>(IList<T> array, AttributeInfo ainfo);
        int visitAttribute(Datetime dateTime, AttributeInfo ainfo);
    }
}
