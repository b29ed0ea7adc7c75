/*
 * Holds the values that stand for "no value" in fields that cannot be null, and IsNull overloads
 * that test against them. The numeric and string checks compare with these values directly, so a
 * real zero or an empty string also reads as null.
 */
using System;

namespace ZalleTo
{
    public static class DataHelper
    {
        public static DateTime DateTimeNull = new DateTime(1, 1, 1, 0, 0, 0);
        public static DateTime DateTimeUnixTimestamp = new DateTime(1970,1,1,0,0,0);
        public static int Int32Null = 0;
        public static Int16 Int16Null = 0;
        public static Int64 Int64Null = 0;
        public static decimal DecimalNull = 0;
        public static double DoubleNull = 0;
        public static bool BooleanNull = false;
        public static string StringNull = "";

        public static bool IsNull(DateTime dateTime)
        {
            // Compares with the Unix epoch rather than with DateTimeNull, so DateTimeNull (which
            // equals DateTime.MinValue) and every date up to and including the epoch count as
            // null.
            return dateTime <= DateTimeUnixTimestamp;
        }
        public static bool IsNull(decimal val)
        {
            return val == DecimalNull;
        }
        public static bool IsNull(double val)
        {
            return val == DoubleNull;
        }
        public static bool IsNull(Int16 val)
        {
            return val == Int16Null;
        }
        public static bool IsNull(int val)
        {
            return val == Int32Null;
        }
        public static bool IsNull(Int64 val)
        {
            return val == Int64Null;
        }
        public static bool IsNull(String val)
        {
            return String.IsNullOrEmpty(val);
        }
    }
}
