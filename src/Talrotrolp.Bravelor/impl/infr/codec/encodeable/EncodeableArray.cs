using System.Collections;

namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// An Encodeable list of elements
    /// </summary>
    public interface EncodeableArray : Encodeable
    {
        /// <summary>
        /// get the list holding the elements
        /// </summary>
        ArrayList getArrayList();

        /// <summary>
        /// let visitor visit every element in order
        /// </summary>
        int accessArrayElements(ObjectAttributeVisitor visitor);
    }
}
