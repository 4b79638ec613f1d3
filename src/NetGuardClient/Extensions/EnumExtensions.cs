/*
 * Reads the Display attribute name of an enum value through reflection, and returns an empty
 * string when that lookup fails.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using NetGuardClient.Models;

namespace NetGuardClient.Extensions {
    public static class EnumExtensions {
        public static string GetDisplayName(this Enum enumValue) {
            try {
                return enumValue.GetType()
                    .GetMember(enumValue.ToString())
                    .First()
                    .GetCustomAttribute<DisplayAttribute>()
                    .GetName();
            } catch (Exception) {
                // A value with no Display attribute ends up here, and so does an undefined number
                // such as 99.
                return string.Empty;
            }
        }
    }
}
