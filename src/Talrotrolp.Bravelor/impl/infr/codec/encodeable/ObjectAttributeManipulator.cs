namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    /// <summary>
    /// Manipulates an object whose type is known only at run time and returns the result
    /// </summary>
    public interface ObjectAttributeManipulator
    {
        /// <summary>
        /// The caller gets the result back, which need not be obj itself.
        /// </summary>
        object manipulate(object obj);
    }
}
