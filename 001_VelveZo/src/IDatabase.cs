/*
 * Contract for a store of entries found by string ID and also exposed as a list.
 */
using System.Collections;

public interface IDatabase<T> where T : DatabaseEntry
{
	IList listRef { get; }
	T GetEntry(string id);
	void Add(T entry);
	void RemoveAt(int i);
	void Remove(T entry);
	void Remove(string id);
	bool IDExists(string id);
}
