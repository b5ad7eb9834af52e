/*
 * Compares two lists by count and then by Equals at each index, so the same items in a different
 * order count as unequal.
 */
using System;
using System.Collections.Generic;

public static class ListEqualityExtension
{
    public static bool ContentsEqual<T>(this List<T> list1, List<T> list2)
    {
        if (list1.Count != list2.Count)
            return false;

        for (int i = 0; i < list1.Count; ++i)
            if (!list1[i].Equals(list2[i]))
                return false;

        return true;
    }
}
