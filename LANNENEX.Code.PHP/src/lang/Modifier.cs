/*
 * Renders a PHP member modifier prefix in the fixed order visibility, static, abstract, each
 * keyword followed by one space.
 */
using System;

namespace LANNENEX.Code.PHP.lang
{
    public class Modifier:PHPElement
    {
        public Visibility? Visibility;
        public bool IsStatic;
        public bool IsAbstract;

        public Modifier(PHP5 php, Visibility? visiblity, bool isStatic, bool isAbstract)
            : base(php)
        {
            Visibility = visiblity;
            IsStatic = isStatic;
            IsAbstract = isAbstract;
        }

        public override string ToString()
        {
            var space = " ";

            var ret = string.Empty;
            if (Visibility.HasValue)
            {
                ret += Visibility.Value.ToString().ToLower() + space;
            }

            if (IsStatic)
            {
                ret += "static" + space;
            }
            if (IsAbstract)
            {
                ret += "abstract" + space;
            }

            // A non-empty result always ends with a space, so callers append the next keyword
            // directly; with no visibility and both flags false it is empty.
            return ret;
        }
    }
}
