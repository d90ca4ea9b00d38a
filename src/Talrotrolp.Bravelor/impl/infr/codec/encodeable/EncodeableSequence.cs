namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// An Encodeable made of an ordered set of attributes
    /// </summary>
    public interface EncodeableSequence : Encodeable
    {
        /// <summary>
        /// get the info of the attribute with the given id, null if there is none
        /// </summary>
        AttributeInfo LookupAttributeInfo(int id);

        /// <summary>
        /// let visitor visit every attribute in order
        /// </summary>
        int AccessAttributes(AttributeVisitor visitor);

        /// <summary>
        /// let manip manipulate the attribute with the given id
        /// </summary>
        int ManipulateAttribute(AttributeManipulator manip, int attributeId);
    }
}
