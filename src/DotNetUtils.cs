using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace SeldaNex
{
    /// <summary>
    /// Hash codes, params and the members that can be reached through a type.
    /// </summary>
    static class DotNetUtils
    {
        /// <summary>
        /// A hash code of a name that is the same in every call and every process.
        /// </summary>
        internal static int GetHashCode(string name)
        {
            int hash = 0;
            foreach (char c in name)
            {
                hash = unchecked(hash * 31 + c);
            }
            return hash;
        }

        /// <summary>
        /// A hash code of a member, from its declaring type and its signature, so that two
        /// overloads of one name get two numbers.
        /// </summary>
        internal static int GetHashCode(MemberInfo member)
        {
            StringBuilder text = new StringBuilder();
            text.Append(member.DeclaringType).Append('.').Append(member);
            PropertyInfo property = member as PropertyInfo;
            if (property != null)
            {
                text.Append(getSignatureKey(property));
            }
            return GetHashCode(text.ToString());
        }

        /// <summary>
        /// Whether the parameter is a params array.
        /// </summary>
        internal static bool IsParams(ParameterInfo parameter)
        {
            return parameter.IsDefined(typeof(ParamArrayAttribute), false);
        }

        /// <summary>
        /// The type, its base classes up the chain and, when includeInterfaces is set, the
        /// interfaces that it implements or extends; the most derived first.
        /// </summary>
        internal static List<Type> GetTypeAndInterfaceAncestors(Type type, bool includeInterfaces)
        {
            List<Type> result = new List<Type>();
            for (Type ancestor = type; ancestor != null; ancestor = ancestor.BaseType)
            {
                result.Add(ancestor);
            }
            if (includeInterfaces)
            {
                // An interface extends all that its bases extend and more, so more ancestors means
                // more derived.
                List<Type> interfaces = new List<Type>(type.GetInterfaces());
                interfaces.Sort((i1, i2) => i2.GetInterfaces().Length - i1.GetInterfaces().Length);
                result.AddRange(interfaces);
            }
            return result;
        }

        /// <summary>
        /// The public members of that name that can be reached through the type with
        /// bindingFlags, one for each signature: a member that overrides or hides another
        /// stands for it. The most derived come first. Constructors are the type's own.
        /// </summary>
        internal static MemberInfo[] GetPotentialMemeberInfos(Type type, string name, BindingFlags bindingFlags, bool includeInterfaces)
        {
            List<MemberInfo> result = new List<MemberInfo>();
            List<string> signatures = new List<string>();
            foreach (Type ancestor in GetTypeAndInterfaceAncestors(type, includeInterfaces))
            {
                foreach (MemberInfo member in ancestor.GetMember(name, bindingFlags | BindingFlags.DeclaredOnly))
                {
                    if (member is ConstructorInfo && ancestor != type)
                        continue;
                    string signature = getSignatureKey(member);
                    if (!signatures.Contains(signature))
                    {
                        signatures.Add(signature);
                        result.Add(member);
                    }
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// The parameter types of a method, constructor or indexer, and a generic method's
        /// arity; empty for other members.
        /// </summary>
        private static string getSignatureKey(MemberInfo member)
        {
            ParameterInfo[] parameters = null;
            StringBuilder key = new StringBuilder();
            if (member is MethodBase)
            {
                parameters = ((MethodBase)member).GetParameters();
                if (((MethodBase)member).IsGenericMethod)
                    key.Append('`').Append(((MethodBase)member).GetGenericArguments().Length);
            }
            else if (member is PropertyInfo)
            {
                parameters = ((PropertyInfo)member).GetIndexParameters();
            }
            if (parameters != null)
            {
                key.Append('(');
                foreach (ParameterInfo parameter in parameters)
                {
                    key.Append(parameter.ParameterType).Append(',');
                }
                key.Append(')');
            }
            return key.ToString();
        }
    }
}
