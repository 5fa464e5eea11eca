/*
 * Uses reflection to check an object's public properties against their MaxLength attributes,
 * appending one FormatException per violation to the given list and returning it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Encode {
    public static class EntitiesValidation {
        public static IList<Exception> ValidatePropertiesLength(object item, IList<Exception> exceptionList) {
            var properties = item.GetType().GetProperties();
            foreach (var property in properties) {
                var attributes = property.GetCustomAttributes(typeof(MaxLengthAttribute), false);
                if (!attributes.Any())
                    continue;
                // Only int and string properties are measured, by the length of their ToString
                // text: an int of 123456 under MaxLength(5) gives 6 > 5 and fails; null values and
                // long properties are never flagged.
                if (property.PropertyType == typeof(Int32) || property.PropertyType == typeof(string)) {
                    if (property.GetValue(item)?.ToString().Length > ((MaxLengthAttribute)attributes.FirstOrDefault()).Length) {
                        exceptionList.Add(new FormatException(property.Name + attributes.FirstOrDefault()?.ToString()));
                    }
                }
            }
            return exceptionList;
        }
    }
}
