using System.Collections.Generic;
using System.Linq;

namespace MelvaBex.Bcl.Core.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        ///     Adds the range.
        /// </summary>
        /// <typeparam name="TColType">The type of the col type.</typeparam>
        /// <typeparam name="TItemType">The type of the item type.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="itemsToAdd">The items to add.</param>
        /// <returns></returns>
        public static ICollection<TColType> AddRange<TColType, TItemType>(this ICollection<TColType> collection,
            IEnumerable<TItemType> itemsToAdd) where TItemType : TColType
        {
            // Null or empty input returns the collection unchanged; otherwise items are added in
            // enumeration order and the same collection is returned for chaining.
            if(itemsToAdd == null)
            {
                return collection;
            }

            if(!itemsToAdd.Any())
            {
                return collection;
            }

            // ToList materializes the items first, so adding to the collection it came from does
            // not modify it while enumerating.
            itemsToAdd.ToList().ForEach(item => collection.Add(item));

            return collection;
        }

        /// <summary>
        ///     Removes the collection.
        /// </summary>
        /// <typeparam name="TColType">The type of the col type.</typeparam>
        /// <typeparam name="TItemType">The type of the item type.</typeparam>
        /// <param name="collection">The collection.</param>
        /// <param name="itemsToRemove">The items to remove.</param>
        /// <returns></returns>
        public static ICollection<TColType> RemoveCollection<TColType, TItemType>(this ICollection<TColType> collection,
            IEnumerable<TItemType> itemsToRemove) where TItemType : TColType
        {
            if(itemsToRemove == null)
            {
                return collection;
            }

            if(!itemsToRemove.Any())
            {
                return collection;
            }

            // Removes one occurrence per listed item; items not present are ignored by
            // ICollection.Remove.
            itemsToRemove.ToList().ForEach(item => collection.Remove(item));
            
            return collection;
        }
    }
}
