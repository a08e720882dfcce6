/*
 * Grows, shrinks and searches plain arrays through ref parameters. Each size change replaces the
 * array, so other holders of the old reference keep the old contents.
 */
using System;

public static class ArrayUtility
{
    public static void Add<T>(ref T[] array, T item)
    {
        Array.Resize(ref array, array.Length + 1);
        array[array.Length - 1] = item;
    }

    public static void AddRange<T>(ref T[] array, T[] items)
    {
        int length = array.Length;
        Array.Resize(ref array, length + items.Length);
        Array.Copy(items, 0, array, length, items.Length);
    }

    public static void Insert<T>(ref T[] array, T item, int index)
    {
        // Out-of-range indices are clamped. For example, -3 becomes 0, and 10 on a four-item array
        // becomes 4, which appends.
        index = Math.Max(0, Math.Min(index, array.Length));
        T[] result = new T[array.Length + 1];
        // Items before index are copied as they are, and the ones from index on move up by one.
        Array.Copy(array, result, index);
        result[index] = item;
        Array.Copy(array, index, result, index + 1, array.Length - index);
        array = result;
    }

    // Places the items at index onwards, growing the array only when they do not fit (MapBoat fills a pre-sized array)
    public static void InsertRange<T>(ref T[] array, T[] items, int index)
    {
        // Items from index on are overwritten, not shifted. For example, a 5-item array given 2
        // items at index 4 grows to 6 and loses its old last item.
        if (array.Length < index + items.Length)
            Array.Resize(ref array, index + items.Length);
        Array.Copy(items, 0, array, index, items.Length);
    }

    public static void Remove<T>(ref T[] array, T item)
    {
        // Only the first match is removed. A missing item gives index -1, which RemoveAt ignores.
        RemoveAt(ref array, IndexOf(array, item));
    }

    public static void RemoveAt<T>(ref T[] array, int index)
    {
        if (index < 0 || index >= array.Length)
            return;
        T[] result = new T[array.Length - 1];
        Array.Copy(array, result, index);
        Array.Copy(array, index + 1, result, index, array.Length - index - 1);
        array = result;
    }

    public static void Resize<T>(ref T[] array, int size)
    {
        Array.Resize(ref array, size);
    }

    public static bool Exists<T>(T[] array, T item)
    {
        return IndexOf(array, item) != -1;
    }

    public static int IndexOf<T>(T[] array, T item)
    {
        return Array.IndexOf(array, item);
    }

    public static void Sort<T>(T[] array, Comparison<T> comparison)
    {
        // Array.Sort is unstable, so equal items may change order.
        Array.Sort(array, comparison);
    }

    public static void Shuffle<T>(T[] array, int seed)
    {
        Random random = new Random(seed);
        // A Fisher–Yates pass with a seeded System.Random, so the same seed and length give the
        // same order.
        for (int i = array.Length - 1; i > 0; i--)
        {
            int j = random.Next(i + 1);
            T item = array[i];
            array[i] = array[j];
            array[j] = item;
        }
    }
}
