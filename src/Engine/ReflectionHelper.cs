/*
 * Finds types by full name across the loaded assemblies, calls a public instance method by name,
 * and reads or writes a property or field by name. callMethod tries each same-named overload in
 * the order reflection lists them and calls the first one for which matchArguments builds a full
 * argument array. The get and set helpers try a property before a field of the same name. A
 * missing member throws, while findType gives null instead.
 */
using System;
using System.Reflection;

namespace Engine
{
    /// <summary>
    ///     Finds types and reads, writes and calls members by name.
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Instance members of any visibility; static members are never found, so naming one throws
        /// MissingMemberException.
        /// </summary>
        private const BindingFlags MEMBER_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Looks the full type name up in every loaded assembly; null when none holds it.
        /// </summary>
        public static Type findType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Assembly.GetType wants the namespace-qualified name; when two assemblies define
                // it, the first one in load order wins.
                var type = assembly.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the public method of that name whose parameters take the arguments; parameters
        /// past the given arguments must be optional and get their defaults.
        /// </summary>
        public static object callMethod(object obj, string methodName, object[] args)
        {
            // Only public instance methods are tried; an overload whose arguments do not fit is
            // skipped rather than failing.
            foreach (var method in obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.Name != methodName)
                {
                    continue;
                }
                var values = matchArguments(method.GetParameters(), args);
                if (values != null)
                {
                    // An exception thrown inside the called method arrives wrapped in
                    // TargetInvocationException.
                    return method.Invoke(obj, values);
                }
            }
            throw new MissingMethodException(obj.GetType().FullName, methodName);
        }

        public static object getPropertyFromObject(object obj, string name)
        {
            var type = obj.GetType();
            // A property wins over a field of the same name.
            var property = type.GetProperty(name, MEMBER_FLAGS);
            if (property != null)
            {
                return property.GetValue(obj, null);
            }
            var field = type.GetField(name, MEMBER_FLAGS);
            if (field != null)
            {
                return field.GetValue(obj);
            }
            throw new MissingMemberException(type.FullName, name);
        }

        public static void setPropertyForObject(object obj, string name, object value)
        {
            var type = obj.GetType();
            var property = type.GetProperty(name, MEMBER_FLAGS);
            if (property != null)
            {
                property.SetValue(obj, value, null);
                return;
            }
            var field = type.GetField(name, MEMBER_FLAGS);
            if (field != null)
            {
                field.SetValue(obj, value);
                return;
            }
            throw new MissingMemberException(type.FullName, name);
        }

        private static object[] matchArguments(ParameterInfo[] parameters, object[] args)
        {
            // An overload with fewer parameters than arguments can never fit.
            if (args.Length > parameters.Length)
            {
                return null;
            }
            var values = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var parameterType = parameters[i].ParameterType;
                if (i >= args.Length)
                {
                    // Trailing parameters with no argument must be optional and take their
                    // declared defaults. For example, f(int a, string b = "x") called with {5}
                    // gets {5, "x"}.
                    if (!parameters[i].IsOptional)
                    {
                        return null;
                    }
                    values[i] = parameters[i].DefaultValue;
                }
                else if (args[i] == null ? parameterType.IsValueType : !parameterType.IsInstanceOfType(args[i]))
                {
                    // A null argument fits only a type that is not a value type, so it does not
                    // fit int? either, because Nullable is a struct. A non-null argument must be
                    // an instance of the parameter type, with no widening: a boxed int does not
                    // fit a long parameter.
                    return null;
                }
                else
                {
                    values[i] = args[i];
                }
            }
            return values;
        }
    }
}
