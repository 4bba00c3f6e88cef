/*
 * Wraps a native string-to-string map, held through a HandleRef, as an IDictionary<string,string>.
 * Each map operation passes swigCPtr to a GrowthyPluginPINVOKE entry point. The calls that can
 * fail then check SWIGPendingException and rethrow the stored exception in managed code. Keys is
 * the one member that walks the native map with an iterator. Values, CopyTo and the nested
 * enumerator start from a copy of Keys and fetch each value through the indexer, and swigCMemOwn
 * decides whether Dispose or the finalizer deletes the native map.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

namespace Growthy {

public class StringStringMap : IDisposable, IEnumerable, IDictionary<string, string>
{
  /// <summary>
  /// With cMemoryOwn false the wrapper only refers to the native map and Dispose never deletes it;
  /// both public constructors pass true.
  /// </summary>
  internal StringStringMap(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public StringStringMap() : this(GrowthyPluginPINVOKE.CSharp_Growthy_new_StringStringMap__SWIG_0(), true) {
  }

  /// <summary>
  /// Copies the other map on the native side; a null other reaches the native call as a zero handle
  /// through getCPtr, and any exception it records is rethrown as soon as construction finishes.
  /// </summary>
  public StringStringMap(StringStringMap other) : this(GrowthyPluginPINVOKE.CSharp_Growthy_new_StringStringMap__SWIG_1(StringStringMap.getCPtr(other)), true) {
    if (GrowthyPluginPINVOKE.SWIGPendingException.Pending) throw GrowthyPluginPINVOKE.SWIGPendingException.Retrieve();
  }

  System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<string,string>> System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string,string>>.GetEnumerator() {
    return new StringStringMapEnumerator(this);
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
    return new StringStringMapEnumerator(this);
  }

  /// <summary>
  /// Maps null to a zero HandleRef so a missing map can be handed to native code without
  /// dereferencing it.
  /// </summary>
  internal static global::System.Runtime.InteropServices.HandleRef getCPtr(StringStringMap obj) {
    return (obj == null) ? new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~StringStringMap() {
    Dispose();
  }

  /// <summary>
  /// Can run more than once: the first call deletes the native map if owned and zeroes the handle,
  /// so later calls, including the finalizer's, skip the delete. Ownership is cleared before the
  /// delete call, and the lock keeps two threads from both reaching it.
  /// </summary>
  public virtual void Dispose() {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          GrowthyPluginPINVOKE.CSharp_Growthy_delete_StringStringMap(swigCPtr);
        }
        swigCPtr = new global::System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      global::System.GC.SuppressFinalize(this);
    }
  }

  /// <summary>
  /// Reads and writes go straight to the native map; any error the native call records comes back
  /// as the rethrown pending exception.
  /// </summary>
  public string this [string key] {
    get {
      return getitem(key);
    }
    set {
      setitem(key, value);
    }
  }

  /// <summary>
  /// Makes two native calls, ContainsKey and then the indexer, and sets value to null on a miss
  /// instead of throwing.
  /// </summary>
  public bool TryGetValue(string key, out string value) {
    if (this.ContainsKey(key)) {
      value = this[key];
      return true;
    }
    value = null;
    return false;
  }

  public int Count {
    get {
      return (int)size();
    }
  }

  public bool IsReadOnly {
    get {
      return false;
    }
  }

  /// <summary>
  /// Builds a fresh List on each call, so later map changes do not show in it. The native iterator
  /// is created only for a non-empty map, advanced exactly Count times and then destroyed; keys
  /// come out in the native map's own iteration order.
  /// </summary>
  public ICollection<string> Keys {
    get {
      ICollection<string> keys = new List<string>();
      int size = this.Count;
      if (size > 0) {
        IntPtr iter = this.create_iterator_begin();
        for (int i = 0; i < size; i++) {
          keys.Add(this.get_next_key(iter));
        }
        this.destroy_iterator(iter);
      }
      return keys;
    }
  }

  /// <summary>
  /// Goes through the enumerator, which copies Keys and then looks up each value, so this costs one
  /// native lookup per entry.
  /// </summary>
  public ICollection<string> Values {
    get {
      ICollection<string> vals = new List<string>();
      foreach (KeyValuePair<string, string> pair in this) {
        vals.Add(pair.Value);
      }
      return vals;
    }
  }

  public void Add(KeyValuePair<string, string> item) {
    Add(item.Key, item.Value);
  }

  /// <summary>
  /// Removes only when the stored value equals the given one; a matching key holding another value
  /// is left in place and false is returned.
  /// </summary>
  public bool Remove(KeyValuePair<string, string> item) {
    if (Contains(item)) {
      return Remove(item.Key);
    } else {
      return false;
    }
  }

  public bool Contains(KeyValuePair<string, string> item) {
    string value;
    // Values are compared with string ==, so a null item value matches only a stored null.
    if (TryGetValue(item.Key, out value) && value == item.Value) {
      return true;
    } else {
      return false;
    }
  }

  public void CopyTo(KeyValuePair<string, string>[] array) {
    CopyTo(array, 0);
  }

  public void CopyTo(KeyValuePair<string, string>[] array, int arrayIndex) {
    if (array == null)
      throw new ArgumentNullException("array");
    if (arrayIndex < 0)
      throw new ArgumentOutOfRangeException("arrayIndex", "Value is less than zero");
    if (array.Rank > 1)
      throw new ArgumentException("Multi dimensional array.", "array");
    // Example: with Count 3 and an array of length 5, arrayIndex 2 fills slots 2 to 4, while
    // arrayIndex 3 throws here.
    if (arrayIndex+this.Count > array.Length)
      throw new ArgumentException("Number of elements to copy is too large.");

    // Pairs are written in Keys order, with one indexer lookup per key.
    IList<string> keyList = new List<string>(this.Keys);
    for (int i = 0; i < keyList.Count; i++) {
      string currentKey = keyList[i];
      array.SetValue(new KeyValuePair<string, string>(currentKey, this[currentKey]), arrayIndex+i);
    }
  }

  /// <summary>
  /// This public overload lets foreach bind to the concrete enumerator type; the two explicit
  /// interface versions return the same kind of object.
  /// </summary>
  public StringStringMapEnumerator GetEnumerator() {
    return new StringStringMapEnumerator(this);
  }

  // Type-safe enumerator
  /// Note that the IEnumerator documentation requires an InvalidOperationException to be thrown
  /// whenever the collection is modified. This has been done for changes in the size of the
  /// collection but not when one of the elements of the collection is modified as it is a bit
  /// tricky to detect unmanaged code that modifies the collection under our feet.
  public sealed class StringStringMapEnumerator : System.Collections.IEnumerator, 
    System.IDisposable, IEnumerator<KeyValuePair<string, string>>
  {
    private StringStringMap collectionRef;
    /// <summary>
    /// Copy of the keys taken once at construction; MoveNext indexes into it, so keys added later
    /// are never visited.
    /// </summary>
    private IList<string> keyCollection;
    private int currentIndex;
    private object currentObject;
    /// <summary>
    /// Count at construction, compared on each MoveNext and Reset to notice a change in size.
    /// </summary>
    private int currentSize;

    public StringStringMapEnumerator(StringStringMap collection) {
      collectionRef = collection;
      keyCollection = new List<string>((IEnumerable<string>) collection.Keys);
      currentIndex = -1;
      currentObject = null;
      currentSize = collectionRef.Count;
    }

    // Type-safe iterator Current
    public KeyValuePair<string, string> Current {
      // After a MoveNext that returned false, currentObject is null, so reading Current then
      // throws.
      get {
        if (currentIndex == -1)
          throw new InvalidOperationException("Enumeration not started.");
        if (currentIndex > currentSize - 1)
          throw new InvalidOperationException("Enumeration finished.");
        if (currentObject == null)
          throw new InvalidOperationException("Collection modified.");
        return (KeyValuePair<string, string>)currentObject;
      }
    }

    // Type-unsafe IEnumerator.Current
    object System.Collections.IEnumerator.Current {
      get {
        return Current;
      }
    }

    public bool MoveNext() {
      int size = collectionRef.Count;
      // Moving stops as soon as the map's size differs from the snapshot. Example: with 3 keys at
      // start, adding one makes every later call return false even if keys remain unvisited.
      bool moveOkay = (currentIndex+1 < size) && (size == currentSize);
      if (moveOkay) {
        currentIndex++;
        string currentKey = keyCollection[currentIndex];
        // The value is read from the map at each step, not from the snapshot, so it reflects the
        // map at that moment.
        currentObject = new KeyValuePair<string, string>(currentKey, collectionRef[currentKey]);
      } else {
        currentObject = null;
      }
      return moveOkay;
    }

    /// <summary>
    /// Rewinds first and only then checks the size, so after the exception the enumerator is still
    /// back at the start; the key snapshot is not taken again.
    /// </summary>
    public void Reset() {
      currentIndex = -1;
      currentObject = null;
      if (collectionRef.Count != currentSize) {
        throw new InvalidOperationException("Collection modified.");
      }
    }

    /// <summary>
    /// Only rewinds the position; the key snapshot and map reference stay.
    /// </summary>
    public void Dispose() {
        currentIndex = -1;
        currentObject = null;
    }
  }

  /// <summary>
  /// True while this wrapper is responsible for deleting the native map; Dispose clears it before
  /// deleting.
  /// </summary>
  protected bool swigCMemOwn;
  private HandleRef swigCPtr;



  /// <summary>
  /// Native count as uint; Count casts it to int.
  /// </summary>
  private uint size() {
    uint ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_size(swigCPtr);
    return ret;
  }

  public bool empty() {
    bool ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_empty(swigCPtr);
    return ret;
  }

  public void Clear() {
    GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_Clear(swigCPtr);
  }

  private string getitem(string key) {
    string ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_getitem(swigCPtr, key);
    if (GrowthyPluginPINVOKE.SWIGPendingException.Pending) throw GrowthyPluginPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  private void setitem(string key, string x) {
    GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_setitem(swigCPtr, key, x);
    if (GrowthyPluginPINVOKE.SWIGPendingException.Pending) throw GrowthyPluginPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool ContainsKey(string key) {
    bool ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_ContainsKey(swigCPtr, key);
    if (GrowthyPluginPINVOKE.SWIGPendingException.Pending) throw GrowthyPluginPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Add(string key, string val) {
    GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_Add(swigCPtr, key, val);
    if (GrowthyPluginPINVOKE.SWIGPendingException.Pending) throw GrowthyPluginPINVOKE.SWIGPendingException.Retrieve();
  }

  public bool Remove(string key) {
    bool ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_Remove(swigCPtr, key);
    if (GrowthyPluginPINVOKE.SWIGPendingException.Pending) throw GrowthyPluginPINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Returns a raw native iterator that must be handed back to destroy_iterator; Keys is its only
  /// caller here.
  /// </summary>
  private IntPtr create_iterator_begin() {
    IntPtr ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_create_iterator_begin(swigCPtr);
    return ret;
  }

  private string get_next_key(IntPtr swigiterator) {
    string ret = GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_get_next_key(swigCPtr, swigiterator);
    return ret;
  }

  private void destroy_iterator(IntPtr swigiterator) {
    GrowthyPluginPINVOKE.CSharp_Growthy_StringStringMap_destroy_iterator(swigCPtr, swigiterator);
  }

}

}
