/*
 * Holds a bundle's hash, full path and bundled application entries as settable properties.
 */
using System.Xml.Serialization;

namespace PrideMex.ApplicationDatabase
{
    public class ApplicationBundle
    {
        public byte[] Hash { get; set; }
        public string FullPath { get; set; }
        public BundledApplication[] Applications { get; set; }
    }
}
