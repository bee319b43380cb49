/*
 * Extension methods that read an element's text or an attribute, returning a caller-supplied
 * default instead of throwing when the element or attribute is absent.
 */
using System;
using System.Xml.Linq;

namespace ProductionTool
{
    public static class XElementExtension
    {
        #region Extension methods

        public static String SafeValue(this XElement element, String defaultValue)
        {
            if (element == null) return defaultValue;
            if (element.Value == null) return defaultValue;
            return element.Value;
        }

        public static String SafeAttribute(this XElement element, XName name, String defaultValue)
        {
            if (element == null) return defaultValue;
            if (element.Attribute(name) == null) return defaultValue;
            if (element.Attribute(name).Value == null) return defaultValue;
            return element.Attribute(name).Value;
        }

        public static int SafeAttributeInt(this XElement element, XName name, int defaultValue)
        {
            if (element == null) return defaultValue;
            if (element.Attribute(name) == null) return defaultValue;
            // Empty or unconvertible text gives the default: "12" yields 12, while "abc" or the
            // overflowing "99999999999" throws inside the try and the default is returned.
            if (element.Attribute(name).Value == null || element.Attribute(name).Value == "") return defaultValue;
            int res = defaultValue;

            try
            {
                res = Convert.ToInt32(element.Attribute(name).Value);
            }
            catch (Exception exp) { }

            return res;
        }
        #endregion
    }
}
