/*
 * Stores typed values in a tree of string-keyed nodes and writes it to, or reads it from, a binary
 * stream. A path such as "a.b/c" is split on '.' and '/'; every part but the last walks, or
 * creates, child nodes, and the last part names the value in the final node. Each entry keeps a
 * type tag. Getters return the default for a missing key but throw InvalidCastException when the
 * tag differs from the requested type. DataTree prefixes the stream with a version number.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class DataTreeNode
{
	/// <summary>
	/// These numeric values are written as the type byte in saved data, so reordering or inserting
	/// members changes how existing streams are read.
	/// </summary>
	protected enum DataTypes : byte
	{
		Node = 0,
		Boolean,
		Char,
		Byte,
		Int32,
		UInt32,
		Int64,
		UInt64,
		Float,
		String,
		/// <summary>
		/// Only written to streams for entries whose value is null; such entries are dropped on
		/// load.
		/// </summary>
		Null
	}
	
	protected class DataEntry
	{
		public DataTypes DataType;
		public object DataObject;

		public DataEntry(DataTypes dtype, object value)
		{
			this.DataType = dtype;
			this.DataObject = value;
		}
	}
	
	protected Dictionary<string, DataEntry> _entries = new Dictionary<string, DataEntry>();
	
	public DataTreeNode()
	{
	}
	
	/// <summary>
	/// create both allows adding a missing key and allows changing an entry's type. With create
	/// false, a missing key returns false and a differently typed key throws. For example, after
	/// SetInt32("x", 1), SetFloat("x", 2f, false) throws while SetFloat("x", 2f) replaces the
	/// entry.
	/// </summary>
	protected bool SetValue(string key, object value, DataTypes dtype, bool create)
	{
		DataEntry entry = null;
		_entries.TryGetValue(key, out entry);
		if(entry == null)
		{
			if(!create)
				return false;
			entry = new DataEntry(dtype, value);
			_entries.Add(key, entry);
			return true;
		}
		if(entry.DataType != dtype && !create)
		{
			throw new System.InvalidCastException(string.Format("Invalid cast form '{0}' to '{1}' for '{2}'. (Overwriting is disabled)", 
				dtype, entry.DataType, key));
		}
		entry.DataType = dtype;
		entry.DataObject = value;
		return true;
	}
	
	/// <summary>
	/// A differently typed key throws even though a default was supplied. The final cast unboxes,
	/// so T must be exactly the stored type.
	/// </summary>
	protected T GetValue<T>(string key, DataTypes dtype, T defaultValue)
	{
		DataEntry entry = null;
		_entries.TryGetValue(key, out entry);
		if(entry == null)
		{
			return defaultValue;
		}
		if(entry.DataType != dtype)
		{
			throw new System.InvalidCastException(string.Format("Invalid cast form '{0}' to '{1}' for '{2}'", 
				entry.DataType, dtype, key));
		}
		return (T)entry.DataObject;
	}
	
	/// <summary>
	/// With create true, an existing non-node entry is replaced by a fresh empty node and its value
	/// is lost. With create false, a missing key gives null, and a non-node entry either logs and
	/// gives null or throws, depending on returnNullIfError.
	/// </summary>
	protected DataTreeNode GetNodeInstance(string key, bool create, bool returnNullIfError)
	{
		DataEntry entry = null;
		_entries.TryGetValue(key, out entry);
		if(entry == null)
		{
			if(create)
			{
				DataTreeNode node = new DataTreeNode();
				_entries.Add(key, new DataEntry(DataTypes.Node, node));
				return node;
			}
			return null;
		}
		if(entry.DataType == DataTypes.Node)
		{
			return entry.DataObject as DataTreeNode;
		}
		if(create)
		{
			DataTreeNode node = new DataTreeNode();
			entry.DataType = DataTypes.Node;
			entry.DataObject = node;
			return node;
		}
		if(returnNullIfError)
		{
			Debug.Log(string.Format("Invalid cast form '{0}' to '{1}' for '{2}'", 
				entry.DataType, DataTypes.Node, key));
			return null;
		}
		throw new System.InvalidCastException(string.Format("Invalid cast form '{0}' to '{1}' for '{2}'", 
			entry.DataType, DataTypes.Node, key));
	}
	
	/// <summary>
	/// Walks the first count keys from this node and returns null as soon as one step does. With
	/// count 0 it returns this node.
	/// </summary>
	protected DataTreeNode GetNodeInstance(string[] keys, int count, bool create, bool returnNullIfError)
	{
		DataTreeNode node = this;
		for(int i = 0; i < count; i++)
		{
			node = node.GetNodeInstance(keys[i], create, returnNullIfError);
			if(node == null)
				break;
		}
		return node;
	}
	
	/// <summary>
	/// The parent walk passes returnNullIfError false, so with create false a non-node on the path
	/// throws instead of returning false. A path with no separator sets the key on this node.
	/// </summary>
	protected bool SetValueWithPath(string path, object value, DataTypes dtype, bool create	)
	{
		string[] keys = path.Split(new char[] { '.', '/' });
		int count = keys.Length;
		DataTreeNode node = GetNodeInstance(keys, count - 1, create, false);
		if(node == null)
			return false;
		return node.SetValue(keys[count - 1], value, dtype, create);
	}
	
	/// <summary>
	/// A missing parent, or a non-node parent after a log, yields defaultValue, but a wrong type at
	/// the last key still throws.
	/// </summary>
	protected T GetValueWithPath<T>(string path, DataTypes dtype, T defaultValue)
	{
		string[] keys = path.Split(new char[] { '.', '/' });
		int count = keys.Length;
		DataTreeNode node = GetNodeInstance(keys, count - 1, false, true);
		if(node == null)
			return defaultValue;
		return node.GetValue<T>(keys[count - 1], dtype, defaultValue);
	}
	
	/// <summary>
	/// Layout per node: an Int32 entry count, then for each entry a type byte, the key as a
	/// length-prefixed string, and the value. A Node value is written recursively in the same
	/// layout, and entries follow dictionary enumeration order.
	/// </summary>
	public void SaveToStream(BinaryWriter stream)
	{
		stream.Write(_entries.Count);
		foreach(KeyValuePair<string, DataEntry> e in _entries)
		{
			DataTypes type = e.Value.DataType;
			object value = e.Value.DataObject;
			// For example, SetString("s", null) is saved as a Null tag with no payload after the
			// key.
			if(value == null)
			{
				type = DataTypes.Null;
			}
			stream.Write((byte)type);
			stream.Write(e.Key);
			switch(type)
			{
			case DataTypes.Node:
				var node = value as DataTreeNode;
				node.SaveToStream(stream);
				break;
			case DataTypes.Boolean:
				stream.Write((bool)e.Value.DataObject);
				break;
			case DataTypes.Byte:
				stream.Write((byte)e.Value.DataObject);
				break;
			case DataTypes.Char:
				stream.Write((char)e.Value.DataObject);
				break;
			case DataTypes.Int32:
				stream.Write((int)e.Value.DataObject);
				break;
			case DataTypes.UInt32:
				stream.Write((uint)e.Value.DataObject);
				break;
			case DataTypes.Int64:
				stream.Write((long)e.Value.DataObject);
				break;
			case DataTypes.UInt64:
				stream.Write((ulong)e.Value.DataObject);
				break;
			case DataTypes.Float:
				stream.Write((float)e.Value.DataObject);
				break;
			case DataTypes.String:
				stream.Write((string)e.Value.DataObject);
				break;
			case DataTypes.Null:
				break;
			default:
				throw new System.NotSupportedException(
					string.Format("Type '{0}' is not supported", type)
					);
			}
		}
	}
	
	/// <summary>
	/// Merges into the existing entries rather than clearing them: loaded keys overwrite, and other
	/// keys stay. A nested node failure returns false, and an unknown type byte throws.
	/// </summary>
	public bool LoadFromStream(BinaryReader stream)
	{
		int numOfEntries = stream.ReadInt32();
		for(int i = 0; i < numOfEntries; i++)
		{
			// PeekChar gives -1 at end of stream, which catches a stored count larger than the
			// entries actually present.
			if(stream.PeekChar() == -1)
			{
				Debug.LogError("Data corrupted");
				return false;
			}
			string key = null;
			object value = null;
			DataTypes type = (DataTypes)stream.ReadByte();
			key = stream.ReadString();
			switch(type)
			{
			case DataTypes.Node:
				DataTreeNode node = new DataTreeNode();
				if(!node.LoadFromStream(stream))
					return false;
				value = node;
				break;
			case DataTypes.Boolean:
				value = stream.ReadBoolean();
				break;
			case DataTypes.Byte:
				value = stream.ReadByte();
				break;
			case DataTypes.Char:
				value = stream.ReadChar();
				break;
			case DataTypes.Int32:
				value = stream.ReadInt32();
				break;
			case DataTypes.UInt32:
				value = stream.ReadUInt32();
				break;
			case DataTypes.Int64:
				value = stream.ReadInt64();
				break;
			case DataTypes.UInt64:
				value = stream.ReadUInt64();
				break;
			case DataTypes.Float:
				value = stream.ReadSingle();
				break;
			case DataTypes.String:
				value = stream.ReadString();
				break;
			case DataTypes.Null:
				break;
			default:
				throw new System.NotSupportedException(
					string.Format("Type '{0}' is not supported", type)
					);
			}
			// Null-tagged entries and empty keys are not stored, so a key saved with a null value
			// reads back as the getter's default.
			if(!string.IsNullOrEmpty(key) && value != null)
			{
				_entries[key] = new DataEntry(type, value);
			}
		}
		return true;
	}
	
	public bool Remove(string key)
	{
		return _entries.Remove(key);
	}
	
	/// <summary>
	/// Treats every path part as a node name, unlike the value accessors, and throws if one names a
	/// non-node value.
	/// </summary>
	public DataTreeNode GetNode(string path, bool create = false)
	{
		string[] keys = path.Split(new char[] { '.', '/' });
		int count = keys.Length;
		return GetNodeInstance(keys, count, create, false);
	}
	
	/// <summary>
	/// Stores the given node object itself under the last path key.
	/// </summary>
	public bool SetNode(string key, DataTreeNode value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Node, create);
	}
	
	public bool GetBoolean(string key, bool defaultValue = false)
	{
		return GetValueWithPath<bool>(key, DataTypes.Boolean, defaultValue);
	}
	
	public bool SetBoolean(string key, bool value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Boolean, create);
	}
	
	public byte GetByte(string key, byte defaultValue)
	{
		return GetValueWithPath<byte>(key, DataTypes.Byte, defaultValue);
	}
	
	public bool SetByte(string key, byte value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Byte, create);
	}
	
	public char GetChar(string key, char defaultValue)
	{
		return GetValueWithPath<char>(key, DataTypes.Char, defaultValue);
	}
	
	public bool SetChar(string key, char value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Char, create);
	}
	
	public int GetInt32(string key, int defaultValue = 0)
	{
		return GetValueWithPath<int>(key, DataTypes.Int32, defaultValue);
	}
	
	public bool SetInt32(string key, int value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Int32, create);
	}
	
	public uint GetUInt32(string key, uint defaultValue)
	{
		return GetValueWithPath<uint>(key, DataTypes.UInt32, defaultValue);
	}
	
	public bool SetUInt32(string key, uint value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.UInt32, create);
	}
	
	public long GetInt64(string key, long defaultValue = 0)
	{
		return GetValueWithPath<long>(key, DataTypes.Int64, defaultValue);
	}
	
	public bool SetInt64(string key, long value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Int64, create);
	}
	
	public ulong GetUInt64(string key, ulong defaultValue)
	{
		return GetValueWithPath<ulong>(key, DataTypes.UInt64, defaultValue);
	}
	
	public bool SetUInt64(string key, ulong value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.UInt64, create);
	}
	
	public float GetFloat(string key, float defaultValue)
	{
		return GetValueWithPath<float>(key, DataTypes.Float, defaultValue);
	}
	
	public bool SetFloat(string key, float value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.Float, create);
	}
	
	public string GetString(string key, string defaultValue = null)
	{
		return GetValueWithPath<string>(key, DataTypes.String, defaultValue);
	}
	
	public bool SetString(string key, string value, bool create = true)
	{
		return SetValueWithPath(key, value, DataTypes.String, create);
	}
}

public class DataTree : DataTreeNode, ISerializable
{
	public DataTree() : base()
	{
	}
	
	/// <summary>
	/// Writes version 1 before the root node. Deserialize skips streams with a version below 1 and
	/// loads any other version with the same layout.
	/// </summary>
	public void Serialize(BinaryWriter writer)
	{
		int version = 1;
		writer.Write(version);
		SaveToStream(writer);
	}
	
	public void Deserialize(BinaryReader reader)
	{
		int version = reader.ReadInt32();
		if(version < 1)
			return;
		LoadFromStream(reader);
	}
}
