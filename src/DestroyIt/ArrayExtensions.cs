/*
 * Returns a copy of an array without the elements at the given indices, keeping the rest in order;
 * for example {a,b,c,d} with {1,3} gives {a,c}.
 */
using System;

namespace DestroyIt
{
    public static class ArrayExtensions
    {
        public static T[] RemoveAllAt<T>(this T[] array, int[] removeIndices)
        {
            var newList = new T[0];

            // An empty index list returns the same array instance, not a copy.
            if (removeIndices.Length == 0)
                return array;

            // Decided by count alone: as many indices as elements, or more, yields an empty array
            // without looking at the index values.
            if (removeIndices.Length >= array.Length)
                return newList;

            newList = new T[array.Length];

            var newIndex = 0;
            var newLength = 0;
            for (var i = 0; i < array.Length; i++)
            {
                var addToArray = true;
                for (var r = 0; r < removeIndices.Length; r++)
                {
                    if (i == removeIndices[r])
                        addToArray = false;
                }
                if (addToArray)
                {
                    newLength++;
                    newList[newIndex] = array[i];
                    ++newIndex;
                }
            }

            // Trims the full-size buffer down to the number of elements kept.
            Array.Resize(ref newList, newLength);

            return newList;
        }
    }
}
