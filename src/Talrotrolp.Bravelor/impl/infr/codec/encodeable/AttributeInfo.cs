/*
 * Carries the per-attribute settings that BerDecoderUtil hands to its manipulator: an id, a
 * formatting mode, a name, an unsigned flag, an enumeration flag, an array constituent and a
 * date-time type. Every constructor funnels into the six-argument one, which is the only place all
 * fields are assigned together. After construction the values can be replaced through write-only
 * properties and read back through the lower-case getter methods, while Unsigned and
 * EnumerationType are the two read-only properties.
 */
namespace Talrotrolp.Bravelor.impl.infr.codec.encodeable
{
    public sealed class AttributeInfo
    {
        // formatting modes by attribute type
        public const int STRING = ber.BerConstants.TEXT, SEQUENCE = ber.BerConstants.DEFAULT, INT4 = ber.BerConstants.DEC;

        #region Public Properties

        /// <summary>
        /// Reflects the constructor argument or the last IsUnsigned assignment.
        /// </summary>
        public bool Unsigned
        {
            get { return d_isUnsigned; }
        }

        /// <summary>
        /// False after any constructor; only setisEnumerationType changes it.
        /// </summary>
        public bool EnumerationType
        {
            get { return d_isEnumerationType; }
        }

        /// <summary>
        /// Write-only; the value is read back through id().
        /// </summary>
        public int Id
        {
            set { d_id = value; }
        }

        public int FormattingMode
        {
            set { d_formattingMode = value; }
        }

        /// <summary>
        /// Takes an int rather than a bool: any nonzero value, such as 1 or -1, stores true and 0
        /// stores false.
        /// </summary>
        public int IsUnsigned
        {
            set { d_isUnsigned = value != 0; }
        }

        public string Name
        {
            set { d_name = value; }
        }

        public object ArrayConstituent
        {
            set { d_arrayConstituent = value; }
        }

        public DateTimeType DateTimeType
        {
            set { d_dateTimeType = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// The shorter overloads fill what they omit with false for the unsigned flag and null for
        /// the array constituent and date-time type, then forward.
        /// </summary>
        public AttributeInfo(
                int id,
                int formattingMode,
                string name)
            : this(id,
                   formattingMode,
                   name,
                   false,
                   (object)null)
        { }

        public AttributeInfo(
                int id,
                int formattingMode,
                string name,
                bool isUnsigned)
            : this(id,
                   formattingMode,
                   name,
                   isUnsigned,
                   (object)null)
        { }

        public AttributeInfo(
                int id,
                int formattingMode,
                string name,
                object arrayConstituent)
            : this(id,
                   formattingMode,
                   name,
                   false,
                   arrayConstituent)
        { }

        public AttributeInfo(
                int id,
                int formattingMode,
                string name,
                bool isUnsigned,
                object arrayConstituent)
            : this(id,
                   formattingMode,
                   name,
                   isUnsigned,
                   arrayConstituent,
                   null)
        { }

        public AttributeInfo(
                int id,
                int formattingMode,
                string name,
                object arrayConstituent,
                DateTimeType dateTimeType)
            : this(id,
                   formattingMode,
                   name,
                   false,
                   arrayConstituent,
                   dateTimeType)
        { }

        /// <summary>
        /// Only constructor that assigns fields; the enumeration flag is not a parameter and always
        /// starts false.
        /// </summary>
        public AttributeInfo(
                int id,
                int formattingMode,
                string name,
                bool isUnsigned,
                object arrayConstituent,
                DateTimeType dateTimeType)
        {
            d_id = id;
            d_formattingMode = formattingMode;
            d_isUnsigned = isUnsigned;
            d_isEnumerationType = false;
            d_name = name;
            d_arrayConstituent = arrayConstituent;
            d_dateTimeType = dateTimeType;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// get the formatting mode for the request
        /// </summary>
        public int formattingMode()
        {
            return d_formattingMode;
        }

        /// <summary>
        /// get an id used by BER
        /// </summary>
        public int id()
        {
            return d_id;
        }

        /// <summary>
        /// get the name
        /// </summary>
        public string name()
        {
            return d_name;
        }

        /// <summary>
        /// get the constituents of the array, can be null if this is not an array
        /// </summary> 
        public object arrayConstituent()
        {
            // Returns exactly what was stored, so it is null whenever an overload without that
            // parameter was used and no value was set later.
            return d_arrayConstituent;
        }

        /// <summary>
        /// get the date time type
        /// </summary>
        public DateTimeType dateTimeType()
        {
            return d_dateTimeType;
        }

        /// <summary>
        /// Method form of a setter, kept apart from the EnumerationType property, which has no
        /// setter.
        /// </summary>
        public void setisEnumerationType(bool isEnumerationType)
        {
            d_isEnumerationType = isEnumerationType;
        }
        #endregion

        #region Private Data Members
        private int d_id;
        private int d_formattingMode;
        private bool d_isUnsigned;
        private bool d_isEnumerationType;
        private string d_name;
        /// <summary>
        /// Stored as a plain object; this class never inspects it.
        /// </summary>
        private object d_arrayConstituent;
        private DateTimeType d_dateTimeType;
        #endregion
    }
}
