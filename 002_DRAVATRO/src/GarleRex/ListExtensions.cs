/*
 * Adds allocation-light helpers to List<T>: indexed and filtered loops, counting, searching, typed
 * lookups, sorted insertion, range copies and in-place replacement. Most loops read Count once
 * before they start. Items a callback adds are therefore not visited, and items it removes make
 * later indices throw. Methods that take a cached result list clear it, refill it and return it,
 * so one buffer can be reused across calls. The overloads without a buffer allocate a new list and
 * forward to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = System.Object;
using URandom = UnityEngine.Random;

namespace GarleRex {

public static class ListExtensions {

  /// <summary>
  /// Passes each item with its index; for [a, b] this calls i_Action(a, 0) and then i_Action(b, 1).
  /// </summary>
  public static void ForEach <T> (
      this List <T> i_Instance,
      Action <T, int> i_Action ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i )
      i_Action ( i_Instance [ i ], i );
  }

  /// <summary>
  /// Passes the same extra value with every item, so state can be handed in without a closure.
  /// </summary>
  public static void ForEach <T1, T2> (
      this List <T1> i_Instance,
      Action <T1, T2> i_Action,
      T2 i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i )
      i_Action ( i_Instance [ i ], i_Value );
  }

  public static void ForEach <T1, T2> (
      this List <T1> i_Instance,
      Action <T1, int, T2> i_Action,
      T2 i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i )
      i_Action ( i_Instance [ i ], i, i_Value );
  }

  /// <summary>
  /// Runs the action only on items that pass the predicate, in list order.
  /// </summary>
  public static void ForAll <T> (
      this List <T> i_Instance,
      Predicate <T> i_Predicate,
      Action <T> i_Action ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      T item = i_Instance [ i ];
      if ( i_Predicate ( item ) )
        i_Action ( item );
    }
  }

  public static void ForAll <T1, T2> (
      this List <T1> i_Instance,
      Predicate <T1> i_Predicate,
      Action <T1, T2> i_Action,
      T2 i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      T1 item = i_Instance [ i ];
      if ( i_Predicate ( item ) )
        i_Action ( item, i_Value );
    }
  }

  /// <summary>
  /// Counts the matching items without collecting them; an empty list returns 0.
  /// </summary>
  public static int Enumerate <T> (
      this List <T> i_Instance,
      Predicate <T> i_Predicate ) {
    var count = 0;
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      if ( i_Predicate ( i_Instance [ i ] ) )
        ++count;
    }
    return count;
  }

  public static int Enumerate <T1, T2> (
      this List <T1> i_Instance,
      Func <T1, T2, bool> i_Predicate,
      T2 i_Value ) {
    var count = 0;
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      if ( i_Predicate ( i_Instance [ i ], i_Value ) )
        ++count;
    }
    return count;
  }

  /// <summary>
  /// Returns the first item for which the predicate holds with i_Value, or default(T1) when none
  /// does. A stored default value therefore looks the same as a miss.
  /// </summary>
  public static T1 Find <T1, T2> (
      this List <T1> i_Instance,
      Func <T1, T2, bool> i_Predicate,
      T2 i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      T1 item = i_Instance [ i ];
      if ( i_Predicate ( item, i_Value ) )
        return item;
    }
    return default;
  }

  /// <summary>
  /// Returns -1 when nothing matches, like List&lt;T&gt;.FindIndex.
  /// </summary>
  public static int FindIndex <T1, T2> (
      this List <T1> i_Instance,
      Func <T1, T2, bool> i_Predicate,
      T2 i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      if ( i_Predicate ( i_Instance [ i ], i_Value ) )
        return i;
    }
    return -1;
  }

  /// <summary>
  /// Throws before touching the list if no buffer is given. Matches are appended through ForAll
  /// with the buffer's Add, so the result keeps list order.
  /// </summary>
  public static List <T> FindAll <T> (
      this List <T> i_Instance,
      Predicate <T> i_Predicate,
      List <T> i_CachedResultList ) {
    if ( i_CachedResultList == null )
      throw new ArgumentNullException ();
    i_CachedResultList.Clear ();
    i_Instance.ForAll ( i_Predicate, i_CachedResultList.Add );
    return i_CachedResultList;
  }

  /// <summary>
  /// Returns the first item at or after i_Index whose runtime type is R. A negative index counts
  /// from the end and searches backwards: with Count 5 and i_Index -2, the search starts at index 3
  /// and walks down to 0. Indices outside -Count..Count-1 return null at once.
  /// </summary>
  public static R FindAs <T, R> ( this List <T> i_Instance, int i_Index = 0 )
      where R : class, T {
    if ( i_Index >= i_Instance.Count || i_Index < -i_Instance.Count )
      return null;
    if ( i_Index >= 0 ) {
      for ( int i = i_Index, i_end = i_Instance.Count; i < i_end; ++i )
        if ( i_Instance [ i ] is R item )
          return item;
    } else {
      for ( int i = i_Instance.Count + i_Index, i_end = 0; i >= i_end; --i )
        if ( i_Instance [ i ] is R item )
          return item;
    }
    return null;
  }

  /// <summary>
  /// Walks the list the same way as the overload above, but an item must also satisfy the predicate
  /// after the cast. The predicate is never called for items of other types.
  /// </summary>
  public static R FindAs <T, R> (
      this List <T> i_Instance,
      Predicate <R> a_Predicate,
      int i_Index = 0 )
      where R : class, T {
    if ( i_Index >= i_Instance.Count || i_Index < -i_Instance.Count )
      return null;
    if ( i_Index >= 0 ) {
      for ( int i = i_Index, i_end = i_Instance.Count; i < i_end; ++i ) {
        if ( i_Instance [ i ] is R item && a_Predicate ( item ) )
          return item;
      }
    } else {
      for ( int i = i_Instance.Count + i_Index, i_end = 0; i >= i_end; --i ) {
        if ( i_Instance [ i ] is R item && a_Predicate ( item ) )
          return item;
      }
    }
    return null;
  }

  /// <summary>
  /// Allocates a fresh list on every call; pass a buffer to the next overload to avoid that.
  /// </summary>
  public static List <R> FindAllAs <T, R> ( this List <T> i_Instance )
      where R : class, T =>
      i_Instance.FindAllAs ( new List <R> () );

  /// <summary>
  /// Keeps only items that are R or derive from it; null items fail the is test and are skipped.
  /// </summary>
  public static List <R> FindAllAs <T, R> (
      this List <T> i_Instance,
      List <R> i_CachedResultList)
      where R : class, T {
    if ( i_CachedResultList == null )
      throw new ArgumentNullException ();
    i_CachedResultList.Clear ();
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i )
      if ( i_Instance [ i ] is R item )
        i_CachedResultList.Add ( item );
    return i_CachedResultList;
  }

  /// <summary>
  /// Copies i_Count items starting at i_Index into the cleared buffer. Capacity is set after Clear,
  /// when Count is 0, so a smaller capacity is accepted. Indices past the end make the list indexer
  /// throw.
  /// </summary>
  public static List <T> GetRange <T> (
      this List <T> i_Instance,
      int i_Index,
      int i_Count,
      List <T> i_CachedResultList ) {
    i_CachedResultList.Clear ();
    i_CachedResultList.Capacity = i_Count;
    for ( int i_end = i_Index + i_Count, i = i_Index; i < i_end; ++i )
      i_CachedResultList.Add ( i_Instance [ i ] );
    return i_CachedResultList;
  }

  /// <summary>
  /// IndexOf finds the first occurrence of each bound, and both bounds are included. In [a, b, c,
  /// d], b to d gives i1 = 1 and i2 = 3, so three items are copied. If a bound is missing or comes
  /// after the other, the given buffer is returned untouched, which is null when none was passed.
  /// </summary>
  public static List <T> GetRange <T> (
      this List <T> i_Instance,
      T i_First, T i_Last,
      List <T> i_CachedResultList = null ) {
    int i1 = i_Instance.IndexOf ( i_First );
    int i2 = i_Instance.IndexOf ( i_Last );
    return i1 < 0 || i2 < 0 || i1 > i2
        ? i_CachedResultList
        : i_Instance.GetRange ( i1, i2 - i1 + 1,
                                i_CachedResultList ?? new List < T > () );
  }

  public static List <R> CreateList <T, R> (
      this List <T> i_Instance,
      Func <T, R> i_Operation ) =>
      i_Instance.CreateList ( i_Operation, new List <R> () );

  /// <summary>
  /// Maps every item through i_Operation into the cleared buffer. Capacity is set to the source
  /// count first, so Add never reallocates.
  /// </summary>
  public static List <R> CreateList <T, R> (
      this List <T> i_Instance,
      Func <T, R> i_Operation,
      List <R> i_CachedResultList ) {
    if ( i_CachedResultList == null )
      throw new ArgumentNullException ();
    i_CachedResultList.Clear ();
    i_CachedResultList.Capacity = i_Instance.Count;
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i )
      i_CachedResultList.Add ( i_Operation ( i_Instance [ i ] ) );
    return i_CachedResultList;
  }

  public static List <R> CreateList <T1, T2, R> (
      this List <T1> i_Instance,
      Func <T1, T2, R> i_Operation,
      T2 i_Value ) =>
      i_Instance.CreateList ( i_Operation, i_Value, new List <R> () );

  public static List <R> CreateList <T1, T2, R> (
      this List <T1> i_Instance,
      Func <T1, T2, R> i_Operation,
      T2 i_Value,
      List <R> i_CachedResultList ) {
    if ( i_CachedResultList == null )
      throw new ArgumentNullException ();
    i_CachedResultList.Clear ();
    i_CachedResultList.Capacity = i_Instance.Count;
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i )
      i_CachedResultList.Add ( i_Operation ( i_Instance [ i ], i_Value ) );
    return i_CachedResultList;
  }

  /// <summary>
  /// URandom.Range with int arguments excludes the upper bound, so the index runs from 0 to
  /// Count-1. On an empty list the index is 0 and the indexer throws.
  /// </summary>
  public static T Random <T> ( this List <T> i_Instance ) =>
      i_Instance [ i_Instance.RandomIndex () ];

  public static int RandomIndex <T> ( this List <T> i_Instance ) =>
      URandom.Range ( 0, i_Instance.Count );

  /// <summary>
  /// Grows Capacity once, then appends default values; a 2-item list with size 3 ends with 5 items,
  /// the last three default(T).
  /// </summary>
  public static void AddRange <T> ( this List <T> i_Instance, int i_RangeSize ) {
    i_Instance.Capacity += i_RangeSize;
    for ( int i = 0; i < i_RangeSize; ++i )
      i_Instance.Add ( default );
  }

  public static void AddUnique <T> ( this List <T> i_Instance, T i_Item ) {
    if ( i_Instance.Contains ( i_Item ) )
      return;
    i_Instance.Add ( i_Item );
  }

  /// <summary>
  /// With i_EnableRangeModification false, the range is copied and the caller's list stays intact;
  /// with true, the given list itself loses the shared items. Intersect yields each common value
  /// once, and Remove drops only its first occurrence from newRange before the rest is appended.
  /// </summary>
  public static void
  AddRangeUnique <T> ( this List <T> i_Instance,
                       List <T> i_Range,
                       bool i_EnableRangeModification ) {
    List <T> newRange = i_EnableRangeModification
                            ? i_Range
                            : new List <T> ( i_Range );
    newRange.RemoveRange ( i_Instance.Intersect ( i_Range ) );
    i_Instance.AddRange ( newRange );
  }

  /// <summary>
  /// Places the item before the first element that compares greater than it, so equal elements keep
  /// the earlier positions and an ascending list stays sorted. Inserting 3 into [1, 3, 3, 5] passes
  /// 1, 3 and 3, stops at 5 and returns 3. If no element is greater, the item is appended at the
  /// end.
  /// </summary>
  public static int Insert <T> (
      this List <T> i_Instance,
      T i_Item,
      Comparison <T> i_Comparison ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      if ( i_Comparison ( i_Item, i_Instance [ i ] ) >= 0 )
        continue;
      i_Instance.Insert ( i, i_Item );
      return i;
    }
    i_Instance.Add ( i_Item );
    return i_Instance.Count - 1;
  }

  /// <summary>
  /// Each value in the range removes one element, the first one that Equals matches.
  /// </summary>
  public static void RemoveRange <T> (
      this List <T> i_Instance,
      IEnumerable <T> i_Range ) {
    foreach ( T item in i_Range )
      i_Instance.Remove ( item );
  }

  /// <summary>
  /// The Equals(null) test also removes objects whose type reports equality with null, as
  /// UnityEngine.Object does for destroyed objects whose references are not yet null.
  /// </summary>
  public static void RemoveNull <T> ( this List <T> i_Instance )
      where T : class =>
      i_Instance.RemoveAll ( t => t == null || t.Equals ( null ) );

  /// <summary>
  /// Walks backwards, so RemoveAt only shifts items already visited and no element is skipped.
  /// </summary>
  public static void RemoveAll <T1, T2> (
      this List <T1> i_Instance,
      Func <T1, T2, bool> i_Condition,
      T2 i_Value ) {
    for ( int i = i_Instance.Count - 1; i >= 0; --i ) {
      if ( i_Condition ( i_Instance [ i ], i_Value ) )
        i_Instance.RemoveAt ( i );
    }
  }

  /// <summary>
  /// Returns the type argument T, not the runtime types of the stored items.
  /// </summary>
  public static Type GetContentType <T> ( this List <T> i_Instance ) =>
      typeof (T);

  /// <summary>
  /// Does nothing when either index fails HasIndex, instead of throwing.
  /// </summary>
  public static void
  Swap <T> ( this List <T> i_Instance, int i_Index1, int i_Index2 ) {
    if ( !i_Instance.HasIndex ( i_Index1 ) ||
         !i_Instance.HasIndex ( i_Index2 ) ) return;
    T temp = i_Instance [ i_Index1 ];
    i_Instance [ i_Index1 ] = i_Instance [ i_Index2 ];
    i_Instance [ i_Index2 ] = temp;
  }

  /// <summary>
  /// Leaves the bounds test to the Range that GetIndexRange builds from Count - 1.
  /// </summary>
  public static bool HasIndex <T> ( this List <T> i_Instance, int i_Index ) =>
      i_Instance.GetIndexRange ().ValueIsInRange ( i_Index );

  public static Range <int> GetIndexRange <T> ( this List <T> i_Instance ) =>
      new Range <int> ( i_Instance.Count - 1 );

  /// <summary>
  /// True when at least one item is not null; an empty list gives false.
  /// </summary>
  public static bool Any <T> ( this List <T> i_Instance )
      where T : class =>
      i_Instance.Any ( item => item != null );

  public static bool Any ( this List <bool> i_Instance ) =>
      i_Instance.Any ( item => item );

  public static bool None <T> ( this List <T> i_Instance,
                                Func <T, bool> i_Predicate ) =>
      !i_Instance.Any ( i_Predicate );

  /// <summary>
  /// True for an empty list or for a list holding only nulls.
  /// </summary>
  public static bool None <T> ( this List <T> i_Instance ) where T : class =>
      !i_Instance.Any ();

  public static bool None ( this List <bool> i_Instance ) =>
      !i_Instance.Any ();

  /// <summary>
  /// Replaces only the first item that matches i_Value, with whatever the provider builds from the
  /// old item and i_Value. Returns that item's index, or -1 with the list unchanged when nothing
  /// matched.
  /// </summary>
  public static int Replace <T> (
      this List <T> i_Instance,
      Func <T, T, bool> i_Predicate,
      Func <T, T, T> i_ReplacementProvider,
      T i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; ++i ) {
      T item = i_Instance [ i ];
      if ( !i_Predicate ( item, i_Value ) )
        continue;
      i_Instance [ i ] = i_ReplacementProvider ( item, i_Value );
      return i;
    }
    return -1;
  }

  /// <summary>
  /// Replaces the first match with i_Other itself.
  /// </summary>
  public static int Replace <T> (
      this List <T> i_Instance,
      Func <T, T, bool> i_Predicate,
      T i_Other ) =>
      i_Instance.Replace ( i_Predicate, ( item, value ) => value, i_Other );

  public static void ReplaceAll <T> ( this List <T> i_Instance, T i_Value ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; i++ )
      i_Instance [ i ] = i_Value;
  }

  /// <summary>
  /// Maps every item in place through i_Operation.
  /// </summary>
  public static void ReplaceAll <T> ( this List <T> i_Instance,
                                      Func <T, T> i_Operation ) {
    for ( int i = 0, i_end = i_Instance.Count; i < i_end; i++ )
      i_Instance [ i ] = i_Operation ( i_Instance [ i ] );
  }
}
}
