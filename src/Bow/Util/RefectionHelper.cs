using System;
using System.Reflection;

namespace Bow.Util
{
    /// <summary>
    /// Reflection helpers.
    /// </summary>
    public static class RefectionHelper
    {
        /// <summary>
        /// Work done on one member that carries the attribute T.
        /// </summary>
        public delegate void MemberProcessor<T>(MemberInfo member, T attribute) where T : Attribute;

        /// <summary>
        /// Calls worker for every instance field (public or not, declared in the object's type or
        /// any base type) that carries the attribute T.
        /// </summary>
        public static void ProcessInstanceFieldWithCustomAttribute<T>(object obj, MemberProcessor<T> worker) where T : Attribute
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = obj.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    T attribute = field.GetCustomAttribute<T>(false);
                    if (attribute != null)
                    {
                        worker(field, attribute);
                    }
                }
            }
        }
    }
}
