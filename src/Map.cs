using System.Collections.Generic;

/// <summary>
/// A string-keyed table whose indexer gives null for a missing key.
/// </summary>
public class Map : Dictionary<string, object> {
	public Map() {}

	public Map(Dictionary<string, object> orNull) : base(orNull ?? new Dictionary<string, object>()) {}

	public new object this[string key] {
		get { object value; return TryGetValue(key, out value) ? value : null; }
		set { base[key] = value; }
	}

	public T Get<T>(string key, T otherwise) {
		object value;
		return TryGetValue(key, out value) && value is T ? (T)value : otherwise;
	}
}
