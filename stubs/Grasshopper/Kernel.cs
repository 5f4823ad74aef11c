// Stand-in for Grasshopper's kernel (Rhino's visual-programming host, not served here): the
// assembly info, document objects and components with their parameter managers, data access and
// runtime messages. The host's part is kept to what the plug-in needs: a caller gives inputs data
// (or wires them to outputs), calls ComputeData once, and reads outputs and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item,
        list,
        tree
    }

    public enum GH_RuntimeMessageLevel
    {
        Remark,
        Warning,
        Error
    }

    /// <summary>
    /// This stub has only two values, whereas Grasshopper's GH_Exposure is a flags enum with
    /// further levels such as tertiary and hidden.
    /// </summary>
    public enum GH_Exposure
    {
        primary,
        secondary
    }

    public enum GH_GetterResult
    {
        accept,
        cancel
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => string.Empty;
        public virtual Bitmap Icon => null;
        public virtual string Description => string.Empty;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => string.Empty;
        public virtual string AuthorContact => string.Empty;
    }

    public class GH_InstanceDescription
    {
        public GH_InstanceDescription(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
    }

    /// <summary>
    /// What Grasshopper shows on its toolbar and canvas: names, place, icon and runtime messages.
    /// </summary>
    public abstract class GH_DocumentObject : GH_InstanceDescription
    {
        private readonly List<(GH_RuntimeMessageLevel Level, string Text)> messages = new List<(GH_RuntimeMessageLevel, string)>();

        protected GH_DocumentObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;

        /// <summary>
        /// The icon as Grasshopper reads it for the toolbar.
        /// </summary>
        public Bitmap Icon_24x24 => Icon;

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            messages.Add((level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.Where(m => m.Level == level).Select(m => m.Text).ToList();

        public void ClearRuntimeMessages()
        {
            messages.Clear();
        }
    }

    public class GH_ComponentParamServer
    {
        public List<GH_Param> Input { get; } = new List<GH_Param>();
        public List<GH_Param> Output { get; } = new List<GH_Param>();
    }

    public abstract class GH_Component : GH_DocumentObject
    {
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(this));
            RegisterOutputParams(new GH_OutputParamManager(this));
        }

        public GH_ComponentParamServer Params { get; } = new GH_ComponentParamServer();

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        /// <summary>
        /// This stub writes and reads nothing and reports success, whereas Grasshopper's
        /// GH_Component.Write and Read store and restore the component's own state, including its
        /// parameters.
        /// </summary>
        public virtual bool Write(GH_IWriter writer) => true;
        public virtual bool Read(GH_IReader reader) => true;

        /// <summary>
        /// One solution: inputs collect their data (from their sources, else what was set on them,
        /// else their defaults), outputs are cleared, and SolveInstance runs once, unless an input
        /// that is not optional stays empty. An exception thrown by SolveInstance becomes an Error
        /// message with its text, as Grasshopper shows it on the component.
        /// </summary>
        public void ComputeData()
        {
            ClearRuntimeMessages();
            // Grasshopper matches input data and calls SolveInstance once per iteration, writing
            // each result under its own path. This stub calls it only once, so an item input sees
            // only its first item and SetData always writes to path {0}.
            foreach (var input in Params.Input) input.CollectData();
            foreach (var output in Params.Output) output.VolatileData.Clear();
            foreach (var input in Params.Input)
            {
                if (!input.Optional && input.VolatileData.IsEmpty)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Input parameter {input.NickName} failed to collect data");
                    return;
                }
            }
            try
            {
                SolveInstance(new GH_DataAccess(this));
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
            }
        }

        public abstract class GH_ParamManager
        {
            private readonly GH_Component owner;
            private readonly List<GH_Param> list;

            internal GH_ParamManager(GH_Component owner, List<GH_Param> list)
            {
                this.owner = owner;
                this.list = list;
            }

            public GH_Param this[int index] => list[index];

            public int AddParameter(GH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
            {
                parameter.Name = name;
                parameter.NickName = nickname;
                parameter.Description = description;
                parameter.Access = access;
                parameter.Owner = owner;
                list.Add(parameter);
                return list.Count - 1;
            }

            protected int Add(string typeName, Func<object, object> convert, string name, string nickname, string description, GH_ParamAccess access, object defaultValue = null)
            {
                // Every parameter this stub adds is a Param_Value that casts through the given
                // function, whereas Grasshopper creates a typed parameter class for each Add
                // method, such as Param_Integer or Param_Number.
                var parameter = new Param_Value(typeName, convert);
                if (defaultValue != null) parameter.SetPersistentData(defaultValue);
                return AddParameter(parameter, name, nickname, description, access);
            }
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(GH_Component owner) : base(owner, owner.Params.Input)
            {
            }

            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int? defaultValue = null) =>
                Add("Integer", Param_Value.ToInteger, name, nickname, description, access, defaultValue);

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double? defaultValue = null) =>
                Add("Number", Param_Value.ToNumber, name, nickname, description, access, defaultValue);

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool? defaultValue = null) =>
                Add("Boolean", Param_Value.ToBoolean, name, nickname, description, access, defaultValue);

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Text", Param_Value.ToText, name, nickname, description, access);

            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane? defaultValue = null) =>
                Add("Plane", x => (Plane)x, name, nickname, description, access, defaultValue);

            public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Rectangle", Param_Value.ToRectangle, name, nickname, description, access);

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Generic Data", x => x, name, nickname, description, access);
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(GH_Component owner) : base(owner, owner.Params.Output)
            {
            }

            public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Integer", Param_Value.ToInteger, name, nickname, description, access);

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Number", Param_Value.ToNumber, name, nickname, description, access);

            public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Boolean", Param_Value.ToBoolean, name, nickname, description, access);

            public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Text", Param_Value.ToText, name, nickname, description, access);

            public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Plane", x => (Plane)x, name, nickname, description, access);

            public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Point", x => (Point3d)x, name, nickname, description, access);

            public int AddRectangleParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Rectangle", Param_Value.ToRectangle, name, nickname, description, access);

            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Curve", x => (Polyline)x, name, nickname, description, access);

            public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Mesh", x => (Mesh)x, name, nickname, description, access);

            public int AddBrepParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Brep", x => (Brep)x, name, nickname, description, access);

            public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) =>
                Add("Generic Data", x => x, name, nickname, description, access);
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree);
        bool SetData(int paramIndex, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
    }

    /// <summary>
    /// An item input hands out its first item; list inputs all items, trees every branch. Items are
    /// handed out as T directly or through the goo's CastTo.
    /// </summary>
    internal class GH_DataAccess : IGH_DataAccess
    {
        private readonly GH_Component component;

        public GH_DataAccess(GH_Component component)
        {
            this.component = component;
        }

        public bool GetData<T>(int index, ref T destination)
        {
            object item = component.Params.Input[index].VolatileData.AllData(false).FirstOrDefault();
            if (item == null || !TryCast(index, item, out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetDataList<T>(int index, List<T> list)
        {
            foreach (object item in component.Params.Input[index].VolatileData.AllData(true))
            {
                if (!TryCast(index, item, out T value)) return false;
                list.Add(value);
            }
            return true;
        }

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree)
        {
            var source = component.Params.Input[index].VolatileData;
            tree = new GH_Structure<T>();
            foreach (var path in source.Paths)
            {
                var branch = tree.EnsurePath(path);
                foreach (object item in source.get_Branch(path))
                {
                    T value = default;
                    if (item != null && !TryCast(index, item, out value)) return false;
                    branch.Add(value);
                }
            }
            return true;
        }

        public bool SetData(int paramIndex, object data)
        {
            return component.Params.Output[paramIndex].Append(data, new GH_Path(0));
        }

        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            var path = new GH_Path(0);
            component.Params.Output[paramIndex].VolatileData.EnsurePath(path);
            bool ok = true;
            foreach (object item in data) ok &= component.Params.Output[paramIndex].Append(item, path);
            return ok;
        }

        public bool SetDataTree(int paramIndex, IGH_Structure tree)
        {
            bool ok = true;
            foreach (var path in tree.Paths)
            {
                component.Params.Output[paramIndex].VolatileData.EnsurePath(path);
                foreach (object item in tree.get_Branch(path)) ok &= component.Params.Output[paramIndex].Append(item, path);
            }
            return ok;
        }

        private bool TryCast<T>(int index, object item, out T value)
        {
            value = default;
            if (item is T direct)
            {
                value = direct;
                return true;
            }
            if (item is IGH_Goo goo && goo.CastTo(ref value)) return true;
            component.AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                $"Data conversion failed from {GH_Param.TypeNameOf(item)} to {typeof(T).Name} in {component.Params.Input[index].NickName}");
            return false;
        }
    }
}
