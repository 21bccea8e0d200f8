/*
 * Extension methods that read one column of an IDataReader row by name and turn a database null
 * into either a null Nullable or a fallback the caller chooses. The prefix overloads join prefix
 * and column into one name, so "u_" and "Id" read "u_Id", and then forward. The nullValue
 * overloads of NullableValue wrap the plain one. The short Value overloads forward default(TType)
 * to the four-argument overload, which does the reading.
 */
using System.Data;

namespace Twaddle.Common.Extensions
{
    public static class DataReader
    {
        public static TType? NullableValue<TType>(this IDataReader reader, string prefix, string column, TType nullValue) where TType : struct
        {
            return NullableValue<TType>(reader, string.Format("{0}{1}", prefix, column), nullValue);
        }
        public static TType? NullableValue<TType>(this IDataReader reader, string column, TType nullValue) where TType : struct
        {
            var value = NullableValue<TType>(reader, column);

            if (!value.HasValue)
                value = nullValue;

            return value;
        }
        public static TType? NullableValue<TType>(this IDataReader reader, string prefix, string column) where TType : struct
        {
            return NullableValue<TType>(reader, string.Format("{0}{1}", prefix, column));
        }
        public static TType? NullableValue<TType>(this IDataReader reader, string column) where TType : struct
        {
            TType? value = null;

            int ndx = reader.GetOrdinal(column);
            if (!reader.IsDBNull(ndx))
            {
                // The cast unboxes, so the stored value's type must be exactly TType: an Int64
                // column read as int throws InvalidCastException instead of converting.
                value = (TType)reader[ndx];
            }

            return value;
        }


        public static TType Value<TType>(this IDataReader reader, string column)
        {
            return Value<TType>(reader, column, default(TType));
        }
        public static TType Value<TType>(this IDataReader reader, string prefix, string column)
        {
            return Value<TType>(reader, string.Format("{0}{1}", prefix, column), default(TType));
        }
        public static TType Value<TType>(this IDataReader reader, string prefix, string column, TType nullValue)
        {
            return Value<TType>(reader, string.Format("{0}{1}", prefix, column), nullValue);
        }
        public static TType Value<TType>(this IDataReader reader, string column, TType nullValue)
        {
            // A database null returns nullValue, which for the short overloads is default(TType):
            // 0 for int, null for string.
            TType value = nullValue;

            int ndx = reader.GetOrdinal(column);
            if (!reader.IsDBNull(ndx))
            {
                value = (TType)reader[ndx];
            }
            
            return value;

        }
    }
}
