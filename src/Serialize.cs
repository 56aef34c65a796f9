/*
 * Turns a list of game objects into a JSON tree and back. Document.SNode is a keyed node of
 * scalars, arrays and child nodes, and JSDocument.JSNode backs it with a Dictionary that fastJSON
 * parses and writes. Serialize keeps the ordered Objects list and turns object references into
 * long links. NetSerialize uses each object's ID as its link, FileSerialize uses its 1-based
 * position, and SyncSerialize only updates objects it finds by ID. NetSerialize and FileSerialize
 * create or find every object before calling OnSerialize(true, ...) on any of them, so a link can
 * point forward as well as back.
 */
using UnityEngine;
using fastJSON;
using System.Collections.Generic;
using System;

public abstract class Document
{
	public abstract class SNode
	{
		public abstract string key();
		
		public abstract void put(string key, int v);
		public abstract void put(string key, long v);
		public abstract void put(string key, double v);
		public abstract void put(string key, bool v);
		public abstract void put(string key, string v);
		public abstract void put(string key, int[] v);
		public abstract void put(string key, long[] v);
		public abstract void put(string key, double[] v);
		public abstract void put(string key, bool[] v);
		public abstract void put(string key, string[] v);

		public abstract SNode putChild(string key);
		public abstract SNode[] putChildren(string key, int count);

		public abstract int		get(string key, int dfV);
		public abstract long 	get(string key, long dfV);
		public abstract double 	get(string key, double dfV);
		public abstract bool 	get(string key, bool dfV);
		public abstract string 	get(string key, string dfV);

		public abstract int[] 		get(string key, int[] dfV);
		public abstract long[] 		get(string key, long[] dfV);
		public abstract double[] 	get(string key, double[] dfV);
		public abstract bool[] 		get(string key, bool[] dfV);
		public abstract string[] 	get(string key, string[] dfV);

		/// <summary>
		/// Chooses an overload from the default. An int value uses the int get, a T of int[] or
		/// bool[] uses the matching array get, and every other T uses the string get, so in that
		/// case T must be string. The int test looks at the value, while the array tests look at T.
		/// </summary>
		public T get<T>(string key, T dfV)
		{
			object d = dfV;
			if (d is int) return (T)(object)get(key, (int)d);
			if (typeof(T) == typeof(int[])) return (T)(object)get(key, (int[])d);
			if (typeof(T) == typeof(bool[])) return (T)(object)get(key, (bool[])d);
			return (T)(object)get(key, (string)d);
		}

		public abstract SNode getChild(string key);
		public abstract SNode[] getChildren(string key);
	}
}

public class JSDocument : Document
{
	public class JSNode : SNode
	{
		public Dictionary<string, object> jsObj;
		
		public JSNode(string key)
		{
			_key = key;
			jsObj = new Dictionary<string, object>();
		}
		
		public JSNode(string key, Dictionary<string, object> jo)
		{
			_key = key;
			jsObj = jo;
		}
		
		public JSNode(string key, string jsString)
		{
			_key = key;
			jsObj = (Dictionary<string, object>)JSON.Parse(jsString);
		}
		
		public override string key()
		{
			return _key;
		}

		/// <summary>
		/// Dictionary.Add throws on a repeated key, so each key can be put only once per node; the
		/// same holds for every put below.
		/// </summary>
		public override void put(string key, int v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, long v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, string v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, double v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, bool v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, int[] v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, long[] v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, double[] v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, bool[] v)
		{
			jsObj.Add (key, v);
		}

		public override void put(string key, string[] v)
		{
			jsObj.Add (key, v);
		}

		/// <summary>
		/// The parent stores the child's dictionary object itself, so puts made later through the
		/// returned node still appear in the parent's JSON.
		/// </summary>
		public override SNode putChild(string key)
		{
			JSNode node = new JSNode(key);
			jsObj.Add(key, node.jsObj);
			return node;
		}

		/// <summary>
		/// Stores a List&lt;object&gt; of count empty dictionaries under key and returns nodes over
		/// them in the same order, so nodes[i] becomes array element i. A count of 0 writes an
		/// empty array.
		/// </summary>
		public override SNode[] putChildren(string key, int count)
		{
			List<object> childList = new List<object>();
			jsObj.Add(key, childList);

			JSNode[] nodes = new JSNode[count];
			for(int i=0;i<nodes.Length;i++)
			{
				nodes[i] = new JSNode(key + "_child");
				childList.Add(nodes[i].jsObj);
			}
			return nodes;
		}

		public override int get(string key, int dfV)
		{
			return value<int>(key, dfV);
		}

		public override long get(string key, long dfV)
		{
			return value<long>(key, dfV);
		}

		public override double get(string key, double dfV)
		{
			return value<double>(key, dfV);
		}

		public override bool get(string key, bool dfV)
		{
			return value<bool>(key, dfV);
		}

		public override string get(string key, string dfV)
		{
			return value<string>(key, dfV);
		}

		T convert<T>(object from)
		{
			return (T)Convert.ChangeType(from, typeof(T));
		}

		/// <summary>
		/// Converts whatever is stored with Convert.ChangeType, so a stored 3 read through get(key,
		/// 0.0) returns 3.0. A missing key returns the default as given.
		/// </summary>
		T value<T>(string key, T defaultValue)
		{
			if(jsObj.ContainsKey(key))
			{
				return (T)Convert.ChangeType(jsObj[key], typeof(T));
			}
			return defaultValue;
		}

		/// <summary>
		/// Expects the entry to be a List&lt;object&gt;, the form parsed arrays take here, and
		/// converts each element into a new array. A missing key returns the caller's default.
		/// </summary>
		T[] value<T>(string key, T[] dfV)
		{
			if(jsObj.ContainsKey(key))
			{
				List<object> a = (List<object>)jsObj[key];
				T[] t = new T[a.Count];
				for(int i=0;i<a.Count;i++)
					t[i] = (T)Convert.ChangeType(a[i], typeof(T));
				return t;
			}
			return dfV;
		}

		public override int[] get(string key, int[] dfV)
		{
			return value<int>(key, dfV);
		}

		public override long[] get(string key, long[] dfV)
		{
			return value<long>(key, dfV);
		}

		public override double[] get(string key, double[] dfV)
		{
			return value<double>(key, dfV);
		}

		public override string[] get(string key, string[] dfV)
		{
			return value<string>(key, dfV);
		}

		public override bool[] get(string key, bool[] dfV)
		{
			return value<bool>(key, dfV);
		}

		/// <summary>
		/// A missing key yields an empty node that is not attached to this one, so reads from it
		/// return defaults and writes to it never reach this node's JSON.
		/// </summary>
		public override SNode getChild(string key)
		{
			if(jsObj.ContainsKey(key))
			{
				JSNode node = new JSNode(key);
				node.jsObj = (Dictionary<string, object>)jsObj[key];
				return node;
			}
			return new JSNode(key);
		}

		public override SNode[] getChildren(string key)
		{
			if(jsObj.ContainsKey(key))
			{
				List<object> a = (List<object>)jsObj[key];
				if(a != null)
				{
					JSNode[] children = new JSNode[a.Count];
					for(int i=0;i<children.Length;i++)
					{
						children[i] = new JSNode(key + "_child", (Dictionary<string, object>)a[i]);
					}
					return children;
				}
			}
			return new SNode[0];
		}
		
		public string toJSONString()
		{
			return JSON.ToJSON(jsObj);
		}

		private string _key;
	}
}

/// <summary>
/// SaveLinkID and ResolveLinkID turn an object reference into a long and back; each subclass
/// decides what the number means.
/// </summary>
public abstract class Serialize
{
	public Serialize()
	{
		Objects = new List<IObject>();
	}

	public List<IObject> Objects;

	public virtual void AddObject(IObject no)
	{
		this.Objects.Add(no);
	}

	public void Release()
	{
		for(int i=0;i<Objects.Count;i++)
		{
			ObjectManager.DestroyGameObject(Objects[i]);
		}
		Objects.Clear();
	}

	public abstract long 		SaveLinkID(IObject go);
	public abstract IObject 	ResolveLinkID(long linkId);
}

public class NetSerialize : Serialize
{
	public override void AddObject(IObject go)
	{
		base.AddObject(go);
		go.OnAddNetObject(this);
	}

	public override long SaveLinkID(IObject go)
	{
		if(go != null)
			return go.GetID();
		return 0;
	}

	public override IObject ResolveLinkID(long linkId)
	{
		if(ObjectManager.s_GameObjects.ContainsKey(linkId))
			return ObjectManager.s_GameObjects[linkId];
		return null;
	}

	/// <summary>
	/// Pass one walks classTypes, reusing the object with that __id or creating one from __type and
	/// giving it that ID. Pass two reads objects[i] into Objects[i]. That indexing assumes Objects
	/// started empty and that both arrays keep the order toJSONString wrote. Objects are added
	/// directly, so OnAddNetObject is not called for them.
	/// </summary>
	void Load(Document.SNode root)
	{
		Document.SNode[] classTypes = root.getChildren("classTypes");
		Document.SNode[] objects = root.getChildren("objects");
		
		for(int i=0;i<classTypes.Length;i++)
		{
			Document.SNode node = classTypes[i];
			
			long id = node.get("__id", (long)0);
			IObject go = ObjectManager.Find<IObject>(id);
			if(go == null)
				go = ObjectManager.CreateGameObject(node.get("__type", 0));
			
			this.Objects.Add(go);
			go.SetID(id);
		}
		
		for(int i=0;i<objects.Length;i++)
		{
			Document.SNode node = objects[i];
			IObject go = this.Objects[i];
			go.OnSerialize(true, this, node);
		}
	}
	
	/// <summary>
	/// Both sections follow Objects order, which Load's index matching relies on. classTypes holds
	/// each object's __id and __type, and objects holds each object's own fields.
	/// </summary>
	public string toJSONString()
	{
		JSDocument.JSNode root = new JSDocument.JSNode("root");
		
		int index = 0;
		Document.SNode[] classTypes = root.putChildren("classTypes", Objects.Count);
		foreach(IObject no in Objects)
		{
			Document.SNode node = classTypes[index++];
			node.put("__id", no.GetID());
			node.put("__type", no.GetClassType());
		}
		
		Document.SNode[] objs = root.putChildren("objects", Objects.Count);
		
		index = 0;
		foreach(IObject no in Objects)
		{
			Document.SNode node = objs[index++];
			no.OnSerialize(false, this, node);
		}
		
		return root.toJSONString();
	}

	public void fromJSONString(string jsString)
	{
		JSDocument.JSNode node = new JSDocument.JSNode("root", jsString);
		Load(node);
	}
}

public class SyncSerialize : Serialize
{
	public override void AddObject(IObject go)
	{
		if(go != null)
			base.AddObject(go);
	}

	public override long SaveLinkID(IObject go)
	{
		if(go != null)
			return go.GetID();
		return 0;
	}

	public override IObject ResolveLinkID(long linkId)
	{
		return ObjectManager.Find<IObject>(linkId);
	}
	
	/// <summary>
	/// Reads only the objects section. Entries whose __id has no live object are logged and
	/// skipped, and no object is created, so Objects may end up shorter than the JSON array.
	/// </summary>
	public void fromJSONString(string jsString)
	{
		JSDocument.JSNode root = new JSDocument.JSNode("root", jsString);
		foreach(Document.SNode son in root.getChildren("objects"))
		{
			long id = son.get("__id", (long)0);
			IObject obj = ObjectManager.Find<IObject>(id);
			if(obj != null)
			{
				obj.OnSerialize(true, this, son);
				Objects.Add(obj);
			}
			else
			{
				Debug.LogWarning("SyncSerialize Not Object For Id:" + id);
			}
		}
	}
}

public class FileSerialize : Serialize
{
	/// <summary>
	/// Holds each listed object's 1-based position in Objects. That position is written as its
	/// link, so 0 can mean null.
	/// </summary>
	protected Dictionary<IObject, int>	IndexMap;

	public FileSerialize()
	{
		IndexMap = new Dictionary<IObject, int>();
	}

	public override void AddObject(IObject go)
	{
		if(go != null)
		{
			base.AddObject(go);
			// Count is read after the add, so the first object gets 1 and the second gets 2.
			// Adding the same object twice is rejected by IndexMap.Add.
			this.IndexMap.Add(go, Objects.Count);
			go.OnAddFileObject(this);
		}
	}

	public override long SaveLinkID(IObject go)
	{
		if(go != null && IndexMap.ContainsKey(go))
			return IndexMap[go];
		return 0;
	}
	
	/// <summary>
	/// Reverses the 1-based numbering: link 3 returns Objects[2], and 0 returns null.
	/// </summary>
	public override IObject ResolveLinkID(long linkId)
	{
		if(linkId > 0)
			return Objects[(int)linkId - 1];
		return null;
	}
	
	/// <summary>
	/// classTypes is a plain int array with no ids, since an object's link is its position; objects
	/// follows in the same order.
	/// </summary>
	public string toJSONString()
	{
		JSDocument.JSNode root = new JSDocument.JSNode("root");
		
		int[] classTypes = new int[Objects.Count];
		int index = 0;
		foreach(IObject no in Objects)
		{
			classTypes[index++] = no.GetClassType();
		}
		root.put("classTypes", classTypes);
		
		Document.SNode[] objs = root.putChildren("objects", Objects.Count);		
		index = 0;
		foreach(IObject no in Objects)
		{
			no.OnSerialize(false, this, objs[index++]);
		}
		
		return root.toJSONString();
	}
	
	/// <summary>
	/// Every object is created and numbered before any OnSerialize runs, so a link to a later
	/// object already resolves and SaveLinkID works on loaded objects. OnAddFileObject is not
	/// called for these objects. objects[i] is read into Objects[i], which assumes the list started
	/// empty.
	/// </summary>
	public void fromJSONString(string str)
	{
		JSDocument.JSNode node = new JSDocument.JSNode("root", str);
		
		Document.SNode[] objects = node.getChildren("objects");
		int[] classTypes = node.get("classTypes", new int[]{});
		foreach(int ct in classTypes)
		{
			IObject go = ObjectManager.CreateGameObject(ct);
			this.Objects.Add(go);
			this.IndexMap.Add(go, Objects.Count);
		}
		
		for(int i=0;i<objects.Length;i++)
		{
			Document.SNode son = objects[i];
			IObject go = this.Objects[i];
			go.OnSerialize(true, this, son);
		}
	}

}
