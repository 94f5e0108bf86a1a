using System;

namespace Assets.Code.Libaries.Generic
{
    public static class EnumHelper
    {
        /// <summary>
        /// The member of T named s (case sensitive); throws ArgumentException for an unknown name.
        /// </summary>
        public static T FromString<T>(string s) where T : struct
        {
            return (T)Enum.Parse(typeof(T), s);
        }
    }
}
