/*
 * Converts between int and long lists element by element, preserving order. In the default
 * unchecked context, the long-to-int cast discards high bits of values outside int range.
 */
using System.Collections.Generic;

/// <summary>
/// List를 도와주는 함수들을 모은 클래스
/// </summary>
public class ListHelper
{
    public static List<int> ToIntList(List<long> longList)
    {
        List<int> intList = new List<int>();
        foreach (var longValue in longList)
            intList.Add((int)longValue);

        return intList;
    }
    public static List<long> ToLongList(List<int> intList)
    {
        List<long> longList = new List<long>();
        foreach (var intValue in intList)
            longList.Add(intValue);

        return longList;
    }
}
