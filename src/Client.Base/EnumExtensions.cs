using System;

namespace Client.Base
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The member of T with this name; throws when there is none.
        /// </summary>
        public static T ToEnum<T>(this string name) where T : struct, Enum
        {
            return (T) Enum.Parse(typeof(T), name);
        }
    }
}
