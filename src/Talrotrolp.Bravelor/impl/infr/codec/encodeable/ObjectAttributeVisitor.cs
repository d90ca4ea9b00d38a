namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Visits an object whose type is known only at run time
    /// </summary>
    public interface ObjectAttributeVisitor
    {
        /// <summary>
        /// Called for each array element in order by accessArrayElements.
        /// </summary>
        int visit(object obj);
    }
}
