/*
 * Reads and writes properties and calls methods by name at run time through Type.InvokeMember, so
 * callers need no compile-time type, as with COM automation objects. Each member is looked up on
 * the object's runtime type.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic;

namespace Vellara
{
    public static class LateBinding
    {
        public static object GetPropertyValue(object obj, [Localizable(false)] string propertyName)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            return obj.GetType().InvokeMember(propertyName,
                BindingFlags.GetProperty, null, obj, null);
        }

        [Localizable(false)]
        public static object GetIndexedPropertyValue(object obj, [Localizable(false)] string propertyName, params object[] args)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentException("Argument is null or empty", "propertyName");
            }

            try
            {
                // args are passed as the index arguments of the property; for example, "Item" with
                // args {2} reads Item(2).
                return obj.GetType().InvokeMember(propertyName,
                    BindingFlags.GetProperty, null, obj, args);
            }
            catch (TargetInvocationException ex)
                when (((System.Runtime.InteropServices.COMException)ex.InnerException).ErrorCode == -2146827284)
            {
                // For the two COM error codes filtered here, the failure is rethrown as an
                // ApplicationException with the original kept as inner. The message names the
                // property, the type name from Information.TypeName, and the arguments joined by
                // ", ". Any other exception propagates unchanged.
                var arguments = string.Join(", ", args.Select(a => a.ToString()).ToArray());

                throw new ApplicationException("An error occured when accessing the indexed property " + propertyName
                    + " on the object " + Information.TypeName(obj) + " with the following arguments: "
                    + arguments + ".", ex);
            }
            catch (TargetInvocationException ex)
                when (((System.Runtime.InteropServices.COMException)ex.InnerException).ErrorCode == -2147352565)
            {
                var arguments = string.Join(", ", args.Select(a => a.ToString()).ToArray());

                throw new ApplicationException("An error occured when accessing the indexed property " + propertyName
                    + " on the object " + Information.TypeName(obj) + " with the following arguments: "
                    + arguments + ".", ex);
            }
        }

        public static void SetPropertyValue(object obj, [Localizable(false)] string propertyName, object value, CultureInfo cultureInfo = null)
        {
            // The value is wrapped in a one-element array, which is the argument list a property
            // setter takes through InvokeMember.
            obj.GetType().InvokeMember(propertyName,
                BindingFlags.SetProperty, null, obj, new[] { value });
        }

        public static object InvokeMethod(object obj, [Localizable(false)] string methodName, params object[] args)
        {
            // args are passed positionally. A wrong name or argument count surfaces as an
            // exception from InvokeMember.
            return obj.GetType().InvokeMember(methodName,
                BindingFlags.InvokeMethod, null, obj, args);
        }
    }
}
