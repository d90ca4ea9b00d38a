namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// An Encodeable holding one of a set of selections
    /// </summary>
    public interface EncodeableChoice : Encodeable
    {
        /// <summary>
        /// get the id of the current selection, INVALID_SELECTIONID if none
        /// </summary>
        int selectionId();

        /// <summary>
        /// make the selection with the given id; 0 on success, -1 if the id is invalid
        /// </summary>
        int makeSelection(int selectionId);

        /// <summary>
        /// let visitor visit the current selection
        /// </summary>
        int accessSelection(AttributeVisitor visitor);

        /// <summary>
        /// let manip manipulate the current selection
        /// </summary>
        int manipulateSelection(AttributeManipulator manip);
    }
}
