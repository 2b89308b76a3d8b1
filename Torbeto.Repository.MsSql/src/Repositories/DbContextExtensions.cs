/*
 * Flags, on an Entity Framework change-tracking entry, each public instance property of an entity
 * whose current value differs from its original one, so those properties are included when changes
 * are saved.
 */
using System.Reflection;
using Torbeto.Domain;
using LantaVio;

namespace Torbeto.Repository.MsSql.Repositories
{
    public static class DbContextExtensions
    {
        public static void UpdateModifiedProperties<T>(this System.Data.Entity.DbContext context, T entity) where T : class
        {
            var entry = context.Entry(entity);
            var originalValues = entry.OriginalValues;
            var currentValues = entry.CurrentValues;

            var props = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var propertyInfo in props)
            {
                var original = originalValues.GetValue<object>(propertyInfo.Name);
                var current = currentValues.GetValue<object>(propertyInfo.Name);
                // object.Equals compares boxed values by value and treats two nulls as equal.
                if (!object.Equals(original, current))
                {
                    entry.Property(propertyInfo.Name).IsModified = true;
                }
            }
        }
    }
}
