/*
 * Registers add_usage, a three-argument SQLite scalar function. It ages a blob of 4-byte counters
 * by the days elapsed since last use, increments every counter, and returns the same array
 * mutated.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace PrideMex.ApplicationDatabase
{
    [SQLiteFunction(Name = "add_usage", Arguments = 3, FuncType = FunctionType.Scalar)]
    class AddUsageFunction : SQLiteFunction
    {
        public override object Invoke(object[] args)
        {
            try
            {
                // Subtracting 0.5 before truncating: 10.7 gives 10 and 10.3 gives 9. A NULL
                // lastusedays makes the comparison false, so nothing shifts.
                int days = (int)(Convert.ToDouble(args[0]) - 0.5);
                int? lastusedays = Convert.IsDBNull(args[1]) ? (int?)null : (int)(Convert.ToDouble(args[1]) - 0.5);
                byte[] usage = (byte[])args[2];

                if (days > lastusedays)
                    Shift(usage, (days - (int)lastusedays) * 4);

                Increment(usage);
                
                return usage;
            }
            catch (Exception exception)
            {
                return new Exception(exception.ToString(), exception);
            }
        }

        /// <summary>
        /// Moves bytes toward the end by offset and zero-fills the front; an offset at or past the
        /// length clears the whole array.
        /// </summary>
        static void Shift(byte[] usage, int offset)
        {
            if (offset >= usage.Length)
            {
                Array.Clear(usage, 0, usage.Length);
                return;
            }
            Array.Copy(usage, 0, usage, offset, usage.Length - offset);
            Array.Clear(usage, 0, offset);
        }

        static void Increment(byte[] usage)
        {
            Array.Reverse(usage);

            for (int k = 0; k < usage.Length; k += sizeof(uint))
            {
                uint value = BitConverter.ToUInt32(usage, k);
                Array.Copy(BitConverter.GetBytes(value + 1), 0, usage, k, sizeof(uint));
            }

            Array.Reverse(usage);
        }
    }
}
