// Stand-in for Prism.Regions.NavigationParameters (Prism is not served): values travel as the objects that were passed.
using System.Collections;

namespace Prism.Regions;

public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
{
    private readonly Dictionary<string, object> _values = new();

    public object this[string key] => _values[key];

    public void Add(string key, object value) => _values[key] = value;

    public bool ContainsKey(string key) => _values.ContainsKey(key);

    public T GetValue<T>(string key)
    {
        if (!_values.TryGetValue(key, out var value) || value is null)
            return default!;
        return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
