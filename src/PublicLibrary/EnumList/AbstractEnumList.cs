using System;
using System.Collections.Generic;
using System.Reflection;

namespace PublicLibrary.EnumList
{
    /// <summary>
    /// Maps each value of an enum to the attribute on its member, so a packet code finds its
    /// handler. The attribute instances are made once, when the list is built.
    /// </summary>
    public class AbstractEnumList
    {
        private Dictionary<int, Attribute> m_attributeDic;

        /// <summary>
        /// Reads every member of enumType and keeps the attribute that derives from attributeType.
        /// Members without such an attribute are left out.
        /// </summary>
        public AbstractEnumList(Type enumType, Type attributeType)
        {
            m_attributeDic = new Dictionary<int, Attribute>();
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                Attribute attribute = Attribute.GetCustomAttribute(field, attributeType, false);
                if (attribute != null)
                {
                    m_attributeDic[Convert.ToInt32(field.GetRawConstantValue())] = attribute;
                }
            }
        }

        /// <summary>
        /// The attribute on the member whose value is code, or null when there is none.
        /// </summary>
        public Attribute GetAttribute(int code)
        {
            Attribute attribute;
            m_attributeDic.TryGetValue(code, out attribute);
            return attribute;
        }
    }
}
