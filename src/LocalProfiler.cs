using System;
using System.Collections.Generic;
using System.Text;

/// <summary>  
/// LocalProfiler
/// </summary>  
/// <example>  
/// // test codes  
/// 
/// LocalProfiler.Play("first");  
/// Thread.Sleep(100);  
/// LocalProfiler.Stop("first");  
/// Console.WriteLine(LocalProfiler.ToString()); // result -> first: 100 for 1 try  
/// 
/// // in for statement  
/// for (int i = 0; i < 10; i++) {  
///   LocalProfiler.Play("second");  
///   Thread.Sleep(10);  
///   LocalProfiler.Stop("second");  
/// }  
/// Console.WriteLine(LocalProfiler.ToString()); // result -> first: 100 for 1 try, second: 100 for 10 try  
/// 
/// using (LocalProfiler.PlayScoped("scoped")) {  
///   Thread.Sleep(300); // work codes  
/// }  
/// Console.WriteLine(LocalProfiler.ToString()); result -> first: 100 for 1 try, second: 100 for 10 try, scoped: 300 for 1 try  
/// </example>
public static class LocalProfiler
{
    public class Item
    {
        public Item()
        {
            Reset();
        }

        public TimeSpan elapsed
        {
            get; internal set;
        }

        public int playCount
        {
            get; internal set;
        }

        // 재생, 측정 시작
        public void Play()
        {
            // Play and Stop are meant to be paired; a second Play before Stop moves the start and
            // the first span is never added.
            latestPlay = DateTime.Now;
            // The count goes up on Play, so a run still in progress is already counted.
            ++playCount;
        }

        // 정지, 측정 종료
        public void Stop()
        {
            // Wall clock time from DateTime.Now, so a system clock change during a run skews the
            // result.
            elapsed += (DateTime.Now - latestPlay);
        }

        public void Reset()
        {
            elapsed = TimeSpan.Zero;
            playCount = 0;
        }

        DateTime latestPlay;
    }

    /// <summary>
    /// Returned by PlayScoped so a using block adds the time on Dispose.
    /// </summary>
    public struct ScopedPlayImpl : IDisposable
    {
        public ScopedPlayImpl(Item _item)
        {
            item = _item;
            item.Play();
        }

        public void Dispose()
        {
            item.Stop();
        }

        Item item;
    }

    public class ItemMap
    {
        public Item this[string _name]
        {
            get
            {
                // Reading an unknown name creates and stores a fresh item, so Stop or Reset on a
                // new name adds an empty entry.
                Item _item = null;
                if ( map.TryGetValue(_name, out _item) )
                    return _item;

                _item = new Item();
                map.Add(_name, _item);
                return _item;
            }
        }

        internal readonly Dictionary<string, Item> map = new Dictionary<string, Item>();
    }

    public readonly static ItemMap items = new ItemMap();

    public static Item Play(string _name)
    {
        Item _item = items[_name];
        _item.Play();

        return _item;
    }

    // 정지, 측정 종료
    public static void Stop(string _name)
    {
        items[_name].Stop();
    }

    // 측정값 초기화(count=0, elapsed=0)
    public static void Reset(string _name)
    {
        items[_name].Reset();
    }

    public static void Clear()
    {
        items.map.Clear();
    }

    /// <summary>
    /// Hides object.ToString by name; one line per name with total milliseconds and the play count.
    /// </summary>
    public new static string ToString()
    {
        StringBuilder _stringBuilder = new StringBuilder();
        foreach ( KeyValuePair<string, Item> _kv in items.map )
        {
            _stringBuilder.AppendFormat("{0}: {1} for {2} try\n", _kv.Key, _kv.Value.elapsed.TotalMilliseconds, _kv.Value.playCount);
        }
        return _stringBuilder.ToString();
    }

    public static ScopedPlayImpl PlayScoped(string _name)
    {
        ScopedPlayImpl _item = new ScopedPlayImpl(items[_name]);
        return _item;
    }
}
