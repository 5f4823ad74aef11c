// Stand-in for Grasshopper's data trees, its GH_IO serialization chunk and its Rhino model block
// definition (none served here), with the members JalviRex and its host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path
    {
        public GH_Path(params int[] indices)
        {
            Indices = indices;
        }

        public int[] Indices { get; }

        public GH_Path AppendElement(int element) => new GH_Path(Indices.Concat(new[] { element }).ToArray());

        public override bool Equals(object obj) => obj is GH_Path other && Indices.SequenceEqual(other.Indices);

        public override int GetHashCode() => Indices.Aggregate(17, (h, i) => h * 31 + i);

        public override string ToString() => "{" + string.Join(";", Indices) + "}";
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        IList get_Branch(GH_Path path);
    }

    /// <summary>
    /// Branches of items, each under its path, in the order the paths were first used.
    /// </summary>
    public class GH_Structure<T> : IGH_Structure
    {
        /// <summary>
        /// Paths here stay in the order they were first used, whereas Grasshopper's GH_Structure
        /// keeps its paths sorted. This stub also leaves T unconstrained, where Grasshopper
        /// requires it to be an IGH_Goo type.
        /// </summary>
        private readonly List<GH_Path> paths = new List<GH_Path>();
        private readonly List<List<T>> branches = new List<List<T>>();

        public IList<GH_Path> Paths => paths;
        public IList<List<T>> Branches => branches;
        public bool IsEmpty => branches.All(b => b.Count == 0);

        public List<T> EnsurePath(GH_Path path)
        {
            int index = paths.IndexOf(path);
            if (index >= 0) return branches[index];
            paths.Add(path);
            branches.Add(new List<T>());
            return branches[branches.Count - 1];
        }

        public void Append(T data, GH_Path path)
        {
            EnsurePath(path).Add(data);
        }

        public void AppendRange(IEnumerable<T> data, GH_Path path)
        {
            EnsurePath(path).AddRange(data);
        }

        public List<T> get_DataList(int index) => branches[index];

        public IList get_Branch(GH_Path path)
        {
            int index = paths.IndexOf(path);
            return index < 0 ? null : branches[index];
        }

        public IEnumerable<T> AllData(bool skipNulls) => branches.SelectMany(b => b).Where(x => !skipNulls || x != null);

        public void Clear()
        {
            paths.Clear();
            branches.Clear();
        }
    }
}

namespace Grasshopper
{
    public class DataTree<T> : IGH_Structure
    {
        private readonly GH_Structure<T> structure = new GH_Structure<T>();

        public IList<GH_Path> Paths => structure.Paths;

        public void Add(T data, GH_Path path)
        {
            structure.Append(data, path);
        }

        public void AddRange(IEnumerable<T> data, GH_Path path)
        {
            structure.AppendRange(data, path);
        }

        public IList get_Branch(GH_Path path) => structure.get_Branch(path);
    }
}

namespace Grasshopper.Rhinoceros.Model
{
    /// <summary>
    /// A block definition of the Rhino model: its name and its user text.
    /// </summary>
    public class ModelInstanceDefinition
    {
        public ModelInstanceDefinition(string name, IDictionary<string, string> userText)
        {
            Name = name;
            UserText = new Dictionary<string, string>(userText);
        }

        public string Name { get; }
        public IReadOnlyDictionary<string, string> UserText { get; }
    }
}

namespace Grasshopper.Kernel.Geometry
{
    /// <summary>
    /// Placeholder: JalviRex imports this namespace and uses none of its types.
    /// </summary>
    public static class GeometryNamespace
    {
    }
}

namespace GH_IO.Serialization
{
    public interface GH_IWriter
    {
        void SetInt32(string itemName, int itemValue);
        void SetDouble(string itemName, double itemValue);
        void SetBoolean(string itemName, bool itemValue);
        void SetString(string itemName, string itemValue);
    }

    public interface GH_IReader
    {
        int GetInt32(string itemName);
        double GetDouble(string itemName);
        bool GetBoolean(string itemName);
        string GetString(string itemName);
        bool TryGetString(string itemName, ref string value);
        bool TryGetInt32(string itemName, ref int value);
    }

    /// <summary>
    /// An in-memory chunk of named items, written and read back as a saved definition would be.
    /// Reading a missing item throws.
    /// </summary>
    public class GH_LooseChunk : GH_IWriter, GH_IReader
    {
        private readonly Dictionary<string, object> items = new Dictionary<string, object>();

        public GH_LooseChunk(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void SetInt32(string itemName, int itemValue) => items[itemName] = itemValue;
        public void SetDouble(string itemName, double itemValue) => items[itemName] = itemValue;
        public void SetBoolean(string itemName, bool itemValue) => items[itemName] = itemValue;
        public void SetString(string itemName, string itemValue) => items[itemName] = itemValue;

        public int GetInt32(string itemName) => Get<int>(itemName);
        public double GetDouble(string itemName) => Get<double>(itemName);
        public bool GetBoolean(string itemName) => Get<bool>(itemName);
        public string GetString(string itemName) => Get<string>(itemName);

        public bool TryGetString(string itemName, ref string value)
        {
            if (!(items.TryGetValue(itemName, out object item) && item is string text)) return false;
            value = text;
            return true;
        }

        public bool TryGetInt32(string itemName, ref int value)
        {
            if (!(items.TryGetValue(itemName, out object item) && item is int number)) return false;
            value = number;
            return true;
        }

        private T Get<T>(string itemName)
        {
            if (!items.TryGetValue(itemName, out object item)) throw new KeyNotFoundException($"No item '{itemName}' in chunk '{Name}'");
            return (T)item;
        }
    }
}
